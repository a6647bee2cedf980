/*
 * Turns module configuration into channel objects in a shared ChannelList and, through native
 * calls, into entries of an IO map whose memory header comes from the apply context. BuildSignals
 * adds bit cursors that read their bits from an existing source channel. AddIoMap groups signals
 * into map entries and adds one bit view per active signal, placed in the map's data area.
 * AddExpressionSignals adds expression-evaluated channels. FinishMap handles a header whose
 * leading short is zero, pads the data size, sorts the channels and publishes timing settings to
 * IPointOperation.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LPRSignalGroup = BitDecoderModule;
using ConfigurationEntry = SignalLink;
using WordBitCursor = BitMaskCursor;

internal class IoMapBuilder
{
	private ChannelList channels;

	private ApplyContext context;

	public IoMapBuilder(ChannelList list)
	{
		channels = list;
	}

	public void BuildSignals(IoConfig container)
	{
		foreach (ModuleBase current in container.Modules)
		{
			if (!current.IsEnabled() || current.GetNrOfSignals() == 0)
			{
				continue;
			}
			LPRSignalGroup LPRSignalGroup = current as LPRSignalGroup;
			if (LPRSignalGroup == null)
			{
				continue;
			}
			// Sorted before each lookup, so cursors appended for earlier modules are in order when
			// Find runs.
			channels.Sort();
			qualelia.SignalId signalId = LPRSignalGroup.SourceSignalId;
			IChannelIterator signal = channels.Find(signalId);
			if (signal == null)
			{
				throw new Exception(string.Format("Source signal {0} is not available", signalId));
			}
			// Cursor choice: a BitDecoder16 module gets BitMaskCursor, otherwise a dtFloat or
			// dtFloatBig source gets WordBitCursor, and any other source gets BitCursor.
			bool isBitDecoder = LPRSignalGroup.GetModuleType() == DeviceType.BitDecoder16;
			bool isFloatSource = signal.NativeDataType == qualelia.DataType.dtFloat || signal.NativeDataType == qualelia.DataType.dtFloatBig;
			// Only the first link's digital signals are decoded, and only the active ones get a
			// cursor.
			SignalBase[] digital = LPRSignalGroup.Links[0].Digital;
			for (int i = 0; i < digital.Length; i++)
			{
				SignalBase signal2 = digital[i];
				if (!signal2.Active)
				{
					continue;
				}
				if (isBitDecoder)
				{
					channels.Add(new BitMaskCursor(signal2.Id, signal));
				}
				else if (isFloatSource)
				{
					channels.Add(new WordBitCursor(signal2.Id, signal));
				}
				else
				{
					channels.Add(new BitCursor(signal2.Id, signal));
				}
			}
		}
	}

	public unsafe void FinishMap()
	{
		byte* header = (byte*)context.Header;
		// When the leading short of the header is zero, one entry is added and the int at byte 10
		// is scaled by the quotient of the ints at bytes 14 and 18.
		if (*(short*)header == 0)
		{
			NativeMethods.AddMapEntry((MemoryHeader*)header, 80, 0u, 4, 0, 0u, 0u, (uint)*(int*)(header + 14) / (uint)*(int*)(header + 18), 0u, 0u);
			header = (byte*)context.Header;
			*(int*)(header + 10) = (int)((uint)*(int*)(header + 14) / (uint)*(int*)(header + 18)) * *(int*)(header + 10);
		}
		// Eight bytes are added to the data size after the entries are laid out.
		int* dataSize = (int*)((byte*)context.Header + 10);
		*dataSize = *dataSize + 8;
		channels.Sort();
		// Publishes the context's time base and resolution into static fields shared by every
		// IPointOperation.
		IPointOperation.TimeBased = context.IsTimeBased();
		IPointOperation.Resolution = context.GetResolution();
	}

	private void AddExpressionSignals(ModuleBase pro, [MarshalAs(UnmanagedType.U1)] bool isDigitisedData)
	{
		object obj = pro.AnalogSignals(LinkDirection.Primary, true);
		LinkAnalogPoint[] array = obj as LinkAnalogPoint[];
		// The first result is used only if it is a LinkAnalogPoint array that is not a
		// TriggerSignal array; trigger signals are taken from the second query below.
		if (array != null && !(obj is TriggerSignal[]))
		{
			for (int i = 0; i < array.Length; i++)
			{
				LinkAnalogPoint signal = array[i];
				if (signal.Active)
				{
					// Each active point becomes an expression channel evaluated in the module's
					// timebase; the boolean marks direction O.
					channels.Add(new ExpressionChannel(signal.Id, signal.GetExpression(), signal.Direction == LinkDirection.O, pro.Timebase));
				}
			}
		}
		TriggerSignal[] triggerSignals = pro.AnalogSignals(LinkDirection.Primary, true) as TriggerSignal[];
		if (triggerSignals != null)
		{
			for (int j = 0; j < triggerSignals.Length; j++)
			{
				TriggerSignal triggerSignal = triggerSignals[j];
				if (triggerSignal.Active)
				{
					channels.Add(new ExpressionChannel(triggerSignal.Id, triggerSignal.GetExpression(), triggerSignal.Direction == LinkDirection.O, pro.Timebase));
				}
			}
		}
	}

	private unsafe void AddIoMap(AnalogChannel2[] list, int index, int iostate, int ioFormat, int ioSize, [MarshalAs(UnmanagedType.U1)] bool isDigitized)
	{
		ConfigurationEntry moduleLink = list[0].ModuleLink;
		int region = moduleLink.region;
		// Software swapping is requested only when the module swaps bytes and the link's interface
		// does not already swap in hardware.
		bool swap = moduleLink.module.SwapMode != ByteSwapMode.NoSwap;
		bool hardwareSwap = swap && list[0].ModuleLink.link.Interface.SwapsInHardware();
		if (hardwareSwap)
		{
			swap = false;
		}
		MemoryHeader* ptr = (MemoryHeader*)context.Header;
		MemoryHeader.Entry* entry = null;
		// lastOffset -1 forces a new map entry for the first active signal; count marks where the
		// channels added for the current entry begin.
		int lastOffset = -1;
		int count = channels.Count;
		for (int i = 0; i < list.Length; i++)
		{
			AnalogChannel2 signal = list[i];
			if (!signal.Active || signal.TempDisabled)
			{
				continue;
			}
			int offset = signal.offset;
			if (lastOffset != offset)
			{
				bool extended = false;
				if (entry != null)
				{
					int gap = offset - lastOffset;
					// The unsigned compare accepts only gaps 1 to 8, and a smaller offset wraps to
					// a huge value. Example: lastOffset 4 and offset 6 give gap 2, so the entry
					// length at byte 6 and the data size at byte 10 both grow by 2 and no entry is
					// added.
					if ((uint)(gap - 1) <= 7u)
					{
						*(short*)((byte*)entry + 6) = (short)(*(ushort*)((byte*)entry + 6) + gap);
						*(int*)((byte*)ptr + 10) += gap;
						extended = true;
					}
				}
				if (!extended)
				{
					// Closes the previous entry: its length times (ioFormat - 1) is added to the
					// data size, so length 4 and ioFormat 10 add 36 bytes. Every channel added for
					// that entry gets that length as SampleStride.
					if (count < channels.Count)
					{
						*(int*)((byte*)ptr + 10) += *(ushort*)((byte*)entry + 6) * (ioFormat - 1);
					}
					for (int channelIndex = count; channelIndex < channels.Count; channelIndex++)
					{
						((IPointOperation)channels[channelIndex]).SampleStride = *(ushort*)((byte*)entry + 6);
					}
					count = channels.Count;
					// Entries start on an alignment boundary, 4 for digitized data and ioSize
					// otherwise. With offset 13 and alignment 4, rest is 1, so the entry starts at
					// 12 and spans 1 + ioSize bytes.
					int alignment = isDigitized ? 4 : ioSize;
					offset = signal.offset;
					int rest = offset % alignment;
					if (!NativeMethods.AddMapEntry(ptr, (ushort)region, (uint)(offset - rest), (ushort)(rest + ioSize), 0, (uint)index, (uint)iostate, (uint)ioFormat, swap ? 1u : 0u, hardwareSwap ? 1u : 0u))
					{
						// Thrown when the native call refuses the entry.
						throw new ToManyIoMapEntriesException("ErrTooManyIomapEntries");
					}
					// Locates the entry whose length later small gaps widen, from the header's
					// leading short times 30 plus 18.
					entry = (MemoryHeader.Entry*)((byte*)ptr + *(short*)ptr * 30 + 18);
				}
				lastOffset = signal.offset;
			}
			// Each active signal gets a view of ioSize bytes ending at the current data size,
			// built with its lowest set bit index and mask.
			switch (ioSize)
			{
			case 1:
			{
				channels.Add(new ByteBitView(signal.Id, *(int*)((byte*)ptr + 10) - 1, signal.FindLowestBitIndex(), signal.mask));
				break;
			}
			case 2:
			{
				channels.Add(new ShortBitView(signal.Id, *(int*)((byte*)ptr + 10) - 2, signal.FindLowestBitIndex(), signal.mask));
				break;
			}
			default:
			{
				channels.Add(new IntBitView(signal.Id, *(int*)((byte*)ptr + 10) - ioSize, signal.FindLowestBitIndex(), signal.mask));
				break;
			}
			}
		}
		// The last entry is closed the same way after the loop.
		if (count < channels.Count)
		{
			*(int*)((byte*)ptr + 10) += *(ushort*)((byte*)entry + 6) * (ioFormat - 1);
		}
		for (int channelIndex = count; channelIndex < channels.Count; channelIndex++)
		{
			((IPointOperation)channels[channelIndex]).SampleStride = *(ushort*)((byte*)entry + 6);
		}
	}
}
