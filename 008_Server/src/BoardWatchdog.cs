/*
 * Stops a background watchdog thread: it sets the stop flag, wakes the thread through the event,
 * waits for it, then closes the event and drops both references.
 */
using System;
using System.Threading;
using qualelia.Logging;

class BoardWatchdog
{
	protected unsafe uint*[] boardRegisters;

	protected Thread watchdogThread;
	protected AutoResetEvent stopEvent;
	protected bool stopRequested;

    unsafe public BoardWatchdog()
	{
		stopRequested = false;
		watchdogThread = null;
		stopEvent = null;
		boardRegisters = null;
	}

	public void StopWatchdog()
	{
		if( watchdogThread != null )
		{
			try
			{
				stopRequested = true;
				stopEvent.Set();

                // The wait is capped at ten seconds, so a hung thread cannot block the stop; the
                // event is closed and the references are cleared after the wait either way.
                TimeSpan _timeout = TimeSpan.FromSeconds(10);
                watchdogThread.Join(_timeout);

				stopEvent.Close();
			}
			catch( Exception e )
			{
				qualeliaLogger.DebugFormat("Error occurred when stopping board watchdog : {0}", e.ToString() );
			}

			watchdogThread = null;
			stopEvent = null;
		}
	}
}
