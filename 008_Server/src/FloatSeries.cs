/*
 * Decodes one float per signal sample from acquisition memory laid out in fixed-size blocks, and
 * adds cursors that turn that float into other value types. Every reader follows the same path.
 * AtIndex or Slice returns either a copy of the same concrete class placed at the index, or a
 * ReplicatedSampleCursor that wraps the reader. The read methods then use the inherited
 * baseAddress, position and stride to find the sample before a CrcHelper routine converts its
 * bits. The Series classes differ only in the encoding they report or in the conversion their
 * ReadSingle calls.
 */
using qualelia;
using ColumnBase = FloatPoint;

/// <summary>
/// Reports big-endian encoding and adds no read logic, so values come from ColumnBase's own
/// ReadSingle.
/// </summary>
internal class BigEndianFloatSeries : ColumnBase
{
    /// <summary>
    /// Only AtIndex uses this, to get a reader of this same class so the copy keeps its big-endian
    /// Encoding. The source reader and the index go straight to the ColumnBase copy constructor.
    /// </summary>
    protected BigEndianFloatSeries(BigEndianFloatSeries other, int index)
        : base(other, index)
    {

    }

    public BigEndianFloatSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    {

    }

    /// <summary>
    /// Indices below StepCount get a ReplicatedSampleCursor over this reader, and all others get a
    /// new BigEndianFloatSeries at that index. With StepCount 4, AtIndex(3) returns the cursor and AtIndex(4)
    /// returns a BigEndianFloatSeries. Building the derived class rather than ColumnBase is what keeps the
    /// Encoding override on the result.
    /// </summary>
    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new BigEndianFloatSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding => SampleEncoding.BigEndian;
}

/// <summary>
/// Same as BigEndianFloatSeries, but reports word-swapped encoding.
/// </summary>
internal class WordSwappedFloatSeries : ColumnBase
{
    protected WordSwappedFloatSeries(WordSwappedFloatSeries other, int index)
        : base(other, index)
    {

    }

    public WordSwappedFloatSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    {

    }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new WordSwappedFloatSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding => SampleEncoding.WordSwapped;
}

/// <summary>
/// Same as BigEndianFloatSeries, but reports byte-swapped encoding.
/// </summary>
internal class ByteSwappedFloatSeries : ColumnBase
{
    protected ByteSwappedFloatSeries(ByteSwappedFloatSeries other, int index)
        : base(other, index)
    {

    }

    public ByteSwappedFloatSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    {

    }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new ByteSwappedFloatSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding => SampleEncoding.ByteSwapped;
}

internal class Float32RawSeries : ColumnBase
{
    protected Float32RawSeries(Float32RawSeries other, int index)
        : base(other, index)
    {

    }

    public Float32RawSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    {

    }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new Float32RawSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    /// <summary>
    /// Finds the sample by splitting position into a block number and a slot within that block,
    /// then reads four bytes there. With TicksPerBlock 100 and StepCount 4 there are 25 samples per
    /// block, so position 60 is block 2, slot 10, at baseAddress + 2 * BlockSize + 10 * stride.
    /// </summary>
    protected override unsafe float ReadSingle()
    {
        // Integer division: a StepCount of zero throws DivideByZeroException here. A StepCount
        // above TicksPerBlock gives zero, so the next line throws instead.
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        // No byte reordering happens here; the four bytes go in memory order to
        // CrcHelper.RawToSingle.
        return CrcHelper.RawToSingle(*(uint*)sample);
    }
}

internal class Float32Series : ColumnBase
{
    protected Float32Series(Float32Series other, int index)
        : base(other, index)
    {

    }

    public Float32Series(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    {

    }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new Float32Series(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    /// <summary>
    /// Same block-and-slot addressing as Float32RawSeries; only the conversion differs, using
    /// CrcHelper.ToSingle on the uint.
    /// </summary>
    protected override unsafe float ReadSingle()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        return CrcHelper.ToSingle(*(uint*)sample);
    }
}

internal class Float64Series : ColumnBase
{
    protected Float64Series(Float64Series other, int index)
        : base(other, index)
    {

    }

    public Float64Series(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    {

    }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new Float64Series(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    /// <summary>
    /// Reads eight bytes at the slot and passes them to the ulong overload of CrcHelper.ToSingle.
    /// Because the method returns float, callers only ever get single precision from this reader.
    /// </summary>
    protected override unsafe float ReadSingle()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        return CrcHelper.ToSingle(*(ulong*)sample);
    }
}

internal class Float32AltSeries : ColumnBase
{
    protected Float32AltSeries(Float32AltSeries other, int index)
        : base(other, index)
    {

    }

