/*
 * Delivers queued handler calls on one background MTA thread: Enqueue stores a handler and its
 * arguments in a synchronized queue and signals an AutoResetEvent to wake the thread started in
 * the constructor. Stopping sets a flag, and the waiting variants also signal the event and join
 * the thread for up to 10 seconds.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Threading;
using qualelia;
using qualelia.Logging;
using qualelia.Server;

internal partial class EventDispatcher : IDisposable
{
	private class QueuedEvent
	{
		public Delegate Handler;

		public object[] Arguments;

		public QueuedEvent(Delegate handler, object[] arguments)
		{
			Handler = handler;
			Arguments = arguments;
		}
	}

	private Queue queue;

	private AutoResetEvent signal;

	private Thread thread;

	private bool stopRequested;

	private PdaServer2 owner;

	public EventDispatcher(PdaServer2 owner)
	{
		this.owner = owner;
		queue = Queue.Synchronized(new Queue());
		signal = new AutoResetEvent(initialState: false);
		stopRequested = false;
		thread = new Thread(DispatchEvents);
		thread.ApartmentState = ApartmentState.MTA;
		thread.Priority = ThreadPriority.Normal;
		thread.Name = "Event dispatching thread";
		// A background thread does not keep the process alive at exit.
		thread.IsBackground = true;
		thread.Start();
	}

	public void Enqueue(Delegate handler, object[] args)
	{
		QueuedEvent value = new QueuedEvent(handler, args);
		queue.Enqueue(value);
		// Signalling after enqueueing means the woken thread finds the item already queued; an
		// auto-reset event collapses several signals into one wake-up.
		signal.Set();
	}

	private void StopAndWait()
	{
		stopRequested = true;
		signal.Set();
		TimeSpan timeout = TimeSpan.FromSeconds(10.0);
		thread.Join(timeout);
	}

	private void RequestStop()
	{
		stopRequested = true;
	}

	private void Stop(bool wait)
	{
		stopRequested = true;
		if (wait)
		{
			signal.Set();
			TimeSpan timeout = TimeSpan.FromSeconds(10.0);
			thread.Join(timeout);
		}
	}

	protected virtual void Dispose2(bool disposing)
	{
		if (disposing)
		{
			stopRequested = true;
			signal.Set();
			TimeSpan timeout = TimeSpan.FromSeconds(10.0);
			thread.Join(timeout);
		}
		else
		{
			stopRequested = true;
		}
	}

	public void Dispose()
	{
		Dispose2(disposing: true);
		GC.SuppressFinalize(this);
	}
}
