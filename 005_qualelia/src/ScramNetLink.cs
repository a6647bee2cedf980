/*
 * A primary link on a bus card that accepts the ScramNet and ScramNet_Dig512 module types.
 * GetModuleTypes returns null once the link holds MaxModulesPerLink modules. Below that limit, it
 * passes the two candidate types through LinkBase.GetAvailableTypes and returns what that call
 * yields. ModuleTypes ignores its index and returns the same list, and the link reports itself as
 * not configurable.
 */
using System;

[global::System.Serializable]
public class ScramNetLink : LinkBase
{
    public ScramNetLink(int nr, InterfaceNode parentNode)
    :
    base(nr, parentNode, LinkDirection.Primary)
    {
        moduleLinks = new System.Collections.Generic.List<SignalLink>(3);
    }

    public override DeviceType[] GetModuleTypes(int index)
    {
        DeviceType[] result;

        result = GetModuleTypes();
        return result;
    }

    public override DeviceType[] GetModuleTypes()
    {
        System.Collections.Generic.List<DeviceType> types;
        DeviceType[] result;
        DeviceType[] available;

        available = null;
        types = null;

        // A full link offers no types: the caller gets null, not an empty array.
        if (moduleLinks.Count >= global::LinkBase.MaxModulesPerLink)
        {
            result = null;
        }
        else
        {
            types = new System.Collections.Generic.List<DeviceType>(2);
            types.Add(DeviceType.ScramNet);
            types.Add(DeviceType.ScramNet_Dig512);
            available = LinkBase.ToDeviceTypeArray(types);
            result = available;
        }
        return result;
    }

    public override bool IsConfigurable
    {
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        get
        {
            bool value;
            value = false;
            return value;
        }
    }
}
