/*
 * Primary link that offers Plc5 as the only module type until it holds 32 module links, and
 * reports itself as not deletable.
 */
using System.Collections.Generic;

[System.Serializable]
public class Plc5Link : LinkBase
{
    public Plc5Link(int index, InterfaceNode node) : base(index, node, LinkDirection.Primary)
    {
        // Initial capacity only; GetModuleTypes stops offering types once the list holds 32
        // entries.
        moduleLinks = new List<SignalLink>(4);
    }


    public override DeviceType[] GetModuleTypes(int moduleNr)
    {
        List<DeviceType> typeList = null;
        DeviceType[] result;
        DeviceType[] types = null;
        // At 32 or more module links, the result is null rather than an empty array.
        if (moduleLinks.Count >= 32)
        {
            result = null;
            return result;
        }
        typeList = new List<DeviceType>(1);
        typeList.Add(DeviceType.Plc5);
        types = LinkBase.ToDeviceTypeArray(typeList);
        result = types;
        return result;
    }




    public override bool IsDeletable
    {
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        get
        {
            return false;
        }
    }
}
