/*
 * Reads integer and double signal samples straight from the block-organised buffer and decodes
 * each according to the byte order its Encoding reports. Every reader computes the address the
 * same way: samplesPerBlock = TicksPerBlock / StepCount, then baseAddress + BlockSize * block +
 * stride * slot. The readers differ only in how many bytes they read and how they reorder them.
 * AtIndex returns a copy of the same class at the index, or a ReplicatedSampleCursor for indices
 * below StepCount, so a positioned reader keeps its decoding.
 */
using qualelia;
using UShortColumn = UShortPoint;
using IntColumn = IntPoint;
using UIntColumn = UIntPoint;
using DoubleColumn = DoublePoint;

internal class Int16Series : AnalogPoint
{
    protected Int16Series(Int16Series other, int index)
        : base(other, index)
    { }

    public Int16Series(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    { }

    /// <summary>
    /// With StepCount 2, AtIndex(1) yields the cursor and AtIndex(2) a fresh Int16Series, which
    /// keeps this ReadInt16.
    /// </summary>
    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new Int16Series(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding { get { return SampleEncoding.BigEndian; } }

    /// <summary>
    /// A StepCount of zero, or one above TicksPerBlock, ends in DivideByZeroException in the
    /// addressing below.
    /// </summary>
    protected override unsafe short ReadInt16()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        // The two bytes are read as one ushort and passed through ByteOrder.Reverse, in line with
        // the big-endian Encoding this reader reports.
        ushort value = ByteOrder.Reverse(*(ushort*)sample);
        // In an unchecked context the cast keeps all 16 bits, so a result of 0xFFFF yields -1 and
        // 0x8000 yields -32768.
        return (short)value;
    }
}

/// <summary>
/// Unsigned twin of Int16Series; it reads and reorders the same way.
/// </summary>
internal class UInt16Series : UShortColumn
{
    protected UInt16Series(UInt16Series other, int index)
        : base(other, index)
    { }

    public UInt16Series(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    { }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new UInt16Series(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding { get { return SampleEncoding.BigEndian; } }

    protected override unsafe ushort ReadUInt16()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        ushort value = ByteOrder.Reverse(*(ushort*)sample);
        // No cast is needed, so 0xFFFF stays 65535.
        return value;
    }
}

/// <summary>
/// Four-byte signed reader that reports big-endian encoding.
/// </summary>
internal class Int32Series : IntColumn
{
    protected Int32Series(Int32Series other, int index)
        : base(other, index)
    { }

    public Int32Series(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    { }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new Int32Series(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding { get { return SampleEncoding.BigEndian; } }

    protected override unsafe int ReadInt32()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        // ByteOrder.Reverse is applied to the whole uint; the cast to int then keeps the bit
        // pattern, so 0xFFFFFFFF becomes -1.
        uint value = ByteOrder.Reverse(*(uint*)sample);
        return (int)value;
    }
}

/// <summary>
/// Signed four-byte reader whose 16-bit halves are stored in swapped order.
/// </summary>
internal class Int32SwappedSeries : IntColumn
{
    protected Int32SwappedSeries(Int32SwappedSeries other, int index)
        : base(other, index)
    { }

    public Int32SwappedSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    { }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new Int32SwappedSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding { get { return SampleEncoding.WordSwapped; } }

    protected override unsafe int ReadInt32()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        uint value = *(uint*)sample;
        // Swaps the two 16-bit halves. For 0x11223344, the right shift gives 0x00001122 and the
        // left shift gives 0x33440000, so OR-ing them yields 0x33441122. Bytes inside each half
        // keep their order.
        return (int)(value >> 16 | value << 16);
    }
}

internal class Int32AltSeries : IntColumn
{
    protected Int32AltSeries(Int32AltSeries other, int index)
        : base(other, index)
    { }

    public Int32AltSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    { }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new Int32AltSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding { get { return SampleEncoding.ByteSwapped; } }

