/*
 * Defines an analog and a digital signal that copy a source signal when built, keep hardware
 * placement fields and round-trip through XML. The copying constructor takes the source's name,
 * comments, activity, id and timebase, and it clears the config group to an empty string. The
 * two-argument constructor leaves every field at its default, so LoadXml or the setters must fill
 * it. CreateXmlElement writes the base element first and then appends named child elements.
 * LoadXml reads the same names back in the same way. The analog class also keeps scaling and a
 * range factor that feeds ScaleGain2.
 */
using System;
using System.Xml;
using qualelia;
using qualelia.Utility;

/// <summary>
/// An analog signal whose second scale derives from the first scale through rangeFactor.
/// </summary>
[Serializable]
public class AnalogSignal5 : ScaledSignal, ISignalItem, IPersistable
{
    /// <summary>
    /// The copying constructor sets none of these four placement fields except the group, so they
    /// come from their setters or from LoadXml.
    /// </summary>
    private string configSignalGroup;
    private int configSignalNr;
    private int moduleSlot;
    private int dufOffset;
    protected string source;
    protected qualelia.SignalId dataId;
    protected int timebase;

    /// <summary>
    /// Multiplier applied to scaleGain in ScaleGain2. It is 1.0 except for OPC sources, and it is 0
    /// after the two-argument constructor until LoadXml or SetRangeFactor sets it.
    /// </summary>
    protected double rangeFactor;

    public AnalogSignal5(SignalLink set, int index, string source, ScaledSignal otherSignal)
        : base(set, index)
    {
        // The copy's name joins the source's IdString and name with a space, e.g. "A12" and "Temp"
        // give "A12 Temp".
        this.name = string.Format("{0} {1}", otherSignal.IdString, otherSignal.Name);
        this.Comment1 = otherSignal.Comment1;
        this.Comment2 = otherSignal.Comment2;
        this.unit = otherSignal.Unit;
        this.source = source;
        this.dataId = otherSignal.signalId;
        this.timebase = otherSignal.Timebase;
        this.type = otherSignal.Type;
        this.scaleGain = otherSignal.ScaleGain;
        this.scaleOffset = otherSignal.ScaleOffset;
        this.Active = otherSignal.Active;

        AnalogInputChannel inputChannel = null;

        // Only OPC sources get a computed factor, taken from the source's two physical ranges.
        switch (otherSignal.Type)
        {
            case IoDataType.OPC:
                inputChannel = otherSignal as AnalogInputChannel;
                // The factor is the second range over the first, e.g. PhysicalRange2 20 and
                // PhysicalRange 10 give 2.0.
                rangeFactor = inputChannel.PhysicalRange2 / inputChannel.PhysicalRange;
                break;
            default:
                rangeFactor = 1.0;
                break;
        }

        // The group starts as an empty string rather than null.
        this.ConfigSignalGroup = "";
    }

    /// <summary>
    /// This constructor copies nothing and is paired with LoadXml to restore a saved signal.
    /// </summary>
    public AnalogSignal5(SignalLink set, int index)
        : base(set, index)
    {
    }

    public string Source
    {
        get
        {
            return this.source;
        }
    }

    public override qualelia.SignalId DataId
    {
        get
        {
            return this.dataId;
        }
    }

    public override int Timebase
    {
        get
        {
            return this.timebase;
        }
    }

    /// <summary>
    /// Maps the data type to a display text. Unlisted types fall back to the enum's own name.
    /// </summary>
    public string RawDataTypeString
    {
        get
        {
            switch (type)
            {
                case IoDataType.BA16: return "INT";
                case IoDataType.BA32: return "FLOAT";
                case IoDataType.DDWa: return "DWORD";
                case IoDataType.BIT: return "BYTE";
                case IoDataType.WRD: return "WORD";
                case IoDataType.DIN: return "DINT";
                case IoDataType.BA1U: return "INT_B";
                case IoDataType.WRDU: return "WORD_B";
                case IoDataType.DINU: return "DINT_B";
                case IoDataType.DDWU: return "DWORD_B";
                case IoDataType.BA3U: return "FLOAT_B";
                case IoDataType.BA64: return "DOUBLE";
                // OPC is the one type given the dual text, and it is the same type that gets a
                // computed rangeFactor in the constructor.
                case IoDataType.OPC: return "INT (dual)";
                default: return type.ToString();

            }
        }
    }

