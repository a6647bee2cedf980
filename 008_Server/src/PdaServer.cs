/*
 * Acts as the one process-wide server object that remote clients reach through remoting. It holds
 * the I/O board configuration, the archiver and the acquisition subsystems, and exposes them
 * through internal properties. Initialize reads server settings, applies license options, loads
 * drivers and builds a default board configuration, so it must run before members that use boards
 * or deviceHandle. Configuration changes, request submissions and project saves use TryEnter on
 * ioConfigLock, so a second caller fails at once instead of waiting. The client list is guarded by
 * clientsLock and archiver changes by archiveConfigLock, while license values are read as raw
 * bytes from the native block behind deviceHandle.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using qualelia;
using qualelia.Logging;

public partial class PdaServer : MarshalByRefObject, IPdaServer4
{
	/// <summary>
	/// Returns the one instance built by the static field initializer; the constructor is private,
	/// so instances come only from inside this class.
	/// </summary>
	public static PdaServer Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Returning null gives the remoting object an unlimited lease, so the singleton is not
	/// disconnected after the default lifetime while clients hold proxies to it.
	/// </summary>
	public override object InitializeLifetimeService()
	{
		return null;
	}

	/// <summary>
	/// Server settings read in Initialize; the board configuration, project name and command line
	/// paths are stored back into it.
	/// </summary>
	internal qualelia.Server.CPdaServerConfiguration ServerConfiguration;
	internal qualelia.IoConfiguration.CIoConfig IoConfig;

	internal DeviceDriver DeviceDriver;

	internal PluginLoader ConfigStore;

	private string machineName;
	/// <summary>
	/// Wraps the native license device. Several members cast its native handle to a byte pointer
	/// and read fixed offsets, so it must be set by Initialize before they run, and it is null
	/// after Shutdown.
	/// </summary>
	private UnmanagedDeviceHandle deviceHandle;

	/// <summary>
	/// Current I/O board configuration, read by nearly every start step; LoadConfiguration replaces
	/// it while holding ioConfigLock.
	/// </summary>
	private IoConfig boards;
	private ApplyContext applyContext;
	private ArchiverService archiver;
	/// <summary>
	/// Cleared to null by StopAcquisition, so every new acquisition needs fresh time bounds.
	/// </summary>
	private TimeBounds timeBounds;
	/// <summary>
	/// Holds PdaServer2 entries that are cast without checks; every loop over it in this file takes
	/// clientsLock first.
	/// </summary>
	private System.Collections.ArrayList clients;
	private object clientsLock;
	private object archiveConfigLock;
	/// <summary>
	/// Guards configuration changes and request submissions. Callers use TryEnter, so a concurrent
	/// request returns false or throws instead of blocking, and IsBusy probes it the same way.
	/// </summary>
	private object ioConfigLock;
	private string projectFile;

	private TechnoManager technoManager;
	private RequestContext requestContext;
	private SdcReportManager primaryReportManager;
	private SdcReportManager secondaryReportManager;
	private AnalyzerGroup analyzerGroup;
	private SequenceScheduler sequenceScheduler;
	private ActivityMonitor activityMonitor;
	private ProjectLoader projectLoader;
	private AdvRequestHandler advRequestHandler;
	private DeviceTestDispatcher deviceTestDispatcher;
	private DpmsS7TestDispatcher dpmsS7TestDispatcher;
	private IoRequestHandler ioRequestHandler;
	private CaptureManager captureManager;
	private CameraConnectionRegistry cameraConnections;
	private TcpHandler tcpHandler;
	private PlaybackSession playbackSession;
	private PadtOnlineFacade padtOnline;
	private ExtensionHandler extensionHandler;
	private ConnectionManager connectionManager;
	private SignalTable signalTable;
	private ServiceManager serviceManager;
	private HardwareAddressRegistry hardwareAddresses;

	private qualelia.Utility.ServicePublisher servicePublisher;

	private System.Timers.Timer autoRestartTimer;
	private NetworkWatchdog networkWatchdog;
	private EthernetIpListener ethernetIpListener;
	/// <summary>
	/// Set by the /start command line switch and ORed into AutoStart.
	/// </summary>
	private bool forceAutoStart;
	private int capacity;
	private PdaServer2 localServer;
	private System.Threading.ManualResetEvent stopEvent;

	private static PdaServer instance = new PdaServer();
	/// <summary>
	/// Creates the three locks and the client list first so the lock fields are never null;
	/// Initialize later replaces the client list but keeps clientsLock.
	/// </summary>
	private PdaServer()
	{
		archiveConfigLock = new object();
		ioConfigLock = new object();
		clientsLock = new object();
		clients = new ArrayList();

		Module1.Initialize();
		stopEvent = new ManualResetEvent(false);
		Version version = GetType().Assembly.GetName().Version;
		// Packs the assembly version into one integer: for 3.1.42 this gives 3*1000000 + 1*1000 +
		// 42 = 3001042. The packing stays unambiguous only while Minor and Build are below 1000.
		versionNumber = version.Major * 1000000 + version.Minor * 1000 + version.Build;
		Module1.IsServer = true;
	}
	/// <summary>
	/// Static, yet written by the instance constructor, which runs once for the singleton.
	/// </summary>
	private static int versionNumber;

	/// <summary>
	/// Builds runtime state in a fixed order: settings, license options, drivers, the default board
	/// configuration and technology manager, and last the subsystems. A driver failure is logged
	/// and leaves applyContext null instead of aborting, so later code must cope with a null
	/// ApplyContext.
	/// </summary>
	public void Initialize()
	{
		machineName = System.Environment.MachineName;
		// Replaces the list created in the constructor, so any client added before this call would
		// be dropped.
		clients = new System.Collections.ArrayList();
		deviceHandle = new UnmanagedDeviceHandle();
		ServerConfiguration = qualelia.Server.CPdaServerConfiguration.ReadCfg();

		// ApplyLicenseOptions dereferences deviceHandle's native block, so it has to follow the
		// line that creates the handle.
		this.ApplyLicenseOptions(ApplyContext.GetLicenseOptions());

		try
		{
			var technologies = new ApplyContext();
			// Assigned before the drivers load, so the catch block has a value to reset.
			applyContext = technologies;

			technologies.LoadDrivers();

			technologies.InitializeDrivers();
			// Published to the global IoConfig type only after the drivers have loaded; on failure
			// it is never set.
			global::IoConfig.Context = applyContext;
		}
		catch (Exception e)
		{
			applyContext = null;
			string message = ResourceText.GetFormatted1("ErrorLoadDriver", e.Message);
			qualeliaLogger.Log(Level.Exception, message);
		}
		// CreateDefaultConfiguration reads deviceHandle and IsRunning, so it comes after the
		// license setup.
		boards = CreateDefaultConfiguration();
		boards.InitializeModules();
		TechnoManager manager = new TechnoManager();
		technoManager = manager;
		manager.Configure(boards.TechnoConfig, null);
		// Runs only after boards and technoManager exist.
		CreateSubsystems();
	}

	/// <summary>
	/// Releases the drivers first, then disposes the native license handle and nulls it. Members
	/// that dereference deviceHandle must not run afterwards; a second call skips the handle
	/// because of the null check.
	/// </summary>
	public void Shutdown()
	{
		ApplyContext technologies = applyContext;
		if (technologies != null)
		{
			technologies.Release(false);
		}
		IDisposable disposable = deviceHandle;
		if (disposable != null)
		{
			disposable.Dispose();
		}
		deviceHandle = null;
	}

	/// <summary>
	/// Overload for clients without the extra arguments: forwards with two trailing nulls to the
	/// fuller Connect overload.
	/// </summary>
	public virtual IPdaServerManager Connect(IKeepAlive keepAlive, ref string clientName, [MarshalAs(UnmanagedType.U1)] bool liteMode, int version)
	{
		return Connect(keepAlive, ref clientName, liteMode, version, null, null);
	}

	/// <summary>
	/// Returns a read stream over the first .exe that Directory.GetFiles lists in the installer
	/// folder, an order that is not guaranteed to be sorted. A missing folder and an empty folder
	/// throw the same error, and the FileStream is handed to InstallerStream, not closed here.
	/// </summary>
	public virtual IFileDownload DownloadInstaller(out string fileName, out long fileSize)
	{
		string installerFolder = AppPaths.GetPath("installer");
		if (!Directory.Exists(installerFolder))
		{
			throw new Exception(ResourceText.GetString("ErrInstallerNotFound"));
		}
		string[] files = Directory.GetFiles(installerFolder, "*.exe");
		// Length <= 0 covers an empty folder; File.Exists checks the chosen path once more before
		// opening.
		if (files.Length <= 0 || !File.Exists(files[0]))
		{
			throw new Exception(ResourceText.GetString("ErrInstallerNotFound"));
		}
		FileStream fileStream = File.Open(files[0], FileMode.Open, FileAccess.Read, FileShare.Read);
		fileName = Path.GetFileName(files[0]);
		fileSize = fileStream.Length;
		return new InstallerStream(fileStream);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal bool StartMeasurement(string projectName)
	{
		// Wraps the two-argument overload with a fresh ValidationLog and closes that log after the
		// call returns.
		ValidationLog log = new ValidationLog(null);
		bool result = this.StartMeasurement(projectName, log);
		log.Close();
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public bool StartMeasurementDefault()
	{
		// An empty string is passed as the caller label.
		return StartMeasurement("");
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal bool StopAcquisition(string projectName)
	{
		try
		{
			StopAll();
			if (timeBounds != null)
			{
				if (timeBounds.IsActive())
				{
					timeBounds.Stop(projectName);
				}
				// Cleared even when the bounds were inactive.
				timeBounds = null;
			}
		}
		catch (Exception ex)
		{
			qualeliaLogger.DebugFormat("Error when stopping acquisition : {0}\r\n{1}", new object[]
			{
				ex.Message,
				ex.StackTrace
			});
		}
		return true;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	public bool StopMeasurement()
	{
		return StopAcquisition(string.Empty);
	}
	public void ProbeDevice(int age)
	{
		try
		{
			DeviceProbe probe = new DeviceProbe();
			int handle = probe.Connect("192.168.123.215");
			probe.Reset(handle);
			byte[] info = probe.ReadInfo(handle);
			byte[] block = probe.ReadBlock(handle, 0, 385);
			probe.Close();
		}
		catch (Exception ex)
		{
			// Exceptions here reach only the debugger output, not the server log.
			Debug.WriteLine(ex.ToString());
		}
	}
	/// <summary>
	/// Dispatches on the lower-cased file extension. A .ds file applies an archiver configuration
	/// only; a .zip file is copied into Projects, loaded as a project and started; a .io file
	/// replaces the boards; any other file is imported into the current boards. If another change
	/// holds ioConfigLock, it logs a warning and returns false at once.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal bool LoadConfiguration(string projectName)
	{
		if (!Monitor.TryEnter(ioConfigLock))
		{
			qualeliaLogger.Log(Level.Warning, ResourceText.GetFormatted1("ErrMeasurementAlreadyStarting", "Remote config"));
			return false;
		}
		bool result;
		try
		{
			// GetExtension returns an empty string for a name with no dot, which falls to the
			// import branch; a null name throws when ToLower runs on the null result.
			string extension = Path.GetExtension(projectName).ToLower();
			if (extension == ".ds")
			{
				qualelia.Server.Archiver.ArchiverConfiguration archiverConfiguration = qualelia.Server.Archiver.ArchiverConfiguration.LoadFromXml(projectName);
				ValidationLog log = new ValidationLog(null);
				// Uses the three-argument overload, which takes the caller label; the two-argument
				// overload in this file takes none.
				result = this.ApplyArchiverConfiguration(ref archiverConfiguration, log, "Remote config");
				log.Close();
			}
			else if (extension == ".zip")
			{
				// Keeps the original file name under Projects and overwrites any earlier copy. For
				// example, in\plant.zip is copied to Projects\plant.zip and then loaded as plant.
				string projectCopy = AppPaths.GetPath("Projects\\" + Path.GetFileName(projectName));
				File.Copy(projectName, projectCopy, true);
				LoadProject(Path.GetFileNameWithoutExtension(projectName), "Remote config");
				result = StartMeasurement("Remote config");
			}
			else
			{
				// Acquisition stops before the boards are touched, because both branches below
				// change or replace the running configuration.
				StopAcquisition("Remote config");
				if (extension == ".io")
				{
					// The loaded configuration replaces boards first; ApplyIoConfiguration takes
					// it by ref and may replace it again.
					boards = global::IoConfig.LoadFromFile(projectName);
					ValidationLog log = new ValidationLog(null);
					ApplyIoConfiguration(ref boards, true, log);
					log.Close();
				}
				else
				{
					boards.ImportFile(projectName, false);
				}
				// Persists the resulting boards before restarting, so the next server start sees
				// the same setup.
				ServerConfiguration.Save(boards);
				result = StartMeasurement("Remote config");
			}
		}
		finally
		{
			Monitor.Exit(ioConfigLock);
		}
		return result;
	}
	/// <summary>
	/// Creates the target folder, then saves boards; SaveToFile gets false as its second argument
	/// only for .io files. For .io the save result is returned, and for any other extension true is
	/// returned whatever the save did. The extension test here is case-sensitive, unlike
	/// LoadConfiguration.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal bool SaveConfiguration(string ioConfig)
	{
		if (!Monitor.TryEnter(ioConfigLock))
		{
			qualeliaLogger.Log(Level.Warning, ResourceText.GetFormatted1("ErrMeasurementAlreadyStarting", "Remote config"));
			return false;
		}
		bool result;
		try
		{
			// GetDirectoryName gives an empty string for a bare file name, and CreateDirectory
			// throws on it.
			Directory.CreateDirectory(Path.GetDirectoryName(ioConfig));
			if (Path.GetExtension(ioConfig) == ".io")
			{
				result = boards.SaveToFile(ioConfig, false);
			}
			else
			{
				boards.SaveToFile(ioConfig, true);
				result = true;
			}
		}
		finally
		{
			Monitor.Exit(ioConfigLock);
		}
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal bool IsBusy()
	{
		if (!Monitor.TryEnter(ioConfigLock))
		{
			return true;
		}
		Monitor.Exit(ioConfigLock);
		return IsRunning();
	}

	internal ApplyContext ApplyContext
	{
		get
		{
			return applyContext;
		}
	}
	internal IoConfig Boards
	{
		get
		{
			return boards;
		}
	}
	/// <summary>
	/// Builds an empty board configuration stamped with a snapshot of the current license and the
	/// technology keys, editable only while nothing is running.
	/// </summary>
	internal IoConfig CreateDefaultConfiguration()
	{
		var container = new IoConfig();
		container.ApplyLicense(deviceHandle.CreateSnapshot());
		container.Keys = ApplyContext.GetKeys();
		container.SetEditable(!IsRunning());
		return container;
	}

	internal qualelia.Server.Archiver.ArchiverConfiguration ArchiverConfiguration
	{
		get
		{
			return archiver.Configuration;
		}
	}
	/// <summary>
	/// Applies a datastore configuration against the current boards under archiveConfigLock, which,
	/// unlike ioConfigLock, is waited for. The restartRequired value filled in by Apply is not read
	/// here.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal bool ApplyArchiverConfiguration(ref qualelia.Server.Archiver.ArchiverConfiguration dsConfig, IMessageSink task)
	{
		bool result;
		try
		{
			Monitor.Enter(archiveConfigLock);
			bool restartRequired = false;
			result = archiver.Apply(dsConfig, boards, true, task, ref restartRequired);
		}
		finally
		{
			Monitor.Exit(archiveConfigLock);
		}
		return result;
	}

	internal qualelia.Server.Archiver.ArchStatus GetArchiveStatus([MarshalAs(UnmanagedType.U1)] bool startedInAuto)
	{
		return archiver.GetStatus(startedInAuto);
	}

	internal ArchiverService Archiver
	{
		get
		{
			return archiver;
		}
	}

	/// <summary>
	/// Doubles one unsigned byte of the native block and never returns less than 2: a byte of 3
	/// gives 6, a byte of 0 gives 2, and the largest possible result is 510.
	/// </summary>
	internal unsafe int MaxConnections
	{
		get
		{
			byte* ptr = (byte*)deviceHandle.GetNativeHandle();
			int result = Math.Max(2, *(ptr + 96) << 1);
			return result;
		}
	}

	internal TimeBounds TimeBounds
	{
		get
		{
			return timeBounds;
		}
	}

	internal string MachineName
	{
		get
		{
			return machineName;
		}
	}
	/// <summary>
	/// Copies client info into a new array under clientsLock, so later connects or disconnects do
	/// not change what the caller got; an empty list yields an empty array.
	/// </summary>
	internal qualelia.ClientInfo[] GetClients()
	{
		Monitor.Enter(clientsLock);
		qualelia.ClientInfo[] result;
		try
		{
			ClientInfo[] clientInfos = new ClientInfo[clients.Count];
			for (int i = 0; i < clients.Count; i++)
			{
				PdaServer2 client = (PdaServer2)clients[i];
				clientInfos[i] = client.GetClientInfo();
			}
			result = clientInfos;
		}
		finally
		{
			Monitor.Exit(clientsLock);
		}
		return result;
	}

	/// <summary>
	/// Reads license fields straight from the native block: a null-terminated customer string, a
	/// 7-character serial number, a 16-bit days value and a copy of the option bytes.
	/// AvailableClients subtracts the connected clients from one byte of the block, so it turns
	/// negative if more clients are connected than that byte allows.
	/// </summary>
	internal unsafe qualelia.LicenseInfo GetLicenseInfo()
	{
		byte* ptr = (byte*)deviceHandle.GetNativeHandle();
		LicenseInfo licenseInfo = new LicenseInfo();
		licenseInfo.LicenseOk = deviceHandle.IsExtended;
		licenseInfo.DongleFound = deviceHandle.IsInitialized;
		string customer = new string((sbyte*)(ptr + 15));
		licenseInfo.Customer = customer;
		string serialNr = new string((sbyte*)(ptr + 8), 0, 7);
		licenseInfo.SerialNr = serialNr;
		licenseInfo.DaysRemaining = (int)(*(short*)(ptr + 78));
		licenseInfo.Options = new byte[128];
		IntPtr source = new IntPtr((void*)(ptr + 88));
		byte[] options = licenseInfo.Options;
		// Copies exactly the 128 bytes that fit the Options array allocated above.
		Marshal.Copy(source, options, 0, options.Length);
		int num = (int)(*(ptr + 106));
		licenseInfo.AvailableClients = num - GetConnectedClientCount();
		return licenseInfo;
	}
	/// <summary>
	/// Forwards the event to each client while holding clientsLock, so a slow client callback
	/// delays every other caller that needs that lock.
	/// </summary>
	internal void RaiseArchiverEvent(qualelia.ArchiverEventFlag arc, object[] data)
	{
		Monitor.Enter(clientsLock);
		try
		{
			for (int i = 0; i < clients.Count; i++)
			{
				((PdaServer2)clients[i]).RaiseArchiverEvent(arc, data);
			}
		}
		finally
		{
			Monitor.Exit(clientsLock);
		}
	}

	internal void RaiseIoManagerEvent(qualelia.IoManagerEventFlag iom, object[] data)
	{
		Monitor.Enter(clientsLock);
		try
		{
			for (int i = 0; i < clients.Count; i++)
			{
				((PdaServer2)clients[i]).RaiseIoManagerEvent(iom, data);
			}
		}
		finally
		{
			Monitor.Exit(clientsLock);
		}
	}
	/// <summary>
	/// For either session-end-time flag, a reason of AutoRestartTimer in data[1] is blanked before
	/// broadcasting, so clients do not see the timer label. The data array is changed in place for
	/// the caller as well, and these flags require at least two elements.
	/// </summary>
	internal void RaisePdaServerManagerEvent(qualelia.PdaServerManagerEventFlag pdaServerManager, object[] data)
	{
		Monitor.Enter(clientsLock);
		try
		{
			// Bitwise masks, so the check also matches when either flag is combined with others.
			if ((pdaServerManager & qualelia.PdaServerManagerEventFlag.CurrentSessionEndTimeChanged) == qualelia.PdaServerManagerEventFlag.CurrentSessionEndTimeChanged || (pdaServerManager & qualelia.PdaServerManagerEventFlag.CurrentSessionEndTimeChangedNoWarning) == qualelia.PdaServerManagerEventFlag.CurrentSessionEndTimeChangedNoWarning)
			{
				string reason = data[1] as string;
				if (reason == "AutoRestartTimer")
				{
					data[1] = string.Empty;
				}
			}
			for (int i = 0; i < clients.Count; i++)
			{
				((PdaServer2)clients[i]).RaisePdaServerManagerEvent(pdaServerManager, data);
			}
		}
		finally
		{
			Monitor.Exit(clientsLock);
		}
	}

	/// <summary>
	/// Chooses a limit from the license state: 1024 when the device is not initialized, 0 when it
	/// is not extended or is disabled. Otherwise the first set byte, tested in the order 105, 97,
	/// 119, 134, gives -1, 2048, 256 or 64, and 1024 when none is set. For example, with bytes 105
	/// and 97 zero and 119 set, the result is 256 even if 134 is also set.
	/// </summary>
	internal unsafe int SignalLimit
	{
		get
		{
			byte* ptr = (byte*)deviceHandle.GetNativeHandle();
			UnmanagedDeviceHandle handle = deviceHandle;
			int result;
			if (!handle.IsInitialized)
			{
				result = 1024;
			}
			else if (handle.IsExtended && !handle.IsDisabled)
			{
				if (*(ptr + 105) != 0)
				{
					result = -1;
				}
				else if (*(ptr + 97) != 0)
				{
					result = 2048;
				}
				else if (*(ptr + 119) != 0)
				{
					result = 256;
				}
				else if (*(ptr + 134) != 0)
				{
					result = 64;
				}
				else
				{
					result = 1024;
				}
			}
			else
			{
				result = 0;
			}
			return result;
		}
	}
	/// <summary>
	/// Tests only the first byte at offset 55, which GetLicenseCustomer reads as the start of a
	/// string, so it is true exactly when that string is non-empty.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe bool HasLicenseFlag()
	{
		sbyte* ptr = (sbyte*)deviceHandle.GetNativeHandle() + 55;
		sbyte b = (sbyte)(*ptr);
		return b != 0;
	}

	/// <summary>
	/// Culture-sensitive, case-sensitive comparison; a null argument compares as smaller and so
	/// never matches.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe bool IsLicensedTo(string mobile)
	{
		return string.Compare(new string((sbyte*)deviceHandle.GetNativeHandle() + 55), mobile) == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal bool CheckLicense(string mobile, string serialnr)
	{
		return deviceHandle.Verify(mobile, serialnr);
	}

	internal unsafe string GetLicenseCustomer()
	{
		return new string((sbyte*)deviceHandle.GetNativeHandle() + 55);
	}

	/// <summary>
	/// True when the boards ask to start on startup or the /start switch was given; boards must
	/// already be set.
	/// </summary>
	internal bool AutoStart
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return boards.AutoStartOnStartup || this.forceAutoStart;
		}
	}
	internal bool AutoRestartOnError
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return boards.AutoRestartOnError;
		}
	}

	internal TechnoManager TechnoManager
	{
		get
		{
			return technoManager;
		}
	}

	internal RequestContext RequestContext
	{
		get
		{
			return requestContext;
		}
	}
	internal SdcReportManager PrimaryReportManager
	{
		get
		{
			return primaryReportManager;
		}
	}
	internal SdcReportManager SecondaryReportManager
	{
		get
		{
			return secondaryReportManager;
		}
	}
	internal AnalyzerGroup AnalyzerGroup
	{
		get
		{
			return analyzerGroup;
		}
	}
	internal ProjectLoader ProjectLoader
	{
		get
		{
			return projectLoader;
		}
	}
	internal CaptureManager CaptureManager
	{
		get
		{
			return captureManager;
		}
	}
	internal CameraConnectionRegistry CameraConnections
	{
		get
		{
			return cameraConnections;
		}
	}
	internal TcpHandler TcpHandler
	{
		get
		{
			return tcpHandler;
		}
	}
	internal SequenceScheduler SequenceScheduler
	{
		get
		{
			return sequenceScheduler;
		}
	}
	internal AdvRequestHandler AdvRequestHandler
	{
		get
		{
			return advRequestHandler;
		}
	}
	internal DeviceTestDispatcher DeviceTestDispatcher
	{
		get
		{
			return deviceTestDispatcher;
		}
	}
	internal DpmsS7TestDispatcher DpmsS7TestDispatcher
	{
		get
		{
			return dpmsS7TestDispatcher;
		}
	}
	internal IoRequestHandler IoRequestHandler
	{
		get
		{
			return ioRequestHandler;
		}
	}
	internal PlaybackSession PlaybackSession
	{
		get
		{
			return playbackSession;
		}
	}
	internal PadtOnlineFacade PadtOnline
	{
		get
		{
			return padtOnline;
		}
	}
	internal ExtensionHandler ExtensionHandler
	{
		get
		{
			return extensionHandler;
		}
	}
	internal ConnectionManager ConnectionManager
	{
		get
		{
			return connectionManager;
		}
	}

	internal SignalTable SignalTable
	{
		get
		{
			return this.signalTable;
		}
	}
	internal ServiceManager ServiceManager
	{
		get
		{
			return this.serviceManager;
		}
	}
	/// <summary>
	/// Reads the name from the network watchdog, not from the ServerConfiguration.ProjectName that
	/// SaveProject sets.
	/// </summary>
	internal string GetProjectName()
	{
		return networkWatchdog.ProjectName;
	}

	/// <summary>
	/// Sets each named option to 1 or 0 from one byte of the native block, and only when the
	/// license device is initialized; otherwise the table is left untouched. Every key must already
	/// exist and hold a SettingEntry, because the indexer result is cast and written without a null
	/// check.
	/// </summary>
	private void ApplyLicenseOptions(System.Collections.Hashtable hashtable)
	{
		unsafe
		{
			byte* ptr = (byte*)deviceHandle.GetNativeHandle();
			if (deviceHandle.IsInitialized)
			{
				if (*(ptr + 114) != 0)
				{
					((SettingEntry)hashtable["TCPIPModbus"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["TCPIPModbus"]).value = 0;
				}
				if (*(ptr + 115) != 0)
				{
					((SettingEntry)hashtable["TCPIPVIP"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["TCPIPVIP"]).value = 0;
				}
				if (*(ptr + 100) != 0)
				{
					((SettingEntry)hashtable["TCPIPSISTEAM_BUS"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["TCPIPSISTEAM_BUS"]).value = 0;
				}
				if (*(ptr + 103) != 0)
				{
					((SettingEntry)hashtable["TCPIPQualeliaLogic"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["TCPIPQualeliaLogic"]).value = 0;
				}
				if (*(ptr + 113) != 0)
				{
					((SettingEntry)hashtable["PCMCIA_F"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["PCMCIA_F"]).value = 0;
				}
				if (*(ptr + 131) != 0)
				{
					((SettingEntry)hashtable["EthernetIP"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["EthernetIP"]).value = 0;
				}
				if (*(ptr + 107) != 0)
				{
					((SettingEntry)hashtable["RawEther"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["RawEther"]).value = 0;
				}
				if (*(ptr + 142) != 0)
				{
					((SettingEntry)hashtable["qualeliaCapture"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["qualeliaCapture"]).value = 0;
				}
				if (*(ptr + 139) != 0)
				{
					((SettingEntry)hashtable["EGD"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["EGD"]).value = 0;
				}
				if (*(ptr + 125) != 0)
				{
					((SettingEntry)hashtable["qualeliaCaptureCAM"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["qualeliaCaptureCAM"]).value = 0;
				}
				if (*(ptr + 124) != 0)
				{
					((SettingEntry)hashtable["GENUDP"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["GENUDP"]).value = 0;
				}
				if (*(ptr + 123) != 0)
				{
					((SettingEntry)hashtable["S7TCPIP"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["S7TCPIP"]).value = 0;
				}
				if (*(ptr + 122) != 0)
				{
					((SettingEntry)hashtable["GCOM"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["GCOM"]).value = 0;
				}
				if (*(ptr + 153) != 0)
				{
					((SettingEntry)hashtable["ANX_DCSNET"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["ANX_DCSNET"]).value = 0;
				}
				if (*(ptr + 155) != 0)
				{
					((SettingEntry)hashtable["GENTCP"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["GENTCP"]).value = 0;
				}
				if (*(ptr + 156) != 0)
				{
					((SettingEntry)hashtable["TDCTCPIP"]).value = 1;
				}
				else
				{
					((SettingEntry)hashtable["TDCTCPIP"]).value = 0;
				}
			}
		}
	}

	/// <summary>
	/// Accepts only CXPAdvRequestSettings and only while nothing runs. A wrong type, a running
	/// acquisition or a held ioConfigLock all return false, so callers cannot tell these cases
	/// apart.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal bool SubmitAdvRequest(object request)
	{
		qualelia.IoConfiguration.CXPAdvRequestSettings cxpadvRequestSettings = request as qualelia.IoConfiguration.CXPAdvRequestSettings;

		if (!this.IsRunning() && cxpadvRequestSettings != null)
		{
			if (!Monitor.TryEnter(ioConfigLock))
			{
				return false;
			}
			bool result;
			try
			{
				this.advRequestHandler.Submit(null, cxpadvRequestSettings, true);
				result = true;
			}
			finally
			{
				Monitor.Exit(ioConfigLock);
			}
			return result;
		}
		return false;
	}

	/// <summary>
	/// Same pattern as SubmitAdvRequest, for MmcSettings requests.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal bool SubmitIoRequest(object request)
	{
		MmcSettings ioRequest = request as MmcSettings;

		if (!this.IsRunning() && ioRequest != null)
		{
			if (!Monitor.TryEnter(ioConfigLock))
			{
				return false;
			}
			bool result;
			try
			{
				this.ioRequestHandler.Submit(ioRequest, true);
				result = true;
			}
			finally
			{
				Monitor.Exit(ioConfigLock);
			}
			return result;
		}
		return false;
	}

	/// <summary>
	/// The id is decoded through ChannelInfo and must be of kind Addressbook. The settings are then
	/// applied to the shared logger host and committed, and the commit result is returned; a
	/// payload that is not AddressbookSettings reaches ApplyAddressbook as null.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal bool SubmitAddressbook(AddressbookArgs args)
	{
		if (args == null)
		{
			return false;
		}
		if (IsRunning())
		{
			return false;
		}
		if (!Monitor.TryEnter(ioConfigLock))
		{
			return false;
		}
		bool result;
		try
		{
			ChannelInfo channel = new ChannelInfo((uint)args.Id);
			if (channel.GetKind() != ResultCode.Addressbook)
			{
				result = false;
			}
			else
			{
				AddressbookSettings settings = args.Settings as AddressbookSettings;
				LoggerHost.GetInstance().ApplyAddressbook(settings);
				result = LoggerHost.GetInstance().Commit(true);
			}
		}
		finally
		{
			Monitor.Exit(ioConfigLock);
		}
		return result;
	}

	/// <summary>
	/// Decodes the command as a ChannelInfo and reloads the matching component; Configuration uses
	/// the index to pick the offline manager (0) or the data exporter (1). Unknown kinds return
	/// false, but a Configuration command with any other index reloads nothing and still returns
	/// true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal bool ExecuteCommand(int command)
	{
		if (this.IsRunning())
		{
			return false;
		}
		if (!Monitor.TryEnter(ioConfigLock))
		{
			return false;
		}
		bool result;
		try
		{
			ChannelInfo channel = new ChannelInfo((uint)command);
			switch (channel.GetKind())
			{
			case ResultCode.Configuration:
				if (channel.GetIndex() == 0u)
				{
					OfflineManager.GetInstance().Reload();
				}
				else if (channel.GetIndex() == 1u)
				{
					DataExporter.GetInstance().Reload();
				}
				result = true;
				break;

			case ResultCode.Addressbook:
				LoggerHost.GetInstance().Reload();
				result = true;
				break;

			case ResultCode.LoggerConfiguration:
				((LoggerHost)LoggerHostFactory.Create()).Reload();
				result = true;
				break;

			case ResultCode.Report:
				ReportManager.GetInstance().Reload();
				result = true;
				break;

			case ResultCode.Sync:
				SyncManager.GetInstance().Reload();
				result = true;
				break;

			default:
				result = false;
				break;
			}
		}
		finally
		{
			Monitor.Exit(ioConfigLock);
		}
		return result;
	}

	/// <summary>
	/// Stops acquisition before refreshing the board license from a new snapshot, so the license
	/// change is applied while nothing runs.
	/// </summary>
	internal void OnDongleRemoved()
	{
		qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Exception, ResourceText.GetString("DongleRemoved"));
		StopMeasurement();
		boards.ApplyLicense(deviceHandle.CreateSnapshot());
	}
	/// <summary>
	/// Same sequence as OnDongleRemoved with a different log message.
	/// </summary>
	internal void OnDongleExpired()
	{
		qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Exception, ResourceText.GetString("DongleExpired"));
		StopMeasurement();
		boards.ApplyLicense(deviceHandle.CreateSnapshot());
	}

	/// <summary>
	/// Checks for null, unlike the members that dereference deviceHandle, so it returns false after
	/// Shutdown.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal bool IsLicensed()
	{
		UnmanagedDeviceHandle handle = deviceHandle;
		return handle != null && handle.IsValid;
	}

	internal string GetProductVersion()
	{
		return VersionInfo.GetVersionText();
	}

	/// <summary>
	/// Arguments are lower-cased for matching. The /ioconfig path is cut from the original argument
	/// and keeps its case, while the /datastoreconfig path comes from the lower-cased text. Unknown
	/// switches are logged and skipped, and /immediate is accepted silently.
	/// </summary>
	internal void ParseCommandLine(string[] args)
	{
		for (int i = 0; i < args.Length; i++)
		{
			string text = args[i].ToLower();
			qualeliaLogger.DebugFormat("Commandline parameter {0}: {1}", new object[]
			{
				i.ToString(),
				text
			});
			if (text.StartsWith("/qdrsim:"))
			{
				// The text after the 8-character /qdrsim: prefix is the hour count; text that is
				// not a number leaves the default of 1.
				string s = text.Substring(8, text.Length - 8);
				int num = 1;
				try
				{
					num = int.Parse(s);
				}
				catch (Exception)
				{
				}
				int num2 = num;
				qualeliaLogger.DebugFormat("Entering QDR simulation mode for {0} hours", new object[]
				{
					num2.ToString()
				});
				// Clamps to 1..10 hours: /qdrsim:0 gives 1 and /qdrsim:24 gives 10, while the log
				// line above shows the unclamped value.
				deviceHandle.SetLifetimeHours(System.Math.Min(10, System.Math.Max(1, num)));
			}
			else if (text.CompareTo("/start") == 0)
			{
				qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug, "Forcing automatic start");
				this.forceAutoStart = true;
			}
			else if (text.StartsWith("/ioconfig:"))
			{
				// Substring(10) skips the /ioconfig: prefix, and quotes are trimmed from both
				// ends.
				string path = args[i].Substring(10);
				path = path.Trim(new char[]
				{
					'\"'
				});
				// The test is case-sensitive on the original text, so a name ending in .IO is
				// skipped, and a missing file is ignored without a log entry.
				if (File.Exists(path) && path.EndsWith("io"))
				{
					qualeliaLogger.DebugFormat("Using I/O configuration at {0}", new object[]
					{
						path
					});
					ServerConfiguration.IoConfigPath = path;
					// Initialize loaded the configuration before the command line was read: load this file now
					IoConfig loaded = null;
					// If Load fails, the path stays stored in the settings but nothing is applied.
					if (ServerConfiguration.Load(ref loaded)) ApplyIoConfiguration(ref loaded, true, new ValidationLog(null));
				}
			}
			else
			{
				if (!text.StartsWith("/datastoreconfig:"))
				{
					if (text.StartsWith("/immediate"))
					{
						continue;
					}
					qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug, "Unknown commandline parameter");
					continue;
				}
				else
				{
					// Skips the 17-character /datastoreconfig: prefix, so the stored path is
					// lower-cased.
					string path2 = text.Substring(17, text.Length - 17);
					path2 = path2.Trim(new char[]
					{
						'\"'
					});
					// Only records the path; the datastore configuration itself is not applied
					// here.
					if (File.Exists(path2) && path2.EndsWith("ds"))
					{
						qualeliaLogger.DebugFormat("Using datastore configuration at {0}", new object[]
						{
							path2
						});
						ServerConfiguration.DatastorePath = path2;
					}
				}
			}
		}
	}

	/// <summary>
	/// Throws, instead of returning false, when ioConfigLock is held. It saves boards and the
	/// archiver configuration under the given name, and records the name only after that save
	/// returns.
	/// </summary>
	internal void SaveProject(string projectName)
	{
		if (!Monitor.TryEnter(ioConfigLock))
		{
			throw new Exception(ResourceText.GetFormatted1("ErrMeasurementAlreadyStarting", "In_arbeid_gestelde_meting"));
		}
		try
		{
			ServerConfiguration.SaveProject(projectName, boards, archiver.Configuration);
			ServerConfiguration.ProjectName = projectName;
		}
		finally
		{
			Monitor.Exit(ioConfigLock);
		}
	}
	/// <summary>
	/// Removes only the session id from the client under clientsLock; the client itself stays in
	/// the list.
	/// </summary>
	internal void RemoveClient(PdaServer2 client, int recordId)
	{
		using (new LockScope(clientsLock))
		{
			client.SessionIds.Remove(recordId);
		}
	}

	/// <summary>
	/// Static switches, all false by default and shared process-wide; nothing in this file changes
	/// them.
	/// </summary>
	internal static bool FeatureFlagOne = false;
	internal static bool FeatureFlagTwo = false;
	internal static bool FeatureFlagThree = false;
	internal static bool FeatureFlagFour = false;
	internal static bool FeatureFlagFive = false;
	internal static bool FeatureFlagSix = false;
	internal static bool FeatureFlagSeven = false;
	internal static bool FeatureFlagEight = false;
	internal static bool FeatureFlagNine = false;
	internal static bool FeatureFlagTen = false;
	internal static bool FeatureFlagEleven = false;
	internal static bool FeatureFlagTwelve = false;
	internal static bool FeatureFlagThirteen = false;

	/// <summary>
	/// Null is never local, and loopback matches without a lookup. Any other address is compared
	/// with each address DNS reports for this host, so the result depends on name resolution, and
	/// GetHostEntry throws if that fails.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool IsLocalAddress(IPAddress address)
	{
		if (address == null)
		{
			return false;
		}
		if (IPAddress.IsLoopback(address))
		{
			return true;
		}
		IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());
		for (int i = 0; i < hostEntry.AddressList.Length; i++)
		{
			if (hostEntry.AddressList[i].Equals(address))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Disables the timer first so it fires once per arming, then starts with the AutoRestartTimer
	/// label that RaisePdaServerManagerEvent blanks for clients.
	/// </summary>
	private void OnAutoRestartTimerElapsed(object sender, ElapsedEventArgs e)
	{
		autoRestartTimer.Enabled = false;
		qualeliaLogger.Log(Level.Info, ResourceText.GetString("AutoRestartAcquisition"));
		StartMeasurement("AutoRestartTimer");
	}

	/// <summary>
	/// Returns false as soon as a licensed module exists, a module of type 82 or 1 exists (enabled
	/// or not), or an enabled module has a type outside the allowed list; an empty module list
	/// gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool UsesOnlyFreeModules()
	{
		if (boards.Modules.HasLicensedModules())
		{
			return false;
		}
		if (boards.Modules.Exists(m => m.GetModuleType() == (DeviceType)82))
		{
			return false;
		}
		if (boards.Modules.Exists(m => m.GetModuleType() == (DeviceType)1))
		{
			return false;
		}
		foreach (ModuleBase board in boards.Modules)
		{
			if (board.IsEnabled() && board.GetModuleType() != (DeviceType)98 && board.GetModuleType() != (DeviceType)5 && board.GetModuleType() != (DeviceType)90 && board.GetModuleType() != (DeviceType)111 && board.GetModuleType() != (DeviceType)115 && board.GetModuleType() != (DeviceType)119)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns true without asking when the boards have no Profibus or the sink cannot validate.
	/// Otherwise the sink decides: IgnoreError or an unknown value continues, ErrorDisableSignals
	/// disables invalid signals, reports an error and returns false, and ErrorCancel throws
	/// AbortException. An exception from the callback is logged and treated as IgnoreError.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool ValidateProfibus(IMessageSink sink)
	{
		if (!boards.HasProfibus())
		{
			return true;
		}
		if (!sink.SupportsProfibusValidation())
		{
			return true;
		}
		ContinueModeEnum continueModeEnum = ContinueModeEnum.IgnoreError;
		TimeSpan timeout = TimeSpan.FromMinutes(3.0);
		ProfibusInfoProvider provider = new ProfibusInfoProvider(boards, timeout);
		// Uses the same three-minute timeout as the provider and is disposed in the finally block
		// whatever the callback does.
		Belikov.GenuineChannels.Security.SecurityContextKeeper securityContextKeeper =
			new Belikov.GenuineChannels.Security.SecurityContextKeeper(
				new Belikov.GenuineChannels.Security.SecuritySessionParameters
				(
					Belikov.GenuineChannels.Security.SecuritySessionServices.DefaultContext.Name,
					Belikov.GenuineChannels.Security.SecuritySessionAttributes.None,
					timeout
				)
			);
		try
		{
			continueModeEnum = sink.ValidateProfibus(provider);
		}
		catch (Exception ex)
		{
			qualelia.Logging.qualeliaLogger.DebugFormat("Exception occured during Profibus validate callback : {0}", new object[]
			{
				ex.ToString()
			});
			continueModeEnum = ContinueModeEnum.IgnoreError;
		}
		finally
		{
			if (securityContextKeeper != null)
			{
				securityContextKeeper.Dispose();
			}
		}
		switch (continueModeEnum)
		{
		case ContinueModeEnum.IgnoreError:
			return true;
		case ContinueModeEnum.ErrorDisableSignals:
			provider.DisableInvalidSignals();
			sink.Report(qualeliaMessageType.Error, ResourceText.GetString("StrInvalidProfibusSignalsDisabled"));
			return false;
		case ContinueModeEnum.ErrorCancel:
			throw new AbortException();
		default:
			return true;
		}
	}

	/// <summary>
	/// Returns true without work when no primary reports are needed, and waits one second first
	/// when a prestart countdown is requested. Failures other than cancellation are reported to the
	/// task before being rethrown, so a cancellation propagates with no error report.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool StartPrimaryReports(IMessageSink _task, [MarshalAs(UnmanagedType.U1)] bool prestartCountdown)
	{
		if (!primaryReportManager.IsRequired(boards))
		{
			return true;
		}
		try
		{
			if (prestartCountdown)
			{
				System.Threading.Thread.Sleep(1000);
			}
			return this.primaryReportManager.Start(_task, this.boards);
		}
		catch (Exception ex)
		{
			if (!(ex is CancelledException))
			{
				this.primaryReportManager.ReportError(_task, ex);
			}
			throw;
		}
	}

	/// <summary>
	/// Same steps as StartPrimaryReports, for the secondary report manager.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool StartSecondaryReports(IMessageSink _task, [MarshalAs(UnmanagedType.U1)] bool prestartCountdown)
	{
		if (!secondaryReportManager.IsRequired(this.boards))
		{
			return true;
		}
		try
		{
			if (prestartCountdown)
			{
				System.Threading.Thread.Sleep(1000);
			}
			return this.secondaryReportManager.Start(_task, this.boards);
		}
		catch (Exception ex)
		{
			if (!(ex is CancelledException))
			{
				this.secondaryReportManager.ReportError(_task, ex);
			}
			throw;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	private bool StartProjectLoader(IMessageSink _task)
	{
		if (!this.projectLoader.IsRequired(this.boards))
		{
			return true;
		}
		return this.projectLoader.Start(_task, this.boards);
	}

	/// <summary>
	/// Returns true whether or not the devices connect; the outcome comes back only through
	/// isWaiting, which stays unchanged when no online devices exist. The progress scope is
	/// disposed even if Connect throws.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool ConnectCaptureHmi(IMessageSink _task, ref bool isWaiting)
	{
		if (!this.captureManager.HasOnlineDevices(this.boards))
		{
			return true;
		}
		ProgressScope scope = new ProgressScope(_task, true, ResourceText.GetString("ConnectingQualeliaCaptureHMI"), 54);
		try
		{
			isWaiting = this.captureManager.Connect(this.boards, _task);
		}
		finally
		{
			if (scope != null)
			{
				scope.Dispose();
			}
		}
		return true;
	}
	/// <summary>
	/// Mirrors ConnectCaptureHmi for analog camera devices.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool ConnectCaptureCam(IMessageSink _task, ref bool isWaiting)
	{
		if (!this.cameraConnections.HasAnalogDevices(this.boards))
		{
			return true;
		}
		ProgressScope scope = new ProgressScope(_task, true, ResourceText.GetString("ConnectingQualeliaCaptureCAM"), 54);
		try
		{
			isWaiting = this.cameraConnections.Connect(this.boards, _task);
		}
		finally
		{
			if (scope != null)
			{
				scope.Dispose();
			}
		}
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	private bool StartTcpHandler(IMessageSink _task)
	{
		if (!this.tcpHandler.IsRequired(this.boards))
		{
			return true;
		}
		bool result = this.tcpHandler.Start(_task, this.boards);
		return result;
	}

	/// <summary>
	/// Unlike most start helpers here, it logs exceptions and turns them into false instead of
	/// letting them propagate.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool StartSequenceScheduler(IMessageSink _task)
	{
		try
		{
			bool result = this.sequenceScheduler.Start(this.boards, _task);
			return result;
		}
		catch (Exception ex)
		{
			qualeliaLogger.DebugFormat("Exception occurred when starting serial manager: {0}", new object[]
			{
				ex.ToString()
			});
		}
		return false;
	}

	/// <summary>
	/// Turns a false result into a ServerException, so callers see either true or an exception.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool RunFm458Requests(IMessageSink _task)
	{
		if (!this.deviceTestDispatcher.Run(this.boards, _task))
		{
			throw new ServerException("Error during FM458 request", false);
		}
		return true;
	}

	/// <summary>
	/// Same pattern as RunFm458Requests, for the DPMS S7 dispatcher.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool RunDpmsS7Requests(IMessageSink _task)
	{
		if (!this.dpmsS7TestDispatcher.Run(this.boards, _task))
		{
			throw new ServerException("Error during DPMS S7 request", false);
		}
		return true;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	private bool StartPadtOnline(IMessageSink _task)
	{
		bool result = this.padtOnline.Start(this.boards, _task);
		return result;
	}

	private void StartPlayback(IMessageSink _task)
	{
		this.playbackSession.Start(this.boards, _task);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	private bool StartExtensions(IMessageSink _task)
	{
		if (!this.extensionHandler.IsRequired(this.boards))
		{
			return true;
		}
		bool result = this.extensionHandler.Start(_task, this.boards);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	private bool StartServiceManager(IMessageSink _task)
	{
		if (!this.serviceManager.IsRequired(this.boards))
		{
			return true;
		}
		return this.serviceManager.Start(_task, this.boards);
	}
	/// <summary>
	/// Creates a new probe on each call and asks it whether the current boards need it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool RunDeviceProbe(IMessageSink _task)
	{
		DeviceProbe probe = new DeviceProbe();
		if (!probe.IsRequired(this.boards))
		{
			return true;
		}
		return probe.Start(_task, this.boards);
	}

	/// <summary>
	/// Logs the exception with the sender text, or NULL when there is none, and closes the logger
	/// only when the runtime is terminating. Errors raised while logging are written to the debug
	/// output and not rethrown.
	/// </summary>
	private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
		try
		{
			string senderName;
			if (sender != null)
			{
				senderName = sender.ToString();
			}
			else
			{
				senderName = "NULL";
			}
			qualeliaLogger.LogFormat(Level.Exception, "Unhandled exception occured: sender={0} exception={1}", new object[]
			{
				senderName,
				e.ExceptionObject.ToString()
			});
			if (e.IsTerminating)
			{
				qualeliaLogger.Logger.Close();
			}
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.ToString());
		}
	}
	/// <summary>
	/// Writes only to the debug output, with an FTP prefix.
	/// </summary>
	private void LogFtpMessage(string message)
	{
		Debug.WriteLine("FTP: " + message);
	}
}
