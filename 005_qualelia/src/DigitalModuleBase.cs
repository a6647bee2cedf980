/*
 * Computes register offsets for a Modbus module from its type and index, then builds matching
 * signal arrays on its first link. Each supported type gets its own block stride and signal kinds,
 * and any other type is left as the base class sets it.
 */
using System;

[Serializable]
public class DigitalModuleBase : AnalogModule
{
    public DigitalModuleBase(IoConfig config, DeviceType type) : base(config, type)
    {
    }

    public override void UpdateSignalOffsets()
    {
        switch (modType)
        {
            case DeviceType.Modbus_Int:
            {
                // A negative index is clamped to zero. For index 2 this gives 2*81+13 = 175, and
                // the second offset is 239.
                int ii = Math.Max(0, modIndex) * 81 + 13;
                AssignOffsets(8, false, ii, ii + 64);
                break;
            }
            case DeviceType.Modbus_Real:
            {
                // Real blocks start after 5184 with a stride of 145, so index 2 gives 5487 and
                // 5615.
                int ii = 5184 + Math.Max(0, modIndex) * 145 + 13;
                AssignOffsets(8, false, ii, ii + 128);
                break;
            }
            case DeviceType.Modbus_Dig512:
            {
                int ii = Math.Max(0, modIndex) * 81 + 13;
                // Both offsets get the same start.
                AssignOffsets(8, true, ii, ii);
                break;
            }
        }
    }

    protected override void CreateLinks()
    {
        // The base runs first, and the arrays set below then replace whatever it left on links[0].
        base.CreateLinks();
        switch (modType)
        {
            case DeviceType.Modbus_Int:
            {
                links[0].Analog = new RangedSignal[32];
                links[0].Digital = new SignalBase[32];
                for (int ii = 0; ii < 32; ii++)
                {
                    links[0].Analog[ii] = new RangedSignal(links[0], ii);
                    links[0].Digital[ii] = new SignalBase(links[0], ii);
                }

                break;
            }
            case DeviceType.Modbus_Real:
            {
                links[0].Analog = new ScaledSignal[32];
                links[0].Digital = new SignalBase[32];
                for (int ii = 0; ii < 32; ii++)
                {
                    links[0].Analog[ii] = new ScaledSignal(links[0], ii);
                    links[0].Digital[ii] = new SignalBase(links[0], ii);
                }

                break;
            }
            case DeviceType.Modbus_Dig512:
            {
                // This type keeps an empty analog array rather than null, so it has no analog
                // signals.
                links[0].Analog = new ScaledSignal[0];
                links[0].Digital = new SubSignal[512];
                for (int ii = 0; ii < 512; ii++)
                {
                    links[0].Digital[ii] = new SubSignal(links[0], ii);
                }

                break;
            }
        }
    }
}
