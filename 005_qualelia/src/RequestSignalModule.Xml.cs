/*
 * The missing half of RequestSignalModule: saving its channels (the LinkInfos that LoadFromXml
 * rebuilds them from) and their signals.
 */
using System.Xml;
using qualelia.Utility;

public partial class RequestSignalModule
{
    protected override XmlElement SaveToXml(XmlDocument doc, bool bStore, bool bSignals)
    {
        XmlElement node = base.SaveToXml(doc, bStore, false);
        XmlElement infos = doc.CreateElement("LinkInfos");
        node.AppendChild(infos);
        foreach (NumberedChannel ch in links)
        {
            XmlElement info = doc.CreateElement("LinkInfo");
            infos.AppendChild(info);
            XmlHelper.AddElement(info, "ShortName", ch.name);
            XmlHelper.AddElement(info, "ChannelNr", ch.m_ChannelNr);
            XmlHelper.AddElement(info, "MaxSignals", ch.Analog.Length);
        }
        if (bSignals)
            AppendSME(doc, bStore, node);
        return node;
    }
}
