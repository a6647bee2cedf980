/*
 * Represents a digital signal that refers to another signal. It stores a source name and copies
 * the data signal's id, its timebase and whether it is labeled. It reports these through its
 * DataId, Timebase and ExtendedCobNr overrides rather than through its own link. All of these,
 * plus CanOffset, round-trip through CreateXmlElement and LoadXml.
 */
using System;
using DWORD = System.UInt32;
using qualelia;
using qualelia.Utility;
using System.Xml;

[Serializable]
public class Dig512SourceSignal : DigitalSignal6
{
    /// <summary>
    /// Neither constructor sets this; only LoadXml or outside code assigns it.
    /// </summary>
    public int CanOffset;

    protected string source;

    protected qualelia.SignalId dataId;

    protected int timebase;

    protected bool bIsDig512;

    protected bool bExtendedCobNr;

    /// <summary>
    /// Values are copied from data once, so later changes to data are not reflected here.
    /// </summary>
    public Dig512SourceSignal(SignalLink module, int index, string source, SignalBase data, bool bExtendedCobNr)
        : base(module, index)
    {
        this.source = source;

        this.dataId = data.signalId;
        this.timebase = data.Timebase;
        this.bIsDig512 = data is ILabeled;
        this.bExtendedCobNr = bExtendedCobNr;
    }

    /// <summary>
    /// Used before LoadXml fills the fields: source is empty and the remaining fields keep their
    /// defaults until then.
    /// </summary>
    public Dig512SourceSignal(SignalLink module, int index)
        : base(module, index)
    {
        this.source = "";
    }

    public string Source { get { return this.source; } }

    public override SignalId DataId 
    { 
        get 
        { 
            return dataId;
        } 
    }

    public override int Timebase { get { return timebase; } }

    public bool IsDig512 { get { return this.bIsDig512; } }

    public override bool ExtendedCobNr { get { return this.bExtendedCobNr; } }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool saveDynamic)
    {
        XmlElement xmlModule = null;
        xmlModule = base.CreateXmlElement(doc, saveDynamic);

        XmlHelper.AddElement(xmlModule, "Source", this.source);
        XmlHelper.AddElement(xmlModule, "DataId", this.dataId.CompactNr);
        XmlHelper.AddElement(xmlModule, "Timebase", this.timebase);
        XmlHelper.AddElement(xmlModule, "CanOffset", this.CanOffset);
        XmlHelper.AddElement(xmlModule, "IsDig512", this.bIsDig512);
        XmlHelper.AddElement(xmlModule, "ExtendedCobNr", this.ExtendedCobNr);

        return xmlModule;
    }

    /// <summary>
    /// The base is loaded first. Each missing element leaves its field at the current value.
    /// </summary>
    public override void LoadXml(System.Xml.XmlNode node, int version, bool loadDynamic)
    {
        base.LoadXml(node, version, loadDynamic);

        this.source = XmlHelper.LoadElementString(node, "Source", this.source);
        this.dataId.CompactNr = XmlHelper.LoadElementUInt64(node, "DataId", this.dataId.CompactNr);
        this.timebase = XmlHelper.LoadElementInt(node, "Timebase", this.timebase);
        this.CanOffset = XmlHelper.LoadElementInt(node, "CanOffset", this.CanOffset);
        this.bIsDig512 = XmlHelper.LoadElementBool(node, "IsDig512", this.bIsDig512);
        this.bExtendedCobNr = XmlHelper.LoadElementBool(node, "ExtendedCobNr", this.ExtendedCobNr);
    }
}
