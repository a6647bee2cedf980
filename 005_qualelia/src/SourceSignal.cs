/*
 * Represents an analog signal that refers to another signal. It keeps a source name and a copy of
 * that signal's id and timebase, and returns them from its DataId and Timebase overrides. It saves
 * and restores them through XML, together with CanOffset and the extended COB flag.
 */
using System;
using DWORD = System.UInt32;
using qualelia;
using qualelia.Utility;
using System.Xml;
using qualelia.Logging;

[Serializable]
public class SourceSignal : AnalogSignal6
{
    public int CanOffset;

    protected string source;

    protected qualelia.SignalId dataId;

    protected int timebase;

    protected bool bExtendedCobNr;

    /// <summary>
    /// data must also be a SignalBase, or the cast yields null and the constructor throws. The
    /// signal starts inactive and ExtendedCobNr stays false.
    /// </summary>
    public SourceSignal(SignalLink module, int index, string source, ILabeled data)
        : base(module, index)
    {
        this.source = source;

        this.dataId = (data as SignalBase).signalId;
        this.timebase = (data as SignalBase).Timebase;
        this.Active = false;
    }

    /// <summary>
    /// Copies id and timebase from the scaled signal once and keeps the given extended COB flag;
    /// Active is left as the base sets it.
    /// </summary>
    public SourceSignal(SignalLink module, int index, string source, ScaledSignal data, bool bExtendedCobNr)
        : base(module, index)
    {
        this.source = source;

        this.dataId = data.signalId;
        this.timebase = data.Timebase;
        this.bExtendedCobNr = bExtendedCobNr;
    }

    /// <summary>
    /// For signals about to be filled by LoadXml: source is empty and everything else keeps its
    /// default.
    /// </summary>
    public SourceSignal(SignalLink module, int index)
        : base(module, index)
    {
        this.source = "";
    }

    public string Source { get { return this.source; } }

    public override SignalId DataId { get { return dataId; } }

    public override int Timebase { get { return timebase; } }

    public override bool ExtendedCobNr { get { return this.bExtendedCobNr; } }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool saveDynamic)
    {
        XmlElement xmlModule = null;
        xmlModule = base.CreateXmlElement(doc, saveDynamic);

        XmlHelper.AddElement(xmlModule, "Source", this.source);
        XmlHelper.AddElement(xmlModule, "DataId", this.dataId.CompactNr);
        XmlHelper.AddElement(xmlModule, "Timebase", this.timebase);
        XmlHelper.AddElement(xmlModule, "CanOffset", this.CanOffset);
        XmlHelper.AddElement(xmlModule, "ExtendedCobNr", this.ExtendedCobNr);

        return xmlModule;
    }


    /// <summary>
    /// Loads the base first; a missing element leaves its field unchanged.
    /// </summary>
    public override void LoadXml(System.Xml.XmlNode node, int version, bool loadDynamic)
    {
        base.LoadXml(node, version, loadDynamic);

        this.source = XmlHelper.LoadElementString(node, "Source", this.source);
        this.dataId.CompactNr = XmlHelper.LoadElementUInt64(node, "DataId", this.dataId.CompactNr);
        this.timebase = XmlHelper.LoadElementInt(node, "Timebase", this.timebase);
        this.CanOffset = XmlHelper.LoadElementInt(node, "CanOffset", this.CanOffset);
        this.bExtendedCobNr = XmlHelper.LoadElementBool(node, "ExtendedCobNr", this.ExtendedCobNr);
    }
}
