/*
 * Serves remote diagnose clients: callers set a list of diagnose requests and a poll interval,
 * subscribe callbacks, and query PCI data through the driver. Requests and the update counter
 * change inside a LockScope on the instance, while the callback list is swapped lock-free.
 * Shutdown runs Dispose, then Close(true): set the disposing flag, wake and join the worker
 * thread, drop the lease sponsor, then disconnect capture servers, the block store and the device
 * probe.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Lifetime;
using System.Threading;
using Belikov.GenuineChannels.Security;
using qualelia;
using qualelia.Driver;
using qualelia.Logging;
using qualelia.Server;

public partial class DiagnoseProvider : MarshalByRefObject, IDiagnoseProvider3, IDisposable
{
	protected ApplyContext driver;

	protected int pollInterval;

	/// <summary>
	/// Incremented by each SetRequests call and returned to the caller, so the first call returns
	/// 1.
	/// </summary>
	protected int updateCounter;

	protected Thread workerThread;

	protected AutoResetEvent wakeEvent;

	protected bool disposing;

	protected PdaServer2 pdaServer;

	protected ISponsor sponsor;

	protected ArrayList requests;

	protected object syncRoot;

	protected object diagnoseSource;

	protected BlockStore ioSession;

	protected SecuritySessionParameters securityParameters;

	protected DeviceProbe connection;

	protected DiagnoseInfoEventHandler diagnoseInfoHandlers;

	private void ReleaseManaged()
	{
		Close(disposeManaged: true);
	}

	private void ReleaseUnmanaged()
	{
		Close(disposeManaged: false);
	}

	public override object InitializeLifetimeService()
	{
		ILease lease = (ILease)base.InitializeLifetimeService();
		// Lease settings are only writable in the Initial state, so they are applied once:
		// 120-second initial and per-call renewal times and a 10-second wait for the sponsor to
		// answer.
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

	public virtual PciInfo GetPciInfo(int id)
	{
		if (driver == null)
		{
			return null;
		}
		// The id is cast to uint unchecked, so -1 becomes 4294967295.
		ChannelInfo channel = new ChannelInfo((uint)id);
		return driver.GetPciInfo(channel);
	}

	public virtual string GetLastDriverError()
	{
		return ApplyContext.LastError;
	}

	public virtual int UpdateTime
	{
		get
		{
			return pollInterval;
		}
		set
		{
			// Values of 100 or less are silently ignored and the previous interval is kept; 101 is
			// the smallest accepted value.
			if (value > 100)
			{
				pollInterval = value;
			}
		}
	}

	public virtual void ClearRequests()
	{
		using (new LockScope(this))
		{
			requests.Clear();
		}
	}

	public virtual int SetRequests(DiagnoseRequest[] newRequests, int newUpdateTime)
	{
		using (new LockScope(this))
		{
			requests.Clear();
			UpdateTime = newUpdateTime;
			requests.AddRange(newRequests);
			return ++updateCounter;
		}
	}

	public virtual void Advise(IDiagnoseEventHandler eventHandler)
	{
		DiagnoseInfoReceived += DelegateHelper.CreateDelegate(eventHandler) as DiagnoseInfoEventHandler;
	}

	public virtual void Unadvise(IDiagnoseEventHandler eventHandler)
	{
		DiagnoseInfoReceived -= DelegateHelper.CreateDelegate(eventHandler) as DiagnoseInfoEventHandler;
	}

	protected event DiagnoseInfoEventHandler DiagnoseInfoReceived
	{
		add
		{
			DiagnoseInfoEventHandler current = diagnoseInfoHandlers, previous;
			do
			{
				previous = current;
				// Compare-and-swap loop: if another thread changed the list between the read and
				// the exchange, the returned value differs from previous and the combine is
				// retried on the newer list.
				current = Interlocked.CompareExchange(ref diagnoseInfoHandlers, (DiagnoseInfoEventHandler)Delegate.Combine(previous, value), previous);
			}
			while (current != previous);
		}
		remove
		{
			DiagnoseInfoEventHandler current = diagnoseInfoHandlers, previous;
			do
			{
				previous = current;
				current = Interlocked.CompareExchange(ref diagnoseInfoHandlers, (DiagnoseInfoEventHandler)Delegate.Remove(previous, value), previous);
			}
			while (current != previous);
		}
	}

	protected void Close(bool disposeManaged)
	{
		// The flag is set before the event is signalled, so the worker is already told to stop
		// when it wakes; the false path sets only this flag.
		disposing = true;
		if (!disposeManaged)
		{
			return;
		}
		wakeEvent.Set();
		TimeSpan timeout = TimeSpan.FromSeconds(10.0);
		// Waits at most 10 seconds; Close continues even if the worker is still running.
		workerThread.Join(timeout);
		ILease lifetimeService = GetLifetimeService() as ILease;
		if (lifetimeService != null)
		{
			lifetimeService.Unregister(sponsor);
		}
		foreach (CaptureServerProxy value in captureServers.Values)
		{
			value.Disconnect();
		}
		captureServers.Clear();
		BlockStore store = ioSession;
		if (store != null)
		{
			store.ReleaseAll();
			// Nulling the fields makes a later Close skip the release and disconnect calls.
			ioSession = null;
		}
		DeviceProbe probe = connection;
		if (probe != null)
		{
			probe.Disconnect();
			connection = null;
		}
	}

	protected virtual void Dispose3(bool disposeManaged)
	{
		if (disposeManaged)
		{
			ReleaseManaged();
		}
		else
		{
			ReleaseUnmanaged();
		}
	}

	public void Dispose()
	{
		Dispose3(disposeManaged: true);
		GC.SuppressFinalize(this);
	}
}
