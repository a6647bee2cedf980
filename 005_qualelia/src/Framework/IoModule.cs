/*
 * IoModule: base of the modules of the L2B/S7 boards that are configured per channel.
 */
using System;

[Serializable]
public abstract class IoModule : ModuleBase
{
    protected IoModule(IoConfig config, DeviceType type)
        : base(config, type)
    {
    }
}
