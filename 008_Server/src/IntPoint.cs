/*
 * Reads 32-bit signed samples and returns raw * m_scale + m_offset converted to the requested
 * type. AtIndex hands finer step widths to ReplicatedSampleCursor and otherwise copies itself with
 * the same scale and offset.
 */
using qualelia;

internal class IntPoint: IPointOperation
{
    // copy constructor to enable pattern to create good performing copy
    // constructors on derived classes without enums, delegates or virtual
    // functions
    protected IntPoint(IntPoint x, int newStepWidth): base(x, newStepWidth)
    {
		this.m_scale = x.m_scale;
		this.m_offset = x.m_offset;
    }

    // constructor
    public IntPoint(qualelia.SignalId signal, int vectorSize, int stepWidth,
		                      double scale, double offset)
        : base(signal, vectorSize, stepWidth)
    {
		this.m_offset = offset;
		this.m_scale = scale;
	}

    public override qualelia.DataType NativeDataType
    {
        get { return qualelia.DataType.dtInt; }
    }

    public override float CurrentFloat
    {
        get { return (float)(ReadInt32() * m_scale + m_offset); }
    }

    public override short CurrentInt16
    {
        // Narrowing goes through int and keeps the low 16 bits, so raw 1000 with scale 50 gives
        // 50000, which is returned as -15536.
        get { return (short)(int)(ReadInt32() * m_scale + m_offset); }
    }

    public override bool CurrentBool
    {
        // With scale 1 and offset -3, raw 3 gives false and every other raw value gives true.
        get { return (ReadInt32() * m_scale + m_offset) != 0; }
    }

    public override uint CurrentUInt32
    {
        get { return (uint)(ReadInt32() * m_scale + m_offset); }
    }

    public override double CurrentDouble
    {
        get { return (double)(ReadInt32() * m_scale + m_offset); }
    }

    public override long CurrentInt64
    {
        get { return (long)(ReadInt32() * m_scale + m_offset); }
    }

    // returns the reduced signal
    public override IChannelIterator AtIndex(int stepWidth)
    {
        if (stepWidth < this.ts)
            return new ReplicatedSampleCursor(this, stepWidth);

        // The copy keeps scale and offset, so the reduced signal converts values the same way.
        return new IntPoint(this, stepWidth);
    }

    private double m_offset;
    private double m_scale;
}
