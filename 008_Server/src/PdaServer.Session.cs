// The part of PdaServer that was missing from this part: construction of the subsystems, client
// connections (IPdaServer2/4), the start and stop of the acquisition, applying IO configurations,
// editing locks, licence seats and signal writes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using qualelia;
using qualelia.Logging;
using qualelia.Utility;

public partial class PdaServer
{
	private SignalStore signalStore;
	/// <summary>
	/// The single client holding the editing lock, or null; it is guarded by clientsLock and
	/// cleared by StopEditing or when that client disconnects.
	/// </summary>
	private PdaServer2 editingClient;
	/// <summary>
	/// Maps a licence number to an ArrayList of the clients holding a seat of it; it is only
	/// touched under clientsLock.
	/// </summary>
	private Hashtable acquiredLicenses = new Hashtable();

	internal SignalStore SignalStore
	{
		get
		{
			return signalStore;
		}
	}

	/// <summary>Creates the subsystems the start chain runs through.</summary>
	private void CreateSubsystems()
	{
		DeviceDriver = new DeviceDriver();
		ConfigStore = new PluginLoader();
		// Licensed is set from a device snapshot before LoadPlugins runs below.
		ConfigStore.Licensed = deviceHandle.CreateSnapshot().LicensesValue[44] > 0;
		ConfigStore.LoadPlugins();
		signalStore = new SignalStore();
		signalTable = new SignalTable();
		archiver = new ArchiverService();
		requestContext = new RequestContext();
		primaryReportManager = new SdcReportManager(true);
		secondaryReportManager = new SdcReportManager(false);
		analyzerGroup = new AnalyzerGroup();
		sequenceScheduler = new SequenceScheduler();
		projectLoader = new ProjectLoader();
		advRequestHandler = new AdvRequestHandler();
		deviceTestDispatcher = new DeviceTestDispatcher();
		dpmsS7TestDispatcher = new DpmsS7TestDispatcher();
		ioRequestHandler = new IoRequestHandler();
		captureManager = new CaptureManager();
		cameraConnections = new CameraConnectionRegistry();
		tcpHandler = new TcpHandler();
		playbackSession = new PlaybackSession();
		padtOnline = new PadtOnlineFacade();
		extensionHandler = new ExtensionHandler();
		connectionManager = new ConnectionManager();
		serviceManager = new ServiceManager();
		networkWatchdog = new NetworkWatchdog();
		// A one-shot 60 s timer (AutoReset is false); while it is enabled, GetCurrentStatus
		// reports 2.
		autoRestartTimer = new System.Timers.Timer(60000.0);
		autoRestartTimer.AutoReset = false;
		autoRestartTimer.Elapsed += OnAutoRestartTimerElapsed;
		AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

		// When a saved board configuration loads, its keys and licence are refreshed from the
		// current device; the archiver default below is derived from boards either way.
		if (ServerConfiguration.Load(ref boards))
		{
			boards.Keys = ApplyContext.GetKeys();
			boards.ApplyLicense(deviceHandle.CreateSnapshot());
		}
		qualelia.Server.Archiver.ArchiverConfiguration archiverConfiguration = null;
		if (!ServerConfiguration.Load(ref archiverConfiguration))
		{
			archiverConfiguration = new qualelia.Server.Archiver.ArchiverConfiguration(boards.ToIoConfig());
			// the server's own default (one level) records below its data folder; 009's default folder is a Windows one
			archiverConfiguration.Levels[0].FileConfig.BaseDirectory = archiverConfiguration.Levels[0].FileConfig.BackupDirectory = AppPaths.GetProgramDataPath("dat");
		}
		bool restartRequired = false;
		archiver.Apply(archiverConfiguration, boards, true, null, ref restartRequired);
	}

	#region publishing

	/// <summary>The name under which the server is published on the transport.</summary>
	public const string ObjectUri = "PdaServer";

