/*
 * An analog signal that copies the identifier and timebase of a source signal. It returns these
 * through its DataId and Timebase overrides and saves them to XML with a source name and offset.
 */
using System;
using System.Xml;
using qualelia;
using qualelia.Utility;

[Serializable]
public class AnalogChannel : AnalogSignal3
{
	/// <summary>
	/// Built from a labeled source, this channel starts inactive.
	/// </summary>
	public AnalogChannel(SignalLink link, int i, string _source, ILabeled sig_addr)
		: base(link, i)
	{
		source = _source;
		SignalId tmp = (sig_addr as SignalBase).signalId;
		dataId = tmp;
		timebase = (sig_addr as SignalBase).Timebase;
		Active = false;
	}

	/// <summary>
	/// Built from a scaled source, this channel starts active.
	/// </summary>
	public AnalogChannel(SignalLink link, int i, string _source, ScaledSignal sig_addr)
		: base(link, i)
	{
		source = _source;
		SignalId tmp = sig_addr.signalId;
		dataId = tmp;
		timebase = sig_addr.Timebase;
		Active = true;
	}

	/// <summary>
	/// With no source, dataId and timebase keep their default values.
	/// </summary>
	public AnalogChannel(SignalLink link, int i)
		: base(link, i)
	{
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

	//overridden: to create/write the xml
	public override XmlElement CreateXmlElement(XmlDocument doc, bool bSelectedOnly)
	{
		XmlElement el = null;
		el = base.CreateXmlElement(doc, bSelectedOnly);

		XmlHelper.AddElement(el, "Source", source);
		// The identifier is stored as its CompactNr number, and LoadXml rebuilds it from that
		// number.
		XmlHelper.AddElement(el, "DataId", dataId.CompactNr);
		XmlHelper.AddElement(el, "Timebase", timebase);
		XmlHelper.AddElement(el, "DpmsOffset", DpmsOffset);

		return el;
	}

	//overridden: inverse of CreateXmlElement
	public override void LoadXml(XmlNode node, int level, bool import)
	{
		base.LoadXml(node, level, import);

		// The current values serve as fallbacks, so a missing element leaves the field as it was.
		source = XmlHelper.LoadElementString(node, "Source", source);
		dataId.CompactNr = XmlHelper.LoadElementUInt64(node, "DataId", dataId.CompactNr);
		timebase = XmlHelper.LoadElementInt(node, "Timebase", timebase);
		DpmsOffset = XmlHelper.LoadElementInt(node, "DpmsOffset", DpmsOffset);
	}
}
