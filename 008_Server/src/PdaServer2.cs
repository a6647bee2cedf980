/*
 * Represents one client session on the server: it implements the manager, I/O, archiver and
 * related interfaces by returning itself, keeps lazily created diagnose, OPC, technostring and
 * dat-file providers, and holds the client's event subscriptions. Raise methods test each flag in
 * a set and hand the matching handler list to the EventDispatcher queue instead of invoking it
 * directly. The session sponsors its own lease: Renewal asks KeepAlive whether the client is alive
 * and, if not, disconnects and lets the lease lapse. Providers created here are released through
 * the Delete methods.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows.Forms;
using qualelia;
using qualelia.Logging;
using qualelia.Server.Archiver;

public partial class PdaServer2 : MarshalByRefObject, ISponsor, IPdaServerManager4, IIoManager2, IArchiver, IPdaProjectManager, IPdaLicenseManager, IPdaSignalWriter, IIoManagerXml, IArchiverXml
{
	public List<int> SessionIds;

	private string sessionName;

	private bool useUserAccount;

	private bool isGroupMember;

	public bool Connected;

	private qualeliaPdaUser loggedInUser;

	private EventDispatcher dispatcher;

	/// <summary>
	/// Shared by every instance and incremented atomically in the constructor to number sessions.
	/// </summary>
	private static int instanceCount;

	private DateTime creationTime;

	internal Guid InstanceId;

	internal IKeepAlive KeepAlive;

	private DiagnoseProvider diagnoseProvider;

	private OpcDiagnoseProvider opcDiagnoseProvider;

	private ServerIoDataProvider ioDataProvider;

	/// <summary>
	/// Counter returned by NextSequence; starts at 0.
	/// </summary>
	private int sequence;

	private Guid projectId;

	private TechnostringDiagnoseProvider technostringDiagnoseProvider;

	private DatFileReaderProxy datFileReader;

	/// <summary>
	/// Each handler field is a multicast delegate that the Raise methods pass whole to the
	/// dispatcher.
	/// </summary>
	private ServerInitiatedEventHandler serverStartedHandlers;

	private ServerInitiatedEventHandler serverStoppedHandlers;

	private ServerEventHandler serverEventHandlers;

	private MessageLoggedHandler messageLoggedHandlers;

	private AutoRestartStatusChangedHandler autoRestartHandlers;

	private ServerProjectNameEventHandler projectNameHandlers;

	private IoConfigChangedHandler ioConfigChangedHandlers;

	private TechnostringReceivedHandler technostringHandlers;

	private TechnostringReceivedHandler2 technostringHandlers2;

	private ServerEventHandler archiverStartedHandlers;

	private ServerEventHandler archiverStoppedHandlers;

	private ServerInitiatedEventHandler archiverConfigurationChangedHandlers;

	event ServerInitiatedEventHandler ServerStarted
	{
		add
		{
			// Delegates are immutable, so Combine builds a new list, and the lock keeps two
			// concurrent subscriptions from overwriting each other's result.
			lock (this) serverStartedHandlers = (ServerInitiatedEventHandler)Delegate.Combine(serverStartedHandlers, value);
		}
		remove
		{
			lock (this) serverStartedHandlers = (ServerInitiatedEventHandler)Delegate.Remove(serverStartedHandlers, value);
		}
	}

	event ServerEventHandler ServerEvent
	{
		add
		{
			lock (this) serverEventHandlers = (ServerEventHandler)Delegate.Combine(serverEventHandlers, value);
		}
		remove
		{
			lock (this) serverEventHandlers = (ServerEventHandler)Delegate.Remove(serverEventHandlers, value);
		}
	}

	event MessageLoggedHandler MessageLogged
	{
		add
		{
			lock (this) messageLoggedHandlers = (MessageLoggedHandler)Delegate.Combine(messageLoggedHandlers, value);
		}
		remove
		{
			lock (this) messageLoggedHandlers = (MessageLoggedHandler)Delegate.Remove(messageLoggedHandlers, value);
		}
	}

	event AutoRestartStatusChangedHandler AutoRestartStatusChanged
	{
		add
		{
			lock (this) autoRestartHandlers = (AutoRestartStatusChangedHandler)Delegate.Combine(autoRestartHandlers, value);
		}
		remove
		{
			lock (this) autoRestartHandlers = (AutoRestartStatusChangedHandler)Delegate.Remove(autoRestartHandlers, value);
		}
	}

	event ServerProjectNameEventHandler ProjectNameChanged
	{
		add
		{
			lock (this) projectNameHandlers = (ServerProjectNameEventHandler)Delegate.Combine(projectNameHandlers, value);
		}
		remove
		{
			lock (this) projectNameHandlers = (ServerProjectNameEventHandler)Delegate.Remove(projectNameHandlers, value);
		}
	}

	event IoConfigChangedHandler IoConfigChanged
	{
		add
		{
			lock (this) ioConfigChangedHandlers = (IoConfigChangedHandler)Delegate.Combine(ioConfigChangedHandlers, value);
		}
		remove
		{
			lock (this) ioConfigChangedHandlers = (IoConfigChangedHandler)Delegate.Remove(ioConfigChangedHandlers, value);
		}
	}

	event TechnostringReceivedHandler TechnostringReceived
	{
		add
		{
			lock (this) technostringHandlers = (TechnostringReceivedHandler)Delegate.Combine(technostringHandlers, value);
		}
		remove
		{
			lock (this) technostringHandlers = (TechnostringReceivedHandler)Delegate.Remove(technostringHandlers, value);
		}
	}

	event TechnostringReceivedHandler2 TechnostringReceived2
	{
		add
		{
			lock (this) technostringHandlers2 = (TechnostringReceivedHandler2)Delegate.Combine(technostringHandlers2, value);
		}
		remove
		{
			lock (this) technostringHandlers2 = (TechnostringReceivedHandler2)Delegate.Remove(technostringHandlers2, value);
		}
	}

	public PdaServer2(IKeepAlive keepAlive, string domain, bool useUserAccount, bool isGroupMember, qualeliaPdaUser loggedInUser)
	{
		DateTime now = DateTime.Now;
		this.creationTime = now;
		// Increment returns the new total, so subtracting one numbers sessions from 0: with domain
		// "LAB" the first session is "LAB 0", the second "LAB 1".
		int sessionNumber = Interlocked.Increment(ref PdaServer2.instanceCount) - 1;
		sessionName = $"{domain} {sessionNumber}";
		this.useUserAccount = useUserAccount;
		this.isGroupMember = isGroupMember;
		this.loggedInUser = loggedInUser;
		Connected = true;
		sequence = 0;
		Guid guid = Guid.NewGuid();
		this.InstanceId = guid;
		KeepAlive = keepAlive;
		// The dispatcher starts its thread here, so each session has its own delivery thread from
		// construction on.
		dispatcher = new EventDispatcher(this);
		SessionIds = new List<int>();
	}

	public virtual bool IsConnected => Connected;

	public virtual IIoManager GetIoManager()
	{
		return this;
	}

	public virtual IArchiver GetArchiver()
	{
		return this;
	}

	public virtual void DoDebug(object state)
	{
	}

	public virtual void ClearEventHistory()
	{
		EventLog eventLog = null;
		try
		{
			// Opens the log by name; failures such as a missing log or lacking rights are only
			// logged at debug level, and the finally block disposes the handle whether or not
			// Clear succeeded.
			eventLog = new EventLog("qualeliaPda Log");
			eventLog.Clear();
		}
		catch (Exception ex)
		{
			qualeliaLogger.Log(Level.Debug, "Error clearing event log : " + ex.Message);
		}
		finally
		{
			if (eventLog != null)
			{
				eventLog.Dispose();
			}
		}
	}

	public virtual IPdaServerFiles GetServerSideFileHandler()
	{
		return new ServerFiles();
	}

	public virtual qualeliaPdaUser GetLoggedOnUser()
	{
		return loggedInUser;
	}

	public virtual bool SetNewIOConfiguration(ref string newConfig, IValidateCallback cb)
	{
		IoConfig container = IoConfig.FromXmlString(newConfig);
		IAcqIoConfig newConfig2 = container;
		bool result = SetNewIOConfiguration(ref newConfig2, cb);
		// The returned XML is serialized from container, the object parsed here, so in-place edits
		// by the typed overload come back to the caller while an object it assigns to newConfig2
		// does not.
		newConfig = container.ToXmlString();
		return result;
	}

	public virtual bool ValidateIOConfiguration(ref string newConfig, bool bLoading, IValidateCallback cb)
	{
		IoConfig container = IoConfig.FromXmlString(newConfig);
		IAcqIoConfig newConfig2 = container;
		bool result = ValidateIOConfiguration(ref newConfig2, bLoading, cb);
		newConfig = container.ToXmlString();
		return result;
	}

	public virtual void AutoDetectOnInterface(ref string config, int itfId)
	{
		IoConfig container = IoConfig.FromXmlString(config);
		IAcqIoConfig newConfig = container;
		AutoDetectOnInterface(ref newConfig, itfId);
		config = container.ToXmlString();
	}

	public virtual void DeleteIoDataProvider()
	{
		// Read into a local, then disposed and cleared so a second call finds null and does
		// nothing; also run when the server stops.
		ServerIoDataProvider provider = this.ioDataProvider;
		if (provider != null)
		{
			provider.Dispose();
			this.ioDataProvider = null;
		}
	}

	public virtual IDiagnoseProvider CreateDiagnoseProvider()
	{
		// Created once per session and reused until DeleteDiagnoseProvider disposes it; the next
		// call then builds a fresh provider.
		if (diagnoseProvider == null)
		{
			diagnoseProvider = new DiagnoseProvider(this);
		}
		return diagnoseProvider;
	}

	public virtual void DeleteDiagnoseProvider()
	{
		DiagnoseProvider provider = diagnoseProvider;
		if (provider != null)
		{
			provider.Dispose();
			diagnoseProvider = null;
		}
	}

	public virtual ITechnostringDiagnoseProvider CreateTechnostringDiagnoseProvider()
	{
		TechnostringDiagnoseProvider provider = technostringDiagnoseProvider;
		if (provider != null)
		{
			return provider;
		}
		TechnostringDiagnoseProvider provider2 = new TechnostringDiagnoseProvider(this);
		technostringDiagnoseProvider = provider2;
		return provider2;
	}

	public virtual void DeleteTechnostringDiagnoseProvider()
	{
		TechnostringDiagnoseProvider provider = technostringDiagnoseProvider;
		if (provider != null)
		{
			// Unlike the other Delete methods, the technostring provider is not disposed; only
			// DeleteDiagnoses is called before the reference is dropped.
			provider.DeleteDiagnoses();
			technostringDiagnoseProvider = null;
		}
	}

	public virtual IOPCDiagnoseProvider CreateOPCDiagnoseProvider()
	{
		if (opcDiagnoseProvider == null)
		{
			opcDiagnoseProvider = new OpcDiagnoseProvider(this);
		}
		return opcDiagnoseProvider;
	}

	public virtual void DeleteOPCDiagnoseProvider()
	{
		OpcDiagnoseProvider provider = opcDiagnoseProvider;
		if (provider != null)
		{
			provider.Dispose();
			opcDiagnoseProvider = null;
		}
	}

	public virtual object CreateProvider(Type providerType)
	{
		// Types are compared for exact equality, so only the four interface types listed are
		// served; any other type, including a derived one, returns null.
		if (providerType == typeof(IPdaDatFileReader))
		{
			if (datFileReader == null)
			{
				datFileReader = new DatFileReaderProxy(this);
			}
			return datFileReader;
		}
		if (providerType == typeof(IDiagnoseProvider))
		{
			return CreateDiagnoseProvider();
		}
		if (providerType == typeof(IOPCDiagnoseProvider))
		{
			return CreateOPCDiagnoseProvider();
		}
		if (providerType == typeof(ITechnostringDiagnoseProvider))
		{
			return CreateTechnostringDiagnoseProvider();
		}
		return null;
	}

	public virtual void DeleteProvider(Type providerType)
	{
		if (providerType == typeof(IPdaDatFileReader))
		{
			DatFileReaderProxy reader = datFileReader;
			if (reader != null)
			{
				reader.Dispose();
				datFileReader = null;
			}
		}
		else if (providerType == typeof(IDiagnoseProvider))
		{
			DeleteDiagnoseProvider();
		}
		else if (providerType == typeof(IOPCDiagnoseProvider))
		{
			DeleteOPCDiagnoseProvider();
		}
		else if (providerType == typeof(ITechnostringDiagnoseProvider))
		{
			DeleteTechnostringDiagnoseProvider();
		}
	}

	public virtual string AutoDetectIOConfigurationXml()
	{
		// Relies on AutoDetectIOConfiguration returning an IoConfig; the as cast yields null for
		// any other type.
		return (AutoDetectIOConfiguration() as IoConfig).ToXmlString();
	}

	public virtual bool SetNewArchiverConfiguration(ref string newConfig, IValidateCallback cb)
	{
		ArchiverConfiguration newConfig2 = null;
		newConfig2 = ArchiverConfiguration.DeserializeFromXml(newConfig);
		bool result = SetNewArchiverConfiguration(ref newConfig2, cb);
		// Here the XML is built from newConfig2 after the call, so a replacement object from the
		// typed overload is what gets returned.
		newConfig = newConfig2.SerializeToXml();
		return result;
	}

	public void RaiseArchiverEvent(ArchiverEventFlag flags, object[] args)
	{
		// Each flag is tested separately, so one call can queue up to three events; the delegate
		// read here is the whole subscriber list at this moment, and later subscriptions do not
		// change what was queued.
		if (((flags & ArchiverEventFlag.Started) == ArchiverEventFlag.Started) && archiverStartedHandlers != null)
		{
			dispatcher.Enqueue(archiverStartedHandlers, args);
		}
		if (((flags & ArchiverEventFlag.Stopped) == ArchiverEventFlag.Stopped) && archiverStoppedHandlers != null)
		{
			dispatcher.Enqueue(archiverStoppedHandlers, args);
		}
		if (((flags & ArchiverEventFlag.ConfigurationChanged) == ArchiverEventFlag.ConfigurationChanged) && archiverConfigurationChangedHandlers != null)
		{
			dispatcher.Enqueue(archiverConfigurationChangedHandlers, args);
		}
	}

	public void RaiseIoManagerEvent(IoManagerEventFlag flags, object[] args)
	{
		if (((flags & IoManagerEventFlag.IoConfigChanged) == IoManagerEventFlag.IoConfigChanged) && ioConfigChangedHandlers != null)
		{
			dispatcher.Enqueue(ioConfigChangedHandlers, args);
		}
		if ((flags & IoManagerEventFlag.TechnostringReceived) == IoManagerEventFlag.TechnostringReceived)
		{
			// Version-2 handlers take precedence: when any exist, version-1 handlers get nothing
			// for this event.
			if (technostringHandlers2 != null)
			{
				dispatcher.Enqueue(technostringHandlers2, args);
			}
			else if (technostringHandlers != null)
			{
				if (args.Length > 3)
				{
					// Version-1 handlers take three arguments, so longer arrays are copied down to
					// their first three: a 5-element args becomes a new 3-element array and the
					// caller's array is unchanged, while shorter arrays pass as they are.
					args = new object[3] { args[0], args[1], args[2] };
				}
				dispatcher.Enqueue(technostringHandlers, args);
			}
		}
	}

	public void RaisePdaServerManagerEvent(PdaServerManagerEventFlag flags, object[] args)
	{
		if (((flags & PdaServerManagerEventFlag.ServerStarted) == PdaServerManagerEventFlag.ServerStarted) && serverStartedHandlers != null)
		{
			dispatcher.Enqueue(serverStartedHandlers, args);
		}
		if ((flags & PdaServerManagerEventFlag.ServerStopped) == PdaServerManagerEventFlag.ServerStopped)
		{
			if (serverStoppedHandlers != null)
			{
				dispatcher.Enqueue(serverStoppedHandlers, args);
			}
			// Runs on every ServerStopped flag, whether or not anyone subscribed, so the I/O data
			// provider is released when the server stops.
			DeleteIoDataProvider();
		}
		if (((flags & PdaServerManagerEventFlag.ServerEvent) == PdaServerManagerEventFlag.ServerEvent) && serverEventHandlers != null)
		{
			dispatcher.Enqueue(serverEventHandlers, args);
		}
		if (((flags & PdaServerManagerEventFlag.MessageLogged) == PdaServerManagerEventFlag.MessageLogged) && messageLoggedHandlers != null)
		{
			dispatcher.Enqueue(messageLoggedHandlers, args);
		}
		if (((flags & PdaServerManagerEventFlag.AutoRestartStatusChanged) == PdaServerManagerEventFlag.AutoRestartStatusChanged) && autoRestartHandlers != null)
		{
			dispatcher.Enqueue(autoRestartHandlers, args);
		}
		if (((flags & PdaServerManagerEventFlag.ProjectNameChanged) == PdaServerManagerEventFlag.ProjectNameChanged) && projectNameHandlers != null)
		{
			dispatcher.Enqueue(projectNameHandlers, args);
		}
	}

	/// <summary>
	/// Does nothing; as a remote call it renews the lease to at least RenewOnCallTime.
	/// </summary>
	public void Ping()
	{
	}

	public override object InitializeLifetimeService()
	{
		ILease lease = (ILease)base.InitializeLifetimeService();
		// Configured only in the Initial state: 100-second initial and per-call renewal, 30
		// seconds for a sponsor to answer, and this session registered as its own sponsor.
		if (lease.CurrentState == LeaseState.Initial)
		{
			TimeSpan initialLeaseTime = TimeSpan.FromSeconds(100.0);
			lease.InitialLeaseTime = initialLeaseTime;
			TimeSpan renewOnCallTime = TimeSpan.FromSeconds(100.0);
			lease.RenewOnCallTime = renewOnCallTime;
			TimeSpan sponsorshipTimeout = TimeSpan.FromSeconds(30.0);
			lease.SponsorshipTimeout = sponsorshipTimeout;
			lease.Register(this);
		}
		return lease;
	}

	public virtual TimeSpan Renewal(ILease lease)
	{
		try
		{
			// A true answer renews by the initial lease time, 100 seconds; false or any exception
			// from the keep-alive call, such as an unreachable client, falls through to Disconnect
			// and a zero renewal, which lets the lease expire.
			if (KeepAlive.IsAlive())
			{
				return lease.InitialLeaseTime;
			}
		}
		catch (Exception)
		{
		}
		Disconnect();
		return new TimeSpan(0L);
	}

	public string SessionName => sessionName;

	public bool UseUserAccount => useUserAccount;

	public bool IsGroupMember => isGroupMember;

	public int Sequence => sequence;

	public int NextSequence()
	{
		// Pre-increments: from 0 the first call returns 1, and Sequence then reads 1.
		int next = sequence + 1;
		sequence = next;
		return next;
	}

	internal EventDispatcher Dispatcher => dispatcher;

	private PdaServerVersionInfo.LoadedDll GetLoadedDll(string name)
	{
		PdaServerVersionInfo.LoadedDll result = default(PdaServerVersionInfo.LoadedDll);
		result.Name = name;
		string path = AppPaths.GetFullPath(name);
		try
		{
			// GetAssemblyName reads the version from the file's metadata without loading it; any
			// failure, such as a missing file or a native DLL, leaves the version as "?".
			result.Version = AssemblyName.GetAssemblyName(path).Version.ToString();
		}
		catch (Exception)
		{
			result.Version = "?";
		}
		return result;
	}
}
