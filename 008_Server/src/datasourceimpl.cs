/*
 * Decodes fixed-layout sample buffers into typed signal values, with one reader object per signal.
 * SignalReader holds the cursor. SetBasePointer fixes where the signal's data starts, GotoX and
 * NextX turn a time coordinate into a sample index, and Next steps that index. GetElementAddress
 * maps the index into the block-interleaved buffer using the shared static BlockDuration and
 * BlockStride plus the per-reader stride. Each subclass picks a raw element width, may reorder or
 * convert its bytes, and exposes the value through Float/Short/Bool/UInt/Double/LongValue, mostly
 * as raw * scale + offset. CursorAt returns a copy of the same reader type for an equal or coarser
 * time base, and otherwise wraps the reader in FallbackCursor.
 */
using System;
using ValueKind = SampleEncoding;
using StreamLayoutConstants = TimeBounds;
using FallbackCursor = ReplicatedSampleCursor;
using FloatConversionHelpers = CrcHelper;

internal abstract partial class SignalReader : IChannelIterator, IComparable
{
	/// <summary>
	/// Shared by every reader: the time span one block of the buffer covers, in the same ticks as
	/// timeBase. BlockDuration / timeBase gives samples per block and must come out nonzero before
	/// any read, or the address arithmetic throws DivideByZeroException.
	/// </summary>
	internal static int BlockDuration;

	/// <summary>
	/// Bytes from the start of one block to the start of the next, also shared by every reader, so
	/// changing it moves the layout for all instances at once.
	/// </summary>
	internal static int BlockStride;

	protected qualelia.SignalId signalId;

	/// <summary>
	/// Ticks per sample for this reader. It divides the time coordinates in GotoX and NextX and
	/// also BlockDuration, so it must be positive.
	/// </summary>
	protected int timeBase;

	/// <summary>
	/// Byte distance between consecutive samples inside one block. It starts at 0, which would put
	/// every sample of a block at the same address until the Stride setter assigns a real value.
	/// </summary>
	protected int stride;

	/// <summary>
	/// Holds the signal's byte offset until SetBasePointer folds it into basePointer. From then on
	/// it is the sample position counted from Start.
	/// </summary>
	protected int index;

	/// <summary>
	/// Exclusive sample limit checked by IsEndOfBuffer; GotoX recomputes it.
	/// </summary>
	protected int endIndex;

	/// <summary>
	/// Address of this signal's first byte. GetElementAddress and every Read* method add block and
	/// slot offsets to it.
	/// </summary>
	protected unsafe byte* basePointer;

	static SignalReader()
	{
		// Both layout statics start at zero and must be assigned before any reader reads data.
		SignalReader.BlockDuration = 0;
		SignalReader.BlockStride = 0;
	}

	/// <summary>
	/// Stride starts at 0 and the data offset is parked in index, so SetBasePointer has to run
	/// before any positioning or read.
	/// </summary>
	public SignalReader(qualelia.SignalId signalId, int dataOffset, int timeBase)
	{
		this.signalId = signalId;
		this.timeBase = timeBase;
		this.stride = 0;
		this.index = dataOffset;
	}

	/// <summary>
	/// Adds the parked byte offset to the buffer start and resets index to 0. Call it once, before
	/// GotoX, because a later call would treat the current sample index as a byte offset. Example:
	/// codedData at 0x2000 with dataOffset 12 gives basePointer 0x200C.
	/// </summary>
	public unsafe void SetBasePointer(byte* codedData)
	{
		this.basePointer = codedData + this.index;
		this.index = 0;
	}

	public int Stride
	{
		get
		{
			return this.stride;
		}
		set
		{
			this.stride = value;
		}
	}

	/// <summary>
	/// Writes 1 to *dataType and returns how many bytes basePointer lies past data. With data at
	/// 0x1000 and basePointer at 0x1040 it returns 64.
	/// </summary>
	public virtual unsafe int WriteMarker(byte* data, ushort* dataType)
	{
		*dataType = 1;
		// Both pointers are cast to long so the subtraction happens in 64 bits before the result
		// is narrowed to int.
		return (int)((long)this.basePointer - (long)data);
	}

	public virtual ValueKind Kind
	{
		get
		{
			return ValueKind.Normal;
		}
	}

	public virtual qualelia.SignalId SignalId
	{
		get
		{
			return this.signalId;
		}
	}

	public virtual int TimeBase
	{
		get
		{
			return this.timeBase;
		}
	}

	public virtual bool BoolValue
	{
		get
		{
			return false;
		}
	}

	public virtual qualelia.DataType DataType
	{
		get
		{
			// Fallback numeric type code; readers of other element widths override it with their
			// own code.
			return (qualelia.DataType)2;
		}
	}

	/// <summary>
	/// Moves one sample forward with no bound check, so pair it with IsEndOfBuffer.
	/// </summary>
	public virtual void Next()
	{
		this.index += 1;
	}

