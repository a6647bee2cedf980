/*
 * Exposes an existing channel iterator as expression channel data. The constructor positions the
 * iterator at its xBase once, and CreateIterator returns that same iterator for every requested
 * range. Id is empty, setters do nothing, and CreateInserter returns null.
 */
using qualelia;
using qualelia.Expressions.Data;

internal class ChannelIteratorData : IChannelData
{
	protected IChannelIterator Channel;

	public virtual string Id
	{
		get
		{
			return string.Empty;
		}
		set
		{
		}
	}

	public virtual int xBase
	{
		get
		{
			return Channel.xBase;
		}
		set
		{
		}
	}

	public virtual bool Digital => Channel.NativeDataType == qualelia.DataType.dtBool;

	public virtual TimeRange AvailableTime => new TimeRange(TimeBounds.Start, TimeBounds.End);

	public ChannelIteratorData(IChannelIterator signal)
	{
		Channel = signal.AtIndex(signal.xBase);
	}

	public virtual IChannelDataIterator CreateIterator(TimeRange range)
	{
		return Channel;
	}

	public virtual IChannelDataInserter CreateInserter()
	{
		return null;
	}
}
