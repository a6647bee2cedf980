/*
 * A channel info that groups its component channel infos as SubChannels.
 */
namespace qualelia.Client.Data
{
    public interface IVectorChannelInfo : IChannelInfo
    {
        IChannelInfo[] SubChannels { get; }
    }
}