	/// <summary>
	/// True once index reaches endIndex. Because endIndex comes from GotoX, position with GotoX
	/// before relying on this check.
	/// </summary>
	public virtual bool IsEndOfBuffer()
	{
		bool result;
		if (this.index < this.endIndex)
		{
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Recomputes the end limit from the whole cycle span, then places index at x. Example:
	/// CycleCount 10, CycleTicks 1000 and timeBase 100 give endIndex 100. With Start 5000, x = 5250
	/// lands on index 2 because integer division drops the remaining 50 ticks. Any x at or before
	/// Start clamps to index 0.
	/// </summary>
	public virtual void GotoX(long x)
	{
		// The product is computed in int before dividing, so CycleCount * CycleTicks must fit in
		// int.
		this.endIndex = StreamLayoutConstants.CycleCount * StreamLayoutConstants.CycleTicks / this.timeBase;
		if (x <= StreamLayoutConstants.Start)
		{
			this.index = 0;
		}
		else
		{
			// The difference is narrowed to int and divided as uint, so it must fit in int. The
			// Start clamp above keeps it non-negative on this path.
			this.index = (int)((uint)(int)(x - StreamLayoutConstants.Start) / (uint)this.timeBase);
		}
	}

	/// <summary>
	/// Uses the same index formula as GotoX but has no Start clamp and leaves endIndex alone.
	/// Callers therefore pass x at or after Start and keep the limit from the last GotoX.
	/// </summary>
	public virtual void NextX(long x)
	{
		this.index = (int)((uint)(int)(x - StreamLayoutConstants.Start) / (uint)this.timeBase);
	}

	/// <summary>
	/// Inverse of GotoX, widened to long before multiplying. Index 2 with timeBase 100 and Start
	/// 5000 gives 5200, the start of that sample's tick range, not the x that was passed in.
	/// </summary>
	public virtual long CurrentX
	{
		get
		{
			long elapsed = (long)this.timeBase * this.index;
			return StreamLayoutConstants.Start + elapsed;
		}
	}

	/// <summary>
	/// Time just past the last sample, built from endIndex the same way CurrentX is built from
	/// index.
	/// </summary>
	public virtual long EndX
	{
		get
		{
			long elapsed = (long)this.timeBase * this.endIndex;
			return StreamLayoutConstants.Start + elapsed;
		}
	}

	/// <summary>
	/// Spans Start to End regardless of the current position or time base.
	/// </summary>
	public virtual qualelia.TimeRange TimeRange
	{
		get
		{
			return new qualelia.TimeRange(StreamLayoutConstants.Start, StreamLayoutConstants.End);
		}
	}

	/// <summary>
	/// Maps the sample index into the block layout. Samples per block = BlockDuration / timeBase,
	/// block = index / that, and slot = index % that, scaled by stride. Example: BlockDuration 1000
	/// and timeBase 10 give 100 per block, so index 250 falls in block 2, slot 50, at basePointer +
	/// 2 * BlockStride + 50 * stride.
	/// </summary>
	protected unsafe byte* GetElementAddress()
	{
		int sample = this.index;
		int block = sample / (SignalReader.BlockDuration / this.timeBase);
		int offsetInBlock = this.stride * (sample % (SignalReader.BlockDuration / this.timeBase));
		return this.basePointer + SignalReader.BlockStride * block + offsetInBlock;
	}

	/// <summary>
	/// Each Read* method repeats the GetElementAddress arithmetic and reinterprets the bytes there
	/// as its type in machine byte order. Subclasses override them to reorder or convert, and the
	/// value properties call them, so one override changes every derived value.
	/// </summary>
	protected virtual unsafe float ReadSingle()
	{
		int sample = this.index;
		int block = sample / (SignalReader.BlockDuration / this.timeBase);
		int offsetInBlock = this.stride * (sample % (SignalReader.BlockDuration / this.timeBase));
		return *(float*)(this.basePointer + SignalReader.BlockStride * block + offsetInBlock);
	}

	protected virtual unsafe ushort ReadUInt16()
	{
		int sample = this.index;
		int block = sample / (SignalReader.BlockDuration / this.timeBase);
		int offsetInBlock = this.stride * (sample % (SignalReader.BlockDuration / this.timeBase));
		return *(ushort*)(this.basePointer + SignalReader.BlockStride * block + offsetInBlock);
	}

	protected virtual unsafe short ReadInt16()
	{
		int sample = this.index;
		int block = sample / (SignalReader.BlockDuration / this.timeBase);
		int offsetInBlock = this.stride * (sample % (SignalReader.BlockDuration / this.timeBase));
		return *(short*)(this.basePointer + SignalReader.BlockStride * block + offsetInBlock);
	}

	protected virtual unsafe uint ReadUInt32()
	{
		int sample = this.index;
		int block = sample / (SignalReader.BlockDuration / this.timeBase);
		int offsetInBlock = this.stride * (sample % (SignalReader.BlockDuration / this.timeBase));
		return *(uint*)(this.basePointer + SignalReader.BlockStride * block + offsetInBlock);
	}

	protected virtual unsafe int ReadInt32()
	{
		int sample = this.index;
		int block = sample / (SignalReader.BlockDuration / this.timeBase);
		int offsetInBlock = this.stride * (sample % (SignalReader.BlockDuration / this.timeBase));
		return *(int*)(this.basePointer + SignalReader.BlockStride * block + offsetInBlock);
	}

	protected virtual unsafe ulong ReadUInt64()
	{
		int sample = this.index;
		int block = sample / (SignalReader.BlockDuration / this.timeBase);
		int offsetInBlock = this.stride * (sample % (SignalReader.BlockDuration / this.timeBase));
		// The eight bytes are read as long and reinterpreted as ulong, so a set top bit yields a
		// value at or above 2^63 rather than a negative one.
		return (ulong)(*(long*)(this.basePointer + SignalReader.BlockStride * block + offsetInBlock));
	}

	protected virtual unsafe long ReadInt64()
	{
		int sample = this.index;
		int block = sample / (SignalReader.BlockDuration / this.timeBase);
		int offsetInBlock = this.stride * (sample % (SignalReader.BlockDuration / this.timeBase));
		return *(long*)(this.basePointer + SignalReader.BlockStride * block + offsetInBlock);
	}

	protected virtual unsafe double ReadDouble()
	{
		int sample = this.index;
		int block = sample / (SignalReader.BlockDuration / this.timeBase);
		int offsetInBlock = this.stride * (sample % (SignalReader.BlockDuration / this.timeBase));
		return *(double*)(this.basePointer + SignalReader.BlockStride * block + offsetInBlock);
	}
}

/// <summary>
/// Reads 4-byte floats through ReadSingle and reports raw * scale + offset. Its subclasses either
/// change only Kind or replace ReadSingle with a conversion from a raw integer word; all of them
/// inherit these scaled properties.
/// </summary>
internal class LinearScaledReader : SignalReader
{
	private readonly double scale;

	private readonly double offset;

	/// <summary>
	/// Copy constructor used by CursorAt. The base takes position state from source with the new
	/// time base, and the coefficients carry over unchanged.
	/// </summary>
	protected LinearScaledReader(LinearScaledReader source, int timeBase) : base(source, timeBase)
	{
		this.scale = source.scale;
		this.offset = source.offset;
	}

	public LinearScaledReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase)
	{
		this.offset = offset;
		this.scale = scale;
	}

	public override float FloatValue
	{
		get
		{
			// Computed in double, then narrowed. Example: raw 1.5 with scale 2 and offset 0.25
			// gives 3.25.
			return (float)(this.ReadSingle() * this.scale + this.offset);
		}
	}

	public override short ShortValue
	{
		get
		{
			// The value goes through int first, so the fraction is truncated toward zero (3.75
			// becomes 3, -3.75 becomes -3) before the int is cut to 16 bits.
			return (short)(int)(this.ReadSingle() * this.scale + this.offset);
		}
	}

	public override bool BoolValue
	{
		get
		{
			// Exact comparison with zero after scaling. With scale 2 and offset -4, a raw 2.0
			// reads false and any other raw reads true.
			return this.ReadSingle() * this.scale + this.offset != 0.0;
		}
	}

	public override uint UIntValue
	{
		get
		{
			return (uint)(this.ReadSingle() * this.scale + this.offset);
		}
	}

	public override double DoubleValue
	{
		get
		{
			return this.ReadSingle() * this.scale + this.offset;
		}
	}

	public override long LongValue
	{
		get
		{
			return (long)(this.ReadSingle() * this.scale + this.offset);
		}
	}

	/// <summary>
	/// An equal or coarser time base gets a copy of this reader type at requestedTimeBase. A finer
	/// one goes to FallbackCursor with this reader as its source. Every subclass repeats this
	/// override so the copy keeps the subclass's decoding.
	/// </summary>
	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new LinearScaledReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}
}

