using System;
using System.Collections.Generic;

[Serializable]
public class UdpModule : LinkBase // start class UdpModule
{
    //*********************************//
    // CONSTRUCTORS AND INITIALIZATION //
    //*********************************//
    #region CONSTRUCTORS AND INITIALIZATION

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="moduleNr">number of the new created module</param>
    /// <param name="parentPc">interface node that owns the module</param>
    public UdpModule(int moduleNr, InterfaceNode parentPc) :
        base(moduleNr, parentPc, LinkDirection.Primary)
    {
        moduleLinks = new List<SignalLink>(8);
    }

    #endregion CONSTRUCTORS AND INITIALIZATION

    //*************************//
    // MODULE PROPERTIES       //
    //*************************//
    #region MODULE PROPERTIES
    public override bool IsDeletable => false;    
    #endregion MODULE PROPERTIES

    //***********************************//
    // PUBLIC MODULE METHODS AND READERS //
    //***********************************//
    #region PUBLIC MODULE METHODS AND READERS

    public override DeviceType[] GetModuleTypes(int index)
    {
        // only allow adding more modules to a signal module when max is not exceeded
        if (moduleLinks.Count >= 64)
            return null;

        List<DeviceType> moduleTypes = new List<DeviceType>(1);
        moduleTypes.Add(DeviceType.GenUdp);
        moduleTypes.Add(DeviceType.GenUdpMulti);

        DeviceType[] availiableModules = LinkBase.ToDeviceTypeArray(moduleTypes);

        return availiableModules;
    }
    #endregion PUBLIC MODULE METHODS AND READERS

} // end class UdpModule
