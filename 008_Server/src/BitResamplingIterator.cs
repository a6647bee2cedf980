/*
 * Walks the packed bits of a DigitalChannel, moving m_step samples on each Next so the output
 * spacing is a whole multiple of the channel interval. The constructor fixes the step. Next and
 * IsEob move the sample index, and GotoX and NextX map a time to an index. CurrentX and
 * CurrentBool read the time and the bit at that index. AtIndex builds another resampler for a
 * coarser spacing, or wraps this one in a ReplicatedSampleCursor for a finer one.
 */
using System;
using qualelia;

/// <summary>
/// Iterates a digital channel with a multiple of its sample interval.
/// </summary>
internal partial class BitResamplingIterator : IChannelIterator, IComparable
{
	public BitResamplingIterator(DigitalChannel channel, int xBase)
	{
		m_channel = channel;
		int interval = channel.interval;
		m_step = xBase / interval;
		m_index = 0;
		// xBase must be a whole multiple of the interval and at least one interval: with interval
		// 10, xBase 30 gives step 3, while 25 or 5 throw.
		if (xBase % interval != 0 || xBase < interval)
		{
			double ms = xBase / 10000d;
			throw new ServerException("ErrCannotResample", channel.signal.ToString(), ms.ToString());
		}
	}

	public virtual SignalId Id
	{
		get
		{
			return m_channel.signal;
		}
	}

	public virtual int xBase
	{
		get
		{
			return m_channel.interval * m_step;
		}
	}

	public virtual bool IsDigital
	{
		get
		{
			return true;
		}
	}

	public virtual qualelia.DataType NativeDataType
	{
		get
		{
			return qualelia.DataType.qualeliaBit;
		}
	}

	public virtual TimeRange AvailableTime
	{
		get
		{
			TimeRange range = new TimeRange(TimeBounds.Start, TimeBounds.End);
			return range;
		}
	}

	public virtual void Next()
	{
		m_index = m_step + m_index;
	}

	public virtual bool IsEob()
	{
		// Next can step past the last sample: with 10 samples and step 3 the index runs 0, 3, 6,
		// 9, 12, and 12 ends the walk.
		return m_index < m_channel.sampleCount ? false : true;
	}

	public virtual void GotoX(long x)
	{
		if (x <= TimeBounds.Start)
		{
			m_index = 0;
		}
		else
		{
			long interval = m_channel.interval;
			// Truncating division picks the sample at or before x: Start 1000, interval 10 and x
			// 1035 give index 3, which need not be a multiple of m_step.
			m_index = (int) ((x - TimeBounds.Start) / interval);
		}
	}

	public virtual void NextX(long x)
	{
		long interval = m_channel.interval;
		m_index = (int) ((x - TimeBounds.Start) / interval);
	}

	public virtual long CurrentX
	{
		get
		{
			long offset = m_channel.interval * (long) m_index;
			return TimeBounds.Start + offset;
		}
	}

	public virtual long EndX
	{
		get
		{
			return TimeBounds.End;
		}
	}

	public virtual bool CurrentBool
	{
		get
		{
			int index = m_index;
			// Bits are packed 32 to a word, lowest bit first: index 37 reads bit 5 of word 1.
			return ((int) m_channel.bits[index / 32] & (1 << (index % 32))) != 0;
		}
	}

	public virtual IChannelIterator AtIndex(int no)
	{
		DigitalChannel channel = m_channel;
		// Spacings of at least one interval go through the constructor, which throws unless no is
		// a multiple of the interval; smaller spacings repeat samples instead.
		return no>=channel.interval ? new BitResamplingIterator(channel, no) : new ReplicatedSampleCursor(this, no);
	}

	private DigitalChannel m_channel;
	private int m_step;
	private int m_index;
}
