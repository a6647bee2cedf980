/*
 * Adds a configurable listen port to a link validator and carries it through XML. The port is not
 * held in a field. ListenPort reads and writes the value of the driver key
 * "QualeliaLogicPortListen" in the shared config, so every reader of that key sees changes at
 * once. ToXml places a QualeliaLogicPortListen element ahead of the Links child that the base
 * writes. LoadFromXml reads it back, keeping the current value when the element is absent.
 */
using System;

[global::System.Serializable]
public class PortListenLink : StartLinkValidator
{
    public PortListenLink(ModuleHost host, IoConfig ioConfig)
    :
    base(host, ioConfig)
    {
        // The node owns exactly one link, numbered 0.
        links = new System.Collections.ArrayList(1);
        links.Add(new ModuleLinkProvider(0, this));
    }

    public int ListenPort
    {
        get
        {
            int port;
            port = config.FindDriverKey("QualeliaLogicPortListen").value;
            return port;
        }
        set
        {
            config.FindDriverKey("QualeliaLogicPortListen").value = value;
        }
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
        portElement = doc.CreateElement("QualeliaLogicPortListen");
        portElement.InnerText = ListenPort.ToString();
        // When the base output has no Links child, linksNode is null and InsertBefore appends the
        // port element at the end.
        element.InsertBefore(portElement, linksNode);
        global::System.Xml.XmlElement result;
        result = element;
        return result;
    }

    public override void LoadFromXml(System.Xml.XmlNode node, int number, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool full)
    {
        base.LoadFromXml(node, number, full);
        // The current port is passed as the default, so a missing element leaves the driver key
        // unchanged.
        ListenPort = qualelia.Utility.XmlHelper.LoadElementInt(node, "QualeliaLogicPortListen", ListenPort);
    }
}
