using qualelia;
using qualelia.Utility;
using System;
using System.Xml;

[Serializable]
public class RequestSignalBinding : ScaledSignal, IRequestSignal
{
	protected SymbolSignal requestSignal;

	public RequestSignalBinding(SignalLink FirstElement, int InitNr) : base(FirstElement, InitNr)
	{
		Active = false;
	}

	public string RequestSignalId
	{
		get
		{
			string srequestSignalID;
			if (requestSignal == null)
			{
				srequestSignalID = string.Empty;
			}
			else
			{
				SignalId cSD = requestSignal.signalId;
				srequestSignalID = cSD.ToString();
			}
			string cSD1 = srequestSignalID;
			return cSD1;
		}
	}

	public override SignalId DataId
	{
		get
		{
			SignalId cSD;
			if (requestSignal == null)
			{
				cSD = signalId;
			}
			else
			{
				cSD = requestSignal.signalId;
			}
			SignalId cSD1 = cSD;
			return cSD1;
		}
	}

	public SymbolSignal RequestSignal
	{
		get
		{
			SymbolSignal cSD = requestSignal;
			return cSD;
		}
		set
		{
			requestSignal = value;
			Active = (requestSignal == null ? false : true);
			if (requestSignal != null)
			{
				ScaleOffset = requestSignal.ScaleOffset;
				ScaleGain = requestSignal.ScaleGain;
			}
			return;
		}
	}

	public virtual string Symbol
	{
		get
		{
			string empty;
			if (requestSignal == null)
			{
				empty = string.Empty;
			}
			else
			{
				empty = requestSignal.Symbol;
			}
			string cSD = empty;
			return cSD;
		}
	}

	public override int Timebase
	{
		get;
	}

	public string RequestSignalName
	{
		get
		{
			string empty;
			if (requestSignal == null)
			{
				empty = string.Empty;
			}
			else
			{
				empty = requestSignal.Name;
			}
			string cSD = empty;
			return cSD;
		}
	}

	public string ChannelName
	{
		get;
	}

	public override XmlElement CreateXmlElement(XmlDocument xmlDoc, bool forceEditable)
	{
		XmlElement xmlElement = null;
		xmlElement = base.CreateXmlElement(xmlDoc, forceEditable);
		XmlHelper.AddElement(xmlElement, "RequestSignal", RequestSignalId);
		XmlElement xmlElement1 = xmlElement;
		return xmlElement1;
	}
}
