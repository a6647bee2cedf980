/*
 * Describes a bus interface card and its settings as XML. A new card starts with bus and slot set
 * to -1 and a memory length of 16777216, and owns one ScramNetLink numbered 0. ToXml always writes
 * SwapMode, and writes BusNr, SlotNr and MemoryLength only when full is true; all of them go ahead
 * of the base's Links child. LoadFromXml reads the same elements under the same full flag. A
 * non-full save therefore carries only the swap mode, and a non-full load leaves the bus, slot and
 * memory values as they were.
 */
using System;

[Serializable]
public partial class BusCard : InterfaceNode, IValueSource
{
    public int BusNr;
    public int SlotNr;
    protected int memLength;

    protected int swapMode;

    public BusCard(ModuleHost host, IoConfig ioConfig)
    : base(host, ioConfig)
    {
        // -1 marks the bus and slot as not yet assigned; a non-full load keeps these values.
        BusNr = -1;
        SlotNr = -1;
        memLength = 16777216;
        GetValue(false);
        links = new System.Collections.ArrayList(1);
        links.Add(new ScramNetLink(0, this));
    }

    public int MemoryLength
    {
        get
        {
            int length;
            length = memLength;
            return length;
        }
    }

    public int SwapMode
    {
        get
        {
            int mode;
            mode = swapMode;
            return mode;
        }
        set
        {
            // Clamps to the range 0..2: 5 becomes 2, -1 becomes 0.
            swapMode = Math.Max(0, Math.Min(value, 2));
        }
    }

    public override System.Xml.XmlElement ToXml(System.Xml.XmlDocument doc, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool full)
    {
        System.Xml.XmlElement element;
        System.Xml.XmlNode linksNode;
        System.Xml.XmlElement memElement;
        System.Xml.XmlElement slotElement;
        System.Xml.XmlElement busElement;
        System.Xml.XmlElement swapElement;

        swapElement = null;
        busElement = null;
        slotElement = null;
        memElement = null;

        element = base.ToXml(doc, full);
        linksNode = element.SelectSingleNode("child::Links");
        
        swapElement = doc.CreateElement("SwapMode");
        swapElement.InnerText = swapMode.ToString();
        element.InsertBefore(swapElement, linksNode);
        
        if (full)
        {
            busElement = doc.CreateElement("BusNr");
            busElement.InnerText = BusNr.ToString();
            element.InsertBefore(busElement, linksNode);

            slotElement = doc.CreateElement("SlotNr");
            slotElement.InnerText = SlotNr.ToString();
            element.InsertBefore(slotElement, linksNode);

            memElement = doc.CreateElement("MemoryLength");
            memElement.InnerText = memLength.ToString();
            element.InsertBefore(memElement, linksNode);
        }
        global::System.Xml.XmlElement result;
        result = element;
        return result;
    }

    public override void LoadFromXml(System.Xml.XmlNode node, int number, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool full)
    {
        base.LoadFromXml(node, number, full);

        // Unlike the other fields, a missing SwapMode resets to 0 rather than keeping the current
        // value, and it passes through the clamping setter.
        SwapMode = qualelia.Utility.XmlHelper.LoadElementInt(node, "SwapMode", 0);

        // Hardware placement and memory size are exchanged only in full mode, matching ToXml.
        if (full)
        {
            BusNr = qualelia.Utility.XmlHelper.LoadElementInt(node, "BusNr", BusNr);
            SlotNr = qualelia.Utility.XmlHelper.LoadElementInt(node, "SlotNr", SlotNr);
            memLength = qualelia.Utility.XmlHelper.LoadElementInt(node, "MemoryLength", memLength);
        }
    }

}
