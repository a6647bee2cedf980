/*
 * Models Modbus traffic over serial ports: a host node holds serial links, each link carries
 * Modbus settings, slave modules sit under a link, and each slave has analog and digital signals.
 * The host reads and sorts the machine's COM port names once, at construction. New links and their
 * defaults take ports from that cached list. A slave module owns one signal link whose analog
 * signals carry register numbers and whose digital signals carry coil numbers, and resizing or
 * renumbering keeps those numbers consecutive. Each level writes its own XML elements and settings
 * around calls to its base class.
 */
using qualelia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using qualelia.Utility;
using qualelia.IoConfiguration;
using System.IO.Ports;

[Serializable]
public class SerialPortHost : InterfaceNode
{
    /// <summary>
    /// Sorted COM port names captured in the constructor, or an empty array if enumeration failed;
    /// nothing shown here refreshes it later.
    /// </summary>
    protected string[] comPorts;

    public SerialPortHost(ModuleHost host, IoConfig config) : base(host, config)
    {
        try
        {
            this.comPorts = SerialPort.GetPortNames();
            Array.Sort<string>(this.comPorts);
        }
        catch (Exception ex)
        {
            // A failure to list ports is only logged at debug level. The host carries on with no
            // ports, so new links keep whatever port their settings start with.
            qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug, "Error getting available COM ports: " + ex.ToString());
            this.comPorts = new string[0];
        }
        this.links = new ArrayList(1);

    }

    /// <summary>
    /// Creates a link numbered by the current link count and gives it the first cached port that no
    /// existing link uses. Example: with ports COM1, COM2 and COM3, and links already on COM1 and
    /// COM2, the new link gets COM3. If every port is taken, the loop assigns nothing and the link
    /// keeps the first port set by the SerialLink constructor. Declared with new, so it hides the
    /// base AddLink only for callers holding a SerialPortHost.
    /// </summary>
    public new SerialLink AddLink()
    {
        SerialLink link;
        string portName;
        string[] allports;
        bool inUse;
        int i;

        portName = null;
        link = new SerialLink(this.links.Count, this);
        allports = this.GetComPorts();
        for (i = 0; i < allports.Length; i++)
        {
            portName = allports[i];
            inUse = false;
            int linkIdx;
            // One existing link on the same port marks the candidate as taken.
            for (linkIdx = 0; linkIdx < this.links.Count; linkIdx++)
            {
                if ((this.links[linkIdx] as SerialLink).Settings.ComSettings.port == portName)
                {
                    inUse = true;
                    break;
                }
            }
            if (!inUse)
            {
                link.Settings.ComSettings.port = portName;
                break;
            }
        }
        // The link is appended even when no free port was found.
        this.links.Add(link);
        return link;
    }

    public string[] GetComPorts()
    {
        return this.comPorts;
    }

    /// <summary>
    /// Makes the link list match the number of Link elements before base.LoadFromXml reads them,
    /// removing surplus links from the end or adding links through AddLink. Example: 3 links and 1
    /// element removes link 2, then link 1. GetElementsByTagName matches descendants at any depth,
    /// not only direct children.
    /// </summary>
    public override void LoadFromXml(XmlNode node, int version, bool onlyModules)
    {
        XmlElement config = (XmlElement)node;
        XmlNodeList links;

        links = config.GetElementsByTagName("Link");
        if (this.links.Count > links.Count)
        {
            // Removing from the highest index down keeps the indices still to be visited valid
            // while the list shrinks.
            for (int i = this.links.Count - 1; i >= links.Count; i--)
            {
                this.RemoveLink(this.links[i] as LinkBase, true);
            }
        }
        else if (this.links.Count < links.Count)
        {
            for (int i = this.links.Count; i < links.Count; i++)
            {
                this.AddLink();
            }
        }
        base.LoadFromXml(node, version, onlyModules);
    }

    /// <summary>
    /// After the base removes the link, each remaining link gets its new position through
    /// ShiftPortNumber, from index 0 upward. This runs whether or not bRenumber is set.
    /// </summary>
    public override void RemoveLink(LinkBase link, bool bRenumber)
    {
        SerialLink mlink;

        base.RemoveLink(link, bRenumber);

        for (int i = 0; i < this.links.Count; i++)
        {
            mlink = this.links[i] as SerialLink;
            mlink.ShiftPortNumber(i);
        }
    }

} // SerialPortHost


[Serializable]
public partial class SerialLink : LinkBase
{
	public ModbusSettings Settings;

