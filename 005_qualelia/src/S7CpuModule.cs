/*
 * Models an S7 CPU module with one primary link of 32 S7 analog and 32 S7 digital signals. It
 * stores a block-consistency flag and a CPU name that has no public setter. Whether the CPU name
 * is non-empty decides the grid layout: with a name, an S7Symbol column is added and the other
 * columns narrow. Both settings are exposed as locked properties. They are written to XML after
 * the base content and read before the base load, with false and empty defaults. They are also
 * exchanged with the settings serializer before the base settings.
 */
using System;
using System.ComponentModel;
using qualelia.Utility;
using System.Xml;
using System.Drawing.Design;
using qualelia.IoConfiguration;
using System.Collections;

[Serializable]
public class S7CpuModule : IoModule, IRegistrable
{
    public S7CpuModule(IoConfig id, DeviceType moduleType)
        : base(id, moduleType)
    {
        // An empty name makes HasCpuName false, so the grids start without the S7Symbol column.
        cpuName = string.Empty;
        blockConsistency = false;
    }

    #region variables,properties
    [ValueName("S7Module.BlockConsistency")]
    public bool BlockConsistency
    {
        get { return blockConsistency; }
        set { blockConsistency = value; }
    }

    [ValueName("S7Module.CPUName")]
    [Editor(typeof(S7CpuNameEditor), typeof(UITypeEditor))]
    public virtual string CPUName
    {
        get { return cpuName; }
    }


    #endregion

    #region public functions

    public virtual bool HasCpuName
    {
        // Only an empty string counts as no name; a null cpuName is not equal to string.Empty and
        // so returns true.
        get { if (cpuName != string.Empty) return true; else return false; }
    }


    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptor descr = null;
        PropertyDescriptorCollection properties = null, baseProperties = null;
        // Passing true skips any custom type descriptor, so BlockConsistency and CPUName come from
        // reflection. Both are then wrapped with bLocked and appended to the base properties.
        properties = TypeDescriptor.GetProperties(this, attributes, true);
        baseProperties = base.GetProperties(attributes);
        descr = properties["BlockConsistency"];
        baseProperties.Add(new LockedPropertyDescriptor(descr, bLocked));
        descr = properties["CPUName"];
        baseProperties.Add(new LockedPropertyDescriptor(descr, bLocked));
        return baseProperties;
    }
    #endregion

    #region overrides from base

    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection d)
    {
        ColumnDescriptor[] headers = null;
        // Without a name the widths are 0.37+0.06+0.08+0.08+0.24+0.11+0.06 = 1. With a name the
        // eight widths are 0.25+0.05+0.06+0.06+0.25+0.16+0.11+0.06 = 1. The direction argument is
        // ignored.
        if (!HasCpuName)
        {
            headers = new ColumnDescriptor[7];
            headers[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.37f);
            headers[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.06f);
            headers[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f);
            headers[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f);
            headers[4] = new ColumnDescriptor("S7OperandName", "S7OperandName", EditorKind.S7OperandEdit, 0.24f);
            headers[5] = new ColumnDescriptor("S7DataTypeString", "S7DataType", EditorKind.S7DataTypeEdit, 0.11f);
            headers[6] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        }
        else
        {
            headers = new ColumnDescriptor[8];
            headers[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.25f);
            headers[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.05f);
            headers[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.06f);
            headers[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.06f);
            headers[4] = new ColumnDescriptor("S7Symbol", "S7Symbol", EditorKind.S7SymbolEdit, 0.25f);
            headers[5] = new ColumnDescriptor("S7OperandName", "S7OperandName", EditorKind.S7OperandEdit, 0.16f);
            headers[6] = new ColumnDescriptor("S7DataTypeString", "S7DataType", EditorKind.S7DataTypeEdit, 0.11f);
            headers[7] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        }
        return headers;
    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection d)
    {
        ColumnDescriptor[] headers = null;
        // The digital widths are 0.72+0.22+0.06 = 1 without a name, and 0.36+0.36+0.22+0.06 = 1
        // with one.
        if (!HasCpuName)
        {
            headers = new ColumnDescriptor[3];
            headers[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.72f);
            headers[1] = new ColumnDescriptor("S7OperandName", "S7OperandName", EditorKind.S7OperandEdit, 0.22F);
            headers[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        }
        else
        {
            headers = new ColumnDescriptor[4];
            headers[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.36f);
            headers[1] = new ColumnDescriptor("S7Symbol", "S7Symbol", EditorKind.S7SymbolEdit, 0.36f);
            headers[2] = new ColumnDescriptor("S7OperandName", "S7OperandName", EditorKind.S7OperandEdit, 0.22F);
            headers[3] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        }
        return headers;
    }
    protected override void CreateLinks()
    {
        ModuleLink4 inputLink = new ModuleLink4(this, string.Empty, LinkDirection.Primary);
        SignalBase[] inputDigital;
        // The variable is typed ScaledSignal[] but holds an S7AnalogSignal[]. Because of array
        // covariance, storing anything other than an S7AnalogSignal into it fails at runtime.
        ScaledSignal[] inputInteger = new S7AnalogSignal[32];
        for (int i = 0; i < inputInteger.Length; i++)
            inputInteger[i] = new S7AnalogSignal(inputLink,  i);
        inputLink.Analog = inputInteger;
        inputDigital = new S7DigitalSignal[32];
        for (int i = 0; i < inputDigital.Length; i++)
            inputDigital[i] = new S7DigitalSignal(inputLink, i);
        inputLink.Digital = inputDigital;
        // There is a single link, so links[0] is the only link.
        links = new ModuleLink4[1];
        links[0] = inputLink;
    }
    protected override XmlElement SaveToXml(XmlDocument doc, bool bHeaderOnly, bool bWDsOnly)
    {
        XmlElement outer = null;
        outer = base.SaveToXml(doc, bHeaderOnly, false);
        // Both fields are written as elements directly under the base element; LoadFromXml reads
        // the same names.
        XmlHelper.AddElement(outer, "BlockConsistency", blockConsistency);
        XmlHelper.AddElement(outer, "CPUName", cpuName);
        if (bWDsOnly)
            AppendSME(doc, bHeaderOnly, outer);
        return outer;
    }
    protected override void LoadFromXml(XmlNode node, int iUseChannelNumbers, bool bNoWatchDefinitions, bool bNoName)
    {
        // Both fields are set before the base load. A missing element gives false or an empty
        // name.
        blockConsistency = XmlHelper.LoadElementBool(node, "BlockConsistency", false);
        cpuName = XmlHelper.LoadElementString(node, "CPUName", string.Empty);
        base.LoadFromXml(node, iUseChannelNumbers, bNoWatchDefinitions, bNoName);
    }

    internal override void SerializeSettings(bool bLoad, SettingsSerializer su)
    {
        // The name uses id 33 with its current value passed along. The flag uses id 17 with false.
        // Base settings follow, so the order must match between save and load.
        su.Exchange(bLoad, 33, ref cpuName,cpuName,1000);
        su.Exchange(bLoad, 17, ref blockConsistency,false);
        base.SerializeSettings(bLoad, su);
    }
    #endregion

    #region private variables
    /// <summary>
    /// This static table is shared by every instance; nothing in this class reads or writes it.
    /// </summary>
    public static Hashtable Duplicates = new Hashtable();
    protected bool blockConsistency;
    protected string cpuName;
    #endregion
}
