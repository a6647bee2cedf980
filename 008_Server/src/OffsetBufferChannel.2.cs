// The rest of OffsetBufferChannel: a technostring in the data of an EtherNet/IP connection (BoardCount, 1 to 64),
// at DataOffset behind the 24 bytes of the encapsulation header. The DataLength bytes are read every 100 ms;
// whenever they differ from the last read, the text (up to a zero byte) goes to the receiver as one whole technostring.
using System;
using System.Threading;

internal partial class OffsetBufferChannel
{
	/// <summary>Starts polling the connection's data.</summary>
	public virtual void SetActive(bool isContinue)
	{
		using (new LockScope(SyncRoot))
		{
			if (!Running)
			{
				Running = true;
				HasError = false;
				Buffer = new byte[DataLength];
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
				byte[] data = PdaServer.Instance.ApplyContext.ReadMemory(new ChannelInfo((uint)BoardCount), DataOffset, DataLength);
				bool changed = false;
				for (int i = 0; i < DataLength; i++)
				{
					if (Buffer[i] != data[i])
					{
						Buffer[i] = data[i];
						changed = true;
					}
				}
				if (changed)
				{
					int end = Array.IndexOf(Buffer, (byte)0);
					Host.textToPda(TextEncoding.GetString(Buffer, 0, end < 0 ? DataLength : end), true);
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
