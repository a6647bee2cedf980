/*
 * Interface node that owns one Plc5Link and a ClearValues flag persisted in its XML element. The
 * flag is written as a ClearValues child holding "1" or "0", placed before the Links child, and
 * read back after the base content has loaded.
 */
using System;
using System.Xml;

[Serializable]
public class ClearValuesController : InterfaceNode
{
    public bool ClearValues;

    public ClearValuesController(ModuleHost host, IoConfig ioConfig) : base(host, ioConfig)
    {
        // A single Plc5Link at index 0 is created up front, which matches the list capacity of 1.
        links = new System.Collections.ArrayList(1);
        links.Add(new Plc5Link(0, this));
        ClearValues = false;
    }




    public override XmlElement ToXml(XmlDocument doc, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool full)
    {
        XmlElement val = null;
        XmlElement element;
        string text;
        XmlNode linksNode = null;
        element = null;
        val = base.ToXml(doc, full);
        linksNode = val.SelectSingleNode("child::Links");
        element = doc.CreateElement("ClearValues");
        if (ClearValues)
            text = "1";
        else
            text = "0";
        element.InnerText = text;
        // If the base element has no Links child, linksNode is null and InsertBefore appends the
        // element at the end.
        val.InsertBefore(element, linksNode);
        return val;
    }




    public override void LoadFromXml(XmlNode node, int version, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool importing)
    {
        base.LoadFromXml(node, version, importing);
        ClearValues = qualelia.Utility.XmlHelper.LoadElementBool(node, "ClearValues", ClearValues);
    }
}
