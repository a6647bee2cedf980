/*
 * Base cursor shared by the typed point classes, walking sample data laid out in consecutive
 * vectors. The constructor stores a start offset, SetBaseAddress turns it into m_pActive, and
 * GotoX sets the index from a time value along with the end-of-buffer count. Next, NextX and IsEob
 * then step through the samples. GetSamplePointer maps the current index to an address using the
 * static vector length and capacity, and the Read helpers reinterpret that address as the
 * requested type.
 */
using System;
using qualelia;

internal abstract partial class IPointOperation: IChannelIterator, System.IComparable
{
    // constructor
    public IPointOperation(qualelia.SignalId signal, int vectorSize, int stepWidth)
    {
		signalId = signal;
        ts = stepWidth;
        // The stride starts at 0, so until SampleStride is set every sample within a vector
        // resolves to the same address.
        m_nSampleStride = 0;
        // Until SetBaseAddress runs, m_nIndex holds the start offset in bytes rather than a sample
        // index.
        m_nIndex = vectorSize;
	}

    // sets the base address of the sample data; the start offset is taken
    // from the index given at construction
    public unsafe void SetBaseAddress(byte* pVector)
    {
        // Must run once before any read, because a second call would add the current sample index
        // instead of the start offset.
        m_pActive = m_nIndex + pVector;
        m_nIndex = 0;
    }

    public int SampleStride
    {
        get { return m_nSampleStride; }
        set { m_nSampleStride = value; }
    }
    
    // writes the size marker and returns the offset of the active data
    // relative to the beginning of the vector
    public virtual unsafe int WriteMarkerAndOffset(byte* pVectorBegin, ushort* pSize)
	{
        *pSize = 1;
        // Returns the byte distance from the vector start, for example 12 when m_pActive lies 12
        // bytes past pVectorBegin.
        return (int)(m_pActive - pVectorBegin);
	}

	public virtual SampleEncoding Encoding
	{
		get { return SampleEncoding.Linear; }
	}

    public virtual qualelia.SignalId SignalId
    {
        get { return signalId; }
    }

    public virtual int StepWidth
    {
        get { return this.ts ; }
    }

    public virtual bool FractionalStep
    {
        get { return false; }
    }

    public virtual qualelia.DataType NativeDataType
    {
        get { return qualelia.DataType.dtFloat; }
    }

	public virtual void Next() { m_nIndex++; }

    public virtual bool IsEob()
    {
        // m_nEOB is only set in GotoX, so GotoX must run before this answer means anything.
        return (m_nIndex >= m_nEOB);
    }

    /// <summary>
    /// With 10 cycles of 100 ticks and ts 50, m_nEOB is 20; an x 250 ticks past Start gives index
    /// 5, and any x at or before Start gives 0.
    /// </summary>
    public virtual void GotoX(long x)
    {
        // end of buffer in samples
        m_nEOB = (TimeBounds.CycleCount * TimeBounds.CycleTicks) / this.ts;

        // set index to position of x
        if (x <= TimeBounds.Start)
        {
            m_nIndex = 0;
        }
        else
        {
            // The time difference is cut to 32 bits and divided unsigned, so this expects x to
            // stay within int range of Start.
            m_nIndex = (int)((uint)(int)(x - TimeBounds.Start) / (uint)this.ts);
        }
    }
    /// <summary>
    /// Unlike GotoX, this neither clamps x at Start nor recomputes m_nEOB.
    /// </summary>
    public virtual void NextX(long x) { m_nIndex = (int)((uint)(int)(x - TimeBounds.Start) / (uint)this.ts); }

    public virtual long X 
    {
        get
        {
            // Multiplying in long keeps ts * index from overflowing int.
            long lDeltaSteps = this.ts * (long)m_nIndex;
            return TimeBounds.Start + lDeltaSteps;
        }
    }

    public virtual long XNext
    {
        get
        {
            // This is the time just past the last sample of the buffer: with the GotoX example it
            // is Start + 50 * 20.
            long lDeltaSteps = this.ts * (long)m_nEOB;
            return TimeBounds.Start + lDeltaSteps;
        }
    }

    public virtual qualelia.TimeRange TimeRange
    {
        get
        {
            qualelia.TimeRange cTime = new qualelia.TimeRange(TimeBounds.Start, TimeBounds.End);
            return cTime;
        }
    }

    protected unsafe byte* GetSamplePointer()
    {
        int err;
        int vecIndex;
        int deltaBuffer;
        // This is the number of samples per vector. With s_nVectorLength 100 and ts 10 it is 10,
        // so index 23 lies in vector 2 at position 3 and maps to m_pActive + 2 * s_nVectorCapacity
        // + 3 * m_nSampleStride. If ts exceeds s_nVectorLength it is 0, and the modulo below
        // throws DivideByZeroException.
        vecIndex = s_nVectorLength / this.ts;
        err = m_nIndex;
        deltaBuffer = m_nSampleStride * (err % vecIndex);

        return (s_nVectorCapacity * (err / vecIndex)) + m_pActive + deltaBuffer;
    }

    protected virtual unsafe float ReadSingle() { return *(float*)GetSamplePointer(); }
    protected virtual unsafe ushort ReadUInt16() { return *(ushort*)GetSamplePointer(); }
    protected virtual unsafe short ReadInt16() { return *(short*)GetSamplePointer(); }
    protected virtual unsafe uint ReadUInt32() { return *(uint*)GetSamplePointer(); }
    protected virtual unsafe int ReadInt32() { return *(int*)GetSamplePointer(); }
    protected virtual unsafe ulong ReadUInt64() { return *(ulong*)GetSamplePointer(); }
    protected virtual unsafe long ReadInt64() { return *(long*)GetSamplePointer(); }
    protected virtual unsafe double ReadDouble() { return *(double*)GetSamplePointer(); }

    private int m_nSampleStride;
    private int m_nIndex;
    private int m_nEOB;
    private unsafe byte* m_pActive;

    // static size variables are static constants for the whole system
    internal static int s_nVectorLength = 0; // length of vector
    /// <summary>
    /// Both sizes start at 0 and are shared by every instance, so they must be assigned before
    /// GetSamplePointer runs, since s_nVectorLength feeds a divisor.
    /// </summary>
    internal static int s_nVectorCapacity = 0; // actual capacity of vector (in bytes)
}
