// The rest of the live signal store: the signals clients and recorders register, with a sample series each
// that the running acquisition appends to.
using System;
using System.Collections;
using qualelia;

internal partial class SignalStore
{
	/// <summary>Runs kept per signal (each run holds up to 255 equal samples).</summary>
	public static int BufferRuns = 20000;

	/// <summary>Registers a consumer of a signal; returns the exporter of its samples.</summary>
	public ITimeRangeExporter Register(SignalId id, object owner)
	{
		rwLock.AcquireWriterLock(-1);
		try
		{
			StoreEntry entry = (StoreEntry)signalTable[id];
			if (entry == null)
			{
				RleSeriesBase series = id.Digital
					? new BoolRleSeries((int)TimeBounds.CycleTime, BufferRuns)
                    : new RealRleSeries((int)TimeBounds.CycleTime, BufferRuns);
				entry = new StoreEntry(id, series);
				signalTable[id] = entry;
				if (signalCountCounter != null)
				{
					signalCountCounter.RawValue = signalTable.Count;
				}
			}
			if (!entry.Items.Contains(owner))
			{
				entry.Items.Add(owner);
			}
			return entry.Exporter;
		}
		finally
		{
			rwLock.ReleaseWriterLock();
		}
	}

	public void Unregister(SignalId id, object owner)
	{
		rwLock.AcquireWriterLock(-1);
		try
		{
			StoreEntry entry = (StoreEntry)signalTable[id];
			if (entry == null)
			{
				return;
			}
			entry.Items.Remove(owner);
			if (entry.Items.Count == 0)
			{
				signalTable.Remove(id);
			}
		}
		finally
		{
			rwLock.ReleaseWriterLock();
		}
	}

	/// <summary>The signals registered now.</summary>
	public SignalId[] GetSignalIds()
	{
		rwLock.AcquireReaderLock(-1);
		try
		{
			SignalId[] ids = new SignalId[signalTable.Count];
			signalTable.Keys.CopyTo(ids, 0);
			return ids;
		}
		finally
		{
			rwLock.ReleaseReaderLock();
		}
	}

	/// <summary>Appends one sample at the given time to every registered signal that has a value.</summary>
	public void Append(long time, IDictionary values)
	{
		rwLock.AcquireWriterLock(-1);
		try
		{
			foreach (StoreEntry entry in signalTable.Values)
			{
				object value = values[entry.Signal];
				if (value != null)
				{
					entry.Series.Append(time, (double)value);
				}
			}
		}
		finally
		{
			rwLock.ReleaseWriterLock();
		}
	}
}

internal partial class StoreEntry
{
	public StoreEntry(SignalId signal, RleSeriesBase series)
	{
		Signal = signal;
		Items = new ArrayList();
		Owner = series;
	}

	public RleSeriesBase Series => Owner;
}

internal partial class ExportEntry
{
	public ExportEntry(SignalId id, ITimeRangeExporter exporter)
	{
		this.id = id;
		this.exporter = exporter;
		isActive = exporter != null;
	}

	public ITimeRangeExporter Exporter => exporter;
}
