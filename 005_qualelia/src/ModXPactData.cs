/*
 * Builds one module's signal link by copying the analog and digital variables of a source module's
 * first link into typed signals, and supplies the column layouts for the signal tables.
 * XPactDataModule owns a single link, created by InitializeLinks, that ConfigureFromSource and
 * ReadXml later fill or resize. Each XPactAnalogSignal and XPactDigitalSignal copies symbol,
 * resource, update time and data id from its source variable when built. Both write those values
 * to XML and read them back, so loading restores what saving wrote.
 */
using System;
using qualelia.Utility;
using System.Xml;
using qualelia;
using qualelia.IoConfiguration;

[Serializable]
public class XPactDataModule : ModuleBase
{
  public XPactDataModule(IoConfig device, DeviceType connection) : base(device, connection)
  {
  }

  /// <summary>
  /// Expects links[0] to exist, as InitializeLinks creates it, and replaces its Analog and Digital
  /// arrays with new signals indexed 0..n-1 in source order.
  /// </summary>
  public void ConfigureFromSource(SignalModule m)
  {
    SignalLink srcLink = null;
    PactIoVariable[] srcOPCs;
    PactSymbolVariable[] srcBits;
    XPactAnalogSignal[] analogs;
    XPactDigitalSignal[] digits = null;
    analogs = null;
    analogs = null;
    digits = null;

    this.Timebase = m.Timebase;
    int k = m.ModuleNr;
    // For a source named "Pump" with moduleNr 3, the second argument is "Pump (3)".
    this.Name = Localizer.Format("XPactData", m.Name + " (" + k.ToString() + ")");

    this.swapMode = m.SwapMode;
    this.bAsyncMode = m.bAsyncMode;

    // The signals are attached to this module's own link, not to the source module's link, though
    // their data comes from m.links[0].
    srcLink = links[0];
    // The source Analog array must be a PactIoVariable[]; otherwise the as-cast yields null and
    // reading Length throws, leaving the analog signals unchanged.
    srcOPCs = m.links[0].Analog as PactIoVariable[];
    analogs = new XPactAnalogSignal[srcOPCs.Length];
    for(int i = 0; i < analogs.Length; ++i)
      analogs[i] = new XPactAnalogSignal(srcLink, i, srcOPCs[i]);
    srcLink.Analog = analogs;
    // The same cast rule holds for Digital, which must be a PactSymbolVariable[]; if it fails, the
    // analog signals have already been replaced.
    srcBits = m.links[0].Digital as PactSymbolVariable[];
    digits = new XPactDigitalSignal[srcBits.Length];
    for(int i = 0; i < digits.Length; ++i)
      digits[i] = new XPactDigitalSignal(srcLink, i, srcBits[i]);
    srcLink.Digital = digits;
  }
  public override bool IsDeletable
  {
    get
    {
      return true;
    }
  }

