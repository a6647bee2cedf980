/*
 * Serves a channel whose samples come from a compiled expression written into a DataBuffer. The
 * Buffer setter must run first: it stores the buffer and opens the one iterator that all reads go
 * through. CompileExpression then attaches the compiled item, and OpenRange fills the buffer for a
 * time range. The value getters convert the iterator's double to the requested type. Next walks at
 * this channel's own xBase even when the buffer iterator steps differently.
 */
using System;
using qualelia;
using qualelia.Expressions;
using qualelia.Expressions.Data;

/// <summary>
/// Channel whose values are computed from an expression.
/// </summary>
internal partial class ExpressionChannel : IChannelIterator, IComparable
{
	public ExpressionChannel(SignalId id, string expression, bool isDigital, int xBase)
	{
		m_id = id;
		m_expression = expression;
		m_xBase = xBase;
		m_isDigital = isDigital;
		// Buffer and iterator stay null until the Buffer setter runs; CompileExpression and
		// OpenRange dereference them.
		m_buffer = null;
		m_iterator = null;
	}

	public void CompileExpression(ExpressionManager manager)
	{
		m_buffer.ExprItem = manager.Compile(m_expression);
		m_buffer.ExprItem.xBase = m_xBase;
	}

	public IChannelDataIterator OpenRange(TimeRange range)
	{
		// The buffer is refilled only when the range changes, so repeated calls with the same
		// range reuse the computed samples.
		if (m_buffer.AvailableTime != range)
		{
			m_buffer.Initialize(range);
			// The compiled expression writes its samples through the buffer's inserter, so
			// CompileExpression must have run before this.
			m_buffer.ExprItem.CreateRange(range, m_buffer.CreateInserter());
		}
		return m_iterator;
	}

	public DataBuffer Buffer
	{
		set
		{
			m_buffer = value;
			// The iterator is created over an empty -1 to -1 range and is the one every later
			// OpenRange returns.
			TimeRange range = new TimeRange(-1L, -1L);
			m_iterator = m_buffer.CreateIterator(range);
		}
	}

	public virtual SignalId Id
	{
		get
		{
			return m_id;
		}
	}

	public virtual int xBase
	{
		get
		{
			return m_xBase;
		}
	}

	public virtual bool IsDigital
	{
		get
		{
			return m_isDigital;
		}
	}

	public virtual TimeRange AvailableTime
	{
		get
		{
			return m_buffer.AvailableTime;
		}
	}

	public virtual void Next()
	{
		// When the spacings differ the iterator jumps by time: at CurrentX 1000 with xBase 50 it
		// moves to NextX(1050); otherwise it takes one native step.
		if (m_xBase != m_iterator.xBase)
			m_iterator.NextX(m_iterator.CurrentX + m_xBase);
		else
			m_iterator.Next();
	}

	public virtual bool IsEob()
	{
		return m_iterator.IsEob();
	}

	public virtual void NextX(long x)
	{
		m_iterator.NextX(x);
	}

	public virtual long CurrentX
	{
		get
		{
			return m_iterator.CurrentX;
		}
	}

	public virtual long EndX
	{
		get
		{
			TimeRange range = m_buffer.AvailableTime;
			return range.End;
		}
	}

	public virtual float CurrentFloat
	{
		get
		{
			return (float) m_iterator.CurrentDouble;
		}
	}

	public virtual short CurrentInt16
	{
		get
		{
			// The value goes through int before short, which drops the fraction: 3.7 gives 3.
			return (short) (int) m_iterator.CurrentDouble;
		}
	}

	public virtual bool CurrentBool
	{
		get
		{
			return m_iterator.CurrentBool;
		}
	}

	public virtual uint CurrentUInt32
	{
		get
		{
			return (uint) m_iterator.CurrentDouble;
		}
	}

	public virtual double CurrentDouble
	{
		get
		{
			return m_iterator.CurrentDouble;
		}
	}

	public virtual long CurrentInt64
	{
		get
		{
			return (long) m_iterator.CurrentDouble;
		}
	}

	public virtual IChannelIterator AtIndex(int no)
	{
		// A no at or above m_xBase yields another expression channel; smaller spacings repeat
		// samples.
		return no>=m_xBase ? new ExpressionChannel(this, no) : new ReplicatedSampleCursor(this, no);
	}

	private SignalId m_id;
	private string m_expression;
	private int m_xBase;
	private bool m_isDigital;
	private DataBuffer m_buffer;
	private IChannelDataIterator m_iterator;
}
