/*
 * Adds a port number to a link validator and carries it through XML. Unlike the listen-port
 * variant, the value lives in an auto-property, so it starts at 0 and is not shared with the
 * driver configuration. ToXml inserts a PortNr element before the base's Links child. LoadFromXml
 * restores it and keeps the current value when the element is absent.
 */
using System;

[global::System.Serializable]
public class PortNrLink : StartLinkValidator
{
    public int PortNr
    {
        get;
        set;
    }

    public PortNrLink(ModuleHost host, IoConfig ioConfig)
    :
    base(host, ioConfig)
    {
        links = new System.Collections.ArrayList(1);
        links.Add(new ModuleLinkNode(0, this));
    }

    public override System.Xml.XmlElement ToXml(System.Xml.XmlDocument doc, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool full)
    {
        System.Xml.XmlElement element;
        System.Xml.XmlElement portElement;
        System.Xml.XmlNode linksNode;

        element = null;
        linksNode = null;
        portElement = null;

        element = base.ToXml(doc, full);
        linksNode = element.SelectSingleNode("child::Links");
        portElement = doc.CreateElement("PortNr");
        portElement.InnerText = PortNr.ToString();
        // Placing the element ahead of Links keeps the settings before the link list; with no
        // Links child it is appended at the end.
        element.InsertBefore(portElement, linksNode);
        global::System.Xml.XmlElement result;
        result = element;
        return result;
    }

    public override void LoadFromXml(System.Xml.XmlNode node, int number, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool full)
    {
        base.LoadFromXml(node, number, full);
        PortNr = qualelia.Utility.XmlHelper.LoadElementInt(node, "PortNr", PortNr);
    }
}