	/// <summary>
	/// Kept so that Unpublish can unregister the channel; null while the server is not published.
	/// </summary>
	private System.Runtime.Remoting.Channels.IChannel channel;

	/// <summary>
	/// Publishes the server on the remoting transport (this machine, the given port) and answers the network
	/// discovery on the given address and port.
	/// </summary>
	public void Publish(int port, System.Net.IPAddress bindAddress, System.Net.IPAddress discoveryAddress, int discoveryPort)
	{
		Hashtable properties = new Hashtable();
		properties["port"] = port;
		properties["bindTo"] = bindAddress.ToString();
		channel = new Belikov.GenuineChannels.GenuineTcp.GenuineTcpChannel(properties, null, null);
		System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(channel, false);
		System.Runtime.Remoting.RemotingServices.Marshal(this, ObjectUri, typeof(IPdaServer4));
		// The endpoint table handed to the discovery publisher holds what a client needs to reach
		// the server: port, URI, machine name and product version.
		Hashtable endpoint = new Hashtable();
		endpoint["Port"] = port;
		endpoint["ObjectUri"] = ObjectUri;
		endpoint["MachineName"] = machineName;
		endpoint["Version"] = GetProductVersion();
		servicePublisher = new qualelia.Utility.ServicePublisher(qualelia.Utility.PdaMulticastGroupSettings.ServerGuid, discoveryAddress, discoveryPort, endpoint);
		qualeliaLogger.Log(Level.Info, ResourceText.GetFormatted1("ServerPublished", port));
		// With AutoStart set, the acquisition starts only once publishing is complete, with
		// "AutoStart" as the initiator.
		if (AutoStart)
		{
			StartMeasurement("AutoStart");
		}
	}

	/// <summary>Stops the acquisition, tells the clients and takes the server off the transport.</summary>
	public void Unpublish()
	{
		// Teardown runs in this order: the acquisition stops and the Shutdown event goes out while
		// clients are still connected; then discovery, the remoting object and the channel are
		// withdrawn; stopEvent is set last, which releases WaitForStop.
		StopAcquisition(string.Empty);
		RaisePdaServerManagerEvent(PdaServerManagerEventFlag.Shutdown, new object[] { machineName });
		if (servicePublisher != null)
		{
			servicePublisher.Dispose();
			servicePublisher = null;
		}
		System.Runtime.Remoting.RemotingServices.Disconnect(this);
		if (channel != null)
		{
			System.Runtime.Remoting.Channels.ChannelServices.UnregisterChannel(channel);
			channel = null;
		}
		stopEvent.Set();
	}

	/// <summary>Waits until the server is taken off the transport.</summary>
	public void WaitForStop()
	{
		stopEvent.WaitOne();
	}

	#endregion

	#region connections

	/// <summary>
	/// The login happens before clientsLock is taken; a null userName logs in as "admin" with the
	/// given password, and PdaServer2 receives userName != null.
	/// </summary>
	public virtual IPdaServerManager Connect(IKeepAlive keepAlive, ref string clientName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool liteMode, int version, string userName, string password)
	{
		qualeliaPdaUser user;
		if (userName == null)
		{
			user = DeviceDriver.Login("admin", password);
		}
		else
		{
			user = DeviceDriver.Login(userName, password);
		}
		using (new LockScope(clientsLock))
		{
			// Lite clients are exempt from the limit and are not counted: with MaxConnections 4
			// and four full clients connected, a fifth full client is refused while a lite one is
			// accepted.
			if (!liteMode && GetConnectedClientCount() >= MaxConnections)
			{
				throw new QualeliaLoginException(ResourceText.GetFormatted1("ErrMaxClientsReached", MaxConnections));
			}
			PdaServer2 client = new PdaServer2(keepAlive, clientName, userName != null, false, user);
			client.LiteMode = liteMode;
			// clientName is ref, so the caller gets back the session name assigned by PdaServer2,
			// which Disconnect later matches.
			clientName = client.SessionName;
			clients.Add(client);
			qualeliaLogger.Log(Level.Info, ResourceText.GetFormatted1("ClientConnected", clientName));
			return client;
		}
	}

