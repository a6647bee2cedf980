using System;
using System.Runtime.InteropServices;
using qualelia;
using qualelia.Expressions.Data;

internal partial class TimeAxisChannelData : IChannelData
{
	public virtual string Name
	{
		get
		{
			return "Time";
		}
		set
		{
		}
	}

	public virtual int XBase
	{
		set
		{
			iterator.XBase = value;
		}
	}

	public virtual bool IsEditable
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return false;
		}
	}

	public virtual TimeRange Range
	{
		get
		{
			TimeRange result = new TimeRange(TimeBounds.Start, TimeBounds.End);
			return result;
		}
	}

	public TimeAxisChannelData()
	{
		iterator = new TimeAxisIterator(this);
	}

	public virtual IChannelDataIterator CreateIterator(TimeRange range)
	{
		return iterator;
	}

	public virtual IChannelDataInserter CreateInserter()
	{
		throw new InvalidOperationException("Cannot insert in timechannel");
	}
}
