using System;
using System.Collections;

[Serializable]
public class MmcSignalModule : ModuleBase, ISignalModule
{
    public static Hashtable Duplicates = new Hashtable();

    #region constructor
    public MmcSignalModule(IoConfig ioConfig)
        : base(ioConfig, DeviceType.MmcRequest)
    {
    }
    #endregion

    #region Properties

    [ValueName("ReflMemModule.NrAnalogSignals")]
    public virtual int NrAnalogSignals
    {
        get
        {
            return this.links[0].Analog.Length;
        }
        set
        {
            this.ResizeAnalogSignals(0, value);
        }
    }

    [ValueName("ReflMemModule.NrDigitalSignals")]
    public virtual int NrDigitalSignals
    {
        get
        {
            return this.links[0].Digital.Length;
        }
        set
        {
            this.ResizeDigitalSignals(0, value);
        }
    }

    #endregion Properties

    #region Interface IModule

    /// <summary>
    /// Returns the types of the visible Columns o a Module and their relativ width
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] width = null;

        //we define here which column types are visible for which modules.
        width = new ColumnDescriptor[6];

        width[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.34f);
        width[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.06f);
        width[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.10f);
        width[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.10f);
        width[4] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.MmcSymbolEdit, 0.34f);
        width[5] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return width;
    }

    /// <summary>
    /// Returns the types of the visible Columns for the dialog shown after doubleclicking 
    /// on the Caption
    /// </summary>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] width = null;

        //we define here which column types are visible for which modules.
        width = new ColumnDescriptor[3];

        width[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.47f);
        width[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.MmcSymbolEdit, 0.47f);
        width[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return width;
    }
  #endregion Interface IModule

    public override void ClearState()
    { 
    //Nothing to do
    }

    #region protected

    /// <summary>
    /// returns the error string for given error code
    /// </summary>
    public static string GetErrorText(int errorCode)
    {
        if (errorCode == 0)      //no error
            return "OK";

        if (errorCode > 0 && errorCode < 10)   
            return Localizer.GetString("MMCError" + errorCode.ToString());

        if (errorCode == 200)      //timeout
            return Localizer.GetString("MMCErrorReqTimeout");
        else
            return Localizer.GetString("MMCErrorUnknown", errorCode.ToString());    //unknown error
    }

    /// <summary>
    /// Creates the link with its analog and digital signals.
    /// </summary>
    protected override void CreateLinks()
    {
        this.links = new SignalLink[1];
        this.links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
        this.links[0].Analog = new MmcSignal[32];
        this.links[0].Digital = new MmcSymbolSignal[32];
        
        for (int i = 0 ; i < 32 ; i++)
        {
            this.links[0].Analog[i] = new MmcSignal(this.links[0], i);
            this.links[0].Digital[i] = new MmcSymbolSignal(this.links[0], i);
        }
    }
    #endregion
}
