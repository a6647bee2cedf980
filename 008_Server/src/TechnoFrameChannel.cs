/*
 * Controls a timer-polled interface that works on raw frames, with a 512-byte buffer and a legacy
 * flag set when the interface type is Simadyn_D. The constructor leaves PollTimer disabled. Start
 * stops the timer and marks the channel stopped, without a lock. Configure calls Start, rereads
 * the board index and legacy flag, then calls SetActive(false).
 */
using System;
using System.Threading;
using qualelia.IoConfiguration;

internal partial class TechnoFrameChannel : IInterfaceController
{
	protected TechnostringReceiver Host;
	protected string StatusText;
	protected bool HasError;
	protected bool IsLegacyMode;
	protected int BoardIndex;
	protected byte[] Buffer;
	protected bool Running;
	protected bool IsPaused;
	protected ushort Marker;
	protected Timer PollTimer;

	public TechnoFrameChannel(TechnostringReceiver host, qualelia.IoConfiguration.CTechnostringInterfaceConfig tsConfig)
	{
		Host = host;
		BoardIndex = tsConfig.BoardIndex;
		IsLegacyMode = tsConfig.ItfType == TechnostringInterfaceType.Simadyn_D;
		Buffer = new byte[512];
		PollTimer = new Timer(new TimerCallback(OnTimer), null, Timeout.Infinite, Timeout.Infinite);
		Running = false;
		StatusText = ResourceText.GetString("TextFileStopped");
	}

	public virtual void Start()
	{
		PollTimer.Change(Timeout.Infinite, Timeout.Infinite);
		Running = false;
		StatusText = ResourceText.GetString("TextFileStopped");
	}

	public virtual bool IsRunning()
	{
		return Running;
	}

	public virtual void Configure(qualelia.IoConfiguration.CTechnostringInterfaceConfig theConnections)
	{
		Start();
		BoardIndex = theConnections.BoardIndex;
		// Re-derived on every Configure, so changing the interface type switches the mode.
		IsLegacyMode = theConnections.ItfType == TechnostringInterfaceType.Simadyn_D;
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
		get { return true; }
	}
}
