/*
 * Holds the shared state of an archive that writes to a RecordingFile: the position range, an
 * enable flag, a report filter, and timing settings such as step, interval and multiplier. The
 * ArchiverLevel is supplied at construction. SetRunning ends the target file. A static check
 * decides from a profile whether samples must be filtered, and a size check logs and reports a
 * target that has grown past a fixed byte limit.
 */
using qualelia;
using qualelia.Logging;
using qualelia.Server.Archiver;
using System;
using System.Runtime.InteropServices;

internal partial class ArchiveBase
{
	public RecordingFile Target;

	public long FirstX;

	public long LastX;

	public long Position;

	public bool IsEnabled;

	protected ReportLevel Filter;

	protected ArchiverLevel Source;

	protected TimeSpan StartOffset;

	protected TimeSpan Step;

	protected TimeSpan Interval;

	protected bool IsCompressed;

	protected bool IsAbsolute;

	protected int Multiplier;

	protected bool IsTimeBased;

	protected bool IsFiltering;

	protected long FirstTime;

	protected long LastTime;

	public ReportLevel RealizedOutput
	{
		get
		{
			return this.Filter;
		}
		set
		{
			this.Filter = value;
		}
	}

	/// <summary>
	/// Interval in ticks times Multiplier; for example a one-second Interval (10,000,000 ticks)
	/// with Multiplier 3 gives 30,000,000.
	/// </summary>
	public long StepWidth
	{
		get
		{
			return this.Interval.Ticks * Multiplier;
		}
	}

	public ArchiveBase(ArchiverLevel thread)
	{
		this.Source = thread;
	}

	/// <summary>
	/// Aborts the target when PlanningOnly is true and closes it otherwise; with no Target set it
	/// does nothing.
	/// </summary>
	public void SetRunning([MarshalAs(UnmanagedType.U1)] bool PlanningOnly)
	{
		RecordingFile target = this.Target;
		if (target != null)
		{
			if (PlanningOnly)
			{
				target.Abort();
			}
			else
			{
				target.Close();
			}
		}
	}

	/// <summary>
	/// Compression counts only with a non-zero Precision. Non-time-based profiles, and profiles
	/// that are neither absolute nor compressing, need no filtering. An absolute timebase of 30
	/// over cycle 10, uncompressed with FilterMode None and within MaxTimebase, needs none; a
	/// timebase of 25 does.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool NeedsFiltering(int UniformCombinedCycleTime, Profile profile)
	{
		bool compressing;
		if (profile.Compression && profile.Precision != 0)
		{
			compressing = true;
		}
		else
		{
			compressing = false;
		}
		if (!profile.TimeBased || !profile.AbsoluteTimebase && !compressing)
		{
			return false;
		}
		if (profile.AbsoluteTimebase && profile.Timebase != UniformCombinedCycleTime)
		{
			if (profile.FilterMode == FilteringMode.None && !compressing && profile.Timebase % UniformCombinedCycleTime == 0 && profile.Timebase <= TimeBounds.MaxTimebase)
			{
				return false;
			}
			return true;
		}
		if (compressing)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A length of 2,097,152,000 bytes is over the limit and is logged as 2000, the length divided
	/// by 1048576.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	protected bool IsFileTooLarge()
	{
		long length = this.Target.GetLength();
		if (length > 2044723200)
		{
			long num = length / 1048576;
			qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted2("ErrFileTooLarge", this.Target.GetFileName(), num.ToString()));
			return true;
		}
		return false;
	}
}
