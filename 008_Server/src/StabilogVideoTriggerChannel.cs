/*
 * Describes video sequences and a channel that records them into a recording file. The constructor
 * builds the channel header text and locates the camera synchronization channel and the start
 * trigger. Unless stopping is unconditional it also locates a stop trigger, and it throws if any
 * of these is missing. Sequences buffers sequences until SetPosition protects every one, marks the
 * channel as closing and empties the list. SetMode writes the header with a placeholder
 * channel_offset line and remembers where that line starts, so WriteChannelOffset can later seek
 * back and overwrite it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using qualelia;
using qualelia.Logging;
using qualelia.Server.Archiver;

internal class VideoSequenceInfo
{
	public long StartFileTime;
	public long StartVideoTimeCode;
	public long StopFileTime;
	public long StopVideoTimeCode;
	public string Name;
	public long SequenceMarker;

	/// <summary>
	/// All four times and the marker start at the same timestamp, which gives a zero-length
	/// sequence.
	/// </summary>
	public VideoSequenceInfo(long timeStamp)
	{
		StartFileTime = timeStamp;
		StartVideoTimeCode = timeStamp;
		StopFileTime = timeStamp;
		StopVideoTimeCode = timeStamp;
		Name = string.Empty;
		SequenceMarker = timeStamp;
	}
	public VideoSequenceInfo(VideoSequenceInfo rhsEvent)
	{
		StartFileTime = rhsEvent.StartFileTime;
		StartVideoTimeCode = rhsEvent.StartVideoTimeCode;
		StopFileTime = rhsEvent.StopFileTime;
		StopVideoTimeCode = rhsEvent.StopVideoTimeCode;
		Name = rhsEvent.Name;
		SequenceMarker = rhsEvent.SequenceMarker;
	}
	public VideoSequenceInfo(long startTime, long stopTime)
	{
		StartFileTime = startTime;
		StopFileTime = stopTime;
		StartVideoTimeCode = startTime;
		StopVideoTimeCode = stopTime;
		Name = string.Empty;
		SequenceMarker = stopTime;
	}
	public override string ToString()
	{
		// File times are shown divided by 10 and timecodes as stored, so a StartFileTime of
		// 1234560 prints as 123456.
		return string.Format("Name: {0}\r\nStartVideoTimeCode: {1}\r\nStopVideoTimeCode: {2}\r\nStartFileTime: {3}\r\nStopFileTime: {4}", Name, StartVideoTimeCode, StopVideoTimeCode, StartFileTime/10, StopFileTime/10);
	}
}

internal partial class VideoTriggerChannel : ITransportControl
{
	protected RecordingFile Context;
	protected VideoTriggerChannelConfiguration Configuration;
	protected long CurrentTime;
	protected long Elapsed;
	protected IChannelIterator CameraCursor;
	protected bool IsClosing;
	protected long StartTime;
	protected string CameraHeader;
	protected StreamPosition FileMarker;
	protected int ChannelOffset;
	protected LinkedList<VideoSequenceInfo> Sequences;
	protected ThresholdTrigger StartTrigger;
	protected ThresholdTrigger StopTrigger;
	protected SampleBuffer StartTracker;
	protected SampleBuffer StopTracker;
	protected TriggerPhase State;
	protected VideoSequenceInfo CurrentSequence;
	protected string ShortName;
	protected string CameraCode;

	public VideoTriggerChannel(RecordingFile context, VideoTriggerChannelConfiguration configuration, IoConfig boards, ChannelList channels)
	{
		Context = context;
		Configuration = configuration;
		StringBuilder header = new StringBuilder();
		header.AppendFormat("beginchannel:{0}\r\n", FileChannel.EncodeSignalId(Configuration.Id));
		header.AppendFormat("name:{0}\r\n", Configuration.Name);
		header.Append("digchannel:\r\n");
		header.Append("$PDA_Typ:video\r\n");

		// The camera signal is on this channel's own module, at the configured camera index.
		SignalId cameraId = new SignalId((int)configuration.Id.ModuleNr, Configuration.CameraIndex, false);
		CameraChannel camera = boards.FindSignal(cameraId) as CameraChannel;
		// If the board signal is not a CameraChannel, the cursor stays null and the constructor
		// throws.
		CameraCursor = camera != null ? channels.FindChannel(cameraId) : null;
		if (CameraCursor == null)
			throw new Exception("Invalid camera synchronization signal for " + Configuration.Name);

		header.AppendFormat("$PDA_Camera:{0}\r\n", camera.Camera);
		// Timebase is divided by 1e7, so 400000 is written as 0.04 in the recording file's number
		// format.
		float timeBase = camera.Timebase / 1e7f;
		header.AppendFormat("$PDA_Tbase:{0}\r\n", timeBase.ToString(RecordingFile.numberFormat));
		CameraHeader = header.ToString();
		CameraCode = camera.Camera;

		IChannelIterator startCursor = channels.FindChannel(Configuration.StartTrigger.TriggerSignal);
		if (startCursor == null)
			throw new Exception("Invalid start trigger signal for " + Configuration.Name);
		StartTrigger = new ThresholdTrigger(Configuration.StartTrigger.Type, Configuration.StartTrigger.Level, startCursor);
		StartTracker = new SampleBuffer();

		// With an unconditional stop both stop fields stay null, so any code that uses them must
		// check for null.
		if (Configuration.UnconditionalStop)
		{
			StopTrigger = null;
			StopTracker = null;
		}
		else
		{
			IChannelIterator stopCursor = channels.FindChannel(Configuration.StopTrigger.TriggerSignal);
			if (stopCursor == null)
				throw new Exception("Invalid stop trigger signal for " + Configuration.Name);
			StopTrigger = new ThresholdTrigger(Configuration.StopTrigger.Type, Configuration.StopTrigger.Level, stopCursor);
			StopTracker = new SampleBuffer();
		}

		IsClosing = false;
		Sequences = new LinkedList<VideoSequenceInfo>();
		CurrentSequence = null;
		StartTime = 0;
		State = TriggerPhase.Idle;
		Elapsed = 0;
		ShortName = Configuration.Name + "_";
		// Keeps ShortName at most 20 chars: a 25-char name gives its first 19 chars plus an
		// underscore.
		if (ShortName.Length > 20)
			ShortName = ShortName.Substring(0, 19) + "_";
	}

	public virtual void Reset()
	{
		Sequences.Clear();
		IsClosing = false;
		// -1 means no offset is known yet; SetMode then writes 0 in the placeholder.
		ChannelOffset = -1;
		StartTime = 0;
	}

	public virtual void Start()
	{
	}

	public virtual void Stop()
	{
		VideoSequenceInfo current = CurrentSequence;
		if (current == null)
		{
			// With no open sequence, a zero-length one at CurrentTime is added.
			AddSequence(new VideoSequenceInfo(CurrentTime));
		}
		else
		{
			// The copy is taken before CloseSequence, so the new current sequence keeps the values
			// it held before closing.
			VideoSequenceInfo next = new VideoSequenceInfo(current);
			long time = CurrentTime;
			CloseSequence(ref time);
			CurrentSequence = next;
		}
	}

	public virtual void SetPosition(long position)
	{
		IsClosing = true;
		foreach (VideoSequenceInfo sequence in Sequences)
			ProtectSequence(sequence);
		Sequences.Clear();
	}

	public virtual void SetMode(SeekMode mode)
	{
		TextStreamWriter writer = Context.textOut;
		if (mode == SeekMode.FromStart)
		{
			writer.WriteFormatted(CameraHeader);
			// Records the stream position just before the channel_offset line, cast to int;
			// WriteChannelOffset seeks back here.
			FileMarker.Value = (int)Context.stream.Position;
			int offset = ChannelOffset >= 0 ? ChannelOffset : 0;
			writer.WriteFormatted("channel_offset:{0}\r\n", FileChannel.EncodeOffset(offset));
			writer.WriteFormatted("endchannel:\r\n");
		}
	}

	public virtual void SetOffset(long offset)
	{
		CurrentTime = offset;
	}

	protected void WriteChannelOffset(int offset)
	{
		// Overwrites in place, so the file stays well formed only if EncodeOffset gives text as
		// long as the placeholder.
		Context.stream.Seek(FileMarker.Value, SeekOrigin.Begin);
		Context.textOut.WriteFormatted("channel_offset:{0}\r\n", FileChannel.EncodeOffset(offset));
		Context.stream.Flush();
	}

	protected void LogProtectResult(int errorCode, string returnedName, object state)
	{
		// state must be a VideoSequenceInfo or the cast throws. The method only logs: a nonzero
		// error code as eight hex digits (255 prints as 000000FF), otherwise a name mismatch.
		VideoSequenceInfo sequence = (VideoSequenceInfo)state;
		if (errorCode != 0)
			qualeliaLogger.DebugFormat("Error code 0x{0} when protecting video sequence: {1} ", errorCode.ToString("X8"), sequence.Name);
		else if (returnedName != sequence.Name)
			qualeliaLogger.DebugFormat("ERROR: Videoserver returned {0} as name for sequence {1}", returnedName, sequence.Name);
	}

	protected struct StreamPosition
	{
		public int Value;
	}

	protected enum TriggerPhase
	{
		Protecting = 3,
		Armed = 2,
		Idle = 1,
	}
}
