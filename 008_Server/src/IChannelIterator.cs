/*
 * Channel data iterator that can also yield an iterator shifted by an index.
 */
using qualelia.Expressions.Data;

internal interface IChannelIterator : IChannelDataIterator
{
	IChannelIterator AtIndex(int timeshift);
}