	/// <summary>
	/// Sets the serial defaults of 19200 baud, 8 data bits, even parity and one stop bit, plus the
	/// first sorted port if there is one. The node passed in must be a SerialPortHost, because its
	/// port list is read here.
	/// </summary>
	public SerialLink(int nr, InterfaceNode com)
		: base(nr, com, LinkDirection.Primary)
	{
		moduleLinks = new List<SignalLink>(2);
		Settings = new ModbusSettings();
		CommBase.CommBaseSettings sets;

		sets = Settings.ComSettings;
		sets.baudRate = 19200;
		sets.stopBits = CommBase.StopBits.One;
		sets.dataBits = 8;
		sets.parity = CommBase.Parity.Even;
		SerialPortHost com2 = com as SerialPortHost;
		string[] ports = com2.GetComPorts();
		if (ports.Length > 0)
			sets.port = ports[0];
	}

	/// <summary>
	/// Picks one of two image indexes depending on whether the Modbus settings are active.
	/// </summary>
	public override int ImageIndex
    {
        get
        {
            return (Settings.Active) ? 44 : 102;
        }
	}

	/// <summary>
	/// Shows the port followed by the localized master or slave word in parentheses, for example
	/// COM3 followed by the localized Master.
	/// </summary>
	public override string DisplayName
    {
        get
        {
            string mode = Localizer.GetString(Settings.IsMaster ? "Master" : "Slave");
            return string.Format("{0} ({1})", Settings.ComSettings.port, mode);
        }
	}

	/// <summary>
	/// Offers only ModbusSlave modules and returns null once the link already holds 256 module
	/// links; the nr argument is not used.
	/// </summary>
	public override DeviceType[] GetModuleTypes(int nr)
    {
        if (moduleLinks.Count >= 256)
            return null; // 256 is max nr of modules per serial link

        List<DeviceType> allowed = new List<DeviceType>(1);
        allowed.Add(DeviceType.ModbusSlave);
        return LinkBase.ToDeviceTypeArray(allowed);
    }

    /// <summary>
    /// The Modbus settings are written into the element the base creates, so both share one node,
    /// and LoadFromXml reads them back in the same order.
    /// </summary>
    protected override XmlElement SaveToXml(XmlDocument doc, bool onlyModules)
    {
        XmlElement node = base.SaveToXml(doc, onlyModules);
        Settings.SaveToXml(node);
        return node;
    }

    protected override void LoadFromXml(XmlNode node, int version, bool onlyModules)
    {
        base.LoadFromXml(node, version, onlyModules);
        Settings.LoadFromXml(node);
    }

} // SerialLink


[Serializable]
public partial class ModbusSlaveModule : ModuleBase, ISignalModule, IConfigurable
{
	/// <summary>
	/// Kept in 1..247 by the SlaveNr setter, but SerializeSettings writes this field directly.
	/// </summary>
	protected int slaveNr;
	protected ModbusRegisterType regType;
	protected ModbusCoilType coilType;

	/// <summary>
	/// Defaults to slave 1, holding registers and plain coils. SlaveNr is set through the property,
	/// so LiveChange also fires during construction.
	/// </summary>
	public ModbusSlaveModule(IoConfig unit)
		: base(unit, DeviceType.ModbusSlave)
	{
		SlaveNr = 1;
		regType = ModbusRegisterType.HoldingRegister;
		coilType = ModbusCoilType.Coil;
	}

	/// <summary>
	/// Always reports false, whatever the configuration.
	/// </summary>
	public override bool Enabled
    {
        get
        {
            return false;
        }
	}

    /// <summary>
    /// Resizes the analog signal array of the single link. Requests outside 0..1000, or equal to
    /// the current size, are ignored. Shrinking keeps the leading signals; growing appends signals
    /// with registers continuing after the last one.
    /// </summary>
    [ValueName("ReflMemModule.NrAnalogSignals")]
    public virtual int NrAnalogSignals
    {
        get
        {
            return links[0].Analog.Length;
        }
        set
        {
            if (value < 0 || value > 1000) return;
            if (value == links[0].Analog.Length) return;
            ModbusAnalogSignal[] newChannels = new ModbusAnalogSignal[value];
            Array.Copy(links[0].Analog, newChannels, Math.Min(value, links[0].Analog.Length));
            // incr is the number of signals to drop; zero or negative means the array grows.
            int incr = links[0].Analog.Length - value;
            if (incr > 0)
            {
                // Every signal group drops the removed tail while it still refers to the old
                // array, which is replaced only at the end.
                for (int i = 0; i < config.Groups.Count; i++)
                    ((SignalGroup)config.Groups[i]).RemoveSignalRange(links[0].Analog, value, incr);
            }
            else
            {
                // The first new register follows the last existing signal, spaced by half of its
                // type's Incr entry but at least 1. Example: last register 10 with an Incr entry
                // of 4 gives 12, then 13 and 14 for further new signals. With no signals,
                // numbering starts at 0.
                int reg = 0;
                if (links[0].Analog.Length > 0)
                {
                    ModbusAnalogSignal ch = (ModbusAnalogSignal)links[0].Analog[links[0].Analog.Length - 1];
                    reg = ch.Register + Math.Max(1, ModbusAnalogSignal.Incr[(int)ch.Type] / 2);
                }
                for (int i = links[0].Analog.Length; i < newChannels.Length; i++)
                {
                    newChannels[i] = new ModbusAnalogSignal(links[0], i, reg++);
                }
            }
            links[0].Analog = newChannels;
        }
    }

