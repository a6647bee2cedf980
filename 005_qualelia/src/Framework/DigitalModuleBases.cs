/*
 * Bases of the Dig512 modules on DGM200P (DgmDigitalModuleBase) and ScramNet (DigitalModuleBase2) boards.
 */
using System;

[Serializable]
public abstract class DgmDigitalModuleBase : ModuleBase
{
    protected DgmDigitalModuleBase(IoConfig config, DeviceType type)
        : base(config, type)
    {
    }
}

[Serializable]
public abstract class DigitalModuleBase2 : ModuleBase
{
    protected DigitalModuleBase2(IoConfig config, DeviceType type)
        : base(config, type)
    {
    }
}
