/*
 * A named digital input signal with a debounce filter mode and a debounce time. The mode can be
 * set as an enum or as one of the localized strings in a static table, and the time never drops
 * below 0. Both values are saved to and loaded from XML and exchanged through the signal settings
 * serializer, always after the base class values.
 */
using System;
using System.Text;
using System.Xml;

using System.Runtime.InteropServices;

using qualelia.Utility;

[Serializable()]
public class DebouncedDigitalInput : SignalBase
{
    /// <summary>
    /// Filled once by the static constructor with localized names. A name's position is the enum
    /// value that DebounceFilterAsString maps it to and from.
    /// </summary>
    public static string[] DebounceFilterStrings;

    protected DebounceFilterKind debounceFilter;
    protected int debounceTime;

    public DebouncedDigitalInput(SignalLink link, int signalNr, string signalName) : base(link, signalNr)
    {
        // Defaults: filter Off, time 100. The second constructor sets the same defaults and keeps
        // the base name instead of taking one.
        debounceFilter = DebounceFilterKind.Off;
        debounceTime = 100;
        name = signalName;
    }

    public DebouncedDigitalInput(SignalLink link, int signalNr) : base(link, signalNr)
    {
        debounceFilter = DebounceFilterKind.Off;
        debounceTime = 100;
    }

    /// <summary>
    /// debounce filter on digital in
    /// </summary>
    public DebounceFilterKind DebounceFilter
    {
        get
        {
            return debounceFilter;
        }
        set
        {
            debounceFilter = value;
        }
    }

    public string DebounceFilterAsString
    {
        get
        {
            // Uses the enum's integer value as an index into DebounceFilterStrings.
            return DebounceFilterStrings[(int)debounceFilter];
        }
        set
        {
            // A string that is not one of the table entries gives index -1, and the filter is left
            // unchanged, with no exception.
            int index = Array.IndexOf(DebounceFilterStrings, value);
            if (index >= 0)
            {
                debounceFilter = (DebounceFilterKind)index;
            }
        }
    }

    /// <summary>
    /// time for debounce filter on digital in
    /// </summary>
    public int DebounceTime
    {
        get
        {
            return debounceTime;
        }
        set
        {
            // Negative times are clamped, so assigning -5 stores 0.
            debounceTime = Math.Max(0, value);
        }
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, [MarshalAs(UnmanagedType.U1)] bool SaveDynamicData)
    {
        XmlElement element = null;
        element = base.CreateXmlElement(doc, SaveDynamicData);
        // The filter is stored as its integer value, which LoadXml casts back to the enum.
        XmlHelper.AddElement(element, "DebounceFilter", (int)debounceFilter);
        XmlHelper.AddElement(element, "DebounceTime", debounceTime);
        return element;
    }

    public override void LoadXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool bLoadDynamicData)
    {
        base.LoadXml(node, version, bLoadDynamicData);
        int tmp;
        int loadedTime;
        DebounceFilterKind loadedFilter;
        DebounceFilterKind currentFilter = debounceFilter;
        // Missing elements fall back to the current values, so a partial node only changes the
        // values it contains.
        loadedFilter = (DebounceFilterKind)XmlHelper.LoadElementInt(node, "DebounceFilter", (int)currentFilter);
        debounceFilter = loadedFilter;
        tmp = debounceTime;
        loadedTime = XmlHelper.LoadElementInt(node, "DebounceTime", tmp);
        // Clamped the same way as the DebounceTime setter, so a stored -20 loads as 0.
        debounceTime = Math.Max(0, loadedTime);
    }

    internal override void SerializeSettings([MarshalAs(UnmanagedType.U1)] bool bGet, SignalSerializer pda)
    {
        base.SerializeSettings(bGet, pda);
        int filterValue;
        DebounceFilterKind newFilter;
        DebounceFilterKind currentFilter = debounceFilter;
        // The enum is routed through an int local because Exchange takes the value by ref as an
        // int.
        filterValue = (int)currentFilter;
        pda.Exchange(bGet, 135, ref filterValue, filterValue, 0, 10);
        // Only a get copies the exchanged number back into the field. On a write, filterValue just
        // carries the current mode out.
        if (bGet)
        {
            newFilter = (DebounceFilterKind)filterValue;
            debounceFilter = newFilter;
        }
        // The time is exchanged in place, with bounds 0 and Int32.MaxValue passed to Exchange.
        pda.Exchange(bGet, 136, ref debounceTime, debounceTime, 0, Int32.MaxValue);
    }

    static DebouncedDigitalInput()
    {
        // Entry order fixes the index each localized name stands for, and so which enum value it
        // maps to.
        string[] strings =  {
                                   Localizer.GetString("PSD_Off"), 
                                   Localizer.GetString("PSD_RisingEdgeStretch"), 
                                   Localizer.GetString("PSD_FallingEdgeStretch"), 
                                   Localizer.GetString("PSD_Filter")
                               };
        DebounceFilterStrings = strings;
    }
}
