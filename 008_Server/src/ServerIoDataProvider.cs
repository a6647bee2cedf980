/*
 * A remotable provider that holds the signals it exports and ties them to the shared SignalStore.
 * Signal lists are read and changed under syncRoot. Exported entries come from registering each
 * signal with the store, and Clear unregisters them again. Client callbacks are kept in a delegate
 * updated without locks, the disposed flag is guarded by a mutex, and the remoting lease is set up
 * so a sponsor can renew it.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Lifetime;
using System.Threading;
using Belikov.GenuineChannels.Security;
using qualelia;
using qualelia.Logging;

public partial class ServerIoDataProvider : MarshalByRefObject, IIoDataProvider, IDisposable
{
	private Thread pollThread;

	private bool disposed;

	private Mutex disposeMutex;

	private PdaServer2 server;

	private ISponsor sponsor;

	private object syncRoot;

	private object context;

	private TimeSpan pollInterval;

	private int pollCount;

	private ArrayList signals;

	private long lastTicks;

	private SignalStore store;

	private int maxSignals;

	private ArrayList extraSignals;

	private bool initialized;

	private NewIoDataEventHandler newIoData;

	private SecuritySessionParameters securityParameters;

	private void DisposeManaged()
	{
		ReleaseResources(true);
	}

	private void DisposeUnmanaged()
	{
		ReleaseResources(false);
	}

	public override object InitializeLifetimeService()
	{
		ILease lease = (ILease)base.InitializeLifetimeService();
		// Lease times are set only while the lease is still in its initial state: 120 s for the
		// initial lease and for renewal on each call, and 10 s for the sponsor to answer.
		if (lease.CurrentState == LeaseState.Initial)
		{
			TimeSpan initialLeaseTime = TimeSpan.FromSeconds(120.0);
			lease.InitialLeaseTime = initialLeaseTime;
			TimeSpan renewOnCallTime = TimeSpan.FromSeconds(120.0);
			lease.RenewOnCallTime = renewOnCallTime;
			TimeSpan sponsorshipTimeout = TimeSpan.FromSeconds(10.0);
			lease.SponsorshipTimeout = sponsorshipTimeout;
			lease.Register(sponsor);
		}
		return lease;
	}

	public qualelia.SignalId[] GetSignalIds()
	{
		using (LockScope scope = new LockScope(syncRoot))
		{
			// The ids are copied under the lock, so callers get a snapshot that a later Clear does
			// not change.
			qualelia.SignalId[] result = new qualelia.SignalId[signals.Count];
			for (int i = 0; i < signals.Count; i++)
			{
				result[i] = ((ExportEntry)signals[i]).Id;
			}
			return result;
		}
	}

	public virtual TimeSpan MinPollInterval
	{
		get
		{
			return pollInterval;
		}
		set
		{
			long ticks = value.Ticks;
			// Clamped to at least 500000 ticks (50 ms) and at most 1000 resolution steps, then
			// rounded up to a whole step. Example: resolution 100000 and 530000 ticks give 600000.
			ticks = Math.Max(500000L, ticks);
			long resolution = TimeBounds.Resolution;
			ticks = Math.Min(resolution * 1000, ticks);
			if (ticks % resolution != 0L)
			{
				ticks = (ticks / resolution + 1) * resolution;
			}
			pollInterval = TimeSpan.FromTicks(ticks);
		}
	}

	public virtual void Clear()
	{
		using (LockScope scope = new LockScope(syncRoot))
		{
			// Every id in both lists is unregistered from the store before the lists are emptied.
			for (int i = 0; i < signals.Count; i++)
			{
				qualelia.SignalId myID = ((ExportEntry)signals[i]).Id;
				store.Unregister(myID, this);
			}
			for (int k = 0; k < extraSignals.Count; k++)
			{
				qualelia.SignalId myID2 = ((ExportEntry)extraSignals[k]).Id;
				store.Unregister(myID2, this);
			}
			signals.Clear();
			extraSignals.Clear();
			initialized = false;
			qualeliaLogger.Log(Level.Debug, "Cleared IoDataProvider");
		}
	}

	public virtual void Advise(IIoDataEventHandler eventHandler)
	{
		NewIoData += DelegateHelper.CreateDelegate(eventHandler) as NewIoDataEventHandler;
	}

	public virtual void Unadvise(IIoDataEventHandler eventHandler)
	{
		NewIoData -= DelegateHelper.CreateDelegate(eventHandler) as NewIoDataEventHandler;
	}

	private bool IsDisposed
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// Every read and write of disposed goes through disposeMutex.
			disposeMutex.WaitOne();
			bool result = disposed;
			disposeMutex.ReleaseMutex();
			return result;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			disposeMutex.WaitOne();
			disposed = value;
			disposeMutex.ReleaseMutex();
		}
	}

	private event NewIoDataEventHandler NewIoData
	{
		add
		{
			// Compare-and-swap loop: if another thread replaced newIoData between the read and the
			// exchange, the combine is retried on the new value, so no handler is lost.
			NewIoDataEventHandler current = newIoData, previous;
			do
			{
				previous = current;
				current = Interlocked.CompareExchange(ref newIoData, (NewIoDataEventHandler)Delegate.Combine(previous, value), previous);
			}
			while (current != previous);
		}
		remove
		{
			NewIoDataEventHandler current = newIoData, previous;
			do
			{
				previous = current;
				current = Interlocked.CompareExchange(ref newIoData, (NewIoDataEventHandler)Delegate.Remove(previous, value), previous);
			}
			while (current != previous);
		}
	}

	private int IndexOf(qualelia.SignalId signalId, ArrayList idMap)
	{
		// Linear search by Equals; returns the first match, or -1 when the id is absent.
		int index = -1;
		for (int i = 0; i < idMap.Count; i++)
		{
			if (signalId.Equals(((ExportEntry)idMap[i]).Id))
			{
				index = i;
				break;
			}
		}
		return index;
	}

	private ArrayList BuildExportList()
	{
		ArrayList arrayList = new ArrayList();
		for (int i = 0; i < signals.Count; i++)
		{
			ExportEntry entry = (ExportEntry)signals[i];
			// Registering each id with the store yields its exporter; the entries in signals are
			// left unchanged and new entries are returned.
			ITimeRangeExporter exporter = store.Register(entry.Id, this);
			ExportEntry value = new ExportEntry(entry.Id, exporter);
			arrayList.Add(value);
		}
		return arrayList;
	}

	protected virtual void DisposeCore([MarshalAs(UnmanagedType.U1)] bool isDisposing)
	{
		// Both paths end in ReleaseResources, called with true for managed disposal.
		if (isDisposing)
		{
			DisposeManaged();
			return;
		}
		DisposeUnmanaged();
	}

	public void Dispose()
	{
		DisposeCore(true);
		GC.SuppressFinalize(this);
	}
}
