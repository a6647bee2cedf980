/*
 * Reports which device types a module may still link to: one qualeliaLogic type while it holds
 * fewer than 64 module links, and null rather than an empty array once that limit is reached.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ModuleLinkProvider : ModuleLinkBase
{
    public ModuleLinkProvider(int id, InterfaceNode parent)
        : base(id, parent)
    {
    }
    public override DeviceType[] GetModuleTypes()
    {
        System.Collections.Generic.List<DeviceType> types = null;
        DeviceType[] result;
        DeviceType[] linkTypes = null;
        if (moduleLinks.Count >= 64)
        {
            // no more than 64 links allowed
            result = null;
        }
        else
        {
            // A capacity of 1 fits the single type this method offers.
            types = new System.Collections.Generic.List<DeviceType>(1);
            types.Add(DeviceType.qualeliaLogic);
            linkTypes = LinkBase.ToDeviceTypeArray(types);
            result = linkTypes;
        }
        return result;
    }
}
