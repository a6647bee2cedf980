/*
 * Reads 32-bit unsigned samples and returns raw * m_scale + m_offset in the requested type, except
 * CurrentUInt32, which returns the stored value unscaled. AtIndex passes finer step widths to
 * ReplicatedSampleCursor and otherwise copies itself.
 */
using qualelia;

internal class UIntPoint: IPointOperation
{
    // copy constructor to enable pattern to create good performing copy
    // constructors on derived classes without enums, delegates or virtual
    // functions
    protected UIntPoint(UIntPoint x, int newStepWidth): base(x, newStepWidth)
    {
		this.m_scale = x.m_scale;
		this.m_offset = x.m_offset;
    }

    // constructor
    public UIntPoint(qualelia.SignalId signal, int vectorSize, int stepWidth,
		                      double scale, double offset)
        : base(signal, vectorSize, stepWidth)
    {
		this.m_offset = offset;
		this.m_scale = scale;
	}

    public override qualelia.DataType NativeDataType
    {
        get { return qualelia.DataType.dtUint; }
    }

    public override float CurrentFloat
    {
        get { return (float)(ReadUInt32() * m_scale + m_offset); }
    }

    public override short CurrentInt16
    {
        // The scaled result is truncated to int and then to its low 16 bits, so 65537 becomes 1.
        get { return (short)(int)(ReadUInt32() * m_scale + m_offset); }
    }

    public override bool CurrentBool
    {
        get { return (ReadUInt32() * m_scale + m_offset) != 0; }
    }

    public override uint CurrentUInt32
    {
        // Unlike every other getter here, this is unscaled, so a raw 7 stays 7 whatever scale and
        // offset are.
        get { return ReadUInt32(); }
    }

    public override double CurrentDouble
    {
        get { return (double)(ReadUInt32() * m_scale + m_offset); }
    }

    public override long CurrentInt64
    {
        get { return (long)(ReadUInt32() * m_scale + m_offset); }
    }

    // returns the reduced signal
    public override IChannelIterator AtIndex(int stepWidth)
    {
        if (stepWidth < this.ts)
            return new ReplicatedSampleCursor(this, stepWidth);

        return new UIntPoint(this, stepWidth);
    }

    private double m_offset;
    private double m_scale;
}
