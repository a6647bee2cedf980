/*
 * Describes one digital signal on a fieldbus by bus, slave, direction, byte address and bit
 * number, each clamped by its setter. The XML and export paths mirror the analog signal, but with
 * a bit number and no data type.
 */
using System;
using System.Xml;
using qualelia.Utility;

[Serializable]
public class DigitalSignal7 : SignalBase
{
	protected int busNr;
	protected int slaveNr;
	protected DpDirection dpDir;
	protected int address;
	protected int bitNr;

	public DigitalSignal7(SignalLink link, int i)
		:base(link, i)
	{
		// Eight bits go in each byte, so i = 19 gives address 2, bit 3.
		busNr = 0;
		slaveNr = 100;
		dpDir = DpDirection.Out;
		address = i/8;
		bitNr = i % 8;
		Active = false;
	}

	public int BusNr
	{
		get { return busNr; }
		set { busNr = Math.Max(0, Math.Min(1, value)); }
	}

	public int SlaveNr
	{
		get { return slaveNr; }
		set { slaveNr = Math.Max(0, Math.Min(126, value)); }
	}

	public DpDirection DPDirection
	{
		get { return dpDir; }
		set
		{
			// Unlike the analog signal, Status is kept as it is here.
			dpDir = value;
		}
	}

	public int Address
	{
		get{ return address;}
		// Address is clamped to 0..243 whatever the type.
		set { address = Math.Max(0, Math.Min(243, value)); }
	}

	public int BitNr
	{
		get { return bitNr; }
		set { bitNr = Math.Max(0, Math.Min(7, value)); }
	}

	public override XmlElement CreateXmlElement(XmlDocument doc, bool bSelectedOnly)
	{
		XmlElement el = null;
		el = base.CreateXmlElement(doc, bSelectedOnly);

		XmlHelper.AddElement(el, "BusNr", busNr);
		XmlHelper.AddElement(el, "SlaveNr", slaveNr);
		XmlHelper.AddElement(el, "DPDirection", (int)dpDir);
		XmlHelper.AddElement(el, "Address", address);
		XmlHelper.AddElement(el, "BitNr", bitNr);
		return el;
	}

	public override void LoadXml(XmlNode node, int level, bool import)
	{
		base.LoadXml(node, level, import);
		BusNr		= XmlHelper.LoadElementInt(node, "BusNr", busNr);
		SlaveNr		= XmlHelper.LoadElementInt(node, "SlaveNr", slaveNr);
		DPDirection	= (DpDirection)XmlHelper.LoadElementInt(node, "DPDirection", (int)dpDir);
		Address		= XmlHelper.LoadElementInt(node, "Address", address);
		// The setters clamp the loaded values. The current values act as fallbacks.
		BitNr		= XmlHelper.LoadElementInt(node, "BitNr", bitNr);
	}

	internal override void SerializeSettings(bool import, SignalSerializer header)
	{
		base.SerializeSettings(import, header);

		int dpDir = (int)this.dpDir;
		string rawTypeString = String.Empty;

		// Bus, slave and address are filled in directly on import, so the setters run only where
		// they are called afterwards.
		header.Exchange(import, 112, ref busNr, busNr, 0, 1);
		header.Exchange(import, 113, ref slaveNr, slaveNr, 0, 126);
		header.Exchange(import, 114, ref address, address, 0, 243);
		header.Exchange(import, 115, ref dpDir, dpDir, 0, 10);
		if (import)
			DPDirection = (DpDirection)dpDir;
		// An empty type name is always exported. The value read on import is not stored.
		rawTypeString = String.Empty;
		header.Exchange(import, 102, ref rawTypeString, rawTypeString, 100);
		// bitNr is read straight into the field, limited by the 0..7 range given here.
		header.Exchange(import, 116, ref bitNr, bitNr, 0, 7);
		
		if (import)
		{
			Address = address; //for masking out correct too high bits
		}
	}
}
