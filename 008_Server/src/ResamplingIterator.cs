/*
 * Walks the float samples of an AnalogChannel, moving m_step samples on each Next so the output
 * spacing is a whole multiple of the channel interval. The constructor fixes the step. Next and
 * IsEob move the sample index, and GotoX and NextX map a time to an index. The Current getters
 * read and convert the float at that index. AtIndex builds another resampler for a coarser
 * spacing, or wraps this one in a ReplicatedSampleCursor for a finer one.
 */
using System;
using qualelia;

/// <summary>
/// Iterates an analog channel with a multiple of its sample interval.
/// </summary>
internal partial class ResamplingIterator : IChannelIterator, IComparable
{
	public ResamplingIterator(AnalogChannel channel, int xBase)
	{
		m_channel = channel;
		int interval = channel.interval;
		m_step = xBase / interval;
		m_index = 0;
		// xBase must be a multiple of the interval and at least one interval: interval 10 and
		// xBase 40 give step 4, while 45 or 5 throw.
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
			return false;
		}
	}

	public virtual qualelia.DataType NativeDataType
	{
		get
		{
			return qualelia.DataType.qualeliaFloat;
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
		// Next may step past the end: 10 samples with step 4 give indexes 0, 4, 8, 12, and 12 ends
		// the walk.
		return m_index < m_channel.sampleCount ? false : true;
	}

	public virtual void GotoX(long x)
	{
		// Times at or before the start clamp to index 0.
		if (x <= TimeBounds.Start)
		{
			m_index = 0;
		}
		else
		{
			long interval = m_channel.interval;
			// Truncating division picks the sample at or before x: Start 500, interval 20 and x
			// 569 give index 3, which need not be a multiple of m_step.
			m_index = (int) ((x - TimeBounds.Start) / interval);
		}
	}

	public virtual void NextX(long x)
	{
		long interval = m_channel.interval;
		// Unlike GotoX, x is not compared with TimeBounds.Start first.
		m_index = (int) ((x - TimeBounds.Start) / interval);
	}

	public virtual long CurrentX
	{
		get
		{
			// The interval is widened to long before multiplying, so large indexes do not wrap as
			// int.
			long offset = (long) m_channel.interval * m_index;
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

	public virtual float CurrentFloat
	{
		get
		{
			return m_channel.samples[m_index];
		}
	}

	public virtual short CurrentInt16
	{
		get
		{
			// The float goes through double and int before short, which drops the fraction: 2.9
			// gives 2.
			return (short) (int) (double) m_channel.samples[m_index];
		}
	}

	public virtual bool CurrentBool
	{
		get
		{
			// Any non-zero sample, negative ones included, reads as true.
			return m_channel.samples[m_index] != 0f;
		}
	}

	public virtual uint CurrentUInt32
	{
		get
		{
			return (uint) (double) m_channel.samples[m_index];
		}
	}

	public virtual double CurrentDouble
	{
		get
		{
			return m_channel.samples[m_index];
		}
	}

	public virtual long CurrentInt64
	{
		get
		{
			return (long) (double) m_channel.samples[m_index];
		}
	}

	public virtual IChannelIterator AtIndex(int no)
	{
		AnalogChannel channel = m_channel;
		// Spacings of at least one interval build a new resampler, which throws unless no is a
		// multiple of the interval.
		return no>=channel.interval ? new ResamplingIterator(channel, no) : new ReplicatedSampleCursor(this, no);
	}

	private AnalogChannel m_channel;
	private int m_step;
	private int m_index;
}
