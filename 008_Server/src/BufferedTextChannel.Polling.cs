// The rest of BufferedTextChannel: a technostring a board keeps in its memory without a counter (ScramNet).
// The DataLength bytes at DataOffset are read every 100 ms (byte pairs swapped with SwapMode 1); whenever they
// differ from the last read, the text (up to a zero byte) goes to the receiver as one whole technostring
// (Start and Poll, which OffsetBufferChannel shares).
using System;
using System.Text;
using System.Threading;

internal partial class BufferedTextChannel
{
	/// <summary>Starts polling the board memory.</summary>
	public virtual void SetActive(bool isContinue)
	{
		using (new LockScope(SyncRoot))
		{
			if (!Running)
			{
				Array.Clear(Buffer, 0, Buffer.Length);
				Start(ref Running, ref HasError, ref StatusText, PollTimer);
			}
		}
	}

	/// <summary>Starts a stopped poll (also OffsetBufferChannel's): no error, status "running", the first read in 100 ms.</summary>
	internal static void Start(ref bool running, ref bool hasError, ref string status, Timer timer)
	{
		running = true;
		hasError = false;
		status = ResourceText.GetString("TextFileRunning");
		timer.Change(100, Timeout.Infinite);
	}

	protected void OnTimer(object state)
	{
		using (new LockScope(SyncRoot))
		{
			if (Running)
			{
				HasError = !Poll(Host, TextEncoding, Buffer, BoardIndex, DataOffset, Math.Min(DataLength, Buffer.Length), SwapMode == 1, ref StatusText);
				PollTimer.Change(100, Timeout.Infinite);
			}
		}
	}

	/// <summary>One poll of a technostring in board memory (also OffsetBufferChannel's): reads length bytes at
	/// offset, swaps byte pairs if asked, and when they differ from buffer sends the text (up to a zero byte)
	/// to host as one whole technostring. False, with the error in status, when the read fails.</summary>
	internal static bool Poll(TechnostringReceiver host, Encoding encoding, byte[] buffer, int board, int offset, int length, bool swap, ref string status)
	{
		try
		{
			byte[] data = PdaServer.Instance.ApplyContext.ReadMemory(new ChannelInfo((uint)board), offset, length);
			if (swap)
			{
				for (int i = 0; i + 1 < length; i += 2)
				{
					byte b = data[i];
					data[i] = data[i + 1];
					data[i + 1] = b;
				}
			}
			bool changed = false;
			for (int i = 0; i < length; i++)
			{
				if (buffer[i] != data[i])
				{
					buffer[i] = data[i];
					changed = true;
				}
			}
			if (changed)
			{
				int end = Array.IndexOf(buffer, (byte)0, 0, length);
				host.textToPda(encoding.GetString(buffer, 0, end < 0 ? length : end), true);
			}
			return true;
		}
		catch (Exception ex)
		{
			status = ex.Message;
			return false;
		}
	}
}
