/*
 * The missing half of AnxModule: its constructor (the ANX device it belongs to is set when the
 * module is placed on it).
 */
using System;

public partial class AnxModule
{
    public AnxModule(IoConfig config, DeviceType type)
        : base(config, type)
    {
        device = null;
        anxSampleRate = 50000;
    }

    public AnxModule(IoConfig config)
        : this(config, DeviceType.AnxGen)
    {
    }
}
