/*
 * Persists the server's own settings as XML and loads and saves the IO and archiver configurations
 * and zipped projects. ReadCfg deserializes the settings file, fills in values the file lacks, and
 * rewrites it, falling back to full defaults on any error. WriteCfg overwrites the file with the
 * current fields. The Save and Load overloads work on the fixed IoConfigPath and DatastorePath,
 * with Save optionally calling FileBackup.Backup first, and each turns exceptions into a logged
 * false return. OpenProject unpacks a project zip into a temp folder and loads both configurations
 * from there, while SaveProject writes them to that folder and zips them.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Xml.Schema;
using System.Xml;
using qualelia.Utility;
using ICSharpCode.SharpZipLib.Zip;
using qualelia.Logging;

namespace qualelia.Server
{
  /// <summary>
  /// XmlSerializer maps each XmlElement field to a child element of a ServerConfiguration root. The
  /// XmlIgnore path fields are not stored in the file.
  /// </summary>
  [Serializable]
  [Obfuscation]
  [XmlRoot("ServerConfiguration")]
  public class CPdaServerConfiguration
  {
    [XmlElement("ServerPortNr")]
    public int ServerPortNr;
    [XmlElement("IoConfigBackupPath")]
    public string IoConfigBackupPath;
    [XmlElement("ArchiverConfigBackupPath")]
    public string ArchiverConfigBackupPath;
    [XmlElement("StartAcquisitionOnStartup")]
    public string StartAcquisitionOnStartup;
    [XmlElement("ProjectName")]
    public string curProjectName;

    /// <summary>
    /// Because XmlSerializer calls the parameterless constructor, deserialized instances also get
    /// both paths from it.
    /// </summary>
    [XmlIgnore]
    public string IoConfigPath;
    [XmlIgnore]
    public string DatastorePath;

    public CPdaServerConfiguration()
    {
      IoConfigPath = AppPaths.GetProgramDataPath("CurrentIoConfig.io");
      DatastorePath = AppPaths.GetProgramDataPath("CurrentDataStoreConfig.ds");
    }

    public void SetDefaults()
    {
      // ReadCfg repeats the port, startup flag and project name values when the file lacks them.
      ServerPortNr = 9170;
      IoConfigBackupPath = "Backup";
      ArchiverConfigBackupPath = "Backup";
      StartAcquisitionOnStartup = "0";
      this.curProjectName = "";
    }

    static public CPdaServerConfiguration ReadCfg()
    {
      CPdaServerConfiguration cfg = new CPdaServerConfiguration();
      string cfgFileName = AppPaths.GetProgramDataPath("zenmeRen.cfg");
      // A missing file is created from defaults. If that write fails, it is only logged and the
      // default config is still returned.
      if (File.Exists(cfgFileName) == false)
      {
        // write the defaults to create it
        cfg.SetDefaults();
        cfg.WriteCfg();
        return cfg;
      }

      // configfile exists - try to load it
      FileStream fs = null;
      XmlSerializer serializer = null;

      try
      {
        cfg.SetDefaults();
        using (fs = new FileStream(cfgFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
          serializer = new XmlSerializer(typeof(CPdaServerConfiguration));
          // Elements absent from the file keep the values the constructor left: 0 for the port and
          // null for the strings, which the checks below detect.
          cfg = serializer.Deserialize(fs) as CPdaServerConfiguration;

          // set port if not loaded in config file
          if (cfg.ServerPortNr == 0)
            cfg.ServerPortNr = 9170;

          // set default if variable is not in config file
          if (cfg.StartAcquisitionOnStartup == null)
            cfg.StartAcquisitionOnStartup = "0";

          if (cfg.curProjectName == null)
            cfg.curProjectName = "";
        }

        // Rewriting after a successful load adds any filled-in values to the file.
        cfg.WriteCfg();
        return cfg;
      }
      catch (Exception e)
      {
        // On any read or parse error, the defaults are applied and written back over the
        // unreadable file.
        qualeliaLogger.Log(Level.Debug, string.Format("Error loading server configuration : {0}", e.Message));
        cfg.SetDefaults();
        // re-write the cfg file to fix errors
        cfg.WriteCfg();
      }
      return cfg;
    }


    public bool WriteCfg()
    {
      string cfgFileName = AppPaths.GetProgramDataPath("zenmeRen.cfg");
      FileStream fs = null;
      XmlSerializer serializer = null;

      try
      {
        // FileMode.Create replaces any existing file. Failures are logged and reported as false.
        using (fs = new FileStream(cfgFileName, FileMode.Create))
        {
          serializer = new XmlSerializer(typeof(CPdaServerConfiguration));
          serializer.Serialize(fs, this);
        }
      }
      catch (Exception ex)
      {
        qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted1("ErrorSaveCfg", ex.Message));
        return false;
      }
      return true;
    }

    //============================================================================
    /// <summary>
    /// Saves the Archiverconfiguration to file
    /// </summary>
    /// <returns>true is succeeded</returns>
    public bool Save(Archiver.ArchiverConfiguration archConfig, bool backup)
    {
      string path = null;
      try
      {
        // The backup folder name resolves under the program data path. With backup set, the
        // current DatastorePath file goes to FileBackup.Backup with the name DataStoreConfig and
        // the count 20 before it is overwritten.
        path = AppPaths.GetProgramDataPath(ArchiverConfigBackupPath);
        if (backup)
          FileBackup.Backup(DatastorePath, path, "DataStoreConfig", 20);
        archConfig.SaveToXml(DatastorePath);
      }
      catch (Exception ex)
      {
        qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted1("ErrorSaveArchiverConfiguration", ex.Message));
        return false;
      }

      return true;
    }

    /// <summary>
    /// Overload that always backs up first.
    /// </summary>
    public bool Save(Archiver.ArchiverConfiguration archConfig)
    {
      return Save(archConfig, true);
    }

    //============================================================================
    /// <summary>
    /// Saves the IO configuration to file
    /// </summary>
    /// <returns>true if succeeded</returns>
    public bool Save(IoConfig ioConfig, bool backup)
    {
      string path = null;
      try
      {
        path = AppPaths.GetProgramDataPath(IoConfigBackupPath);
        if (backup)
          FileBackup.Backup(IoConfigPath, path, "IoConfig", 20);
        // After the IO config file is saved, WriteIoConfigTxt is called with no path.
        ioConfig.SaveToFile(IoConfigPath, false);
        ioConfig.WriteIoConfigTxt();
      }
      catch (Exception ex)
      {
        qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted1("ErrorSaveIoConfiguration", ex.Message));
        return false;
      }

      return true;
    }

    /// <summary>
    /// Overload that always backs up first.
    /// </summary>
    public bool Save(IoConfig ioConfig)
    {
      return Save(ioConfig, true);
    }

    /// <summary>
    /// The ref argument is replaced only on success. Archiver validation errors, XML errors
    /// (reported with line and position) and other failures are each logged in their own way, and
    /// false is returned.
    /// </summary>
    public bool Load(ref Archiver.ArchiverConfiguration archConfig)
    {
      try
      {
        archConfig = Archiver.ArchiverConfiguration.LoadFromXml(DatastorePath);
      }
      catch (Archiver.InvalidArchiverConfigurationException ex)
      {
        string errorMessage = ex.Message;
        qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted1("ErrorLoadArchiverConfiguration", errorMessage));
        return false;
      }
      catch (System.Xml.XmlException xmlex)
      {
        int posn = xmlex.LinePosition;
        int lineNr = xmlex.LineNumber;
        qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted3("ErrorLoadArchiverConfigurationLine", lineNr.ToString(), posn.ToString(), xmlex.Message));
        return false;
      }
      catch (Exception ex)
      {
        qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted1("ErrorLoadArchiverConfiguration", ex.Message));
        return false;
      }
      return true;
    }
    //============================================================================
    /// <summary>
    /// Loads the IOConfiguration from file
    /// </summary>
    /// <returns>true=succeeded</returns>
    public bool Load(ref IoConfig ioConfig)
    {
      // ioConfig keeps its previous value when loading throws.
      try
      {
        ioConfig = IoConfig.LoadFromFile(IoConfigPath);
      }
      catch (Exception ex)
      {
        qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted1("ErrorLoadIoConfiguration", ex.Message));
        return false;
      }
      return true;
    }

    /// <summary>
    /// Throws FileNotFoundException if the project zip is missing. The IO and datastore entries are
    /// required and the layout entry is optional. The loads run in order, so a failed archiver load
    /// leaves ioConfig already replaced.
    /// </summary>
    public void OpenProject(string projectName, ref IoConfig ioConfig, ref Archiver.ArchiverConfiguration archConfig)
    {
      // make sure file exists
      string projectPath = AppPaths.GetProgramDataPath("Projects\\" + projectName + ".zip");
      if (!File.Exists(projectPath))
        throw new FileNotFoundException(projectPath);

      // extract ioconfig and datastoreconfig
      String extractPath = AppPaths.GetProgramDataPath(@"Projects\temp");
      if (!Directory.Exists(extractPath))
        Directory.CreateDirectory(extractPath);

      // delete any extracted zip config files (self-cleaning significance)
      string[] files = Directory.GetFiles(extractPath);
      for (int i = 0; i < files.Length; ++i)
        File.Delete(files[i]);

      ZipFile zip = new ZipFile(projectPath);
      try
      {

      ZipEntry iocEntry = zip.GetEntry("CurrentIoConfig.io");
      if (iocEntry == null)
        throw new Exception(ResourceText.GetString("ProjectNoIoConfig"));
      ExtractFile(zip.GetInputStream(iocEntry), Path.Combine(extractPath, "CurrentIoConfig.io"));

      ZipEntry dscEntry = zip.GetEntry("CurrentDataStoreConfig.ds");
      if (dscEntry == null)
        throw new Exception(ResourceText.GetString("ProjectNoDatastoreConfig"));
      ExtractFile(zip.GetInputStream(dscEntry), Path.Combine(extractPath, "CurrentDataStoreConfig.ds"));

      ZipEntry layoutEntry = zip.GetEntry("CurrentLayout.lay");
      if (layoutEntry != null)
        ExtractFile(zip.GetInputStream(layoutEntry), Path.Combine(extractPath, "CurrentLayout.lay"));
      }
      finally
      {
        // Closing in finally releases the zip file even when a required entry is missing.
        zip.Close();
      }

      try
      {
        ioConfig = IoConfig.LoadFromFile(Path.Combine(extractPath, "CurrentIoConfig.io"));
      }
      catch (Exception ex)
      {
        // Load errors are rethrown as a plain Exception with a localized message.
        throw new Exception(ResourceText.GetFormatted1("ErrorLoadIoConfiguration", ex.Message));
      }

      try
      {
        archConfig = Archiver.ArchiverConfiguration.LoadFromXml(Path.Combine(extractPath, "CurrentDataStoreConfig.ds"));
      }
      catch (Exception ex)
      {
        throw new Exception(ResourceText.GetFormatted1("ErrorLoadArchiverConfiguration", ex.Message));
      }
    }

    /// <summary>
    /// Writes the IO config, its text form and the datastore config to the temp folder, then zips
    /// them into Projects\&lt;name&gt;.zip, replacing any existing archive. The layout is included
    /// only if CurrentLayout.lay is already in the temp folder, for example one extracted by
    /// OpenProject.
    /// </summary>
    public void SaveProject(string projectName, IoConfig ioConfig, Archiver.ArchiverConfiguration archConfig)
    {
      ZipOutputStream zip = null;

      {
        String tempPath = AppPaths.GetProgramDataPath(@"Projects\temp");
        if (!Directory.Exists(tempPath))
          Directory.CreateDirectory(tempPath);

        String ioConfName = Path.Combine(tempPath, "CurrentIoConfig.io");
        String dataStoreConfName = Path.Combine(tempPath, "CurrentDataStoreConfig.ds");

        ioConfig.SaveToFile(ioConfName, false);
        String configTextFile = Path.Combine(tempPath, "IoConfig.txt");
        ioConfig.WriteIoConfigTxt(configTextFile);
        archConfig.SaveToXml(dataStoreConfName);

        using (zip = new ZipOutputStream(File.Create(AppPaths.GetProgramDataPath("Projects\\" + projectName + ".zip"))))
        {
          // Compression level 7 on SharpZipLib's 0 to 9 scale. With Zip64 off, no Zip64 extensions
          // are written, which keeps entries within the classic zip size limits.
          zip.SetLevel(7);
          zip.UseZip64 = UseZip64.Off;

          ZipEntry ioConfEntry = new ZipEntry(Path.GetFileName(ioConfName));
          zip.PutNextEntry(ioConfEntry);
          byte[] bDataIo = File.ReadAllBytes(ioConfName);
          zip.Write(bDataIo, 0, bDataIo.Length);

          ZipEntry txtConfEntry = new ZipEntry(Path.GetFileName(configTextFile));
          zip.PutNextEntry(txtConfEntry);
          byte[] bDataTxt = File.ReadAllBytes(configTextFile);
          zip.Write(bDataTxt, 0, bDataTxt.Length);

          ZipEntry dataStoreConfEntry = new ZipEntry(Path.GetFileName(dataStoreConfName));
          zip.PutNextEntry(dataStoreConfEntry);
          byte[] bData = File.ReadAllBytes(dataStoreConfName);
          zip.Write(bData, 0, bData.Length);

          String lytFileName = Path.Combine(tempPath, "CurrentLayout.lay");
          if (File.Exists(lytFileName))
          {
            ZipEntry layAnaEntry = new ZipEntry(Path.GetFileName(lytFileName));
            zip.PutNextEntry(layAnaEntry);
            byte[] bDataAna = File.ReadAllBytes(lytFileName);
            zip.Write(bDataAna, 0, bDataAna.Length);
          }

          zip.Close();
        }
      }
    }

    #region Properties

    [XmlIgnore]
    public string ProjectName
    {
      get
      {
        // An empty stored name shows the localized Untitled text instead. ReadCfg and SetDefaults
        // turn a missing name into an empty string.
        if (this.curProjectName.Length > 0)
          return this.curProjectName;
        else return ResourceText.GetString("Untitled");
      }
      set
      {
        // Setting the name writes the whole configuration to disk at once.
        this.curProjectName = value;
        WriteCfg();
      }
    }

    [XmlIgnore]
    public bool StartAcqOnStartup
    {
      // Stored as the string "1" or "0". Any other stored value reads as false.
      get { return StartAcquisitionOnStartup == "1"; }
      set
      {
        if (value)
          StartAcquisitionOnStartup = "1";
        else
          StartAcquisitionOnStartup = "0";
      }
    }
    #endregion

    #region Helpers
    public void SetProjectModified()
    {
      // Appends one asterisk to a non-empty name that lacks one, so Plant becomes Plant*. Empty
      // names stay unchanged, and nothing is written to disk.
      if (this.curProjectName.EndsWith("*") == false && this.curProjectName.Length > 0)
        this.curProjectName = (this.curProjectName.Length > 0 ? this.curProjectName : ResourceText.GetString("Untitled")) + "*";
    }

    private void ExtractFile(Stream zipStream, String fileName)
    {
      // Copies in 64 KB chunks until Read returns 0. The target is created or truncated first, so
      // an empty entry produces an empty file.
      byte[] buffer = new byte[65536];
      using (var unzippedStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
      {
        int numBytes = zipStream.Read(buffer, 0, buffer.Length);
        if (numBytes > 0)
        {
          while (numBytes > 0)
          {
            unzippedStream.Write(buffer, 0, numBytes);
            numBytes = zipStream.Read(buffer, 0, buffer.Length);
          }
        }
      }
    }

    /// <summary>
    /// Adds the file as an entry named by its file name alone, reading the whole file into memory
    /// first.
    /// </summary>
    private void CompressFile(ZipOutputStream zip, String fileName)
    {
      ZipEntry entry = new ZipEntry(Path.GetFileName(fileName));
      zip.PutNextEntry(entry);

      byte[] inData = File.ReadAllBytes(fileName);
      zip.Write(inData, 0, inData.Length);
    }
    #endregion
  }
}