/// <summary>
/// Decodes exactly like LinearScaledReader; only Kind differs, reporting Reversed.
/// </summary>
internal class LinearScaledReaderVariantOne : LinearScaledReader
{
	protected LinearScaledReaderVariantOne(LinearScaledReaderVariantOne source, int timeBase) : base(source, timeBase)
	{
	}

	public LinearScaledReaderVariantOne(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new LinearScaledReaderVariantOne(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.Reversed;
		}
	}
}

/// <summary>
/// Decodes exactly like LinearScaledReader; only Kind differs, reporting WordSwapped.
/// </summary>
internal class LinearScaledReaderVariantTwo : LinearScaledReader
{
	protected LinearScaledReaderVariantTwo(LinearScaledReaderVariantTwo source, int timeBase) : base(source, timeBase)
	{
	}

	public LinearScaledReaderVariantTwo(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new LinearScaledReaderVariantTwo(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.WordSwapped;
		}
	}
}

/// <summary>
/// Decodes exactly like LinearScaledReader; only Kind differs, reporting Transformed.
/// </summary>
internal class LinearScaledReaderVariantThree : LinearScaledReader
{
	protected LinearScaledReaderVariantThree(LinearScaledReaderVariantThree source, int timeBase) : base(source, timeBase)
	{
	}

	public LinearScaledReaderVariantThree(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new LinearScaledReaderVariantThree(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.Transformed;
		}
	}
}

/// <summary>
/// Reads the element as a raw 32-bit word and converts it with RawToSingle. The result then goes
/// through the inherited scale and offset in every property.
/// </summary>
internal class SingleFromUInt32Reader : LinearScaledReader
{
	protected SingleFromUInt32Reader(SingleFromUInt32Reader source, int timeBase) : base(source, timeBase)
	{
	}

	public SingleFromUInt32Reader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new SingleFromUInt32Reader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	protected override unsafe float ReadSingle()
	{
		return FloatConversionHelpers.RawToSingle(*(uint*)this.GetElementAddress());
	}
}

/// <summary>
/// Reads a raw 32-bit word and converts it with ToSingle before the inherited scaling.
/// </summary>
internal class SingleFromUInt32AltReader : LinearScaledReader
{
	protected SingleFromUInt32AltReader(SingleFromUInt32AltReader source, int timeBase) : base(source, timeBase)
	{
	}

	public SingleFromUInt32AltReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new SingleFromUInt32AltReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	protected override unsafe float ReadSingle()
	{
		return FloatConversionHelpers.ToSingle(*(uint*)this.GetElementAddress());
	}
}

/// <summary>
/// Reads a raw 64-bit word at the element address and converts it with ToSingle before the
/// inherited scaling.
/// </summary>
internal class SingleFromUInt64Reader : LinearScaledReader
{
	protected SingleFromUInt64Reader(SingleFromUInt64Reader source, int timeBase) : base(source, timeBase)
	{
	}

