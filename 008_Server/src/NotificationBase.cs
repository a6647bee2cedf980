using System;

internal partial class NotificationBase : IEventSink
{
	protected ChannelWriter2 Buffer;

	protected int Length;
}
