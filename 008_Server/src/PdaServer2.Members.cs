// The rest of the client session PdaServer2: the interface members that were missing from this part
// (IPdaServerManager4, IIoManager2, IIoManagerXml, IArchiver(Xml), IPdaProjectManager, IPdaLicenseManager,
// IPdaSignalWriter). Each passes the request on to the server (PdaServer.Instance) in the client's name.
using System;
using System.Collections;
using System.Diagnostics;
using qualelia;
using qualelia.IoConfiguration;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.Server.Archiver;

public partial class PdaServer2
{
	/// <summary>
	/// Resolved on every access, so each forwarding member below reaches whatever
	/// PdaServer.Instance returns at the moment of the call.
	/// </summary>
	private PdaServer Server => PdaServer.Instance;

	internal bool LiteMode;

	/// <summary>Throws when the logged on user lacks the right.</summary>
	private void CheckRight(PdaServerRightsFlag right)
	{
		// The check only fails for a logged-on user who lacks the right. While no one has logged
		// on (loggedInUser is null), every right check passes.
		if (loggedInUser != null && !loggedInUser.HasRight(right))
		{
			throw new QualeliaLoginException(ResourceText.GetFormatted1("ErrNoRight", right.ToString()));
		}
	}

	/// <summary>
	/// Builds a fresh snapshot for this session. The computer name is the session name, and the
	/// user name is empty until LoginAsUser has set a user.
	/// </summary>
	internal ClientInfo GetClientInfo()
	{
		ClientInfo info = new ClientInfo();
		info.ComputerName = sessionName;
		info.UserName = loggedInUser != null ? loggedInUser.UserName : string.Empty;
		info.ConnectTime = creationTime;
		return info;
	}

	#region IPdaServerManager

	public virtual void Disconnect()
	{
		// Makes Disconnect repeatable. Connected is cleared before the teardown, so a second call
		// returns here and does nothing.
		if (!Connected)
		{
			return;
		}
		Connected = false;
		// The session's providers are deleted first. Only then is the session removed from the
		// server, and the dispatcher is disposed last.
		DeleteIoDataProvider();
		DeleteDiagnoseProvider();
		DeleteOPCDiagnoseProvider();
		DeleteTechnostringDiagnoseProvider();
		DeleteProvider(typeof(IPdaDatFileReader));
		Server.DisconnectClient(this);
		dispatcher.Dispose();
	}

	bool IPdaServerManager.Connected => Connected;

	public virtual bool Start(IValidateCallback callback)
	{
		// The log passes validation messages to the client's callback while the measurement
		// starts. It is closed once StartMeasurement has returned its result.
		ValidationLog log = new ValidationLog(callback);
		bool result = Server.StartMeasurement(sessionName, log);
		log.Close();
		return result;
	}

	public virtual void Stop()
	{
		// The session name tells the server which client stopped the acquisition.
		CheckRight(PdaServerRightsFlag.StopAcquisition);
		Server.StopAcquisition(sessionName);
	}

	public virtual bool IsRunning()
	{
		return Server.IsRunning();
	}

	public virtual string ServerName => Server.MachineName;

	public virtual PdaServerVersionInfo GetVersionInfo()
	{
		PdaServerVersionInfo info = new PdaServerVersionInfo();
		info.MainVersion = Server.GetProductVersion();
		info.DriverVersion = UnmanagedDeviceHandle.GetDriverName();
		// The version info always lists exactly these three assemblies, in this order.
		info.Dlls = new PdaServerVersionInfo.LoadedDll[]
		{
			GetLoadedDll("qualelia.dll"),
			GetLoadedDll("qualelia.IoConfiguration.dll"),
			GetLoadedDll("qualelia.Expressions.dll")
		};
		return info;
	}

	public virtual ClientInfo[] GetClientInfos()
	{
		return Server.GetClients();
	}

	public virtual int LicensedSignals => Server.SignalLimit;

	public virtual LicenseInfo GetLicenseInfo()
	{
		return Server.GetLicenseInfo();
	}

	public virtual qualeliaEventCollection GetEventHistory()
	{
		qualeliaEventCollection events = new qualeliaEventCollection();
		EventLog eventLog = null;
		// Any failure while opening or reading the event log is only logged at debug level. The
		// caller then gets the entries collected so far, which may be none, rather than an
		// exception.
		try
		{
			eventLog = new EventLog("qualeliaPda Log");
			foreach (EventLogEntry entry in eventLog.Entries)
			{
				events.Add(new qualeliaEvent(Server.MachineName, entry));
			}
		}
		catch (Exception ex)
		{
			qualeliaLogger.Log(Level.Debug, "Error reading event log : " + ex.Message);
		}
		finally
		{
			// The event log may still be null here if its constructor threw.
			if (eventLog != null)
			{
				eventLog.Dispose();
			}
		}
		return events;
	}