	public SingleFromUInt64Reader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new SingleFromUInt64Reader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	protected override unsafe float ReadSingle()
	{
		return FloatConversionHelpers.ToSingle(*(ulong*)this.GetElementAddress());
	}
}

/// <summary>
/// Reads a raw 32-bit word and converts it with AltToSingle before the inherited scaling.
/// </summary>
internal class SingleFromUInt32ConvReader : LinearScaledReader
{
	protected SingleFromUInt32ConvReader(SingleFromUInt32ConvReader source, int timeBase) : base(source, timeBase)
	{
	}

	public SingleFromUInt32ConvReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new SingleFromUInt32ConvReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	protected override unsafe float ReadSingle()
	{
		return FloatConversionHelpers.AltToSingle(*(uint*)this.GetElementAddress());
	}
}

/// <summary>
/// Reads a raw 64-bit word and converts it with AltToSingle before the inherited scaling.
/// </summary>
internal class SingleFromUInt64ConvReader : LinearScaledReader
{
	protected SingleFromUInt64ConvReader(SingleFromUInt64ConvReader source, int timeBase) : base(source, timeBase)
	{
	}

	public SingleFromUInt64ConvReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new SingleFromUInt64ConvReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	protected override unsafe float ReadSingle()
	{
		return FloatConversionHelpers.AltToSingle(*(ulong*)this.GetElementAddress());
	}
}

/// <summary>
/// Reads the element as an unsigned 32-bit word, passes it to BitsToSingle, then applies the
/// inherited scaling.
/// </summary>
internal class SingleFromInt32Reader : LinearScaledReader
{
	protected SingleFromInt32Reader(SingleFromInt32Reader source, int timeBase) : base(source, timeBase)
	{
	}

	public SingleFromInt32Reader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new SingleFromInt32Reader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	protected override unsafe float ReadSingle()
	{
		return FloatConversionHelpers.BitsToSingle(*(uint*)this.GetElementAddress());
	}
}

/// <summary>
/// Reads a 64-bit word, passes it to BitsToSingle, then applies the inherited scaling.
/// </summary>
internal class SingleFromInt64Reader : LinearScaledReader
{
	protected SingleFromInt64Reader(SingleFromInt64Reader source, int timeBase) : base(source, timeBase)
	{
	}

	public SingleFromInt64Reader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new SingleFromInt64Reader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	protected override unsafe float ReadSingle()
	{
		return FloatConversionHelpers.BitsToSingle(*(ulong*)this.GetElementAddress());
	}
}

/// <summary>
/// Reads each element as a 4-byte float through ReadSingle and returns it without scaling. DataType
/// stays the base code 2, and DoubleValue only widens the float.
/// </summary>
internal class DoubleReader : SignalReader
{
	protected DoubleReader(DoubleReader source, int timeBase) : base(source, timeBase)
	{
	}

	public DoubleReader(qualelia.SignalId signalId, int dataOffset, int timeBase) : base(signalId, dataOffset, timeBase)
	{
	}

	public override float FloatValue
	{
		get
		{
			return this.ReadSingle();
		}
	}

	public override short ShortValue
	{
		get
		{
			// The cast to int truncates toward zero, then the cast to short keeps the low 16 bits.
			return (short)(int)this.ReadSingle();
		}
	}

	public override bool BoolValue
	{
		get
		{
			// Any non-zero float reads true, and so does NaN because NaN never equals zero.
			return this.ReadSingle() != 0f;
		}
	}

	public override uint UIntValue
	{
		get
		{
			return (uint)this.ReadSingle();
		}
	}

	public override double DoubleValue
	{
		get
		{
			return this.ReadSingle();
		}
	}

	public override long LongValue
	{
		get
		{
			return (long)this.ReadSingle();
		}
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new DoubleReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}
}

/// <summary>
/// Decodes exactly like DoubleReader; only Kind differs, reporting Reversed.
/// </summary>
internal class DoubleReaderVariantOne : DoubleReader
{
	protected DoubleReaderVariantOne(DoubleReaderVariantOne source, int timeBase) : base(source, timeBase)
	{
	}

	public DoubleReaderVariantOne(qualelia.SignalId signalId, int dataOffset, int timeBase) : base(signalId, dataOffset, timeBase)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new DoubleReaderVariantOne(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.Reversed;
		}
	}
}

/// <summary>
/// Decodes exactly like DoubleReader; only Kind differs, reporting WordSwapped.
/// </summary>
internal class DoubleReaderVariantTwo : DoubleReader
{
	protected DoubleReaderVariantTwo(DoubleReaderVariantTwo source, int timeBase) : base(source, timeBase)
	{
	}

	public DoubleReaderVariantTwo(qualelia.SignalId signalId, int dataOffset, int timeBase) : base(signalId, dataOffset, timeBase)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new DoubleReaderVariantTwo(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.WordSwapped;
		}
	}
}

/// <summary>
/// Decodes exactly like DoubleReader; only Kind differs, reporting Transformed.
/// </summary>
internal class DoubleReaderVariantThree : DoubleReader
{
	protected DoubleReaderVariantThree(DoubleReaderVariantThree source, int timeBase) : base(source, timeBase)
	{
	}

	public DoubleReaderVariantThree(qualelia.SignalId signalId, int dataOffset, int timeBase) : base(signalId, dataOffset, timeBase)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new DoubleReaderVariantThree(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.Transformed;
		}
	}
}

/// <summary>
/// Reads signed 16-bit elements (type code 1) and scales them in every property except ShortValue,
/// which returns the raw element.
/// </summary>
internal class ShortScaledReader : SignalReader
{
	private readonly double scale;

	private readonly double offset;