	/// <summary>
	/// The target is looked up under the lock but disconnected outside it; an unknown session name
	/// returns before any login takes place. If several sessions share the name, the last one found
	/// is taken.
	/// </summary>
	public virtual void Disconnect(string requester, string clientToDisconnect, string password)
	{
		PdaServer2 target = null;
		using (new LockScope(clientsLock))
		{
			foreach (PdaServer2 client in clients)
			{
				if (client.SessionName == clientToDisconnect)
				{
					target = client;
				}
			}
		}
		if (target == null)
		{
			return;
		}
		// The requester must log in with the given password and hold DisconnectUser; otherwise a
		// QualeliaLoginException is thrown.
		qualeliaPdaUser user = DeviceDriver.Login(requester, password);
		if (!user.HasRight(PdaServerRightsFlag.DisconnectUser))
		{
			throw new QualeliaLoginException(ResourceText.GetFormatted1("ErrNoRight", PdaServerRightsFlag.DisconnectUser.ToString()));
		}
		target.Disconnect();
	}

	/// <summary>
	/// Under clientsLock, this removes the client and releases its editing lock and every licence
	/// seat it holds, so that StartEditing and AcquireLicense can hand them on.
	/// </summary>
	internal void DisconnectClient(PdaServer2 client)
	{
		using (new LockScope(clientsLock))
		{
			clients.Remove(client);
			if (editingClient == client)
			{
				editingClient = null;
			}
			// The keys are copied and the client is removed from each holder list; lists left
			// empty stay in the table.
			foreach (int licenseNr in new ArrayList(acquiredLicenses.Keys))
			{
				((ArrayList)acquiredLicenses[licenseNr]).Remove(client);
			}
		}
		qualeliaLogger.Log(Level.Info, ResourceText.GetFormatted1("ClientDisconnected", client.SessionName));
	}

	internal int GetConnectedClientCount()
	{
		int count = 0;
		using (new LockScope(clientsLock))
		{
			foreach (PdaServer2 client in clients)
			{
				if (!client.LiteMode)
				{
					count++;
				}
			}
		}
		return count;
	}

	#endregion

	#region acquisition

	/// <summary>
	/// Running means that a TimeBounds exists and reports itself active; StopAll stops it but
	/// leaves it assigned.
	/// </summary>
	internal bool IsRunning()
	{
		return timeBounds != null && timeBounds.IsActive();
	}

	/// <summary>
	/// Status codes: 1 while running, 2 while stopped with the auto-restart timer pending, 0
	/// otherwise.
	/// </summary>
	internal int GetCurrentStatus()
	{
		if (IsRunning())
		{
			return 1;
		}
		return autoRestartTimer != null && autoRestartTimer.Enabled ? 2 : 0;
	}

