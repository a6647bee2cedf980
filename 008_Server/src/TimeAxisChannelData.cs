/*
 * Presents time itself as a read-only, non-digital channel named "Time" that spans
 * TimeBounds.Start to End. The constructor creates one TimeAxisIterator, and CreateIterator
 * returns it for every range. xBase is forwarded to that iterator, and inserting throws.
 */
using System;
using System.Runtime.InteropServices;
using qualelia;
using qualelia.Expressions.Data;

internal partial class TimeAxisChannelData : IChannelData
{
	public virtual string Id
	{
		get
		{
			return "Time";
		}
		set
		{
		}
	}

	public virtual int xBase
	{
		get
		{
			// The getter reads xBase and the setter writes XBase on the same iterator.
			return iterator.xBase;
		}
		set
		{
			iterator.XBase = value;
		}
	}

	public virtual bool Digital
	{
		get
		{
			return false;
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

	public virtual TimeRange AvailableTime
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