    public Float32AltSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    {

    }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new Float32AltSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    protected override unsafe float ReadSingle()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        // Four-byte sample decoded by CrcHelper.AltToSingle.
        return CrcHelper.AltToSingle(*(uint*)sample);
    }
}

internal class Float64AltSeries : ColumnBase
{
    protected Float64AltSeries(Float64AltSeries other, int index)
        : base(other, index)
    {

    }

    public Float64AltSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    {

    }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new Float64AltSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    protected override unsafe float ReadSingle()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        // Eight-byte sample decoded by the ulong overload of CrcHelper.AltToSingle and returned as
        // float.
        return CrcHelper.AltToSingle(*(ulong*)sample);
    }
}

internal class Float32BitsSeries : ColumnBase
{
    protected Float32BitsSeries(Float32BitsSeries other, int index)
        : base(other, index)
    {

    }

    public Float32BitsSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    {

    }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new Float32BitsSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    protected override unsafe float ReadSingle()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        // Four-byte sample decoded by CrcHelper.BitsToSingle.
        return CrcHelper.BitsToSingle(*(uint*)sample);
    }
}

internal class Float64BitsSeries : ColumnBase
{
    protected Float64BitsSeries(Float64BitsSeries other, int index)
        : base(other, index)
    {

    }

    public Float64BitsSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    {

    }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new Float64BitsSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    protected override unsafe float ReadSingle()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        // Eight-byte sample decoded by the ulong overload of CrcHelper.BitsToSingle and returned
        // as float.
        return CrcHelper.BitsToSingle(*(ulong*)sample);
    }
}

/// <summary>
/// Every numeric view converts the float from ReadSingle. Each property access calls ReadSingle
/// again, so nothing is cached between them.
/// </summary>
internal class BlockCursor : IPointOperation
{
    protected BlockCursor(BlockCursor other, int index)
        : base(other, index)
    {

    }

    public BlockCursor(SignalId id, int baseIndex, int step)
        : base(id, baseIndex, step)
    {

    }

    public override float CurrentFloat => ReadSingle();

    /// <summary>
    /// Truncates toward zero to int, then narrows to 16 bits. In an unchecked context 70000.7f
    /// becomes 70000 and then 4464, its low 16 bits.
    /// </summary>
    public override short CurrentInt16 => (short)(int)ReadSingle();

    /// <summary>
    /// Any nonzero value counts as true, and so does NaN, because NaN compares unequal to
    /// everything. Both 0f and -0f give false.
    /// </summary>
    public override bool CurrentBool => ReadSingle() != 0f;

    /// <summary>
    /// Widening to double is exact for every float, so the double step changes no value before the
    /// truncating cast.
    /// </summary>
    public override uint CurrentUInt32 => (uint)(double)ReadSingle();

    public override double CurrentDouble => ReadSingle();

    /// <summary>
    /// Same path for long: -2.5f becomes -2.5 and then -2, since the cast truncates toward zero.
    /// </summary>
    public override long CurrentInt64 => (long)(double)ReadSingle();

    /// <summary>
    /// Indices below StepCount get a ReplicatedSampleCursor, and others get a BlockCursor copy at
    /// that index. Subclasses override this so the copy keeps their own type and Encoding.
    /// </summary>
    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new BlockCursor(this, index);

        return new ReplicatedSampleCursor(this, index);
    }
}

/// <summary>
/// BlockCursor that reports big-endian encoding. Its Slice copies into BigEndianBlockCursor so the
/// encoding carries over to the positioned reader.
/// </summary>
internal class BigEndianBlockCursor : BlockCursor
{
    protected BigEndianBlockCursor(BigEndianBlockCursor other, int index)
        : base(other, index)
    {

    }

    public BigEndianBlockCursor(SignalId id, int baseIndex, int step)
        : base(id, baseIndex, step)
    {

    }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new BigEndianBlockCursor(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding => SampleEncoding.BigEndian;
}

/// <summary>
/// Word-swapped counterpart of BigEndianBlockCursor.
/// </summary>
internal class WordSwappedBlockCursor : BlockCursor
{
    protected WordSwappedBlockCursor(WordSwappedBlockCursor other, int index)
        : base(other, index)
    {

    }

    public WordSwappedBlockCursor(SignalId id, int baseIndex, int step)
        : base(id, baseIndex, step)
    {

    }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new WordSwappedBlockCursor(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding => SampleEncoding.WordSwapped;
}