	internal bool StartMeasurement(string initiator, ValidationLog log)
	{
		// TryEnter is used instead of lock, so a start attempted while ioConfigLock is held fails
		// at once with a warning rather than waiting.
		if (!Monitor.TryEnter(ioConfigLock))
		{
			log.AddMessage(qualeliaMessageType.Warning, ResourceText.GetFormatted1("ErrMeasurementAlreadyStarting", initiator));
			return false;
		}
		try
		{
			if (IsRunning())
			{
				return true;
			}
			// Without a licence, a start is allowed only when UsesOnlyFreeModules holds.
			if (!IsLicensed() && !UsesOnlyFreeModules())
			{
				log.AddMessage(qualeliaMessageType.Error, ResourceText.GetString("ErrNoLicenseForModules"));
				return false;
			}
			bool isWaiting = false;
			// The start steps run in this order and stop at the first one returning false, because
			// || short-circuits; StopAll then undoes what had started. Both capture connects share
			// isWaiting.
			if (!ValidateProfibus(log)
				|| !StartPrimaryReports(log, false)
				|| !StartSecondaryReports(log, false)
				|| !StartProjectLoader(log)
				|| !ConnectCaptureHmi(log, ref isWaiting)
				|| !ConnectCaptureCam(log, ref isWaiting)
				|| !StartTcpHandler(log)
				|| !RunFm458Requests(log)
				|| !RunDpmsS7Requests(log)
				|| !StartPadtOnline(log)
				|| !StartExtensions(log)
				|| !StartServiceManager(log)
				|| !RunDeviceProbe(log))
			{
				StopAll();
				return false;
			}
			// These two steps run after the checked chain, and their outcome does not decide the
			// result.
			StartSequenceScheduler(log);
			StartPlayback(log);
			// The TimeBounds is activated before it is stored, so IsRunning turns true only once
			// activation has returned; the archiver starts after that.
			TimeBounds run = new TimeBounds(boards, signalStore, signalTable);
			run.Activate();
			timeBounds = run;
			archiver.Start(boards, signalStore);
			qualeliaLogger.Log(Level.Info, ResourceText.GetFormatted1("AcquisitionStarted", initiator));
			RaisePdaServerManagerEvent(PdaServerManagerEventFlag.ServerStarted, new object[] { machineName, initiator });
			return true;
		}
		catch (Exception ex)
		{
			// Any exception becomes an error message in log, followed by a full StopAll; the
			// finally block releases the lock in every case.
			log.AddMessage(qualeliaMessageType.Error, ex.Message);
			StopAll();
			return false;
		}
		finally
		{
			Monitor.Exit(ioConfigLock);
		}
	}

	/// <summary>Stops every running part of the acquisition.</summary>
	private void StopAll()
	{
		// wasRunning is read before anything stops, so the stop message and the ServerStopped
		// event go out only if IsRunning held on entry.
		bool wasRunning = IsRunning();
		if (archiver != null)
		{
			archiver.Stop();
		}
		if (timeBounds != null)
		{
			timeBounds.Stop(string.Empty);
		}
		sequenceScheduler.StopSequences();
		signalStore.Flush();
		if (wasRunning)
		{
			qualeliaLogger.Log(Level.Info, ResourceText.GetString("AcquisitionStopped"));
			RaisePdaServerManagerEvent(PdaServerManagerEventFlag.ServerStopped, new object[] { machineName, string.Empty });
		}
	}

	#endregion

	#region configuration

	/// <summary>Validates an IO configuration; with apply it becomes the server's configuration.</summary>
	internal bool ApplyIoConfiguration(ref IoConfig newBoards, bool apply, IMessageSink log)
	{
		newBoards.Keys = ApplyContext.GetKeys();
		newBoards.ApplyLicense(deviceHandle.CreateSnapshot());
		// Only the analog signals of enabled modules count, and a negative SignalLimit means no
		// limit; for example, with a limit of 100, modules with 60 and 50 signals fail because 110
		// > 100.
		int limit = SignalLimit;
		int count = 0;
		foreach (ModuleBase module in newBoards.Modules)
		{
			if (module.Enabled)
			{
				count += module.NrAnalogSignals;
			}
		}
		if (limit >= 0 && count > limit)
		{
			log.AddMessage(qualeliaMessageType.Error, ResourceText.GetFormatted2("ErrTooManySignals", count, limit));
			return false;
		}
		// the configuration's own checks, its expressions compiled first (syntax error positions)
		TimeBounds.CompileExpressions(newBoards);
		// On failure, the messages reach log through the sink context; boards stays untouched
		// until every check has passed and apply is set.
		if (!newBoards.Validate(new SinkValidationContext(log)))
		{
			return false;
		}
		if (!apply)
		{
			return true;
		}
		// From here the new configuration is live: modules are initialised, hardware addresses
		// assigned, the watchdog and OPC items updated, and technostrings reconfigured if a
		// manager exists. SetNewIoConfiguration makes this call under ioConfigLock.
		boards = newBoards;
		boards.InitializeModules();
		HardwareAddressRegistry.AssignAddresses(boards);
		networkWatchdog.SetConfig(boards.WatchdogSettings);
		OpcRegistration.Log.UpdateOpcItems(boards.ToIoConfig(), log, false);
		if (technoManager != null)
		{
			technoManager.Configure(boards.TechnoConfig, log);
		}
		return true;
	}

