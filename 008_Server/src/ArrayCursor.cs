/*
 * Holds one channel's samples in a float buffer laid out on a fixed grid of timebase ticks from a
 * start time. The same buffer is first filled and then read as an iterator. Create returns a plain
 * ArrayCursor when the requested timebase matches the source's xBase, and otherwise a
 * HoldLastCursor. Initialize must run before Append: it sets start and count and sizes the buffer.
 * Append fills slots at index; GotoX or NextX then moves index back onto the grid for reading. The
 * value passed to the constructor is only exposed through Value.
 */
using System;
using System.Runtime.InteropServices;

using qualelia;

internal partial class ArrayCursor : IChannelIterator
{
	/// <summary>
	/// Picks the buffer kind. Example: source xBase 10 with timebase 10 gives an ArrayCursor;
	/// timebase 100 gives a HoldLastCursor.
	/// </summary>
	public static ArrayCursor Create(float value, int timebase, IChannelIterator source)
	{
		if (timebase == source.xBase)
		{
			return new ArrayCursor(value, source);
		}
		return new HoldLastCursor(value, timebase, source);
	}

	public ArrayCursor(float value, IChannelIterator source)
	{
		this.initialValue = value;
		this.timebase = source.xBase;
		this.source = source;
		// An empty array means Append throws until Initialize has allocated slots.
		this.values = new float[0];
	}

	public virtual int xBase
	{
		get
		{
			return this.timebase;
		}
	}

	public virtual DataType NativeDataType
	{
		get
		{
			return this.source.NativeDataType;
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

	/// <summary>
	/// Maps a time to a slot by integer division from start, clamped at 0. Example: start 1000,
	/// timebase 10, x 1055 gives index 5; x 900 gives 0.
	/// </summary>
	public virtual void GotoX(long x)
	{
		this.index = Math.Max(0, (int)((x - this.start) / this.timebase));
	}

	public virtual void NextX(long x)
	{
		this.index = Math.Max(0, (int)((x - this.start) / this.timebase));
	}

	public virtual long CurrentX
	{
		get
		{
			// The inverse of GotoX. It uses the source's xBase, which the constructor also copied
			// into timebase.
			return this.source.xBase * this.index + this.start;
		}
	}

	public virtual long EndX
	{
		get
		{
			return TimeBounds.End;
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
			// Truncates through int before narrowing to short, so 3.9 reads as 3.
			return (short)(int)this.values[this.index];
		}
	}

	public virtual bool CurrentBool
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// Any stored value of 0.5 or more counts as true.
			return this.values[this.index] >= 0.5f;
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

	/// <summary>
	/// Example: a range of 1000 ticks with timebase 10 gives count 100. The buffer is only
	/// reallocated when it is too small, so a larger earlier buffer is reused with stale slots past
	/// count.
	/// </summary>
	public void Initialize(TimeRange timeRange)
	{
		this.start = timeRange.Begin;
		TimeSpan range = timeRange.Range;
		int sampleCount = (int)(range.Ticks / timebase);
		this.count = sampleCount;
		this.index = 0;
		if (this.values.Length < sampleCount)
		{
			this.values = new float[sampleCount];
		}
	}

	/// <summary>
	/// Writes in strict slot order and ignores time. Each call fills the slot at index.
	/// </summary>
	public virtual void Append(long time, float value)
	{
		this.values[this.index] = value;
		this.index++;
	}

	public float Value
	{
		get
		{
			return this.initialValue;
		}
	}

	private float initialValue;

	private IChannelIterator source;

	protected int timebase;

	protected long start;

	protected int index;

	protected int count;

	protected float[] values;
}
