/*
 * Configures an HPCi module whose single primary link holds 32 analog and 32 digital HPCi signals,
 * with the signal counts read and resized through link 0. The grid columns depend on modType:
 * request modules drop the current value, and in the digital grid they also drop the bit number.
 * FixBitNumbers gives consecutive bit numbers to the digital signals after an edited one, wrapping
 * after 31. The time class defaults to 1, is exposed read-only with a lock-aware descriptor, and
 * is stored both in XML and in the settings stream.
 */
using System;
using System.Collections;
using System.ComponentModel;

using System.Xml;
using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public partial class HPCiModule : ModuleBase, IConfigurable, ISignalModule
{
    /// <summary>
    /// Defaults to 1. It is changed only by loading XML or settings, which pass the range 1..4.
    /// </summary>
    protected int timeClass;

    public HPCiModule(IoConfig pSL, DeviceType pModType)
        : base(pSL, pModType)
    {
        timeClass = 1;

    }

    #region properties
    #region signals
    /// <summary>
    /// gets/sets the number of analog signals.
    /// <seealso cref="ModuleBase"/>
    /// </summary>
    [ValueName("ReflMemModule.NrAnalogSignals")]
    public virtual int NrAnalogSignals
    {
        get
        {
            // Only link 0 exists, created by CreateLinks, so it holds every signal.
            return links[0].Analog.Length;
        }
        set
        {
            ResizeAnalogSignals(0, value);
        }
    }

    /// <summary>
    /// gets/sets the number of digital signals.
    /// <seealso cref="ModuleBase"/>
    /// </summary>
    [ValueName("ReflMemModule.NrDigitalSignals")]
    public virtual int NrDigitalSignals
    {
        get
        {
            return links[0].Digital.Length;
        }
        set
        {
            ResizeDigitalSignals(0, value);
        }
    }
    #endregion

    #region access properties

    [TypeConverter(typeof(HPCiTimeClassConverter))]
    [Editor(typeof(CHPCiTimeClassEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ValueName("HPCiRequestModule.TimeClass")]
    public int TimeClass
    {
        get
        {
            return this.timeClass;
        }
    }

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection propColl = null;
        // Passing true skips any custom type descriptor, so the class's declared TimeClass
        // descriptor is fetched directly instead of through this override.
        PropertyDescriptorCollection origPropColl = TypeDescriptor.GetProperties(this, attributes, true);
        propColl = base.GetProperties(attributes);

        PropertyDescriptor orgTimeClass = origPropColl["TimeClass"];
        // TimeClass is wrapped so that editing follows the module's locked state.
        propColl.Add(new LockedPropertyDescriptor(orgTimeClass, this.bLocked));

        // Only non-request modules also get the moment-result display parameter.
        if (modType != DeviceType.HPCiRequest)
        {
            propColl.Add(GetMomentResultDisplayParameter(origPropColl));
        }

        return propColl;
    }

    #endregion
    #endregion

    // module has analog and digital in one link

    /// <summary>
    /// Returns the analog signal columns
    /// <seealso cref="ModuleBase"/>
    /// </summary>
    /// <param name="direction"></param>
    /// <returns></returns>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        if (modType == DeviceType.HPCiRequest)
        {
            // Width fractions add up to 1.0 in each layout here, for example
            // 0.34+0.06+0.1+0.1+0.34+0.06. Any column change has to rebalance them.
            ColumnDescriptor[] columnProperties = new ColumnDescriptor[]{
                new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.34f),
                new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.06f),
                new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.1f),
                new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.1f),
                new ColumnDescriptor("HPCiSymbol", "HPCiSymbol", EditorKind.HPCiSymbolEdit, 0.34f),
                new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f)
            };
            return columnProperties;
        }
        else
        {
            ColumnDescriptor[] columnProperties = new ColumnDescriptor[]{
                new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.31f),
                new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.06f),
                new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f),
                new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f),
                new ColumnDescriptor("HPCiSymbol", "HPCiSymbol", EditorKind.HPCiSymbolEdit, 0.31f),
                new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
                new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f)
            };
            return columnProperties;
        }
    }
    /// <summary>
    /// Returns the digital signal columns
    /// <seealso cref="ModuleBase"/>
    /// </summary>
    /// <param name="direction"></param>
    /// <returns></returns>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        if (modType == DeviceType.HPCiRequest)
        {
            // Request modules show no bit number column. The other layout adds BitNr, edited in
            // 0..31, plus a read-only current value.
            ColumnDescriptor[] columnProperties = new ColumnDescriptor[]{
                new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.47f),
                new ColumnDescriptor("HPCiSymbol", "HPCiSymbol", EditorKind.HPCiSymbolEdit, 0.47f),
                new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f)
            };
            return columnProperties;
        }
        else
        {
            ColumnDescriptor[] columnProperties = new ColumnDescriptor[]{

                new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.39f),
                new ColumnDescriptor("HPCiSymbol", "HPCiSymbol", EditorKind.HPCiSymbolEdit, 0.39f),
                new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_31_1, 0.08f),
                new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
                new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f)
            };
            return columnProperties;
        }
    }

    /// <summary>
    /// Tells if the signal property is the bit number.
    /// </summary>
    /// <param name="signalProp"></param>
    /// <returns></returns>
    public virtual bool IsBitNrColumn(string signalProp)
    {
        // The match ignores case, so "bitnr" also counts.
        return (string.Compare(signalProp, "BitNr", true) == 0);
    }

    /// <summary>
    /// Numbers the bits of the digital signals following the given signal.
    /// </summary>
    /// <param name="signalProp"></param>
    /// <param name="firstSignal"></param>
    public virtual void FixBitNumbers(string signalProp, SignalBase firstSignal)
    {
        if (firstSignal == null) return;
        // Only digital signals are renumbered. For an analog first signal, nothing happens.
        if (firstSignal.Digital)                // digital bit columns
        {
            // The cast holds because CreateLinks allocates the digital array as
            // HPCiDigitalSignal[].
            HPCiDigitalSignal[] SignalArray = (HPCiDigitalSignal[])links[0].Digital;
            int firstIndex = Array.IndexOf(SignalArray, firstSignal);
            // A signal not found in link 0 leaves everything unchanged.
            if (firstIndex < 0) return;
            HPCiDigitalSignal firstSig = SignalArray[firstIndex];
            
            // Each following signal gets the next bit, wrapping to 0 after 31. Example: first bit
            // 30 at index 5 gives indexes 6, 7, 8 the bits 31, 0, 1.
            int bitnr = firstSig.BitNr;
            for (int i = firstIndex + 1; i < SignalArray.Length; i++)
            {
                bitnr++;
                if (bitnr >= 32) bitnr = 0;
                SignalArray[i].BitNr = bitnr;
            }
        }
    }

    /// <summary>
    /// Initializes all links and signals of the module.
    /// </summary>
    protected override void CreateLinks()
    {
        // Always exactly one primary link, with 32 signals of each kind, each numbered by its
        // index.
        links = new SignalLink[1];
        links[0] = new SignalLink(this, String.Empty, LinkDirection.Primary);
        links[0].Analog = new HPCiAnalogSignal[32];
        links[0].Digital = new HPCiDigitalSignal[32];

        for (int index = 0; index < 32; index++)
        {
            links[0].Analog[index] = new HPCiAnalogSignal(links[0], index);
            links[0].Digital[index] = new HPCiDigitalSignal(links[0], index);
        }
    }

    /// <summary>
    /// Static, so a single table is shared by every module instance for the life of the process.
    /// </summary>
    public static Hashtable Duplicates = new Hashtable();

    #region serialization

    protected override XmlElement SaveToXml(XmlDocument doc, bool bFullConfig, bool bSignalsOnly)
    {
        // The base is always asked for the full module node, whatever bSignalsOnly says. AppendSME
        // is added only in the signals-only case.
        XmlElement ModuleNode = base.SaveToXml(doc, bFullConfig, false);
        int timeclassValue = timeClass;
        XmlHelper.AddElement(ModuleNode, "TimeClass", timeclassValue);
        if (bSignalsOnly) AppendSME(doc, bFullConfig, ModuleNode);
        return ModuleNode;
    }

    protected override void LoadFromXml(XmlNode ModuleNode, int iVersion, bool bSignalsOnly, bool bChecking)
    {
        // A missing TimeClass element keeps the current value, 1 on a new module.
        timeClass = XmlHelper.LoadElementInt(ModuleNode, "TimeClass", timeClass);
        base.LoadFromXml(ModuleNode, iVersion, bSignalsOnly, bChecking);
    }

    internal override void SerializeSettings(bool bWriting, SettingsSerializer helper)
    {
        base.SerializeSettings(bWriting, helper);
        // The base settings come first, then the time class in slot 37 with the range 1..4.
        // Reading and writing must keep this order.
        helper.Exchange(bWriting, 37, ref timeClass, timeClass, 1, 4);
    }

    #endregion
}