	/// <summary>A client's new IO configuration: stops the acquisition, applies, saves and restarts it.</summary>
	internal bool SetNewIoConfiguration(ref IoConfig newBoards, string initiator, ValidationLog log)
	{
		// The sequence is stop, apply and save, then restart. The acquisition restarts if it was
		// running before or AutoStart is set, even after a rejected configuration, in which case
		// it resumes with the unchanged boards.
		bool wasRunning = IsRunning();
		if (wasRunning)
		{
			StopAcquisition(initiator);
		}
		bool result;
		lock (ioConfigLock)
		{
			result = ApplyIoConfiguration(ref newBoards, true, log);
			if (result)
			{
				ServerConfiguration.Save(boards);
				ServerConfiguration.SetProjectModified();
			}
		}
		if (result)
		{
			RaiseIoManagerEvent(IoManagerEventFlag.IoConfigChanged, new object[] { machineName, initiator, boards.ConvertToIoConfig(true, (int)TimeBounds.CycleTime) });
		}
		if (wasRunning || AutoStart)
		{
			StartMeasurement(initiator, log);
		}
		return result;
	}

	internal bool ApplyArchiverConfiguration(ref qualelia.Server.Archiver.ArchiverConfiguration dsConfig, IMessageSink task, string initiator)
	{
		bool result = ApplyArchiverConfiguration(ref dsConfig, task);
		if (result)
		{
			ServerConfiguration.Save(dsConfig);
			RaiseArchiverEvent(ArchiverEventFlag.ConfigurationChanged, new object[] { machineName, initiator });
		}
		return result;
	}

	/// <summary>Looks for boards: the configuration with what the hardware reports (nothing new without boards).</summary>
	internal IAcqIoConfig AutoDetect()
	{
		// Works on a clone, so boards itself does not change; only the licence state of the copy
		// is refreshed.
		IoConfig detected = (IoConfig)boards.Clone();
		detected.ApplyLicense(deviceHandle.CreateSnapshot());
		return detected;
	}

	/// <summary>Looks for boards on one interface of a configuration: its links stay active where the licence allows (nothing new without boards).</summary>
	internal void AutoDetect(IoConfig config, int itfId)
	{
		// An interface not covered by the device licence has its links deactivated; a missing or
		// licensed interface is left as it is.
		InterfaceNode itf = config.GetInterface(new ModuleHost((uint)itfId), -1);
		if (itf != null && !deviceHandle.CreateSnapshot().IsConnectionLicensed(itf.Id.Type))
		{
			itf.SetLinksActive(false);
		}
	}

	/// <summary>
	/// The project is opened into values seeded with the current boards and archiver configuration,
	/// and both are applied through the normal paths. The name is set and announced even when
	/// validation fails, and the messages are collected in the log created here.
	/// </summary>
	internal void LoadProject(string projectName, string initiator)
	{
		IoConfig newBoards = boards;
		qualelia.Server.Archiver.ArchiverConfiguration archiverConfiguration = archiver.Configuration;
		ServerConfiguration.OpenProject(projectName, ref newBoards, ref archiverConfiguration);
		ValidationLog log = new ValidationLog(null);
		SetNewIoConfiguration(ref newBoards, initiator, log);
		ApplyArchiverConfiguration(ref archiverConfiguration, log, initiator);
		log.Close();
		ServerConfiguration.ProjectName = projectName;
		RaisePdaServerManagerEvent(PdaServerManagerEventFlag.ProjectNameChanged, new object[] { machineName, projectName });
	}

