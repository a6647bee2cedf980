// SignalPairState is the base of the notifications on a pair of signals (source and target cursor, change
// tracker, sequence count); what a notification does is left to the class derived from it.
internal abstract partial class SignalPairState
{
    public abstract void Notify(long ts, SampleBuffer buffer);
}
