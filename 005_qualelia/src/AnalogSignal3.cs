/*
 * Describes one analog signal on a fieldbus by its bus, slave, direction and byte address, plus a
 * raw data type kept as a name. The property setters clamp or remap every value, so loading and
 * importing go through them rather than writing the fields. CreateXmlElement and LoadXml add these
 * four fields after the base signal's own. SerializeSettings sends the same fields, plus the type
 * name, through the shared export header and then sends the imported values back through the
 * setters.
 */
using System;
using System.Xml;
using qualelia;
using qualelia.Utility;

[Serializable]
//a basic dp in
public class AnalogSignal3 : ScaledSignal
{
	protected int busNr;
	protected int slaveNr;
	protected DpDirection dpDir;
	protected int address;

	public AnalogSignal3(SignalLink link, int i)
		:base(link, i)
	{
		busNr = 0;
		int slaveIOSize = 61;
		// Each slave holds 61 four-byte values. For example, i = 130 gives slaveNr 130 / 61 + 1 =
		// 3 and address (130 % 61) * 4 = 32.
		slaveNr = i / slaveIOSize + 1;
		dpDir = DpDirection.Out;
		address = (i % slaveIOSize) * 4; //slaves are 4 byte aligned!!!!
		type = IoDataType.FLOAT;
		Active = false;
	}

	public int BusNr
	{
		get { return busNr; }
		// Only bus 0 or 1 is accepted. Anything else is clamped to the nearer one.
		set { busNr = Math.Max(0, Math.Min(1, value)); }
	}

	public int SlaveNr
	{
		get { return slaveNr; }
		// Slave numbers are clamped to 0..126.
		set { slaveNr = Math.Max(0, Math.Min(126, value)); }
	}

	public DpDirection DPDirection
	{
		get { return dpDir; }
		set
		{
			// A Status direction is never stored; it is turned into In.
			if (value == DpDirection.Status)
			{
				value = DpDirection.In;
			}
			dpDir = value;
		}
	}

	public int Address
	{
		get{ return address;}
		// The upper limit depends on the current type through its SignalBase.Incr entry. Changing
		// the type later does not clamp the address again.
		set { address = Math.Max(0, Math.Min(value, 244 - SignalBase.Incr[(int)type])); }
	}

	public string RawDataTypeString
	{
		get
		{
			switch (type)
			{
				case IoDataType.INT:
					return "INT";
				case IoDataType.DINT:
					return "DINT";
				case IoDataType.DWORD:
					return "DWORD";
				case IoDataType.BYTE:
					return "BYTE";
				case IoDataType.WORD:
					return "WORD";
				case IoDataType.FLOAT:
				// DOUBLE is shown as FLOAT. Writing that name back through the setter turns the
				// type into FLOAT.
				case IoDataType.DOUBLE:
					return "FLOAT";
				case IoDataType.INT_big:
					return "INT_B";
				case IoDataType.WORD_big:
					return "WORD_B";
				case IoDataType.DINT_big:
					return "DINT_B";
				case IoDataType.DWORD_big:
					return "DWORD_B";
				case IoDataType.FLOAT_big:
					return "FLOAT_B";
				default:
					return type.ToString();
			}
		}
		set
		{
			// ToUpper makes the match ignore case. A name that is not in the list falls back to
			// FLOAT.
			value = value.ToUpper();
			if (String.Compare(value, "FLOAT") == 0)
				type = IoDataType.FLOAT;
			else if (String.Compare(value, "INT") == 0)
				type = IoDataType.INT;
			else if (String.Compare(value, "BYTE") == 0)
				type = IoDataType.BYTE;
			else if (String.Compare(value, "WORD") == 0)
				type = IoDataType.WORD;
			else if (String.Compare(value, "DINT") == 0)
				type = IoDataType.DINT;
			else if (String.Compare(value, "DWORD") == 0)
				type = IoDataType.DWORD;
			else if (String.Compare(value, "INT_B") == 0)
				type = IoDataType.INT_big;
			else if (String.Compare(value, "WORD_B") == 0)
				type = IoDataType.WORD_big;
			else if (String.Compare(value, "DINT_B") == 0)
				type = IoDataType.DINT_big;
			else if (String.Compare(value, "DWORD_B") == 0)
				type = IoDataType.DWORD_big;
			else if (String.Compare(value, "FLOAT_B") == 0)
				type = IoDataType.FLOAT_big;
			else
				type = IoDataType.FLOAT;
		}
	}

	public override XmlElement CreateXmlElement(XmlDocument doc, bool bSelectedOnly)
	{
		XmlElement el = null;
		el = base.CreateXmlElement(doc, bSelectedOnly);

		// These element names must match the ones LoadXml reads below.
		XmlHelper.AddElement(el, "BusNr", busNr);
		XmlHelper.AddElement(el, "SlaveNr", slaveNr);
		XmlHelper.AddElement(el, "DPDirection", (int)dpDir);
		XmlHelper.AddElement(el, "Address", address);
		return el;
	}

	public override void LoadXml(XmlNode node, int level, bool import)
	{
		base.LoadXml(node, level, import);
		// Assigning through the properties clamps the loaded values. The current value is passed
		// as the fallback.
		BusNr		= XmlHelper.LoadElementInt(node, "BusNr", busNr);
		SlaveNr		= XmlHelper.LoadElementInt(node, "SlaveNr", slaveNr);
		DPDirection	= (DpDirection)XmlHelper.LoadElementInt(node, "DPDirection", (int)dpDir);
		Address		= XmlHelper.LoadElementInt(node, "Address", address);
	}

	internal override void SerializeSettings(bool import, SignalSerializer header)
	{
		base.SerializeSettings(import, header);

		int dpDir = (int)this.dpDir;
		string rawTypeString = null;
		int unusedBitNr = 0;

		// Each field uses a fixed node number and a min..max range. On import, doNode fills the
		// ref field directly, bypassing the setters.
		header.Exchange(import, 112, ref busNr, busNr, 0, 1);
		header.Exchange(import, 113, ref slaveNr, slaveNr, 0, 126);
		header.Exchange(import, 114, ref address, address, 0, 243);
		// The type goes through RawDataTypeString, so on import the name is parsed back into a
		// IoDataType.
		rawTypeString = RawDataTypeString;
		header.Exchange(import, 102, ref rawTypeString, rawTypeString, 100);
		if(import)
			RawDataTypeString = rawTypeString;
		header.Exchange(import, 115, ref dpDir, dpDir, 0, 10);
		// Only the placeholder 0 is exported. Any imported value is thrown away.
		header.Exchange(import, 116, ref unusedBitNr, 0, 0, 31);
		if (import)
		{
			// This comes after the type is set, so the Address clamp uses the imported type.
			// DPDirection again maps Status to In.
			Address = address;
			DPDirection = (DpDirection) dpDir;
		}
	}
}
