// The receiving end of one technostring: the technostring interfaces (TCP/IP, COM port, OPC, text file,
// board memory) and the formatted record channels hand their characters to it; complete technostrings
// (ended by the interface's terminator, or whole when the source says so) go to the server's TechnoManager,
// which updates the bindings of the technostring's sections.
using System;
using System.Text;
using qualelia.IoConfiguration;

internal class TechnostringReceiver
{
	public CTechnostringConfig cti;

	public Encoding Codec;

	protected StringBuilder pending;

	protected string lastText;

	protected long lastTime;

	protected long messageCount;

	/// <summary>Whether complete technostrings go on to the TechnoManager (not for a diagnosis receiver).</summary>
	public bool Forward = true;

	public TechnostringReceiver(CTechnostringConfig config)
	{
		cti = config;
		Codec = Encoding.Default;
		pending = new StringBuilder();
		lastText = string.Empty;
	}

	/// <summary>The last complete technostring received.</summary>
	public string LastText
	{
		get { lock (pending) { return lastText; } }
	}

	public long LastTime
	{
		get { lock (pending) { return lastTime; } }
	}

	/// <summary>The number of complete technostrings received.</summary>
	public long MessageCount
	{
		get { lock (pending) { return messageCount; } }
	}

	/// <summary>Takes received bytes; complete = the bytes are one whole technostring.</summary>
	public void textToPda(byte[] data, int offset, int count, bool complete, bool lastPart)
	{
		textToPda(Codec.GetString(data, offset, count), complete || lastPart);
	}

	/// <summary>Takes received text; it is split at the terminator, the rest waits for more (or is delivered when complete).</summary>
	public void textToPda(string text, bool complete)
	{
		char terminator = (char)(cti != null && cti.ItfConfig != null ? cti.ItfConfig.Terminator : 0);
		lock (pending)
		{
			foreach (char ch in text)
			{
				if (terminator != '\0' && ch == terminator)
				{
					Deliver(pending.ToString(), TimeBounds.CurrentTicks);
					pending.Length = 0;
				}
				else
				{
					pending.Append(ch);
				}
			}
			if ((complete || terminator == '\0') && pending.Length > 0)
			{
				Deliver(pending.ToString(), TimeBounds.CurrentTicks);
				pending.Length = 0;
			}
		}
	}

	/// <summary>A technostring built by the server itself (formatted record channels), with its time.</summary>
	public void WriteText(string text, bool isLast, long time)
	{
		lock (pending)
		{
			Deliver(text, time != 0L ? time : TimeBounds.CurrentTicks);
		}
	}

	protected void Deliver(string text, long time)
	{
		lastText = text;
		lastTime = time;
		messageCount++;
		PdaServer server = PdaServer.Instance;
		if (Forward && server.TechnoManager != null)
		{
			server.TechnoManager.Receive(cti, text, time);
		}
	}
}
