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
