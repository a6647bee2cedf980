/*
 * An analog input channel that adds an anti-alias filter switch to its base class and persists it.
 * Gain is fixed at 0 dB and the filter values at 20, and writes to any of them are ignored. The
 * switch is written and read both as an XML element and through the settings serializer, after the
 * base class has handled its own values.
 */
using System;

using System.Xml;

using System.Runtime.InteropServices;

using qualelia.Utility;

[Serializable()]
public class AnalogInputChannel : AnalogChannel3
{
    /// <summary>
    /// Set to true by the constructor, so a fresh channel has the filter on until a load or a
    /// setter changes it.
    /// </summary>
    protected bool bAntiAliasFilter;

    public AnalogInputChannel(SignalLink link, int signalNr) : base(link, signalNr)
    {
        bAntiAliasFilter = true;
    }

    /// <summary>
    /// True if AntiAliasFilter should be enabled
    /// </summary>
    public bool AntiAliasFilter
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return bAntiAliasFilter;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            bAntiAliasFilter = value;
        }
    }

    /// <summary>
    /// Gain (dB)
    /// </summary>
    public override Single Gain
    {
        get
        {
            // Fixed at 0 dB. The setter discards the value, so assigning Gain has no effect.
            return 0f;
        }
        set
        {
        }
    }

    public override Single ActGain
    {
        get
        {
            // Mirrors Gain, so it always reads 0. Writes are ignored.
            return Gain;
        }
        set
        {
        }
    }

    /// <summary>
    /// Filter
    /// </summary>
    public override Single Filter
    {
        get
        {
            // Constant 20, whatever was assigned.
            return 20f;
        }
        set
        {
        }
    }

    /// <summary>
    /// actual filter.
    /// </summary>
    public override Single ActFilter
    {
        get
        {
            return 20f;
        }
        set
        {
        }
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, [MarshalAs(UnmanagedType.U1)] bool SaveDynamicData)
    {
        XmlElement element = null;
        element = base.CreateXmlElement(doc, SaveDynamicData);
        // Appended after the base class elements, under the name LoadXml looks for.
        XmlHelper.AddElement(element, "AntiAliasFilter", bAntiAliasFilter);
        return element;
    }

    public override void LoadXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool bLoadDynamicData)
    {
        base.LoadXml(node, version, bLoadDynamicData);
        bool loaded;
        bool current = bAntiAliasFilter;
        // The current value is passed as the default, so a node without an AntiAliasFilter element
        // keeps the flag as it was (true on a fresh channel).
        loaded = XmlHelper.LoadElementBool(node, "AntiAliasFilter", current);
        bAntiAliasFilter = loaded;
    }

    internal override void SerializeSettings([MarshalAs(UnmanagedType.U1)] bool bGet, SignalSerializer pda) 
    {
        base.SerializeSettings(bGet, pda);
        // Exchanged after the base settings, so it keeps its place behind them in the stream. With
        // bGet true the field is filled from pda, otherwise its value is written.
        pda.Exchange(bGet, 137, ref bAntiAliasFilter, bAntiAliasFilter);
    }
}
