/*
 * Drives a slave by writing binary commands into the request buffer through raw pointers, calling
 * SendRequest and WaitForResponse, and reading the reply from the response buffer. In the 16-byte
 * common header, offset 0 is a size field, offset 4 a command id (1 start, 2 stop, 4 channel
 * configuration) and offset 8 the slave number. Multi-byte fields pass through SwapBytes16 or
 * SwapBytes32. WriteChannelConfig first runs CheckSlave, which sends the stop command and inspects
 * its reply. It then writes one 8-byte operand entry per active signal and maps per-entry result
 * codes back to those signals.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class DpmsS7Writer : IDisposable
{
	public unsafe void SendStartCommand()
	{
		byte* header = (byte*)RequestBuffer.GetBufferHandle(this.Buffer);
		*(ushort*)header = Module1.SwapBytes16(16);
		*(ushort*)(header + 4) = Module1.SwapBytes16(1);
		*(short*)(header + 6) = 0;
		*(short*)(header + 8) = 0;
		this.SendRequest();
		this.WaitForResponse(2);
	}

	public unsafe void SendStopCommand()
	{
		byte* header = (byte*)RequestBuffer.GetBufferHandle(this.Buffer);
		*(ushort*)header = Module1.SwapBytes16(16);
		*(ushort*)(header + 4) = Module1.SwapBytes16(2);
		*(short*)(header + 6) = 0;
		*(short*)(header + 8) = 0;
		this.SendRequest();
		this.WaitForResponse(2);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool WriteChannelConfig(S7Module applicationData, IMessageSink error)
	{
		if (!this.CheckSlave(applicationData, error))
		{
			return false;
		}
		byte* header = (byte*)RequestBuffer.GetBufferHandle(this.Buffer);
		*(ushort*)(header + 4) = Module1.SwapBytes16(4);
		*(short*)(header + 6) = 0;
		*(ushort*)(header + 8) = Module1.SwapBytes16((ushort)applicationData.SlaveNr);
		// The request header follows the common header: timebase at +0, counts at +4 to +10, and
		// entries from +12.
		S7RequestHeader* request = (S7RequestHeader*)(header + 16);
		*(int*)request = (int)Module1.SwapBytes32((uint)(applicationData.Timebase / 10000L));
		S7OperandEntry* entry = (S7OperandEntry*)((byte*)request + 12);
		int digitalCount = 0;
		int analogCount = 0;
		// For DpmsS7ReqDig512 the loop starts at 1, so only analog signals are sent and the
		// digital count stays 0.
		int first = applicationData.GetModuleType() == DeviceType.DpmsS7ReqDig512 ? 1 : 0;
		List<SignalBase> requested = new List<SignalBase>();
		for (int i = first; i < 2; i++)
		{
			SignalBase[] channels;
			if (i == 0)
			{
				channels = applicationData.Links[0].Digital;
			}
			else
			{
				channels = applicationData.GetValidAnalogSignals();
			}
			int count = 0;
			int j = 0;
			while (j < channels.Length)
			{
				SignalBase channel = channels[j];
				if (channel.Active)
				{
					this.WriteOperand((channel as RequestEntry).Operand, entry);
					entry = (S7OperandEntry*)((byte*)entry + 8);
					count++;
					// requested keeps entry order, which is what lets result code k be matched to
					// requested[k] below.
					requested.Add(channel);
				}
				j++;
			}
			if (i == 0)
			{
				digitalCount = count;
			}
			else
			{
				analogCount = count;
			}
		}
		ushort digital = (ushort)digitalCount;
		*(ushort*)((byte*)request + 4) = Module1.SwapBytes16(digital);
		*(ushort*)((byte*)request + 8) = Module1.SwapBytes16(digital);
		ushort analog = (ushort)analogCount;
		*(ushort*)((byte*)request + 6) = Module1.SwapBytes16(analog);
		*(ushort*)((byte*)request + 10) = Module1.SwapBytes16(analog);
		int total = digitalCount + analogCount;
		*(ushort*)header = Module1.SwapBytes16((ushort)(total * 8 + 28));
		this.SendRequest();
		this.WaitForResponse(10);
		byte* response = (byte*)ResponseBuffer.GetBufferHandle(this.SharedMemory);
		// A nonzero value at +8 of the reply is a global error; testing the raw value for zero
		// does not depend on byte order.
		if (*(ushort*)(response + 8) != 0)
		{
			error.Report(qualelia.qualeliaMessageType.Error, GetErrorMessage(Module1.SwapBytes16(*(ushort*)(response + 8))));
			return false;
		}
		S7RequestResult* result = (S7RequestResult*)(response + 16);
		int analogReceived = Module1.SwapBytes16(*(ushort*)((byte*)result + 2));
		// The received count is the digital count at +0 plus the analog count at +2 of the result
		// block; one signed code byte per entry follows from +4.
		int received = Module1.SwapBytes16(*(ushort*)result) + analogReceived;
		if (received != total)
		{
			error.Report(qualelia.qualeliaMessageType.Warning, ResourceText.GetFormatted2("ErrDpmsS7NumberChannelMismatch", total, received));
		}
		bool failed = false;
		sbyte* codes = (sbyte*)((byte*)result + 4);
		int k = 0;
		// Only min(total, received) codes are read, e.g. 5 sent and 3 acknowledged checks the
		// first 3 after the warning.
		while (k < Math.Min(total, received))
		{
			sbyte code = codes[k];
			if (code != 0)
			{
				string text = AnalyzerGroup.GetErrorText(code);
				error.Report(qualelia.qualeliaMessageType.Error, string.Concat(new string[]
				{
					requested[k].Name,
					" : ",
					(requested[k] as RequestEntry).S7OperandName,
					" : ",
					text
				}));
				// All nonzero codes are reported before returning, not just the first.
				failed = true;
			}
			k++;
		}
		if (failed)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The switch is on errorCode − 1, so code 1 maps to case 0 and code 9 to "DB too small". Code
	/// 0 and unlisted codes such as 10 fall through to the unknown text with the original number.
	/// </summary>
	public static string GetErrorMessage(ushort errorCode)
	{
		switch (errorCode - 1)
		{
		case 0:
			return "Error requesting local memory";
		case 1:
			return "Error requesting VPORT memory";
		case 2:
			return "Error reading cycle time";
		case 3:
			return "Error in DB address (<0x80000000)";
		case 4:
			return "Unknown command ID from qualeliaPda";
		case 5:
			return "Block B is not in the expected state";
		case 6:
			return "The cycle time of block B is 0 or larger than the cycle time of block A";
		case 7:
			return "DBT connector is not or incorrectly connected";
		case 8:
			return "DB too small (< 2112 bytes)";
		case 11:
			return "The number of requested signals is too large (> 512)";
		case 14:
			return "Unsupported data channel type";
		case 15:
			return "Unknown data channel type";
		case 16:
			return "Block B hasn't reported itself";
		case 17:
			return "No valid signals requested";
		case 19:
			return "Error reading own BGT name";
		case 20:
			return "Error reading own PN name";
		case 31:
			return "Error in command order";
		case 33:
			return "Addressbook buffer is full";
		case 34:
			return "Error in function call";
		case 35:
			return "Error in addressbook structure";
		case 39:
			return "Error in function sda_afpi_fp_name";
		case 40:
			return "Error in function sda_afpi_fb_anzahl_in_fp";
		case 41:
			return "Error in function sda_afpi_fp_handle_nach_fb_nr";
		case 42:
			return "Error in function sda_afpi_fb_name";
		case 43:
			return "Error in function sda_afpi_fbk_anzahl";
		case 44:
			return "Error in function sda_afpi_fbk_name";
		case 45:
			return "Error in function sda_afpi_fbk_kbs";
		default:
			break;
		}
		return "Unknown global error (" + errorCode + ")";
	}

	/// <summary>
	/// Fills one 8-byte entry: data type index, variable type from S7Tables.OperandTypes, bit index
	/// clamped to at least 0, a zero byte, then two 16-bit offset fields.
	/// </summary>
	private unsafe void WriteOperand(S7Operand dbOperand, S7OperandEntry* entry)
	{
		byte* v = (byte*)entry;
		*(sbyte*)v = (sbyte)dbOperand.GetDataTypeIndex();
		*(sbyte*)(v + 1) = (sbyte)S7Tables.OperandTypes[dbOperand.GetOperandTypeIndex()].varType;
		*(sbyte*)(v + 2) = (sbyte)Math.Max(0, dbOperand.GetBitIndex());
		*(sbyte*)(v + 3) = 0;
		// Operand types with a parent carry two offsets; others write 0 in the first field and
		// their single offset in the second.
		if (S7Tables.OperandTypes[dbOperand.GetOperandTypeIndex()].parent != null)
		{
			*(ushort*)(v + 4) = Module1.SwapBytes16((ushort)dbOperand.GetOffset(0));
			*(ushort*)(v + 6) = Module1.SwapBytes16((ushort)dbOperand.GetOffset(1));
			return;
		}
		*(short*)(v + 4) = 0;
		*(ushort*)(v + 6) = Module1.SwapBytes16((ushort)dbOperand.GetOffset(0));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	private unsafe bool CheckSlave(S7Module applicationData, IMessageSink error)
	{
		this.SendStopCommand();
		byte* ptr = (byte*)ResponseBuffer.GetBufferHandle(this.SharedMemory) + 16;
		// The fields checked here are at +24, +28 and +32 past the 16-byte header; a zero at +24
		// skips all checks.
		if (*(ushort*)(ptr + 24) > 0)
		{
			// A slave number of 0 in the reply is accepted without comparing it to SlaveNr.
			if (*(ushort*)(ptr + 28) == 0)
			{
				return true;
			}
			if (Module1.SwapBytes16(*(ushort*)(ptr + 28)) != applicationData.SlaveNr)
			{
				error.Report(qualelia.qualeliaMessageType.Error, ResourceText.GetFormatted2("DpmsS7SlaveNrMismatch", Module1.SwapBytes16(*(ushort*)(ptr + 28)), applicationData.SlaveNr));
				return false;
			}
			ushort available = Module1.SwapBytes16(*(ushort*)(ptr + 32));
			ushort requested = applicationData.CountRequestedChannels();
			// Fails when more channels are requested than the value at +32, e.g. 300 requested
			// against 256.
			if (requested > available)
			{
				error.Report(qualelia.qualeliaMessageType.Error, ResourceText.GetFormatted2("DpmsS7NotEnoughSpace", requested, available));
				return false;
			}
		}
		return true;
	}

	public void ResetState()
	{
	}

	/// <summary>
	/// Nested finally blocks dispose each of the three buffers even if an earlier Dispose throws;
	/// the order is response buffer, request buffer, then connection.
	/// </summary>
	protected virtual void Dispose5([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			try
			{
				((IDisposable)this.SharedMemory).Dispose();
			}
			finally
			{
				try
				{
					((IDisposable)this.Buffer).Dispose();
				}
				finally
				{
					((IDisposable)this.Connection).Dispose();
				}
			}
		}
	}

	public void Dispose()
	{
		this.Dispose5(true);
		GC.SuppressFinalize(this);
	}

	public readonly ControlBlockBuffer Connection;

	public readonly RequestBuffer Buffer;

	public readonly ResponseBuffer SharedMemory;

	private int reserved1;

	private int reserved2;

	private int reserved3;
}
