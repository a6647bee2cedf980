/*
 * Supplies a time channel whose value is the elapsed time in seconds. The iterator starts at
 * TimeBounds.Start and steps by the cycle time, in DateTime ticks, until it reaches
 * TimeBounds.End. Its value at each position is measured from TimeBounds.Origin.
 */
using qualelia;
using qualelia.Expressions.Data;

/// <summary>
/// Channel data whose values are the time in seconds.
/// </summary>
internal partial class TimeAxisChannelData : IChannelData
{
	protected TimeAxisIterator iterator;

	protected class TimeAxisIterator : IChannelDataIterator
	{
		public TimeAxisIterator(TimeAxisChannelData owner)
		{
			m_xBase = (int)TimeBounds.CycleTime;
			m_currentX = TimeBounds.Start;
		}

		public int XBase
		{
			set
			{
				m_xBase = value;
			}
		}

		public virtual int xBase
		{
			get
			{
				return m_xBase;
			}
			set
			{
				m_xBase = value;
			}
		}

		public virtual void Next()
		{
			// Moves one step of m_xBase ticks. IsEob turns true once the position reaches
			// TimeBounds.End, so the position End itself is never read.
			m_currentX = m_xBase + m_currentX;
		}

		public virtual bool IsEob()
		{
			return m_currentX >= TimeBounds.End;
		}

		public virtual void GotoX(long x)
		{
			m_currentX = x;
		}

		public virtual void NextX(long x)
		{
			m_currentX = x;
		}

		public virtual long CurrentX
		{
			get
			{
				return m_currentX;
			}
		}

		public virtual bool CurrentBool
		{
			get
			{
				return true;
			}
		}

		public virtual double CurrentDouble
		{
			get
			{
				// Ticks are 100 ns, so multiplying by 1e-7 gives seconds. For example, 25,000,000
				// ticks after Origin gives 2.5.
				return (m_currentX - TimeBounds.Origin) * 1e-07;
			}
		}

		public virtual qualelia.DataType NativeDataType
		{
			get
			{
				return qualelia.DataType.qualeliaFloat;
			}
		}

		private int m_xBase;
		private long m_currentX;
	}
}
