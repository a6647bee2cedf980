/*
 * Adds read-only camera and video server strings to the base IChannel properties.
 */
namespace qualelia.Client.Data
{
    public interface ICameraChannel : IChannel
    {
        string Camera { get;  }
        string VideoServer { get; }
    }
}
