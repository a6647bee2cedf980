/*
 * Reads text data as one string at a timestamp or through an iterator over a TimeRange, stepped
 * until IsEob; the range is passed by value, so no narrowed range comes back.
 */
namespace qualelia.Client.Data
{
    public interface ITextChannelData
    {
        ITextChannelDataIterator Read(TimeRange requestedRange);
        string GetValue(long timestamp);
    }

    public interface ITextChannelDataIterator
    {
        long CurrentX { get; }
        string CurrentValue { get; }
        void GotoX(long x);
        void Next();
        bool IsEob();
    }
}