	protected ShortScaledReader(ShortScaledReader source, int timeBase) : base(source, timeBase)
	{
		this.scale = source.scale;
		this.offset = source.offset;
	}

	public ShortScaledReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase)
	{
		this.offset = offset;
		this.scale = scale;
	}

	public override qualelia.DataType DataType
	{
		get
		{
			return (qualelia.DataType)1;
		}
	}

	public override float FloatValue
	{
		get
		{
			return (float)(this.ReadInt16() * this.scale + this.offset);
		}
	}

	public override short ShortValue
	{
		get
		{
			// Unscaled: with raw 100, scale 0.5 and offset 1, ShortValue is 100 while DoubleValue
			// is 51.
			return this.ReadInt16();
		}
	}

	public override bool BoolValue
	{
		get
		{
			return this.ReadInt16() * this.scale + this.offset != 0.0;
		}
	}

	public override uint UIntValue
	{
		get
		{
			return (uint)(this.ReadInt16() * this.scale + this.offset);
		}
	}

	public override double DoubleValue
	{
		get
		{
			return this.ReadInt16() * this.scale + this.offset;
		}
	}

	public override long LongValue
	{
		get
		{
			return (long)(this.ReadInt16() * this.scale + this.offset);
		}
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new ShortScaledReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}
}

/// <summary>
/// Sends the 16-bit element through SwapBytes16 before any use, so ShortValue and every scaled
/// value see the reordered word. Kind reports Reversed.
/// </summary>
internal class ByteSwappedShortReader : ShortScaledReader
{
	protected ByteSwappedShortReader(ByteSwappedShortReader source, int timeBase) : base(source, timeBase)
	{
	}

	public ByteSwappedShortReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new ByteSwappedShortReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.Reversed;
		}
	}

	protected override unsafe short ReadInt16()
	{
		ushort swapped = Module1.SwapBytes16(*(ushort*)this.GetElementAddress());
		// The ushort result is reinterpreted as short, so a word with its top bit set becomes
		// negative; for example, 0xFFFE becomes -2.
		return (short)swapped;
	}
}

/// <summary>
/// Signed 16-bit element whose lowest bit selects one of two linear scalings (type code 16). The
/// even pair is also passed to the base, so the properties not overridden here (ShortValue,
/// BoolValue, UIntValue, LongValue) ignore the bit and apply scale and offset to the raw value.
/// </summary>
internal class DualSlopeShortReader : ShortScaledReader
{
	private readonly double evenScale;

	private readonly double evenOffset;

	private readonly double oddScale;

	private readonly double oddOffset;

	/// <summary>
	/// Copies all four coefficients; the base copy constructor carries scale and offset.
	/// </summary>
	protected DualSlopeShortReader(DualSlopeShortReader source, int timeBase) : base(source, timeBase)
	{
		this.evenScale = source.evenScale;
		this.evenOffset = source.evenOffset;
		this.oddScale = source.oddScale;
		this.oddOffset = source.oddOffset;
	}

	/// <summary>
	/// scale and offset serve both as the even pair here and as the base coefficients.
	/// </summary>
	public DualSlopeShortReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset, double oddScale, double oddOffset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
		this.evenOffset = offset;
		this.evenScale = scale;
		this.oddOffset = oddOffset;
		this.oddScale = oddScale;
	}

	public override qualelia.DataType DataType
	{
		get
		{
			return (qualelia.DataType)16;
		}
	}

	public override float FloatValue
	{
		get
		{
			// An even raw uses evenScale * raw + evenOffset. An odd raw first drops the flag bit
			// by subtracting 1, then applies oddScale and oddOffset. Example: raw 7 with oddScale
			// 0.5 and oddOffset 10 gives 0.5 * 6 + 10 = 13. Raw -3 is odd in two's complement and
			// uses -4.
			short raw = this.ReadInt16();
			if ((raw & 1) == 0)
			{
				return (float)(this.evenScale * raw + this.evenOffset);
			}
			return (float)(this.oddScale * (raw - 1) + this.oddOffset);
		}
	}

	public override double DoubleValue
	{
		get
		{
			// Same selection rule as FloatValue, without the narrowing to float.
			short raw = this.ReadInt16();
			if ((raw & 1) == 0)
			{
				return this.evenScale * raw + this.evenOffset;
			}
			return this.oddScale * (raw - 1) + this.oddOffset;
		}
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new DualSlopeShortReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}
}

/// <summary>
/// Unsigned 16-bit element (type code 5) scaled as raw * scale + offset. ShortValue instead shifts
/// the raw word into the signed range.
/// </summary>
internal class UnsignedShortScaledReader : SignalReader
{
	private readonly double scale;

	private readonly double offset;

	protected UnsignedShortScaledReader(UnsignedShortScaledReader source, int timeBase) : base(source, timeBase)
	{
		this.scale = source.scale;
		this.offset = source.offset;
	}

	public UnsignedShortScaledReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase)
	{
		this.offset = offset;
		this.scale = scale;
	}

	public override qualelia.DataType DataType
	{
		get
		{
			return (qualelia.DataType)5;
		}
	}

	public override float FloatValue
	{
		get
		{
			return (float)(this.ReadUInt16() * this.scale + this.offset);
		}
	}

	public override short ShortValue
	{
		get
		{
			// Subtracts 32768 in int arithmetic, mapping 0..65535 onto -32768..32767 without
			// overflow: 0 gives -32768, 32768 gives 0, and 65535 gives 32767. Scale and offset are
			// not applied.
			return (short)(this.ReadUInt16() - 32768);
		}
	}

	public override bool BoolValue
	{
		get
		{
			return this.ReadUInt16() * this.scale + this.offset != 0.0;
		}
	}

	public override uint UIntValue
	{
		get
		{
			return (uint)(this.ReadUInt16() * this.scale + this.offset);
		}
	}

	public override double DoubleValue
	{
		get
		{
			return this.ReadUInt16() * this.scale + this.offset;
		}
	}

	public override long LongValue
	{
		get
		{
			return (long)(this.ReadUInt16() * this.scale + this.offset);
		}
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new UnsignedShortScaledReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}
}

