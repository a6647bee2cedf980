/*
 * The missing half of HpciSm128Source (HPCi data on an SM128 rack): the rack's base offsets,
 * placing the requested HPCi signals and the status text of the placement.
 */
using System;
using System.Text;

public partial class HpciSm128Source
{
	/// <summary>places the request signal in the rack range [hpciOffset, hpciOffset+length): the
	/// range's last two dwords are the digital space, the rest holds analogs from the start and
	/// further digitals from the end; false when the rack is full</summary>
	public override unsafe bool TryProcess(int cpuNo, SignalBase signal, int hpciOffset, int length)
	{
		if (analogList.Count + digitalList.Count == 0 || hpciAnaBaseOffset != hpciOffset)
			SetRack(hpciOffset, length);
		int hpciOff = 0;
		if (signal.Digital)
		{
			int bitMask = 0, fobBitMask = 0;
			HPCiModule module = signal.ModuleLink != null ? signal.ModuleLink.module as HPCiModule : null;
			int offset = GetPcDigitalAddress(cpuNo, module != null ? module.TimeClass : 0, &bitMask, &hpciOff, &fobBitMask);
			if (offset < 0)
				return false;
			signal.offset = hpciOff;
			signal.mask = bitMask;
			BitItem item = new BitItem(links[0], digitalList.Count, (HPCiDigitalSignal)signal);
			item.offset = offset;
			item.mask = pcFobDOffset != 0 ? fobBitMask : bitMask;
			digitalList.Add(item);
		}
		else
		{
			int offset = GetPcAnalogAddress(&hpciOff);
			if (offset < 0)
				return false;
			signal.offset = hpciOff;
			SignalItem item = new SignalItem(links[0], analogList.Count, (HPCiAnalogSignal)signal);
			item.offset = offset;
			analogList.Add(item);
		}
		return true;
	}

	/// <summary>the offsets of a rack: the PC sees the HPCi data space at the same offsets</summary>
	protected void SetRack(int hpciOffset, int length)
	{
		endOffset = length - 8;
		hpciAnaBaseOffset = hpciOffset;
		hpciDigBaseOffset = hpciOffset + endOffset;
		pcAnaBaseOffset = hpciAnaBaseOffset;
		pcDigBaseOffset = hpciDigBaseOffset;
		curAnalogOffset = 0;
		curDigitalOffset = -4;
		curBitNr = 0;
		curCpuId = -1;
		curTimeClass = -1;
		bUsingDigitalSpace = true;
	}

	public override void AppendStatus(StringBuilder builder)
	{
		HpciSourceStatus.Append(builder, this, analogList, digitalList);
	}
}

/// <summary>bit masks of the FOB digital words</summary>
public static class BitMaskConverter
{
	/// <summary>the FOB word holds the two 16 bit halves of a digital dword swapped</summary>
	public static uint ToFobMask(uint mask)
	{
		return (mask << 16) | (mask >> 16);
	}
}
