/*
 * Models a CPU module whose one primary trigger link carries eight debounced digital inputs. When
 * debug signals are on, the link also gets three analog debug values and sixteen named digital
 * debug flags after the eight. The ShowDebugSignals setter rebuilds the link's signal arrays and
 * reads links[0], so CreateLinks must have run first. The flag is set through the property grid,
 * through SerializeSettings when reading, and through LoadFromXml, and SaveToXml writes it back.
 * The file also defines FobLinkModule2, a fiber-optic link item with message size and timebase
 * defaults.
 */
using System;
using System.ComponentModel;
using System.Xml;
using qualelia;
using qualelia.IoConfiguration;
using qualelia.IoConfiguration.Xml;
using qualelia.Utility;

[Serializable]
public class PaduSitCpuModule : LinkedModuleBase
{
  /// <summary>
  /// Backing field for ShowDebugSignals. Change it only through the property, so that the link's
  /// signal arrays stay in step with it.
  /// </summary>
  protected bool bShowDebugSignals;

  /// <summary>
  /// Entry i becomes digital signal number i + 8 when debug signals are shown, so "Button" at index
  /// 0 is signal 8. The array's length sets how many debug digitals are added.
  /// </summary>
  private static string[] debugSignalDigitalNames = new string[]
  {
    "Button",                                 // 0
    "Unused",                                 // 1
    "Module X2 input data invalid",           // 2
    "Module X2 output data invalid",          // 3
    "Module X3 input data invalid",           // 4
    "Module X3 output data invalid",          // 5
    "Module X4 input data invalid",           // 6
    "Module X4 output data invalid",          // 7
    "Module X5 input data invalid",           // 8
    "Module X5 output data invalid",          // 9
    "Fiber optic input data invalid",         // 10
    "Fiber optic output data invalid",        // 11
    "Software generated input data invalid",  // 12
    "Software generated output data invalid", // 13
    "Sample clock missing",                   // 14
    "Software crashed",                       // 15
  };//list of digital debug signals

  public PaduSitCpuModule(IoConfig p)
    : base(p, DeviceType.PaduSitCpu)
  {
  }

  #region GetProperties

  /// <summary>
  /// Returns the base class's property list with a ShowDebugSignals descriptor added, wrapped so
  /// that it follows the lock state.
  /// </summary>
  public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
  {
    PropertyDescriptorCollection ret = null;

    // Passing true for noCustomTypeDesc reads this type's declared properties directly instead of
    // calling back into this override. The result is used only to look up ShowDebugSignals.
    ret = TypeDescriptor.GetProperties(this, attributes, true);

    PropertyDescriptorCollection collection = base.GetProperties(attributes);

    PropertyDescriptor pds = ret["ShowDebugSignals"];
    collection.Add(new LockedPropertyDescriptor(pds, bLocked));

    return collection;
  }
  #endregion //GetProperties

  #region IoConfigurationSupport

  /// <summary>
  /// The column width fractions add up to 1.0 (0.71 + 0.07 + 0.08 + 0.08 + 0.06). The digital
  /// columns below do the same (0.6 + 0.18 + 0.16 + 0.06).
  /// </summary>
  public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
  {
    ColumnDescriptor[] p = null;

    p = new ColumnDescriptor[5];
    p[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.71f);
    p[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.07f);
    p[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f);
    p[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f);
    p[4] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
    return p;
  }

  public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
  {
    ColumnDescriptor[] p = null;

    p = new ColumnDescriptor[4];
    p[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.6f);
    p[1] = new ColumnDescriptor("DebounceFilterAsString", "DebounceFilter", EditorKind.ComboDebounceFilter, 0.18f);
    p[2] = new ColumnDescriptor("DebounceTime", "DebounceTime", EditorKind.SpinEdit_0_65535_1, 0.16f);
    p[3] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);

