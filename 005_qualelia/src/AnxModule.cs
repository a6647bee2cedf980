/*
 * Configures an I/O module whose signals are addressed by drop number, register (0–63) and, for
 * digital signals, bit (0–15), all in one primary link. The count setters grow or shrink the
 * signal arrays. Shrinking removes the cut signals from every configured group. Growing gives new
 * signals addresses that continue after the last existing one. RecalculateAddresses re-packs the
 * signals after an edited one in the same way, and Validate flags active analog signals that run
 * past register 63. An optional AnxModule2 device gates Enabled and serves as the validation
 * rules.
 */
using System;

[Serializable]
public partial class AnxModule : ModuleBase, IConfigurable, ISignalModule, IPersistable2
{
    /// <summary>
    /// Optional device object; when it is null, Enabled falls back to the module's own flag and
    /// ValidationRules returns null.
    /// </summary>
    protected AnxModule2 device;
    /// <summary>
    /// Stored sample rate; the property setter keeps it within 50000 to 163830000.
    /// </summary>
    protected int anxSampleRate;

    /// <summary>
    /// Number of analog signals in the single link. Values outside 0..1000, or equal to the current
    /// count, are ignored. Shrinking drops the tail signals from every group before the array is
    /// replaced. Growing keeps the existing signals and appends new ones with continuing addresses.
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
            int i;
            ScaledSignal[] signals = null;
            int j;
            RegisterSignal last = null;
            if (value < 0 || value > 1000)
            {
                return;
            }
            if (value == links[0].Analog.Length)
            {
                return;
            }

