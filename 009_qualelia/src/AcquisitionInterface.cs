using System;
using System.Collections;
using System.Runtime.Remoting.Messaging;
using qualelia.IoConfiguration;
using qualelia.Server.Archiver;
using qualelia.Driver;
using qualelia.Utility;

namespace qualelia
{
  #region I/O interface

  /// <summary>
  /// qualelia interface of an acquisition card. It is needed to include device specific: 
  /// <code>using qualelia.Driver.xxxxx;</code>
  /// and cast the interface pointer to the according device type to get the configuration:
  /// <code>
  /// CXxxxxx xxxxxConfig = (qualelia.Driver.xxxxx.CXxxxxx)Interface;
  /// </code>
  /// </summary>
  public interface IAcqIoConfig
  {
		/// <summary>
		/// Dummy needed because we need an IoManager inteface from IAcqIoConfig in PDA/Server/AcquisitionInterface.cs
		/// </summary>
		void Dummy();
  }

  #endregion

  #region IoManager interface

  /// <summary>
  /// This interface must be implemented by the PDA Server
  /// </summary>
  public interface IIoManager
  {
    /// <summary>
    /// Get Ios manager
    /// </summary>
    CIoConfig IoConfiguration
    {
      get;
    }

    IAcqIoConfig GetAcqIoConfig();

    bool SetNewIOConfiguration(ref IAcqIoConfig newConfig, IValidateCallback callback);

    bool ValidateIOConfiguration(ref IAcqIoConfig newConfig, bool bLoading, IValidateCallback callback);

    IAcqIoConfig AutoDetectIOConfiguration();

    void AutoDetectOnInterface(ref IAcqIoConfig config, int itfId);

    IIoDataProvider CreateIoDataProvider(TimeSpan updateTime);

    void DeleteIoDataProvider();

    IDiagnoseProvider CreateDiagnoseProvider();

    void DeleteDiagnoseProvider();

    IOPCDiagnoseProvider CreateOPCDiagnoseProvider();

    void DeleteOPCDiagnoseProvider();

    CGlobalTechnostringConfig TechnostringConfiguration
    {
      get;
    }

    CTechnostringStatus GetTechnostringStatus(int id);

    ITechnostringDiagnoseProvider CreateTechnostringDiagnoseProvider();

    void DeleteTechnostringDiagnoseProvider();

    void Advise(IIoManagerEventHandler eventHandler, IoManagerEventFlag flag);

    void Unadvise(IIoManagerEventHandler eventHandler, IoManagerEventFlag flag);

  }

  /// <summary>
  /// This interface must be implemented by the PDA Server
  /// </summary>
  public interface IIoManager2 : IIoManager
  {
    /// <summary>
    /// Creates a custom provider. Server must throw exception if provider is not supported
    /// </summary>
    /// <param name="providerType"></param>
    /// <returns></returns>
    object CreateProvider(Type providerType);

    /// <summary>
    /// Deletes a custom provider. Server may also throw exception if provider is not supported
    /// </summary>
    /// <param name="providerType"></param>
    void DeleteProvider(Type providerType);
  }

  /// <summary>
  /// Diagnostic techno string provider
  /// </summary>
  public interface ITechnostringDiagnoseProvider
  {
    int CreateDiagTechnostring(CTechnostringInterfaceConfig itfConfig);

    void DeleteDiagTechnostring(int id);

    void KickWatchdog();
  }

  /// <summary>
  /// Callback receiving validation messages
  /// </summary>
  public interface IValidateCallback
  {
    void Report(ValidationMessage[] messages);
  }

  /// <summary>
  /// Generic progress callback
  /// </summary>
  public interface IQualeliaCallback
  {
    void Report(qualeliaMessageType type, string msg, bool bOverwrite);

    void Finished();
  }

  /// <summary>
  /// Progress callback that also reports found objects
  /// </summary>
  public interface IQualeliaCallback2 : IQualeliaCallback
  {
    void ObjectFound(string key, object foundObject);
  }

  /// <summary>
  /// Progress reporter for CFC address book creation
  /// </summary>
  public interface IQualeliaCFCProgressReporter
  {
    void ReportProgress(int percent, string msg);

    void Completed(Exception error);
  }

  /// <summary>
  /// Progress reporter for XPact project loading
  /// </summary>
  public interface IXPactProgressReporter
  {
    void ReportProgress(int percent, string msg);

