/*
 * Primary link of a generic TCP node. It cannot be deleted and offers only the GenTcp module type.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TcpLinkModule : LinkBase
{
    public TcpLinkModule(int index, InterfaceNode parent) : base(index, parent, LinkDirection.Primary)
    {
        this.moduleLinks = new List<SignalLink>(8);
    }

    public override bool IsDeletable
    {
        get
        {
            return false;
        }
    }

    public override DeviceType[] GetModuleTypes(int index)
    {
        List<DeviceType> list = null;
        DeviceType[] result;
        DeviceType[] array = null;
        // Once 64 module links exist, null is returned and no type is offered; the index argument
        // is not consulted.
        if (this.moduleLinks.Count >= 64)
        {
            result = null;
        }
        else
        {
            list = new List<DeviceType>(1);
            list.Add(DeviceType.GenTcp);
            array = LinkBase.ToDeviceTypeArray(list);
            result = array;
        }
        return result;
    }
}
