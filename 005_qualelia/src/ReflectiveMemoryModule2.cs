/*
 * Defines a reflective-memory module with one primary signal link holding 32 analog and 32 digital
 * signal slots. It also provides the grid column layouts used to edit those signals. The signal
 * counts are read from the lengths of that link's arrays and are changed through
 * VariableNrOfSignalsSet. Two static tables are shared by every instance of the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class ReflectiveMemoryModule2 : ModuleBase, ISignalModule
{

    /// <summary>
    /// List that contains duplicate symbols
    /// </summary>
    public static Hashtable SdDuplicates = new Hashtable();

    /// <summary>
    /// TDC duplicates
    /// </summary>
    public static Hashtable TdcDuplicates = new Hashtable();


    public ReflectiveMemoryModule2(IoConfig config, DeviceType parent)
        : base(config, parent)
    {

    }


    [ValueName("ReflMemModule.NrAnalogSignals")]
    virtual public int NrAnalogSignals
    {
        get
        {
            // The count is the current length of the first link's analog array, which is 32 right
            // after CreateLinks.
            return links[0].Analog.Length;
        }
        // Passes the analog aspect and link index 0, so only the single primary link is ever
        // resized.
        set { ResizeAnalogSignals(0, value); }
    }

    [ValueName("ReflMemModule.NrDigitalSignals")]
    virtual public int NrDigitalSignals
    {
        get
        {
            return links[0].Digital.Length;
        }
        // Uses the input-signal aspect, so this resizes the digital array of link 0 rather than
        // the analog one.
        set { ResizeDigitalSignals(0, value); }
    }

    #region GridViewMembers
    /// <summary>
    /// The direction is ignored, so every direction gets the same six columns; their widths add up
    /// to 1.00 (0.34+0.06+0.10+0.10+0.34+0.06).
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null;
            columns = new ColumnDescriptor[6];
            columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.34f);
            columns[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.06f);
            columns[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.10f);
            columns[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.10f);
            columns[4] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.SimadynSymbolEdit, 0.34f);
            columns[5] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return columns;
    }

    /// <summary>
    /// This is a shorter layout with only name, symbol and active flag, and its widths also add up
    /// to 1.00 (0.47+0.47+0.06).
    /// </summary>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null;
        columns = new ColumnDescriptor[3];
        columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.47f);
        columns[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.SimadynSymbolEdit, 0.47f);
        columns[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return columns;
    }

    #endregion

    #region IO-signal handling

    /// <summary>
    /// The module holds no state to clear, so this override does nothing.
    /// </summary>
    public override void ClearState()
    {
    }

    protected override void CreateLinks()
    {
        // The module always has exactly one link, so the links[0] lookups in the count properties
        // rely on this method having run.
        links = new SignalLink[1];
        links[0] = new SignalLink(this, "", LinkDirection.Primary);
        //fill collections
        links[0].Analog = new SymbolSignal[32]; //maximum
        links[0].Digital = new SymbolInputSignal[32]; //maximum
        // Each slot is created with its own index, so slot i of both arrays knows its position
        // 0..31 within the link.
        for (int i = 0; i < 32; i++)
        {
            links[0].Analog[i] = new SymbolSignal(links[0], i);
            links[0].Digital[i] = new SymbolInputSignal(links[0], i);
        }
    }

    #endregion


}
