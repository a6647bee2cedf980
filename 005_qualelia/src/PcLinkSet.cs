/*
 * Defines a link that offers three module types until it is full and cannot be deleted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public class PcLinkSet : LinkBase
{
    public PcLinkSet(int ind, InterfaceNode par)
        : base(ind, par, LinkDirection.Primary)
    {
        moduleLinks = new List<SignalLink>(3);
    }

    public override DeviceType[] GetModuleTypes(int slot)
    {
        // The slot is ignored, so every slot offers the same list.
        return GetModuleTypes();
    }

    public override DeviceType[] GetModuleTypes()
    {
        // Returns null, not an empty array, once the link holds MaxModulesPerLink modules.
        if (moduleLinks.Count >= LinkBase.MaxModulesPerLink)
            return null;

        List<DeviceType> types = new List<DeviceType>(3);
        types.Add(DeviceType.PcLinkInt);
        types.Add(DeviceType.PcLinkDig512);
        types.Add(DeviceType.PcLinkSymbol);
        return LinkBase.ToDeviceTypeArray(types);
    }

    public override bool IsDeletable
    {
        get
        {
            return false;
        }
    }
}
