/*
 * Returns one float channel value interpolated at a given timestamp.
 */
namespace qualelia.Client.Data
{
    public interface IInterpolatedChannelData
    {
        float GetInterpolatedValue(long timestamp);
    }
}
