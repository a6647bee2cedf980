/*
 * Variant of AnxModule whose signals are identified by a symbol instead of drop, register and bit.
 * It keeps the inherited count getters, but its setters hand resizing to ResizeAnalogSignals and
 * ResizeDigitalSignals, bypassing the register numbering of AnxModule. IsRegisterField returns
 * false for every field name. Both column layouts show a Symbol column in place of the address
 * columns.
 */
using System;

[Serializable]
public class AnxSymbolModule : AnxModule, IModuleFactory
{
    public AnxSymbolModule(IoConfig ioConfig) : base(ioConfig, DeviceType.AnxSymbol)
    {
    }


    [ValueName("ReflMemModule.NrAnalogSignals")]
    public override int NrAnalogSignals
    {
        set
        {
            ResizeAnalogSignals(0, value);
        }
    }


    [ValueName("ReflMemModule.NrDigitalSignals")]
    public override int NrDigitalSignals
    {
        set
        {
            ResizeDigitalSignals(0, value);
        }
    }


    /// <summary>
    /// Analog columns in index order are Name, Unit, Gain, Offset, Symbol, Active; the float
    /// arguments sum to 1.0.
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null;
            columns = new ColumnDescriptor[6];
            columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.4f);
            columns[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.08f);
            columns[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f);
            columns[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f);
            columns[4] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.PcLinkSymbolEdit, 0.3f);
            columns[5] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return columns;

    }


    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null;
            // Name, Symbol, Active; the float arguments again sum to 1.0.
            columns = new ColumnDescriptor[3];
            columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.64f);
            columns[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.PcLinkSymbolEdit, 0.3f);
            columns[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return columns;

    }




    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public override bool IsRegisterField(string field)
    {
        return false;
    }


    /// <summary>
    /// Same 32 plus 32 layout as AnxModule, but the symbol signals take only the link and index,
    /// with no drop or register.
    /// </summary>
    protected override void CreateLinks()
    {
        links = new SignalLink[1];
        links[0] = new DeviceLink(this, string.Empty, LinkDirection.Primary);
        links[0].Analog = new SymbolAnalogSignal[32];
        links[0].Digital = new SymbolDigitalSignal[32];
        for (int i = 0; i < 32; i++)
        {
            links[0].Analog[i] = new SymbolAnalogSignal(links[0], i);
            links[0].Digital[i] = new SymbolDigitalSignal(links[0], i);
        }
    }
}
