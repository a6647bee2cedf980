/*
 * Describes an SLM Simolink device: firmware identity, station address, LED power, interrupt flag,
 * seven simulation entries and two primary links, each with 64 analog and 64 digital signals.
 * Values the grid or setters receive are clamped to fixed ranges. GetProperties wraps the editable
 * settings so locking the module makes them read-only. SaveToXml and LoadFromXml write and read
 * the same element names, and LoadFromXml calls the base loader only after its own fields.
 * AnalogLink and DigitalLink carry each signal's address, channel and data type or bit number into
 * the XML and into the numbered SignalSerializer slots.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using qualelia.Utility;
using qualelia.IoConfiguration;

/// <summary>
/// Internal device using SLM Simolink interface
/// </summary>
[Serializable]
public class SimolinkConfig : ModuleBase
{
  /// <summary>
  /// Out-of-range values are clamped, not rejected: setting 250 stores 200 and setting -3 stores 0.
  /// LoadFromXml writes the field directly and skips this clamp.
  /// </summary>
  [ValueName("Simolink.Address")]
  public int Address
  {
    get { return address; }
    set
    {
      if (value < 0) value = 0;
      else if (value > 200) value = 200;
      address = value;
    }
  }

  /// <summary>
  /// Same clamping rule with the range 0 to 3, so 5 becomes 3.
  /// </summary>
  [ValueName("Simolink.LedPower")]
  public int LedPower
  {
    get { return ledPower; }
    set
    {
      if (value < 0) value = 0;
      else if (value > 3) value = 3;
      ledPower = value;
    }
  }

  /// <summary>
  /// RefreshProperties.All makes the property grid query every property again after this value
  /// changes.
  /// </summary>
  [ValueName("Simolink.UseSimolinkInterrupt")]
  [RefreshProperties(RefreshProperties.All)]
  public bool UseSimolinkInterrupt
  {
    get;
    set;
  }

  public bool SimulationActive
  {
    get { return bSimulationActive; }
    set { bSimulationActive = value; }
  }

  /// <summary>
  /// One row of simulation settings. It is a struct, so code that changes an element in place must
  /// go through the array element or a ref to it.
  /// </summary>
  [Serializable]
  public struct SimulationEntry // simulation parameters
  {
    public bool enable;
    public int address;
    public int channel;
    public int step;
    public int min;
    public int max;
  };

  public SimulationEntry[] Simulation;
  protected string fwIdentification = "___SLMA1";
  protected string fwVersion = "-V1.1___";
  protected DateTime fwDate = new DateTime(1999, 6, 21);
  protected string fwDescription = "SLM configuration";

  protected string fwComment = "no comment";

  [ValueName("Simolink.FWIdentification")]
  public string FWIdentification
  {
    get { return fwIdentification; }
    set { fwIdentification = value; }
  }

  [ValueName("Simolink.FWVersion")]
  public string FWVersion
  {
    get { return fwVersion; }
    set { fwVersion = value; }
  }

  [ValueName("Simolink.FWDate")]
  public DateTime FWDate
  {
    get { return fwDate; }
    set { fwDate = value; }
  }

  [ValueName("Simolink.FWDescription")]
  public string FWDescription
  {
    get { return fwDescription; }
    set { fwDescription = value; }
  }

  public string FWComment
  {
    get { return fwComment; }
    set { fwComment = value; }
  }

  /// <summary>
  /// The defaults 199 and 2 remain when the loaded XML has no Address or LedPower element.
  /// </summary>
  protected int address = 199;
  protected int ledPower = 2;
  protected bool bSimulationActive = false;
  protected bool bLoadReset = false;
  protected bool bFlashErase = false;

      /// <summary>
      /// Fills all seven simulation entries with enabled rows whose address, channel and step equal
      /// the row index, bounded by -2000 and 2000. Entry 3, for example, gets address 3, channel 3
      /// and step 3.
      /// </summary>
      public SimolinkConfig(IoConfig parent)
    : base(parent, DeviceType.Simolink)
  {
    Simulation = new SimulationEntry[7];
    for (int i = 0; i < Simulation.Length; ++i)
    {         
      Simulation[i].enable = true;
      Simulation[i].address = i;
      Simulation[i].channel = i;
      Simulation[i].step = i;
      Simulation[i].min = -2 * 1000;
      Simulation[i].max = 2 * 1000;
    }
    // timebase is not declared in this class, so this overrides a value held by ModuleBase.
    timebase = 16000;
  }

  /// <summary>
  /// Adds eight entries to the collection from base.GetProperties: the four firmware fields,
  /// Address, LedPower and UseSimolinkInterrupt, each locked whenever bLocked is set. FWComment and
  /// SimulationActive are not added here.
  /// </summary>
  public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
  {
    // get base descriptors
    PropertyDescriptorCollection cols = null;
    // These unfiltered descriptors of this object are used only to pick out the named properties
    // by name.
    cols = TypeDescriptor.GetProperties(this, attributes, true);
    PropertyDescriptorCollection filtered_cols = base.GetProperties(attributes);
    // filter firmware attributes
    {
      PropertyDescriptor pd  = cols["FWIdentification"];
      filtered_cols.Add(new LockedPropertyDescriptor(pd, bLocked));

      pd = cols["FWVersion"];
      filtered_cols.Add(new LockedPropertyDescriptor(pd, bLocked));

      pd = cols["FWDate"];
      filtered_cols.Add(new LockedPropertyDescriptor(pd, bLocked));

      pd = cols["FWDescription"];
      filtered_cols.Add(new LockedPropertyDescriptor(pd, bLocked));
    }
    // filter Address
    {
      PropertyDescriptor pd = cols["Address"];
      filtered_cols.Add(new LockedPropertyDescriptor(pd, bLocked));
    }
    // filter LedPower
    {
      PropertyDescriptor pd = cols["LedPower"];
      filtered_cols.Add(new LockedPropertyDescriptor(pd, bLocked));
    }
    // filter UseSimolinkInterrupt
    {
      PropertyDescriptor pd = cols["UseSimolinkInterrupt"];
      filtered_cols.Add(new LockedPropertyDescriptor(pd, bLocked));
    }
    return filtered_cols;
  }
  
  /// <summary>
  /// The width fractions add up to exactly 1.0: .32+.10+.08+.08+.08+.08+.10+.06+.10. The Link
  /// column is given width 0.
  /// </summary>
  public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
  {
    ColumnDescriptor[] columns = new ColumnDescriptor[10];
    columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.32F);
    columns[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.10F);
    columns[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08F);
    columns[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08F);

    columns[4] = new ColumnDescriptor("Address", "Address", EditorKind.SpinEdit_0_200_1, 0.08F);
    columns[5] = new ColumnDescriptor("Channel", "Channel", EditorKind.SpinEdit_0_7_1, 0.08F);
    columns[6] = new ColumnDescriptor("SimolinkDataType", "DataType", EditorKind.ComboSimolinkDataTypeEdit, 0.10F);
    columns[7] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06F);
    
    columns[8] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.10F);
    columns[9] = new ColumnDescriptor("Link", "Link", EditorKind.ReadOnlyTextEdit, 0.0F, 0, false);
    return columns;
  }

  public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
  {
    // These widths also total 1.0: .62 plus three times .08, plus .06 and .08.
    ColumnDescriptor[] columns = new ColumnDescriptor[7];
    columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.62F);
    columns[1] = new ColumnDescriptor("Address", "Address", EditorKind.SpinEdit_0_200_1, 0.08F);
    columns[2] = new ColumnDescriptor("Channel", "Channel", EditorKind.SpinEdit_0_7_1, 0.08F);
    columns[3] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_31_1, 0.08F);
    columns[4] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06F);

    columns[5] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08F);
    columns[6] = new ColumnDescriptor("Link", "Link", EditorKind.ReadOnlyTextEdit, 0.0F, 0, false);
    return columns;
  }

  /// <summary>
  /// Builds two links of 64 analog and 64 digital signals each. Link 0 uses signal ids 0 to 63 and
  /// link 1 uses ids 64 to 127.
  /// </summary>
  protected override void CreateLinks()
  {
    FobLinkModule link;
    AnalogLink[] ai;
    DigitalLink[] di;
    ai = null;
    di = null;
    links = new FobLinkModule[2];

    link = new FobLinkModule(this, "Input 0", LinkDirection.Primary);
    link.linkMode = FobLinkModeEnum.Real;
    links[0] = link;
    ai = new AnalogLink[64];
    di = new DigitalLink[64];
    for (int i = 0; i < 64; i++)
    {
      // The id sets the defaults: address equals the id, channel is id mod 8, and the value format
      // is id mod 4. The digital bit number is id mod 32.
      ai[i] = new AnalogLink(links[0], i, i, i % 8, (ValueFormat)(i % 4));
      di[i] = new DigitalLink(links[0], i, i, i % 8, i % 32);
    }
    links[0].Analog = ai;
    links[0].Digital = di;

    link = new FobLinkModule(this, "Input 1", LinkDirection.Primary);
    link.linkMode = FobLinkModeEnum.Real;
    links[1] = link;
    ai = new AnalogLink[64];
    di = new DigitalLink[64];
    for (int i = 0; i < 64; i++)
    {
      // Offsetting by 64 keeps ids unique across both links. For i = 6, ind is 70, giving address
      // 70, channel 6, format 2 and bit 6.
      int ind = i + 64;
      ai[i] = new AnalogLink(links[1], ind, ind, ind % 8, (ValueFormat)(ind % 4));
      di[i] = new DigitalLink(links[1], ind, ind, ind % 8, ind % 32);
    }
    links[1].Analog = ai;
    links[1].Digital = di;
  }

  /// <summary>
  /// The base is called with a template flag of false, so AppendSME is the only part that depends
  /// on bTemplateOnly.
  /// </summary>
  protected override XmlElement SaveToXml(XmlDocument doc, bool bForDiff, bool bTemplateOnly)
  {
    XmlElement element = null;
    XmlElement el = null;
    element = base.SaveToXml(doc, bForDiff, false);
    XmlHelper.AddElement(element, "FWIdentification", fwIdentification);
    XmlHelper.AddElement(element, "FWVersion", fwVersion);
    // The date is written as dd/MM/yyyy with the invariant culture. LoadFromXml parses it back
    // with the same exact format.
    XmlHelper.AddElement(element, "FWDate", fwDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
    XmlHelper.AddElement(element, "FWDescription", fwDescription);
    XmlHelper.AddElement(element, "FWComment", fwComment);

    XmlHelper.AddElement(element, "Address", address);
    XmlHelper.AddElement(element, "LedPower", ledPower);
    XmlHelper.AddElement(element, "LoadReset", bLoadReset);
    XmlHelper.AddElement(element, "FlashErase", bFlashErase);
    XmlHelper.AddElement(element, "SimulationActive", bSimulationActive);
    //save simulation parameters
    {
      // Every entry is written in array order, one SimulationParameter element each. LoadFromXml
      // relies on that order when it maps elements back by index.
      XmlElement parentEl = doc.CreateElement("SimulationParameters");
      element.AppendChild(parentEl);
      for (int i = 0; i < Simulation.Length; ++i)
      {
        SimulationEntry sim = Simulation[i];
        el = doc.CreateElement("SimulationParameter");
        XmlHelper.AddElement(el, "Enable", sim.enable);
        XmlHelper.AddElement(el, "Address", sim.address);
        XmlHelper.AddElement(el, "Channel", sim.channel);
        XmlHelper.AddElement(el, "Step", sim.step);
        XmlHelper.AddElement(el, "Min", sim.min);
        XmlHelper.AddElement(el, "Max", sim.max);

        parentEl.AppendChild(el);
      }
    }
    if (bTemplateOnly)
    {
      AppendSME(doc, bForDiff, element);
    }
    return element;
  }

  /// <summary>
  /// Each scalar falls back to its current value when its element is absent. The
  /// SimulationParameters element, however, is required.
  /// </summary>
  protected override void LoadFromXml(XmlNode nd, int versionId, bool bRestoreIds, bool import)
  {
    XmlElement element = null;
    XmlNodeList nodeList = null;
    XmlNode nodeNext = null;
    fwIdentification = XmlHelper.LoadElementString(nd, "FWIdentification", fwIdentification);
    fwVersion = XmlHelper.LoadElementString(nd, "FWVersion", fwVersion);
    string sdate = XmlHelper.LoadElementString(nd, "FWDate");
    // An empty or differently formatted date does not raise an error. It resets fwDate to the
    // built-in default date.
    if (!DateTime.TryParseExact(sdate, "dd/MM/yyyy", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out fwDate))
      fwDate = new DateTime(1999, 6, 21);     
    fwDescription = XmlHelper.LoadElementString(nd, "FWDescription", fwDescription);
    fwComment = XmlHelper.LoadElementString(nd, "FWComment", fwComment);

    address = XmlHelper.LoadElementInt(nd, "Address", address);
    ledPower = XmlHelper.LoadElementInt(nd, "LedPower", ledPower);
    bLoadReset = XmlHelper.LoadElementBool(nd, "LoadReset", bLoadReset);
    bFlashErase = XmlHelper.LoadElementBool(nd, "FlashErase", bFlashErase);
    
    bSimulationActive = XmlHelper.LoadElementBool(nd, "SimulationActive", bSimulationActive);
    // Simulation data
    {
      // A file without this child element is rejected with a ConfigException.
      element = nd.SelectSingleNode("child::SimulationParameters") as XmlElement;
      if (element == null)
        throw new ConfigException("InvalidIoConfigFile");

      nodeList = element.GetElementsByTagName("SimulationParameter");

      // Elements are matched to entries by position. Elements beyond the seventh are ignored, and
      // entries with no matching element keep their constructor defaults.
      for (int i = 0; i < nodeList.Count; ++i)
      {
        if (i >= Simulation.Length)
          break;
        // A ref is used so the assignments below change the array element itself rather than a
        // copy of the struct.
        ref SimulationEntry sim = ref Simulation[i];
        nodeNext = nodeList.Item(i);
        sim.enable = XmlHelper.LoadElementBool(nodeNext, "Enable", sim.enable);
        sim.address = XmlHelper.LoadElementInt(nodeNext, "Address", sim.address);
        sim.channel = XmlHelper.LoadElementInt(nodeNext, "Channel", sim.channel);
        sim.step = XmlHelper.LoadElementInt(nodeNext, "Step", sim.step);
        sim.min = XmlHelper.LoadElementInt(nodeNext, "Min", sim.min);
        sim.max = XmlHelper.LoadElementInt(nodeNext, "Max", sim.max);
      }
    }
    // The base loader runs last, after this module's own fields are read.
    base.LoadFromXml(nd, versionId, bRestoreIds, import);
  }
  
  /// <summary>
  /// XORs 16-bit words over two ranges of the memory window: bytes 0 to 511, then bytes 708 to
  /// 4095. Bytes 512 to 707 are skipped, and the result is XORed with a fixed constant.
  /// </summary>
  protected unsafe ushort ComputeChecksum(MemoryWindow* devPtr)
  {
    ushort* ptr;
    ushort checksum = 0;
    ptr = (ushort*)devPtr;
    // first part
    while (ptr < (ushort*)((byte*)devPtr + 512))
    {
      checksum ^= *ptr;
      ++ptr;
    }
    // The second loop includes the word at offset 4094, so it covers bytes 708 through 4095.
    ptr = (ushort*)((byte*)devPtr + 708);
    // second part
    while (ptr <= (ushort*)((byte*)devPtr + 4094))
    {
      checksum ^= *ptr;
      ++ptr;
    }
    // xor with 0xABCD
    checksum ^= 0xabcd;
    return checksum;
  }
}

/// <summary>
/// A scaled analog signal placed by Simolink address, channel and value format. It has the same
/// clamping rules as the module's Address property.
/// </summary>
[Serializable]
public class AnalogLink : ScaledSignal
{
  public AnalogLink(SignalLink link, int id, int newAddress, int newChannel, ValueFormat newType)
    : base(link, id)
  {
    Address = newAddress;
    Channel = newChannel;
    simolinkDataType = newType;
  }

  public int Address
  {
    get { return address; }
    set
    {
      if (value < 0) value = 0;
      else if (value > 200) value = 200;
      address = value;
    }
  }

  /// <summary>
  /// Channels are clamped to 0 through 7, matching the SpinEdit_0_7_1 editor column.
  /// </summary>
  public int Channel
  {
    get { return channel; }
    set
    {
      if (value < 0) value = 0;
      else if (value > 7) value = 7;
      channel = value;
    }
  }

  public ValueFormat SimolinkDataType
  {
    get { return simolinkDataType; }
    set { simolinkDataType = value; }
  }

  protected int address;
  protected int channel;
  protected ValueFormat simolinkDataType;

  public override XmlElement CreateXmlElement(XmlDocument doc, bool bTemplateOnly)
  {
    XmlElement el = null;
    el = base.CreateXmlElement(doc, bTemplateOnly);
    XmlHelper.AddElement(el, "Address", address);
    XmlHelper.AddElement(el, "Channel", channel);
    XmlHelper.AddElement(el, "SimolinkDataType", (int)simolinkDataType);
    return el;
  }

  public override void LoadXml(XmlNode nd, int versionId, bool bRestoreIds)
  {
    base.LoadXml(nd, versionId, bRestoreIds);
    // When an element is missing, the default comes from the signal number, the same way
    // CreateLinks sets it. Signal 13, for example, gets address 13, channel 5 and format 1.
    address = XmlHelper.LoadElementInt(nd, "Address", (int)signalId.SignalNr);
    channel = XmlHelper.LoadElementInt(nd, "Channel", (int)(signalId.SignalNr % 8));
    simolinkDataType = (ValueFormat)XmlHelper.LoadElementInt(nd, "SimolinkDataType", (int)(signalId.SignalNr % 4));
  }

  /// <summary>
  /// The numbered slots 95 to 99 are exchanged in a fixed order for both reading and writing. Gain
  /// and offset are limited to plus or minus 1e35.
  /// </summary>
  internal override void SerializeSettings(bool isRead, SignalSerializer mloader)
  {
    base.SerializeSettings(isRead, mloader);
    mloader.Exchange(isRead, 95, ref scaleGain, scaleGain, -1e35F, 1e35F);
    mloader.Exchange(isRead, 96, ref scaleOffset, scaleOffset, -1e35F, 1e35F);

    mloader.Exchange(isRead, 97, ref address, 0, 0, 204);
    mloader.Exchange(isRead, 98, ref channel, 0, 0, 7);
    // The enum is exchanged through an int choosing among four named entries. It is assigned back
    // only when reading.
    int typeInt = (int)simolinkDataType;
    mloader.Exchange(isRead, 99, ref typeInt, 0, "INT LOW;INT HIGH;DINT;FLOAT");

    if (isRead)
      simolinkDataType = (ValueFormat)typeInt;

    // When writing, slot 100 is filled with 0 for analog signals. DigitalLink uses the same slot
    // for its bit number.
    if (!isRead)
    {
      int val = 0;
      mloader.Exchange(isRead, 100, ref val, 0, 0, 0x1f);
    }
  }
}

/// <summary>
/// A single-bit signal placed by Simolink address, channel and bit number 0 through 31.
/// </summary>
[Serializable]
public class DigitalLink : SignalBase
{
  public DigitalLink(SignalLink link, int id, int newAddress, int newChannel, int newBitNr)
    : base(link, id)
  {
    Address = newAddress;
    Channel = newChannel;
    BitNr = newBitNr;
  }

  public int Address
  {
    get { return address; }
    set
    {
      if (value < 0) value = 0;
      else if (value > 200) value = 200;
      address = value;
    }
  }

  public int Channel
  {
    get { return channel; }
    set
    {
      if (value < 0) value = 0;
      else if (value > 7) value = 7;
      channel = value;
    }
  }

  public int BitNr
  {
    get { return bitNr; }
    set
    {
      if (value < 0) value = 0;
      else if (value > 31) value = 31;
      bitNr = value;
    }
  }

  protected int address;
  protected int channel;
  protected int bitNr;

  public override XmlElement CreateXmlElement(XmlDocument doc, bool bTemplateOnly)
  {
    XmlElement el = null;
    el = base.CreateXmlElement(doc, bTemplateOnly);
    XmlHelper.AddElement(el, "Address", address);
    XmlHelper.AddElement(el, "Channel", channel);
    XmlHelper.AddElement(el, "BitNr", bitNr);
    return el;
  }

  public override void LoadXml(XmlNode nd, int versionId, bool bRestoreIds)
  {
    base.LoadXml(nd, versionId, bRestoreIds);
    // Missing elements again fall back to the signal number. Signal 45, for example, gets address
    // 45, channel 5 and bit 13.
    address = XmlHelper.LoadElementInt(nd, "Address", (int)signalId.SignalNr);
    channel = XmlHelper.LoadElementInt(nd, "Channel", (int)(signalId.SignalNr % 8));
    bitNr = XmlHelper.LoadElementInt(nd, "BitNr", (int)(signalId.SignalNr % 32));
  }

  /// <summary>
  /// Exchanges slots 97, 98 and 100. Slot 99, the data type, has no counterpart for digital
  /// signals.
  /// </summary>
  internal override void SerializeSettings(bool isRead, SignalSerializer mloader)
  {
    base.SerializeSettings(isRead, mloader);
    mloader.Exchange(isRead, 97, ref address, 0, 0, 204);
    mloader.Exchange(isRead, 98, ref channel, 0, 0, 7);
    mloader.Exchange(isRead, 100, ref bitNr, 0, 0, 31);
  }
}