/// <summary>
/// Sends the 16-bit element through SwapBytes16 before every inherited conversion, including the
/// 32768 shift in ShortValue. Kind reports Reversed.
/// </summary>
internal class ByteSwappedUnsignedShortReader : UnsignedShortScaledReader
{
	protected ByteSwappedUnsignedShortReader(ByteSwappedUnsignedShortReader source, int timeBase) : base(source, timeBase)
	{
	}

	public ByteSwappedUnsignedShortReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new ByteSwappedUnsignedShortReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.Reversed;
		}
	}

	protected override unsafe ushort ReadUInt16()
	{
		return Module1.SwapBytes16(*(ushort*)this.GetElementAddress());
	}
}

/// <summary>
/// Signed 32-bit element (type code 6). Every property applies scale and offset, including
/// ShortValue, which truncates the scaled double to int before keeping 16 bits.
/// </summary>
internal class IntScaledReader : SignalReader
{
	private readonly double scale;

	private readonly double offset;

	protected IntScaledReader(IntScaledReader source, int timeBase) : base(source, timeBase)
	{
		this.scale = source.scale;
		this.offset = source.offset;
	}

	public IntScaledReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase)
	{
		this.offset = offset;
		this.scale = scale;
	}

	public override qualelia.DataType DataType
	{
		get
		{
			return (qualelia.DataType)6;
		}
	}

	public override float FloatValue
	{
		get
		{
			// Example: raw -200 with scale 0.1 and offset 5 gives -15.
			return (float)(this.ReadInt32() * this.scale + this.offset);
		}
	}

	public override short ShortValue
	{
		get
		{
			return (short)(int)(this.ReadInt32() * this.scale + this.offset);
		}
	}

	public override bool BoolValue
	{
		get
		{
			return this.ReadInt32() * this.scale + this.offset != 0.0;
		}
	}

	public override uint UIntValue
	{
		get
		{
			return (uint)(this.ReadInt32() * this.scale + this.offset);
		}
	}

	public override double DoubleValue
	{
		get
		{
			return this.ReadInt32() * this.scale + this.offset;
		}
	}

	public override long LongValue
	{
		get
		{
			return (long)(this.ReadInt32() * this.scale + this.offset);
		}
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new IntScaledReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}
}

/// <summary>
/// Sends the element through SwapBytes32 and reinterprets the result as int. Kind reports Reversed.
/// </summary>
internal class ReversedIntReader : IntScaledReader
{
	protected ReversedIntReader(ReversedIntReader source, int timeBase) : base(source, timeBase)
	{
	}

	public ReversedIntReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new ReversedIntReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.Reversed;
		}
	}

	protected override unsafe int ReadInt32()
	{
		return (int)Module1.SwapBytes32(*(uint*)this.GetElementAddress());
	}
}

/// <summary>
/// Exchanges the two 16-bit halves of each element before the inherited scaling. Kind reports
/// WordSwapped.
/// </summary>
internal class WordSwappedIntReader : IntScaledReader
{
	protected WordSwappedIntReader(WordSwappedIntReader source, int timeBase) : base(source, timeBase)
	{
	}

	public WordSwappedIntReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new WordSwappedIntReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.WordSwapped;
		}
	}

	protected override unsafe int ReadInt32()
	{
		uint raw = *(uint*)this.GetElementAddress();
		// Rotating by 16 swaps the halves and keeps the byte order inside each, so 0x11223344
		// becomes 0x33441122. The cast then reinterprets the result as signed.
		return (int)(raw >> 16 | raw << 16);
	}
}

/// <summary>
/// Passes the raw word to ByteSwapped and reinterprets the result as int before scaling. Kind
/// reports Transformed.
/// </summary>
internal class TransformedIntReader : IntScaledReader
{
	protected TransformedIntReader(TransformedIntReader source, int timeBase) : base(source, timeBase)
	{
	}

	public TransformedIntReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new TransformedIntReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.Transformed;
		}
	}

	protected override unsafe int ReadInt32()
	{
		return (int)FloatConversionHelpers.ByteSwapped(*(uint*)this.GetElementAddress());
	}
}

/// <summary>
/// Unsigned 32-bit element (type code 3). All properties scale it except UIntValue, which returns
/// the raw word.
/// </summary>
internal class UnsignedIntScaledReader : SignalReader
{
	private readonly double scale;

	private readonly double offset;

	protected UnsignedIntScaledReader(UnsignedIntScaledReader source, int timeBase) : base(source, timeBase)
	{
		this.scale = source.scale;
		this.offset = source.offset;
	}

