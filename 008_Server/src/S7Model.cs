// The S7 analyzer model and the rest of the S7 analyzers and test dispatchers. The S7 PLCs are reached through
// the AGLink communication library and its boards (LPBRead/LPBHARDWARE), which are devices that are not here:
// every connection test and read reports the library's "no connection" error.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using qualelia;

/// <summary>An S7 device module of the configuration.</summary>
internal interface S7DeviceModule
{
	int GetDeviceNr();

	int GetHardwareNr();

	string GetName();

	SignalLink[] GetModules();
}

/// <summary>One read request of the AGLink multi-variable read.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct RawRequest
{
	public short Area;
	public short Type;
	public short Count;
	public short Address0;
	public short Address1;
	public short Result;
	public short Reserved;
	public int Offset;
}

/// <summary>The connection settings of an S7 test (FM458 or DPMS S7).</summary>
internal class S7Config
{
	public int DeviceNr;
	public int PlcNr;
	public int Rack;
	public int Slot;
	public string Destination = string.Empty;
}

/// <summary>The AGLink read functions (no AGLink board on this machine).</summary>
internal static unsafe class LPBHARDWARE
{
	public const int ErrNoConnection = -1;

	public static int ReadMultiVarReq(int deviceNr, int hardwareNr, RawRequest* requests, int count, int timeout)
	{
		return ErrNoConnection;
	}
}

/// <summary>The AGLink cycle bookkeeping of a device.</summary>
internal static class LPBRead
{
	private static readonly Dictionary<int, int> statusCounters = new Dictionary<int, int>();

	public static void SetWriteStart(int deviceNr, int plcNr, int value)
	{
	}

	public static void IncStatusCounter(int deviceNr, int step)
	{
		lock (statusCounters)
		{
			int count;
			statusCounters.TryGetValue(deviceNr, out count);
			statusCounters[deviceNr] = count + step;
		}
	}

	public static void UpdateCycleTime(int deviceNr, int cycles)
	{
	}

	public static void WaitWriteInterval(int deviceNr)
	{
	}
}

internal partial class AnalyzerGroup
{
	/// <summary>Text of an AGLink error code.</summary>
	public static string GetErrorText(int code)
	{
		return code == LPBHARDWARE.ErrNoConnection ? ResourceText.GetString("AglinkNoConnection") : ResourceText.GetFormatted1("AglinkErrorCode", code);
	}

	private void DisconnectWorker(object state)
	{
		S7AnaArgs args = state as S7AnaArgs;
		if (args != null)
		{
			HandleDisconnect(args.DeviceNr, 0, false, true);
		}
	}

	private void ConfigureDevice(int deviceNr, object connection)
	{
	}

	private void TestConnection(int deviceNr, int plcNr, int rack, int slot, IQualeliaCallback callback, string destination)
	{
		throw new Exception(ResourceText.GetFormatted3("AglinkError", LPBHARDWARE.ErrNoConnection.ToString(), GetErrorText(LPBHARDWARE.ErrNoConnection), destination));
	}
}

internal partial class S7Analyzer
{
	/// <summary>Reads the requests every cycle until stopped.</summary>
	private unsafe void Run()
	{
		while (!stopping)
		{
			if (!ExecuteRequests(bufferStart, new ValidationLog(null)))
			{
				readErrors++;
			}
			wakeEvent.WaitOne(100);
		}
	}
}

internal partial class DataRequest
{
	/// <summary>Takes the result of the read into the operand's error text.</summary>
	public unsafe void Update()
	{
		if (Request != null && Request->Result != 0)
		{
			operand.ErrorMsg = AnalyzerGroup.GetErrorText(Request->Result);
		}
	}
}

internal partial class DeviceTestDispatcher
{
	private void ValidateConfig(S7Config config)
	{
		if (config == null)
		{
			throw new ArgumentException(ResourceText.GetString("ErrInvalidS7Config"));
		}
	}

	private void TestConnection(S7Config config, IQualeliaCallback callback)
	{
		ThrowAglinkError(LPBHARDWARE.ErrNoConnection, config.Destination);
	}

	private void RunS7Test(object state)
	{
		RunFm458Test(state);
	}

	private void CreateAddressbook(object state)
	{
		CFCCreateAddressbookArgs args = state as CFCCreateAddressbookArgs;
		if (args != null && args.Progress != null)
		{
			try
			{
				ThrowAglinkError(LPBHARDWARE.ErrNoConnection, "addressbook");
			}
			catch (Exception ex)
			{
				args.Progress.Completed(ex);
			}
		}
	}
}

internal partial class DpmsS7TestDispatcher
{
	private void ValidateConfig(S7Config config)
	{
		if (config == null)
		{
			throw new ArgumentException(ResourceText.GetString("ErrInvalidS7Config"));
		}
	}

	private void TestConnection(S7Config config, IQualeliaCallback callback)
	{
		ThrowAglinkError(LPBHARDWARE.ErrNoConnection, config.Destination);
	}

	private void RunS7Check(object state)
	{
		RunDpmsS7Test(state);
	}
}
