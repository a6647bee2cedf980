// The rest of DpmsS7Writer: the request/response handshake with the DPMS board's S7 request block, the
// layouts of the request (S7RequestHeader: header, S7OperandEntry: one operand entry) and of the result (S7RequestResult) and the number of
// channels a module requests. The DPMS board is a device that is not here:
// a request is only counted in the control block and no answer ever comes, so waiting for the response
// reports that the board did not reach the expected state.
using System;
using System.Runtime.InteropServices;

internal partial class DpmsS7Writer
{
	/// <summary>Hands the request in the buffer to the board (reserved1 counts the requests).</summary>
	private unsafe void SendRequest()
	{
		this.reserved1++;
		*(int*)ControlBlockBuffer.GetBufferHandle(this.Connection) = this.reserved1;
	}

	/// <summary>Waits until the board answered the last request in the expected state (reserved2 counts the answers).</summary>
	private void WaitForResponse(int expectedState)
	{
		if (this.reserved2 != this.reserved1)
		{
			throw new TimeoutException("DPMS S7: no response (expected state " + expectedState.ToString() + ")");
		}
	}
}

[StructLayout(LayoutKind.Sequential)]
internal struct S7RequestHeader
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct S7OperandEntry
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct S7RequestResult
{
}

internal static class S7RequestModules
{
	/// <summary>The number of channels the module requests: its active digital signals (not on a Dig512 module) and its valid analog signals.</summary>
	public static ushort CountRequestedChannels(this S7Module module)
	{
		int count = module.GetValidAnalogSignals().Length;
		if (module.GetModuleType() != DeviceType.DpmsS7ReqDig512)
		{
			foreach (SignalBase signal in module.Links[0].Digital)
			{
				if (signal.Active)
				{
					count++;
				}
			}
		}
		return (ushort)count;
	}
}
