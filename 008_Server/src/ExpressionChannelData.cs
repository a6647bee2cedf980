/*
 * Presents a channel as data that can only be read, through one iterator built in the constructor.
 * CreateIterator ignores the requested range and hands out that same iterator, insertion throws,
 * and the Id and xBase setters discard their values. The dummy subclass passes a null descriptor
 * and reports itself as empty.
 */
using System;
using System.Globalization;
using qualelia;
using qualelia.Expressions.Data;

internal partial class ExpressionChannelData : IChannelData
{
	protected string ChannelName;
	protected SignalBinding Descriptor;
	protected NumberFormatInfo NumberFormat;

	public ExpressionChannelData(string name, SignalBinding descriptor)
	{
		ChannelName = name;
		Descriptor = descriptor;
		Iterator = new ChannelIterator(this);
		// A point as decimal separator and no group separator, so formatting with it does not
		// depend on the current culture.
		NumberFormat = new NumberFormatInfo();
		NumberFormat.NumberDecimalSeparator = ".";
		NumberFormat.NumberGroupSeparator = string.Empty;
	}

	public virtual string Id
	{
		get { return ChannelName; }
		set { }
	}

	public virtual bool Digital
	{
		get { return false; }
	}

	public virtual int xBase
	{
		get { return Iterator.xBase; }
		set { }
	}

	public virtual int BufferSize
	{
		set { Iterator.BufferSize = value; }
	}

	public virtual bool IsEmpty
	{
		get { return false; }
	}

	public virtual TimeRange AvailableTime
	{
		get { return new TimeRange(TimeBounds.MinValue, TimeBounds.MaxValue); }
	}

	public virtual IChannelDataIterator CreateIterator(TimeRange range)
	{
		return Iterator;
	}

	public virtual IChannelDataInserter CreateInserter()
	{
		throw new InvalidOperationException("Cannot insert in TechnostringChannel");
	}
}

internal class DummyTechnostringChannel : ExpressionChannelData
{
	protected TechnostringReceiver Writer;

	public DummyTechnostringChannel(string name, TechnostringReceiver writer) : base(name, null)
	{
		Writer = writer;
	}

	public override bool IsEmpty
	{
		get { return true; }
	}
}
