/*
 * Wraps one analog value requested from the controller for display and configuration. Symbol,
 * error state and refresh time are read live from the wrapped request, while the address and raw
 * value come from the base signal. The three-argument constructor copies type, scaling and active
 * state from the request. The two-argument one leaves the request null, and only DataId and
 * CreateXmlElement check for that.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;

using qualelia;
using qualelia.Utility;

[Serializable()] 
public class AnalogSignal7 : ScaledSignal, IDataItem
{
	#region Variables and Properties
	protected XPAdvAnalogSignal requestSignal = null;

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
			// Hex without leading zeros: an offset of 255 gives 0xFF.
			return "0x" + offset.ToString("X"); 
		}
	}

	public virtual  string DataValue
	{
		get 
		{ 
			// A nonzero error code replaces the number with the module's message text.
			if (requestSignal.XPErrorCode == 0)
			{
				float val = rawValue;
				return val.ToString("g5");					//0.95 instead of 1.0000001
			}
			else 
				return XPAdvModule.GetErrorMessage(requestSignal.XPErrorCode);
		}
	}

	public int RefreshTime
	{
		get 
		{ 
			// Integer division drops the remainder: a stored 5009999 shows as 500.
			return requestSignal.RefreshTime / 10000;
		}
	}

	public override int Timebase
	{
		get { return 1; }
	}

	public virtual string RequestSignalId
	{
		get { return requestSignal.signalId.ToString(); }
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
			return (requestSignal != null)
				? requestSignal.signalId
				: signalId;
		}
	}

	#endregion		
	#region Contructor
	public AnalogSignal7(SignalLink parent, int fileIndex, XPAdvAnalogSignal reqsig) : base(parent, fileIndex) 
	{
		requestSignal = reqsig;
		Type = reqsig.Type;
		ScaleOffset = reqsig.ScaleOffset;
		ScaleGain = reqsig.ScaleGain;
		Active = true;
	}

	public AnalogSignal7(SignalLink parent, int fileIndex) : base(parent, fileIndex) {}
	#endregion
	#region XSignal Methods
	public override XmlElement CreateXmlElement(XmlDocument doc,
		[MarshalAs(UnmanagedType.U1)] bool all)
	{
		XmlElement element = null;
		element = base.CreateXmlElement(doc, all);
		// When a request is set, adds its id as a child element, recording which request this value came from.
		if (requestSignal != null)
			XmlHelper.AddElement(element, "RequestSignal", RequestSignalId);
		return element;
	}
	#endregion
}
