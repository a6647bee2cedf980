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
			channels.Sort();
			qualelia.SignalId signalId = LPRSignalGroup.SourceSignalId;
			IChannelIterator signal = channels.Find(signalId);
			if (signal == null)
			{
				throw new Exception(string.Format("Source signal {0} is not available", signalId));
			}
			bool flag = LPRSignalGroup.GetModuleType() == DeviceType.BitDecoder16;
			bool flag2 = signal.NativeDataType == (qualelia.DataType)2 || signal.NativeDataType == (qualelia.DataType)12;
			SignalBase[] digital = LPRSignalGroup.Links[0].Digital;
			for (int i = 0; i < digital.Length; i++)
			{
				SignalBase signal2 = digital[i];
				if (!signal2.Active)
				{
					continue;
				}
				if (flag)
				{
					qualelia.SignalId signalId2 = signal2.Id;
					channels.Add(new BitMaskCursor(signalId2, signal));
				}
				else if (flag2)
				{
					qualelia.SignalId signalId3 = signal2.Id;
					channels.Add(new WordBitCursor(signalId3, signal));
				}
				else
				{
					qualelia.SignalId signalId4 = signal2.Id;
					channels.Add(new BitCursor(signalId4, signal));
				}
			}
		}
	}

	public unsafe void FinishMap()
	{
		byte* header = (byte*)context.Header;
		if (*(short*)header == 0)
		{
			NativeMethods.AddMapEntry((MemoryHeader*)header, 80, 0u, 4, 0, 0u, 0u, (uint)*(int*)(header + 14) / (uint)*(int*)(header + 18), 0u, 0u);
			header = (byte*)context.Header;
			*(int*)(header + 10) = (int)((uint)*(int*)(header + 14) / (uint)*(int*)(header + 18)) * *(int*)(header + 10);
		}
		int* intPtr = (int*)((byte*)context.Header + 10);
		*intPtr = *intPtr + 8;
		channels.Sort();
		IPointOperation.TimeBased = context.IsTimeBased();
		IPointOperation.Resolution = context.GetResolution();
	}

	private void AddExpressionSignals(ModuleBase pro, [MarshalAs(UnmanagedType.U1)] bool isDigitisedData)
	{
		object obj = pro.AnalogSignals(LinkDirection.Primary, true);
		LinkAnalogPoint[] array = obj as LinkAnalogPoint[];
		if (array != null && !(obj is TriggerSignal[]))
		{
			for (int i = 0; i < array.Length; i++)
			{
				LinkAnalogPoint signal = array[i];
				if (signal.Active)
				{
					qualelia.SignalId signalId = signal.Id;
					channels.Add(new ExpressionChannel(signalId, signal.GetExpression(), signal.Direction == LinkDirection.O, pro.Timebase));
				}
			}
		}
		object obj2 = pro.AnalogSignals(LinkDirection.Primary, true);
		TriggerSignal[] array2 = obj2 as TriggerSignal[];
		if (array2 != null)
		{
			for (int j = 0; j < array2.Length; j++)
			{
				TriggerSignal triggerSignal = array2[j];
				if (triggerSignal.Active)
				{
					qualelia.SignalId signalId2 = triggerSignal.Id;
					channels.Add(new ExpressionChannel(signalId2, triggerSignal.GetExpression(), triggerSignal.Direction == LinkDirection.O, pro.Timebase));
				}
			}
		}
	}

	private unsafe void AddIoMap(AnalogChannel2[] list, int index, int iostate, int ioFormat, int ioSize, [MarshalAs(UnmanagedType.U1)] bool isDigitized)
	{
		ConfigurationEntry moduleLink = list[0].ModuleLink;
		int region = moduleLink.region;
		bool flag = moduleLink.module.SwapMode != ByteSwapMode.NoSwap;
		bool flag2 = flag && list[0].ModuleLink.link.Interface.SwapsInHardware();
		if (flag2)
		{
			flag = false;
		}
		MemoryHeader* ptr = (MemoryHeader*)context.Header;
		MemoryHeader.Entry* entry = null;
		int num2 = -1;
		int count = channels.Count;
		for (int num3 = 0; num3 < list.Length; num3++)
		{
			AnalogChannel2 signal = list[num3];
			if (!signal.Active || signal.TempDisabled)
			{
				continue;
			}
			int offset = signal.offset;
			if (num2 != offset)
			{
				bool extended = false;
				if (entry != null)
				{
					int gap = offset - num2;
					if ((uint)(gap - 1) <= 7u)
					{
						*(short*)((byte*)entry + 6) = (short)(*(ushort*)((byte*)entry + 6) + gap);
						*(int*)((byte*)ptr + 10) += gap;
						extended = true;
					}
				}
				if (!extended)
				{
					if (count < channels.Count)
					{
						*(int*)((byte*)ptr + 10) += *(ushort*)((byte*)entry + 6) * (ioFormat - 1);
					}
					for (int num7 = count; num7 < channels.Count; num7++)
					{
						((IPointOperation)channels[num7]).SampleStride = *(ushort*)((byte*)entry + 6);
					}
					count = channels.Count;
					int alignment = isDigitized ? 4 : ioSize;
					offset = signal.offset;
					int rest = offset % alignment;
					if (!NativeMethods.AddMapEntry(ptr, (ushort)region, (uint)(offset - rest), (ushort)(rest + ioSize), 0, (uint)index, (uint)iostate, (uint)ioFormat, flag ? 1u : 0u, flag2 ? 1u : 0u))
					{
						throw new ToManyIoMapEntriesException("ErrTooManyIomapEntries");
					}
					entry = (MemoryHeader.Entry*)((byte*)ptr + *(short*)ptr * 30 + 18);
				}
				num2 = signal.offset;
			}
			switch (ioSize)
			{
			case 1:
			{
				qualelia.SignalId signalId3 = signal.Id;
				channels.Add(new ByteBitView(signalId3, *(int*)((byte*)ptr + 10) - 1, signal.FindLowestBitIndex(), signal.mask));
				break;
			}
			case 2:
			{
				qualelia.SignalId signalId = signal.Id;
				channels.Add(new ShortBitView(signalId, *(int*)((byte*)ptr + 10) - 2, signal.FindLowestBitIndex(), signal.mask));
				break;
			}
			default:
			{
				qualelia.SignalId signalId2 = signal.Id;
				channels.Add(new IntBitView(signalId2, *(int*)((byte*)ptr + 10) - ioSize, signal.FindLowestBitIndex(), signal.mask));
				break;
			}
			}
		}
		if (count < channels.Count)
		{
			*(int*)((byte*)ptr + 10) += *(ushort*)((byte*)entry + 6) * (ioFormat - 1);
		}
		for (int num8 = count; num8 < channels.Count; num8++)
		{
			((IPointOperation)channels[num8]).SampleStride = *(ushort*)((byte*)entry + 6);
		}
	}
}
