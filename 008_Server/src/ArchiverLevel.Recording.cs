// The recording side of an archive level that was missing from this part: the level's files with one channel
// per archived signal (read from the signal store, filtered by the signal's profile), the start and stop
// triggers, the change to the next file after the maximum record time and the cleanup of old files.
using System;
using System.Collections.Generic;
using System.IO;
using qualelia;
using qualelia.Logging;
using qualelia.Server.Archiver;

internal partial class ArchiverLevel
{
	protected IoConfig boards;
	protected SignalStore signalStore;
	protected ArchiverConfiguration archiverConfig;
	protected long recordStart;

	/// <summary>Creates the level's writers on the acquired signals; an unconditional level starts its file at once.</summary>
	public void Prepare(IoConfig ioConfig, SignalStore store, ArchiverConfiguration config)
	{
		boards = ioConfig;
		signalStore = store;
		archiverConfig = config;
		if (!isRunning)
		{
			return;
		}
		for (int i = 0; i < writers.Length; i++)
		{
			writers[i] = new ArchiveBase(this);
			writers[i].Target = CreateFile();
		}
		currentDirectory = levelConfig.FileConfig.BaseDirectory;
		writers[0].FirstX = TimeBounds.End;
		if (levelConfig.UnconditionalStart)
		{
			Trigger(true);
		}
		else
		{
			PrimaryStream = new SampleBuffer();
			PrimaryTarget = CreateTrigger(levelConfig.StartTrigger);
		}
		if (!levelConfig.UnconditionalStop)
		{
			SecondaryStream = new SampleBuffer();
			SecondaryTarget = CreateTrigger(levelConfig.StopTrigger);
		}
	}

	/// <summary>A periodic trigger, a trigger pool (a trigger module's signals), or a signal trigger (the value of the trigger signal crossing the level); null for the other trigger kinds.</summary>
	protected IEventSink CreateTrigger(TriggerConfiguration trigger)
	{
		if (trigger != null && trigger.UsePeriodicTrigger)
		{
			return new PeriodicTrigger(trigger, false, 0);
		}
		if (trigger != null && trigger.UseTriggerPool)
		{
			ChannelList channels = new ChannelList();
			foreach (SignalId id in trigger.TriggerPool.Signals)
			{
				channels.Add(new StoreCursor(id, signalStore, signalStore.Register(id, this)));
			}
			return new TriggerScanner(trigger.TriggerPool, boards, channels);
		}
		if (trigger == null || trigger.UseTechno)
		{
			return null;
		}
		return new ThresholdTrigger(trigger.Type, trigger.Level, new StoreCursor(trigger.TriggerSignal, signalStore, signalStore.Register(trigger.TriggerSignal, this)));
	}

	protected RecordingFile CreateFile()
	{
		RecordingFile file = new RecordingFile(this, null);
		file.SetTextValues(levelConfig.FileConfig);
		foreach (ArchiverSignal signal in levelConfig.Signals)
		{
			SignalBase item = boards.FindSignal(signal.SignalId);
			if (item == null)
			{
				continue;
			}
			IChannelIterator reader = new StoreCursor(signal.SignalId, signalStore, signalStore.Register(signal.SignalId, this));
			Profile profile = signal.Profile;
			if (profile == null && archiverConfig != null && levelConfig.DefaultProfileIndex >= 0 && levelConfig.DefaultProfileIndex < archiverConfig.Profiles.Count)
			{
				profile = (Profile)archiverConfig.Profiles[levelConfig.DefaultProfileIndex];
			}
			if (profile != null)
			{
				reader = FilterCursor.CreateFilter(profile, reader);
			}
			file.AddSignalChannel(signal, item, reader);
		}
		return file;
	}

	/// <summary>A start trigger opens a file and records into it; a stop trigger closes the file.</summary>
	public void Trigger(bool start)
	{
		Trigger(start, TimeBounds.End);
	}

	protected void Trigger(bool start, long position)
	{
		if (!isRunning)
		{
			return;
		}
		ArchiveBase writer = writers[0];
		if (start)
		{
			if (writer.IsEnabled)
			{
				return;
			}
			writer.Target.Open(position);
			writer.Target.SetBasePosition(position);
			writer.Target.Record();
			writer.Target.ResumeAll();
			writer.FirstX = position;
			writer.LastX = position;
			recordStart = position;
			writer.IsEnabled = true;
			isPaused = false;
		}
		else if (writer.IsEnabled)
		{
			writer.Process();
			writer.IsEnabled = false;
			writer.Target.Close();
			writer.FirstX = position;
			Cleanup();
		}
	}

	/// <summary>One cycle of the level: writes what was acquired, and after the maximum record time goes on in the next file.</summary>
	public void Cycle()
	{
		if (!isRunning || writers[0] == null)
		{
			return;
		}
		long now = TimeBounds.End;
		RunCycle();
		ArchiveBase writer = writers[0];
		if (!writer.IsEnabled && PrimaryStream != null)
		{
			if (PrimaryStream.HasSampleAtOrAfter(writer.FirstX))
			{
				Trigger(true, PrimaryStream.TakeAtOrAfter(writer.FirstX).Time);
			}
			else
			{
				writer.FirstX = now;
			}
		}
		else if (writer.IsEnabled && SecondaryStream != null && SecondaryStream.HasSampleAtOrAfter(writer.FirstX))
		{
			Trigger(false, now);
		}
		TimeSpan maxTime = levelConfig.MaxRecordTime;
		if (writers[0].IsEnabled && maxTime > TimeSpan.Zero && TimeBounds.End - recordStart >= maxTime.Ticks)
		{
			Trigger(false);
			Trigger(true);
		}
	}

