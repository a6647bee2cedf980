// The native IO map the IoMapBuilder fills (written from its calls): the map's header with its entries
// and the driver call that adds an entry. The IO map belongs to the kernel driver, a device that is not
// here: this stand-in keeps the map in a native block of the driver context (ApplyContext.Header).
using System;
using System.Runtime.InteropServices;

/// <summary>Header of the IO map: entry count, record size, buffer and cycle time (ms); the entries follow at 48.</summary>
[StructLayout(LayoutKind.Explicit, Size = 48)]
internal struct MemoryHeader
{
	public const int MaxEntries = 1024;

	public const int Size = 48 + MaxEntries * 30;

	[FieldOffset(0)]
	public short Count;

	[FieldOffset(10)]
	public int RecordSize;

	[FieldOffset(14)]
	public int BufferTime;

	[FieldOffset(18)]
	public int CycleTime;

	/// <summary>One entry of the IO map: a range of a board region copied into the record.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 30)]
	public struct Entry
	{
		[FieldOffset(0)]
		public ushort Region;

		[FieldOffset(2)]
		public uint Offset;

		[FieldOffset(6)]
		public ushort Length;

		[FieldOffset(8)]
		public ushort Flags;

		[FieldOffset(10)]
		public uint Index;

		[FieldOffset(14)]
		public uint IoState;

		[FieldOffset(18)]
		public uint IoFormat;

		[FieldOffset(22)]
		public uint Swap;

		[FieldOffset(26)]
		public uint HardwareSwap;
	}
}

internal static unsafe partial class NativeMethods
{
	/// <summary>Appends an entry to the IO map; false when the map is full.</summary>
	public static bool AddMapEntry(MemoryHeader* header, ushort region, uint offset, ushort length, ushort flags, uint index, uint ioState, uint ioFormat, uint swap, uint hardwareSwap)
	{
		if (header->Count >= MemoryHeader.MaxEntries)
		{
			return false;
		}
		MemoryHeader.Entry* entry = (MemoryHeader.Entry*)((byte*)header + 48 + header->Count * 30);
		entry->Region = region;
		entry->Offset = offset;
		entry->Length = length;
		entry->Flags = flags;
		entry->Index = index;
		entry->IoState = ioState;
		entry->IoFormat = ioFormat;
		entry->Swap = swap;
		entry->HardwareSwap = hardwareSwap;
		header->Count++;
		header->RecordSize += length;
		return true;
	}
}

/// <summary>The IO map has no room for another entry (the message is a resource name).</summary>
internal class ToManyIoMapEntriesException : Exception
{
	public ToManyIoMapEntriesException(string resourceName) : base(ResourceText.GetString(resourceName))
	{
	}
}

internal static class InterfaceSwapExtensions
{
	/// <summary>Whether the board swaps the byte order itself (no board here: none does).</summary>
	public static bool SwapsInHardware(this InterfaceNode board)
	{
		return false;
	}
}