    void ReportError(string errorMsg);

    void Completed(object project, Exception error);
  }


  /// <summary>
  /// Event handler interface for recorder management interface
  /// </summary>
  public interface IIoManagerEventHandler
  {
    /// <summary>
    /// New IO configuration received
    /// </summary>
    /// <param name="serverName"></param>
    /// <param name="initiator"></param>
    /// <param name="newConfig"></param>
    [OneWay]
    void OnIoConfigChanged(string serverName, string initiator, CIoConfig newConfig);

    void OnTechnostringReceived(string serverName, int id, string technostring);

  }

  /// <summary>
  /// Event handler interface for recorder management interface
  /// </summary>
  public interface IIoManagerEventHandler2 : IIoManagerEventHandler
  {
    void OnTechnostringReceived2(string serverName, int id, string technostring, long timestamp);
  }

  /// <summary>
  /// Describes the events a manager object can throw
  /// </summary>
  [Flags]
  public enum IoManagerEventFlag
  {
    IoConfigChanged = 0x1,
    TechnostringReceived = 0x2,
    All = 0x3
  }

  /// <summary>
  /// Type of delegate in which the client must register
  /// </summary>
  /// <param name="src">The name of the server that initiated the event</param>
  /// <param name="initiator">The name of the client that initiated the event, null if unknown</param>
  /// <param name="newConfig">New Io Config</param>
  public delegate void IoConfigChangedHandler(string src, string initiator, CIoConfig newConfig);
  public delegate void TechnostringReceivedHandler(string serverName, int id, string technostring);
  public delegate void TechnostringReceivedHandler2(string serverName, int id, string technostring, long timestamp);

  /// <summary>
  /// xml serializable version of the IIoManager interface for remote connections
  /// </summary>
  public interface IIoManagerXml
  {
    string GetIoConfigXml();

    bool SetNewIOConfiguration(ref string newConfig, IValidateCallback callback);

    bool ValidateIOConfiguration(ref string newConfig, bool bLoading, IValidateCallback callback);

    string AutoDetectIOConfigurationXml();

    void AutoDetectOnInterface(ref string config, int itfId);

    bool StartEditing(out string errorMsg);

    void StopEditing();
  }

  #endregion

  #region Archiver interface

  public interface IArchiver
  {
    ArchiverConfiguration ArchiverConfig
    {
      get;
    }

    bool SetNewArchiverConfiguration(ref ArchiverConfiguration newConfig, IValidateCallback callback);

    bool ValidateArchiverConfiguration(ref ArchiverConfiguration newConfig, IValidateCallback callback);

    void ManualTrigger(int levelIndex, bool bStart);

    bool TestPath(string path, string username, string password, bool bCreatePath, out string errorMsg);

    ArchStatus ArchiverStatus
    {
      get;
    }

    void Advise(IArchiverEventHandler eventHandler, ArchiverEventFlag flag);

    void Unadvise(IArchiverEventHandler eventHandler, ArchiverEventFlag flag);
    
  }

  /// <summary>
  /// Event handler interface for recorder management interface
  /// </summary>
  public interface IArchiverEventHandler
  {
    /// <summary>
    /// Event indicating the recorder has just started an acquisition
    /// </summary>
    /// <param name="serverName"></param>
    [OneWay]
    void OnArchiverStarted(string serverName);

    /// <summary>
    /// Event indicating the recorder has just stopped an acquisition
    /// </summary>
    /// <param name="serverName"></param>
    [OneWay]
    void OnArchiverStopped(string serverName);

    /// <summary>
    /// New recorder configuration received
    /// </summary>
    /// <param name="serverName"></param>
    /// <param name="initiator"></param>
    [OneWay]
    void OnArchiverConfigChanged(string serverName, string initiator);
  }

  /// <summary>
  /// Describes the events a manager object can throw
  /// </summary>
  [Flags]
  public enum ArchiverEventFlag
  {
    ArchiverStarted = 0x1,
    ArchiverStopped = 0x2,
    ConfigChanged = 0x4,
    All = 0x7,

    // names used by the server (008)
    Started = ArchiverStarted,
    Stopped = ArchiverStopped,
    ConfigurationChanged = ConfigChanged
  }

  /// <summary>
  /// xml serializable version of the IArchiver interface for remote connections
  /// </summary>
  public interface IArchiverXml
  {
    string GetArchiverConfigAsXml();

