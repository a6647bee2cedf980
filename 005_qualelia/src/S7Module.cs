/*
 * Represents a CPU module reached as a slave at a bus and slave number, linked to a master device
 * module that controls whether it counts as enabled and whether it registers anything. CreateLinks
 * fills a single CPU link with 64 analog and 64 digital signals. RegisterSignals lays the valid
 * signals into a byte map, digital signals as consecutive bits from offset 0 and analog signals
 * sorted by width from offset 8, and passes each one to the header. Timebase is snapped to
 * multiples of 10000, while link mode and link timebase are fixed values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;

/// <summary>
/// Siemens S7
/// </summary>
[Serializable]
public partial class S7Module : ModuleBase, ICpuModule, IConfigurable3, IRegistrable
{
    #region Variables

    protected string cpuName;

    protected ModuleSettings settings;

    protected int slaveNr;
    protected int busNr;
    /// <summary>
    /// The master device; SignalWriter, S7Device and MasterModule all read and write this one
    /// field.
    /// </summary>
    protected DpSnifferModule device;

    #endregion

    #region Constructor

    public S7Module(IoConfig config, DeviceType type)
        : base(config, type)
    {
        this.cpuName = String.Empty;
        this.slaveNr = 10;
        this.busNr = 0;
        this.settings = new ModuleSettings(false, false);
    }

    #endregion

    #region Properties

    [Editor(typeof(S7CpuNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ValueName("S7Module.CPUName")]
    public virtual string CPUName
    {
        get
        {
            return this.cpuName;
        }
        set
        {
            // Null is ignored, so cpuName is never null and HasCpuName can compare safely against
            // an empty string.
            if (value == null) return;
            this.cpuName = value;
        }
    }

    public virtual bool HasCpuName
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return String.Compare(this.cpuName, String.Empty) != 0;
        }
    }

    [ValueName("L2BModule.SlaveNr")]
    public virtual int SlaveNr
    {
        get
        {
            return this.slaveNr;
        }
        set
        {
            // Slave numbers are clamped to 1..127, and bus numbers below are clamped to 0..1.
            this.slaveNr = Math.Max(1, Math.Min(127, value));
        }
    }

    [ValueName("")]
    public int BusNr
    {
        get
        {
            return this.busNr;
        }
        set
        {
            this.busNr = Math.Max(0, Math.Min(1, value));
        }
    }

    public ModuleSettings Settings
    {
        get
        {
            return this.settings;
        }
    }

    public override bool SupportsWriting
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return true;
        }
    }

    [ValueName("FobFastModule.LinkMode")]
    [RefreshProperties(RefreshProperties.All)]
    public virtual MessageCycleTime LinkMode
    {
        get
        {
            // Always reports this value, and the setter below discards any assignment;
            // LinkTimebase follows the same rule.
            return MessageCycleTime.Msg18_800usec;
        }
        set
        {
        }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ValueName("FobFastModule.LinkTimebase")]
    public virtual int LinkTimebase
    {
        get
        {
            return 10000;
        }
        set
        {
        }
    }

    public override int Timebase
    {
        set
        {
            value = Math.Min(value, 10000000);

            // calculate the minimum
            int minTimeBase = 10000;
            value = Math.Max(value, minTimeBase);
            // The value is clamped to 10000..10000000 and then rounded to the nearest multiple of
            // 10000, with ties going down: 25000 gives 20000 and 26000 gives 30000.
            int lowerCand = Math.Max(minTimeBase, (value / minTimeBase) * minTimeBase);
            int higherCand = (value / minTimeBase + 1) * minTimeBase;
            if (value - lowerCand <= higherCand - value)
                this.timebase = lowerCand;
            else
                this.timebase = higherCand;

            // Setting a timebase here detaches the module from the global timebase.
            useGlobalTimebase = false;
        }
    }

    public override bool Enabled
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            // With a master attached, the module counts as enabled only when both it and the
            // master are enabled.
            return device != null ? (bEnabled && device.Enabled) : bEnabled;
        }
    }
    #endregion

    #region Methods
    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection pdc = null;
        PropertyDescriptorCollection basePDs = null;
        PropertyDescriptor pd = null;
        pdc = TypeDescriptor.GetProperties(this, attributes, true);
        basePDs = base.GetProperties(attributes);

        pd = pdc["CPUName"];
        basePDs.Add(new LockedPropertyDescriptor(pd, bLocked));
        pd = pdc["BusNr"];
        basePDs.Add(new LockedPropertyDescriptor(pd, bLocked));
        pd = pdc["SlaveNr"];
        basePDs.Add(new LockedPropertyDescriptor(pd, bLocked));

        return basePDs;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Validate(ValidationContext context, [MarshalAs(UnmanagedType.U1)] bool isRunning)
    {
        return base.Validate(context, isRunning);
    }

    /// <summary>
    /// gives the associated S7Device of this module
    /// </summary>
    public virtual IValidationRules SignalWriter
    {
        get { return device; }
    }

    public virtual DpSnifferModule S7Device
    {
        get { return device; }
        set { device = value; }
    }

    public virtual ModuleBase MasterModule
    {
        get { return device; }
        // The cast throws if the value is a ModuleBase that is not a DpSnifferModule.
        set { device = (DpSnifferModule)value; }
    }

    public virtual void RegisterSignals(ConfigWriter header)
    {
        // Nothing is registered until a master device is attached.
        if (device == null) return;
        links[0].region = header.MobyList;
        int offset = 0, bitNr = 0, curModuleNr = moduleNr;
        string portPrefix = "(" + curModuleNr.ToString() + ") " + Name;
        SignalBase[] dArr = links[0].Digital;
        for (int i = 0; i < dArr.Length; ++i)
        {
            SignalBase sig = dArr[i];
            // An invalid signal is skipped without taking a bit, so the valid signals stay packed
            // together.
            if (sig.Valid == false) continue;
            header.AddMOByIfMapping(portPrefix, sig, this.busNr, slaveNr, 1, offset, bitNr);
            ++bitNr;
            // After 32 bits the count moves to the next 4-byte word; the 64 default digital
            // signals fill offsets 0 and 4, just below where analog signals start.
            if (bitNr == 32)
            {
                bitNr = 0;
                offset += 4;
            }
        }
        //add ai's
        offset = 8;
        S7AnalogSignal[] aArr = GetValidAnalogSignals();
        for (int i = 0; i < aArr.Length; ++i)
        {
            S7AnalogSignal asig = aArr[i];
            // Offsets are assigned in sorted order, widest types first, so each type's signals sit
            // together starting at 8.
            asig.offset = offset;
            offset += SignalBase.Incr[(int)asig.Type];
        }
        ScaledSignal[] analArr = links[0].Analog;
        for (int i = 0; i < analArr.Length; ++i)
        {
            ScaledSignal asig = analArr[i];
            if (asig.Valid == false) continue;
            // Signals are registered in link order but use the offsets assigned above.
            header.AddMOByIfMapping(portPrefix, asig, this.busNr, slaveNr, 1, asig.offset);
        }
    }
    public virtual int[] GetActiveSlaves(int busNr)
    {
        int[] response = null;
        // A module sits on one bus only, so it reports a one-entry array with its own slave number
        // for that bus and an empty array for any other.
        if (busNr == this.busNr)
        {
            response = new int[1];
            response[0] = slaveNr;
        }
        else
            response = new int[0];
        return response;
    }

    public virtual S7AnalogSignal[] GetValidAnalogSignals()
    {
        int i;
        List<S7AnalogSignal> analogList = new List<S7AnalogSignal>(links[0].Analog.Length);
        S7AnalogSignal signal;
        ScaledSignal[] analogArray = links[0].Analog;
        for (i = 0; i < analogArray.Length; ++i)
        {
            signal = (S7AnalogSignal)analogArray[i];
            if (signal.Valid)
                analogList.Add(signal);
        }
        // sort
        analogList.Sort(new Comparison<S7AnalogSignal>(CompareSignals));
        // To array
        return analogList.ToArray();
    }

    protected override void CreateLinks()
    {
        links = new CpuLink[1];
        links[0] = new CpuLink(this, String.Empty, LinkDirection.Primary);
        // Every signal is created as an S7 signal, which GetValidAnalogSignals relies on when it
        // casts each one.
        links[0].Analog = new S7AnalogSignal[64];
        links[0].Digital = new S7DigitalSignal[64];
        for (int i = 0; i < 64; ++i)
        {
            links[0].Analog[i] = new S7AnalogSignal(links[0], i);
            links[0].Digital[i] = new S7DigitalSignal(links[0], i);
        }
    }

    protected int CompareSignals(S7AnalogSignal x, S7AnalogSignal y)
    {
        // Wider types come first: with increments 4 and 2, 2 - 4 = -2 puts the 4-byte signal
        // ahead, and equal widths fall back to ascending signal number.
        if (SignalBase.Incr[(int)x.Type] != SignalBase.Incr[(int)y.Type])
            return SignalBase.Incr[(int)y.Type] - SignalBase.Incr[(int)x.Type];
        return (int)(x.signalId.SignalNr - y.signalId.SignalNr);
    }

    #endregion
}
