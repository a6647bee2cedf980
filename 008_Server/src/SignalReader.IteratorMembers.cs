// The rest of the base of the readers in datasourceimpl.cs (the same sample reader as IPointOperation under
// other names): the copy of a reader at a coarser step, the values each reader gives and the channel iterator
// members under the names of IChannelIterator.
using System;

internal abstract partial class SignalReader
{
	// copy of a reader at a step that is a multiple of its own: every (timeBase / source.timeBase)-th sample
	// of the same data, so the stride within a vector grows by that factor
	protected unsafe SignalReader(SignalReader source, int timeBase)
	{
		this.signalId = source.signalId;
		this.timeBase = timeBase;
		this.stride = source.stride * (timeBase / source.timeBase);
		this.basePointer = source.basePointer;
		this.index = source.basePointer == null ? source.index : (int)((long)source.index * source.timeBase / timeBase);
		this.endIndex = (int)((long)source.endIndex * source.timeBase / timeBase);
	}

	public abstract float FloatValue { get; }

	public abstract short ShortValue { get; }

	public abstract uint UIntValue { get; }

	public abstract double DoubleValue { get; }

	public abstract long LongValue { get; }

	public abstract IChannelIterator CursorAt(int requestedTimeBase);

	public IChannelIterator AtIndex(int timeshift)
	{
		return this.CursorAt(timeshift);
	}

	public int xBase
	{
		get { return this.TimeBase; }
	}

	public double CurrentDouble
	{
		get { return this.DoubleValue; }
	}

	public bool CurrentBool
	{
		get { return this.BoolValue; }
	}

	public qualelia.DataType NativeDataType
	{
		get { return this.DataType; }
	}

	public bool IsEob()
	{
		return this.IsEndOfBuffer();
	}

	// orders by signal id; compares with a SignalId too (as the other readers)
	public int CompareTo(object obj)
	{
		return this.signalId.CompareTo(obj is qualelia.SignalId ? (qualelia.SignalId)obj : ((SignalReader)obj).signalId);
	}
}
