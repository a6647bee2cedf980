/*
 * The missing half of RfmDataRequest (X-Pact request data on reflective memory): placing the
 * requested signals into the data windows on the memory and the request's signal list.
 */
using System;
using System.Text;

public partial class RfmDataRequest
{
	/// <summary>size of the data window a CPU channel writes a request into: 64 dwords</summary>
	protected const int RangeSize = 256;

	/// <summary>places the request signal in the window of the memory at displayAddress (analogs from
	/// its start, digitals of one CPU channel and resource packed from its end); false when full</summary>
	public override bool TryAddSignal(int channel, SignalBase s, int refreshTime, int displayAddress)
	{
		DataRange range = FindRange(displayAddress, RangeSize);
		if (s.Digital)
		{
			XPAdvDigitalSignal digitalSig = s as XPAdvDigitalSignal;
			int bitNr = 0;
			int offset = range.NextDigitalOffset(channel, digitalSig.ResourceName, ref bitNr);
			if (offset < 0)
				return false;
			digitalSig.offset = offset;
			digitalSig.mask = 1 << bitNr;
			DigitalSignal digSig = new DigitalSignal(this.links[0], this.digitalList.Count, digitalSig);
			digSig.offset = offset;
			digSig.mask = 1 << bitNr;
			this.digitalList.Add(digSig);
		}
		else
		{
			XPAdvAnalogSignal analogSig = s as XPAdvAnalogSignal;
			int offset = range.NextAnalogOffset();
			if (offset < 0)
				return false;
			analogSig.offset = offset;
			AnalogSignal7 anaSig = new AnalogSignal7(this.links[0], this.analogList.Count, analogSig);
			anaSig.offset = offset;
			this.analogList.Add(anaSig);
		}
		return true;
	}

	public override void WriteSignals(StringBuilder sb)
	{
		DataRequestText.Write(sb, this);
	}
}

/// <summary>the signal list of an X-Pact data request: one line per placed signal</summary>
internal static class DataRequestText
{
	public static void Write(StringBuilder sb, DataRequestBase request)
	{
		sb.AppendFormat("{0}: {1} analog, {2} digital\r\n", request.Name, request.AnalogList.Count, request.DigitalList.Count);
		foreach (AnalogSignal7 s in request.AnalogList)
			sb.AppendFormat("{0}\t{1}\t{2}\r\n", s.RequestSignalId, s.Symbol, s.Address);
		foreach (DigitalSignal s in request.DigitalList)
			sb.AppendFormat("{0}\t{1}\t{2}\tbit {3}\r\n", s.RequestSignalId, s.Symbol, s.Address, s.BitNr);
	}
}