  #region Signals
  /// <summary>
  /// Ignores direction and chooses the layout only by modType; the width fractions sum to 1.00 in
  /// both layouts (0.27+0.40+0.10+0.08+0.15 and 0.35+0.50+0.15).
  /// </summary>
  public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
  {
    ColumnDescriptor[] tableAn = null;
    ColumnDescriptor[] tableAnPConvert = null;

    // Only XPactData modules show Resource and an editable UpdateTime column; both local arrays
    // end up pointing to the same layout.
    if (this.modType == DeviceType.XPactData)
    {
      tableAn = new ColumnDescriptor[5];
      tableAn[0] = new ColumnDescriptor("Name", "Name", EditorKind.ReadOnlyTextEdit, 0.27f);
      tableAn[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.40f);
      tableAn[2] = new ColumnDescriptor("Resource", "Resource", EditorKind.ReadOnlyTextEdit, 0.10f);
      tableAn[3] = new ColumnDescriptor("UpdateTime", "UpdateTime", EditorKind.SpinEdit_1_10000_1, 0.08f);
      tableAn[4] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.15f);
      tableAnPConvert = tableAn;
    }
    else
    {
      tableAnPConvert = new ColumnDescriptor[3];
      tableAnPConvert[0] = new ColumnDescriptor("Name", "Name", EditorKind.ReadOnlyTextEdit, 0.35f);
      tableAnPConvert[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.50f);
      tableAnPConvert[2] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.15f);
      tableAn = tableAnPConvert;
    }
    return tableAn;
  }

  /// <summary>
  /// Returns the same layouts as GetListColumns, built as new arrays on each call, so changing one
  /// method does not change the other.
  /// </summary>
  public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
  {
    ColumnDescriptor[] tableBits = null;
    ColumnDescriptor[] tableBitsPConvert = null;

    if (this.modType == DeviceType.XPactData)
    {
      tableBits = new ColumnDescriptor[5];
      tableBits[0] = new ColumnDescriptor("Name", "Name", EditorKind.ReadOnlyTextEdit, 0.27f);
      tableBits[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.40f);
      tableBits[2] = new ColumnDescriptor("Resource", "Resource", EditorKind.ReadOnlyTextEdit, 0.10f);
      tableBits[3] = new ColumnDescriptor("UpdateTime", "UpdateTime", EditorKind.SpinEdit_1_10000_1, 0.08f);
      tableBits[4] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.15f);
      tableBitsPConvert = tableBits;
    }
    else
    {
      tableBitsPConvert = new ColumnDescriptor[3];
      tableBitsPConvert[0] = new ColumnDescriptor("Name", "Name", EditorKind.ReadOnlyTextEdit, 0.35f);
      tableBitsPConvert[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.50f);
      tableBitsPConvert[2] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.15f);
      tableBits = tableBitsPConvert;
    }
    return tableBits;

  }

  #endregion

  /// <summary>
  /// Always creates exactly one link with empty signal arrays, so later code can index links[0] and
  /// read Length without null checks.
  /// </summary>
  protected override void CreateLinks()
  {
    SignalLink emptyOpcLink = null;

    if (this.modType == DeviceType.XPactData)
    {
      // For XPactData the link is a FobLinkModule set to Real mode; other module types get a plain
      // SignalLink.
      FobLinkModule fobLink = new FobLinkModule(this, String.Empty, LinkDirection.Primary);
      fobLink.linkMode = FobLinkModeEnum.Real;
      emptyOpcLink = fobLink;
    }
    else
    {
      emptyOpcLink = new SignalLink(this, String.Empty, LinkDirection.Primary);
    }

    emptyOpcLink.Analog = new ScaledSignal[0];
    emptyOpcLink.Digital = new SignalBase[0];

    this.links = new SignalLink[1];
    this.links[0] = emptyOpcLink;
  }
  protected override XmlElement SaveToXml(XmlDocument xmlDoc, bool bComplete, bool bState)
  {
    XmlElement nodeModule = null;

    // The base element is built with bState false, so the issues node, when requested, is added
    // here after the signal counts.
    nodeModule = base.SaveToXml(xmlDoc, bComplete, false);

    // The counts saved here are what ReadXml uses to resize the link before the per-signal data is
    // loaded.
    XmlHelper.AddElement(nodeModule, "NrAnalogSignals", this.links[0].Analog.Length);
    XmlHelper.AddElement(nodeModule, "NrDigitalSignals", this.links[0].Digital.Length);

    if (bState)
    {
      this.AppendSME(xmlDoc, bComplete, nodeModule);
    }
    return nodeModule;
  }

  protected override void LoadFromXml(XmlNode paramNode, int version, bool bIsForSD, bool bComplete)
  {
    int count;

    // The current length is passed as the fallback, so a missing element leaves that array's size
    // unchanged.
    count = XmlHelper.LoadElementInt(paramNode, "NrAnalogSignals", this.links[0].Analog.Length);
    ResizeAnalogSignals(0,count);
    count = XmlHelper.LoadElementInt(paramNode,"NrDigitalSignals",this.links[0].Digital.Length);
    ResizeDigitalSignals(0,count);

    // The arrays are resized before base.ReadXml runs, so they already have the saved sizes when
    // the base reads the rest.
    base.LoadFromXml(paramNode, version, bIsForSD, bComplete);
  }
}


[Serializable]
public class XPactAnalogSignal : ScaledSignal
{
  protected string reqSignalId;
  protected SignalId dataId;
  protected string symbol;
  protected string resource;
  protected string updateTime;
  /// <summary>
  /// When s is inactive, name and symbol become empty. When it is active but Reserved, name and
  /// symbol are copied while resource and updateTime stay "". For example, an active, non-reserved
  /// variable with UpdateTime 100 stores "100".
  /// </summary>
  public XPactAnalogSignal (SignalLink l, int i, PactIoVariable s)
    : base(l, i)
  {
    this.dataId = s.signalId;
    this.ScaleOffset = s.ScaleOffset;
    this.ScaleGain = s.ScaleGain;
    this.Active = s.Active;
    this.offset = s.offset;
    this.type = s.Type;

    resource = "";
    updateTime = "";
    if (Active)
    {
      name = s.Name;
      symbol = s.Symbol;
      if (!s.Reserved)
      {
        resource = s.Resource;
        updateTime = s.UpdateTime.ToString();
      }
    }
    else
    {
      name = "";
      symbol = "";
    }
  }

  /// <summary>
  /// Leaves the copied fields unset, so LoadXml must fill them.
  /// </summary>
  public XPactAnalogSignal (SignalLink l, int i)
    : base(l, i)
  {
  }

  /// <summary>
  /// Built from dataId on each read, not from the reqSignalId field.
  /// </summary>
  public string RequestSignalId
  {
    get
    {
      return dataId.ToString();
    }
  }
  override public SignalId DataId
  {
    get
    {
      return dataId;
    }
  }
  public string Symbol
  {
    get
    {
      return symbol;
    }
  }
  public string Resource
  {
    get
    {
      return resource;
    }
  }
  public string UpdateTime
  {
    get
    {
      return updateTime;
    }
  }

