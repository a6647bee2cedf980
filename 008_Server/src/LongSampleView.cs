using qualelia;

/// <summary>
/// Represents a 64-bit sample (e.g. an absolute time) with a constant offset.
/// </summary>
internal class LongSampleView : DiscretePoint
{
	protected LongSampleView(LongSampleView original, int index) : base(original, index)
	{
		m_Time = original.m_Time;
	}

	public LongSampleView(SignalId id, int length, int no, long time) : base (id, length, no)
	{
		m_Time = time;
	}

	public override IChannelIterator AtIndex(int no)
	{
		return no>=m_Length ? new LongSampleView(this, no) : new ReplicatedSampleCursor(this, no);
	}

	protected override unsafe long ReadInt64()
	{
		int fullLength = IPointOperation.Time_Length / m_Length;
		int no = m_No;

		// The offset of the cell inside its block
		int offsetStart = m_ElementSize * (no % fullLength);

		return (*(long*)(IPointOperation.Block_Stride * (no / fullLength) + G_mmemptr + offsetStart)) + m_Time;
	}

	private long m_Time;
}
