// The rest of BufferedTextChannel: a technostring a board keeps in its memory without a counter (ScramNet).
// The DataLength bytes at DataOffset are read every 100 ms (byte pairs swapped with SwapMode 1); whenever they
// differ from the last read, the text (up to a zero byte) goes to the receiver as one whole technostring.
using System;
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
				Running = true;
				HasError = false;
				Array.Clear(Buffer, 0, Buffer.Length);
				StatusText = ResourceText.GetString("TextFileRunning");
				PollTimer.Change(100, Timeout.Infinite);
			}
		}
	}

	protected void OnTimer(object state)
	{
		using (new LockScope(SyncRoot))
		{
			if (!Running)
			{
				return;
			}
			try
			{
				int length = Math.Min(DataLength, Buffer.Length);
				byte[] data = PdaServer.Instance.ApplyContext.ReadMemory(new ChannelInfo((uint)BoardIndex), DataOffset, length);
				if (SwapMode == 1)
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
					if (Buffer[i] != data[i])
					{
						Buffer[i] = data[i];
						changed = true;
					}
				}
				if (changed)
				{
					int end = Array.IndexOf(Buffer, (byte)0, 0, length);
					Host.textToPda(TextEncoding.GetString(Buffer, 0, end < 0 ? length : end), true);
				}
				HasError = false;
			}
			catch (Exception ex)
			{
				StatusText = ex.Message;
				HasError = true;
			}
			PollTimer.Change(100, Timeout.Infinite);
		}
	}
}
