// The rest of EventDispatcher: the dispatching thread that calls the queued client events one by one.
using System;
using qualelia.Logging;

internal partial class EventDispatcher
{
	private void DispatchEvents()
	{
		while (!stopRequested)
		{
			signal.WaitOne();
			while (!stopRequested && queue.Count > 0)
			{
				QueuedEvent queued = (QueuedEvent)queue.Dequeue();
				foreach (Delegate handler in queued.Handler.GetInvocationList())
				{
					try
					{
						handler.DynamicInvoke(queued.Arguments);
					}
					catch (Exception ex)
					{
						qualeliaLogger.DebugFormat("Error sending event to client {0} : {1}", owner.SessionName, ex.Message);
					}
				}
			}
		}
	}
}
