/*
 * Loads an X-Pact project on a thread pool thread and exchanges the server's ini file over FTP.
 * LoadProject connects any network shares the two database paths need and rebuilds the project's
 * configuration list from the project database. It reads shared memory components from the
 * hardware Jet database, then loads hardware and builds address books per configuration. Progress
 * goes through a ProgressTracker whose step weights add up to 100 when there is at least one
 * configuration. Success and failure both end in the reporter's Completed call, and shares are
 * disconnected afterwards.
 */
using qualelia.Logging;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Threading;
using BoardHolder = ModuleBase;
using BoardInstance = ModuleLink5;
using ConfigurationEntry = SignalLink;

// functions for x-pact-import
internal partial class ProjectLoader
{
  public bool QueueProjectLoad(qualelia.XPactLoadProjectArgs args)
  {
    // Returns false only when args is null or the work item cannot be queued; the load's own
    // result arrives through the progress reporter.
    return args != null && ThreadPool.QueueUserWorkItem(new WaitCallback(this.LoadProject), args);
  }

  public string DownloadProjectIni(DaqServerConfig settings)
  {
    if (settings == null)
      return "";
    string path = AppPaths.GetDataPath("XPact\\daqservr.ini");
    try
    {
      if (File.Exists(path))
        File.Delete(path);
      FtpClient ftpClient = new FtpClient(settings.FtpIpAddr, settings.FtpUser, settings.FtpPass);
      try
      {
        ftpClient.RemotePath = settings.FtpRemote;
        ftpClient.Login();
        ftpClient.Download("daqservr.ini", path);
      }
      finally
      {
        ftpClient.Close();
      }
    }
    catch (FtpClient.FtpException ex)
    {
      // A connection failure is rethrown as a localized message naming the FTP address; other FTP
      // errors are thrown again as they are.
      if (ex.Message == "ConnectError")
        throw new Exception(ResourceText.GetFormatted1("FtpConnectError", settings.FtpIpAddr));
      throw ex;
    }
    return File.ReadAllText(path, Encoding.GetEncoding(1252));
  }

  public bool ConfigureDaqServer(ServerSettingsFile config)
  {
    if (config == null)
      return false;
    FtpConfigSync ftpConfigSync = new FtpConfigSync(config.Settings);
    ftpConfigSync.UploadIniFile(config.IniFile);
    Thread.Sleep(2000);
    ftpConfigSync.Restart(FilterMode.All);
    return true;
  }