    return p;
  }

  public override void ConfigureModule(DeviceConfig config)
  {
    ConfigureSignals(config, true, false, true);
  }

  #endregion //IoConfigurationSupport

  #region IoConfiguration

  #region Initializing

  /// <summary>
  /// Builds the single primary link with no analogs and eight debounced digitals numbered 0 to 7.
  /// The ShowDebugSignals setter copies these eight, and ConfigureSignal casts them.
  /// </summary>
  protected override void CreateLinks()
  {
    SimpleTrigger link;

    link = new SimpleTrigger(this, string.Empty, LinkDirection.Primary);

    link.Analog = new ScaledSignal[0];

    // The array is typed as SignalBase[], but every element must be a DebouncedDigitalInput. The
    // setter copies them into DebouncedDigitalInput arrays, and ConfigureSignal casts them back.
    SignalBase[] allSignals = new DebouncedDigitalInput[8];

    for(int i = 0; i < allSignals.Length; i++)
      allSignals[i] = new DebouncedDigitalInput(link, i);

    link.Digital = allSignals;

    links = new SimpleTrigger[1];
    links[0] = link;
  }
  #endregion //Initializing

  #region Exporting
  protected override XmlElement SaveToXml(XmlDocument document,
    bool raw,
    bool bModuleIsCard)
  {
    XmlElement moduleElement;

    //get base stuff
    moduleElement = base.SaveToXml(document, raw, bModuleIsCard);

    bool bShow = bShowDebugSignals;
    XmlHelper.AddElement(moduleElement, "ShowDebugSignals", bShow);

    return moduleElement;
  }

  /// <summary>
  /// Exports debounce filter and time as strings for digital numbers 0 to 7 only. Debug digitals (8
  /// and up) and analog signals add nothing.
  /// </summary>
  protected override void ConfigureSignal(SignalData sd,
    SignalBase signal)
  {
    DebouncedDigitalInput fobSig = null;

    if (signal.Digital && (sd.Number < 8u))
    {
      // Depends on the first eight digitals being DebouncedDigitalInput, as CreateLinks creates
      // them.
      fobSig = signal as DebouncedDigitalInput;

      sd.SetProperty("Debouncing", fobSig.DebounceFilter.ToString());
      int duration = fobSig.DebounceTime;
      sd.SetProperty("Duration", duration.ToString());
    }
  }

  #endregion //Exporting

  #region Settings
  /// <summary>
  /// The flag is exchanged under id 103. When reading, it is assigned through the property, so the
  /// link's signals are rebuilt to match.
  /// </summary>
  internal override void SerializeSettings(bool bReading, SettingsSerializer serializer)
  {
    base.SerializeSettings(bReading, serializer);

    bool bShow = bShowDebugSignals;
    serializer.Exchange(bReading, 103, ref bShow, bShow);
    if (bReading)
      ShowDebugSignals = bShow;
  }
  #endregion //Settings

  #region Reading
  /// <summary>
  /// The flag is applied before base loading, so the link already has its full signal layout when
  /// the base part of the node is read. The current value is passed as the fallback.
  /// </summary>
  protected override void LoadFromXml(XmlNode node, int version, bool raw, bool bModuleIsCard)
  {
    bool bShow = bShowDebugSignals;
    ShowDebugSignals = XmlHelper.LoadElementBool(node, "ShowDebugSignals", bShow);

    base.LoadFromXml(node, version, raw, bModuleIsCard);
  }
  #endregion //Reading

  #endregion //IoConfiguration

  #region Custom Props

  [ValueName("CPaduSitCpuModule.ShowDebugSignals")]
  [DefaultValue(false)]
  public bool ShowDebugSignals
  {
    get { return bShowDebugSignals; }
    set
    {
      // An unchanged value returns at once, which keeps the existing debug signal objects instead
      // of recreating them.
      if(bShowDebugSignals == value)
        return;
      SignalLink link;
      link = links[0];
      bShowDebugSignals = value;
      if(bShowDebugSignals)
      {
        // Three analogs numbered 0 to 2: seconds and fraction of the sample time as 32-bit
        // integers, and the hex switch as an 8-bit integer.
        ScaledSignal sampleTimeS = new ScaledSignal(link, 0);
        sampleTimeS.Name = "Sample time (seconds)";
        sampleTimeS.Unit = "s";
        sampleTimeS.Type = IoDataType.Integer32;

        ScaledSignal sampleTimeF = new ScaledSignal(link, 1);
        sampleTimeF.Name = "Sample time (fraction part)";
        sampleTimeF.Unit = "";
        sampleTimeF.Type = IoDataType.Integer32;

        ScaledSignal hexSwitch = new ScaledSignal(link, 2);
        hexSwitch.Name = "Hex switch";
        hexSwitch.Unit = "";
        hexSwitch.Type = IoDataType.Integer8;

        link.Analog = new ScaledSignal[3] { sampleTimeS, sampleTimeF, hexSwitch };
        // With sixteen names the new array holds 24 entries. Array.Copy puts the same eight input
        // objects (references) at 0–7, and new debug inputs fill 8–23.
        DebouncedDigitalInput[] buttonSignals = new DebouncedDigitalInput[debugSignalDigitalNames.Length+8];
        System.Array.Copy(link.Digital, buttonSignals, 8);
        for(int i = 0; i < debugSignalDigitalNames.Length; i++)
        {
          buttonSignals[i + 8] = new DebouncedDigitalInput(link, i + 8, debugSignalDigitalNames[i]);
        }

        link.Digital = buttonSignals;
      }
      else
      {
        // Turning the flag off drops all analogs and keeps only the first eight digitals. The
        // debug objects are discarded and created fresh the next time the flag is turned on.
        link.Analog = new ScaledSignal[0];
        DebouncedDigitalInput[] allSignals = new DebouncedDigitalInput[8];
        System.Array.Copy(link.Digital, allSignals, 8);
        link.Digital = allSignals;
      }
    }
  }

  #endregion //Custom Props
}

/// <summary>
/// A fiber-optic link item that starts in integer mode with the Mb32Ils protocol, 32 signals, a
/// message timebase of 400 and a message size of 17.
/// </summary>
[Serializable]
public class FobLinkModule2 : FobLinkModule
{
  private int messageSizeOut;
  protected int messageSize;
  protected int messageTimebase;

  public FobLinkModule2(ModuleBase p, string name, LinkDirection direction)
    : base(p, name, direction)
  {
    linkMode = FobLinkModeEnum.Integer;
    linkProtocol = FobLinkProtocolEnum.Mb32Ils;
    modSignals = 32;
    messageTimebase = 400;
    messageSize = 17; //standard
  }

  public override int MinTimebase
  {
    get
    {
      return 1;
    }
  }

  public virtual int MessageSize
  {
    get { return messageSize; }
    set {
      // Clamps the message size to at least 1, so 0 or -5 are stored as 1. MessageSizeOut below
      // takes any value unchecked.
      messageSize = Math.Max(1,value);
    }
  }

  public int MessageSizeOut
  {
    get { return messageSizeOut; }
    set { messageSizeOut = value; }
  }

  public override void OnLinkResized(int size)
  {
  }
} //end definition FobLinkModule2