  #region XML
  override public XmlElement CreateXmlElement(XmlDocument xmlDoc, bool bState)
  {
    XmlElement analogNode = null;

    analogNode = base.CreateXmlElement(xmlDoc, bState);

    // The same element names are read back by LoadXml, so renaming one here breaks loading files
    // saved earlier.
    XmlHelper.AddElement(analogNode, "RequestSignal",reqSignalId);
    XmlHelper.AddElement(analogNode, "Symbol", symbol);
    XmlHelper.AddElement(analogNode, "Resource", resource);
    XmlHelper.AddElement(analogNode, "UpdateTime", updateTime);

    // dataId is stored as its string form and restored with SignalId.Parse.
    XmlHelper.AddElement(analogNode, "DataId", dataId.ToString());

    return analogNode;
  }
  override public void LoadXml(XmlNode node, int version, bool bIsForSD)
  {
    base.LoadXml(node, version, bIsForSD);

    // Each field keeps its current value when its element is absent.
    this.reqSignalId = XmlHelper.LoadElementString(node, "RequestSignal", this.reqSignalId);
    this.symbol = XmlHelper.LoadElementString(node, "Symbol", this.symbol);
    this.resource = XmlHelper.LoadElementString(node, "Resource", this.resource);
    this.updateTime = XmlHelper.LoadElementString(node, "UpdateTime", this.updateTime);

		string strDataId = XmlHelper.LoadElementString(node, "DataId", string.Empty);
		// An absent or empty DataId element keeps the existing dataId instead of parsing.
		if (!string.IsNullOrEmpty(strDataId))
		{
			SignalId temp = SignalId.Parse(strDataId);
			this.dataId = temp;
		}
  }

  #endregion
}


[Serializable]
public class XPactDigitalSignal : SignalBase
{
  protected string reqSignalId;
  protected SignalId dataId;
  protected string symbol;
  protected string resource;
  protected string updateTime;
  /// <summary>
  /// Follows the same rules as the analog constructor, but also copies mask, which together with
  /// offset locates the bit in its source.
  /// </summary>
  public XPactDigitalSignal (SignalLink l, int i, PactSymbolVariable s)
    : base(l, i)
  {
    dataId = s.signalId;
    Active = s.Active;

    resource = "";
    updateTime = "";
    this.offset = s.offset;
    this.mask = s.mask;
    if (Active)
    {
      name = s.Name;
      symbol = s.Symbol;
      if (!s.Reserved)
      {
        resource = s.Resource;
        updateTime = s.UpdateTime.ToString();
      }
    }
    else
    {
      name = "";
      symbol = "";
    }
  }
  /// <summary>
  /// Leaves the copied fields unset until LoadXml fills them.
  /// </summary>
  public XPactDigitalSignal (SignalLink l, int i)
    : base(l, i)
  {
  }

  /// <summary>
  /// Derived from dataId on each read, independent of reqSignalId.
  /// </summary>
  public string RequestSignalId
  {
    get
    {
      return dataId.ToString();
    }
  }
  override public SignalId DataId
  {
    get
    {
      return dataId;
    }
  }
  public string Symbol
  {
    get
    {
      return symbol;
    }
  }
  public string Resource
  {
    get
    {
      return resource;
    }
  }
  public string UpdateTime
  {
    get
    {
      return updateTime;
    }
  }

  #region XML
  override public XmlElement CreateXmlElement(XmlDocument xmlDoc, bool bState)
  {
    XmlElement bitNode = null;

    bitNode = base.CreateXmlElement(xmlDoc, bState);

    // Uses the same element names as the analog signal, and LoadXml reads them back.
    XmlHelper.AddElement(bitNode, "RequestSignal",reqSignalId);
    XmlHelper.AddElement(bitNode, "Symbol", symbol);
    XmlHelper.AddElement(bitNode, "Resource", resource);
    XmlHelper.AddElement(bitNode, "UpdateTime", updateTime);
    XmlHelper.AddElement(bitNode, "DataId", dataId.ToString());

    return bitNode;
  }
  override public void LoadXml(XmlNode node, int version, bool bIsForSD)
  {
    base.LoadXml(node, version, bIsForSD);


    this.reqSignalId = XmlHelper.LoadElementString(node, "RequestSignal", this.reqSignalId);
    this.symbol = XmlHelper.LoadElementString(node, "Symbol", this.symbol);
    this.resource = XmlHelper.LoadElementString(node, "Resource", this.resource);
    this.updateTime = XmlHelper.LoadElementString(node, "UpdateTime", this.updateTime);

    // A missing or empty DataId element leaves dataId as it was; otherwise SignalId.Parse replaces
    // it.
    string strDataId = XmlHelper.LoadElementString(node, "DataId", string.Empty);
    if (!string.IsNullOrEmpty(strDataId))
    {
      SignalId temp = SignalId.Parse(strDataId);
      this.dataId = temp;
    }
  }

  #endregion
}