	internal bool StartEditing(PdaServer2 client, out string errorMsg)
	{
		using (new LockScope(clientsLock))
		{
			// A repeated call from the holder succeeds; any other client is refused, with the
			// holder's session name in errorMsg.
			if (editingClient != null && editingClient != client)
			{
				errorMsg = ResourceText.GetFormatted1("ErrConfigBeingEdited", editingClient.SessionName);
				return false;
			}
			editingClient = client;
			errorMsg = string.Empty;
			return true;
		}
	}

	internal void StopEditing(PdaServer2 client)
	{
		using (new LockScope(clientsLock))
		{
			if (editingClient == client)
			{
				editingClient = null;
			}
		}
	}

	#endregion

	#region licences and writes

	/// <summary>Takes one seat of a licence; the dongle's option byte gives the number of seats.</summary>
	internal unsafe bool AcquireLicense(PdaServer2 client, int licenseNr)
	{
		if (licenseNr < 0 || licenseNr >= 128)
		{
			return false;
		}
		byte* ptr = (byte*)deviceHandle.GetNativeHandle();
		// The seat count is the byte at offset 88 + licenseNr of the native device block; licence
		// 3, for example, reads offset 91.
		int seats = *(ptr + 88 + licenseNr);
		using (new LockScope(clientsLock))
		{
			ArrayList holders = (ArrayList)acquiredLicenses[licenseNr];
			if (holders == null)
			{
				holders = new ArrayList();
				acquiredLicenses[licenseNr] = holders;
			}
			// A client that already holds a seat gets true without taking another; with 2 seats, a
			// third distinct client is refused.
			if (holders.Contains(client))
			{
				return true;
			}
			if (!deviceHandle.IsInitialized || holders.Count >= seats)
			{
				return false;
			}
			holders.Add(client);
			return true;
		}
	}

	internal void ReleaseLicense(PdaServer2 client, int licenseNr)
	{
		using (new LockScope(clientsLock))
		{
			ArrayList holders = (ArrayList)acquiredLicenses[licenseNr];
			if (holders != null)
			{
				holders.Remove(client);
			}
		}
	}

	/// <summary>Writes client values to output signals, to the signals of client input (QPanel input) modules and to text signals.</summary>
	internal void WriteSignalValues(Pair<SignalId, float>[] floatValues, Pair<string, string>[] textValues)
	{
		// Writes are accepted only while acquiring; a null array counts as empty. An invalid entry
		// throws and ends the loop, while values written before it stay written.
		if (!IsRunning())
		{
			throw new ServerException(ResourceText.GetString("ErrAcquisitionNotRunning"), false);
		}
		foreach (Pair<SignalId, float> value in floatValues ?? new Pair<SignalId, float>[0])
		{
			SignalBase signal = boards.FindSignal(value.First);
			ModuleBase module = boards.GetModule((int)value.First.ModuleNr);
			// A float value is writable if its signal exists and is an output, or if it belongs to
			// a QPanelInput module.
			if (signal == null || (signal.Direction != LinkDirection.O && (module == null || module.GetModuleType() != DeviceType.QPanelInput)))
			{
				throw new ServerException(ResourceText.GetFormatted1("ErrSignalNotWritable", value.First.ToString()), false);
			}
			signal.CurrentValue = value.Second;
		}
		// the text signals are the technostring sections ("technostring.section"); a write stands until the next technostring
		foreach (Pair<string, string> value in textValues ?? new Pair<string, string>[0])
		{
			// A text write needs a technostring manager and a binding that has a section. The new
			// Timestamp differs from the one StringChannel.WriteBlock last saw, so that method
			// publishes the new label.
			SignalBinding binding = technoManager == null ? null : technoManager.Bind(value.First);
			if (binding == null || binding.Section == null)
			{
				throw new ServerException(ResourceText.GetFormatted1("ErrSignalNotWritable", value.First), false);
			}
			binding.Label = value.Second;
			binding.Timestamp = DateTime.Now.Ticks;
		}
	}

	#endregion
}
