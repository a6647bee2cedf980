/*
 * Reads signal samples out of a raw buffer through unmanaged pointers. DiscretePoint takes one
 * 64-bit integer from ReadInt64 and converts it to each numeric property its base declares. The
 * three ScaledIntView types share one address computation and read 32 bits at that address. They
 * differ only in what they do with those bits before the signed scaling: pass them through
 * Module1.SwapBytes32, swap their 16-bit halves, or pass them through CrcHelper.ByteSwapped. Every type's AtIndex
 * compares the index with ts to choose between a new cursor of its own type and a
 * ReplicatedSampleCursor.
 */
using System;
using qualelia;

internal class DiscretePoint : IPointOperation
{
    protected DiscretePoint(DiscretePoint other, int index) : base(other, index) { }

    public DiscretePoint(SignalId signalId, int dataOffset, int typeLength)
        : base(signalId, dataOffset, typeLength)
    { }
    public override qualelia.DataType NativeDataType
    {
        get { return qualelia.DataType.LONGINT; }
    }
    /// <summary>
    /// Above 2^24 in magnitude the float conversion rounds, so large samples lose precision here;
    /// CurrentDouble rounds only above 2^53.
    /// </summary>
    public override float CurrentFloat
    {
        get { return ReadInt64(); }
    }
    public override short CurrentInt16
    {
        // In the default unchecked context this cast keeps only the low 16 bits, so 70000 reads as
        // 4464.
        get { return (short)ReadInt64(); }
    }
    public override bool CurrentBool
    {
        // Any nonzero sample, negative ones included, reads as true.
        get { return ReadInt64() != 0; }
    }
    /// <summary>
    /// Negative samples wrap here, so -1 reads as 4294967295.
    /// </summary>
    public override uint CurrentUInt32
    {
        get { return (uint)ReadInt64(); }
    }
    public override double CurrentDouble
    {
        get { return ReadInt64(); }
    }
    public override long CurrentInt64
    {
        get { return ReadInt64(); }
    }

    /// <summary>
    /// At or above ts the result is a new DiscretePoint built from this one; below it, a
    /// ReplicatedSampleCursor wraps this instance.
    /// </summary>
    public override IChannelIterator AtIndex(int index)
    {
        if (index >= ts)
            return new DiscretePoint(this, index);
        return new ReplicatedSampleCursor(this, index);
    }
}

internal class Scaled16Signal : ScaledIntView
{
    protected Scaled16Signal(Scaled16Signal other, int index) : base(other, index) { }

    public Scaled16Signal(SignalId signalId, int dataOffset, int typeLength, double minvalue, double maxvalue)
        : base(signalId, dataOffset, typeLength, minvalue, maxvalue)
    { }
    public override IChannelIterator AtIndex(int index)
    {
        if (index >= ts)
            return new Scaled16Signal(this, index);
        return new ReplicatedSampleCursor(this, index);
    }


    public override SampleEncoding Encoding
    {
        get { return SampleEncoding.Int16; }
    }

    unsafe protected override float ReadSingle()
    {
        long byteOffsetInBuf = 0;
        {
            // Example: if TicksPerBlock / ts is 4 and position is 9, offs is stride * 1 and the address is
            // 2 * BlockSize + baseAddress + stride.
            int nInDbl = IPointOperation.TicksPerBlock / ts;
            int offs = stride * (position % nInDbl);
            byteOffsetInBuf = IPointOperation.BlockSize * (position / nInDbl) + (long)baseAddress + offs;
        }
        // The sum above is used directly as an address; the 32 bits there go through Module1.SwapBytes32,
        // are reinterpreted as signed, then scaled.
        return (float)((int)Module1.SwapBytes32(*(uint*)byteOffsetInBuf) * 1.52587890625e-05);
    }
};

internal class SwappedWordSignal : ScaledIntView
{
    protected SwappedWordSignal(SwappedWordSignal other, int index) : base(other, index) { }

    public SwappedWordSignal(SignalId signalId, int dataOffset, int typeLength, double minvalue, double maxvalue)
        : base(signalId, dataOffset, typeLength, minvalue, maxvalue)
    { }
    public override IChannelIterator AtIndex(int index)
    {
        if (index >= ts)
            return new SwappedWordSignal(this, index);
        return new ReplicatedSampleCursor(this, index);
    }


    public override SampleEncoding Encoding
    {
        get { return SampleEncoding.Int16Word; }
    }

    unsafe protected override float ReadSingle()
    {
        long byteOffsetInBuf = 0;
        {
            int nInDbl = IPointOperation.TicksPerBlock / ts;
            int offs = stride * (position % nInDbl);
            byteOffsetInBuf = IPointOperation.BlockSize * (position / nInDbl) + (long)baseAddress + offs;
        }
        // Reads 32 bits at the same address the other scaled types compute.
        UInt32 value = *(UInt32*)byteOffsetInBuf;
        // Swaps the 16-bit halves before the signed reinterpretation, so 0x12345678 becomes
        // 0x56781234.
        return (float)((int)(value >> 16 | value << 16) * 1.52587890625e-05);
    }
};

internal class DecodedWordSignal : ScaledIntView
{
    protected DecodedWordSignal(DecodedWordSignal other, int index) : base(other, index) { }

    public DecodedWordSignal(SignalId signalId, int dataOffset, int typeLength, double minvalue, double maxvalue)
        : base(signalId, dataOffset, typeLength, minvalue, maxvalue)
    { }
    public override IChannelIterator AtIndex(int index)
    {
        if (index >= ts)
            return new DecodedWordSignal(this, index);
        return new ReplicatedSampleCursor(this, index);
    }

    public override SampleEncoding Encoding
    {
        get { return SampleEncoding.UnsignedInt16; }
    }

    unsafe protected override float ReadSingle()
    {
        long byteOffsetInBuf = 0;
        {
            int nInDbl = IPointOperation.TicksPerBlock / ts;
            int offs = stride * (position % nInDbl);
            byteOffsetInBuf = IPointOperation.BlockSize * (position / nInDbl) + (long)baseAddress + offs;
        }
        // Same read as Scaled16Signal, but the bits pass through CrcHelper.ByteSwapped before the signed
        // reinterpretation and scaling.
        return (float)((int)CrcHelper.ByteSwapped(*(uint*)byteOffsetInBuf) * 1.52587890625e-05);
    }
};