	public virtual bool IsPasswordProtected()
	{
		return Server.DeviceDriver.IsPasswordProtected();
	}

	public virtual bool CheckPassword(string password)
	{
		// The password is always checked against the "admin" account.
		return Server.DeviceDriver.CheckPassword("admin", password);
	}

	public virtual bool SetNewPassword(string oldPassword, string newPassword)
	{
		// A wrong old password returns false and leaves the stored password unchanged.
		if (!Server.DeviceDriver.CheckPassword("admin", oldPassword))
		{
			return false;
		}
		Server.DeviceDriver.SetPassword("admin", newPassword);
		return true;
	}

	public virtual void Advise(IPdaServerManagerEventHandler eventHandler, PdaServerManagerEventFlag flag)
	{
		AdviseServer(eventHandler, flag, true);
	}

	public virtual void Unadvise(IPdaServerManagerEventHandler eventHandler, PdaServerManagerEventFlag flag)
	{
		AdviseServer(eventHandler, flag, false);
	}

	private static Delegate Change(Delegate list, Delegate handler, bool add)
	{
		// A null handler leaves the list as it is. Delegate.Combine with a null list returns the
		// handler alone, and Delegate.Remove returns the list unchanged when the handler is not in
		// it.
		if (handler == null)
		{
			return list;
		}
		return add ? Delegate.Combine(list, handler) : Delegate.Remove(list, handler);
	}

	private void AdviseServer(IPdaServerManagerEventHandler h, PdaServerManagerEventFlag flag, bool add)
	{
		// Each set bit is handled on its own, so one call can change several lists. For example,
		// Start|Stop adds the handler to both the started and the stopped lists. Unadvise only
		// removes an entry when the delegate built here compares equal to the one built on Advise.
		// Shutdown is kept in serverEventHandlers.
		if ((flag & PdaServerManagerEventFlag.Start) != 0)
			serverStartedHandlers = (ServerInitiatedEventHandler)Change(serverStartedHandlers, DelegateHelper.CreateDelegate(h, PdaServerManagerEventFlag.Start), add);
		if ((flag & PdaServerManagerEventFlag.Stop) != 0)
			serverStoppedHandlers = (ServerInitiatedEventHandler)Change(serverStoppedHandlers, DelegateHelper.CreateDelegate(h, PdaServerManagerEventFlag.Stop), add);
		if ((flag & PdaServerManagerEventFlag.Shutdown) != 0)
			serverEventHandlers = (ServerEventHandler)Change(serverEventHandlers, DelegateHelper.CreateDelegate(h, PdaServerManagerEventFlag.Shutdown), add);
		if ((flag & PdaServerManagerEventFlag.MessageLogged) != 0)
			messageLoggedHandlers = (MessageLoggedHandler)Change(messageLoggedHandlers, DelegateHelper.CreateDelegate(h, PdaServerManagerEventFlag.MessageLogged), add);
		if ((flag & PdaServerManagerEventFlag.AutoRestart) != 0)
			autoRestartHandlers = (AutoRestartStatusChangedHandler)Change(autoRestartHandlers, DelegateHelper.CreateDelegate(h, PdaServerManagerEventFlag.AutoRestart), add);
		if ((flag & PdaServerManagerEventFlag.ProjectChanged) != 0)
			projectNameHandlers = (ServerProjectNameEventHandler)Change(projectNameHandlers, DelegateHelper.CreateDelegate(h, PdaServerManagerEventFlag.ProjectChanged), add);
	}

	#endregion

	#region IPdaServerManager3/4

	public virtual int GetCurrentStatus()
	{
		return Server.GetCurrentStatus();
	}

	public virtual qualeliaPdaUser[] GetUsers()
	{
		return Server.DeviceDriver.GetUsers();
	}

	public virtual void LoginAsUser(string userName, string password)
	{
		// Replaces the session's user with whatever Login returns. From then on, CheckRight judges
		// that user.
		loggedInUser = Server.DeviceDriver.Login(userName, password);
	}

	public virtual void SetUserPassword(string userName, string password)
	{
		// Users may set their own password without UserAdministration; the name comparison ignores
		// case. Setting anyone else's password needs the right.
		if (loggedInUser == null || string.Compare(loggedInUser.UserName, userName, true) != 0)
		{
			CheckRight(PdaServerRightsFlag.UserAdministration);
		}
		Server.DeviceDriver.SetPassword(userName, password);
	}

	public virtual void ModifyUser(qualeliaPdaUser user)
	{
		CheckRight(PdaServerRightsFlag.UserAdministration);
		Server.DeviceDriver.UpdateUser(user);
	}

