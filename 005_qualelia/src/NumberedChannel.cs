/*
 * A primary signal link that also carries a channel number, which is fixed at construction and
 * read-only afterwards.
 */
using qualelia;
using System;

[Serializable]
public class NumberedChannel : SignalLink
{
	protected int channelNr;

	public NumberedChannel(ModuleBase Config, string Name, int ChannelNr) : base(Config, Name, LinkDirection.Primary)
	{
		channelNr = ChannelNr;
	}

	public int m_ChannelNr
	{
		get
		{
			return channelNr;
		}
	}
}
