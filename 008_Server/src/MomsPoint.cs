/*
 * Extends AnalogPoint for 16-bit samples whose lowest bit chooses between two linear conversions.
 * Only CurrentFloat and CurrentDouble look at that bit. The other getters come from AnalogPoint
 * and use the scale and offset held there, which the constructor fills from the same arguments.
 * AtIndex copies all four factors, so a reduced cursor decodes both kinds of value the same way.
 */
using qualelia;

internal class MomsPoint: AnalogPoint
{
    // copy constructor to enable pattern to create good performing copy
    // constructors on derived classes without enums, delegates or virtual
    // functions
    protected MomsPoint(MomsPoint x, int newStepWidth): base(x, newStepWidth)
    {
	    this.m_scale = x.m_scale;
	    this.m_offset = x.m_offset;
        this.m_scale_moms = x.m_scale_moms;
        this.m_offset_moms = x.m_offset_moms;
    }

    // constructor
    public MomsPoint(qualelia.SignalId signal, int vectorSize, int stepWidth,
		                      double scale, double offset, double scale_moms, double offset_moms)
        : base(signal, vectorSize, stepWidth, scale, offset)
    {
		this.m_offset = offset;
		this.m_scale = scale;
        this.m_offset_moms = offset_moms;
        this.m_scale_moms = scale_moms;
	}

    public override qualelia.DataType NativeDataType
    {
        get { return qualelia.DataType.dtMoms; }
    }

    public override float CurrentFloat
    {
        get
        {
            short val = ReadInt16();
            // Even values use m_scale and m_offset as read. Odd values drop the flag bit by
            // subtracting 1 and use the second pair. For example, 201 becomes m_scale_moms * 200 +
            // m_offset_moms, and -3 becomes m_scale_moms * -4 + m_offset_moms.
            if ((val & 0x0001) == 0)
                return (float)(m_scale * val + m_offset);
            else
                return (float)(m_scale_moms * (val - 1) + m_offset_moms);
        }
    }

    public override double CurrentDouble
    {
        get
        {
            short val = ReadInt16();
            // This applies the same bit test as CurrentFloat but keeps full double precision
            // instead of narrowing to float.
            if ((val & 0x0001) == 0)
                return (double)(m_scale * val + m_offset);
            else
                return (double)(m_scale_moms * (val - 1) + m_offset_moms);
        }
    }

    // returns the reduced signal
    public override IChannelIterator AtIndex(int stepWidth)
    {
        if (stepWidth < this.ts)
            return new ReplicatedSampleCursor(this, stepWidth);

        return new MomsPoint(this, stepWidth);
    }

    private double m_offset;
    private double m_scale;
    private double m_offset_moms;
    private double m_scale_moms;
}