    bool SetNewArchiverConfiguration(ref string newConfig, IValidateCallback callback);

  }

  #endregion

  #region diagnose interface

  public interface IDiagnoseProvider
  {
    byte[] ReadMemory(int id, int offset, int size);

    void WriteMemory(int id, int offset, byte[] data);

    PciInfo GetPciInfo(int id);

    string GetLastDriverError();

    void ResetProcessor(int id);

    /// <remarks>
    /// Supposed to be set only once per 'session', repeated setting will result in random
    /// update rates, so define the minimum update that you need and then leave it.
    /// Change only when needed.
    /// </remarks>
    int UpdateTime
    {
      set;
      get;
    }

    void ClearRequests();

    int SetRequests(DiagnoseRequest[] requests, int updateTime);

    void Advise(IDiagnoseEventHandler eventHandler);

    void Unadvise(IDiagnoseEventHandler eventHandler);

  }

  /// <summary>
  /// extended IDiagnoseProvider
  /// </summary>
  public interface IDiagnoseProvider2
    : IDiagnoseProvider
  {
    bool DoCommand(DiagCommandType command, object commandArgs);
  }

  /// <summary>
  /// Extended IDiagnoseProvider2 with extra <see cref="DoCommandEx"/> method
  /// </summary>
  public interface IDiagnoseProvider3 : IDiagnoseProvider2
  {
    /// <summary>
    /// Executes the diagnose command, but this can be extended compared to the DoCommand method
    /// </summary>
    /// <param name="command">The diagnose command to execute (equal to DoCommand)</param>
    /// <param name="commandArgs">The arguments for the command (can be extended compared to DoCommand)</param>
    /// <returns>null on failure, success object on success (depending on command can still be true or false)</returns>
    object DoCommandEx(DiagCommandType command, object commandArgs);
  }

  /// <summary>
  /// Diagnose information event handler interface.
  /// </summary>
  public interface IDiagnoseEventHandler
  {
    /// <summary>
    /// Event occurring every time new diagnose info is available
    /// </summary>
    /// <param name="serverName"></param>
    /// <param name="requestId"></param>
    /// <param name="info"></param>
    [OneWay]
    void OnNewDiagnoseInfo(string serverName, int requestId, object[] info);

  }

  /// <summary>
  /// Diagnose information event hander delegate.
  /// </summary>
  public delegate void DiagnoseInfoEventHandler(string servername, int requestId, object[] info);

  [Serializable]
  public enum DiagnoseRequestType
  {
    RawAbsMemory,

    RawRelMemory,

    TcpIpConn,
  
    InterruptCounter,

    CpuUsage,

    InterruptInfo,

    S7RequestDiag,

    FobFastLinkDiag,

    Dgm200PDiag,

    HPCiCPUList,

    HPCiCPUDiag,

    HPCiCtrlDiag,

    WatchdogStatus,

    DCF77Status,

    TimeSync,

    ScramNetDiag,

    SDConfigDiag,

    SDTimingDiag,

    EthernetIPConn,

    TcpIpModule,

    AsyncModeDiag,

    OPCStats,

    PcLinkState,

    S7AnalyzerConn,

    RawEtherDiag,

    SimotionDiag,

    CP1616CtrlDiag,

    CaptureConn,

    ModbusSerStatus,

    FobMGainFilter,

    XPAdvCPUList,

    XPAdvCPUDiag,

    FobMLinkDiag,

    TimeSyncSignal,

    RfmDiag,

    EGDExchanges,

    EGDExchangeDiag,

    DmaModeDiag,

    CaptureCamConn,

    GenUdpConnections,

    GenUdpConnDiag,

    MmcInfo,

    MmcVeDiag,

    MmcCNodeDiag,

    PlaybackDiag,

    GcomDiag,

    DpmsUpnpGlobalStatus,

    DpmsUpnpSlaveStatus,

    DpmsUpnpVersionInfo,

    AnxConnections,

    AbEthConnections,

    AbEthConnDiag,

    GenTcpConnections,

    GenTcpConnDiag,

    FobLinkMode,

    FobLinkProtocol,

    FobDBoardDiag,

    FobDLinkDiag,

    FobD5MbitF8Msg,

    CanTcpGlobalStatus,
  }