	public virtual void AddUser(qualeliaPdaUser user, string password)
	{
		CheckRight(PdaServerRightsFlag.UserAdministration);
		Server.DeviceDriver.AddUser(user, password);
	}

	public virtual void RemoveUser(string userName)
	{
		CheckRight(PdaServerRightsFlag.UserAdministration);
		Server.DeviceDriver.RemoveUser(userName);
	}

	#endregion

	#region IIoManager

	/// <summary>The configuration the clients get: their samples come every acquisition cycle.</summary>
	public virtual CIoConfig IoConfiguration => Server.Boards.ConvertToIoConfig(true, (int)TimeBounds.CycleTime);

	public virtual IAcqIoConfig GetAcqIoConfig()
	{
		return (IAcqIoConfig)Server.Boards.Clone();
	}

	/// <summary>
	/// The cast throws when the client's object is not an IoConfig. The server may replace the
	/// configuration through ref, and the result is written back so the caller sees what was
	/// actually applied.
	/// </summary>
	public virtual bool SetNewIOConfiguration(ref IAcqIoConfig newConfig, IValidateCallback callback)
	{
		CheckRight(PdaServerRightsFlag.SetNewIoConfig);
		IoConfig boards = (IoConfig)newConfig;
		ValidationLog log = new ValidationLog(callback);
		bool result = Server.SetNewIoConfiguration(ref boards, sessionName, log);
		log.Close();
		newConfig = boards;
		return result;
	}

	/// <summary>
	/// No right is checked here. ApplyIoConfiguration is called with false instead of going through
	/// SetNewIoConfiguration, and the possibly replaced configuration is handed back through ref.
	/// </summary>
	public virtual bool ValidateIOConfiguration(ref IAcqIoConfig newConfig, bool bLoading, IValidateCallback callback)
	{
		IoConfig boards = (IoConfig)newConfig;
		ValidationLog log = new ValidationLog(callback);
		bool result = Server.ApplyIoConfiguration(ref boards, false, log);
		log.Close();
		newConfig = boards;
		return result;
	}

	public virtual IAcqIoConfig AutoDetectIOConfiguration()
	{
		return Server.AutoDetect();
	}

	public virtual void AutoDetectOnInterface(ref IAcqIoConfig config, int itfId)
	{
		// The reference in config is never reassigned; Server.AutoDetect works on the object
		// passed in.
		Server.AutoDetect((IoConfig)config, itfId);
	}

	public virtual IIoDataProvider CreateIoDataProvider(TimeSpan updateTime)
	{
		// The provider is created once per session. Later calls return the same provider and
		// ignore their updateTime. Disconnect deletes it through DeleteIoDataProvider.
		if (ioDataProvider == null)
		{
			ioDataProvider = new ServerIoDataProvider(this, Server.SignalStore, updateTime);
		}
		return ioDataProvider;
	}

	public virtual CGlobalTechnostringConfig TechnostringConfiguration => Server.Boards.TechnoConfig;

	public virtual CTechnostringStatus GetTechnostringStatus(int id)
	{
		return Server.TechnoManager.GetStatus(id);
	}

	public virtual void Advise(IIoManagerEventHandler eventHandler, IoManagerEventFlag flag)
	{
		AdviseIo(eventHandler, flag, true);
	}

	public virtual void Unadvise(IIoManagerEventHandler eventHandler, IoManagerEventFlag flag)
	{
		AdviseIo(eventHandler, flag, false);
	}

	private void AdviseIo(IIoManagerEventHandler h, IoManagerEventFlag flag, bool add)
	{
		if ((flag & IoManagerEventFlag.IoConfigChanged) != 0)
			ioConfigChangedHandlers = (IoConfigChangedHandler)Change(ioConfigChangedHandlers, DelegateHelper.CreateDelegate(h, IoManagerEventFlag.IoConfigChanged), add);
		if ((flag & IoManagerEventFlag.TechnostringReceived) != 0)
		{
			// A handler that implements IIoManagerEventHandler2 is kept only in the second list,
			// bound to OnTechnostringReceived2. Other handlers go to the first list. Because the
			// same test runs on Unadvise, removal looks in the same list the handler was added to.
			IIoManagerEventHandler2 h2 = h as IIoManagerEventHandler2;
			if (h2 != null)
				technostringHandlers2 = (TechnostringReceivedHandler2)Change(technostringHandlers2, new TechnostringReceivedHandler2(h2.OnTechnostringReceived2), add);
			else
				technostringHandlers = (TechnostringReceivedHandler)Change(technostringHandlers, DelegateHelper.CreateDelegate(h, IoManagerEventFlag.TechnostringReceived), add);
		}
	}

	#endregion

	#region IIoManagerXml

