/*
 * The link and analog channel of the Paco4 module (ChannelConfig): a Fob module link, and an
 * analog channel with the data mode the Paco editor column (PacoDataModeEdit) sets.
 */
using System;
using System.Xml;
using qualelia.Utility;

[Serializable]
public class LinkDefinition : FobLinkModule
{
    public LinkDefinition(ModuleBase module, string name, LinkDirection direction)
        : base(module, name, direction)
    {
    }
}

[Serializable]
public class AnalogChannel4 : ScaledSignal
{
    protected int dataMode;

    public AnalogChannel4(SignalLink link, int index)
        : base(link, index)
    {
    }

    public int DataMode
    {
        get { return dataMode; }
        set { dataMode = value; }
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool bStore)
    {
        XmlElement el = base.CreateXmlElement(doc, bStore);
        XmlHelper.AddElement(el, "DataMode", dataMode);
        return el;
    }

    public override void LoadXml(XmlNode node, int version, bool bStore)
    {
        base.LoadXml(node, version, bStore);
        dataMode = XmlHelper.LoadElementInt(node, "DataMode", dataMode);
    }
}