  /// <summary>
  /// Commands that can be executed by a diagnose provider
  /// </summary>
  [Serializable]
  public enum DiagCommandType
  {
    SetFobLinkMode,
    ResetIntCounters,
    ResetFobLinkCounters,
    SetRMSwapModeAndOffset,
    RestartHPCiRequest,
    DoDiagnoseRequest,
    SetScramnetSwapMode,
    AutodetectSDChannels,
    ResetSDDiag,
    GetSDReqChannelInfo,
    IssueCentralReport,
    GetSDDiagChannelList,
    CreateCFCAddressbook,
    ReloadAddressbooks,
    DeleteAddressbooks,
    ResetAsyncModeDiag,
    GetPluginFunctions,
    LoadPcLinkFirmware,
    IdentifyBoard,
    S7AnaTestConnection,
    S7AnaScanBus,
    S7AnaListPCCPItfs,
    S7AnaResetCounters,
    GetNdisAdapters,
    RawEtherLinkInfo,
    XPactLoadProject,
    XPactReadConfig,
    XPactWriteConfig,
    CP1616ResetDiag,
    CP1616TraceDump,
    CaptureSearchServers,
    CaptureConnectServer,
    CaptureIsConnected,
    WriteGinaConfiguration,
    ReadGinaConfiguration,
    CreateModbusSerial,
    RestartXPAdvRequest,
    FM458TestConnection,
    FM458ScanBus,
    FM458CreateAdb,
    ResetFobMLinkCounters,
    ResetRMDiagCounters,
    ResetDmaModeDiag,
    CaptureCamSearchServers,
    CaptureCamGetCameras,
    DpmsS7TestConnection,
    DpmsS7ScanBus,
    RestartMmcRequest,
    CreateAdbMmcRequest,
    ZipSupportFiles,
    GcomLinkInfo,
    GetDetailedPciInfo,
    CreateDpmsUpnpConn,
    ForceDpmsUpnpConnect,
    GetOpenPcsSessions,
    CreateOpenPcsAdb,
    SetDpmsUpnpConfig,
    IsDpmsUpnpSupported,
    WriteAnxConfig,
    AbEthResetCounters,
    ResetFobDLinkCounters,
    FobDReadFlashInfo,
    FobDWriteFlash,
    LoadEthercatAddressbook,
    SetPaduSitConfig,
    CreateCanTcpConn,
    SetCanTcpConfig,
    ReadPaduSitConfig,
  }

  [Serializable]
  public enum qualeliaCaptureCameraStatus
  {
    NotAvailable,
    Ok,
    NoVideo
  }

  [Serializable]
  public enum HPCiCPUStatusEnum
  {
    Disconnected_InToc,
    Disconnected_NotInToc,
    Connected_InToc,
    Connected_NotInToc,
    PartialDiscovered_InToc,
    PartialDiscovered_NotInToc,
    Discovered_InToc,
    Discovered_NotInToc,

    // names used by the server (008)
    Ready = Discovered_InToc,
    Discovering = PartialDiscovered_InToc,
    Connected = Connected_InToc,
    Disconnected = Disconnected_InToc,
    ReadyInactive = Discovered_NotInToc,
    DiscoveringInactive = PartialDiscovered_NotInToc,
    ConnectedInactive = Connected_NotInToc,
    DisconnectedInactive = Disconnected_NotInToc
  };

  [Serializable]
  public enum HPCiRequestStatusEnum
  {
    Inactive,
    Disconnected,
    Discovering,
    Discovered,
    Requesting,
    RequestOK,
    RequestError,

    // names used by the server (008)
    NoSignals = Inactive,
    NotConnected = Disconnected,
    NotDiscovered = Discovering,
    Ready = Discovered,
    Running = Requesting,
    Finished = RequestOK,
    Failed = RequestError
  };

  [Serializable]
  public enum ContinueModeEnum
  {
    Continue,

    DisableInvalidAndContinue,

    Abort,

    // names used by the server (008)
    IgnoreError = Continue,
    ErrorDisableSignals = DisableInvalidAndContinue,
    ErrorCancel = Abort
  }


  /// <summary>
  /// Validation issue client callback
  /// </summary>
  public interface IHPCiValidateCallback
  {
    void ShowHPCiValidateDialog(IHPCiRequestInfoProvider infoProvider);
    void FatalErrorOccured(string msg);
  }

  /// <summary>
  /// Interface of control to communicate with the dialog
  /// </summary>
  public interface IHPCiRequestInfoProvider
  {
    CHPCiRequestInfo GetInfo();