	public virtual string GetIoConfigXml()
	{
		return Server.Boards.ToXmlString();
	}

	public virtual bool StartEditing(out string errorMsg)
	{
		// The session itself is passed, so the server can tie the edit lock to this client.
		// StopEditing must be called on the same session.
		return Server.StartEditing(this, out errorMsg);
	}

	public virtual void StopEditing()
	{
		Server.StopEditing(this);
	}

	#endregion

	#region IArchiver

	public virtual ArchiverConfiguration ArchiverConfig => Server.ArchiverConfiguration;

	public virtual bool SetNewArchiverConfiguration(ref ArchiverConfiguration newConfig, IValidateCallback callback)
	{
		// The server may replace newConfig through ref, and the caller receives the configuration
		// as applied.
		CheckRight(PdaServerRightsFlag.SetNewDataStoreConfig);
		ValidationLog log = new ValidationLog(callback);
		bool result = Server.ApplyArchiverConfiguration(ref newConfig, log, sessionName);
		log.Close();
		return result;
	}

	public virtual bool ValidateArchiverConfiguration(ref ArchiverConfiguration newConfig, IValidateCallback callback)
	{
		ValidationLog log = new ValidationLog(callback);
		bool restartRequired = false;
		// Archiver.Apply runs against the current boards with false. The restartRequired flag it
		// reports is discarded; only the success result is returned.
		bool result = Server.Archiver.Apply(newConfig, Server.Boards, false, log, ref restartRequired);
		log.Close();
		return result;
	}

	public virtual void ManualTrigger(int levelIndex, bool bStart)
	{
		Server.Archiver.ManualTrigger(levelIndex, bStart);
	}

	public virtual bool TestPath(string path, string username, string password, bool bCreatePath, out string errorMsg)
	{
		// A new ServerFiles object is created for each test.
		return new ServerFiles().TestPath(path, username, password, bCreatePath, out errorMsg);
	}

	public virtual ArchStatus ArchiverStatus => Server.GetArchiveStatus(false);

	public virtual void Advise(IArchiverEventHandler eventHandler, ArchiverEventFlag flag)
	{
		AdviseArchiver(eventHandler, flag, true);
	}

	public virtual void Unadvise(IArchiverEventHandler eventHandler, ArchiverEventFlag flag)
	{
		AdviseArchiver(eventHandler, flag, false);
	}

	/// <summary>
	/// Same per-bit pattern as AdviseServer. Note that ConfigChanged uses the
	/// ServerInitiatedEventHandler list type.
	/// </summary>
	private void AdviseArchiver(IArchiverEventHandler h, ArchiverEventFlag flag, bool add)
	{
		if ((flag & ArchiverEventFlag.ArchiverStarted) != 0)
			archiverStartedHandlers = (ServerEventHandler)Change(archiverStartedHandlers, DelegateHelper.CreateDelegate(h, ArchiverEventFlag.ArchiverStarted), add);
		if ((flag & ArchiverEventFlag.ArchiverStopped) != 0)
			archiverStoppedHandlers = (ServerEventHandler)Change(archiverStoppedHandlers, DelegateHelper.CreateDelegate(h, ArchiverEventFlag.ArchiverStopped), add);
		if ((flag & ArchiverEventFlag.ConfigChanged) != 0)
			archiverConfigurationChangedHandlers = (ServerInitiatedEventHandler)Change(archiverConfigurationChangedHandlers, DelegateHelper.CreateDelegate(h, ArchiverEventFlag.ConfigChanged), add);
	}

	public virtual string GetArchiverConfigAsXml()
	{
		return Server.ArchiverConfiguration.SerializeToXml();
	}

	#endregion

	#region IPdaProjectManager

	public virtual string GetProjectName()
	{
		return Server.ServerConfiguration.ProjectName;
	}

	public virtual void OpenProject(string projectName)
	{
		// Loading takes the session name, while SaveProject passes only the project name.
		Server.LoadProject(projectName, sessionName);
	}

	public virtual void SaveProject(string projectName)
	{
		Server.SaveProject(projectName);
	}

	#endregion

	#region IPdaLicenseManager

	public virtual bool AcquireLicense(int licenseNr)
	{
		// The session is passed so the server can count the license against this client;
		// ReleaseLicense passes the same session.
		return Server.AcquireLicense(this, licenseNr);
	}

	public virtual void ReleaseLicense(int licenseNr)
	{
		Server.ReleaseLicense(this, licenseNr);
	}

	#endregion

	#region IPdaSignalWriter

	public virtual void WriteSignalValues(Pair<SignalId, float>[] floatValues, Pair<string, string>[] textValues)
	{
		// The values go to the server unchanged, with no right check.
		Server.WriteSignalValues(floatValues, textValues);
	}

	#endregion
}
