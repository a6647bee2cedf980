// The CP1616 device entries of the module globals (written from their callers): card memory, card reset
// and the device handles of PROFINET devices. The cards are a device that is not here: no card memory is
// mapped, and a device handle is never opened.
using System;

internal static unsafe partial class Module1
{
	/// <summary>The memory region of card cp (1-based); none without a card.</summary>
	public static IntPtr GetCardMemory(int cp, int region)
	{
		return IntPtr.Zero;
	}

	/// <summary>Resets card cp (1-based).</summary>
	public static void ResetCard(int cp)
	{
		CpLog.Info("Reset of CP1616 {0} requested: no card present", cp);
	}

	/// <summary>Sets the local state of the inputs of a device.</summary>
	public static uint SetInputState(uint deviceHandle, int address, LocalIoState state)
	{
		return deviceHandle == 0xFFFFFFFFu ? 513u : 0u;
	}

	/// <summary>Sets the local state of the outputs of a device.</summary>
	public static uint SetOutputState(uint deviceHandle, int address, LocalIoState state)
	{
		return deviceHandle == 0xFFFFFFFFu ? 513u : 0u;
	}

	/// <summary>Closes a device handle.</summary>
	public static uint CloseDevice(uint deviceHandle)
	{
		return 0u;
	}
}

/// <summary>The local IO state a PROFINET device's data is written with.</summary>
internal enum LocalIoState
{
	Good = 0,
	Clear = 1
}