    void Close(ContinueModeEnum continueMode);
  }

  /// <summary>
  /// Validation issue client callback
  /// </summary>
  public interface IMmcValidateCallback
  {
    void ShowMmcValidateDialog(IHPCiRequestInfoProvider infoProvider);
    void MmcFatalErrorOccured(string msg);
  }

  /// <summary>
  /// Validation issue client callback
  /// </summary>
  public interface IXPAdvValidateCallback
  {
    void ShowXPAdvValidateDialog(IHPCiRequestInfoProvider infoProvider);
    void XPAdvFatalErrorOccured(string msg);
  }

  /// <summary>
  /// Validation issue client callback
  /// </summary>
  public interface ISDCValidateCallback
  {
    void ShowSDCValidateDialog(bool bTdc, ISDCRequestInfoProvider infoProvider);
    void FatalSDCErrorOccured(string msg);
  }

  /// <summary>
  /// Interface of control to communicate with the dialog
  /// </summary>
  public interface ISDCRequestInfoProvider
  {
    CSDCRequestInfo GetInfo();

    void Close(ContinueModeEnum continueMode);
  }

  /// <summary>
  /// Profibus validate dialog interface
  /// </summary>
  public interface IProfibusValidateCallback
  {
    /// <summary>
    /// Shows Profibus validation dialog
    /// </summary>
    /// <param name="infoProvider"></param>
    ContinueModeEnum ShowProfibusValidateDialog(IProfibusInfoProvider infoProvider);
  }

  /// <summary>
  /// Profibus dialog communication interface
  /// </summary>
  public interface IProfibusInfoProvider
  {
    /// <summary>
    /// Gets info from Load Thread
    /// </summary>
    /// <returns></returns>
    ProfibusInfo GetInfo();
  }

  /// <summary>
  /// Profinet Progress reporter interface
  /// </summary>
  public interface IProfinetValidateCallback
  {
    /// <summary>
    /// Shows the progress dialog
    /// </summary>
    /// <param name="infoProvider"></param>
    void ShowProfinetValidateDialog(IProfinetInfoProvider infoProvider);
  }

  /// <summary>
  /// Interface of control to communicate with the dialog
  /// </summary>
  public interface IProfinetInfoProvider
  {
    CProfinetInfo GetInfo();

    void Close(ContinueModeEnum continueMode);
  }

  #endregion

  #region qualelia file downloader

  /// <summary>
  /// Client file download interface
  /// </summary>
  public interface IFileDownload
  {
    /// <summary>
    /// Gets next portion of the file. null if download completed (EOF reached)
    /// 
    /// on error Remoting.RemotingException will be thrown
    /// </summary>
    /// <returns></returns>
    byte[] GetNextPortion();

    /// <summary>
    /// Cancels the downloading process, discards the file
    /// </summary>
    void Cancel();
  }

  /// <summary>
  /// Client file download interface
  /// </summary>
  public interface IFileDownload2
    : IFileDownload
  {
    /// <summary>
    /// Reports an error to interface
    /// </summary>
    /// <param name="errorMsg"></param>
    void ErrorOccurred(string errorMsg);
  }

  public interface IKeepAlive
  {
    bool IsAlive();
  }

  #endregion

  #region OPC diagnosis

  public interface IOPCDiagnoseProvider
  {
    string[] BrowseOPCServers(string computerName, UserAccount userAccount);

    IOPCServerProxy Connect(string opcServerName, string computerName, UserAccount userAccount);
  }

  /// <summary>
  /// our OPC provider  extension for hangs when OPC server doesn't release the API thread.
  /// </summary>
  public interface IOPCDiagnoseProvider2 : IOPCDiagnoseProvider
  {
    /// <summary>
    /// this function has a ctrl that doesn't release the API thread till we give up.
    /// <BR> a connect to an OPC server cannot be cancelled
    /// </summary>
    /// <param name="opcServerName"></param>
    /// <param name="computerName"></param>
    /// <param name="userAccount"></param>
    /// <param name="timeout">if positive, a timeout is set in waiting for the ReplyEvent</param>
    /// <returns></returns>
    IOPCServerProxy Connect(string opcServerName, string computerName, UserAccount userAccount, int timeout);
  }

  public enum OPCBrowseType
  { Branch = 1, Leaf = 2, Flat = 3 }

