/*
 * A digital signal that copies the identifier and timebase of a source signal and remembers
 * whether that source is labeled, the way grouped 512-bit signals are. It saves the source name,
 * CompactNr identifier, timebase, offset and that flag to XML and reloads them.
 */
using System;
using System.Xml;
using qualelia;
using qualelia.Utility;

[Serializable]
public class DigitalChannel : DigitalSignal7
{
	public DigitalChannel(SignalLink link, int i, string _source, SignalBase sig_addr)
		: base(link, i)
	{
		source = _source;
		SignalId tmp = sig_addr.signalId;
		dataId = tmp;
		timebase = sig_addr.Timebase;
		// The flag is set when the source implements ILabeled, for example a DpDigital512Signal.
		if (sig_addr is ILabeled)
			bIsDig512 = true;
		else
			bIsDig512 = false;			
		Active = true;
	}

	public DigitalChannel(SignalLink link, int i)
		: base(link, i)
	{
		// Without a source, the 512 flag stays false and dataId keeps its default value.
		source = "";
		Active = true;
	}

	//The Source IoLink
	public int DpmsOffset;
	protected string source;
	public string Source
	{
		get { return source; }
	}
	//No access to DataId or Timebase
	protected SignalId dataId;
	public override SignalId DataId { get { return dataId; } }
	protected int timebase;
	public override int Timebase { get { return timebase; } }

	protected bool bIsDig512;
	public bool IsDig512 { get { return bIsDig512; } }
 
	//overridden: to create/write the xml
	public override XmlElement CreateXmlElement(XmlDocument doc, bool bSelectedOnly)
	{
		XmlElement el = null;
		el = base.CreateXmlElement(doc, bSelectedOnly);

		XmlHelper.AddElement(el, "Source", source);
		XmlHelper.AddElement(el, "DataId", dataId.CompactNr);
		XmlHelper.AddElement(el, "Timebase", timebase);
		XmlHelper.AddElement(el, "DpmsOffset", DpmsOffset);
		// The flag is saved so a reloaded channel keeps it without needing its source.
		XmlHelper.AddElement(el, "IsDig512", bIsDig512);
		return el;
	}

	//overridden: inverse of CreateXmlElement
	public override void LoadXml(XmlNode node, int level, bool import)
	{
		base.LoadXml(node, level, import);

		source = XmlHelper.LoadElementString(node, "Source", source);
		// The identifier is rebuilt from the stored CompactNr. The current values act as
		// fallbacks.
		dataId.CompactNr = XmlHelper.LoadElementUInt64(node, "DataId", dataId.CompactNr);
		timebase = XmlHelper.LoadElementInt(node, "Timebase", timebase);
		DpmsOffset = XmlHelper.LoadElementInt(node, "DpmsOffset", DpmsOffset);
		bIsDig512 = XmlHelper.LoadElementBool(node, "IsDig512", bIsDig512);
	}
}
