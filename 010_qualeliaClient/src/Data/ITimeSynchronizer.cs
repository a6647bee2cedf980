/*
 * Maps single long timestamps and whole TimeRange spans in both directions between local and
 * server time.
 */
namespace qualelia.Client.Data
{
    public interface ITimeSynchronizer
    {
        TimeRange LocalToServer(TimeRange localTime);
        long LocalToServer(long localTime);
        TimeRange ServerToLocal(TimeRange timestamp);
        long ServerToLocal(long timestamp);
    }
}