    protected override unsafe int ReadInt32()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        // Reordering is left to CrcHelper.ByteSwapped; the int cast only reinterprets the bits.
        uint value = CrcHelper.ByteSwapped(*(uint*)sample);
        return (int)value;
    }
}

/// <summary>
/// Unsigned counterpart of Int32Series; no sign reinterpretation happens.
/// </summary>
internal class UInt32Series : UIntColumn
{
    protected UInt32Series(UInt32Series other, int index)
        : base(other, index)
    { }

    public UInt32Series(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    { }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new UInt32Series(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding { get { return SampleEncoding.BigEndian; } }

    protected override unsafe uint ReadUInt32()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        uint value = ByteOrder.Reverse(*(uint*)sample);
        return value;
    }
}

internal class UInt32SwappedSeries : UIntColumn
{
    protected UInt32SwappedSeries(UInt32SwappedSeries other, int index)
        : base(other, index)
    { }

    public UInt32SwappedSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    { }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new UInt32SwappedSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding { get { return SampleEncoding.WordSwapped; } }

    protected override unsafe uint ReadUInt32()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        uint value = *(uint*)sample;
        // Same half swap as Int32SwappedSeries, kept unsigned: 0x0000FFFF becomes 0xFFFF0000, that
        // is 4294901760.
        return value >> 16 | value << 16;
    }
}

/// <summary>
/// Unsigned four-byte reader for byte-swapped samples.
/// </summary>
internal class UInt32AltSeries : UIntColumn
{
    protected UInt32AltSeries(UInt32AltSeries other, int index)
        : base(other, index)
    { }

    public UInt32AltSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    { }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new UInt32AltSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding { get { return SampleEncoding.ByteSwapped; } }

    protected override unsafe uint ReadUInt32()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        uint value = CrcHelper.ByteSwapped(*(uint*)sample);
        // Returned unchanged from CrcHelper.ByteSwapped.
        return value;
    }
}

/// <summary>
/// Eight-byte reader returning full double precision.
/// </summary>
internal class DoubleSeries : DoubleColumn
{
    protected DoubleSeries(DoubleSeries other, int index)
        : base(other, index)
    { }

    public DoubleSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    { }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new DoubleSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding { get { return SampleEncoding.BigEndian; } }

    protected override unsafe double ReadDouble()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        ulong value = *(ulong*)sample;
        // All eight bytes are read in memory order and handed to CrcHelper.BigEndianToDouble,
        // which builds the double that is returned.
        return CrcHelper.BigEndianToDouble(value);
    }
}

internal class DoubleAltSeries : DoubleColumn
{
    protected DoubleAltSeries(DoubleAltSeries other, int index)
        : base(other, index)
    { }

    public DoubleAltSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    { }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new DoubleAltSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding { get { return SampleEncoding.WordSwapped; } }

    protected override unsafe double ReadDouble()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        ulong value = *(ulong*)sample;
        // Word-swapped eight-byte sample, converted by CrcHelper.WordSwappedToDouble.
        return CrcHelper.WordSwappedToDouble(value);
    }
}

internal class DoubleByteSwappedSeries : DoubleColumn
{
    protected DoubleByteSwappedSeries(DoubleByteSwappedSeries other, int index)
        : base(other, index)
    { }

    public DoubleByteSwappedSeries(SignalId id, int baseIndex, int step, double start, double delta)
        : base(id, baseIndex, step, start, delta)
    { }

    public override IChannelIterator AtIndex(int index)
    {
        if (index >= StepCount)
            return new DoubleByteSwappedSeries(this, index);

        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding { get { return SampleEncoding.ByteSwapped; } }

    protected override unsafe double ReadDouble()
    {
        int samplesPerBlock = IPointOperation.TicksPerBlock / StepCount;
        byte* sample = baseAddress + IPointOperation.BlockSize * (position / samplesPerBlock) + stride * (position % samplesPerBlock);
        ulong value = *(ulong*)sample;
        // Byte-swapped eight-byte sample, converted by CrcHelper.ByteSwappedToDouble.
        return CrcHelper.ByteSwappedToDouble(value);
    }
}
