/*
 * Reads one unsigned byte per sample straight from the address that GetSamplePointer computes,
 * rather than through the typed Read helpers. Every getter except CurrentInt16 converts it as
 * m_scale * byte + m_offset. The byte is widened before scaling, so raw values stay in 0 to 255.
 * AtIndex follows the same pattern as the other point types: finer step widths go to
 * ReplicatedSampleCursor, and the rest get a copy with the same scale and offset.
 */
using qualelia;

internal class BytePoint: IPointOperation
{
    // copy constructor to enable pattern to create good performing copy
    // constructors on derived classes without enums, delegates or virtual
    // functions
    protected BytePoint(BytePoint x, int newStepWidth): base(x, newStepWidth)
    {
		this.m_scale = x.m_scale;
		this.m_offset = x.m_offset;
    }

    // constructor
    public BytePoint(qualelia.SignalId signal, int vectorSize, int stepWidth,
		                      double scale, double offset)
        : base(signal, vectorSize, stepWidth)
    {
		this.m_offset = offset;
		this.m_scale = scale;
	}

    public override qualelia.DataType NativeDataType
    {
        get { return qualelia.DataType.dtByte; }
    }


    public override float CurrentFloat
    {
        get
        {
            unsafe
            {
                byte* p = GetSamplePointer();
                return (float)(m_scale * (*p) + m_offset);
            }
        }
    }

    public override short CurrentInt16
    {
        get
        {
            unsafe
            {
                byte* p = GetSamplePointer();
                // The value is unscaled: the byte widens to short, so 200 stays 200 whatever scale
                // and offset are.
                return *p;
            }
        }
    }

    public override bool CurrentBool
    {
        get
        {
            unsafe
            {
                byte* p = GetSamplePointer();
                // With scale 0.5 and offset -1, a byte of 2 gives 0 and so false, and any other
                // byte gives true.
                return (m_scale * *p + m_offset) != 0;
            }
        }
    }

    public override uint CurrentUInt32
    {
        get
        {
            unsafe
            {
                byte* p = GetSamplePointer();
                // The scaled double is truncated toward zero, so with scale 0.5 and offset 0 a
                // byte of 5 gives 2.5 and then 2.
                return (uint)(m_scale * *p + m_offset);
            }
        }
    }

    public override double CurrentDouble
    {
        get
        {
            unsafe
            {
                byte* p = GetSamplePointer();
                return (double)(m_scale * *p + m_offset);
            }
        }
    }

    public override long CurrentInt64
    {
        get
        {
            unsafe
            {
                byte* p = GetSamplePointer();
                return (long)(m_scale * *p + m_offset);
            }
        }
    }

    // returns the reduced signal
    public override IChannelIterator AtIndex(int stepWidth)
    {
        if (stepWidth < this.ts)
            return new ReplicatedSampleCursor(this, stepWidth);

        return new BytePoint(this, stepWidth);
    }

    private double m_offset;
    private double m_scale;
}
