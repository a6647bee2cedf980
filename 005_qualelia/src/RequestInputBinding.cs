/*
 * Binds an input signal to a SymbolInputSignal it requests data from. The binding is active
 * exactly while a request signal is set. DataId points at the request signal's id when one is
 * bound and at its own id otherwise, and the string accessors return empty strings while unbound.
 * XML output adds the request signal's id, which is empty when unbound.
 */
using qualelia;
using qualelia.Utility;
using System;
using System.Xml;

[Serializable]
public class RequestInputBinding : SignalBase, IRequestSignal
{
	protected SymbolInputSignal requestSignal;

	public RequestInputBinding(SignalLink FirstElement, int InitNr) : base(FirstElement, InitNr)
	{
		// Starts inactive because no request signal is bound yet.
		Active = false;
	}

	public string RequestSignalId
	{
		get
		{
			string id;
			if (requestSignal == null)
			{
				id = string.Empty;
			}
			else
			{
				id = requestSignal.signalId.ToString();
			}
			return id;
		}
	}

	public override SignalId DataId
	{
		get
		{
			SignalId id;
			if (requestSignal == null)
			{
				id = signalId;
			}
			else
			{
				id = requestSignal.signalId;
			}
			return id;
		}
	}

	public SymbolInputSignal RequestSignal
	{
		get
		{
			return requestSignal;
		}
		set
		{
			requestSignal = value;
			// Assigning null deactivates the binding; any non-null signal activates it.
			Active = (requestSignal == null ? false : true);
			return;
		}
	}

	public virtual string Symbol
	{
		get
		{
			string requestSymbol;
			if (requestSignal == null)
			{
				requestSymbol = string.Empty;
			}
			else
			{
				requestSymbol = requestSignal.Symbol;
			}
			return requestSymbol;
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
			string requestName;
			if (requestSignal == null)
			{
				requestName = string.Empty;
			}
			else
			{
				requestName = requestSignal.Name;
			}
			return requestName;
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
		// Written through RequestSignalId, so an unbound binding stores an empty "RequestSignal"
		// element value.
		XmlHelper.AddElement(xmlElement, "RequestSignal", RequestSignalId);
		return xmlElement;
	}
}