  private void LoadProject(object state)
  {
    qualelia.XPactLoadProjectArgs xpactLoadProjectArgs = (qualelia.XPactLoadProjectArgs) state;
    ProjectData source = (ProjectData) xpactLoadProjectArgs.Project;
    // CurrentProject is set before any loading, so it points at this project even if the load
    // fails.
    ProjectLoader.CurrentProject = source;
    qualelia.IXPactProgressReporter progress = xpactLoadProjectArgs.Progress;
    bool sharesConnected = false;
    try
    {
      List<ProjectConfiguration> previousConfigurations = source.Configurations;
      // The list is rebuilt from the database: configurations whose names still exist are reused
      // with their boards cleared, new names get fresh objects, and the rest are dropped.
      source.Configurations = new List<ProjectConfiguration>(previousConfigurations.Count);
      ProgressTracker tracker = new ProgressTracker(progress);
      tracker.ReportStep(ResourceText.GetString("XPactOpeningProject"), 5f);
      sharesConnected = this.ConnectShares(source);
      if (!File.Exists(source.HardwareDb))
        throw new Exception(ResourceText.GetFormatted1("FileDoesNotExist", source.HardwareDb));
      if (!File.Exists(source.ProjectDb))
        throw new Exception(ResourceText.GetFormatted1("FileDoesNotExist", source.ProjectDb));
      using (ProjectDbAccess db = new ProjectDbAccess(progress))
      {
        db.Connect(source.ProjectDb);
        List<DeviceRecord> recordList = new List<DeviceRecord>();
        ResultSet resultSet = db.GetConfigurations();
        while (resultSet.MoveNext())
        {
          string configName = resultSet.GetString(1);
          ProjectConfiguration configuration = null;
          // Names are compared exactly, and the first match wins.
          for (int index = 0; index < previousConfigurations.Count; ++index)
          {
            if (previousConfigurations[index].Name == configName)
            {
              configuration = previousConfigurations[index];
              break;
            }
          }
          if (configuration != null)
            configuration.Boards.Clear();
          else
            configuration = new ProjectConfiguration(configName);
          source.Configurations.Add(configuration);
          DeviceRecord record = new DeviceRecord(configuration, resultSet.GetInt(0));
          record.LoadResources(db);
          record.LoadNetworkAddresses(db);
          recordList.Add(record);
        }
        tracker.ReportStep(ResourceText.GetString("XPactLoadingHWDB"), 5f);
        DataSet dataSet = new DataSet();
        string connectionString;
        try
        {
          connectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"{0}\"", source.HardwareDb);
          if (Environment.OSVersion.Platform != PlatformID.Win32NT) // Mono has no OleDb: a connection it makes throws from its finalizer and ends the server
            throw new PlatformNotSupportedException("Jet OLE DB");
          using (OleDbConnection oleDbConnection = new OleDbConnection(connectionString))
          {
            oleDbConnection.Open();
            // Only rows with block_num greater than 0 are loaded into the data set used later for
            // address books.
            OleDbCommand selectCommand = new OleDbCommand("SELECT block_num, mem_type, type FROM shm_comp WHERE block_num > 0", oleDbConnection);
            new OleDbDataAdapter(selectCommand).Fill(dataSet);
          }
        }
        catch (Exception ex)
        {
          throw new Exception(ResourceText.GetFormatted2("XPactErrorHWDB", source.HardwareDb, ex.Message), ex);
        }
        int boardIndex = 0;
        // boardIndex and rfmOffset are passed by ref through every record, so numbering continues
        // across configurations instead of restarting.
        int rfmOffset = BoardInstance.RfmPositionOffset;
        for (int index = 0; index < recordList.Count; ++index)
        {
          // These per-record steps split 5 percent evenly; with 4 configurations each step weighs
          // 1.25, and the address book steps below share 65 percent the same way.
          tracker.ReportStep(ResourceText.GetFormatted1("XPactLoadingHW", recordList[index].Name), (float) (5.0 / recordList.Count));
          recordList[index].LoadHardware(db, ref boardIndex, ref rfmOffset);
        }
        tracker.ReportStep(ResourceText.GetString("XPactLoadingGlobalVariables"), 20f);
        StringPairMap map = new StringPairMap(db);
        for (int index = 0; index < recordList.Count; ++index)
        {
          tracker.ReportStep(ResourceText.GetFormatted1("XPactCreatingAddressbook", recordList[index].Name), (float) (65.0 / recordList.Count));
          recordList[index].CreateAddressBook(db, map, dataSet, tracker);
        }
        progress.Completed(source, null);
      }
    }
    catch (Exception ex)
    {
      // Reporter calls are wrapped so a failure while reporting the error is swallowed and cannot
      // escape the thread pool thread.
      try
      {
        qualeliaLogger.DebugFormat("Error during load of X-Pact project: {0}", ex.ToString());
        progress.ReportError(ex.Message);
        progress.Completed(source, ex);
      }
      catch (Exception)
      {
      }
    }
    finally
    {
      // Shares are only disconnected when ConnectShares returned true, that is when at least one
      // path was a UNC path.
      if (sharesConnected)
        this.DisconnectShares(source);
    }
  }

  private bool ConnectShares(ProjectData project)
  {
    // Paths starting with two backslashes are UNC paths; if neither database is one, nothing is
    // connected.
    if (!project.ProjectDb.StartsWith("\\\\") && !project.HardwareDb.StartsWith("\\\\"))
      return false;
    List<string> stringList = new List<string>();
    if (project.ProjectDb.StartsWith("\\\\"))
      stringList.Add(Path.GetPathRoot(project.ProjectDb));
    if (project.HardwareDb.StartsWith("\\\\"))
    {
      string pathRoot = Path.GetPathRoot(project.HardwareDb);
      // Path.GetPathRoot yields \\server\share for a UNC path, and the hardware root is skipped
      // when it equals the project root ignoring case.
      if (stringList.Count == 0 || string.Compare(stringList[0], pathRoot, true) != 0)
        stringList.Add(pathRoot);
    }
    for (int index = 0; index < stringList.Count; ++index)
    {
      string machineName = stringList[index];
      int error = Shares.ConnectToComputer(machineName, project.UserName, project.Password);
      if (error != 0)
      {
        // On a failure the roots connected before this one are disconnected again before the error
        // is thrown.
        for (int connected = 0; connected < index; ++connected)
          Shares.DisconnectFromComputer(stringList[connected], false);
        throw new Exception(ResourceText.GetFormatted2("SharesError", machineName, new Win32Exception(error).Message));
      }
    }
    return true;
  }

  private void DisconnectShares(ProjectData project)
  {
    // Rebuilds the same root list as ConnectShares so each connected root is released.
    List<string> stringList = new List<string>();
    if (project.ProjectDb.StartsWith("\\\\"))
      stringList.Add(Path.GetPathRoot(project.ProjectDb));
    if (project.HardwareDb.StartsWith("\\\\"))
    {
      string pathRoot = Path.GetPathRoot(project.HardwareDb);
      if (stringList.Count == 0 || string.Compare(stringList[0], pathRoot, true) != 0)
        stringList.Add(pathRoot);
    }
    for (int index = 0; index < stringList.Count; ++index)
      Shares.DisconnectFromComputer(stringList[index], false);
  }

  private void RemoveXPactBoards(IoConfig container)
  {
    // Walking backwards keeps removal from shifting entries that are still to be visited.
    for (int index = container.Modules.Count - 1; index >= 0; --index)
    {
      ModuleBase board = ((List<ModuleBase>) container.Modules)[index];
      if (board.GetModuleType() == DeviceType.XPact || board.GetModuleType() == DeviceType.XPactRfm)
        container.Modules.Remove(board);
    }
  }

  private bool IsConfigurationInUse(ProjectConfiguration configuration, List<ConfigurationEntry> entries, bool skipMemory)
  {
    for (int index = 0; index < entries.Count; ++index)
    {
      BoardHolder holder = entries[index].GetBoard();
      // Entries whose board has no channels never count, and with skipMemory set neither do
      // XPactData boards.
      if (holder.GetChannelCount() != 0 && (!skipMemory || holder.GetModuleType() != DeviceType.XPactData))
      {
        BoardInstance instance = holder.GetInstance();
        // True as soon as one remaining entry's instance belongs to the given configuration.
        if (instance != null && instance.Board.Configuration == configuration)
          return true;
      }
    }
    return false;
  }
}
