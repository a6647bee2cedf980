// The rest of the base of the sample readers (the *Point, *View and *Series classes): the signal and step,
// the copy of a reader at a coarser step, the channel iterator members and the names the readers of the
// other files use for the sample addressing (index, stride, active pointer, vector length and capacity).
using System;
using qualelia;

internal abstract partial class IPointOperation
{
    protected qualelia.SignalId signalId;

    // step of the reader in ticks
    protected int ts;

    // copy of a reader at a step that is a multiple of its own: every (newStepWidth / ts)-th sample of the
    // same data, so the stride within a vector grows by that factor
    protected unsafe IPointOperation(IPointOperation x, int newStepWidth)
    {
        signalId = x.signalId;
        ts = newStepWidth;
        m_nSampleStride = x.m_nSampleStride * (newStepWidth / x.ts);
        m_pActive = x.m_pActive;
        m_nIndex = m_pActive == null ? x.m_nIndex : (int)((long)x.m_nIndex * x.ts / newStepWidth);
        m_nEOB = (int)((long)x.m_nEOB * x.ts / newStepWidth);
    }

    public abstract IChannelIterator AtIndex(int stepWidth);

    public virtual int xBase
    {
        get { return StepWidth; }
    }

    public virtual long CurrentX
    {
        get { return X; }
    }

    public virtual bool IsDigital
    {
        get { return false; }
    }

    public virtual float CurrentFloat
    {
        get { return (float)CurrentDouble; }
    }

    public virtual short CurrentInt16
    {
        get { return (short)(int)CurrentDouble; }
    }

    public virtual bool CurrentBool
    {
        get { return CurrentDouble != 0; }
    }

    public virtual uint CurrentUInt32
    {
        get { return (uint)CurrentDouble; }
    }

    public virtual double CurrentDouble
    {
        get { return ReadSingle(); }
    }

    public virtual long CurrentInt64
    {
        get { return (long)CurrentDouble; }
    }

    // orders by signal id; compares with a SignalId too (ChannelList look-up)
    public virtual int CompareTo(object obj)
    {
        return signalId.CompareTo(obj is qualelia.SignalId ? (qualelia.SignalId)obj : ((IPointOperation)obj).signalId);
    }

    // sample index, stride within a vector and active data pointer under the names the readers use
    protected int m_No { get { return m_nIndex; } }
    protected int position { get { return m_nIndex; } }
    protected int m_ElementSize { get { return m_nSampleStride; } }
    protected int stride { get { return m_nSampleStride; } }
    protected unsafe byte* G_mmemptr { get { return m_pActive; } }
    protected unsafe byte* baseAddress { get { return m_pActive; } }
    protected int m_Length { get { return ts; } }
    protected int StepCount { get { return ts; } }

    // set by the IO map builder for all readers: acquisition by time, ticks per unit of the time base
    internal static bool TimeBased;
    internal static int Resolution;

    // length of a vector in ticks and its capacity in bytes
    internal static int Time_Length { get { return s_nVectorLength; } }
    internal static int TicksPerBlock { get { return s_nVectorLength; } }
    internal static int Block_Stride { get { return s_nVectorCapacity; } }
    internal static int BlockSize { get { return s_nVectorCapacity; } }
}