  public enum OPCBrowseDir
  { Up = 1, Down = 2, To = 3 }

  [Flags]
  public enum OPCEventFlag
  {
    Shutdown = 0x1,
    DataChange = 0x2,
  }

  public interface IOPCServerProxy
  {
    void Disconnect();

    int GetMinimumTimebase();

    OPCItemInfo[] AddItems(string[] itemIDs);

    void RemoveItems(int[] serverHandles);

    void Advise(OPCEventFlag flag, IOPCEventHandler eventHandler);

    void Unadvise(OPCEventFlag flag, IOPCEventHandler eventHandler);

    bool IsFlatOrganization();

    void SetBrowseFilter(string filter, System.Runtime.InteropServices.VarEnum typeFilter, AccessFlags accessRights);

    int ChangeBrowsePosition(OPCBrowseDir browseDir, string name);

    int BrowseCurrentBranch(OPCBrowseType browseType, out ArrayList names, out ArrayList itemIDs);

    OPCItemProperties[] GetItemProperties(string[] itemIDs, bool bIncludeDescription);

    int BrowseCurrentBranch(OPCBrowseType browseType, out ArrayList names);

    OPCItemProperties[] GetItemPropertiesFromNames(string[] names, bool bIncludeDescription);
  }

  public interface IOPCEventHandler
  {
    void OnOPCShutdown(object sender, EventArgs e);

    void OnOPCDataChange(object sender, OPCItemData[] itemData);
  }

  public delegate void OPCDataChangeHandler(object sender, OPCItemData[] itemData);



  #endregion

  #region PDA server interface

  #region WckPdaDatFileReader

  public interface IPdaDatFileReader
  {
    void Open(string fileName, string user, string password);

    CIoConfig OpenAndReadHeader(string fileName, string user, string password);

    void Close();

    CIoConfig GetConfig();

    /// <summary>
    /// Reads a float signal over time.
    /// </summary>
    /// <param name="id">Id of signal</param>
    /// <param name="timebase">Timebase between succesive values in miliseconds</param>
    /// <param name="xOffset">Milisecond- offset of first value</param>
    float[] ReadSignal(string id, out long timebase, out long xOffset);

    TimeRange GetTimeRange();
  }

  #endregion

  public interface IPdaLicenseManager
  {
    bool AcquireLicense(int licenseNr);

    void ReleaseLicense(int licenseNr);
  }

  public interface IPdaProjectManager
  {
    string GetProjectName();

    void OpenProject(string projectName);

    void SaveProject(string projectName);
  }

  public interface IPdaServer
  {
    IPdaServerManager Connect(IKeepAlive keepAlive, ref string clientName, bool liteMode, int version);
  }

  public interface IPdaServer2 : IPdaServer
  {
    IPdaServerManager Connect(IKeepAlive keepAlive, ref string clientName, bool liteMode, int version, string userName, string password);
  }

  public interface IPdaServer3 : IPdaServer2
  {
    IFileDownload DownloadInstaller(out string fileName, out long fileSize);
  }

  public interface IPdaServer4 : IPdaServer3
  {
    void Disconnect(string requester, string clientToDisconnect, string password);
  }


  public interface IPdaServerFiles
  {
    string GetUNCPath(string localPath);

    string GetLocalPath(string uncPath);

    ServerFileInfo[] GetFilesInfo(string basePath, string extension);

    IFileDownload DownloadFile(string localFileName, out long fileSize);

    void UploadFile(string destPath, IFileDownload file, long fileSize);

    string[] BrowseForDrives(bool onlyFixed);

    FileSystemEntry[] Browse(string basePath, bool includeFiles);

    bool TestPath(string path, string username, string password, bool bCreatePath, out string errorMsg);

    bool GetFreeSpace(string path, string username, string password, out ulong avBytes, out ulong totalBytes);
  }

  public interface IPdaServerFiles2
    : IPdaServerFiles
  {
    void DeleteFiles(string[] files);

    void DeleteFiles(string path, string filter);
  }

  public interface IPdaServerFiles3 : IPdaServerFiles2
  {
    bool TestPath(string path, string username, string password, bool bCreatePath, bool bWriteAccess, out string errorMsg);
  }

  public interface IPdaServerManager
  {
    void Disconnect();

    bool Connected
    {
      get;
    }

    bool Start(IValidateCallback callback);

    void Stop();

