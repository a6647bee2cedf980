/*
 * Declares a write-only ChannelInfo property that implementers receive channel information
 * through.
 */
using qualelia.Client.Data;

namespace qualelia.View.velveNor
{
    internal interface TwoPassProvidable
    {
        IChannelInfo ChannelInfo { set; }
    }
}
