/*
 * A List of channel iterators, with capacity and default constructors.
 */
using System.Collections.Generic;

internal partial class ChannelList : List<IChannelIterator>
{
	public ChannelList(int capacity) : base(capacity)
	{
	}

	public ChannelList()
	{
	}
}
