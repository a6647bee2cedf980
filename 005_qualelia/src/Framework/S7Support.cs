/*
 * Missing pieces of the S7 and Profibus sniffer modules, written from their callers
 * (S7Module, S7Dig512Module, S7Analog/DigitalSignal, DpSnifferModule).
 */
using System;
using System.Collections.Generic;

/// <summary>names for signals taken from S7 symbols (S7Connector.GetFullPathName: "Block\Member[i]")</summary>
public static class S7SymbolHelper
{
    /// <summary>the signal name of a symbol path: its segments joined with '.'</summary>
    public static string GetSignalName(string symbol)
    {
        if (String.IsNullOrEmpty(symbol))
            return String.Empty;
        return symbol.Trim().Replace('\\', '.');
    }
}

/// <summary>the flags of a module's settings (S7Module: new ModuleSettings(false, false))</summary>
[Serializable]
public class ModuleSettings
{
    protected bool readOnly;
    protected bool changed;

    public ModuleSettings(bool readOnly, bool changed)
    {
        this.readOnly = readOnly;
        this.changed = changed;
    }
}

/// <summary>the link of an S7 CPU module (watched by a DpSnifferModule)</summary>
[Serializable]
public class CpuLink : SignalLink
{
    public CpuLink(ModuleBase module, string name, LinkDirection direction)
        : base(module, name, direction)
    {
    }
}

/// <summary>
/// Builds the channel table of a Profibus sniffer link: the S7 modules (RegisterSignals) and the
/// DPMS host (SetupCosModule) map their signals to bus, slave and byte offset; Open puts the
/// collected channels into the sniffer link.
/// </summary>
public class ConfigWriter
{
    protected SignalLink link;
    protected List<AnalogChannel> analogs = new List<AnalogChannel>();
    protected List<DigitalChannel> digitals = new List<DigitalChannel>();

    public ConfigWriter(SignalLink link)
    {
        this.link = link;
    }

    /// <summary>the memory region of the sniffer link, taken over by the mapped module links</summary>
    public int MobyList
    {
        get { return link.region; }
    }

    /// <summary>maps an analog signal (at a byte offset of the slave's data)</summary>
    public void AddMOByIfMapping(string port, SignalBase sig, int busNr, int slaveNr, int direction, int offset)
    {
        AnalogChannel ch = new AnalogChannel(link, analogs.Count, port, (ScaledSignal)sig);
        ch.BusNr = busNr;
        ch.SlaveNr = slaveNr;
        ch.DPDirection = (DpDirection)direction;
        ch.Address = offset;
        ch.DpmsOffset = offset;
        ch.Name = sig.Name;
        analogs.Add(ch);
    }

    /// <summary>maps a digital signal (bit bitNr counted from a byte offset of the slave's data)</summary>
    public void AddMOByIfMapping(string port, SignalBase sig, int busNr, int slaveNr, int direction, int offset, int bitNr)
    {
        DigitalChannel ch = new DigitalChannel(link, digitals.Count, port, sig);
        ch.BusNr = busNr;
        ch.SlaveNr = slaveNr;
        ch.DPDirection = (DpDirection)direction;
        ch.Address = offset + bitNr / 8;
        ch.BitNr = bitNr % 8;
        ch.DpmsOffset = offset;
        ch.Name = sig.Name;
        digitals.Add(ch);
    }

    /// <summary>maps the 16 bits of a Dig512 connector as one word at a byte offset</summary>
    public void AddConnectorMapping(string port, CDig512Connector conn, int busNr, int slaveNr, int direction, int offset, bool dig512)
    {
        SignalBase[] sigs = conn.Signals;
        for (int i = 0; i < sigs.Length; i++)
        {
            if (!sigs[i].Active)
                continue;
            AddMOByIfMapping(port, sigs[i], busNr, slaveNr, direction, offset, i);
        }
    }

    public int NrAnalogs
    {
        get { return analogs.Count; }
    }

    public int NrDigitals
    {
        get { return digitals.Count; }
    }

    /// <summary>puts the mapped channels into the sniffer link</summary>
    public void Open()
    {
        link.Analog = analogs.ToArray();
        link.Digital = digitals.ToArray();
    }
}

/// <summary>the DPMS device whose uploaded tables (active slaves, analog and digital signals) a sniffer reads</summary>
[Serializable]
public class DeviceHost : DpmsModule
{
    internal DeviceHost(IoConfig config)
        : base(config)
    {
    }

    /// <summary>maps the host's active signals into the sniffer's channel table</summary>
    public void SetupCosModule(ConfigWriter writer)
    {
        string port = "(" + moduleNr.ToString() + ") " + Name;
        foreach (AnalogSignal3 sig in links[0].Analog)
        {
            if (sig.Active)
                writer.AddMOByIfMapping(port, sig, sig.BusNr, sig.SlaveNr, (int)sig.DPDirection, sig.Address);
        }
        foreach (DigitalSignal7 sig in links[0].Digital)
        {
            if (sig.Active)
                writer.AddMOByIfMapping(port, sig, sig.BusNr, sig.SlaveNr, (int)sig.DPDirection, sig.Address, sig.BitNr);
        }
    }
}
