using System;
using qualelia;
using qualelia.Expressions.Data;

/// <summary>
/// Channel data holding a single value computed from an expression.
/// </summary>
internal partial class ExpressionChannelData : IChannelData
{
	protected ChannelIterator Iterator;

	/// <summary>The value of the channel for the current time range.</summary>
	protected float Evaluate()
	{
		return MeasureLabel();
	}

	/// <summary>The section text of the last technostring as a number; NaN when there is none.</summary>
	protected virtual float MeasureLabel()
	{
		float value;
		if (Descriptor != null && float.TryParse(Descriptor.Label, System.Globalization.NumberStyles.Float, NumberFormat, out value))
			return value;
		return float.NaN;
	}

	protected class ChannelIterator : IChannelDataIterator
	{
		public ChannelIterator(ExpressionChannelData owner)
		{
			m_owner = owner;
			m_xBase = (int)Math.Max(1000000, TimeBounds.MaxInterval);
			m_value = float.NaN;
			m_lastStart = -1L;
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

		public int BufferSize
		{
			set
			{
			}
		}

		public virtual void Next()
		{
			m_currentX = m_xBase + m_currentX;
		}

		public virtual DataType NativeDataType
		{
			get
			{
				return DataType.Analog;
			}
		}

		public virtual bool IsEob()
		{
			return m_currentX >= TimeBounds.End;
		}

		public virtual void GotoX(long x)
		{
			// evaluate once for every new time range
			if (m_lastStart != TimeBounds.Start)
			{
				m_value = m_owner.Evaluate();
				m_lastStart = TimeBounds.Start;
			}

			if (x < TimeBounds.Start)
				m_currentX = TimeBounds.Start;
			else if (x > TimeBounds.End)
				m_currentX = TimeBounds.End;
			else
				m_currentX = x;
		}

		public virtual void NextX(long x)
		{
			GotoX(x);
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
				return m_value != 0f;
			}
		}

		public virtual double CurrentDouble
		{
			get
			{
				return m_value;
			}
		}

		private ExpressionChannelData m_owner;
		private long m_currentX;
		private long m_lastStart;
		private int m_xBase;
		private float m_value;
	}
}
