/*
 * Adds a PlcAddress to a ScaledSignal tag with the same handling as Plc5DataTag: text is set
 * through Address, saved as an Address element in XML, and exchanged in SerializeSettings.
 */
using System;
using System.Xml;
using qualelia.Utility;

[Serializable]
public class Plc5Tag : ScaledSignal, IPlc5AddressSignal
{
    public Plc5Tag(SignalLink link, int id) : base(link, id)
    {
        this.plc5Address = new PlcAddress();
        this.Active = false;
    }

    public virtual string Address
    {
        get
        {
            return this.plc5Address.ToString();
        }
        set
        {
            string newAddress = null;
            string oldAddress = null;
            oldAddress = this.plc5Address.ToString();
            // Active takes the parse result, so an unparsable address deactivates the tag.
            this.Active = this.plc5Address.Parse(value);
            newAddress = this.plc5Address.ToString();
            // A tag named "F8:0" whose address goes from "F8:0" to "F8:1" is renamed "F8:1". A tag
            // named "Flow" keeps its name, and an unchanged address never renames.
            if (string.Compare(oldAddress, newAddress) != 0 && (this.name.Length == 0 || string.Compare(oldAddress, this.name) == 0))
            {
                this.name = newAddress;
            }
        }
    }

    public virtual PlcAddress Plc5Address
    {
        get
        {
            return this.plc5Address;
        }
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool all)
    {
        XmlElement xmlElement = null;
        xmlElement = base.CreateXmlElement(doc, all);
        XmlHelper.AddElement(xmlElement, "Address", this.Address);
        return xmlElement;
    }

    public override void LoadXml(XmlNode node, int version, bool all)
    {
        base.LoadXml(node, version, all);
        // Active and the name keep the values base.LoadXml gave them; only the address is parsed
        // here.
        bool wasActive = this.active;
        this.plc5Address.Parse(XmlHelper.LoadElementString(node, "Address", ""));
        this.active = wasActive;
    }

    internal override void SerializeSettings(bool reading, SignalSerializer serializer)
    {
        string text = null;
        string address = null;
        base.SerializeSettings(reading, serializer);
        if (reading)
        {
            // The parse result is ignored on this path, so loading settings does not change Active
            // or the name.
            text = "";
            serializer.Exchange(reading, 114, ref text, "", 100);
            this.plc5Address.Parse(text);
            return;
        }
        address = this.Address;
        serializer.Exchange(reading, 114, ref address, "", 100);
    }

    protected PlcAddress plc5Address;
}