    bool IsRunning();

    string ServerName
    {
      get;
    }

    PdaServerVersionInfo GetVersionInfo();

    ClientInfo[] GetClientInfos();

    /// <summary>
    /// Number of analog signals licensed
    /// </summary>
    int LicensedSignals
    { get; }

    LicenseInfo GetLicenseInfo();

    IIoManager GetIoManager();

    /// <summary>
    /// Retrieves the archiver manager object. I addition to the remote object, it can raise events.
    /// </summary>
    /// <returns>An archiver manager object</returns>
    IArchiver GetArchiver();

    qualeliaEventCollection GetEventHistory();

    void ClearEventHistory();

    bool IsPasswordProtected();

    bool CheckPassword(string password);

    bool SetNewPassword(string oldPassword, string newPassword);

    void Advise(IPdaServerManagerEventHandler eventHandler, PdaServerManagerEventFlag flag);

    void Unadvise(IPdaServerManagerEventHandler eventHandler, PdaServerManagerEventFlag flag);

    void DoDebug(object state);
  }

  public interface IPdaServerManager2 : IPdaServerManager
  {
    IPdaServerFiles GetServerSideFileHandler();
  }

  public interface IPdaServerManager3 : IPdaServerManager2
  {
    int GetCurrentStatus();
  }

  public interface IPdaServerManager4 : IPdaServerManager3
  {
    qualeliaPdaUser GetLoggedOnUser();

    qualeliaPdaUser[] GetUsers();

    void LoginAsUser(string userName, string password);

    void SetUserPassword(string userName, string password);

    void ModifyUser(qualeliaPdaUser user);

    void AddUser(qualeliaPdaUser user, string password);

    void RemoveUser(string userName);
  }

  public interface IPdaSignalWriter
  {
    void WriteSignalValues(Pair<SignalId,float>[] floatValues, Pair<string, string>[] textValues);
  }

  public interface IPdaServerManagerEventHandler
  {
    [OneWay]
    void OnStart(string serverName, string initiator);

    [OneWay]
    void OnStop(string serverName, string initiator);

    [OneWay]
    void OnShutDown(string serverName);

    [OneWay]
    void OnMessageLogged(string serverName, MessageLoggedEventArgs e);

    [OneWay]
    void OnAutoRestartStatusChanged(string serverName, int serverStatus);
  }

  public interface IPdaServerManagerEventHandler2 : IPdaServerManagerEventHandler
  {
    [OneWay]
    void OnProjectNameChanged(string serverName, string projectName);
  }

  /// <summary>
  /// Describes the events a manager object can throw
  /// </summary>
  [Flags]
  public enum PdaServerManagerEventFlag
  {
    Start = 0x1,
    Stop = 0x2,
    Shutdown = 0x4,
    MessageLogged = 0x8,
    AutoRestart = 0x10,
    ProjectChanged = 0x20,
    All = 0x3f,

    // names used by the server (008)
    ServerStarted = Start,
    ServerStopped = Stop,
    ServerEvent = Shutdown,
    AutoRestartStatusChanged = AutoRestart,
    ProjectNameChanged = ProjectChanged,
    CurrentSessionEndTimeChanged = 0x40,
    CurrentSessionEndTimeChangedNoWarning = 0x80
  }

  /// <summary>
  /// Type of delegate in which the client must register
  /// </summary>
  /// <param name="src">The name of the server that initiated the event</param>
  /// <param name="e">Event arguments</param>
  public delegate void MessageLoggedHandler(string src, MessageLoggedEventArgs e);

  /// <summary>
  /// Type of delegate in which the client must register
  /// </summary>
  /// <param name="src">The name of the server that initiated the event</param>
  public delegate void ServerEventHandler(string src);

  public delegate void ServerProjectNameEventHandler(string src, string projectName);

  /// <summary>
  /// Type of delegate in which the client must register
  /// </summary>
  /// <param name="src">The name of the server that initiated the event</param>
  /// <param name="initiator">The name of the client that initiated the event, null if unknown</param>
  public delegate void ServerInitiatedEventHandler(string src, string initiator);

  /// <summary>
  /// Type of delegate in which the client must register
  /// </summary>
  /// <param name="src">The name of the server that initiated the event</param>
  /// <param name="serverStatus"></param>
  public delegate void AutoRestartStatusChangedHandler(string src, int serverStatus);

  #endregion

}