	/// <summary>Stops recording and gives the level's signals back to the store.</summary>
	public void Release()
	{
		if (signalStore == null)
		{
			return;
		}
		foreach (ArchiverSignal signal in levelConfig.Signals)
		{
			signalStore.Unregister(signal.SignalId, this);
		}
		signalStore.Unregister(levelConfig.StartTrigger.TriggerSignal, this);
		signalStore.Unregister(levelConfig.StopTrigger.TriggerSignal, this);
	}

	/// <summary>
	/// Removes the oldest files of the level: by number down to MaxFiles files, by quota down to Quota MB, by free
	/// space while the drive has less than MinFreespace MB free; with KeepMinFiles the newest MinFiles files stay.
	/// </summary>
	public void Cleanup()
	{
		ArchiverFileConfiguration config = levelConfig.FileConfig;
		if (!config.AutoCleanup)
		{
			return;
		}
		List<FileScanner.FileEntry> files = FileScanner.FindFiles(config.BaseDirectory, "*.dat");
		long total = 0L;
		foreach (FileScanner.FileEntry file in files)
		{
			total += file.Length;
		}
		int keep = config.KeepMinFiles ? config.MinFiles : 0;
		int index = 0;
		while (files.Count - index > keep)
		{
			bool remove;
			if (config.CleanupMode == CleanupModeEnum.MaxNrFiles)
			{
				remove = config.MaxFiles > 0 && files.Count - index > config.MaxFiles;
			}
			else if (config.CleanupMode == CleanupModeEnum.Quota)
			{
				remove = config.Quota > 0 && total > config.Quota * 1048576L;
			}
			else
			{
				DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(config.BaseDirectory)));
				remove = drive.AvailableFreeSpace < config.MinFreespace * 1048576L;
			}
			if (!remove)
			{
				break;
			}
			FileScanner.FileEntry oldest = files[index++];
			try
			{
				File.Delete(oldest.Path);
				total -= oldest.Length;
				qualeliaLogger.Log(Level.Info, string.Format("{0}: file {1} removed by the cleanup", levelConfig.Name, oldest.Path));
			}
			catch (Exception ex)
			{
				qualeliaLogger.Log(Level.Exception, string.Format("{0}: error removing file {1}: {2}", levelConfig.Name, oldest.Path, ex.Message));
			}
		}
	}
}

/// <summary>Reads the samples of a signal from the signal store (the acquired run-length series), from a time on.</summary>
internal class StoreCursor : IChannelIterator, IComparable
{
	protected SignalId id;
	protected SignalStore store;
	protected ITimeRangeExporter exporter;
	protected float[] values;
	protected long begin;
	protected int index;
	protected float last;

	public StoreCursor(SignalId id, SignalStore store, ITimeRangeExporter exporter)
	{
		this.id = id;
		this.store = store;
		this.exporter = exporter;
		values = new float[0];
	}

	public virtual int xBase
	{
		get { return (int)TimeBounds.CycleTime; }
	}

	public virtual long CurrentX
	{
		get { return begin + index * TimeBounds.CycleTime; }
	}

	/// <summary>The sample at the cursor; past the acquired samples the last one acquired.</summary>
	public virtual double CurrentDouble
	{
		get { return index < values.Length ? values[index] : last; }
	}

	public virtual bool CurrentBool
	{
		get { return CurrentDouble != 0.0; }
	}

	public virtual qualelia.DataType NativeDataType
	{
		get { return id.Digital ? qualelia.DataType.BOOL : qualelia.DataType.qualeliaFloat; }
	}

	/// <summary>Takes the samples acquired from x up to now.</summary>
	public unsafe virtual void GotoX(long x)
	{
		TimeRange range = new TimeRange(x, TimeBounds.End);
		byte[] bytes;
		store.AcquireReadLock();
		try
		{
			bytes = exporter.ExportTimeRange(&range);
		}
		finally
		{
			store.ReleaseReadLock();
		}
		begin = range.Begin;
		index = 0;
		if (id.Digital)
		{
			values = new float[bytes.Length];
			for (int i = 0; i < bytes.Length; i++)
			{
				values[i] = bytes[i] != 0 ? 1f : 0f;
			}
		}
		else
		{
			values = new float[bytes.Length / 4];
			Buffer.BlockCopy(bytes, 0, values, 0, values.Length * 4);
		}
		if (values.Length > 0)
		{
			last = values[values.Length - 1];
		}
	}

	public virtual void NextX(long x)
	{
		while (!IsEob() && CurrentX < x)
		{
			Next();
		}
	}

	public virtual void Next()
	{
		index++;
	}

	public virtual bool IsEob()
	{
		return index >= values.Length;
	}

	public virtual IChannelIterator AtIndex(int timeshift)
	{
		if (timeshift == xBase)
		{
			return this;
		}
		if (timeshift < xBase)
		{
			return new ReplicatedSampleCursor(this, timeshift);
		}
		return null;
	}

	public int CompareTo(object obj)
	{
		return id.CompareTo(obj is SignalId ? (SignalId)obj : ((StoreCursor)obj).id);
	}
}