    /// <summary>
    /// Digital counterpart of NrAnalogSignals, with the same 0..1000 limit and group cleanup. New
    /// coils are numbered one past the last coil, or from 0 when there are none.
    /// </summary>
    [ValueName("ReflMemModule.NrDigitalSignals")]
    public virtual int NrDigitalSignals
    {
        get
        {
            return links[0].Digital.Length;
        }
        set
        {
            if (value < 0 || value > 1000) return;
            if (value == links[0].Digital.Length) return;
            ModbusDigitalSignal[] newChannels = new ModbusDigitalSignal[value];
            Array.Copy(links[0].Digital, newChannels, Math.Min(value, links[0].Digital.Length));
            int incr = links[0].Digital.Length - value;
            if (incr > 0)
            {
                for (int i = 0; i < this.config.Groups.Count; i++)
                    ((SignalGroup)this.config.Groups[i]).RemoveSignalRange(links[0].Digital, value, incr);
            }
            else
            {
                int coil = 0;
                if (links[0].Digital.Length > 0)
                {
                    ModbusDigitalSignal ch = (ModbusDigitalSignal)links[0].Digital[links[0].Digital.Length - 1];
                    coil = ch.Coil + 1;
                }
                for (int i = links[0].Digital.Length; i < newChannels.Length; i++)
                {
                    newChannels[i] = new ModbusDigitalSignal(links[0], i, coil++);
                }
            }
            links[0].Digital = newChannels;
        }
    }


    /// <summary>
    /// Clamps to 1..247, so 0 becomes 1 and 300 becomes 247. LiveChange runs on every assignment,
    /// even when the value is unchanged.
    /// </summary>
    [ValueName("ModbusSlaveModule.SlaveNr")]
	public int SlaveNr
    {
        get
        {
            return this.slaveNr;
        }
        set
        {
            this.slaveNr = Math.Max(1, Math.Min(247, value));
            LiveChange();
        }
    }

    /// <summary>
    /// Stores any enum value unchecked and calls LiveChange; CoilType below follows the same
    /// pattern.
    /// </summary>
    [ValueName("ModbusSlaveModule.RegisterType"), DefaultValue(ModbusRegisterType.HoldingRegister)]
    public ModbusRegisterType RegisterType
    {
        get
        {
            return this.regType;
        }
        set
        {
            this.regType = value;
            LiveChange();
        }
    }

    [ValueName("ModbusSlaveModule.CoilType"), DefaultValue(ModbusCoilType.Coil)]
    public ModbusCoilType CoilType
    {
        get
        {
            return coilType;
        }
        set
        {
            coilType = value;
            LiveChange();
        }
    }

