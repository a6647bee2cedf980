/*
 * Extends IChannel with a read-only Min and Max value range.
 */
namespace qualelia.Client.Data
{
    public interface IScaledChannel : IChannel
    {
        double Min { get;  }
        double Max { get;  }
    }
}
