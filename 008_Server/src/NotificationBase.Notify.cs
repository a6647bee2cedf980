// The rest of NotificationBase: the notification itself is left to the classes built on it.
internal abstract partial class NotificationBase
{
	public abstract void Notify(long start, SampleBuffer buffer);
}
