/*
 * Bit-addressed signal holding an address and a bit number. They are written to and read from the
 * XML elements "Address" and "BitNr", and to the binary settings under keys 101 and 103 after the
 * base class data. Key 102 gets an empty string, the slot where analog signals keep their data
 * type.
 */
using System;
using System.Xml;
using qualelia;
using qualelia.Utility;

[Serializable]
public class BitSignal : SignalBase
{
	protected int bitNr;

	//constructor
	public BitSignal(SignalLink parent, int index, int address_, int bit)
		: base(parent, index)

	{
		// Both assignments go through virtual properties, so a subclass that overrides Address
		// stores the value in its own field.
		this.Address = address_;
		this.BitNr = bit;
	}

    public BitSignal(SignalLink parent, int index)
        : base(parent, index)
    {
    }

	#region access properties

	public virtual int Address {
		get { return this.offset; }
		set {
            //do not check much
            if (value < 0) value = 0;
            this.offset = value;
		}
	}

    public virtual int BitNr
    {
        get { return this.bitNr; }
        set { this.bitNr = value; }
    }
	#endregion

	//create XML element from port
	public override XmlElement CreateXmlElement(XmlDocument doc, bool includeForwarding)
	{
		XmlElement elem = null;

		elem = base.CreateXmlElement(doc, includeForwarding);

		//address
		XmlHelper.AddElement(elem, "Address", this.Address);
		//bit number
		XmlHelper.AddElement(elem, "BitNr", this.bitNr);
		return elem;
	}

	//init device from xmlnode
    public override void LoadXml(XmlNode node, int defaultDataSize, bool includeForwarding)
	{
		// After the base load, missing elements default to the signal number and its remainder by
		// 16; for example, SignalNr 37 gives address 37 and bit 5.
		base.LoadXml(node, defaultDataSize, includeForwarding);

		//address
		this.Address = XmlHelper.LoadElementInt(node, "Address", (int)signalId.SignalNr);

		//bit number
        this.BitNr = XmlHelper.LoadElementInt(node, "BitNr", (int)(signalId.SignalNr % 16));
	}

	//serialization
	internal override void SerializeSettings(bool read, SignalSerializer bs)
	{
		//by default serialize base first, then our own
		base.SerializeSettings(read, bs);

		//offset
		bs.Exchange(read, 101, ref this.offset, this.offset, 0, 134217727);

		//bit as int
		bs.Exchange(read, 103, ref this.bitNr, this.bitNr, 0, 31);
        this.BitNr = this.bitNr;

		//empty string
		string empty = string.Empty;
		bs.Exchange(read, 102, ref empty, empty, 100);
	}
}
