// The rest of OffsetBufferChannel: a technostring in the data of an EtherNet/IP connection (BoardCount, 1 to 64),
// at DataOffset behind the 24 bytes of the encapsulation header. The DataLength bytes are read every 100 ms;
// whenever they differ from the last read, the text (up to a zero byte) goes to the receiver as one whole technostring
// (BufferedTextChannel.Start and Poll).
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
				Buffer = new byte[DataLength];
				BufferedTextChannel.Start(ref Running, ref HasError, ref StatusText, PollTimer);
			}
		}
	}

	protected void OnTimer(object state)
	{
		using (new LockScope(SyncRoot))
		{
			if (Running)
			{
				HasError = !BufferedTextChannel.Poll(Host, TextEncoding, Buffer, BoardCount, DataOffset, DataLength, false, ref StatusText);
				PollTimer.Change(100, Timeout.Infinite);
			}
		}
	}
}
