/*
 * Stretches an inner iterator to a finer spacing by returning each inner sample m_repeat times,
 * moving the reported time on by m_xBase between repeats. Other queries pass straight through to
 * the inner iterator.
 */
using System;
using qualelia;

/// <summary>
/// Repeats every sample of an underlying channel a number of times.
/// </summary>
internal partial class ReplicatedSampleCursor : IChannelIterator, IComparable
{
	public virtual int xBase
	{
		get
		{
			return m_xBase;
		}
	}

	public virtual qualelia.DataType NativeDataType
	{
		get
		{
			return m_inner.NativeDataType;
		}
	}

	public virtual void Next()
	{
		m_count = m_count + 1;
		// With m_repeat 3 the count goes 1, 2, then at 3 the inner iterator advances and the count
		// resets to 0.
		if (m_count == m_repeat)
		{
			m_inner.Next();
			m_count = 0;
		}
	}

	public virtual bool IsEob()
	{
		return m_inner.IsEob();
	}

	public virtual long CurrentX
	{
		get
		{
			// Inner time 1000, xBase 10 and count 2 give 1020.
			return m_inner.CurrentX + (long) m_xBase * m_count;
		}
	}

	public virtual bool CurrentBool
	{
		get
		{
			return m_inner.CurrentBool;
		}
	}

	public virtual double CurrentDouble
	{
		get
		{
			return m_inner.CurrentDouble;
		}
	}

	public virtual int CompareTo(object obj)
	{
		return (m_inner as IComparable).CompareTo(obj);
	}

	public virtual IChannelIterator AtIndex(int no)
	{
		// The request goes to the inner iterator, so repeats never wrap other repeats.
		return m_inner.AtIndex(no);
	}

	private int m_xBase;
	private int m_count;
	private int m_repeat;
	private IChannelIterator m_inner;
}
