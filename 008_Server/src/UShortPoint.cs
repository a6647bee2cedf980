/*
 * Reads 16-bit unsigned samples and returns raw * m_scale + m_offset in the requested type, except
 * CurrentInt16. AtIndex passes finer step widths to ReplicatedSampleCursor and otherwise copies
 * itself with the same scale and offset.
 */
using qualelia;

internal class UShortPoint: IPointOperation
{
    // copy constructor to enable pattern to create good performing copy
    // constructors on derived classes without enums, delegates or virtual
    // functions
    protected UShortPoint(UShortPoint x, int newStepWidth): base(x, newStepWidth)
    {
		this.m_scale = x.m_scale;
		this.m_offset = x.m_offset;
    }

    // constructor
    public UShortPoint(qualelia.SignalId signal, int vectorSize, int stepWidth,
		                      double scale, double offset)
        : base(signal, vectorSize, stepWidth)
    {
		this.m_offset = offset;
		this.m_scale = scale;
	}

    public override qualelia.DataType NativeDataType
    {
        get { return qualelia.DataType.dtUshort; }
    }


    public override float CurrentFloat
    {
        get { return (float)(ReadUInt16() * m_scale + m_offset); }
    }

    public override short CurrentInt16
    {
        // Ignores scale and offset and shifts the unsigned range onto the signed one by
        // subtracting 0x8000: 0 becomes -32768, 32768 becomes 0 and 65535 becomes 32767.
        get { return (short)(ReadUInt16() - 0x8000); }
    }

    public override bool CurrentBool
    {
        get { return (ReadUInt16() * m_scale + m_offset) != 0; }
    }

    public override uint CurrentUInt32
    {
        // The scaled value is truncated toward zero, so 12.9 becomes 12.
        get { return (uint)(ReadUInt16() * m_scale + m_offset); }
    }

    public override double CurrentDouble
    {
        get { return (double)(ReadUInt16() * m_scale + m_offset); }
    }

    public override long CurrentInt64
    {
        get { return (long)(ReadUInt16() * m_scale + m_offset); }
    }

    // returns the reduced signal
    public override IChannelIterator AtIndex(int stepWidth)
    {
        if (stepWidth < this.ts)
            return new ReplicatedSampleCursor(this, stepWidth);

        return new UShortPoint(this, stepWidth);
    }

    private double m_offset;
    private double m_scale;
}
