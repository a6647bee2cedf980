/*
 * Walks a time grid from TimeBounds.Start in timebase steps without stored samples. Every value
 * getter reads the current Retval of the SignalState passed in, so all positions report whatever
 * that state holds at read time. IsEob is purely time based, ending at TimeBounds.End, and AtIndex
 * hands out resampled SignalCursor copies or ReplicatedSampleCursor views.
 */
using System;
using System.Runtime.InteropServices;

using qualelia;

internal partial class SignalCursor : IChannelIterator, IComparable
{
	public SignalCursor(SignalId signalId, bool available, int timebase, SignalState state)
	{
		this.signalId = signalId;
		this.timebase = timebase;
		this.available = available;
		this.state = state;
		this.position = TimeBounds.Start;
	}

	public virtual SignalId SignalId
	{
		get
		{
			return this.signalId;
		}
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
			return this.available;
		}
	}

	public virtual TimeRange TimeRange
	{
		get
		{
			return new TimeRange(TimeBounds.Start, TimeBounds.End);
		}
	}

	public virtual void Next()
	{
		this.position += this.timebase;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsEob()
	{
		// Ends at TimeBounds.End whatever the state holds.
		return this.position >= TimeBounds.End;
	}

	public virtual void GotoX(long x)
	{
		// GotoX clamps to TimeBounds.Start, while NextX accepts any time as given.
		this.position = Math.Max(TimeBounds.Start, x);
	}

	public virtual void NextX(long x)
	{
		this.position = x;
	}

	public virtual long CurrentX
	{
		get
		{
			return this.position;
		}
	}

	public virtual long EndX
	{
		get
		{
			return TimeBounds.End;
		}
	}

	public virtual float CurrentFloat
	{
		get
		{
			return this.state.Retval;
		}
	}

	public virtual short CurrentShort
	{
		get
		{
			return (short)(int)this.state.Retval;
		}
	}

	public virtual bool CurrentBool
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// True only when Retval is exactly 1, not for other nonzero values.
			return this.state.Retval == 1f;
		}
	}

	public virtual uint CurrentUInt
	{
		get
		{
			return (uint)this.state.Retval;
		}
	}

	public virtual double CurrentDouble
	{
		get
		{
			return this.state.Retval;
		}
	}

	public virtual long CurrentLong
	{
		get
		{
			return (long)this.state.Retval;
		}
	}

	/// <summary>
	/// An index at or above this cursor's timebase gets a SignalCursor copy. A finer index goes to
	/// ReplicatedSampleCursor.
	/// </summary>
	public virtual IChannelIterator AtIndex(int index)
	{
		if (index >= this.timebase)
		{
			return new SignalCursor(this, index);
		}
		return new ReplicatedSampleCursor(this, index);
	}

	/// <summary>
	/// Shared with whoever updates Retval, so values can change between reads without the cursor
	/// moving.
	/// </summary>
	private SignalState state;

	private bool available;

	private int timebase;

	private long position;

	private SignalId signalId;
}
