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
			return srequestSignalID;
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
			return cSD;
		}
	}

	public SymbolSignal RequestSignal
	{
		get
		{
			return requestSignal;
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
			return empty;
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
			return empty;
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
		return xmlElement;
	}
}
