/*
 * Configures a signal module whose timebase is snapped to multiples of its message timebase and
 * whose signals carry addresses that are renumbered after an edit or after the signal count grows.
 * The Timebase setter reads MessageTimebase, so the step it rounds to follows whatever message
 * timebase is set. GetProperties adds the two message settings to the base grid, and the column
 * methods lay out the analog and digital grids. ShiftSignalAddresses rewrites the addresses in
 * links[0], the same arrays the signal-count setters resize just before calling it. The two
 * message values are persisted both through SaveToXml/LoadFromXml and through SerializeSettings.
 */
using System;
using System.ComponentModel;
using System.Xml;

using qualelia.Utility;

[Serializable]
public class IlsModule : ModuleBase, IConfigurable, ISignalModule
{
    /// <summary>
    /// Upper bound applied to Timebase before rounding.
    /// </summary>
    const int MAX_TIMEBASE = 10000000;

    public IlsModule(IoConfig p) : base(p, DeviceType.GenIlsMod)
    {
        // If MessageTimebase is still 0 at this point, the setter falls back to a step of 1, so
        // 400 is stored as given.
        Timebase = 400;
    }

    #region ModuleOverrides

    /// <summary>
    /// Module can be deleted
    /// </summary>
    public override bool IsDeletable { get { return true; } }

    /// <summary>
    /// Timebase
    /// </summary>
    public override int Timebase
    {
        get { return (timebase); }
        set
        {	//make value always multiple of the message timebase
            // Clamps to MAX_TIMEBASE, raises the value to at least one step, then rounds to the
            // nearest multiple of MessageTimebase, with ties going down: with step 100, 250 gives
            // help1 200 and help2 300, the distances tie at 50 and 200 is kept, while 260 gives
            // 300.
            value = Math.Min(value, MAX_TIMEBASE);
            long aux = MessageTimebase;
            // A zero step would divide by zero below, so it becomes 1 and any value up to the cap
            // is kept unchanged.
            if (aux == 0)
                aux = 1;
            value = (int) Math.Max(value, aux);
            // help1 is the multiple at or below value, never less than one step; help2 is the next
            // multiple above it.
            long help1 = Math.Max(aux, (value / aux) * aux);
            long help2 = ((value / aux) + 1) * aux;
            if ((value - help1) <= (help2 - value))
                timebase = (int) help1;
            else
                timebase = (int) help2;
            // Every assignment clears useGlobalTimebase, including the one in the constructor.
            useGlobalTimebase = false;
        }
    }

