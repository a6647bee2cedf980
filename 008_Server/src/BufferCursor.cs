/*
 * Exposes an AnalogDataBuffer, named after the signal and created at the cursor's timebase, as a
 * channel iterator. Reads and moves pass through to an iterator created on that buffer at
 * construction. The buffer is reachable through AnalogData, so other code can fill it while this
 * cursor reads it. TimeRange and EndX follow the buffer's AvailableTime, so they change as data
 * arrives. The two-argument constructor leaves MeasureParent null until it is set.
 */
using System;
using System.Runtime.InteropServices;

using qualelia;
using qualelia.Expressions.Data;

internal partial class BufferCursor : IChannelIterator, IComparable
{
	public BufferCursor(SignalId signalId, int timebase, ICalculationBlock block)
	{
		this.signalId = signalId;
		this.timebase = timebase;
		this.block = block;
		this.analogData = new AnalogDataBuffer(this.signalId.ToString(), timebase);
		TimeRange timeRange = new TimeRange(-1L, -1L);
		// The iterator is created with a TimeRange of -1 to -1 before any data exists.
		this.iterator = this.analogData.CreateIterator(timeRange);
	}

	public BufferCursor(SignalId signalId, int timebase)
	{
		this.signalId = signalId;
		this.timebase = timebase;
		this.analogData = new AnalogDataBuffer(this.signalId.ToString(), timebase);
		TimeRange timeRange = new TimeRange(-1L, -1L);
		this.iterator = this.analogData.CreateIterator(timeRange);
	}

	public AnalogDataBuffer AnalogData
	{
		get
		{
			return this.analogData;
		}
	}

	public ICalculationBlock MeasureParent
	{
		get
		{
			return this.block;
		}
		set
		{
			this.block = value;
		}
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
			// Always false, whatever the buffer holds.
			return false;
		}
	}

	public virtual DataType NativeDataType
	{
		get
		{
			return DataType.Analog;
		}
	}

	public virtual TimeRange TimeRange
	{
		get
		{
			return this.analogData.AvailableTime;
		}
	}

	public virtual void Next()
	{
		// When the buffer iterator steps at a different rate than this cursor, Next jumps one
		// cursor timebase ahead by time instead of one buffer sample. Example: timebase 100 over
		// an iterator stepping 10 advances 100 ticks.
		if (this.timebase != this.iterator.xBase)
		{
			this.iterator.NextX(this.iterator.CurrentX + timebase);
			return;
		}
		this.iterator.Next();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsEob()
	{
		return this.iterator.IsEob();
	}

	public virtual void NextX(long x)
	{
		this.iterator.NextX(x);
	}

	public virtual long CurrentX
	{
		get
		{
			return this.iterator.CurrentX;
		}
	}

	public virtual long EndX
	{
		get
		{
			TimeRange timeRange = this.analogData.AvailableTime;
			return timeRange.End;
		}
	}

	public virtual float CurrentFloat
	{
		get
		{
			// The buffer's value is read as a double and narrowed, so precision beyond float is
			// lost here.
			return (float)this.iterator.CurrentDouble;
		}
	}

	public virtual short CurrentShort
	{
		get
		{
			return (short)(int)this.iterator.CurrentDouble;
		}
	}

	public virtual bool CurrentBool
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return this.iterator.CurrentBool;
		}
	}

	public virtual uint CurrentUInt
	{
		get
		{
			return (uint)this.iterator.CurrentDouble;
		}
	}

	public virtual double CurrentDouble
	{
		get
		{
			return this.iterator.CurrentDouble;
		}
	}

	public virtual long CurrentLong
	{
		get
		{
			return (long)this.iterator.CurrentDouble;
		}
	}

	/// <summary>
	/// An index at or above this cursor's timebase gets a BufferCursor copy. A finer index goes to
	/// ReplicatedSampleCursor.
	/// </summary>
	public virtual IChannelIterator AtIndex(int index)
	{
		if (index >= this.timebase)
		{
			return new BufferCursor(this, index);
		}
		return new ReplicatedSampleCursor(this, index);
	}

	private AnalogDataBuffer analogData;

	private ICalculationBlock block;

	private SignalId signalId;

	private int timebase;

	private IChannelDataIterator iterator;
}
