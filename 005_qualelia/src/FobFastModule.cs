/*
 * Sets up a generic CAN module whose signals are placed into a shared byte layout.
 * GenericCanModule creates one ChannelLink that holds 64 AnalogSignal6 and 64 DigitalSignal6
 * entries. Each entry gets a bus, COB number, access kind and address, and editing one entry can
 * push new addresses onto the entries after it. PopulateLayout passes every valid signal to a
 * SignalTableBuilder, which gives analog values byte offsets below 1984 and packs up to 512
 * digital bits into 32-bit words after that point. Commit then installs the built arrays on the
 * builder's link, and module and signal settings persist through XML and a tagged settings
 * serializer.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Collections.Generic;
using qualelia.Utility;
using DataType = IoDataType;

/// <summary>
/// Collects source signals for one link and assigns their offsets; call the Add methods for every
/// signal, then Commit once. Analog and digital signals use separate counters, so the order of
/// analog calls relative to digital calls does not matter.
/// </summary>
public class SignalTableBuilder
{
    /// <summary>
    /// Link that receives the finished source arrays when Commit runs.
    /// </summary>
    protected SignalLink link;
    protected List<SourceSignal> analogs;
    protected List<Dig512SourceSignal> digitals;
    /// <summary>
    /// Added to each signal's layout offset, so offsets are absolute rather than relative to the
    /// digital or analog area.
    /// </summary>
    protected int baseOffset;
    protected int region;
    /// <summary>
    /// Running byte count of the analog area. It also serves as the next analog signal's CanOffset.
    /// </summary>
    protected int analogSize;
    /// <summary>
    /// Running count of digital bits. Bit n lives in 32-bit word n/32 at bit n%32.
    /// </summary>
    protected int digitalSize;

    public int Region
    {
        get { return region; }
    }

    /// <summary>
    /// Gives the signal the current analogSize as its offset and then advances by the byte size of
    /// its type. For example, with baseOffset 100, analogSize 8 and a 4-byte type, CanOffset
    /// becomes 8, signal.offset becomes 108 and analogSize becomes 12.
    /// </summary>
    public void AddAnalogSignal(string prefix, ScaledSignal signal, int busNr, int cobNr, int access, int address, bool extendedCobNr, double defaultValue)
    {
        // The index is the current list count, so sources are numbered in the order they are
        // added.
        SourceSignal source = new SourceSignal(link, analogs.Count, prefix, signal, extendedCobNr);
        source.BusNr = busNr;
        source.CobNr = cobNr;
        source.Access = (SignalAccess)access;
        source.Address = address;
        source.Type = signal.Type;
        source.DefaultValue = defaultValue;
        source.Name = signal.IdString + ": " + signal.Name;
        source.Unit = signal.Unit;
        source.ScaleGain = signal.ScaleGain;
        source.ScaleOffset = signal.ScaleOffset;
        source.CanOffset = analogSize;
        // This writes the offset back onto the caller's signal before the room check runs.
        signal.offset = baseOffset + analogSize;
        analogSize += SignalBase.Incr[(int)signal.Type];
        // The check runs after the increment, so a signal that ends exactly at byte 1984 still
        // fits. A signal that overruns throws and is not added, but its offset has already been
        // written.
        if (analogSize > 1984)
            throw new Exception(Localizer.Format("DpmsNoMoreAnalogRoom", signal.IdString + " " + signal.Name));
        analogs.Add(source);
    }

    /// <summary>
    /// Packs one bit per call into the digital area that starts at byte 1984. A bitNr above 7
    /// carries into the byte address: address 4 with bitNr 11 becomes address 5, bit 3.
    /// </summary>
    public void AddDigitalSignal(string prefix, SignalBase signal, int busNr, int cobNr, int access, int address, int bitNr, bool extendedCobNr, double defaultValue)
    {
        Dig512SourceSignal source = new Dig512SourceSignal(link, digitals.Count, prefix, signal, extendedCobNr);
        source.BusNr = busNr;
        source.CobNr = cobNr;
        source.Access = (SignalAccess)access;
        source.Address = address + bitNr / 8;
        source.BitNr = bitNr % 8;
        source.DefaultValue = defaultValue;
        source.Name = signal.IdString + ": " + signal.Name;
        // Each group of 32 bits takes a 4-byte word. The 40th digital signal (digitalSize 39) gets
        // word 1, so CanOffset is 1988 and mask is 1<<7 = 0x80. At most 512 bits fill 16 words,
        // which ends the area at byte 2048.
        source.CanOffset = digitalSize / 32 * 4 + 1984;
        source.mask = 1 << digitalSize % 32;
        signal.offset = baseOffset + 1984 + digitalSize / 32 * 4;
        signal.mask = 1 << digitalSize % 32;
        digitalSize++;
        // The count is checked after the increment, so exactly 512 signals are accepted and the
        // 513th throws.
        if (digitalSize > 512)
            throw new Exception(Localizer.Format("DpmsNoMoreDigitalRoom", signal.IdString + " " + signal.Name));
        digitals.Add(source);
    }

    /// <summary>
    /// Replaces the link's analog and digital arrays with everything added so far and lets the link
    /// refresh. Signals added after this call are not published until Commit runs again.
    /// </summary>
    public void Commit()
    {
        link.Analog = analogs.ToArray();
        link.Digital = digitals.ToArray();
        link.UpdateSignals();
    }
}

[Serializable]
public class ChannelLink : SignalLink
{
    public ChannelLink(ModuleBase module, string name, LinkDirection direction)
        : base(module, name, direction)
    {
    }

    /// <summary>
    /// A channel counts as available only while its module has a gateway parent and that gateway is
    /// enabled.
    /// </summary>
    public override bool IsAvailable
    {
        get
        {
            CanGatewayModule gateway = (module as ChildModule).DeviceParent;
            if (gateway == null || !gateway.Enabled)
                return false;
            else
                return true;
        }
    }
}

/// <summary>
/// CAN child module with a single primary link of configurable analog and digital signals. It
/// depends on its gateway for the enabled state and the validation rules.
/// </summary>
[Serializable]
public class GenericCanModule : ModuleBase, ChildModule, IConfigurable, ISignalModule, IConfigurable3
{
    /// <summary>
    /// Parent gateway set through DeviceParent. It may be null until the module is attached.
    /// </summary>
    protected CanGatewayModule device;
    /// <summary>
    /// Module-wide option saved to XML and settings. GetProperties also exposes it under the lock
    /// state.
    /// </summary>
    protected bool bExtendedCobNr;
    /// <summary>
    /// When true, PopulateLayout passes each signal's DefaultValue to the builder. Otherwise it
    /// passes NaN.
    /// </summary>
    protected bool bDefaultOnTimeout;

    public GenericCanModule(IoConfig conf)
        : base(conf, DeviceType.CanGen)
    {
        bDefaultOnTimeout = false;
    }

    /// <summary>
    /// Clamps the value to 10000..10000000 and rounds it to the nearest multiple of 10000, with
    /// ties rounding down. For example, 25000 becomes 20000, 26000 becomes 30000 and 3000 becomes
    /// 10000. Setting any value turns off the global timebase.
    /// </summary>
    public override int Timebase
    {
        set
        {
            value = Math.Min(value, 10000000);
            int step = 10000;
            value = Math.Max(value, step);
            int tens = Math.Max(step, value / step * step);
            int other = (value / step + 1) * step;
            if (value - tens <= other - value)
                timebase = tens;
            else
                timebase = other;
            useGlobalTimebase = false;
        }
    }

    #region  Properties sent to Host

    public override bool IsChildModule
    {
        get
        {
            return true;
        }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ValueName("FobFastModule.LinkMode")]
    public virtual MessageCycleTime LinkMode
    {
        // Fixed value; the setter discards assignments, and LinkTimebase below does the same with
        // 10000.
        get { return MessageCycleTime.Msg18_800usec; }
        set { }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ValueName("FobFastModule.LinkTimebase")]
    public virtual int LinkTimebase
    {
        get { return 10000; }
        set { }
    }

    /// <summary>
    /// A module attached to a gateway is enabled only when both its own flag and the gateway are
    /// enabled. A module without a gateway uses its own flag alone.
    /// </summary>
    public override bool Enabled
    {
        get
        {
            if (device != null)
                return (bEnabled && device.Enabled) ? true : false;
            else
                return bEnabled;
        }
    }

    [ValueName("FobFastModule.NrAnalogSignals")]
    public virtual int NrAnalogSignals
    {
        // Reports the current length of link 0's analog array, which starts at 64 from
        // CreateLinks.
        get { return links[0].Analog.Length; }
        set
        {
            // Requests are clamped to 0..512, so 600 becomes 512 and -3 becomes 0. Offsets are
            // recomputed after every resize.
            value = Math.Min(512, Math.Max(value, 0));
            ResizeAnalogSignals(0, value);
            UpdateSignalOffsets();
        }
    }

    [ValueName("FobFastModule.NrDigitalSignals")]
    public virtual int NrDigitalSignals
    {
        get { return links[0].Digital.Length; }
        // Same clamping and offset update as NrAnalogSignals, applied to the digital array.
        set
        {
            value = Math.Min(512, Math.Max(value, 0));
            ResizeDigitalSignals(0, value);
            UpdateSignalOffsets();
        }
    }

    [ValueName("CanGenericModule.ExtendedCobNr")]
    [DefaultValue(false)]
    public bool ExtendedCobNr
    {
        get { return this.bExtendedCobNr; }
        set { this.bExtendedCobNr = value; }
    }

    [DefaultValue(false)]
    [ValueName("CCanGenericModule.DefaultValueOnTimeout")]
    public bool DefaultValueOnTimeout
    {
        get { return this.bDefaultOnTimeout; }
        set { this.bDefaultOnTimeout = value; }
    }

    #endregion

    /// <summary>
    /// Starts from the base module's descriptors and adds the two CAN options, each wrapped so it
    /// follows bLocked.
    /// </summary>
    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection basicDescriptors = null;
        PropertyDescriptorCollection collection = null;
        PropertyDescriptor property = null;

        // Passing true reads the declared properties directly rather than going through a custom
        // type descriptor. The two options are then looked up in that list by name.
        basicDescriptors = TypeDescriptor.GetProperties(this, attributes, true);
        collection = base.GetProperties(attributes);
        property = basicDescriptors["ExtendedCobNr"];
        collection.Add(new LockedPropertyDescriptor(property, this.bLocked));
        property = basicDescriptors["DefaultValueOnTimeout"];
        collection.Add(new LockedPropertyDescriptor(property, this.bLocked));

        return collection;
    }

    /// <summary>
    /// Column layout for the analog grid. The first argument is the bound property name, such as
    /// RawDataTypeString, and the eleven width fractions add up to 1.0.
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection link)
    {
        ColumnDescriptor[] basicDescriptors = null;
        basicDescriptors = new ColumnDescriptor[11];

        basicDescriptors[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.21f);
        basicDescriptors[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.07f);
        basicDescriptors[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f);
        basicDescriptors[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f);
        basicDescriptors[4] = new ColumnDescriptor("BusNr", "BusNr", EditorKind.SpinEdit_0_1_1, 0.06f);
        basicDescriptors[5] = new ColumnDescriptor("CobNr", "CobNr", EditorKind.CanCobEdit, 0.1f);
        basicDescriptors[6] = new ColumnDescriptor("Access", "CanSource", EditorKind.ComboCanAnalogAccess, 0.07f);
        basicDescriptors[7] = new ColumnDescriptor("Address", "Address", EditorKind.HexEdit, 0.08f);
        basicDescriptors[8] = new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboAllRawDataTypeEdit, 0.11f);
        basicDescriptors[9] = new ColumnDescriptor("DefaultValue", "DefaultValue2Lines", EditorKind.FloatEdit, 0.08f);
        basicDescriptors[10] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);

        return basicDescriptors;
    }

    /// <summary>
    /// Column layout for the digital grid. Its eight width fractions also add up to 1.0, with the
    /// name column taking nearly half.
    /// </summary>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection link)
    {
        ColumnDescriptor[] basicDescriptors = null;
        basicDescriptors = new ColumnDescriptor[8];

        basicDescriptors[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.48f);
        basicDescriptors[1] = new ColumnDescriptor("BusNr", "BusNr", EditorKind.SpinEdit_0_1_1, 0.06f);
        basicDescriptors[2] = new ColumnDescriptor("CobNr", "CobNr", EditorKind.CanCobEdit, 0.1f);
        basicDescriptors[3] = new ColumnDescriptor("Access", "CanSource", EditorKind.ComboCanDigitalAccess, 0.07f);
        basicDescriptors[4] = new ColumnDescriptor("Address", "Address", EditorKind.HexEdit, 0.08f);
        basicDescriptors[5] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_7_1, 0.07f);
        basicDescriptors[6] = new ColumnDescriptor("DefaultValue", "DefaultValue2Lines", EditorKind.ComboEdit_0_1, 0.08f);
        basicDescriptors[7] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);

        return basicDescriptors;
    }

    public override bool Validate(ValidationContext context, bool extended)
    {
        return base.Validate(context, extended);
    }

    /// <summary>
    /// Case-insensitive test for the two columns that hold a signal's position. A caller can use it
    /// to decide when to relayout the following signals.
    /// </summary>
    public virtual bool IsAddressField(string name)
    {
        return (string.Compare(name, "Address", true) == 0 || string.Compare(name, "BitNr", true) == 0);
    }

    /// <summary>
    /// Starting after the given signal, gives each later signal in link 0 the next free position on
    /// the same bus layout. The address limit comes from the starting signal's access kind: 8 for
    /// IO, 64 for RAM and 1048575 otherwise. Signals not found in link 0 are ignored.
    /// </summary>
    public virtual void RelayoutFollowingSignals(string caller, SignalBase sig)
    {
        //pass address to the next
        if (sig == null)
            return;

        if (sig.Digital)
        {
            // The cast works because CreateLinks creates the array as DigitalSignal6[] even though
            // the link exposes it as SignalBase[].
            DigitalSignal6[] dig = (DigitalSignal6[])links[0].Digital;
            int index = Array.IndexOf(dig, sig);
            if (index < 0)
                return;

            DigitalSignal6 d = dig[index];
            int cob = d.CobNr;
            int address = d.Address;
            int maxaddress;
            if (d.Access == SignalAccess.IO)
                maxaddress = 8;
            else if (d.Access == SignalAccess.RAM)
                maxaddress = 64;
            else
                maxaddress = 1048576 - 1;

            int bitnr = d.BitNr;

            // Each follower takes the next bit, and after bit 7 the address advances. For example,
            // an IO signal at address 7, bit 7 makes the next one COB+1, address 0, bit 0. Values
            // go through the property setters, so each follower's own access still clamps its
            // address.
            for (int i = index + 1; i < dig.Length; i++)
            {
                bitnr++;
                if (bitnr >= 8)
                {
                    bitnr = 0;
                    address++;
                    if (address >= maxaddress)
                    {
                        cob++;
                        address = 0;
                    }
                }
                dig[i].BitNr = bitnr;
                dig[i].Address = address;
                dig[i].CobNr = cob;
            }
        }
        else
        {
            AnalogSignal6[] an = (AnalogSignal6[])links[0].Analog;
            int index = Array.IndexOf(an, sig);
            if (index < 0)
                return;

            AnalogSignal6 a = an[index];
            int address = a.Address;
            int cob = a.CobNr;
            int maxaddress;
            if (a.Access == SignalAccess.IO)
                maxaddress = 8;
            else if (a.Access == SignalAccess.RAM)
                maxaddress = 64;
            else
                maxaddress = 1048576 - 1;

            // Each follower starts right after the previous signal's bytes. If it would run past
            // the limit, it moves to the next COB at address 0.
            for (int i = index + 1; i < an.Length; i++)
            {
                // The step uses the previous signal's type size. With IO access, a previous 4-byte
                // value at address 4 moves the next start to 8; since 8 > 8-1 for a 1-byte
                // follower, that follower wraps.
                address += SignalBase.Incr[(int)a.Type];
                if (address > maxaddress - SignalBase.Incr[(int)an[i].Type])
                {
                    cob++;
                    address = 0;
                }
                an[i].CobNr = cob;
                an[i].Address = address;
                a = an[i];
            }
        }
    }

    /// <summary>
    /// The gateway supplies the validation rules and may be null when the module is detached.
    /// </summary>
    public virtual IValidationRules ValidationRules
    {
        get
        {
            return device;
        }
    }

    public virtual CanGatewayModule DeviceParent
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
    /// Feeds every valid signal of link 0 into the builder, analogs first and then digitals, in
    /// array order. Invalid signals are skipped and take no room. The link's region is taken from
    /// the builder first.
    /// </summary>
    public virtual void PopulateLayout(SignalTableBuilder canlay)
    {
        links[0].region = canlay.Region;

        // The prefix is the module number in parentheses followed by the name, for example "(3)
        // Pump".
        string s = "(" + moduleNr.ToString() + ") " + Name;

        ScaledSignal[] analogValues = links[0].Analog;
        AnalogSignal6 realAnalog;
        for (int i = 0; i < analogValues.Length; i++)
        {
            realAnalog = (AnalogSignal6)analogValues[i];
            if (!realAnalog.Valid)
                continue;

            double dflt;
            // NaN is passed when the timeout option is off.
            if (bDefaultOnTimeout)
                dflt = realAnalog.DefaultValue;
            else
                dflt = Double.NaN;
            canlay.AddAnalogSignal(s, realAnalog, realAnalog.BusNr, realAnalog.CobNr, (int)realAnalog.Access, realAnalog.Address, realAnalog.ExtendedCobNr, dflt);
        }

        SignalBase[] digitalValues = links[0].Digital;
        DigitalSignal6 realDigital;
        for (int i = 0; i < digitalValues.Length; i++)
        {
            realDigital = (DigitalSignal6)digitalValues[i];
            if (!realDigital.Valid)
                continue;

            double dflt;
            if (bDefaultOnTimeout)
                dflt = realDigital.DefaultValue;
            else
                dflt = Double.NaN;
            canlay.AddDigitalSignal(s, realDigital, realDigital.BusNr, realDigital.CobNr, (int)realDigital.Access, realDigital.Address, realDigital.BitNr, realDigital.ExtendedCobNr, dflt);
        }
    }

    /// <summary>
    /// Builds the single primary link with 64 analog and 64 digital signals. Each signal's
    /// constructor sets its default CAN position from its index.
    /// </summary>
    protected override void CreateLinks()
    {

        SignalBase[]          busDigitalSource;
        ScaledSignal[]        busAnalogSource;
        int                   i,busAnalogCount, busDigitalCount;
        ChannelLink busLink;

        //Generates link structure and signals
        busLink = new ChannelLink( this, string.Empty, LinkDirection.Primary );

        busAnalogCount = 64;
        busDigitalCount= 64;

        // The concrete element types are chosen here, so the casts in RelayoutFollowingSignals and
        // PopulateLayout succeed on these arrays.
        busAnalogSource = new AnalogSignal6[busAnalogCount];
        busDigitalSource= new DigitalSignal6[busDigitalCount];

        //Generate analog signals
        for(i = 0; i < busAnalogCount; i++)
            busAnalogSource[i] = new AnalogSignal6(busLink, i);

        //Generate digital signals
        for(i = 0; i < busDigitalCount; i++)
            busDigitalSource[i] = new DigitalSignal6(busLink, i);

        busLink.Analog = busAnalogSource;
        busLink.Digital = busDigitalSource;

        links = new ChannelLink[1];
        links[0] = busLink;
    }


    /// <summary>
    /// Appends the two module flags to the element produced by the base class.
    /// </summary>
    protected override System.Xml.XmlElement SaveToXml(XmlDocument doc, bool extended, bool encryptPasswords)
    {
        XmlElement node = null;
        node = base.SaveToXml(doc, extended, encryptPasswords);

        XmlHelper.AddElement(node, "ExtendedCobNr", bExtendedCobNr);
        XmlHelper.AddElement(node, "DefaultValueOnTimeout", bDefaultOnTimeout);

        return node;
    }

    /// <summary>
    /// Each flag uses its current value as the default when the element is absent. The module's own
    /// flags are read before the base loads.
    /// </summary>
    protected override void LoadFromXml(XmlNode node, int version, bool merging, bool overwriteIONr)
    {
        bool tmpbool;
        tmpbool = XmlHelper.LoadElementBool(node, "ExtendedCobNr", this.bExtendedCobNr);
        this.bExtendedCobNr = tmpbool;
        tmpbool = XmlHelper.LoadElementBool(node, "DefaultValueOnTimeout", this.bDefaultOnTimeout);
        this.bDefaultOnTimeout = tmpbool;

        base.LoadFromXml(node, version, merging, overwriteIONr);
    }

    /// <summary>
    /// Tags 102 and 104 carry the two module flags after the base settings. Load and save share
    /// this code, so the order must match in both directions.
    /// </summary>
    internal override void SerializeSettings(bool load, SettingsSerializer serializer)
    {
        base.SerializeSettings(load, serializer);

        serializer.Exchange(load, 102, ref bExtendedCobNr, bExtendedCobNr);
        serializer.Exchange(load, 104, ref bDefaultOnTimeout, bDefaultOnTimeout);
    }

}

[Serializable]
public class AnalogSignal6 : ScaledSignal
{
    protected int   busNr;
    protected int	cobNr;
    protected SignalAccess access;
    protected int	address;
    protected double defaultVal;

    /// <summary>
    /// Default position: eight one-byte IO values per COB. Index 13 gets COB 1, address 5.
    /// </summary>
    public AnalogSignal6(SignalLink link, int Index) : base(link, Index)
    {
        busNr = 0;
        cobNr = Index / 8;
        access = SignalAccess.IO;
        address = Index % 8;
        this.type = IoDataType.E_UINT8;
        defaultVal = 0.0;
    }

    public int BusNr
    {
        get { return busNr; }
        // Only buses 0 and 1 exist; other values are clamped.
        set { busNr = Math.Max(0, Math.Min(1, value)); }
    }

    public int CobNr
    {
        get { return cobNr; }

        // COB numbers are clamped to 0..2047 for standard identifiers and 0..536870911 when
        // ExtendedCobNr is true.
        set
        {
            int max;
            if (this.ExtendedCobNr)
                max = 536870912;//2^29
            else
                max = 4096/2;//2^11

            cobNr = Math.Max(0, Math.Min(max - 1, value));
        }
    }

    /// <summary>
    /// Get-only value that selects the CobNr limit. It has no setter in this class.
    /// </summary>
    public virtual bool ExtendedCobNr
    {
        get;
    }

    public SignalAccess Access
    {
        get {return access;}
        // Status is stored as IO, and Time forces a 4-byte unsigned type. The current address is
        // then clamped again, so a RAM address of 40 becomes 7 after switching to IO.
        set
        {
            if (value == SignalAccess.Status)
                value = SignalAccess.IO;

            access = value;
            if (access == SignalAccess.Time)
                type = IoDataType.E_UINT32;
            //recalculate address constraint
            Address = address;
        }
    }

    public int Address
    {
        get {return address;}
        // The range depends on access: IO 0..7, RAM 0..63 and DPR 0..0xFFFFF. Any other access
        // kind stores the value unclamped.
        set
        {
            switch (access)
            {
                case SignalAccess.IO  :		address = Math.Max(0, Math.Min(0x8 - 1, value));
                                        break;

                case SignalAccess.RAM :		address = Math.Max(0, Math.Min(0x40 - 1, value));
                                        break;

                case SignalAccess.DPR :		address = Math.Max(0, Math.Min(0xfffff, value));
                                        break;

                default		 :		address = value;
                                        break;
            }

        }
    }

    /// <summary>
    /// Grid text for the raw type. Names ending in _B select the separate _B variants of each type.
    /// Unlisted types show their enum name.
    /// </summary>
    public string RawDataTypeString
    {
        get
        {
            switch (type)
            {
                case IoDataType.E_INT32:
                    return "INT";

                case IoDataType.E_UINT32:
                    return "DWORD";

                case IoDataType.E_FLOAT32:
                    return "FLOAT";

                case IoDataType.E_UINT8:
                    return "BYTE";

                case IoDataType.E_UINT16:
                    return "WORD";

                case IoDataType.E_INT64:
                    return "DINT";

                case IoDataType.E_FLOAT64:
                    return "FLOAT";

                case IoDataType.E_INT32_B:
                    return "INT_B";

                case IoDataType.E_UINT16_B:
                    return "WORD_B";

                case IoDataType.E_INT64_B:
                    return "DINT_B";

                case IoDataType.E_UINT32_B:
                    return "DWORD_B";

                case IoDataType.E_FLOAT32_B:
                    return "FLOAT_B";

                default:
                    return type.ToString();
            }
        }

        set
        {
            // Matching ignores case because the text is upper-cased first. Any unknown text
            // selects FLOAT32.
            value = value.ToUpper();
            if (string.Compare(value, "FLOAT") == 0)
                type = IoDataType.E_FLOAT32;
            else if (string.Compare(value, "INT") == 0)
                type = IoDataType.E_INT32;
            else if (string.Compare(value, "BYTE") == 0)
                type = IoDataType.E_UINT8;
            else if (string.Compare(value, "WORD") == 0)
                type = IoDataType.E_UINT16;
            else if (string.Compare(value, "DINT") == 0)
                type = IoDataType.E_INT64;
            else if (string.Compare(value, "DWORD") == 0)
                type = IoDataType.E_UINT32;
            else if (string.Compare(value, "INT_B") == 0)
                type = IoDataType.E_INT32_B;
            else if (string.Compare(value, "WORD_B") == 0)
                type = IoDataType.E_UINT16_B;
            else if (string.Compare(value, "DINT_B") == 0)
                type = IoDataType.E_INT64_B;
            else if (string.Compare(value, "DWORD_B") == 0)
                type = IoDataType.E_UINT32_B;
            else if (string.Compare(value, "FLOAT_B") == 0)
                type = IoDataType.E_FLOAT32_B;
            else
                type = IoDataType.E_FLOAT32;
        }
    }

    public double DefaultValue
    {
        get {return defaultVal;}
        set {defaultVal = value;}
    }

    /// <summary>
    /// Adds the CAN fields under fixed element names. Access is stored as its integer value.
    /// </summary>
    public override XmlElement CreateXmlElement( XmlDocument doc, bool extended )
    {
        XmlElement node = null;
        node = base.CreateXmlElement( doc, extended );

        int fieldValue;
        fieldValue = busNr;
        XmlHelper.AddElement(node, "BusNr", fieldValue);
        fieldValue = cobNr;
        XmlHelper.AddElement(node, "CobNr", fieldValue);
        SignalAccess enumt = access;
        XmlHelper.AddElement(node, "Access", (int)enumt);
        fieldValue = address;
        XmlHelper.AddElement(node, "Address", fieldValue);
        XmlHelper.AddElement(node, "DefaultValue", defaultVal);


        return node;

    }
    public override void LoadXml( XmlNode node, int version, bool overwriteIONr)
    {
        base.LoadXml(node, version, overwriteIONr);
        int fieldValue;
        fieldValue = busNr;
        // BusNr and Address go through their setters and are clamped, while cobNr is written to
        // the field directly. Access is loaded before Address so the address clamp uses the loaded
        // access.
        this.BusNr = XmlHelper.LoadElementInt(node, "BusNr", fieldValue);
        fieldValue = cobNr;
        this.cobNr = XmlHelper.LoadElementInt(node, "CobNr", fieldValue);
        SignalAccess enumt = access;
        this.Access = (SignalAccess)XmlHelper.LoadElementInt(node, "Access", (int)(enumt));
        fieldValue = address;
        this.Address = XmlHelper.LoadElementInt(node, "Address", fieldValue);

        defaultVal = XmlHelper.LoadElementDouble(node, "DefaultValue", this.defaultVal);

    }

    /// <summary>
    /// Each Exchange call reads or writes one tagged value with a range, depending on load. Access
    /// and type go through temporaries so that, on load, their setters apply the Status, Time and
    /// type rules.
    /// </summary>
    internal override void SerializeSettings(bool load, SignalSerializer serializer)
    {
        int stmp;
        string type_s;

        base.SerializeSettings(load, serializer);

        serializer.Exchange(load, 112, ref busNr, busNr, 0, 1);
        serializer.Exchange(load, 132, ref cobNr, cobNr, 0, 2047);

        stmp = (int)access;
        serializer.Exchange(load, 133, ref stmp, stmp, 0, 10);
        if (load) this.Access = (SignalAccess)stmp;

        serializer.Exchange(load, 114, ref address, address, 0, 0xfffff);

        type_s = this.RawDataTypeString;
        serializer.Exchange(load, 102, ref type_s, type_s, 100);
        if (load) this.RawDataTypeString = type_s;

        // Tag 116 is written as 0, and on load the value read is discarded.
        stmp = 0;//version
        serializer.Exchange(load, 116, ref stmp, stmp, 0, 31);

        serializer.Exchange(load, 130, ref defaultVal, defaultVal, double.MinValue, double.MaxValue);
        // The address is exchanged straight into the field with the widest range, so it is clamped
        // again here against the access loaded above.
        if (load)
            this.Address = address;//restore constraints
    }
}

/// <summary>
/// Digital counterpart of AnalogSignal6 with a bit number. It is laid out as single bits, not typed
/// values.
/// </summary>
[Serializable]
public class DigitalSignal6 : SignalBase
{
    protected int busNr;
    protected int cobNr;
    protected SignalAccess access;
    protected int address;
    protected int bitNr;

    protected double defaultVal;


    /// <summary>
    /// Indices 0..63 all use COB 100 at address index/8 and bit index%8. Index 70 gives COB 101,
    /// then 70%64 = 6 gives address 0, bit 6.
    /// </summary>
    public DigitalSignal6(SignalLink link, int Index)
        : base(link, Index)
    {
        busNr = 0;
        if (Index >= 64 )
            cobNr = Index / 64 + 100;
        else
        {
            cobNr = 100;
        }

        access = SignalAccess.IO;
        Index %= 64;
        address = Index / 8;
        bitNr = Index % 8;

        defaultVal = 0.0;
    }

    public int BusNr
    {
        get { return busNr; }
        set { busNr = Math.Max(0, Math.Min(1, value)); }
    }

    public int CobNr
    {
        get { return cobNr; }
        set
        {
            int max;
            if (this.ExtendedCobNr)
                max = 536870912;//2^29
            else
                max = 4096/2;//2^11

            cobNr = Math.Max(0, Math.Min(max - 1, value));
        }
    }

    public virtual bool ExtendedCobNr
    {
        get;
    }

    public SignalAccess Access
    {
        get
        {
            return access;
        }
        set
        {
            // Unlike the analog signal, Time is mapped to IO and Status is kept. The address is
            // then clamped again for the new access.
            if (value == SignalAccess.Time)
                value = SignalAccess.IO;

            access = value;

            //recalculate address constraint
            Address = address;
        }
    }

    /// <summary>
    /// Same ranges per access as the analog Address property.
    /// </summary>
    public int Address
    {
        get {return address;}
        set
        {
            switch (access)
            {
                case SignalAccess.IO:
                    address = Math.Max(0, Math.Min(0x8 - 1, value));
                    break;

                case SignalAccess.RAM:
                    address = Math.Max(0, Math.Min(0x40 - 1, value));
                    break;

                case SignalAccess.DPR:
                    address = Math.Max(0, Math.Min(0xfffff, value));
                    break;

                default:
                    address = value;
                    break;
            }

        }
    }

    public int BitNr
    {
        get { return bitNr; }
        // Bit positions are limited to 0..7; larger offsets are carried into Address by the
        // builder and by RelayoutFollowingSignals.
        set {bitNr = Math.Max(0, Math.Min(0x7, value));}
    }

    public double DefaultValue
    {
        get {return defaultVal;}
        set { defaultVal = value;}
    }

    public override XmlElement CreateXmlElement( XmlDocument doc, bool extended )
    {
        XmlElement node = null;
        node = base.CreateXmlElement( doc, extended );

        int xx;
        xx = busNr;
        XmlHelper.AddElement( node, "BusNr", xx);
        xx = cobNr;
        XmlHelper.AddElement( node, "CobNr", xx);
        SignalAccess enumt = access;
        XmlHelper.AddElement( node, "Access", (int)enumt);
        xx = address;
        XmlHelper.AddElement( node, "Address", xx);
        xx = bitNr;
        XmlHelper.AddElement( node, "BitNr", xx);
        XmlHelper.AddElement( node, "DefaultValue", defaultVal);



        return node;

    }
    /// <summary>
    /// Uses the same order as the analog loader. Access is set before Address, and cobNr bypasses
    /// its setter.
    /// </summary>
    public override void LoadXml( XmlNode node, int version, bool overwriteIONr)
    {
        int xx;
        base.LoadXml(node, version, overwriteIONr);
        xx = busNr;
        this.BusNr = XmlHelper.LoadElementInt(node, "BusNr", xx);
        xx = cobNr;
        this.cobNr = XmlHelper.LoadElementInt(node, "CobNr", xx);
        SignalAccess enumt = access;
        this.Access = (SignalAccess)XmlHelper.LoadElementInt(node, "Access", (int)(enumt));
        xx = address;
        this.Address = XmlHelper.LoadElementInt(node, "Address", xx);
        xx = bitNr;
        this.BitNr = XmlHelper.LoadElementInt(node, "BitNr", xx);

        defaultVal = XmlHelper.LoadElementDouble(node, "DefaultValue", this.defaultVal);
    }

    /// <summary>
    /// Uses the same tag layout as AnalogSignal6.SerializeSettings. Tag 116 holds the bit number
    /// here instead of a discarded value.
    /// </summary>
    internal override void SerializeSettings(bool load, SignalSerializer serializer)
    {
        int stmp;
        string type_s;

        base.SerializeSettings(load, serializer);

        serializer.Exchange(load, 112, ref busNr, busNr, 0, 1);
        serializer.Exchange(load, 132, ref cobNr, cobNr, 0, 2047);

        stmp = (int)access;
        serializer.Exchange(load, 133, ref stmp, stmp, 0, 10);
        if (load) this.Access = (SignalAccess)stmp;

        serializer.Exchange(load, 114, ref address, address, 0, 0xfffff);

        // Tag 102 carries a string here too, but the digital signal has no type, so the text read
        // on load is not used.
        type_s = string.Empty;
        serializer.Exchange(load, 102, ref type_s, type_s, 100);

        serializer.Exchange(load, 116, ref bitNr, bitNr, 0, 7);
        serializer.Exchange(load, 130, ref defaultVal, defaultVal, double.MinValue, double.MaxValue);
        // The raw address field is clamped again against the loaded access.
        if (load)
            this.Address = address;//restore constraints

    }
}