    /// <summary>
    /// Properties to display for this module
    /// </summary>
    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptor myProperty = null;
        PropertyDescriptorCollection pdc = null, myCollection = null;
        myCollection = null;
        myProperty = null;
        // pdc holds this object's own descriptors, looked up by name; only MessageTimebase
        // (through a unit descriptor with factor 10 and unit µs) and MessageSize are taken from it
        // and appended to the base collection, each honoring bLocked.
        pdc = TypeDescriptor.GetProperties(this, attributes, true);
        myCollection = base.GetProperties(attributes);
        myProperty = pdc["MessageTimebase"];
        myCollection.Add(new UnitPropertyDescriptor(10, "µs", myProperty, bLocked));
        myProperty = pdc["MessageSize"];
        myCollection.Add(new LockedPropertyDescriptor(myProperty, bLocked));
        PropertyDescriptorCollection col = myCollection;
        return (col);
    }

    /// <summary>
    /// Layout of analog signals grid
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection type)
    {
        ColumnDescriptor[] list = null;
        // Eight analog columns whose width fractions add up to 1.0.
        list = new ColumnDescriptor[8];
        list[0] = new ColumnDescriptor("Name"			, "Name"		    , EditorKind.NameCommentEdit, 0.38f);
        list[1] = new ColumnDescriptor("Unit"			, "Unit"		    , EditorKind.TextEdit, 0.08f);
        list[2] = new ColumnDescriptor("ScaleGain"	    , "Gain"		    , EditorKind.GainOffsetEdit, 0.08f);
        list[3] = new ColumnDescriptor("ScaleOffset"     , "Offset"	        , EditorKind.GainOffsetEdit, 0.08f);
        list[4] = new ColumnDescriptor("Address"		    , "Address"	        , EditorKind.HexEdit, 0.12f);
        list[5] = new ColumnDescriptor("RawDataTypeString", "DataType"	    , EditorKind.ComboRawDataTypeEdit, 0.1f);
        list[6] = new ColumnDescriptor("Active"          , "Active"          , EditorKind.CheckEdit, 0.06f);
        list[7] = new ColumnDescriptor("CurrentValue"    , "CurrentValue"    , EditorKind.ReadOnlyTextEdit, 0.1f);
        ColumnDescriptor[] toReturn = list;
        return (toReturn);
    }

    /// <summary>
    /// Layout of digital signals grid
    /// </summary>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection type)
    {
        ColumnDescriptor[] list = null;
        // Five digital columns whose width fractions again add up to 1.0.
        list = new ColumnDescriptor[5];
        list[0] = new ColumnDescriptor("Name"            , "Name"            , EditorKind.NameCommentEdit, 0.66f);
        list[1] = new ColumnDescriptor("Address"         , "Address"         , EditorKind.HexEdit, 0.12f);
        list[2] = new ColumnDescriptor("BitNr"           , "BitNr"           , EditorKind.SpinEdit_0_31_1, 0.08f);
        list[3] = new ColumnDescriptor("Active"          , "Active"          , EditorKind.CheckEdit, 0.06f);
        list[4] = new ColumnDescriptor("CurrentValue"    , "CurrentValue"    , EditorKind.ReadOnlyTextEdit, 0.08f);
        ColumnDescriptor[] toReturn = list;
        return (toReturn);
    }

    #endregion ModuleOverrides
    #region IlsModOverrides

    /// <summary>
    /// Indicate whether an update after edit has to be propagated to the following signals (Address or BitNr)
    /// </summary>
    /// <param name="propName">PropertyDescriptor.Name of updated property</param>
    /// <returns>true if there is a propagation needed</returns>
    public virtual bool IsAddressProperty(string propName)
    {
        // Case-insensitive match, so "address" or "BITNR" also trigger propagation.
        return (string.Compare(propName, "Address", true) == 0 || string.Compare(propName, "BitNr", true) == 0);
    }

    /// <summary>
    /// Fix addresses when propagating
    /// </summary>
    /// <param name="propName">PropertyDescriptor.Name of updated property</param>
    /// <param name="mod">line updated</param>
    public virtual void ShiftSignalAddresses(string propName, SignalBase mod)
    {
        AnalogSignal4[] modsA = null;
        DigitalSignal2[] modsD = null;
        AnalogSignal4 pAna = null;
        DigitalSignal2 pDig = null;
        int i;
        int address;
        int bitnr;
        int index;
        modsA = null;
        pAna = null;
        // A null signal returns at once; a signal not found in links[0] also returns with nothing
        // changed, since IndexOf gives -1.
        if (mod == null)
        {
            return;
        }
        // Digital and analog signals sit in separate arrays of links[0], and the casts need those
        // arrays to really be DigitalSignal2[] and AnalogSignal4[] at run time.
        if (mod.Digital)
        {
            modsD = (DigitalSignal2[])links[0].Digital;
            index = Array.IndexOf(modsD, mod);
            if (index < 0)
            {
                return;
            }
            pDig = modsD[index];
            bitnr = pDig.BitNr;
            address = pDig.Address;
            // Each following signal takes the next bit; past bit 31 the bit wraps to 0 and the
            // address advances by 4. Example: an edited signal at Address 0x10, BitNr 30 gives
            // 0x10/31 to the next signal and 0x14/0 to the one after.
            for (i = index + 1; i < modsD.Length; i += 1)
            {
                ++bitnr;
                if (bitnr >= 32)
                {
                    bitnr = 0;
                    address += 4;
                }
                modsD[i].BitNr = bitnr;
                modsD[i].Address = address;
            }
        }
        else
        {
            modsA = (AnalogSignal4[])links[0].Analog;
            index = Array.IndexOf(modsA, mod);
            if (index < 0)
            {
                return;
            }
            pAna = modsA[index];
            address = pAna.Address;
            // Each following address is the previous one plus SignalBase.Incr for the previous
            // signal's type, so signals of mixed types pack back to back: if Incr gives 4 for the
            // edited signal's type and it sits at 100, the next signal starts at 104.
            for (i = index + 1; i < modsA.Length; i += 1)
            {
                address += SignalBase.Incr[(int)pAna.Type];
                modsA[i].Address = address;
                // Advancing pAna makes the next step add the increment for this signal's type, not
                // the edited one's.
                pAna = modsA[i];
            }
        }
    }

    #endregion IlsModOverrides
    #region (de-)serialization

    /// <summary>
    /// Save module's configuration to XML node
    /// </summary>
    /// <param name="pDoc">document</param>
    /// <param name="bStore">true in case of save, false if export</param>
    /// <param name="bWithSignals">true to write the signals</param>
    protected override XmlElement SaveToXml(XmlDocument pDoc, bool bStore, bool bWithSignals)
    {
        XmlElement modelem = null;
        // Base writes the common part without signals, so the message elements come before the
        // signal elements that AppendSME adds when bWithSignals is set.
        modelem = base.SaveToXml(pDoc, bStore, false);
        XmlHelper.AddElement(modelem, "MessageTimebase", MessageTimebase);
        XmlHelper.AddElement(modelem, "MessageSize", MessageSize);
        if (bWithSignals)
        {
            AppendSME(pDoc, bStore, modelem);
        }
        XmlElement toReturn = modelem;
        return(toReturn);
    }

    /// <summary>
    /// Load module's configuration from XML node
    /// </summary>
    /// <param name="node">node to read from</param>
    protected override void LoadFromXml(XmlNode node, int loadFullXml, bool bLoadSignals, bool bNoAddressChange)
    {
        // Base state is loaded first; each message value is then read with its current value
        // passed as the fallback for a missing element.
        base.LoadFromXml(node, loadFullXml, bLoadSignals, bNoAddressChange);
        MessageTimebase = XmlHelper.LoadElementInt(node, "MessageTimebase", MessageTimebase);
        MessageSize = XmlHelper.LoadElementInt(node, "MessageSize", MessageSize);
    }

    internal override void SerializeSettings(bool importing, SettingsSerializer pLoader)
    {
        // Auto-properties cannot be passed by ref, so Exchange works on local copies tagged 86 and
        // 87, and the copies are written back only when importing.
        base.SerializeSettings(importing, pLoader);
        int msgSize;
        int msgTimebase = MessageTimebase;
        msgSize = MessageSize;
        pLoader.Exchange(importing, 86, ref msgTimebase, msgTimebase, 100, 20000);
        pLoader.Exchange(importing, 87, ref msgSize, msgSize, 0, 65536);
        if (importing)
        {
            MessageTimebase = msgTimebase;
            MessageSize = msgSize;
        }
    }

    #endregion
    #region Properties

    /// <summary>
    /// Message size
    /// </summary>
    [ValueName("IlsModule.MessageSize")]
    public int MessageSize { get; set; }

    /// <summary>
    /// Message timebase
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ValueName("IlsModule.MessageTimebase")]
    public int MessageTimebase { get; set; }

    /// <summary>
    /// Number of analog signals
    /// </summary>
    [ValueName("ReflMemModule.NrAnalogSignals")]
    public virtual int NrAnalogSignals
    {
        get { return links[0].Analog.Length;}
        set
        {
            // The old count is captured so growth can be detected after the resize; shrinking or
            // an unchanged count skips both renumbering and OnChannelsChanged.
            int before = NrAnalogSignals;
            ResizeAnalogSignals(0, value);
            if (value > before)
            {
                // Renumbering starts from the last pre-existing signal, so only the added ones get
                // fresh consecutive addresses: going from 3 to 5 anchors on index 2 and rewrites
                // indices 3 and 4. With no earlier signal there is no anchor, and the new ones
                // keep the addresses the resize gave them.
                if (before > 0)
                {
                    ShiftSignalAddresses("Address", links[0].Analog[before - 1]);
                }
                OnChannelsChanged();
            }
        }
    }

    /// <summary>
    /// Number of digital signals
    /// </summary>
    [ValueName("ReflMemModule.NrDigitalSignals")]
    public virtual int NrDigitalSignals
    {
        get { return links[0].Digital.Length;}
        set
        {
            // Same scheme as NrAnalogSignals: only growth renumbers, anchored on the last old
            // signal so the added ones continue its BitNr/Address sequence.
            int before = NrDigitalSignals;
            this.ResizeDigitalSignals(0, value);
            if (value > before)
            {
                if (before > 0)
                {
                    this.ShiftSignalAddresses("Address", links[0].Digital[before - 1]);
                }
                this.OnChannelsChanged();
            }
        }
    }
    #endregion
}
