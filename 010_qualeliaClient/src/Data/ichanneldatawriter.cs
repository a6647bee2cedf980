/*
 * Writes single values to a channel by id, as floats or as text.
 */
namespace qualelia.Client.Data
{
    public interface IChannelDataWriter
    {
        void WriteChannelValue(string id, float value);
        void WriteTextChannelValue(string id, string value);
    }
}
