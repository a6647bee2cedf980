/*
 * Controls a timer-polled channel whose buffer is sized to the configured data length. The
 * configured offset is stored plus 24, and the board index is clamped to 1..64 and kept as
 * BoardCount. Start stops PollTimer under SyncRoot and marks the channel stopped. Configure stops
 * polling first, reapplies these derived values, then calls SetActive(false).
 */
using System;
using System.Text;
using System.Threading;
using qualelia.IoConfiguration;

internal partial class OffsetBufferChannel : IInterfaceController
{
	protected TechnostringReceiver Host;
	protected string StatusText;
	protected bool HasError;
	protected byte[] Buffer;
	protected int DataLength;
	protected int DataOffset;
	protected int BoardCount;
	protected int SwapMode;
	protected bool Running;
	protected Encoding TextEncoding;
	protected Timer PollTimer;
	protected object SyncRoot;

	public OffsetBufferChannel(TechnostringReceiver host, qualelia.IoConfiguration.CTechnostringInterfaceConfig tsConfig)
	{
		Host = host;
		Buffer       = new byte[tsConfig.DataLength];
		DataLength   = tsConfig.DataLength;
		// A configured offset of 10 is stored as 34.
		DataOffset   = tsConfig.DataOffset + 24;
		BoardCount   = tsConfig.BoardIndex;
		// A board index of 0 becomes 1, and 100 becomes 64.
		BoardCount   = Math.Min(64, Math.Max(1, BoardCount));

		SyncRoot  = new object();
		TextEncoding = Encoding.GetEncoding(1252);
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
		Start();
		// Uses the same derivation as the constructor, so reconfiguring yields the same values.
		DataOffset   = theConnections.DataOffset + 24;
		DataLength   = theConnections.DataLength;
		BoardCount   = theConnections.BoardIndex;
		BoardCount   = Math.Min(64, Math.Max(1, BoardCount));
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
