internal partial class ChannelList2
{
	/// <summary>
	/// Iterators for the channels held by this list.
	/// </summary>
	private IChannelIterator[] channels;

	private int size;

	private int phase;

	private int offset;

	private int preference;
}
