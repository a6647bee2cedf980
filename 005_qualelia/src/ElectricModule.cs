/*
 * Models electric measuring modules and several fieldbus-style modules. ElectricModule keeps up to
 * three voltage and four current signal ids plus a clamped frequency. It builds one primary link
 * whose ElectricChannel set depends on whether the device is delta, star or single-phase, and
 * writes these values to XML around the base data. LinkContainer tracks 64 sub-module slots in a
 * bitmask, split into eight groups of eight, and uses it to find free addresses and to decide
 * which device types fit at an offset. FastModule, FobModule32 and Lo5Module build fixed link
 * layouts with constant or clamped timing values.
 */
using System;
using System.Xml;
using System.Reflection;
using System.ComponentModel;
using qualelia;
using qualelia.Utility;
using System.Collections.Generic;

[Serializable()]
public class ElectricModule : ModuleBase
{
    /// <summary>
    /// Signal ids for three voltage and four current inputs. Slots not in use hold
    /// SignalId.Unassigned, and UMaxCount and IMaxCount tell how many each device type uses.
    /// </summary>
    protected SignalId[] voltages;
    protected SignalId[] currents;
    /// <summary>
    /// Starts at 50 and is kept within 1 to 1000 both by the setter and by LoadFromXml.
    /// </summary>
    protected Double freq;

    public ElectricModule(IoConfig container, DeviceType hwType)
        : base(container, hwType)															
	{
        voltages = new SignalId[3];
        for (int i = 0; i < voltages.Length; ++i)
            voltages[i] = SignalId.Unassigned;

        currents = new SignalId[4];
        for (int i = 0; i < currents.Length; ++i)
            currents[i] = SignalId.Unassigned;

        freq = 50;
	}

    /// <summary>
    /// Only the getter is overridden, and it returns the base value unchanged.
    /// </summary>
    public override Int32 Timebase
    {
        get
        {
            return base.Timebase;
        }
    }

