/*
 * Extends IChannelInfo with text data access, either direct or as a clone.
 */
namespace qualelia.Client.Data
{
    public interface ITextChannelInfo : IChannelInfo
    {
        ITextChannelData GetTextData();
        ITextChannelData CloneTextData();
    }
}
