/*
 * Digital counterpart of the analog request wrapper. It shows symbol, hex address, value or error
 * text and refresh time from the wrapped digital request, plus a bit number taken from the base
 * class. Unlike the analog form, its constructor copies no type or scaling and only marks the
 * signal active.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;

using qualelia;
using qualelia.Utility;

[Serializable()] 
public class DigitalSignal : SignalBase, IDataItem
{
	#region Variables and Properties
	protected XPAdvDigitalSignal requestSignal = null;

	public string Symbol
	{
		get 
		{ 
			return requestSignal.Symbol; 
		}
	}

	public string Address
	{
		get 
		{ 
			return "0x" + offset.ToString("X"); 
		}
	}

	public virtual  string DataValue
	{
		get 
		{ 
			if (requestSignal.XPErrorCode == 0)
			{
				float val = rawValue;
				// Plain float formatting, with no five-digit limit as in the analog value.
				return val.ToString();
			}
			else 
				return XPAdvModule.GetErrorMessage(requestSignal.XPErrorCode);
		}
	}

	public int BitNr
	{
		// Recomputed by the base class on every read; nothing is cached here.
		get { return FindLowestBitIndex(); }
	}
	
	public int RefreshTime
	{
		get 
		{ 
			// Same integer division as the analog form: 20000 shows as 2.
			return requestSignal.RefreshTime / 10000;
		}
	}

	public override int Timebase
	{
		get { return 1; }
	}

	public virtual string RequestSignalId
	{
		get { return (requestSignal != null) ? requestSignal.signalId.ToString() : string.Empty; }
	}

	public virtual SignalBase RequestSignal
	{
		get { return requestSignal; }
	}

	//holds RequestSignal.signalId
	public override qualelia.SignalId DataId
	{
		get 
		{ 
			// Without a request, as after the two-argument constructor, the signal's own id is
			// used.
			return (requestSignal != null)
				? requestSignal.signalId
				: signalId;
		}
	}

	#endregion		
	#region Contructor
	public DigitalSignal(SignalLink parent, int fileIndex, XPAdvDigitalSignal reqsig) : base(parent, fileIndex) 
	{
		requestSignal = reqsig;
		Active = true;
	}

	public DigitalSignal(SignalLink parent, int fileIndex) : base(parent, fileIndex) {}
	#endregion
	#region XSignal Methods
	public override XmlElement CreateXmlElement(XmlDocument doc,
		[MarshalAs(UnmanagedType.U1)] bool all)
	{
		XmlElement element = null;
		element = base.CreateXmlElement(doc, all);
		XmlHelper.AddElement(element, "RequestSignal", RequestSignalId);
		return element;
	}
	#endregion
}
