// Members of the cursors that were missing from this part: ordering by signal id (IComparable, as the
// resampling iterators do), the double/bool views of the bit cursors and the time shift of the array cursor.
using System;
using qualelia;

internal partial class ArrayCursor
{
	/// <summary>The cursor at another step (a finer step repeats each value).</summary>
	public virtual IChannelIterator AtIndex(int index)
	{
		if (index >= xBase)
		{
			return this;
		}
		return new ReplicatedSampleCursor(this, index);
	}
}

internal partial class BitCursor
{
	/// <summary>The source cursor (as its nested nodes use it).</summary>
	protected IChannelIterator Source
	{
		get { return source; }
	}

	/// <summary>The bit of the source value (the whole value while no bit is selected).</summary>
	public virtual bool CurrentBool
	{
		get { return mask == -1 ? source.CurrentBool : ((int)source.CurrentDouble & mask) != 0; }
	}

	public virtual double CurrentDouble
	{
		get { return CurrentBool ? 1.0 : 0.0; }
	}

	public int CompareTo(object obj)
	{
		return signalId.CompareTo(obj is SignalId ? (SignalId)obj : ((BitCursor)obj).signalId);
	}
}

internal partial class BitMaskCursor
{
	public virtual double CurrentDouble
	{
		get { return CurrentBool ? 1.0 : 0.0; }
	}

	public int CompareTo(object obj)
	{
		return signalId.CompareTo(obj is SignalId ? (SignalId)obj : ((BitMaskCursor)obj).signalId);
	}
}

internal partial class SignalCursor
{
	/// <summary>The cursor of the same signal at a coarser step.</summary>
	protected SignalCursor(SignalCursor other, int timebase)
		: this(other.signalId, other.available, timebase, other.state)
	{
	}

	public virtual DataType NativeDataType
	{
		get { return signalId.Digital ? DataType.BOOL : DataType.qualeliaFloat; }
	}

	public int CompareTo(object obj)
	{
		return signalId.CompareTo(obj is SignalId ? (SignalId)obj : ((SignalCursor)obj).signalId);
	}
}

internal partial class BufferCursor
{
	/// <summary>The cursor over the same buffer at a coarser step.</summary>
	protected BufferCursor(BufferCursor other, int timebase)
	{
		signalId = other.signalId;
		this.timebase = timebase;
		block = other.block;
		analogData = other.analogData;
		iterator = analogData.CreateIterator(new TimeRange(-1L, -1L));
	}

	public virtual void GotoX(long x)
	{
		iterator.GotoX(x);
	}

	public int CompareTo(object obj)
	{
		return signalId.CompareTo(obj is SignalId ? (SignalId)obj : ((BufferCursor)obj).signalId);
	}
}
