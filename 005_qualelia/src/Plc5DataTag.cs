using System;
using System.Xml;
using qualelia.Utility;

[Serializable]
public class Plc5DataTag : SignalBase, IPlc5AddressSignal
{
    public Plc5DataTag(SignalLink link, int id) : base(link, id)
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
            string text = null;
            string text2 = null;
            text2 = this.plc5Address.ToString();
            this.Active = this.plc5Address.Parse(value);
            text = this.plc5Address.ToString();
            if (string.Compare(text2, text) != 0 && (this.name.Length == 0 || string.Compare(text2, this.name) == 0))
            {
                this.name = text;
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
        bool flag = this.active;
        this.plc5Address.Parse(XmlHelper.LoadElementString(node, "Address", ""));
        this.active = flag;
    }

    internal override void SerializeSettings(bool reading, SignalSerializer serializer)
    {
        string text = null;
        string text2 = null;
        base.SerializeSettings(reading, serializer);
        if (reading)
        {
            text = "";
            serializer.Exchange(reading, 114, ref text, "", 100);
            this.plc5Address.Parse(text);
            return;
        }
        text2 = this.Address;
        serializer.Exchange(reading, 114, ref text2, "", 100);
    }

    protected PlcAddress plc5Address;
}
