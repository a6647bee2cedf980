/*
 * Link item for a gateway module's primary link: it offers CanGen as its single supported type,
 * treats ChannelLink instances as analog, and hands attach and detach to the owning
 * CanGatewayModule's CanApply and CanRevert.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ModuleLink3 : FobLinkItem, ComponentBase2
{
    public ModuleLink3(ModuleBase mod, string tName, LinkDirection tType)
        : base(mod, tName, tType)
    {
    }

    public virtual bool IsAnalogSignal(SignalLink link, ref string reason)
    {
        // reason is never assigned here.
        bool toReturn = (link is ChannelLink);
        return (toReturn);
    }

    public virtual bool CanAddSubModule(SignalLink link)
    {
        // The cast requires the owning module to be a CanGatewayModule.
        bool toReturn = ((CanGatewayModule)module).CanApply(link.module);
        return (toReturn);
    }

    public virtual DeviceType[] GetSupportedTypes()
    {
        List<DeviceType> list = new List<DeviceType>(1);
        list.Add(DeviceType.CanGen);
        DeviceType[] templates = LinkBase.ToDeviceTypeArray(list);
        DeviceType[] toReturn = templates;
        return (toReturn);
    }

    public virtual bool CanRemoveSubModule(SignalLink link)
    {
        bool toReturn = ((CanGatewayModule)module).CanRevert(link.module);
        return (toReturn);
    }
}
