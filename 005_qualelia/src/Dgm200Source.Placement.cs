/*
 * The missing half of Dgm200Source (HPCi data on a DGM200P board): placing the requested HPCi
 * signals into the board's data ranges and the status text of the placement.
 */
using System;
using System.Text;

public partial class Dgm200Source
{
	/// <summary>places the request signal in the range [hpciOffset, hpciOffset+length) of the HPCi
	/// data space (analogs from its start, digitals from its end); false when the range is full</summary>
	public override unsafe bool TryProcess(int cpuNo, SignalBase signal, int hpciOffset, int length)
	{
		DataRange range = FindOrAddRange(hpciOffset, length);
		if (signal.Digital)
		{
			int bitNr = 0;
			int offset = range.NextDigitalOffset(cpuNo, &bitNr);
			if (offset < 0)
				return false;
			signal.offset = offset;
			signal.mask = 1 << bitNr;
			BitItem item = new BitItem(links[0], digitalList.Count, (HPCiDigitalSignal)signal);
			item.offset = offset;
			item.mask = 1 << bitNr;
			digitalList.Add(item);
		}
		else
		{
			int offset = range.NextAnalogOffset();
			if (offset < 0)
				return false;
			signal.offset = offset;
			SignalItem item = new SignalItem(links[0], analogList.Count, (HPCiAnalogSignal)signal);
			item.offset = offset;
			analogList.Add(item);
		}
		return true;
	}

	public override void AppendStatus(StringBuilder builder)
	{
		HpciSourceStatus.Append(builder, this, analogList, digitalList);
	}
}

/// <summary>the status text of an HPCi data source: one line per placed signal</summary>
internal static class HpciSourceStatus
{
	public static void Append(StringBuilder builder, ModuleBase source, System.Collections.ArrayList analogs, System.Collections.ArrayList digitals)
	{
		builder.AppendFormat("{0}: {1} analog, {2} digital\r\n", source.Name, analogs.Count, digitals.Count);
		foreach (SignalItem s in analogs)
			builder.AppendFormat("{0}\t{1}\t{2}\t{3}\r\n", s.RequestSignalId, s.HPCiSymbol, s.Address, s.DataTypeString);
		foreach (BitItem s in digitals)
			builder.AppendFormat("{0}\t{1}\t{2}\tbit {3}\r\n", s.RequestSignalId, s.HPCiSymbol, s.Address, s.BitNr);
	}
}
