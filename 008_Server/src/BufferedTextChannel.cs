/*
 * Manages a timer-polled text channel whose offset, length, board index and swap mode come from
 * the interface configuration. The constructor allocates a fixed buffer, picks code page 1252 for
 * text, and creates PollTimer disabled. Start halts the timer and marks the channel stopped under
 * SyncRoot. Configure calls Start before replacing the settings, then calls SetActive(false).
 */
using System;
using System.Text;
using System.Threading;
using qualelia.IoConfiguration;

internal partial class BufferedTextChannel : IInterfaceController
{
	protected TechnostringReceiver Host;
	protected string StatusText;
	protected bool HasError;
	protected byte[] Buffer;
	protected int DataLength;
	protected int DataOffset;
	protected int BoardIndex;
	protected int SwapMode;
	protected bool Running;
	protected Encoding TextEncoding;
	protected Timer PollTimer;
	protected object SyncRoot;

	public BufferedTextChannel(TechnostringReceiver host, qualelia.IoConfiguration.CTechnostringInterfaceConfig tsConfig)
	{
		Host = host;
		DataLength = tsConfig.DataLength;
		DataOffset = tsConfig.DataOffset;
		BoardIndex = tsConfig.BoardIndex;
		SwapMode = tsConfig.SwapMode;
		// Fixed at 10000 bytes; the configured DataLength does not size it.
		Buffer = new byte[10000];
		SyncRoot = new object();
		TextEncoding = Encoding.GetEncoding(1252);
		// An infinite due time and period keep the timer from firing until Change enables it.
		PollTimer = new Timer(new TimerCallback(OnTimer), null, Timeout.Infinite, Timeout.Infinite);
		Running = false;
		StatusText = ResourceText.GetString("TextFileStopped");
	}

	public virtual void Start()
	{
		using (new LockScope(SyncRoot))
		{
			PollTimer.Change(Timeout.Infinite, Timeout.Infinite);
			Running = false;
			StatusText = ResourceText.GetString("TextFileStopped");
		}
	}

	public virtual bool IsRunning()
	{
		return Running;
	}

	public virtual void Configure(qualelia.IoConfiguration.CTechnostringInterfaceConfig theConnections)
	{
		// Polling is halted before the offset, length, board and swap settings change.
		Start();
		DataOffset = theConnections.DataOffset;
		DataLength = theConnections.DataLength;
		BoardIndex = theConnections.BoardIndex;
		SwapMode = theConnections.SwapMode;
		SetActive(false);
	}

	public virtual string Status
	{
		get { return StatusText; }
	}

	public virtual bool Error
	{
		get { return HasError; }
	}

	public virtual bool UsesRawFrames
	{
		get { return false; }
	}
}
