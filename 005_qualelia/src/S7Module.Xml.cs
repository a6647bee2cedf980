/*
 * The missing half of S7Module: its CPU name, bus and slave number in the configuration XML.
 */
using System.Xml;
using qualelia.Utility;

public partial class S7Module
{
    /// <summary>
    /// Appends CPUName, BusNr and SlaveNr after the base content, under the same names that
    /// LoadFromXml reads.
    /// </summary>
    protected override XmlElement SaveToXml(XmlDocument doc, bool bStore, bool bSignals)
    {
        XmlElement node = base.SaveToXml(doc, bStore, bSignals);
        XmlHelper.AddElement(node, "CPUName", cpuName);
        XmlHelper.AddElement(node, "BusNr", busNr);
        XmlHelper.AddElement(node, "SlaveNr", slaveNr);
        return node;
    }

    /// <summary>
    /// Assigns through the properties rather than the fields, using current values as fallbacks,
    /// then lets the base load.
    /// </summary>
    protected override void LoadFromXml(XmlNode node, int version, bool bSignals, bool bStore)
    {
        CPUName = XmlHelper.LoadElementString(node, "CPUName", cpuName);
        BusNr = XmlHelper.LoadElementInt(node, "BusNr", busNr);
        SlaveNr = XmlHelper.LoadElementInt(node, "SlaveNr", slaveNr);
        base.LoadFromXml(node, version, bSignals, bStore);
    }
}