    /// <summary>
    /// The property names in the first argument must match signal members such as Register and
    /// RawDataTypeString. The eight width fractions add up to 1.0.
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] props = new ColumnDescriptor[8];

        props[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.38f);
        props[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.08f);
        props[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f);
        props[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f);
        props[4] = new ColumnDescriptor("Register", "Register", EditorKind.SpinEdit_0_65535_1, 0.12f);
        props[5] = new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboRawDataTypeEdit, 0.1f);
        props[6] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        props[7] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f);
        return props;
    }

    /// <summary>
    /// Four columns whose widths also sum to 1.0; the Coil number appears under the BitNr caption.
    /// </summary>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] props = new ColumnDescriptor[4];

        props[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.74f);
        props[1] = new ColumnDescriptor("Coil", "BitNr", EditorKind.SpinEdit_0_65535_1, 0.12f);
        props[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        props[3] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);
        return props;
    }


    /// <summary>
    /// Case-insensitive match on the two numbering column names, Register for analog signals and
    /// Coil for digital ones.
    /// </summary>
    public virtual bool IsRegisterTypeName(string name)
    {
        return (string.Compare(name, "Register", true) == 0 || string.Compare(name, "Coil", true) == 0);
    }

    /// <summary>
    /// Renumbers every signal after the given one in its array so the numbers follow on without
    /// gaps; a signal not found in this module's link is ignored. Digital coils rise by one, so a
    /// signal at coil 5 gives its successors 6, 7 and 8. Each analog register advances by half the
    /// Incr entry of the preceding signal's type, at least 1.
    /// </summary>
    public virtual void RenumberFollowingSignals(string name, SignalBase signal)
    {
        if (signal == null) return;
        ModbusAnalogSignal[] analogs;
        int i;
        ModbusDigitalSignal[] digitals = null;
        int nr;
        ModbusAnalogSignal channel;
        int reg;
        ModbusDigitalSignal chan;

        analogs = null;
        channel = null;
        if (signal.Digital)
        {
            digitals = (ModbusDigitalSignal[])links[0].Digital;
            int idx = Array.IndexOf(digitals, signal);
            if (idx < 0) return;
            chan = digitals[idx];
            nr = chan.Coil;
            for (i = idx + 1; i < digitals.Length; i++)
            {
                nr++;
                digitals[i].Coil = nr;
            }
        }
        else
        {
            analogs = (ModbusAnalogSignal[])links[0].Analog;
            int idx = Array.IndexOf(analogs, signal);
            if (idx < 0) return;
            channel = analogs[idx];
            reg = channel.Register;
            for (i = idx + 1; i < analogs.Length; i++)
            {
                // Assigning through Register clamps each result to 0..65535.
                reg += Math.Max(1, ModbusAnalogSignal.Incr[(int)channel.Type] / 2);
                analogs[i].Register = reg;
                // channel moves along, so the next step uses the type of the signal just
                // renumbered.
                channel = analogs[i];
            }
        }
    }

    /// <summary>
    /// The enums go through int temporaries and are stored back only when write is true. slaveNr is
    /// passed by ref straight to the field, so only the 0..255 limits given apply here, not the
    /// 1..247 clamp of SlaveNr.
    /// </summary>
    internal override void SerializeSettings(bool write, SettingsSerializer top)
    {
        // Basics
        base.SerializeSettings(write, top);

        //specific
        top.Exchange(write, 31, ref slaveNr, 1, 0, 255);
        int reg = (int)regType;
        top.Exchange(write, 67, ref reg, 0, 0, 255);
        if (write)
            regType = (ModbusRegisterType)reg;
        int coil = (int)coilType;
        top.Exchange(write, 68, ref coil, 0, 0, 255);
        if (write)
            coilType = (ModbusCoilType)coil;
    }

	/// <summary>
	/// Builds the single primary link with 32 analog and 32 digital signals. Signal i starts at
	/// register i and coil i, so registers are one apart whatever the data type.
	/// </summary>
	protected override void CreateLinks()
    {
        SignalLink ln = new SignalLink(this, string.Empty, LinkDirection.Primary);
        ModbusAnalogSignal[] analogs = new ModbusAnalogSignal[32];
        ModbusDigitalSignal[] digitals = new ModbusDigitalSignal[32];
        for (int i = 0; i < analogs.Length; i++)
        {
            analogs[i] = new ModbusAnalogSignal(ln, i, i);
            digitals[i] = new ModbusDigitalSignal(ln, i, i);
        }
        ln.Analog = analogs;
        ln.Digital = digitals;
        this.links = new SignalLink[1];
        this.links[0] = ln;
    }

    /// <summary>
    /// Writes the base element without module children, then the slave number and both enums as
    /// integers. AppendSME runs only when onlyModules is true.
    /// </summary>
    protected override XmlElement SaveToXml(XmlDocument doc, bool copy, bool onlyModules)
    {
        XmlElement node = null;

        node = base.SaveToXml(doc, copy, false);
        XmlElement el;
        int val = this.slaveNr;
        XmlHelper.AddElement(node, "SlaveNr", val);
        XmlHelper.AddElement(node, "RegisterType", (int)this.regType);
        XmlHelper.AddElement(node, "CoilType", (int)this.coilType);
        if (onlyModules)
            AppendSME(doc, copy, node);
        el = node;
        return el;
    }

    /// <summary>
    /// Reads its own values before the base, through the properties, so clamping and LiveChange
    /// apply. A missing element falls back to the current value.
    /// </summary>
    protected override void LoadFromXml(XmlNode node, int version, bool copy, bool onlyModules)
    {
        int val = this.slaveNr;
        this.SlaveNr = XmlHelper.LoadElementInt(node, "SlaveNr", val);
        ModbusRegisterType regType = this.regType;
        this.RegisterType = (ModbusRegisterType)XmlHelper.LoadElementInt(node, "RegisterType", (int)regType);
        ModbusCoilType coilType = this.coilType;
        this.CoilType = (ModbusCoilType)XmlHelper.LoadElementInt(node, "CoilType", (int)coilType);

        base.LoadFromXml(node, version, copy, onlyModules);
    }


} // ModbusSlaveModule

