/*
 * A signal module that byte-swaps by data type and whose analog and digital signal counts can be
 * changed. Its grid has symbol and current-value columns but no resource or update-time column.
 * ReserveChannels is inherited but returns early unless the module type is XPact.
 */
using System;

[Serializable]
public class ReflectiveMemoryModule3 : SignalModule, ISignalModule
{
    public ReflectiveMemoryModule3(IoConfig config, DeviceType type) : base(config, type)
    {
        swapMode = ByteSwapMode.SwapOnDatatype;
    }

    [ValueName("ReflMemModule.NrAnalogSignals")]
    public virtual int NrAnalogSignals
    {
        // The count is read from the link's array, so it reflects whatever SetAnalogCount last
        // built. Before that, it is the 64 that CreateLinks makes.
        get { return links[0].Analog.Length; }
        set { ResizeAnalogSignals(0, value); }
    }

    [ValueName("ReflMemModule.NrDigitalSignals")]
    public virtual int NrDigitalSignals
    {
        get { return links[0].Digital.Length; }
        // Link 0 is the only link. The count comes from the length of its digital array.
        set { ResizeDigitalSignals(0, value); }
    }

    //module columns
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection deviceType)
    {
        ColumnDescriptor[] columns = null;
        columns = new ColumnDescriptor[7];
        // The detail widths add up to 1.0. CurrentValue is read-only.
        columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.31f);
        columns[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.05f);
        columns[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.06f);
        columns[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.06f);
        columns[4] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.XPactSymbolEdit, 0.36f);
        columns[5] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        columns[6] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f);
        return columns;
    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection deviceType)
    {
        ColumnDescriptor[] columns = null;
        columns = new ColumnDescriptor[4];
        columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.4f);
        columns[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.XPactSymbolEdit, 0.4f);
        columns[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        columns[3] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f);
        return columns;
    }
}
