using qualelia;
using qualelia.Expressions.Data;

internal class ChannelIteratorData : IChannelData
{
	protected IChannelIterator Channel;

	public virtual string Name
	{
		set
		{
		}
	}

	public virtual int XBase => Channel.xBase;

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
