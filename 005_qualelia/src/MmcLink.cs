/*
 * Primary link of the device module that cannot be deleted and offers the MmcRequest module type
 * for attachment only while its module list has room.
 */
using System;

[Serializable]
public class MmcLink : LinkBase
{
    //constructor
    public MmcLink(int the_link, InterfaceNode the_module)
        : base(the_link, the_module, LinkDirection.Primary)
    {
        this.moduleLinks = new System.Collections.Generic.List<SignalLink>(0);
    }

    #region override Function
    public override DeviceType[] GetModuleTypes(int linkNr)
    {
        System.Collections.Generic.List<DeviceType> requestKinds = null;

        // With exactly MaxModulesPerLink modules or more, the link returns null, so no further
        // module type is offered.
        if (this.moduleLinks.Count >= LinkBase.MaxModulesPerLink)
            return null;


        requestKinds = new System.Collections.Generic.List<DeviceType>(1);

        requestKinds.Add(DeviceType.MmcRequest);
        return LinkBase.ToDeviceTypeArray(requestKinds);

    }


    public override bool IsDeletable
    {
        get { return false;}
    }
    #endregion
}