	public UnsignedIntScaledReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase)
	{
		this.offset = offset;
		this.scale = scale;
	}

	public override qualelia.DataType DataType
	{
		get
		{
			return (qualelia.DataType)3;
		}
	}

	public override float FloatValue
	{
		get
		{
			return (float)(this.ReadUInt32() * this.scale + this.offset);
		}
	}

	public override short ShortValue
	{
		get
		{
			// The scaled double goes to int first and then keeps its low 16 bits.
			return (short)(int)(this.ReadUInt32() * this.scale + this.offset);
		}
	}

	public override bool BoolValue
	{
		get
		{
			return this.ReadUInt32() * this.scale + this.offset != 0.0;
		}
	}

	public override uint UIntValue
	{
		get
		{
			// Raw and unscaled: raw 10 with scale 2 gives UIntValue 10 but LongValue 20.
			return this.ReadUInt32();
		}
	}

	public override double DoubleValue
	{
		get
		{
			return this.ReadUInt32() * this.scale + this.offset;
		}
	}

	public override long LongValue
	{
		get
		{
			return (long)(this.ReadUInt32() * this.scale + this.offset);
		}
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new UnsignedIntScaledReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}
}

/// <summary>
/// Sends the element through SwapBytes32 before every inherited conversion, including the raw
/// UIntValue. Kind reports Reversed.
/// </summary>
internal class ReversedUnsignedIntReader : UnsignedIntScaledReader
{
	protected ReversedUnsignedIntReader(ReversedUnsignedIntReader source, int timeBase) : base(source, timeBase)
	{
	}

	public ReversedUnsignedIntReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new ReversedUnsignedIntReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.Reversed;
		}
	}

	protected override unsafe uint ReadUInt32()
	{
		return Module1.SwapBytes32(*(uint*)this.GetElementAddress());
	}
}

/// <summary>
/// Exchanges the 16-bit halves before every inherited conversion. Kind reports WordSwapped.
/// </summary>
internal class WordSwappedUnsignedIntReader : UnsignedIntScaledReader
{
	protected WordSwappedUnsignedIntReader(WordSwappedUnsignedIntReader source, int timeBase) : base(source, timeBase)
	{
	}

	public WordSwappedUnsignedIntReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new WordSwappedUnsignedIntReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.WordSwapped;
		}
	}

	protected override unsafe uint ReadUInt32()
	{
		uint raw = *(uint*)this.GetElementAddress();
		// Example: 0xAABBCCDD becomes 0xCCDDAABB.
		return raw >> 16 | raw << 16;
	}
}

/// <summary>
/// Passes the raw word to ByteSwapped before every inherited conversion. Kind reports Transformed.
/// </summary>
internal class TransformedUnsignedIntReader : UnsignedIntScaledReader
{
	protected TransformedUnsignedIntReader(TransformedUnsignedIntReader source, int timeBase) : base(source, timeBase)
	{
	}

	public TransformedUnsignedIntReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new TransformedUnsignedIntReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.Transformed;
		}
	}

	protected override unsafe uint ReadUInt32()
	{
		return FloatConversionHelpers.ByteSwapped(*(uint*)this.GetElementAddress());
	}
}

/// <summary>
/// 8-byte double elements (type code 15) reported as raw * scale + offset in every property,
/// ShortValue included.
/// </summary>
internal class DoubleScaledReader : SignalReader
{
	private readonly double scale;

	private readonly double offset;

	protected DoubleScaledReader(DoubleScaledReader source, int timeBase) : base(source, timeBase)
	{
		this.scale = source.scale;
		this.offset = source.offset;
	}

	public DoubleScaledReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase)
	{
		this.offset = offset;
		this.scale = scale;
	}

	public override qualelia.DataType DataType
	{
		get
		{
			return (qualelia.DataType)15;
		}
	}

	public override float FloatValue
	{
		get
		{
			return (float)(this.ReadDouble() * this.scale + this.offset);
		}
	}

	public override short ShortValue
	{
		get
		{
			return (short)(int)(this.ReadDouble() * this.scale + this.offset);
		}
	}

	public override bool BoolValue
	{
		get
		{
			// Exact comparison with zero after scaling; a NaN element reads true.
			return this.ReadDouble() * this.scale + this.offset != 0.0;
		}
	}

	public override uint UIntValue
	{
		get
		{
			return (uint)(this.ReadDouble() * this.scale + this.offset);
		}
	}

	public override double DoubleValue
	{
		get
		{
			return this.ReadDouble() * this.scale + this.offset;
		}
	}

	public override long LongValue
	{
		get
		{
			return (long)(this.ReadDouble() * this.scale + this.offset);
		}
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new DoubleScaledReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}
}

/// <summary>
/// Reads the element as a 64-bit word and converts it with BigEndianToDouble before scaling. Kind
/// reports Reversed.
/// </summary>
internal class TransformedDoubleFromUInt64Reader : DoubleScaledReader
{
	protected TransformedDoubleFromUInt64Reader(TransformedDoubleFromUInt64Reader source, int timeBase) : base(source, timeBase)
	{
	}

	public TransformedDoubleFromUInt64Reader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new TransformedDoubleFromUInt64Reader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.Reversed;
		}
	}

	protected override unsafe double ReadDouble()
	{
		return FloatConversionHelpers.BigEndianToDouble(*(ulong*)this.GetElementAddress());
	}
}

/// <summary>
/// Reads a 64-bit word and converts it with WordSwappedToDouble before scaling. Kind reports
/// WordSwapped.
/// </summary>
internal class TransformedDoubleFromUInt64AltReader : DoubleScaledReader
{
	protected TransformedDoubleFromUInt64AltReader(TransformedDoubleFromUInt64AltReader source, int timeBase) : base(source, timeBase)
	{
	}

	public TransformedDoubleFromUInt64AltReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new TransformedDoubleFromUInt64AltReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.WordSwapped;
		}
	}

	protected override unsafe double ReadDouble()
	{
		return FloatConversionHelpers.WordSwappedToDouble(*(ulong*)this.GetElementAddress());
	}
}

