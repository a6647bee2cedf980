/*
 * Holds stored signal entries in a hashtable guarded by a reader-writer lock and reports its size
 * through performance counters. Flush takes the writer lock, detaches every entry and records
 * TimeBounds.End as the last flush time. Readers bracket their access with AcquireReadLock and
 * ReleaseReadLock.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using qualelia;
using qualelia.Logging;

internal partial class SignalStore
{
	protected Hashtable signalTable;

	protected ReaderWriterLock rwLock;

	protected long lastTicks;

	protected PerformanceCounter sizeCounter;

	protected PerformanceCounter signalCountCounter;

	public static TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10.0);

	public SignalStore()
	{
		rwLock = new ReaderWriterLock();
		signalTable = new Hashtable();
		lastTicks = 0L;
		// Failure to open the counters is only logged, and construction continues.
		try
		{
			PerformanceCounter performanceCounter2 = new PerformanceCounter("qualeliaPDAServer", "Data store size (bytes)", false);
			sizeCounter = performanceCounter2;
			sizeCounter.RawValue = 0L;
			PerformanceCounter performanceCounter4 = new PerformanceCounter("qualeliaPDAServer", "Data store signals", false);
			signalCountCounter = performanceCounter4;
			signalCountCounter.RawValue = 0L;
		}
		catch (Exception value)
		{
			qualeliaLogger.LogFormat(Level.Debug, "Error opening performance counters of signal buffer: {0}", value.ToString());
		}
	}

	public void Flush()
	{
		// -1 waits indefinitely for the writer lock; the finally block always releases it.
		rwLock.AcquireWriterLock(-1);
		try
		{
			IDictionaryEnumerator enumerator = signalTable.GetEnumerator();
			while (enumerator.MoveNext())
			{
				(enumerator.Value as StoreEntry).Detach();
			}
			lastTicks = TimeBounds.End;
		}
		finally
		{
			rwLock.ReleaseWriterLock();
		}
	}

	public long LastFlushTicks => lastTicks;

	public void AcquireReadLock()
	{
		// Waits without a timeout; each call must be paired with ReleaseReadLock.
		rwLock.AcquireReaderLock(-1);
	}

	public void ReleaseReadLock()
	{
		rwLock.ReleaseReaderLock();
	}

	public void NoOp()
	{
	}
}
