/*
 * Keeps a channel's history in a fixed 1000-slot float buffer indexed on a grid of timebase ticks
 * measured from TimeBounds.Start. GotoX reloads the buffer through Load whenever the requested
 * time lies outside what is loaded; after that, reads and moves only change index. A short list of
 * ChangePoint records lets FindValue and FindTime look up a value or a time by exact key. When no
 * key matches, they fall back to the last loaded sample or to the negated time offset.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using qualelia;

internal partial class HistoryCursor : IChannelIterator
{
	public HistoryCursor(IChannelIterator source, IChannelIterator reference)
	{
		this.source = source;
		this.reference = reference;
		// float.MaxValue is the starting value for previousValue and previousKey.
		this.previousValue = float.MaxValue;
		this.tracker = new FloatChangeTracker();
		this.timeOffset = 0f;
		this.timebase = source.xBase;
		this.values = new float[1000];
		this.index = 0;
		this.count = 0;
		// long.MaxValue as the start makes the first GotoX see every x as outside the loaded
		// range, which forces a Load.
		this.start = long.MaxValue;
		this.changePoints = new List<HistoryCursor.ChangePoint>(2);
		this.previousKey = float.MaxValue;
	}

	public virtual int xBase
	{
		get
		{
			return this.timebase;
		}
	}

	public virtual bool Available
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return false;
		}
	}

	public virtual qualelia.DataType NativeDataType
	{
		get
		{
			return DataType.Analog;
		}
	}

	public virtual void Next()
	{
		this.index++;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsEob()
	{
		return this.index >= this.count;
	}

	public virtual void GotoX(long x)
	{
		long rangeStart = this.start;
		long rangeEnd = timebase * (long)this.count + rangeStart;
		// Reloads when x lies before start or past start + count * timebase. It also reloads when
		// x sits exactly on that end, unless the end is TimeBounds.End itself.
		if (x < rangeStart || x > rangeEnd || (x == rangeEnd && x != TimeBounds.End))
		{
			this.Load(TimeBounds.Start);
		}
		if (x <= TimeBounds.Start)
		{
			this.index = 0;
			return;
		}
		// The index is measured from TimeBounds.Start rather than from start, using unsigned
		// division. Example: Start 0, timebase 10, x 35 gives index 3.
		this.index = (int)((uint)(x - TimeBounds.Start) / (uint)this.timebase);
	}

	public virtual void NextX(long x)
	{
		// Unlike GotoX, NextX never reloads or clamps, so it relies on a previous GotoX having
		// loaded the range.
		this.index = (int)((uint)(x - TimeBounds.Start) / (uint)this.timebase);
	}

	public virtual long CurrentX
	{
		get
		{
			return TimeBounds.Start + timebase * (long)this.index;
		}
	}

	public virtual long EndX
	{
		get
		{
			// The end of the loaded data, which can fall before TimeBounds.End.
			return TimeBounds.Start + timebase * (long)this.count;
		}
	}

	public virtual TimeRange TimeRange
	{
		get
		{
			return new TimeRange(TimeBounds.Start, TimeBounds.End);
		}
	}

	public virtual float CurrentFloat
	{
		get
		{
			return this.values[this.index];
		}
	}

	public virtual short CurrentShort
	{
		get
		{
			return (short)(int)this.values[this.index];
		}
	}

	public virtual bool CurrentBool
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// Any nonzero value is true, unlike the 0.5 threshold in ArrayCursor and FilterCursor.
			return this.values[this.index] != 0f;
		}
	}

	public virtual uint CurrentUInt
	{
		get
		{
			return (uint)this.values[this.index];
		}
	}

	public virtual double CurrentDouble
	{
		get
		{
			return this.values[this.index];
		}
	}

	public virtual long CurrentLong
	{
		get
		{
			return (long)this.values[this.index];
		}
	}

	public virtual IChannelIterator AtIndex(int index)
	{
		return new HistoryCursor(this, index);
	}

	/// <summary>
	/// Linear search for an exact float key. Without a match it returns the last loaded sample, or
	/// 0 when nothing is loaded.
	/// </summary>
	public float FindValue(float key)
	{
		using (List<HistoryCursor.ChangePoint>.Enumerator enumerator = this.changePoints.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				HistoryCursor.ChangePoint point = enumerator.Current;
				if (point.Key == key)
				{
					return point.Value;
				}
			}
		}
		int last = this.count;
		if (last > 0)
		{
			return this.values[last - 1];
		}
		return 0f;
	}

	public float FindTime(float key)
	{
		using (List<HistoryCursor.ChangePoint>.Enumerator enumerator = this.changePoints.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				HistoryCursor.ChangePoint point = enumerator.Current;
				if (point.Key == key)
				{
					return point.Time;
				}
			}
		}
		// A miss returns the negated time offset, which is 0 until it is changed.
		return -this.timeOffset;
	}

	/// <summary>
	/// The same fallback that FindValue uses when no key matches.
	/// </summary>
	public float LastValue()
	{
		int last = this.count;
		float result;
		if (last > 0)
		{
			result = this.values[last - 1];
		}
		else
		{
			result = 0f;
		}
		return result;
	}

	private IChannelIterator source;

	private IChannelIterator reference;

	private float previousValue;

	private FloatChangeTracker tracker;

	private float timeOffset;

	private float previousKey;

	private float[] values;

	private int timebase;

	private int index;

	private int count;

	private long start;

	private List<HistoryCursor.ChangePoint> changePoints;

	/// <summary>
	/// A key with the value and time recorded for it, as searched by FindValue and FindTime.
	/// </summary>
	protected class ChangePoint
	{
		public ChangePoint(float key, float value, float time)
		{
			this.Key = key;
			this.Value = value;
			this.Time = time;
		}

		public float Key;

		public float Value;

		public float Time;
	}
}
