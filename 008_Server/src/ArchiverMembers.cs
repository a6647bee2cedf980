// Members of the archiver classes that were missing from this part: the frame cursors that pack a signal's
// samples into the data blocks of a recording file, the status of the archive levels, file scanning, week
// numbers, cuts of the QDR level and the smaller helpers the writers call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using qualelia;
using qualelia.Server.Archiver;

internal abstract partial class FrameCursor
{
	protected FrameCursor(int length)
		: this()
	{
		Length = length;
	}

	/// <summary>Packs one sample into the buffer at the frame (DataSize bytes).</summary>
	protected virtual void Pack(IChannelIterator iterator, int frame)
	{
		int at = frame * DataSize;
		double value = iterator.CurrentDouble;
		switch (DataSize)
		{
			case 1:
				buffer[at] = (byte)(iterator.CurrentBool ? 1 : 0);
				break;
			case 2:
				BitConverter.GetBytes((short)value).CopyTo(buffer, at);
				break;
			case 3:
				int v = (int)value;
				buffer[at] = (byte)v;
				buffer[at + 1] = (byte)(v >> 8);
				buffer[at + 2] = (byte)(v >> 16);
				break;
			default:
				BitConverter.GetBytes((float)value).CopyTo(buffer, at);
				for (int i = 4; i < DataSize; i++)
				{
					buffer[at + i] = 0;
				}
				break;
		}
	}

	/// <summary>Collects the samples up to the position; true when the buffer is full and has to be written.</summary>
	protected bool Collect(IChannelIterator iterator, long position)
	{
		if (buffer == null)
		{
			Initialize(1024);
		}
		while (!iterator.IsEob() && iterator.CurrentX < position)
		{
			if (Size >= buffer.Length / DataSize)
			{
				return true;
			}
			if (active)
			{
				Pack(iterator, Size);
				Size++;
			}
			iterator.Next();
		}
		return false;
	}

	/// <summary>The packed frames so far; the cursor starts a new block.</summary>
	public byte[] TakeFrames()
	{
		byte[] frames = new byte[Size * DataSize];
		if (buffer != null)
		{
			Array.Copy(buffer, frames, frames.Length);
		}
		Size = 0;
		return frames;
	}
}

internal partial class Signal8Bit
{
	public override bool Process(IChannelIterator iterator, long position) { return Collect(iterator, position); }
	public override void Initialize(int count) { buffer = new byte[count * DataSize]; Size = 0; }
	public override void Prepare(int count) { if (buffer == null || buffer.Length < count * DataSize) Initialize(count); Size = 0; }
	public override int Measure(int count) { return count * DataSize; }
}

internal partial class Signal16Bit
{
	public override bool Process(IChannelIterator iterator, long position) { return Collect(iterator, position); }
	public override void Initialize(int count) { buffer = new byte[count * DataSize]; Size = 0; }
	public override void Prepare(int count) { if (buffer == null || buffer.Length < count * DataSize) Initialize(count); Size = 0; }
	public override int Measure(int count) { return count * DataSize; }
}

internal partial class Signal24Bit
{
	public override bool Process(IChannelIterator iterator, long position) { return Collect(iterator, position); }
	public override void Initialize(int count) { buffer = new byte[count * DataSize]; Size = 0; }
	public override void Prepare(int count) { if (buffer == null || buffer.Length < count * DataSize) Initialize(count); Size = 0; }
	public override int Measure(int count) { return count * DataSize; }
}

internal partial class Signal32BitTech
{
	public override bool Process(IChannelIterator iterator, long position) { return Collect(iterator, position); }
	public override void Initialize(int count) { buffer = new byte[count * DataSize]; Size = 0; }
	public override void Prepare(int count) { if (buffer == null || buffer.Length < count * DataSize) Initialize(count); Size = 0; }
	public override int Measure(int count) { return count * DataSize; }
}

internal partial class Signal32Bit
{
	public override bool Process(IChannelIterator iterator, long position) { return Collect(iterator, position); }
	public override void Initialize(int count) { buffer = new byte[count * DataSize]; Size = 0; }
	public override void Prepare(int count) { if (buffer == null || buffer.Length < count * DataSize) Initialize(count); Size = 0; }
	public override int Measure(int count) { return count * DataSize; }
}

/// <summary>Finds the files of an archive folder.</summary>
internal class FileScanner
{
	public class FileEntry
	{
		public string Path;
		public long Length;
		public DateTime Time;

		public FileEntry(FileInfo info)
		{
			Path = info.FullName;
			Length = info.Length;
			Time = info.LastWriteTime;
		}
	}

	public static bool HasFiles(string path, string pattern)
	{
		return Directory.Exists(path) && Directory.GetFiles(path, pattern).Length > 0;
	}

	/// <summary>The files matching the pattern in the folder and its subfolders, oldest first.</summary>
	public static List<FileEntry> FindFiles(string path, string pattern)
	{
		List<FileEntry> files = new List<FileEntry>();
		if (Directory.Exists(path))
		{
			foreach (string file in Directory.GetFiles(path, pattern, SearchOption.AllDirectories))
			{
				files.Add(new FileEntry(new FileInfo(file)));
			}
		}
		files.Sort((a, b) => a.Time.CompareTo(b.Time));
		return files;
	}
}

