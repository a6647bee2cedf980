// The rest of ChannelSequence: the Modbus slave modules of its serial link (005 SerialLink/ModbusSlaveModule),
// the master that polls them when the link is a master, and their signals filled from the slaves' registers
// and coils after each frame (the value the acquisition reads from a signal is its CurrentValue).
using System;
using System.Collections.Generic;

internal partial class ChannelSequence
{
    private readonly List<ModbusSlaveModule> _modules = new List<ModbusSlaveModule>();

    /// <summary>Takes the enabled slave modules of the link; a master link polls their active signals every module timebase.</summary>
    public void Bind(SerialLink link)
    {
        ModbusMaster master = _settings.IsMaster ? new ModbusMaster(this) : null;
        foreach (SignalLink moduleLink in link.moduleLinks)
        {
            ModbusSlaveModule module = moduleLink.module as ModbusSlaveModule;
            if (module == null || !module.IsEnabled())
                continue;
            _modules.Add(module);
            if (master == null)
                continue;
            int cycleTime = Math.Max(1, module.Timebase / 10000);
            foreach (ModbusAnalogSignal signal in module.Links[0].Analog)
            {
                if (signal.Active)
                    master.AddRequest(false, module.SlaveNr, (int)module.RegisterType, signal.Register, Math.Max(1, SignalBase.Incr[(int)signal.Type] / 2), cycleTime);
            }
            foreach (ModbusDigitalSignal signal in module.Links[0].Digital)
            {
                if (signal.Active)
                    master.AddRequest(true, module.SlaveNr, (int)module.CoilType, signal.Coil, 1, cycleTime);
            }
        }
        _master = master;
        if (master != null)
            master.Start();
    }

    /// <summary>Puts the registers and coils of the frame's slave into the signals of its modules, scaled as the module says.</summary>
    internal void UpdateSignals(byte[] frame)
    {
        ChannelBuffer slave = FindSlave(frame[0]);
        foreach (ModbusSlaveModule module in _modules)
        {
            if (slave == null || module.SlaveNr != slave.Address)
                continue;
            int registers = module.RegisterType == ModbusRegisterType.InputRegister ? 0x20000 : 0;
            foreach (ModbusAnalogSignal signal in module.Links[0].Analog)
                signal.CurrentValue = (float)(RawValue(signal.Type, slave.ReadRegisters(registers + (signal.Register << 1), 4)) * signal.ScaleGain + signal.ScaleOffset);
            int coils = module.CoilType == ModbusCoilType.DiscreteInput ? 0x10000 : 0;
            foreach (ModbusDigitalSignal signal in module.Links[0].Digital)
                signal.CurrentValue = slave.ReadCoils(coils + signal.Coil, 1)[0] & 1;
        }
    }

    /// <summary>The value of a register (two for 32 bits, low word first) in the data type of the signal.</summary>
    private static double RawValue(IoDataType type, byte[] data)
    {
        switch (type)
        {
            case IoDataType.FLOAT:
                return BitConverter.ToSingle(data, 0);
            case IoDataType.DINT:
                return BitConverter.ToInt32(data, 0);
            case IoDataType.DWORD:
                return BitConverter.ToUInt32(data, 0);
            case IoDataType.WORD:
                return BitConverter.ToUInt16(data, 0);
            case IoDataType.BYTE:
                return data[0];
            default:
                return BitConverter.ToInt16(data, 0);
        }
    }
}
