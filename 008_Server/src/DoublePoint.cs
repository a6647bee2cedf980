using qualelia;

internal class DoublePoint: IPointOperation
{
    // copy constructor to enable pattern to create good performing copy
    // constructors on derived classes without enums, delegates or virtual
    // functions
    protected DoublePoint(DoublePoint x, int newStepWidth): base(x, newStepWidth)
    {
		this.m_scale = x.m_scale;
		this.m_offset = x.m_offset;
    }

    // constructor
    public DoublePoint(qualelia.SignalId signal, int vectorSize, int stepWidth,
		                      double scale, double offset)
        : base(signal, vectorSize, stepWidth)
    {
		this.m_offset = offset;
		this.m_scale = scale;
	}

    public override qualelia.DataType DataType
    {
        get { return qualelia.DataType.dtDouble; }
    }

    public override float GetValue
    {
        get { return (float)(ReadDouble() * m_scale + m_offset); }
    }

    public override short GetValueAsShort
    {
        get { return (short)(int)(ReadDouble() * m_scale + m_offset); }
    }

    public override bool GetValueAsBool
    {
        get { return (ReadDouble() * m_scale + m_offset) != 0; }
    }

    public override uint GetValueAsUint
    {
        get { return (uint)(ReadDouble() * m_scale + m_offset); }
    }

    public override double GetValueAsDouble
    {
        get { return (double)(ReadDouble() * m_scale + m_offset); }
    }

    public override long GetValueAsLong
    {
        get { return (long)(ReadDouble() * m_scale + m_offset); }
    }

    // returns the reduced signal
    public override IChannelIterator AtIndex(int stepWidth)
    {
        if (stepWidth < this.ts)
            return new ReplicatedSampleCursor(this, stepWidth);

        return new DoublePoint(this, stepWidth);
    }

    private double m_offset;
    private double m_scale;
}