[Serializable]
public class ModbusAnalogSignal : ScaledSignal
{
    protected int regNr;

    /// <summary>
    /// New signals start as INT at the given register.
    /// </summary>
    public ModbusAnalogSignal(SignalLink link, int nr, int register)
        : base(link, nr)
    {
        type = IoDataType.INT;
        this.regNr = register;
    }

	/// <summary>
	/// Maps six data types to their names and returns ToString for any other type.
	/// </summary>
	public string RawDataTypeString
    {
        get
        {
			switch (type)
			{
				case IoDataType.INT:
                    return "INT";
				case IoDataType.FLOAT:
                    return "FLOAT";
				case IoDataType.DWORD:
                    return "DWORD";
				case IoDataType.BYTE:
                    return "BYTE";
				case IoDataType.WORD:
                    return "WORD";
				case IoDataType.DINT:
                    return "DINT";
				default:
					return type.ToString();
			}
		}
        set
        {
            // Upper-casing makes the match case-insensitive; any unrecognized name falls back to
            // FLOAT, not to INT.
            value = value.ToUpper();
            
            if (String.Compare(value, "FLOAT") == 0) 
                type = IoDataType.FLOAT;
            else if (String.Compare(value, "INT") == 0) 
                type = IoDataType.INT;
            else if (String.Compare(value, "BYTE") == 0) 
                type = IoDataType.BYTE;
            else if (String.Compare(value, "WORD") == 0) 
                type = IoDataType.WORD;
            else if (String.Compare(value, "DINT") == 0) 
                type = IoDataType.DINT;
            else if (String.Compare(value, "DWORD") == 0) 
                type = IoDataType.DWORD;
            else 
                type = IoDataType.FLOAT;
        }
    }


    /// <summary>
    /// The setter clamps to 0..65535, while SerializeSettings writes the field without it.
    /// </summary>
    public int Register
    {
        get { return regNr; }
        set { regNr = Math.Max(0, Math.Min(65535, value)); }
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool copy)
    {
        XmlElement node;

        node = base.CreateXmlElement(doc, copy);
        XmlHelper.AddElement(node, "Register", this.regNr);
        return node;
    }

    /// <summary>
    /// A missing Register element keeps the current register, and any loaded value passes through
    /// the clamp.
    /// </summary>
    public override void LoadXml(XmlNode node, int version, bool copy)
    {
        base.LoadXml(node, version, copy);
        Register = XmlHelper.LoadElementInt(node, "Register", this.regNr);
    }

    /// <summary>
    /// Exchanges the register within 0..32767 and the data type as its name string, before the base
    /// settings. The name is written back through RawDataTypeString only when write is true, so
    /// unknown names become FLOAT.
    /// </summary>
    internal override void SerializeSettings(bool write, SignalSerializer top)
    {
        string type = null;

        top.Exchange(write, 114, ref regNr, regNr, 0, 32767);
        type = RawDataTypeString;
        top.Exchange(write, 102, ref type, type, 100);
        if (write)
            RawDataTypeString = type;
        base.SerializeSettings(write, top);
    }

} // ModbusAnalogSignal




[Serializable]
public class ModbusDigitalSignal : SignalBase
{
    protected int coilNr;

    public ModbusDigitalSignal(SignalLink link, int nr, int coil)
        : base(link, nr, true)
    {
        this.coilNr = coil;
    }

    public int Coil
    {
        get { return this.coilNr; }
        // Clamps to 0..65535; SerializeSettings below writes the field directly within 0..32767.
        set { this.coilNr = Math.Max(0, Math.Min(65535, value)); }
    }

	public override XmlElement CreateXmlElement(XmlDocument doc, bool copy)
    {
        XmlElement node;

        node = base.CreateXmlElement(doc, copy);
        XmlHelper.AddElement(node, "Coil", this.coilNr);
        return node;
    }

    public override void LoadXml(XmlNode node, int version, bool copy)
    {
        base.LoadXml(node, version, copy);
        // A missing Coil element keeps the current coil number.
        Coil = XmlHelper.LoadElementInt(node, "Coil", this.coilNr);
    }

    internal override void SerializeSettings(bool write, SignalSerializer top)
    {
        top.Exchange(write, 116, ref coilNr, coilNr, 0, 32767);
        base.SerializeSettings(write, top);
    }
} // ModbusDigitalSignal
