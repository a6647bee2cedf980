/*
 * Keeps a watchdog state and a one-shot, one-second timer. SetState stops the timer, swaps in the
 * new state, and restarts the timer only if that state is active.
 */
using System.Timers;

internal partial class ActivityMonitor
{
	private WatchdogState state;

	private Timer timer;

	private bool stopped;

	public ActivityMonitor()
	{
		stopped = false;
		state = new WatchdogState();
		timer = new Timer(1000.0);
		timer.AutoReset = false;
		timer.Elapsed += OnTimerElapsed;
	}

	public void SetState(WatchdogState newState)
	{
		stopped = true;
		timer.Stop();
		state = newState;
		if (newState.Active)
		{
			stopped = false;
			timer.Start();
		}
	}

	public void Stop()
	{
		stopped = true;
		timer.Stop();
	}
}