    /// <summary>
    /// This property and the six after it each read and write one fixed slot of voltages or
    /// currents. The property grid therefore edits the same arrays that Voltages, Currents and the
    /// XML code use.
    /// </summary>
    [TypeConverter(typeof(SignalIdTypeConverter))]
    [Editor(typeof(qualelia.IoConfiguration.CSignalIdTreeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Obfuscation]
    public SignalId VoltageSignal1
    {
        get
        {
            return voltages[0];
        }

        set
        {
            voltages[0] = value;
        }
    }

    [TypeConverter(typeof(SignalIdTypeConverter))]
    [Editor(typeof(qualelia.IoConfiguration.CSignalIdTreeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Obfuscation]
    public SignalId VoltageSignal2
    {
        get
        {
            return voltages[1];
        }

        set
        {
            voltages[1] = value;
        }
    }

    [TypeConverter(typeof(SignalIdTypeConverter))]
    [Editor(typeof(qualelia.IoConfiguration.CSignalIdTreeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Obfuscation]
    public SignalId VoltageSignal3
    {
        get
        {
            return voltages[2];
        }

        set
        {
            voltages[2] = value;
        }
    }

    [TypeConverter(typeof(SignalIdTypeConverter))]
    [Editor(typeof(qualelia.IoConfiguration.CSignalIdTreeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Obfuscation]
    public SignalId CurrentSignal1
    {
        get
        {
            return currents[0];
        }

        set
        {
            currents[0] = value;
        }
    }

    [TypeConverter(typeof(SignalIdTypeConverter))]
    [Editor(typeof(qualelia.IoConfiguration.CSignalIdTreeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Obfuscation]
    public SignalId CurrentSignal2
    {
        get
        {
            return currents[1];
        }

        set
        {
            currents[1] = value;
        }
    }

    [TypeConverter(typeof(SignalIdTypeConverter))]
    [Editor(typeof(qualelia.IoConfiguration.CSignalIdTreeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Obfuscation]
    public SignalId CurrentSignal3
    {
        get
        {
            return currents[2];
        }

        set
        {
            currents[2] = value;
        }
    }

    [TypeConverter(typeof(SignalIdTypeConverter))]
    [Editor(typeof(qualelia.IoConfiguration.CSignalIdTreeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Obfuscation]
    public SignalId CurrentSignal4
    {
        get
        {
            return currents[3];
        }

        set
        {
            currents[3] = value;
        }
    }

    [ValueName("ElectricModule.Frequency")]
    public Double Frequency
    {
        get { return freq; }
        // Clamps into 1..1000: 0 becomes 1, 60 stays 60, and 5000 becomes 1000.
        set { freq = Math.Max(1, Math.Min(1000, value)); }
    }

    /// <summary>
    /// Returns the field itself, so writes into the returned array change the module.
    /// </summary>
    public SignalId[] Voltages
    {
        get
        {
            return this.voltages;
        }
    }

    public SignalId[] Currents
    {
        get
        {
            return this.currents;
        }
    }

    public Int32 UMaxCount
    {
        get
        {
            // ElectricSingle uses one voltage; every other type uses three.
            return this.modType == DeviceType.ElectricSingle ? 1 : 3;
        }
    }

    public Int32 IMaxCount
    {
        get
        {
            // Single uses one current, Star uses four, and Delta or any other type uses three.
            if (this.modType == DeviceType.ElectricSingle)
                return 1;
            if (this.modType == DeviceType.ElectricStar)
                return 4;

            return 3;
        }
    }

    /// <summary>
    /// The direction is ignored. The five column widths add up to 1.0 (0.6 + 0.1 + 0.12 + 0.12 +
    /// 0.06).
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] bdcArr = null;
        bdcArr = new ColumnDescriptor[5];
        bdcArr[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.6f);
        bdcArr[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f);
        bdcArr[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.12f);
        bdcArr[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.12f);	
        bdcArr[4] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return bdcArr;
    }

    protected override XmlElement SaveToXml(XmlDocument doc, bool isQualeliaXPlorerRunning, bool bLink)
    {
        XmlElement elem = null;
        // The base is called with bLink false so that it writes no link data. The link data is
        // appended below, after this module's own elements.
        elem = base.SaveToXml(doc, isQualeliaXPlorerRunning, false);
        for (int i = 0; i < voltages.Length; ++i)
            XmlHelper.AddElement(elem, "U" + (i + 1) + "SignalId", voltages[i].CompactNr);
        for (int i = 0; i < currents.Length; ++i)
            XmlHelper.AddElement(elem, "I" + (i + 1) + "SignalId", currents[i].CompactNr);

        Double val = freq;
        XmlHelper.AddElement(elem, "Frequency", val);
        
        if (bLink)
            AppendSME(doc, isQualeliaXPlorerRunning, elem);

        return elem;
    }

	protected override void LoadFromXml(XmlNode node, Int32 versionnumber, bool bLink, bool isQualeliaXPlorerRunning)
	{
		// Base data is read with bLink false, matching SaveToXml, and the link data is read last.
		base.LoadFromXml(node, versionnumber, false, isQualeliaXPlorerRunning);

        for (int i = 0; i < voltages.Length; ++i)
            voltages[i].CompactNr = XmlHelper.LoadElementUInt64(node, "U" + (i + 1) + "SignalId", voltages[i].CompactNr);

        for (int i = 0; i < currents.Length; ++i)
            currents[i].CompactNr = XmlHelper.LoadElementUInt64(node, "I" + (i + 1) + "SignalId", currents[i].CompactNr);

        Double val = freq;
        val = XmlHelper.LoadElementDouble(node, "Frequency", val);
        // The value from the file skips the Frequency setter, so the same 1..1000 clamp is applied
        // here.
        this.freq = Math.Max(1, Math.Min(1000, val));

        if (bLink)
            ReadSME(node, versionnumber, isQualeliaXPlorerRunning);
	}

    protected override void CreateLinks()
    {
        // Exactly one primary link is built. Its channel set depends on modType, and none of the
        // cases adds digital signals.
        links = new SignalLink[1];

        SignalLink link = new SignalLink(this, String.Empty, LinkDirection.Primary);

        ElectricChannel[] ans;
        SignalBase[] dig;

        dig = null;

        // Delta: three voltages, three currents and nine derived values, giving 15 channels whose
        // numbers equal their array index.
        if (modType == DeviceType.ElectricDelta)
        {
            ans = new ElectricChannel[0x0F];
            // Each name string goes through Localizer in ElectricChannel. Index 1 carries function
            // Ueff2 under the name Ueff31, and index 2 carries Ueff3 under Ueff23.
            ans[0x00] = new ElectricChannel(link, 0x00, ChannelFunction.Ueff1, "Ueff12", "V");
            ans[0x01] = new ElectricChannel(link, 0x01, ChannelFunction.Ueff2, "Ueff31", "V");
            ans[0x02] = new ElectricChannel(link, 0x02, ChannelFunction.Ueff3, "Ueff23", "V");
            ans[0x03] = new ElectricChannel(link, 0x03, ChannelFunction.Ieff1, "Ieff1", "A");
            ans[0x04] = new ElectricChannel(link, 0x04, ChannelFunction.Ieff2, "Ieff2", "A");
            ans[0x05] = new ElectricChannel(link, 0x05, ChannelFunction.Ieff3, "Ieff3", "A");
            ans[0x06] = new ElectricChannel(link, 0x06, ChannelFunction.DeltaUEff, "UEff", "V");
            ans[0x07] = new ElectricChannel(link, 0x07, ChannelFunction.DeltaIEff, "IEff", "A");
            ans[0x08] = new ElectricChannel(link, 0x08, ChannelFunction.DeltaP, "ActivePower", "W");
            ans[0x09] = new ElectricChannel(link, 0x09, ChannelFunction.DeltaS, "ApparentPower", "VA");
            ans[0x0A] = new ElectricChannel(link, 0x0A, ChannelFunction.DeltaQ, "ReactivePower", "VAr");
            ans[0x0B] = new ElectricChannel(link, 0x0B, ChannelFunction.DeltaQs, "SignedReactivePower", "VAr");
            ans[0x0C] = new ElectricChannel(link, 0x0C, ChannelFunction.DeltaCos, "ActivePF", "");
            ans[0x0D] = new ElectricChannel(link, 0x0D, ChannelFunction.DeltaTan, "ReactivePF", "");
            ans[0x0E] = new ElectricChannel(link, 0x0E, ChannelFunction.DeltaTans, "SignedReactivePF", "");
            dig = new SignalBase[0];
        }
        else if (modType == DeviceType.ElectricStar)
        {
            // Star: three voltages, four currents and nine derived values, giving 16 channels.
            ans = new ElectricChannel[0x10];
            ans[0x00] = new ElectricChannel(link, 0x00, ChannelFunction.Ueff1, "Ueff1", "V");
            ans[0x01] = new ElectricChannel(link, 0x01, ChannelFunction.Ueff2, "Ueff2", "V");
            ans[0x02] = new ElectricChannel(link, 0x02, ChannelFunction.Ueff3, "Ueff3", "V");
            ans[0x03] = new ElectricChannel(link, 0x03, ChannelFunction.Ieff1, "Ieff1", "A");
            ans[0x04] = new ElectricChannel(link, 0x04, ChannelFunction.Ieff2, "Ieff2", "A");
            ans[0x05] = new ElectricChannel(link, 0x05, ChannelFunction.Ieff3, "Ieff3", "A");
            ans[0x06] = new ElectricChannel(link, 0x06, ChannelFunction.Ieff4, "Ieff4", "A");
            ans[0x07] = new ElectricChannel(link, 0x07, ChannelFunction.StarUEff, "UEff", "V");
            ans[0x08] = new ElectricChannel(link, 0x08, ChannelFunction.StarIEff, "IEff", "A");
            ans[0x09] = new ElectricChannel(link, 0x09, ChannelFunction.StarP, "ActivePower", "W");
            ans[0x0A] = new ElectricChannel(link, 0x0A, ChannelFunction.StarS, "ApparentPower", "VA");
            ans[0x0B] = new ElectricChannel(link, 0x0B, ChannelFunction.StarQ, "ReactivePower", "VAr");
            ans[0x0C] = new ElectricChannel(link, 0x0C, ChannelFunction.StarQs, "SignedReactivePower", "VAr");
            ans[0x0D] = new ElectricChannel(link, 0x0D, ChannelFunction.StarCos, "ActivePF", "");
            ans[0x0E] = new ElectricChannel(link, 0x0E, ChannelFunction.StarTan, "ReactivePF", "");
            ans[0x0F] = new ElectricChannel(link, 0x0F, ChannelFunction.StarTans, "SignedReactivePF", "");
            dig = new SignalBase[0];
        }
        else
        {
            // Any type other than Delta or Star, ElectricSingle included, gets six channels: one
            // voltage, one current and four derived values.
            ans = new ElectricChannel[6];
            ans[0] = new ElectricChannel(link, 0, ChannelFunction.Ueff1, "Ueff0", "V");
            ans[1] = new ElectricChannel(link, 1, ChannelFunction.Ieff1, "Ieff0", "A");
            ans[2] = new ElectricChannel(link, 2, ChannelFunction.SingleP, "ActivePower", "W");
            ans[3] = new ElectricChannel(link, 3, ChannelFunction.SingleS, "ApparentPower", "VA");
            ans[4] = new ElectricChannel(link, 4, ChannelFunction.SingleQ, "ReactivePower", "VAr");
            ans[5] = new ElectricChannel(link, 5, ChannelFunction.SingleCos, "ActivePF", "");
            dig = new SignalBase[0];
        }

        link.Analog = ans;
        link.Digital = dig;
        this.links[0] = link;
    }

    /// <summary>
    /// Maps an analog index to a fixed signal name. For ElectricSingle, 0 gives ElectricSingle_U1
    /// and any other index gives ElectricSingle_I1. For other types, indexes 0-2 give a voltage
    /// name with the ElectricDelta_ prefix for Delta and ElectricStar_ otherwise, and an index of 3
    /// or more gives Electric_I(n-2), so 5 gives Electric_I3.
    /// </summary>
    protected String GetSignalName(Int32 analogNr)
    {
        if (modType == DeviceType.ElectricSingle)
        {
            if (analogNr == 0) return "ElectricSingle_U1";
            return "ElectricSingle_I1";
        }
        else
        {
            String typeName = null;

            if (analogNr < 3)
            {
                typeName = "U" + (analogNr + 1);
                if (modType == DeviceType.ElectricDelta) return "ElectricDelta_" + typeName;

                return "ElectricStar_" + typeName;
            }
            else
            {
                analogNr -= 3;
                return "Electric_I" + (analogNr + 1);
            }

        }
    }
}

/// <summary>
/// An analog scaled signal tagged with the ChannelFunction it carries. The name is passed through
/// Localizer, while the unit is stored as given.
/// </summary>
[Serializable()]
public class ElectricChannel : ScaledSignal
{
    private ChannelFunction function;

    public ElectricChannel(SignalLink link, Int32 nr, ChannelFunction func, String name, String unit)
        : base(link, nr)
    {
        this.function = func;
        this.name = Localizer.GetString(name);
        this.unit = unit;
    }

    public ChannelFunction Function { get { return function; } }
}

[Serializable()]
public partial class LinkContainer : FobLinkItem, ComponentBase2
{
    /// <summary>
    /// Occupancy of 64 sub-module slots, stored at bit group*8 + slot for eight groups of eight. A
    /// set bit means the slot is not available.
    /// </summary>
    protected BitMask bitmask;
    /// <summary>
    /// Sub-module links; UpdateSubModules asks each one's owning module to recompute its signal
    /// offsets.
    /// </summary>
    protected List<SignalLink> subModules;

    public LinkContainer(ModuleBase parentDevice, String name, LinkDirection link)
        :base(parentDevice, name, link)
    {
        this.bitmask = new BitMask(0x40);//64 bits
        this.subModules = new List<SignalLink>();
    }
    
    public override void UpdateSubModules()
    {
        foreach (var subModule in this.subModules)
        {
            subModule.module.UpdateSignalOffsets();
        }
    }

    /// <summary>
    /// Scans groups 0 to 7. The first fully free group is tried once at its base address 64 +
    /// 8*group, and that result is returned without looking at later groups. In a partly used
    /// group, each clear slot is tried at 64 + 8*group + slot until one succeeds; group 3, slot 5
    /// gives 0x40 | 24 | 5 = 93.
    /// </summary>
    public virtual bool TryFindChannel(SignalLink link, ref String name)
    {
        for (Int32 bits = 0; bits < 8; ++bits)
        {
            if (this.IsGroupFree(bits))
                return this.TryPlaceAt(link, bits << 3 | 0x40, ref name);

            for (Int32 moduleNr = 0; moduleNr < 8; ++moduleNr)
            {
                if (bitmask[(bits * 8) + moduleNr])
                    continue;

                if (this.TryPlaceAt(link, bits << 3 | 0x40 | moduleNr, ref name))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs the same scan as TryFindChannel but asks CanPlaceAt, so nothing is placed; it reports
    /// whether a free address would accept the link.
    /// </summary>
    public virtual bool ContainsChannel(SignalLink link)
    {
        for (Int32 bits = 0; bits < 8; ++bits)
        {
            if (this.IsGroupFree(bits))
                return this.CanPlaceAt(link, bits << 3 | 0x40);

            for (Int32 moduleNr = 0; moduleNr < 8; ++moduleNr)
            {
                if (bitmask[(bits * 8) + moduleNr])
                    continue;

                if (this.CanPlaceAt(link, bits << 3 | 0x40 | moduleNr))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the possible hw types for a fieldbus submodule
    /// </summary>
    public DeviceType[] GetCompatibleModules(int offset)
    {
        List<DeviceType> ans = null;
        // Only the low six bits count, so 93 becomes 29, which is group 3, slot 5.
        offset &= 0x3F;

        if (bitmask[offset])//trick to return null faster
            return null;

        ans = new List<DeviceType>();

        // Counts the clear bits that follow the offset up to the end of its group of eight. bitnr
        // - 1 is that count and picks the case below.
        Int32 bitnr = 1;
        Int32 nextBit = ((offset >> 3) & 0x7) * 8;

        for (Int32 index = (offset & 0x7) + 1; index < 8; ++index)
        {
            if (!bitmask[nextBit + index])
                ++bitnr;
            else
                break;
        }

        // More free slots after the offset allow larger types. None gives five types, one or two
        // add Padu16, three to six add Padu32, and seven (only possible at slot 0 of an empty
        // group) gives thirteen. For example, offset 18 with bits 19 and 20 clear and 21 set gives
        // bitnr 3, which is case 2.
        switch (bitnr - 1)
        {
            case 0:
                {
                    ans.Add(DeviceType.Padu8);
                    ans.Add(DeviceType.Padu8I);
                    ans.Add(DeviceType.Wago);
                    ans.Add(DeviceType.Dig40);
                    ans.Add(DeviceType.Paco4);
                    break;
                }
            case 1:
            case 2:
                {
                    ans.Add(DeviceType.Padu8);
                    ans.Add(DeviceType.Padu8I);
                    ans.Add(DeviceType.Padu16);
                    ans.Add(DeviceType.Wago);
                    ans.Add(DeviceType.Dig40);
                    ans.Add(DeviceType.Paco4);
                    break;
                }
            case 3:
            case 4:
            case 5:
            case 6:
                {
                    ans.Add(DeviceType.Padu8);
                    ans.Add(DeviceType.Padu8I);
                    ans.Add(DeviceType.Padu16);
                    ans.Add(DeviceType.Padu32);
                    ans.Add(DeviceType.Wago);
                    ans.Add(DeviceType.Dig40);
                    ans.Add(DeviceType.Paco4);
                    break;
                }
            case 7:
                {
                    ans.Add(DeviceType.Padu8);
                    ans.Add(DeviceType.Padu8I);
                    ans.Add(DeviceType.Padu16);
                    ans.Add(DeviceType.Padu32);
                    ans.Add(DeviceType.Sm64);
                    ans.Add(DeviceType.Wago);
                    ans.Add(DeviceType.Sm64_SD16);
                    ans.Add(DeviceType.DDCSM);
                    ans.Add(DeviceType.DPM64);
                    ans.Add(DeviceType.SM128);
                    ans.Add(DeviceType.Simolink);
                    ans.Add(DeviceType.Dig40);
                    ans.Add(DeviceType.Paco4);
                    break;
                }
        }

        return LinkBase.ToDeviceTypeArray(ans);
    }

    public List<SignalLink> SubModules
    {
        get
        {
            return this.subModules;
        }
    }

    //fieldbus top modules have 64 bits
    //submodules have offset+64+8*submodulebits+submodulenr
    public static bool IsExtended(Int32 offset)
    {
        // True when bit 6 (0x40) is set. 93 gives true, 12 gives false, and zero or negative
        // values give false.
        return offset > 0 && (offset & 0x40) != 0;
    }

    public static Int32 GetByteIndex(Int32 address)
    {
        // Bits 3-5 give the group, 0..7; address 93 gives 3.
        return (address >> 3) & 0x7;
    }

    //in range 0-7
    public static Int32 GetBitIndex(Int32 address)
    {
        // Address 93 gives slot 5.
        return (address) & 0x7;
    }

    //in range 0-63
    public static Int32 GetMaskedIndex(Int32 address)
    {
        // Address 93 gives 29, its bit in the 64-bit mask.
        return (address) & 0x3F;
    }

    public static Int32 GetBaseAddress(Int32 address)
    {
        // Takes a group number, not an address: group 3 gives 88, the first address of that group.
        return (address << 3) + 0x40;
    }

    public static qualelia.IoConfiguration.FobLinkProtocolEnum GetLinkProtocol(ModuleHost protocol)
    {
        // Reads one byte through the pointer from GetLinkByte. If the pointer is non-null and bit
        // 7 is set, low bits 00 give Mb2 and any other value gives Mb3; otherwise Auto is
        // returned. The project must allow unsafe code for this block.
        unsafe{
        FobLinkByte* data = (FobLinkByte*)GetLinkByte(protocol);
        if (data != null && ((*(byte*)data >> 7) & 1) != 0)
        {
            return (*(byte*)data & 3) == 0 ? qualelia.IoConfiguration.FobLinkProtocolEnum.Mb2 : qualelia.IoConfiguration.FobLinkProtocolEnum.Mb3;
        }
        }

        return qualelia.IoConfiguration.FobLinkProtocolEnum.Auto;
    }

    protected Int32 GetNextAddress()
    {
        // Converts the first free slot bit into an address by adding 64; for example, bit 10 gives
        // 74.
        return this.bitmask.GetFirstFreeBitNr() + 64;
    }

    protected Boolean IsGroupFree(Int32 bits)
    {
        // A group is free only if all eight of its bits, group*8 to group*8 + 7, are clear.
        for (Int32 moduleNr = bits * 8; moduleNr < (bits + 1) * 8; ++moduleNr)
        {
            if (bitmask[moduleNr])
                return false;
        }

        return true;
    }
}

/// <summary>
/// A deletable Fox32 module whose link mode and link timebase are fixed.
/// </summary>
[Serializable()]
public class FastModule : ModuleBase, IConfigurable3
{
    public FastModule(IoConfig container)
        : base(container, DeviceType.Fox32)
    {
    }

    public override bool IsDeletable
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Always reports Msg18_800usec; the setter discards the value.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ValueName("FobFastModule.LinkMode")]
    public virtual MessageCycleTime LinkMode
    {
        get
        {
            return MessageCycleTime.Msg18_800usec;
        }

        set
        {
        }
    }

    /// <summary>
    /// Always 10000; assignments are discarded.
    /// </summary>
    [ValueName("FobFastModule.LinkTimebase")]
    [RefreshProperties(RefreshProperties.All)]
    public virtual Int32 LinkTimebase
    {
        get
        {
            return 10000;
        }

        set
        {
        }
    }

    /// <summary>
    /// Creates one primary LinkContainer with no analog or digital signals of its own; sub-modules
    /// are placed through it.
    /// </summary>
    protected  override void CreateLinks()
    {
        LinkContainer l0 = null;

        l0 = new LinkContainer(this, String.Empty, LinkDirection.Primary);

        l0.Analog = new ScaledSignal[0];
        l0.Digital = new SignalBase[0];

        this.links = new LinkContainer[1];
        this.links[0] = l0;
    }
}

[Serializable()]
public class FobModule32 : FobLinkModule, IFobDevice
{
    /// <summary>
    /// Defaults are Integer link mode, Mb5Lo5 protocol and 32 module signals.
    /// </summary>
    public FobModule32(ModuleBase container, String name, LinkDirection linkType)
        : base(container, name, linkType)
	{
        this.linkMode = qualelia.IoConfiguration.FobLinkModeEnum.Integer;
        this.linkProtocol = qualelia.IoConfiguration.FobLinkProtocolEnum.Mb5Lo5;
        this.modSignals = 32;
	}

    /// <summary>
    /// Always 8, matching the eight analog and eight digital signals that Lo5Module creates on this
    /// link.
    /// </summary>
    public override int ChannelCount
    {
        get
        {
            return 8;
        }
    }

    /// <summary>
    /// Does nothing per cycle.
    /// </summary>
    public override void OnCycle(Int32 linktimebase)
    {
    }
}

[Serializable()]
public class Lo5Module : ModuleBase
{

    /// <summary>
    /// Goes through the Timebase setter, so 1560 is range-checked and the global timebase is
    /// switched off for this module.
    /// </summary>
    public Lo5Module(IoConfig container)
        : base(container, DeviceType.Lo5)
	{
        Timebase = 1560;
        
	}

    public override bool IsDeletable
    {
        get
        {
            return true;
        }
    }

    public override Int32 Timebase
    {
        get
        {
            return base.timebase;
        }
        // Clamps into 1000..10000000 and always switches off useGlobalTimebase: 500 becomes 1000,
        // and 20000000 becomes 10000000.
        set
        {
            value = Math.Min(value, 10000000);
            base.timebase = Math.Max(1000, value);
            base.useGlobalTimebase = false;
        }
    }

    /// <summary>
    /// Channels 0..7 each get a RangedSignal and a plain SignalBase on one FobModule32 link.
    /// </summary>
    protected  override void CreateLinks()
    {
        ScaledSignal[] anio = null;
        SignalBase[] dnio = null;
        FobModule32 link = null;

        anio = new RangedSignal[8];
        dnio = new SignalBase[8];
        link = new FobModule32(this, String.Empty, LinkDirection.Primary);

        for (Int32 i = 0; i < anio.Length; ++i)
        {
            anio[i] = new RangedSignal(link, i);
            dnio[i] = new SignalBase(link, i);
        }

        link.Analog = anio;
        link.Digital = dnio;
        this.links = new FobModule32[1];
        this.links[0] = link;
    }
}
