/*
 * Defines a module with 32 symbol analog signals and 32 bit signals on one primary link. Its grid
 * columns show a symbol editor instead of address fields. Count changes go to the base resize
 * helpers rather than being laid out here.
 */
using System;
using System.Windows.Forms;
using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public class PcLinkSymbolModule : PcLinkModuleBase, IModuleFactory
{
    public PcLinkSymbolModule(IoConfig ct)
        : base(ct, DeviceType.PcLinkSymbol)
    {
    }

    /// <summary>
    /// Only the setter is overridden, so the getter comes from the base. A new count is passed to
    /// ResizeAnalogSignals with 0 as the first argument.
    /// </summary>
    public override int NrAnalogSignals
    {
        set
        {
            ResizeAnalogSignals(0, value);
        }
    }

    public override int NrDigitalSignals
    {
        set
        {
            ResizeDigitalSignals(0, value);
        }
    }

    public virtual string SymbolFile
    {
        get
        {
            // Always null in this class.
            return null;
        }
    }

    /// <summary>
    /// Seven columns whose trailing numbers sum to 1.0: 0.3 + 3 × 0.08 + 0.3 + 0.06 + 0.1.
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection ct)
    {
        ColumnDescriptor[] arr = null;

        arr = new ColumnDescriptor[7];
        arr[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.3f);
        arr[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.08f);
        arr[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f);
        arr[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f);
        arr[4] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.PcLinkSymbolEdit, 0.3f);
        arr[5] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        arr[6] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f);
        return arr;
    }

    /// <summary>
    /// Four columns, 0.43 + 0.43 + 0.06 + 0.08 = 1.0.
    /// </summary>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection ct)
    {
        ColumnDescriptor[] arr = null;
        arr = new ColumnDescriptor[4];
        arr[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.43f);
        arr[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.PcLinkSymbolEdit, 0.43f);
        arr[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        arr[3] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);
        return arr;
    }

    protected override void CreateLinks()
    {
        links = new SignalLink[1];
        links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
        // Unlike the address-based modules, these signals take only the link and an index.
        links[0].Analog = new PcLinkSymbolSignal[32];
        links[0].Digital = new PcLinkBitSignal[32];

        for (int i = 0; i < 32; ++i)
        {
            links[0].Analog[i] = new PcLinkSymbolSignal(links[0], i);
            links[0].Digital[i] = new PcLinkBitSignal(links[0], i);
        }
    }

}
