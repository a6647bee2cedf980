/*
 * PcLinkModuleBase: base of the modules on a PCLink interface; IoLink: the input/output link of
 * the endian (byte order) module.
 */
using System;

[Serializable]
public abstract class PcLinkModuleBase : ModuleBase
{
    protected PcLinkModuleBase(IoConfig config, DeviceType type)
        : base(config, type)
    {
    }
}

[Serializable]
public class IoLink : SignalLink
{
    public IoLink(ModuleBase module, string name, LinkDirection direction)
        : base(module, name, direction)
    {
    }
}