    public virtual string ConfigSignalGroup
    {
        get { return configSignalGroup; }
        set { configSignalGroup = value; }
    }

    public virtual int ConfigSignalNr
    {
        get { return configSignalNr; }
        set { configSignalNr = value; }
    }

    public virtual int ModuleSlot
    {
        get { return moduleSlot; }
        set { moduleSlot = value; }
    }

    public virtual int DufOffset
    {
        get { return dufOffset; }
        set { dufOffset = value; }
    }

    /// <summary>
    /// The second range bounds are fixed constants and do not depend on rangeFactor or the source.
    /// </summary>
    public virtual double PhysMin2
    {
        get { return -100; }
    }

    public virtual double PhysMax2
    {
        get { return 100; }
    }

    /// <summary>
    /// With scaleGain 0.5 and rangeFactor 2.0 this returns 1.0. The offset is not scaled.
    /// </summary>
    public virtual double ScaleGain2
    {
        get { return scaleGain * rangeFactor; }
    }

    public virtual double ScaleOffset2
    {
        get { return scaleOffset; }
    }

    /// <summary>
    /// This overwrites the constructor's factor, and CreateXmlElement persists the new value.
    /// </summary>
    public void SetRangeFactor(double f)
    {
        rangeFactor = f;
    }

    /// <summary>
    /// The element names written here must match those read in LoadXml, or saved values will not
    /// load back.
    /// </summary>
    public override XmlElement CreateXmlElement(XmlDocument doc, bool structureOnly)
    {
        XmlElement result = null;

        result = base.CreateXmlElement(doc, structureOnly);

        XmlHelper.AddElement(result, "Source", source);
        // The id is stored as its CompactNr number.
        XmlHelper.AddElement(result, "DataId", dataId.CompactNr);
        XmlHelper.AddElement(result, "Timebase", timebase);

        XmlHelper.AddElement(result, "DufOffset", DufOffset);
        XmlHelper.AddElement(result, "ConfigSignalGroup", ConfigSignalGroup);
        XmlHelper.AddElement(result, "ConfigSignalNr", ConfigSignalNr);
        XmlHelper.AddElement(result, "ModuleSlot", ModuleSlot);
        XmlHelper.AddElement(result, "RangeFactor", rangeFactor);

        return result;
    }

    /// <summary>
    /// Each read passes the field's current value as the fallback argument. Base fields are
    /// restored first.
    /// </summary>
    public override void LoadXml(XmlNode el, int version, bool structureOnly)
    {
        base.LoadXml(el, version, structureOnly);

        source = XmlHelper.LoadElementString(el, "Source", source);
        // The id is restored by writing its CompactNr back into the dataId field.
        dataId.CompactNr = XmlHelper.LoadElementUInt64(el, "DataId", dataId.CompactNr);
        timebase = XmlHelper.LoadElementInt(el, "Timebase", timebase);

        DufOffset = XmlHelper.LoadElementInt(el, "DufOffset", DufOffset);
        ConfigSignalGroup = XmlHelper.LoadElementString(el, "ConfigSignalGroup", ConfigSignalGroup);
        ConfigSignalNr = XmlHelper.LoadElementInt(el, "ConfigSignalNr", ConfigSignalNr);
        ModuleSlot = XmlHelper.LoadElementInt(el, "ModuleSlot", ModuleSlot);
        // A document without RangeFactor leaves rangeFactor at its current value, so ScaleGain2
        // keeps whatever the constructor or SetRangeFactor set.
        rangeFactor = XmlHelper.LoadElementDouble(el, "RangeFactor", rangeFactor);
    }

}