/// <summary>
/// Reads a 64-bit word and converts it with ByteSwappedToDouble before scaling. Kind reports
/// Transformed.
/// </summary>
internal class TransformedDoubleFromUInt64AltTwoReader : DoubleScaledReader
{
	protected TransformedDoubleFromUInt64AltTwoReader(TransformedDoubleFromUInt64AltTwoReader source, int timeBase) : base(source, timeBase)
	{
	}

	public TransformedDoubleFromUInt64AltTwoReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase, scale, offset)
	{
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new TransformedDoubleFromUInt64AltTwoReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	public override ValueKind Kind
	{
		get
		{
			return ValueKind.Transformed;
		}
	}

	protected override unsafe double ReadDouble()
	{
		return FloatConversionHelpers.ByteSwappedToDouble(*(ulong*)this.GetElementAddress());
	}
}

/// <summary>
/// One unsigned byte per sample (type code 4). The properties read it straight from
/// GetElementAddress instead of through a Read* method.
/// </summary>
internal class ByteScaledReader : SignalReader
{
	private readonly double scale;

	private readonly double offset;

	protected ByteScaledReader(ByteScaledReader source, int timeBase) : base(source, timeBase)
	{
		this.scale = source.scale;
		this.offset = source.offset;
	}

	public ByteScaledReader(qualelia.SignalId signalId, int dataOffset, int timeBase, double scale, double offset) : base(signalId, dataOffset, timeBase)
	{
		this.offset = offset;
		this.scale = scale;
	}

	public override qualelia.DataType DataType
	{
		get
		{
			return (qualelia.DataType)4;
		}
	}

	public override unsafe float FloatValue
	{
		get
		{
			// The byte widens to 0..255 before scaling: raw 200 with scale 0.5 and offset -50
			// gives 50.
			byte* data = this.GetElementAddress();
			return (float)(this.scale * (*data) + this.offset);
		}
	}

	public override unsafe short ShortValue
	{
		get
		{
			// The raw byte widened to short, 0..255, with no scale or offset.
			return *this.GetElementAddress();
		}
	}

	public override unsafe bool BoolValue
	{
		get
		{
			byte* data = this.GetElementAddress();
			return this.scale * (*data) + this.offset != 0.0;
		}
	}

	public override unsafe uint UIntValue
	{
		get
		{
			byte* data = this.GetElementAddress();
			return (uint)(this.scale * (*data) + this.offset);
		}
	}

	public override unsafe double DoubleValue
	{
		get
		{
			byte* data = this.GetElementAddress();
			return this.scale * (*data) + this.offset;
		}
	}

	public override unsafe long LongValue
	{
		get
		{
			byte* data = this.GetElementAddress();
			return (long)(this.scale * (*data) + this.offset);
		}
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new ByteScaledReader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}
}

/// <summary>
/// Signed 64-bit element (type code 19) with no scaling. Every property converts the result of
/// ReadInt64 directly, so an override of ReadInt64 reaches all of them.
/// </summary>
internal class Int64Reader : SignalReader
{
	protected Int64Reader(Int64Reader source, int timeBase) : base(source, timeBase)
	{
	}

	public Int64Reader(qualelia.SignalId signalId, int dataOffset, int timeBase) : base(signalId, dataOffset, timeBase)
	{
	}

	public override qualelia.DataType DataType
	{
		get
		{
			return (qualelia.DataType)19;
		}
	}

	public override float FloatValue
	{
		get
		{
			// Converting long to float keeps about 24 significant bits, so magnitudes above
			// 16777216 may round.
			return this.ReadInt64();
		}
	}

	public override short ShortValue
	{
		get
		{
			// Keeps only the low 16 bits, so 70000 becomes 4464.
			return (short)this.ReadInt64();
		}
	}

	public override bool BoolValue
	{
		get
		{
			return this.ReadInt64() != 0L;
		}
	}

	public override uint UIntValue
	{
		get
		{
			// Keeps the low 32 bits, so -1 becomes 4294967295.
			return (uint)this.ReadInt64();
		}
	}

	public override double DoubleValue
	{
		get
		{
			return this.ReadInt64();
		}
	}

	public override long LongValue
	{
		get
		{
			return this.ReadInt64();
		}
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new Int64Reader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}
}

/// <summary>
/// Adds a fixed valueOffset to each raw 64-bit element. Every inherited property reads through
/// ReadInt64, so all of them see the shifted value.
/// </summary>
internal class OffsetInt64Reader : Int64Reader
{
	private readonly long valueOffset;

	/// <summary>
	/// Carries valueOffset into the copy so a cursor at a coarser time base keeps the same shift.
	/// </summary>
	protected OffsetInt64Reader(OffsetInt64Reader source, int timeBase) : base(source, timeBase)
	{
		this.valueOffset = source.valueOffset;
	}

	public OffsetInt64Reader(qualelia.SignalId signalId, int dataOffset, int timeBase, long valueOffset) : base(signalId, dataOffset, timeBase)
	{
		this.valueOffset = valueOffset;
	}

	public override IChannelIterator CursorAt(int requestedTimeBase)
	{
		if (requestedTimeBase >= this.timeBase)
		{
			return new OffsetInt64Reader(this, requestedTimeBase);
		}
		return new FallbackCursor(this, requestedTimeBase);
	}

	protected override unsafe long ReadInt64()
	{
		// Example: a stored 1000 with valueOffset 500 reads as 1500 in LongValue, DoubleValue and
		// the rest.
		return *(long*)this.GetElementAddress() + this.valueOffset;
	}
}
