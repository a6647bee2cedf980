/*
 * Derives channel type, display name, dimension and icon image from a channel id string alone.
 */
using System.Drawing;


namespace qualelia.Client.Data
{
    public interface IChannelIdParser
    {
        ChannelType GetChannelType(string id);
        string GetDisplayName(string id);
        int GetChannelDimension(string id);
        Image GetImage(string id);
    }
}
