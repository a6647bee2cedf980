/*
 * The native blocks MemoryMap and MemoryRegion (MemoryMap.cs) own: a CPU message header (1204 bytes)
 * and a block handle (60 bytes) of the driver interface.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 1204)]
internal struct CpuMessageHeader
{
	public int Header;
}

[StructLayout(LayoutKind.Sequential, Size = 60)]
internal struct NativeBlockHandle
{
	public int Header;
}
