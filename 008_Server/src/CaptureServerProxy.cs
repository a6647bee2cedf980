/*
 * Represents one capture server, known by host name and port and reached through .NET Remoting
 * over GenuineChannels TCP. It starts capture by sending m_arch as XML to m_chnsrv and passes
 * itself as the error reporter. Any remoting or operation error reported back is logged and stops
 * the server. It also sponsors its own remoting lease: while connected, each renewal grants
 * another InitialLeaseTime. After Disconnect, Renewal returns zero and the sponsor is
 * unregistered, so the lease can expire.
 */
using System;
using System.Runtime.Remoting;
using Belikov.GenuineChannels.GenuineTcp;
using Belikov.GenuineChannels.Connection;
using Belikov.GenuineChannels.Security;
using Belikov.GenuineChannels;
using System.Runtime.Remoting.Lifetime;
using qualelia.Capture;
using System.Net;
using qualelia.Logging;

/// <summary>
/// CaptureServerProxy is the Remoting Object to communicate with 
/// a specified capture server with (a)synchronous ipc communications
/// </summary>
///
public partial class CaptureServerProxy: MarshalByRefObject, qualelia.Capture.ICaptureServer, qualelia.Capture.IErrorReporter, ISponsor
{
	#region constructors
	public CaptureServerProxy(string hostname, int port)
	{
		// Each proxy gets a fresh Guid, so two proxies for the same host and port still differ by
		// Guid.
		iXID = System.Guid.NewGuid();
		sHostname = hostname;
		PortNumber = port;
		m_bStarted = false;
		m_bDisconnected = false;
		// m_arch starts out null, and StartCapture dereferences it, so it must be set before
		// capture starts.
		m_arch = null;
	}
	#endregion

	#region Interface: qualelia.Capture.ICaptureServer
	public Guid Guid
	{
		get { return iXID; }
	}

	public string HostName
	{
		get { return sHostname; }
	}

	public string Description
	{
		get
		{
			// Host "srv1" and port 4000 give "SRV1:4000".
			return HostName.ToUpper() + ":" + PortNumber.ToString();
		}
	}

	public void Disconnect()
	{
		// The server is stopped with false before m_bDisconnected is set, the flag Renewal reads.
		if (m_bStarted)
			StopServer(false);
		
		m_bDisconnected = true;

		try
		{
			// Once this sponsor is removed, Renewal is no longer asked to extend the lease; any
			// failure here is only logged.
			ILease lease = this.GetLifetimeService() as ILease;
			if (lease != null)
			{
				lease.Unregister(this);
			}
		}
		catch (Exception ex)
		{
            qualeliaLogger.DebugFormat("Error unregistering lease for qualeliaCapture-HMI server {0} : {1}", HostName, ex.Message);
		}
	}

        //overwritten in derived class
        virtual public bool Start(string parameterString, ref string errorMessage, qualelia.Capture.IErrorReporter reporter)
        {
            return false;
        }
        
        public bool StartCapture(ref string msg)
	{
		// Needs m_arch and m_chnsrv to be non-null; the server's error callbacks come back to this
		// object through IErrorReporter.
		return m_chnsrv.Start(m_arch.SaveToXml(), ref msg, this);
	}

	public bool Started { get { return m_bStarted; } }


	//Gets the IP-address of a remote Capture server
	public string GetHostAddress()
	{
		ICaptureServer cs = m_chnsrv;
		if (cs == null) return null;
		// Each lookup step may yield null, and the method then returns null rather than throwing.
		Belikov.GenuineChannels.Connection.TransportContext.HostInformation hostInfo = GenuineUtility.FetchHostInformationFromMbr(cs as MarshalByRefObject);
		if (hostInfo == null) return null;
		IPEndPoint ep = hostInfo.LocalPhysicalAddress as IPEndPoint;
		if (ep == null) return null;
		return ep.Address.ToString();
	}

	//This method is called when the lifetime service has to be initialized.
	public override object InitializeLifetimeService()
	{
		// get lease from the base class(System.MarshalByRefObject)
		ILease lease = (ILease)base.InitializeLifetimeService();
		// Lease settings can only be changed while the lease is in the Initial state, so later
		// calls return the existing lease unchanged.
		if(lease.CurrentState == LeaseState.Initial)
		{
			lease.InitialLeaseTime = System.TimeSpan.FromSeconds(100);
			lease.RenewOnCallTime = System.TimeSpan.FromSeconds(100);
			lease.SponsorshipTimeout = System.TimeSpan.FromSeconds(30);
			// Registering this object as sponsor makes the lease call Renewal when it runs out.
			lease.Register(this);
		}
		return lease;
	}

	//This method is called when the lifetime service has to renew the lease
	public TimeSpan Renewal(ILease lease)
	{
		if( !m_bDisconnected )
		{
			// While connected, each renewal grants the full 100 seconds set in
			// InitializeLifetimeService.
			return lease.InitialLeaseTime;
		}
		else
		{
			// A zero span tells the lifetime service not to renew, so the object can be released
			// after Disconnect.
			TimeSpan t = new TimeSpan(0);
			return t;
		}
	}
	#endregion

	#region IErrorReporter implementation

	void qualelia.Capture.IErrorReporter.ReportException(RemotingException ex)
	{
            qualeliaLogger.DebugFormat("qualeliaCapture-HMI RemotingException: {0}", ex.ToString());
		// Errors reported here pass true to StopServer, where Disconnect passes false.
		StopServer(true);
	}

	void qualelia.Capture.IErrorReporter.ReportException(OperationException ex)
	{
            qualeliaLogger.DebugFormat("qualeliaCapture-HMI OperationException: {0}", ex.ToString());
		StopServer(true);
	}
	#endregion
}
