/*
 * Holds a module node with one analog link and a ClearValues flag that starts false. The flag is
 * stored in the node's XML as 1 or 0, next to the settings the base class writes.
 */
using System;
using System.Collections;
using System.Xml;
using qualelia.Utility;
using System.Runtime.InteropServices;

[Serializable]
public class ClearValuesModule : InterfaceNode
{
    public bool ClearValues;

    #region constructors

    public ClearValuesModule(ModuleHost host, IoConfig ioConfig)
        : base(host, ioConfig)
    {
        links = new ArrayList(1);
        links.Add(new S7AnalogLink(0, this));
        ClearValues = false;
    }
    #endregion

    #region hw config virtual members

    public override XmlElement ToXml(XmlDocument d, [MarshalAs(UnmanagedType.U1)] bool bCopy)
    {
        XmlElement node = base.ToXml(d, bCopy);
        XmlNode list = node.SelectSingleNode("child::Links");
        XmlElement elem = d.CreateElement("ClearValues");
        elem.InnerText = ClearValues ? "1" : "0";
        // The flag goes in before the Links child, so it comes ahead of the link list. If the base
        // produced no Links node, InsertBefore gets a null reference and appends the element at
        // the end.
        node.InsertBefore(elem, list);
        return node;
    }

    public override void LoadFromXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool bCopy)
    {
        base.LoadFromXml(node, version, bCopy);
        // Passes the current flag as the fallback argument for the ClearValues element.
        ClearValues = XmlHelper.LoadElementBool(node, "ClearValues", ClearValues);
    }
    #endregion
}
