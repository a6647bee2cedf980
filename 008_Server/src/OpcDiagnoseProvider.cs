/*
 * Lets remote clients list OPC servers on a computer and open connections to them with given
 * credentials, keeping each opened proxy in a list guarded by syncRoot. The sponsor built from the
 * owning server renews this object's lease while that server is connected, and each proxy receives
 * this provider as its owner. Close(true) disposes every listed connection, empties the list and
 * unregisters the sponsor.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Lifetime;
using OPC;
using OPC;
using OPC.Common;
using qualelia;
using qualelia.Logging;

internal partial class OpcDiagnoseProvider : MarshalByRefObject, IOPCDiagnoseProvider2, IDisposable
{
	protected ISponsor sponsor;

	protected ArrayList connections;

	protected object syncRoot;

	public OpcDiagnoseProvider(PdaServer2 server)
	{
		sponsor = new ServerSponsor(server);
		connections = new ArrayList(4);
		syncRoot = new object();
	}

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

	public virtual string[] BrowseOPCServers(string computerName, UserAccount userAccount)
	{
		string[] servers = null;
		try
		{
			Host host = new Host();
			host.HostName = computerName;
			host.Domain = userAccount.Domain;
			host.UserName = userAccount.UserName;
			host.Password = userAccount.Password;
			new OpcServerBrowser(host).GetServerList(out servers);
			// Any failure, including a null userAccount or a null list from the browser, lands in
			// the catch, is logged at debug level and yields null.
			Array.Sort(servers);
		}
		catch (Exception ex)
		{
			qualeliaLogger.DebugFormat("Error browsing for OPC servers : {0}", ex.Message);
			servers = null;
		}
		return servers;
	}

	public virtual IOPCServerProxy Connect(string opcServerName, string computerName, UserAccount userAccount, int timeout)
	{
		Host host = new Host();
		host.HostName = computerName;
		host.Domain = userAccount.Domain;
		host.UserName = userAccount.UserName;
		host.Password = userAccount.Password;
		OPCServerProxy proxy = new OPCServerProxy(opcServerName, host, this);
		// The proxy is connected before it is added, so a connection attempt that throws leaves
		// the list unchanged and the exception reaches the caller.
		proxy.Connect(timeout);
		using (new LockScope(syncRoot))
		{
			connections.Add(proxy);
		}
		return proxy;
	}

	public virtual IOPCServerProxy Connect(string opcServerName, string computerName, UserAccount userAccount)
	{
		return Connect(opcServerName, computerName, userAccount, 0);
	}

	public ISponsor Sponsor => sponsor;

	public void RemoveConnection(OPCServerProxy connection)
	{
		using (new LockScope(syncRoot))
		{
			// Removing a proxy that is not in the list does nothing.
			connections.Remove(connection);
		}
	}

	protected void Close(bool disposeManaged)
	{
		if (!disposeManaged)
		{
			return;
		}
		using (LockScope scope = new LockScope(syncRoot))
		{
			int i = 0;
			if (0 < connections.Count)
			{
				do
				{
					// Count is read again on each pass, and null entries are skipped by the
					// null-conditional call.
					IDisposable disposable = (IDisposable)connections[i];
					disposable?.Dispose();
					i++;
				}
				while (i < connections.Count);
			}
			connections.Clear();
			// The scope is exited before the lease is unregistered, so the lifetime call runs
			// after leaving it.
			scope.Exit();
			ILease lifetimeService = GetLifetimeService() as ILease;
			if (lifetimeService != null)
			{
				lifetimeService.Unregister(sponsor);
			}
		}
	}

	protected virtual void Dispose4(bool disposeManaged)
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
		Dispose4(disposeManaged: true);
		GC.SuppressFinalize(this);
	}
}
