// The rest of TechnoFrameChannel: the technostring frames a SIMADYN D or TDC board puts into its memory. The
// frame starts with a marker word the board changes with each new frame; the text follows, up to a zero byte
// (byte pairs swapped on a SIMADYN D board), and goes to the receiver as it comes, split there at the terminator.
using System;
using System.Threading;

internal partial class TechnoFrameChannel
{
	/// <summary>Starts polling the board's frame.</summary>
	public virtual void SetActive(bool isContinue)
	{
		if (!Running)
		{
			Running = true;
			HasError = false;
			Marker = 0;
			StatusText = ResourceText.GetString("TextFileRunning");
			PollTimer.Change(100, Timeout.Infinite);
		}
	}

	protected void OnTimer(object state)
	{
		if (!Running)
		{
			return;
		}
		try
		{
			byte[] frame = PdaServer.Instance.ApplyContext.ReadMemory(new ChannelInfo((uint)BoardIndex), 0, Buffer.Length);
			ushort marker = BitConverter.ToUInt16(frame, 0);
			if (marker != Marker)
			{
				Marker = marker;
				Array.Copy(frame, Buffer, Buffer.Length);
				if (IsLegacyMode)
				{
					for (int i = 2; i + 1 < Buffer.Length; i += 2)
					{
						byte b = Buffer[i];
						Buffer[i] = Buffer[i + 1];
						Buffer[i + 1] = b;
					}
				}
				int end = Array.IndexOf(Buffer, (byte)0, 2);
				Host.textToPda(Buffer, 2, (end < 0 ? Buffer.Length : end) - 2, false, false);
			}
			HasError = false;
		}
		catch (Exception ex)
		{
			StatusText = ex.Message;
			HasError = true;
		}
		if (Running)
		{
			PollTimer.Change(100, Timeout.Infinite);
		}
	}
}
