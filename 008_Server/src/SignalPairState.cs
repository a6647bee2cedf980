internal partial class SignalPairState : IEventSink
{
    /// <summary>
    /// Both iterators are stored as given; the constructor does not check them.
    /// </summary>
    protected IChannelIterator Source;
    protected IChannelIterator Target;
    protected string Name;
    protected bool Enabled;
    /// <summary>
    /// A fresh tracker has no baseline, so the first value it sees never counts as a change.
    /// </summary>
    protected FloatChangeTracker Tracker;
    protected long Sequence;

    public SignalPairState(IChannelIterator source, IChannelIterator target, string name, bool enabled)
    {
        Source = source;
        Target = target;
        Name = name;
        Enabled = enabled;
        Sequence = 0L;
        Tracker = new FloatChangeTracker();
    }
}