            signals = new RegisterSignal[value];
            // Existing signals are kept up to the smaller of the old and new counts, so shrinking
            // truncates the tail and growing leaves the new slots null until the loop below fills
            // them.
            Array.Copy(links[0].Analog, signals, Math.Min(value, links[0].Analog.Length));
            // A positive nr is the count of signals being removed, starting at index value; the
            // groups are cleaned up while links[0].Analog still holds the old array, which is only
            // replaced at the end.
            int nr = links[0].Analog.Length - value;
            if (nr > 0)
            {
                for (j = 0; j < config.Groups.Count; j++)
                {
                    ((SignalGroup)config.Groups[j]).RemoveSignalRange(links[0].Analog, value, nr);
                }
            }
            else
            {
                // With no existing signals, numbering starts at drop 1, register 0.
                int dropNr = 1;
                nr = 0;
                if (links[0].Analog.Length > 0)
                {
                    last = links[0].Analog[links[0].Analog.Length - 1] as RegisterSignal;
                    dropNr = last.DropNr;
                    nr = last.RegisterNr;
                    // The first new signal starts just past the last one, which spans Incr[type]/2
                    // registers. For example, last at register 62 with a width of 2 gives 64,
                    // which wraps to register 0 of the next drop.
                    nr += SignalBase.Incr[(int)last.Type] / 2;
                    if (nr >= 64)
                    {
                        dropNr = dropNr + 1;
                        nr = 0;
                    }
                }

                // Each new signal takes one register regardless of its type; register 64 wraps to
                // register 0 of the next drop.
                for (i = links[0].Analog.Length; i < signals.Length; i++)
                {
                    signals[i] = new RegisterSignal(links[0], i, dropNr, nr);
                    nr = nr + 1;
                    if (nr >= 64)
                    {
                        dropNr = dropNr + 1;
                        nr = 0;
                    }
                }
            }
            links[0].Analog = signals;
        }
    }



    /// <summary>
    /// Same resize rules as NrAnalogSignals, applied to the digital array, with new signals packed
    /// 16 bits per register.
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
            int i;
            SignalBase[] signals = null;
            int dropNr, k;
            TextSignal last = null;
            if (value < 0 || value > 1000)
            {
                return;
            }
            if (value == links[0].Digital.Length)
            {
                return;
            }

            signals = new TextSignal[value];
            Array.Copy(links[0].Digital, signals, Math.Min(value, links[0].Digital.Length));
            int nr = links[0].Digital.Length - value;
            if (nr > 0)
            {
                for (k = 0; k < config.Groups.Count; k++)
                {
                    ((SignalGroup)config.Groups[k]).RemoveSignalRange(links[0].Digital, value, nr);
                }
            }
            else
            {
                // Starting at bit -1 makes the first signal of an empty list land on bit 0 of
                // register 0, drop 1; otherwise numbering continues from the last signal's bit.
                int bit = -1;
                dropNr = 1;
                nr = 0;
                if (links[0].Digital.Length > 0)
                {
                    last = links[0].Digital[links[0].Digital.Length - 1] as TextSignal;
                    dropNr = last.DropNr;
                    nr = last.RegisterNr;
                    bit = last.BitNr;
                }
                for (i = links[0].Digital.Length; i < signals.Length; i++)
                {
                    // The bit is advanced before use. For example, last at register 3 bit 15 gives
                    // bit 16, which wraps to bit 0 of register 4; register 64 in turn wraps to
                    // register 0 of the next drop.
                    bit = bit + 1;
                    if (bit > 15)
                    {
                        bit = 0;
                        nr++;
                        if (nr >= 64)
                        {
                            nr = 0;
                            dropNr++;
                        }
                    }
                    signals[i] = new TextSignal(links[0], i, dropNr, nr, bit);
                }
            }
            links[0].Digital = signals;
        }
    }


    /// <summary>
    /// Reports enabled only when both the module's own flag and the attached device are enabled;
    /// without a device, only the module's flag counts.
    /// </summary>
    public override bool Enabled
    {
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        get
        {
            bool val;
            if (device != null)
            {
                int enabled;
                if (bEnabled && device.Enabled)
                {
                    enabled = 1;
                }
                else
                {
                    enabled = 0;
                }
                val = enabled != 0;
            }
            else
                val = bEnabled;
            return val;
        }
    }

    /// <summary>
    /// Column order follows the indexes, not the order of assignment: Name, Unit, Gain, Offset,
    /// DropNr, Register, DataType, Active. The float arguments sum to 1.0 (0.44 + 5 × 0.08 + 0.1 +
    /// 0.06).
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null; 
            columns = new ColumnDescriptor[8];
            columns[6] = new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboRawDataType1632Edit, 0.1f);
            columns[7] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
            columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.44f);
            columns[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.08f);
            columns[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f);
            columns[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f);
            columns[4] = new ColumnDescriptor("DropNr", "DropNr", EditorKind.SpinEdit_0_55_1, 0.08f);
            columns[5] = new ColumnDescriptor("RegisterNr", "Register", EditorKind.SpinEdit_0_63_1, 0.08f);
        return columns;

    }

    /// <summary>
    /// Digital columns in index order are Name, DropNr, Register, BitNr, Active; the float
    /// arguments again sum to 1.0.
    /// </summary>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null;
        {
            columns = new ColumnDescriptor[5];
            columns[2] = new ColumnDescriptor("RegisterNr", "Register", EditorKind.SpinEdit_0_63_1, 0.08f);
            columns[3] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_15_1, 0.08f);
            columns[4] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
            columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.7f);
            columns[1] = new ColumnDescriptor("DropNr", "DropNr", EditorKind.SpinEdit_0_55_1, 0.08f);
        }
        return columns;

    }



    /// <summary>
    /// True for DropNr, RegisterNr or BitNr compared case-insensitively, so "registernr" matches;
    /// any other name, including null, gives false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool IsRegisterField(string field)
    {
        int isRegister;
        if (string.Compare(field, "RegisterNr", true) != 0 && string.Compare(field, "BitNr", true) != 0 && string.Compare(field, "DropNr", true) != 0)
        {
            isRegister = 0;
        }
        else
        {
            isRegister = 1;
        }
        bool val = isRegister != 0;
        return val;
    }



    /// <summary>
    /// Re-packs the address of every signal after the given one so they follow on from it without
    /// gaps; the given signal and those before it are left unchanged. A null signal, or one not
    /// found in its link array, returns without changes.
    /// </summary>
    public virtual void RecalculateAddresses(string field, SignalBase signal)
    {
        RegisterSignal[] analog;
        TextSignal[] digital = null;
        int j, bit, registerNr, dropNr;
        RegisterSignal analogSignal;
        TextSignal digitalSignal = null;
        analog = null;
        analogSignal = null;
        if (signal == null)
        {
            return;
        }
        if (signal.Digital)
        {
            digital = links[0].Digital as TextSignal[];
            int index = Array.IndexOf(digital, signal);
            if (index < 0)
            {
                return;
            }
            digitalSignal = digital[index];
            bit = digitalSignal.BitNr;
            registerNr = digitalSignal.RegisterNr;
            dropNr = digitalSignal.DropNr;

            // Digital signals take one bit each. For example, an edited signal at register 5 bit
            // 14 gives the next ones bit 15, then register 6 bit 0; register 64 wraps to register
            // 0 of the next drop.
            for (j = index + 1; j < digital.Length; j++)
            {
                bit = bit + 1;
                if (bit >= 16)
                {
                    bit = 0;
                    registerNr = registerNr + 1;
                    if (registerNr >= 64)
                    {
                        dropNr = dropNr + 1;
                        registerNr = 0;
                    }
                }
                digital[j].DropNr = dropNr;
                digital[j].RegisterNr = registerNr;
                digital[j].BitNr = bit;
            }
        }
        else
        {
            analog = links[0].Analog as RegisterSignal[];
            int index = Array.IndexOf(analog, signal);
            if (index < 0)
            {
                return;
            }
            analogSignal = analog[index];
            registerNr = analogSignal.RegisterNr;
            dropNr = analogSignal.DropNr;
            // Each following signal is placed after the previous one by that previous signal's
            // width Incr[type]/2, so the width is refreshed from each signal after it is placed.
            // For example, a width-2 signal at register 10 puts the next one at 12.
            int incr = SignalBase.Incr[(int)analogSignal.Type] / 2;
            for (j = index + 1; j < analog.Length; j++)
            {
                registerNr = registerNr + incr;
                // Any overshoot past 63 resets to register 0 of the next drop instead of carrying
                // the remainder.
                if (registerNr >= 64)
                {
                    dropNr = dropNr + 1;
                    registerNr = 0;
                }
                analog[j].DropNr = dropNr;
                analog[j].RegisterNr = registerNr;
                incr = SignalBase.Incr[(int)analog[j].Type] / 2;
            }
        }
    }



    /// <summary>
    /// Returns the base property collection with AnxSampleRate appended, wrapped in a
    /// UnitPropertyDescriptor that also receives the lock flag.
    /// </summary>
    public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
    {
        System.ComponentModel.PropertyDescriptorCollection properties;
        System.ComponentModel.PropertyDescriptor descriptor;
        System.ComponentModel.PropertyDescriptorCollection own = null;
        properties = null;
        descriptor = null;
        // Passing true for noCustomTypeDesc reads the reflected properties directly, so this
        // lookup does not call back into this override.
        own = System.ComponentModel.TypeDescriptor.GetProperties(this, attributes, true);
        properties = base.GetProperties(attributes);
        descriptor = own["AnxSampleRate"];
        properties.Add(new UnitPropertyDescriptor(10000, "ms", descriptor, bLocked));
        return properties;
    }


    /// <summary>
    /// Exposes the attached device as the validation rules; it is null when no device is set.
    /// </summary>
    public virtual IValidationRules ValidationRules
    {
        get
        {
            return device;
        }
    }


    public virtual AnxModule2 Device
    {
        get
        {
            return device;
        }
        set
        {
            device = value;
        }
    }


    /// <summary>
    /// The setter clamps rather than rejects, so 10 becomes 50000 and 200000000 becomes 163830000.
    /// </summary>
    [ValueName("AnxModule.AnxSampleRate")]
    public virtual int AnxSampleRate
    {
        get
        {
            return anxSampleRate;
        }
        set
        {
            anxSampleRate = Math.Max(50000, Math.Min(163830000, value));
        }
    }


    /// <summary>
    /// Checks only active analog signals. A signal fits if its register plus its width Incr[type]/2
    /// is at most 64: register 62 with width 2 passes (64), register 63 fails (65). Failing signals
    /// get a localized error string and a context error, and the result becomes false. Passing
    /// signals have their error string cleared, while inactive ones keep theirs. Digital signals
    /// are not checked.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public override bool Validate(ValidationContext context, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool verbose)
    {
        RegisterSignal signal;
        int i;
        ScaledSignal[] signals = null;
        signal = null;
        bool val = true;
        signals = links[0].Analog;
        for (i = 0; i < signals.Length; i++)
        {
            signal = (RegisterSignal)signals[i];
            if (!signal.Active) continue;
            if (signal.RegisterNr + SignalBase.Incr[(int)signal.Type] / 2 > 64)
            {
                signal.ErrorString = Localizer.GetString("InvalidRegister");
                context.AddMessage(qualelia.qualeliaMessageType.Error, signal.IdString + " : " + signal.ErrorString);
                context.HasErrors = true;
                val = false;
            }
            else
            {
                signal.ErrorString = "";
            }
        }
        return val;
    }


    internal override void SerializeSettings([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool load, SettingsSerializer serializer)
    {
        base.SerializeSettings(load, serializer);
        // Runs after the base settings and passes the same 50000 to 163830000 bounds that the
        // property setter enforces.
        serializer.Exchange(load, 35, ref anxSampleRate, anxSampleRate, 50000, 163830000);
    }




    /// <summary>
    /// Builds the single primary link with 32 analog and 32 digital signals on drop 1. Analog
    /// signal i sits at register i; digital signal i sits at register i/16, bit i%16, so i = 17
    /// gives register 1, bit 1.
    /// </summary>
    protected override void CreateLinks()
    {
        links = new SignalLink[1];
        links[0] = new DeviceLink(this, string.Empty, LinkDirection.Primary);
        links[0].Analog = new RegisterSignal[32];
        links[0].Digital = new TextSignal[32];
        for (int i = 0; i < 32; i++)
        {
            links[0].Analog[i] = new RegisterSignal(links[0], i, 1, i);
            links[0].Digital[i] = new TextSignal(links[0], i, 1, i / 16, i % 16);
        }
    }





    protected override System.Xml.XmlElement SaveToXml(System.Xml.XmlDocument doc, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool full, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool includeSignals)
    {
        System.Xml.XmlElement val = null;
        val = base.SaveToXml(doc, full, includeSignals);
        // The sample rate is added to the element after the base has filled it.
        qualelia.Utility.XmlHelper.AddElement(val, "AnxSampleRate", anxSampleRate);
        return val;
    }

    protected override void LoadFromXml(System.Xml.XmlNode node, int version, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool importing, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool includeSignals)
    {
        // Reading goes through the AnxSampleRate setter, so a stored value outside the range is
        // clamped; the rate is read before the base loads the rest.
        AnxSampleRate = qualelia.Utility.XmlHelper.LoadElementInt(node, "AnxSampleRate", AnxSampleRate);
        base.LoadFromXml(node, version, importing, includeSignals);            
    }
}
