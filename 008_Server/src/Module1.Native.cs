// The module globals of the server (the native driver entry points and byte-order helpers), which were
// missing from this part. The driver itself is a device: it runs on the hardware stand-in (qualeliaHW).
using System;
using System.Runtime.InteropServices;

internal static unsafe partial class Module1
{
	private static IntPtr driverName;

	public static bool IsServer;

	/// <summary>Prepares the driver interface of this process.</summary>
	public static void Initialize()
	{
		if (driverName == IntPtr.Zero)
		{
			driverName = Marshal.StringToHGlobalAnsi("qualeliaHW");
		}
	}

	public static sbyte* GetDriverName()
	{
		Initialize();
		return (sbyte*)driverName;
	}

	/// <summary>Releases a mapping of the licence block.</summary>
	public static void ReleaseMapping(void* mapping)
	{
		qualeliaHW.Dongle.ReleaseBlock(new IntPtr(mapping));
	}

	/// <summary>Swaps the byte order of a 16-bit value (network/PLC order).</summary>
	public static ushort SwapBytes16(ushort value)
	{
		return (ushort)((value >> 8) | (value << 8));
	}

	/// <summary>Swaps the byte order of a 32-bit value.</summary>
	public static uint SwapBytes32(uint value)
	{
		return (value >> 24) | ((value >> 8) & 0xFF00u) | ((value << 8) & 0xFF0000u) | (value << 24);
	}
}
