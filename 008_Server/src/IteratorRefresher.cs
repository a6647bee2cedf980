/*
 * Keeps IO iterators and event iterators updated on a background timer. ScheduleFlush completes
 * iterators already marked complete and, if there are any iterators, starts a one-shot 10-second
 * timer. Each tick refreshes and updates the iterators under syncRoot and then re-arms the timer
 * itself. Shutdown closes the timer under the same lock, then closes every iterator and frees the
 * native buffer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

internal class IteratorRefresher
{
	private ChannelList channels;

	private List<IoIterator> iterators;

	private List<IoEventIterator> eventIterators;

	private unsafe sbyte* buffer;

	private Timer refreshTimer;

	private object syncRoot;

	internal static int FlushTimeoutMs = 105000;

	public unsafe IteratorRefresher(ChannelList _signalList)
	{
		channels = _signalList;
		iterators = new List<IoIterator>(2);
		eventIterators = new List<IoEventIterator>(2);
		buffer = null;
		refreshTimer = null;
		syncRoot = new object();
	}

	public unsafe void Shutdown()
	{
		Monitor.Enter(syncRoot);
		try
		{
			// Cleared under syncRoot, and the callback checks for null before restarting, so it
			// does not re-arm a closed timer.
			if (refreshTimer != null)
			{
				refreshTimer.Close();
				refreshTimer = null;
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			Monitor.Exit(syncRoot);
		}
		try
		{
			foreach (IoIterator item in iterators)
			{
				// Each close has its own try block, so one failing iterator does not stop the
				// others from closing.
				try
				{
					item.Close();
				}
				catch (Exception)
				{
				}
			}
			foreach (IoEventIterator eventIterator in eventIterators)
			{
				try
				{
					eventIterator.Close();
				}
				catch (Exception)
				{
				}
			}
		}
		catch (Exception)
		{
		}
		if (buffer != null)
		{
			NativeMethods.Free(buffer);
			buffer = null;
		}
	}

	public void ScheduleFlush()
	{
		foreach (IoIterator item in iterators)
		{
			if (item.IsComplete)
			{
				item.Complete();
			}
		}
		foreach (IoEventIterator eventIterator in eventIterators)
		{
			if (eventIterator.IsComplete)
			{
				eventIterator.Complete();
			}
		}
		if (eventIterators.Count + iterators.Count > 0)
		{
			refreshTimer = new Timer();
			// With AutoReset off, the callback restarts the timer only after its work is done, so
			// ticks do not overlap.
			refreshTimer.AutoReset = false;
			refreshTimer.Interval = 10000.0;
			refreshTimer.Elapsed += OnTimerElapsed;
			refreshTimer.Start();
		}
	}

	private void OnTimerElapsed(object sender, ElapsedEventArgs args)
	{
		Monitor.Enter(syncRoot);
		try
		{
			refreshTimer.Stop();
			foreach (IoIterator item in iterators)
			{
				item.Refresh();
			}
			foreach (IoIterator item in iterators)
			{
				if (!item.IsComplete)
				{
					item.Update();
				}
			}
			foreach (IoEventIterator eventIterator in eventIterators)
			{
				if (!eventIterator.IsComplete)
				{
					eventIterator.Update();
				}
			}
			if (refreshTimer != null)
			{
				refreshTimer.Start();
			}
		}
		catch (Exception)
		{
			// Failures are swallowed but the timer is still restarted, so polling continues.
			if (refreshTimer != null)
			{
				refreshTimer.Start();
			}
		}
		finally
		{
			Monitor.Exit(syncRoot);
		}
	}
}
