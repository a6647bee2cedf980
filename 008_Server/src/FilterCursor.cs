/*
 * Base for cursors that resample or compress a source iterator according to an archiver Profile.
 * Subclasses keep their output in position and currentValue, and every Current* getter converts
 * currentValue. CreateFilter decides from the profile whether to return the source unchanged, a
 * resampled view of it, or one of the Sample, Average, Min, Max or Deadband cursors. FilterCursor
 * views cannot be resampled further, because AtIndex throws InvalidOperationException.
 */
using System;
using System.Runtime.InteropServices;

using qualelia;
using qualelia.Server.Archiver;

internal abstract partial class FilterCursor : IChannelIterator
{
	public FilterCursor(IChannelIterator source, Profile profile)
	{
		this.source = source;
		int timebase;
		if (profile.AbsoluteTimebase)
		{
			timebase = profile.Timebase;
		}
		else
		{
			timebase = source.xBase;
		}
		this.timebase = timebase;
		this.currentValue = 0.0;
		// -1 means no position yet, so the first GotoX to any other time takes the subclass's seek
		// branch.
		this.position = -1L;
	}

	public virtual int xBase
	{
		get
		{
			return this.timebase;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsEob()
	{
		return this.source.IsEob();
	}

	public virtual long CurrentX
	{
		get
		{
			return this.position;
		}
	}

	public virtual float CurrentFloat
	{
		get
		{
			return (float)this.currentValue;
		}
	}

	public virtual short CurrentShort
	{
		get
		{
			return (short)(int)this.currentValue;
		}
	}

	public virtual bool CurrentBool
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// Values of 0.5 and above read as true.
			return this.currentValue >= 0.5;
		}
	}

	public virtual uint CurrentUInt
	{
		get
		{
			return (uint)this.currentValue;
		}
	}

	public virtual double CurrentDouble
	{
		get
		{
			return this.currentValue;
		}
	}

	public virtual long CurrentLong
	{
		get
		{
			return (long)this.currentValue;
		}
	}

	public virtual IChannelIterator AtIndex(int index)
	{
		throw new InvalidOperationException();
	}

	public static IChannelIterator CreateFilter(Profile profile, IChannelIterator source)
	{
		// Compression only counts when Precision is nonzero.
		bool compress = profile.Compression && profile.Precision != 0.0;
		// Without TimeBased, or with neither an absolute timebase nor compression, the source is
		// returned as is.
		if (profile.TimeBased && (profile.AbsoluteTimebase || compress))
		{
			if (profile.AbsoluteTimebase && profile.Timebase != source.xBase)
			{
				switch (profile.FilterMode)
				{
				case FilteringMode.SamplingToLower:
					// A plain resample is used only without compression, when the profile timebase
					// is a multiple of the source's and no longer than CycleTime, and CycleTime
					// divides evenly by it. Example: source 10, profile 100, CycleTime 1000 gives
					// source.AtIndex(100).
					if (!compress && profile.Timebase % source.xBase == 0 && profile.Timebase <= TimeBounds.CycleTime)
					{
						int timebase = profile.Timebase;
						if (TimeBounds.CycleTime % timebase == 0)
						{
							IChannelIterator resampled = source.AtIndex(timebase);
							if (resampled != null)
							{
								return resampled;
							}
						}
					}
					// This is also the fallback when AtIndex returns null.
					return new SampleCursor(source.AtIndex(source.xBase), profile);
				case FilteringMode.Average:
					// Min, Max and Average read the source at the finer of the two timebases, so
					// each window sees every sample.
					return new AverageCursor(source.AtIndex(Math.Min(profile.Timebase, source.xBase)), profile);
				case FilteringMode.Minimum:
					return new MinCursor(source.AtIndex(Math.Min(profile.Timebase, source.xBase)), profile);
				case FilteringMode.Maximum:
					return new MaxCursor(source.AtIndex(Math.Min(profile.Timebase, source.xBase)), profile);
				}
			}
			else if (compress)
			{
				// Reached when compression is on and either the timebase is not absolute or it
				// already equals the source's. An absolute, equal timebase without compression
				// falls through to the plain source.
				return new DeadbandCursor(source.AtIndex(source.xBase), profile);
			}
		}
		return source;
	}

	public abstract void Next();

	public abstract void GotoX(long x);

	public abstract void NextX(long x);

	public virtual long EndX
	{
		get { return TimeBounds.End; }
	}

	public virtual TimeRange TimeRange
	{
		get { return new TimeRange(TimeBounds.Start, TimeBounds.End); }
	}

	public virtual DataType NativeDataType
	{
		get { return DataType.qualeliaFloat; }
	}

	protected IChannelIterator source;

	protected int timebase;

	protected long position;

	protected double currentValue;
}
