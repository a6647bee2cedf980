// The CP1616 (PROFINET IO base) entry points of the kernel driver and the driver's shared-memory setup,
// written from their callers. The driver and its cards are a device that is not here: this is a plain
// stand-in that lets the code run. No card answers, so opening a controller fails with the driver's
// "CpIndex is wrong, probably driver is not loaded" status (266).
using System;
using System.Runtime.InteropServices;

internal static unsafe partial class NativeMethods
{
	/// <summary>Status of the IO base interface: no card / driver not loaded.</summary>
	private const uint NoCard = 266u;

	private static IntPtr driverMemory;

	private static int driverMemorySize;

	public static uint ibase_open(int cpIndex, out uint handle)
	{
		handle = 0u;
		return NoCard;
	}

	public static uint ibase_eco_open(int cpIndex, out uint handle)
	{
		handle = 0u;
		return NoCard;
	}

	public static uint ibase_set_opmode(uint handle, CloseMode mode)
	{
		return handle == 0u ? NoCard : 0u;
	}

	public static uint ibase_eco_set_opmode(uint handle, LegacyCloseMode mode)
	{
		return handle == 0u ? NoCard : 0u;
	}

	public static uint ibase_close(uint handle, bool restart)
	{
		return handle == 0u ? NoCard : 0u;
	}

	public static uint ibase_eco_close(uint handle, bool restart)
	{
		return handle == 0u ? NoCard : 0u;
	}

	/// <summary>Hands the shared memory of the IO configuration to the driver.</summary>
	public static void ConfigureDriver(IntPtr baseAddress, int size)
	{
		driverMemory = baseAddress;
		driverMemorySize = size;
	}

	/// <summary>Takes the shared memory back from the driver.</summary>
	public static void ReleaseDriver()
	{
		driverMemory = IntPtr.Zero;
		driverMemorySize = 0;
	}
}

/// <summary>Operating modes of a CP1616 controller.</summary>
internal enum CloseMode
{
	Offline = 0,
	Clear = 1,
	Operate = 2
}

/// <summary>Operating modes of a CP1616 controller on the eco interface.</summary>
internal enum LegacyCloseMode
{
	Offline = 0,
	Clear = 1,
	Operate = 2
}

/// <summary>The configuration block a CP1616 card returns: status, size of the record set, the records.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct FB2_GLOBAL_KBS
{
	public uint status;
	public uint size;
	public fixed byte fb_set[4];
}

/// <summary>One record of a CP1616 configuration block.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SlotRecord
{
	public int FBNR;
	public int FBNRIP;
	public int FBLAENGE;
	public int SELECT;
	public int EINGDRIP;
	public int AUSGDRIP;
	public int NQADDR;
	public int STATION;
	public int APINUM;
	public int REDUZALG;
	public int PHASE;
	public int ABGRTE;
	public int PNNR;
	public int DAPNR;
	public int UDAPNR;
}

/// <summary>One record of a configuration block of the eco interface (16-bit fields).</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct LegacySlotRecord
{
	public ushort FBNR;
	public ushort FBNRIP;
	public ushort FBLAENGE;
	public ushort SELECT;
	public ushort EINGDRIP;
	public int AUSGDRIP;
	public int NQADDR;
	public ushort STATION;
	public ushort APINUM;
	public ushort REDUZALG;
	public ushort PHASE;
	public ushort ABGRTE;
	public ushort PNNR;
	public ushort DAPNR;
	public ushort UDAPNR;
}