internal static class StringHelper
{
	public static string RemoveAllBlanks(string text)
	{
		StringBuilder result = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			if (!char.IsWhiteSpace(c))
			{
				result.Append(c);
			}
		}
		return result.ToString();
	}
}

/// <summary>A cut of the QDR level: the coil it ends and the file it goes into.</summary>
internal class CutAction
{
	public DateTime CutTime;
	public DateTime StartTime;
	public string CoilName = string.Empty;
	public float Length;
	public float Width;
	public string Reason = string.Empty;
	/// <summary>A cut of the entry product file (written into the entry product folder).</summary>
	public bool IsEntry;

	public CutAction(DateTime startTime, DateTime cutTime, float length, float width, string reason)
	{
		StartTime = startTime;
		CutTime = cutTime;
		Length = length;
		Width = width;
		Reason = reason;
	}
}

/// <summary>Holds samples for the length difference of the measurement lines.</summary>
internal static class HoldDelayBuffer
{
	public static float DefaultLimit;
}

internal partial class ArchiveBase
{
	/// <summary>The reports this writer gives.</summary>
	public ReportLevel Reporting
	{
		get { return Filter; }
		set { Filter = value; }
	}

	/// <summary>Writes what is acquired into the file; 0 when the writer has nothing more to do.</summary>
	public int Process()
	{
		if (!IsEnabled || Target == null)
		{
			return 0;
		}
		long written = Target.AdvanceAll();
		Position += written;
		LastX = TimeBounds.End;
		return 1;
	}
}

internal partial class ArchiverLevel
{
	/// <summary>Status of the level for the clients.</summary>
	public ArchiverLevelStatus GetStatus(bool realTime)
	{
		ArchiverLevelStatus status = new ArchiverLevelStatus();
		status.Active = isRunning && !isPaused;
		status.Name = levelConfig.Name;
		List<ArchiverFileStatus> files = new List<ArchiverFileStatus>();
		foreach (ArchiveBase writer in writers)
		{
			if (writer != null && writer.Target != null)
			{
				ArchiverFileStatus file = new ArchiverFileStatus();
				file.FileName = writer.Target.GetFileName();
				file.RecordedTime = TimeSpan.FromTicks(Math.Max(0L, writer.LastX - writer.FirstX));
				file.Status = !isRunning ? ArchiverFileStatusEnum.Stopped
					: writer.IsEnabled ? (isPaused ? ArchiverFileStatusEnum.PausedRecording : ArchiverFileStatusEnum.Recording)
					: PrimaryStream != null ? (isPaused ? ArchiverFileStatusEnum.PausedWaitForTrigger : ArchiverFileStatusEnum.WaitForTrigger)
					: ArchiverFileStatusEnum.Stopped;
				files.Add(file);
			}
		}
		status.Files = files.ToArray();
		return status;
	}

	/// <summary>Writes the level state into the native status block (running, paused, backup; 4 bytes each).</summary>
	public unsafe void WriteNativeStatus(byte* block)
	{
		*(int*)block = isRunning ? 1 : 0;
		*(int*)(block + 4) = isPaused ? 1 : 0;
		*(int*)(block + 8) = isOnBackup ? 1 : 0;
	}

	public void AppendStatus(StringBuilder text)
	{
		text.AppendFormat("Level {0}: {1}{2}{3}\r\n", levelConfig.Name, isRunning ? "running" : "stopped", isPaused ? ", paused" : string.Empty, isOnBackup ? ", on backup" : string.Empty);
	}

	/// <summary>A value of the level for the status signals: the number of open files (data) or the running state.</summary>
	public double GetStatusValue(FrameKind kind)
	{
		if (kind == FrameKind.Data)
		{
			int open = 0;
			foreach (ArchiveBase writer in writers)
			{
				if (writer != null && writer.Target != null)
				{
					open++;
				}
			}
			return open;
		}
		return isRunning ? 1.0 : 0.0;
	}

	/// <summary>Writes on the backup directory from now on.</summary>
	protected void SwitchToBackup()
	{
		isOnBackup = true;
		currentDirectory = levelConfig.FileConfig.BackupDirectory;
		qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Warning, ResourceText.GetFormatted1("DatastoreSwitchedToBackup", levelConfig.Name));
	}
}

internal partial class EntryCoilData
{
	/// <summary>Length of the coil: its duration.</summary>
	public float Length
	{
		get { return Duration; }
	}
}

/// <summary>A cursor over a coil's samples by length position.</summary>
internal interface CursorBase
{
	void Start(float position);

	void Seek(float position);

	bool IsFinished();

	float CurrentSample { get; }

	float Length { get; }

	float TotalLength { get; }
}

internal partial class CombinedCursor
{
	/// <summary>Moves on by the interval up to the limit; the sample is the series' value at the grid position.</summary>
	public virtual void SetUpperLimit(float limit)
	{
		while (!Finished && Position + Interval <= limit)
		{
			Position += Interval;
			First.Seek(Position);
			Second.SetUpperLimit(Position);
			FirstValue = First.CurrentSample;
			SecondValue = Second.CurrentSample;
			Finished = First.IsFinished();
		}
		Value = SecondValue;
		Done = Finished;
	}
}