/// <summary>
/// A digital counterpart with the same placement and XML fields as the analog signal, but with no
/// unit, type, scaling or range factor.
/// </summary>
[Serializable]
public class DigitalSignal5 : SignalBase, ISignalItem
{
    private string configSignalGroup;
    private int configSignalNr;
    private int moduleSlot;
    private int dufOffset;
    protected string source;
    protected qualelia.SignalId dataId;
    protected int timebase;

    /// <summary>
    /// This copies the same name, comments, activity, id and timebase as the analog constructor,
    /// but nothing about scaling.
    /// </summary>
    public DigitalSignal5(SignalLink set, int index, string source, SignalBase otherSignal)
        : base(set, index)
    {
        this.name = string.Format("{0} {1}", otherSignal.IdString, otherSignal.Name);
        this.Comment1 = otherSignal.Comment1;
        this.Comment2 = otherSignal.Comment2;
        this.Active = otherSignal.Active;
        this.source = source;
        this.dataId = otherSignal.signalId;
        this.timebase = otherSignal.Timebase;
        this.ConfigSignalGroup = "";
    }

    /// <summary>
    /// This constructor copies nothing and relies on LoadXml to fill its fields.
    /// </summary>
    public DigitalSignal5(SignalLink set, int index)
        : base(set, index)
    {
    }

    public string Source
    {
        get
        {
            return this.source;
        }
    }

    public override qualelia.SignalId DataId
    {
        get
        {
            return this.dataId;
        }
    }

    public override int Timebase
    {
        get
        {
            return this.timebase;
        }
    }

     public virtual string ConfigSignalGroup
    {
        get { return configSignalGroup; }
        set { configSignalGroup = value; }
    }

    public virtual int ConfigSignalNr
    {
        get { return configSignalNr; }
        set { configSignalNr = value; }
    }

    public virtual int ModuleSlot
    {
        get { return moduleSlot; }
        set { moduleSlot = value; }
    }

    public virtual int DufOffset
    {
        get { return dufOffset; }
        set { dufOffset = value; }
    }

    /// <summary>
    /// This writes the same elements as the analog signal except RangeFactor.
    /// </summary>
    public override XmlElement CreateXmlElement(XmlDocument doc, bool structureOnly)
    {
        XmlElement result = null;
        result = base.CreateXmlElement(doc, structureOnly);
        
        XmlHelper.AddElement(result, "Source", source);
        XmlHelper.AddElement(result, "DataId", dataId.CompactNr);
        XmlHelper.AddElement(result, "Timebase", timebase);

        XmlHelper.AddElement(result, "DufOffset", DufOffset);
        XmlHelper.AddElement(result, "ConfigSignalGroup", ConfigSignalGroup);
        XmlHelper.AddElement(result, "ConfigSignalNr", ConfigSignalNr);
        XmlHelper.AddElement(result, "ModuleSlot", ModuleSlot);

        return result;
    }

    /// <summary>
    /// This reads the elements written by CreateXmlElement in the same order, after the base
    /// fields, keeping current values as fallbacks.
    /// </summary>
    public override void LoadXml(XmlNode el, int version, bool structureOnly)
    {
        base.LoadXml(el, version, structureOnly);

        source = XmlHelper.LoadElementString(el, "Source", source);
        dataId.CompactNr = XmlHelper.LoadElementUInt64(el, "DataId", dataId.CompactNr);
        timebase = XmlHelper.LoadElementInt(el, "Timebase", timebase);

        DufOffset = XmlHelper.LoadElementInt(el, "DufOffset", DufOffset);
        ConfigSignalGroup = XmlHelper.LoadElementString(el, "ConfigSignalGroup", ConfigSignalGroup);
        ConfigSignalNr = XmlHelper.LoadElementInt(el, "ConfigSignalNr", ConfigSignalNr);
        ModuleSlot = XmlHelper.LoadElementInt(el, "ModuleSlot", ModuleSlot);
    }

}
