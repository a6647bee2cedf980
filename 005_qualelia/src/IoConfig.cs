/*
 * Holds an acquisition I/O configuration: modules looked up by module number, interface nodes,
 * signal groups, driver setting keys, and many global flags and sub-settings. Signal lookups go by
 * a signal id's module number to the owning module. New module numbers skip any number already
 * held by a module or by a technostring configuration. The configuration persists to XML for files
 * and strings, is deep-copied by a binary round trip in Clone, and writes its global flags to the
 * registry. ImportFile snapshots the groups before loading a setup or CSV file and rebuilds them
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using qualelia;
using qualelia.Expressions;
using qualelia.Expressions.Data;
using qualelia.IoConfiguration;
using qualelia.Logging;

#pragma warning disable 1591

[Serializable]
public partial class IoConfig : ICloneable, IAcqIoConfig, IChannelDataStore
{
    /// <summary>
    /// Every group helper below casts its entries to SignalGroup, so only SignalGroup objects may
    /// be added.
    /// </summary>
    public ArrayList Groups;
    public List<InterfaceNode> Interfaces;
    /// <summary>
    /// Node for unmapped signals, built in the constructor from an UnMapped module host with
    /// instance 0.
    /// </summary>
    public DualLinkNode UnmappedItf;

    /// <summary>
    /// Static, so one provider is shared by every instance and is never part of a copy; ShutdownAll
    /// releases it when it is set.
    /// </summary>
    [NonSerialized]
    public static IoMap SharedKeyProvider;
    /// <summary>
    /// Driver setting entries keyed by name; they start from IoMap.CloneSettings and are cleared
    /// and refilled whenever a loaded node carries a DriverKeys element.
    /// </summary>
    public Hashtable Keys;
    /// <summary>
    /// These three limits are NonSerialized, so an instance returned by Clone holds 0 in each, not
    /// the values the constructor assigned.
    /// </summary>
    [NonSerialized]
    public int MaxRecordCount;
    [NonSerialized]
    public int MaxBufferSize;
    [NonSerialized]
    public int BufferLimit;

    public CGlobalTechnostringConfig TechnoConfig;
    public bool AutoStartOnStartup;
    public bool AutoRestartOnError;

    public bool ForceDriverReload;
    public bool AutoDisableModulesOnBrokenFobFastLink;

    public bool DisableOPCItemWarnings;

    public bool FobFastBrokenLinkDetection;
    public bool FobFastLinkReconnectDetection;
    public bool FobFastBufferOverflowDetection;
    public bool FobFastLinkBufferEmptyDetection;
    public bool FobFastReportLinkStatus;
    public bool FobMBrokenLinkDetection;
    public bool FobMLinkReconnectDetection;
    public bool FobMBufferOverflowDetection;
    public bool FobMLinkBufferEmptyDetection;
    public bool FobDBrokenLinkDetection;
    public bool FobDLinkReconnectDetection;
    public bool FobDLinkBufferEmptyDetection;
    public bool FobDClearValues;
    public bool FM458RestartDetection;

    public TocSettings hpciTOCSettings;

    public TcpWatchdogSettings WatchdogSettings;

    public Dcf77Settings DCF77;
    public TimeSyncSettings TimeSync;

    public RemoteConfig RemoteConfigSettings;

    private int timeBase;
    private int defaultTimebase;
    private bool statusFlag;
    private int fastFobiInstance;
    private int dummyItfNr;
    private bool english;
    private DongleInfo dongle;
    private ModuleList modules;

    public ModuleList Modules
    {
        get { return ( modules ); }
    }

    /// <summary>
    /// A non-negative index from FindModuleIndex means an exact match; any negative result means no
    /// module has that number, and null is returned.
    /// </summary>
    public ModuleBase GetModule(int moduleNr)
    {
        int index = modules.FindModuleIndex(moduleNr);
        if (index >= 0)
            return modules[index] ;
        return null;
    }

    /// <summary>
    /// Linear search by name through the modules in list order; the first module that reports a
    /// match wins, so a name present in two modules resolves to the earlier one.
    /// </summary>
    public SignalBase FindSignalInModules(string name)
    {
        ModuleBase module = null;
        SignalBase result = null;
        for (int i = 0; i < modules.Count; i++)
        {
            module = modules[i];
            result = module.FindSignalByName(name);
            if (result != null)
                return result;
        }
        return null;
    }

    /// <summary>
    /// Unassigned, or a module number that no module holds, yields null; otherwise the owning
    /// module resolves the full id.
    /// </summary>
    public SignalBase GetSignal(SignalId id)
    {
        if (id == SignalId.Unassigned)
            return null;
        int index = modules.FindModuleIndex((int)id.ModuleNr);
        if (index < 0)
            return null;
        return modules[index].GetSignal(id);
    }

    /// <summary>
    /// Accepts only text that SignalId.Parse can read as an id; when parsing fails it returns null
    /// rather than falling back to a name search like FindSignalInModules.
    /// </summary>
    public SignalBase GetSignalByName(string signalName)
    {
        bool parseOK;
        SignalId id = SignalId.Parse(signalName, out parseOK, true);
        if (!parseOK)
            return null;
        return GetSignal(id);
    }

    public SignalBase FindSignal(SignalId id)
    {
        if (id == SignalId.Unassigned)
            return null;
        int index = modules.FindModuleIndex((int)id.ModuleNr);
        if (index < 0)
            return null;
        return modules[index].FindSignal(id);
    }

    public int TimeBase
    {
        get { return timeBase; }
    }

    public int DefaultTimebase
    {
        get { return defaultTimebase; }
        // Clamps to 400..20000, so 50 becomes 400 and 30000 becomes 20000. Only FobM modules are
        // touched: those still on the old default follow the new value, and the rest keep their
        // own timebase.
        set
        {
            int old = ( defaultTimebase );
            defaultTimebase = Math.Min(20000, Math.Max(400, value));
            for (int i = 0; i < modules.Count; i++)
            {
                FobMModuleBase m = modules[i] as FobMModuleBase;
                if (m != null)
                {
                    int moduleTimebase = modules[i].Timebase;
                    if (moduleTimebase == old)
                        modules[i].Timebase = ( defaultTimebase );
                    else
                    {
                        modules[i].Timebase = moduleTimebase;
                    }
                }
            }
        }
    }

    public bool StatusFlag
    {
        get { return statusFlag; }
    }

    /// <summary>
    /// True as soon as any FobM module reports one or more active links.
    /// </summary>
    public bool HasActiveLogic()
    {
        foreach (ModuleBase module in modules)
        {
            if (module is FobMModuleBase && module.GetActiveLinkCount() > 0)
                return true;
        }
        return false;
    }

    public IoConfig()
    {
        modules = new ModuleList();
        this.Groups = new ArrayList(2);
        this.Interfaces = new List<InterfaceNode>();

        // These fields are assigned directly, so the DefaultTimebase setter's clamp and module
        // updates do not run here.
        timeBase = 100000;
        defaultTimebase = 1000;
        MaxRecordCount = 10000;
        MaxBufferSize = 100000;
        statusFlag = false;
        dummyItfNr = 10000;
        fastFobiInstance = 10000;

        // Driver keys start from the IoMap settings and can later be replaced from XML.
        Keys = IoMap.CloneSettings();

        ModuleHost probeModule = ModuleKeyFactory.Create(ConnectionType.UnMapped, 0);
        UnmappedItf = new DualLinkNode(probeModule, this);

        TechnoConfig = new CGlobalTechnostringConfig();
        WatchdogSettings = new TcpWatchdogSettings();
        DCF77 = new Dcf77Settings();
        TimeSync = new TimeSyncSettings();
        
        hpciTOCSettings = new TocSettings();
        hpciTOCSettings.LoadDefault();

        InitChanged();
        ForceDriverReload = false;

        RemoteConfigSettings = new RemoteConfig();
    }

    /// <summary>
    /// The order of steps is fixed: every interface that implements IStatefulResettable is reset
    /// first, then the OPC servers are disconnected if requested, and finally the shared key
    /// provider is released if one is set.
    /// </summary>
    public void ShutdownAll(bool disconnectOpc)
    {
        for (int i = 0; i < this.Interfaces.Count; i++)
        {
            IStatefulResettable m = this.Interfaces[i] as IStatefulResettable;
            if (m != null)
                m.Reset();
        }

        if (disconnectOpc)
        {
            // The cast leaves opc null when module instance 0 is absent or is not an OpcDaLink,
            // and in that case nothing is disconnected.
            OpcDaLink opc = this.GetModule(ModuleKeyFactory.Create(ConnectionType.OPC, 0)) as OpcDaLink;
            if (opc != null)
                opc.DisconnectAllServers();
        }

        if (SharedKeyProvider != null)
            SharedKeyProvider.Release(true);
    }

    public void StartInterfaces()
    {
        IStartStop m;
        // Interfaces that do not implement IStartStop are skipped; the same holds in
        // StopInterfaces.
        foreach (InterfaceNode itf in this.Interfaces)
        {
            m = itf as IStartStop;
            if (m != null)
                m.Start();
        }
    }

    public void StopInterfaces()
    {
        IStartStop m;
        foreach (InterfaceNode itf in this.Interfaces)
        {
            m = itf as IStartStop;
            if (m != null)
                m.Stop();
        }
    }

    // Restarts all links that have been temporarily disabled
    public void ResetTempDisabled()
    {
        // Visits every analog and every digital channel of each link of each module, so Links and
        // both channel arrays must be non-null.
        for(int i =0; i < modules.Count; i++)
        {
            ModuleBase m = modules[i];
            for(int j = 0; j < m.Links.Length; j++)
            {
                SignalLink link = m.Links[j];
                for (int a = 0; a < link.Analog.Length; a++)
                {
                    link.Analog[a].TempDisabled = false;
                }
                for (int d = 0; d < link.Digital.Length; d++)
                {
                    link.Digital[d].TempDisabled = false;
                }
            }
        }
    }

    /// <summary>
    /// A module with the same number is replaced. Otherwise the module is inserted at the position
    /// that FindModuleIndex encodes as the bitwise complement of its negative result, so -3 inserts
    /// at index 2.
    /// </summary>
    public void AddModule(ModuleBase module)
    {
        int moduleNr = module.ModuleNr;
        int i = modules.FindModuleIndex(moduleNr);
        if (i >= 0)
            modules[i] = module;
        else
            modules.Insert(~i, module);
        // A technostring config on the same number is moved to a fresh number. That number is
        // computed after the module is in the list, so it avoids the module as well.
        foreach (CTechnostringConfig ts in TechnoConfig.Technostrings)
        if (ts.ModuleNr == moduleNr)
            ts.ModuleNr = GetNextModuleNr();
    }

    public InterfaceNode FindInterface(ModuleHost host)
    {
        return GetInterface(host, -1);
    }

    /// <summary>
    /// all module types that can still be added
    /// if there are none, null is returned
    /// </summary>
    public ConnectionType[] GetAddableModuleTypes()
    {
        ArrayList MissingMods = new ArrayList();

        InterfaceCatalog.InterfaceEntry module;
        for (int i = 0; i < InterfaceCatalog.Entries.Length; i++)
        {
            module = InterfaceCatalog.Entries[i];
            if (!module.Visible)
                continue;

            // A visible catalog type is offered while its interface count stays below
            // MaxInstances; with a limit of 1 and one existing interface, that type is left out.
            if (( GetInterfaceCount(module.Type) < module.MaxInstances ))
            {
                MissingMods.Add(module.Type);
            }
        }

        if (MissingMods.Count > 0)
            return ((ConnectionType[])MissingMods.ToArray(typeof(ConnectionType)));
        else
            return null;

    }

    public bool RemoveUnusedInterfaces()
    {
        bool deleted = false; 
        // Walks from the end so that, if RemoveInterface takes a node out of Interfaces, entries
        // not yet visited keep their indices. The method returns true if it removed at least one
        // node.
        for (int i = Interfaces.Count - 1; i >= 0; i--)
        {
            InterfaceNode itf = Interfaces[i];

            if (!itf.UserCanDeleteModule())
            {
                RemoveInterface(itf);
                deleted = true;
            }
        }

        return deleted;
    }

    public void AddSignalToGroups(SignalBase signal)
    {
        for (int i = 0; i < Groups.Count; i++)
            ((SignalGroup)Groups[i]).AddSignal(signal);
    }

    /// <summary>
    /// signals must not be null, because its Length is read for every group.
    /// </summary>
    public void AddSignalsToGroups(SignalBase[] signals)
    {
        for (int i = 0; i < Groups.Count; i++)
            ((SignalGroup)Groups[i]).AddSignalRange(signals, 0, signals.Length);
    }

    public void AttachGroups()
    {
        // Each group resolves its signals again against this configuration.
        for (int i = 0; i < Groups.Count; i++)
            ((SignalGroup)Groups[i]).RemapSignals(this);
    }

    /// <summary>
    /// Interfaces and modules are cleared before InitDefaults runs, so the loop sees only the
    /// interfaces that InitDefaults created and applies the requested link state to them.
    /// </summary>
    public void ResetConfiguration(bool active)
    {
        Interfaces.Clear();
        modules.Clear();
        InitDefaults();
        for (int i = 0; i < Interfaces.Count; i++)
            Interfaces[i].SetLinksActive(active);
    }

    /// <summary>
    /// Every module and technostring config on oldNr except owner itself moves to newNr. The
    /// modules are then re-sorted so their list order matches the changed numbers.
    /// </summary>
    public void RemapModuleNr(object owner, int newNr, int oldNr)
    {
        for (int i = 0; i < modules.Count; i++)
        {
            ModuleBase module = modules[i];
            if (module.ModuleNr == oldNr && module != owner)
                module.ModuleNr = newNr;
        }
        foreach (CTechnostringConfig ts in TechnoConfig.Technostrings)
        {
            if (ts.ModuleNr == oldNr && ts != owner)
                ts.ModuleNr = newNr;
        }
        modules.Sort();
    }

    public DongleInfo Dongle
    {
        get { return dongle; }
        set { dongle = value; }
    }

    public SettingEntry FindDriverKey(string name)
    {
        // The Hashtable indexer yields null for an unknown name, so the caller gets null instead
        // of an exception.
        return (SettingEntry)Keys[name];
    }

    public void InitializeModules()
    {
        for (int i = 0; i < modules.Count; i++)
            modules[i].Initialize();
    }

    /// <summary>
    /// Writes the current acq config to file in default xml format
    /// </summary>
    public bool SaveToFile(string fileName, bool bForceV3)
    {

        XmlDocument doc = null;
        try
        {
            doc = SaveIoConfigToXmlDoc(bForceV3);

            XmlWriterSettings settings = new XmlWriterSettings();
            // The using block owns the FileStream, so the writer must not close it.
            settings.CloseOutput = false;
            settings.Indent = true;

            // the file is opened with FileShare.ReadWrite to avoid sharing violations
            // while other readers access the file during save
            using (FileStream f = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                XmlWriter writer = XmlWriter.Create(f, settings);
                doc.Save(writer);
                writer.Close();
            }

        }
        catch (Exception ex)
        {
            // Any failure, including building the XML document, is rethrown as a ConfigException
            // with the file name and message, so a call that returns always returns true.
            throw new ConfigException("ErrorSavingIOConfig", fileName, ex.Message);
        }

        return true;
    }

    public static IoConfig LoadFromFile(string fileName)
    {
        IoConfig probe=null;

        try
        {
            XmlDocument doc = new XmlDocument();
            // With a null XmlResolver, the document does not resolve external DTDs or entities
            // while it loads.
            doc.XmlResolver = null;

            doc.Load(fileName);
            probe = IoConfig.CreateFromDoc(doc);
        }
        catch (Exception ex)
        {
            // The full exception text goes to the debug log, while the thrown ConfigException
            // carries only the message.
            qualeliaLogger.DebugFormat("Error loading I/O configuration: {0}", ex.ToString());
            throw new ConfigException("ErrorLoadingIOConfig", fileName, ex.Message);
        }

        return probe;
    }

    /// <summary>
    /// writes the io config into a string
    /// </summary>
    public string ToXmlString()
    {
        XmlDocument doc = null;

        // Passes true for bForceV3, whereas SaveToFile leaves that choice to its caller.
        doc = SaveIoConfigToXmlDoc(true);

        // The capacity only presizes the builder; larger output still grows it.
        StringBuilder sb = new StringBuilder(262144); // 256kb
        XmlWriterSettings write = new XmlWriterSettings();
        write.Indent = false;
        XmlWriter xmlWrite = XmlWriter.Create(sb, write);
        doc.WriteTo(xmlWrite);
        xmlWrite.Close();
        return sb.ToString();
    }

    /// <summary>
    /// Creates the IoConfig from the given xml string
    /// </summary>
    public static IoConfig FromXmlString(string psConfig)
    {
        XmlDocument doc = new XmlDocument();
        // External resolution is off here as well, as in LoadFromFile.
        doc.XmlResolver = null;
        doc.LoadXml(psConfig);
        return IoConfig.CreateFromDoc(doc);
    }

    public void ImportFile(string fileName, bool deleteNotFound)
    {
        FileStream fs = System.IO.File.Open(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
        LineCountingStreamReader reader = new LineCountingStreamReader(fs);

        XmlDocument doc = new XmlDocument();
        // Snapshots the current groups into a temporary document. After the import,
        // LoadGroupsFromDoc rebuilds Groups from this snapshot against the imported configuration.
        // If the import throws, that restore step is never reached.
        XmlElement temp = doc.CreateElement("Temp");
        doc.AppendChild(temp);
        temp.AppendChild(this.SaveGroupsToDoc(doc));

        try 
        {
          // The comparison is case-sensitive: only exactly ".setup" goes to the setup reader, and
          // anything else, including ".SETUP", is imported as CSV.
          if (Path.GetExtension(fileName) == ".setup")
          {
              LoadFromReader(reader);
          }
          else
          {
            ImportAcqCsvIoConfig(reader, deleteNotFound);
          }
        }
        catch( Exception ex)
        {
          string lineNr;
          if (reader != null) 
              lineNr = reader.lineNr.ToString();
          else
              lineNr = "0";

          // The line number comes from the counting reader, so the error points at how far parsing
          // got.
          throw new ConfigException("ErrIEImport",fileName, lineNr, ex.Message);
        }
        finally
        {
            // The reader is closed whether or not the import succeeded.
            if (reader != null)
                reader.Close();
        }
        LoadGroupsFromDoc(doc);


    }

    public virtual void Dummy()
    {
    }

    public virtual IChannelData GetTimeChannel()
    {
        // Each call returns a new sample-less channel "T" based on this configuration's timeBase.
        return new FixedChannelData("T", false, timeBase);
    }

    //Search for a technostring (with or without section)
    public virtual IChannelData SearchTechnostring(string technostring, string section, string functionName)
    {
        string test = null;
        // A null or empty section searches the bare technostring; otherwise the name and section
        // are joined with a dot, so "TS1" and "A" become "TS1.A".
        if (section == null || section == "")
            test = technostring;
        else
            test = technostring + "." + section;
        if (TechnoConfig.ContainsTechnostring(test))
            return new TechnostringChannelData(test);
        return null;
    }

    public CIoConfig ToIoConfig()
    {
        return ConvertToIoConfig(true);
    }

    public bool HasLockedModules()
    {
        for (int i = 0; i < modules.Count; i++)
        {
            if (modules[i].Locked)
                return true;
        }
        return false;
    }

    public bool English
    {
        get { return english; }
        set 
        { 
            english = value;
            // Also sets the static S7Operand.English, so the choice applies to every S7Operand,
            // not only to this configuration.
            S7Operand.English = value;
        }
    }

    public void SaveSettingsToRegistry()
    {
        RegistryStore key = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");
        // Zunaecht die allgemeinen Dinge
        key.WriteBool(string.Empty, "AutoStartOnStartup", this.AutoStartOnStartup);
        // Each flag is written under the same key, with an empty first argument and the field's
        // own name as the value name.
        key.WriteBool(string.Empty, "AutoRestartOnError", this.AutoRestartOnError);
        key.WriteBool(string.Empty, "AutoDisableModulesOnBrokenFobFastLink", this.AutoDisableModulesOnBrokenFobFastLink);
        bool TypeS7Names = this.english;
        key.WriteBool(string.Empty, "EnglishS7Operands", TypeS7Names);

        key.WriteBool(string.Empty, "DisableOPCItemWarnings", this.DisableOPCItemWarnings);
        key.WriteBool(string.Empty, "FobFastBrokenLinkDetection", this.FobFastBrokenLinkDetection);
        key.WriteBool(string.Empty, "FobFastLinkReconnectDetection", this.FobFastLinkReconnectDetection);
        key.WriteBool(string.Empty, "FobFastBufferOverflowDetection", this.FobFastBufferOverflowDetection);
        key.WriteBool(string.Empty, "FobFastLinkBufferEmptyDetection", this.FobFastLinkBufferEmptyDetection);
        key.WriteBool(string.Empty, "FobFastReportLinkStatus", this.FobFastReportLinkStatus);
        key.WriteBool(string.Empty, "FobMBrokenLinkDetection", this.FobMBrokenLinkDetection);
        key.WriteBool(string.Empty, "FobMLinkReconnectDetection", this.FobMLinkReconnectDetection);
        key.WriteBool(string.Empty, "FobMBufferOverflowDetection", this.FobMBufferOverflowDetection);
        key.WriteBool(string.Empty, "FobMLinkBufferEmptyDetection", this.FobMLinkBufferEmptyDetection);
        key.WriteBool(string.Empty, "FobDBrokenLinkDetection", this.FobDBrokenLinkDetection);
        key.WriteBool(string.Empty, "FobDLinkReconnectDetection", this.FobDLinkReconnectDetection);
        key.WriteBool(string.Empty, "FobDLinkBufferEmptyDetection", this.FobDLinkBufferEmptyDetection);
        key.WriteBool(string.Empty, "FobDClearValues", this.FobDClearValues);
        WatchdogSettings.SaveToRegistry();
    }

    public static bool KeysEqual(Hashtable keysA, Hashtable keysB)
    {
        // The tables match when their counts are equal and each entry of keysB equals, by the !=
        // operator, the keysA entry found under keyB.name. A name missing from keysA gives null
        // there.
        if (keysA.Count != keysB.Count)
            return false;
        IDictionaryEnumerator de = keysB.GetEnumerator();
        while (de.MoveNext())
        {
            SettingEntry keyB = (SettingEntry)de.Value;
            SettingEntry keyA = (SettingEntry)keysA[keyB.name];
            if (keyB != keyA)
                return false;
        }
        return true;

    }

    public virtual object Clone()
    {
        // Deep copy by an in-memory BinaryFormatter round trip: everything reachable must be
        // serializable, NonSerialized fields come back as 0, and static fields are not copied.
        MemoryStream memStream = new MemoryStream();
        BinaryFormatter binFormatter = new BinaryFormatter();

        binFormatter.Serialize(memStream, this);

        memStream.Position = 0;
        IoConfig other = (IoConfig)binFormatter.Deserialize(memStream);

        return other;
    }

    public int GetConfigHash()
    {
        // XORs the module count with the interface hash, so 3 modules and a hash of 5 give 6;
        // different configurations can yield the same value.
        return modules.Count ^ ComputeInterfaceHash();
    }

    public HPCiRequestSettings GetHpciRequestSettings()
    {
        HPCiRequestModule acc = this.GetModule(ModuleKeyFactory.Create(ConnectionType.HPCi, 0)) as HPCiRequestModule;
        // Null when HPCi module instance 0 is missing or is not an HPCiRequestModule.
        if (acc == null)
            return null;
        return acc.RequestSettings;
    }

    /// <summary>
    /// Posts the request state to the simadyn request module
    /// </summary>
    public void SetSimadynRequest(bool timeValid)
    {
        ChannelGroup req = this.GetModule(ModuleKeyFactory.Create(ConnectionType.Simadyn_Request, 0)) as ChannelGroup;
        // Does nothing when the module is missing or is not a ChannelGroup; the same holds for
        // SetTdcRequest.
        if (req != null)
            req.PostTodReadOptions(timeValid);
    }

    /// <summary>
    /// Posts the request state to the tdc request module
    /// </summary>
    public void SetTdcRequest(bool timeValid)
    {
        ChannelGroup req = this.GetModule(ModuleKeyFactory.Create(ConnectionType.TDC_Request, 0)) as ChannelGroup;
        if (req != null)
            req.PostTodReadOptions(timeValid);
    }

    /// <summary>
    /// returns the current active time source
    /// </summary>
    public TimeSource GetTimeSyncSource()
    {
        // Checked in priority order: DCF77 active on either of its first two entries; then DGM,
        // when TOC time sync is on and DGM200P module 0 exists; then the signal-based TimeSync;
        // otherwise None. With DCF77 off and TOC sync on but no DGM module, an active TimeSync
        // still yields Signal.
        if (DCF77.Active[0] || DCF77.Active[1])
        {
            return TimeSource.Dcf77;
        }
        if (hpciTOCSettings.TimeSync)
        {
            if (this.GetModule(ModuleKeyFactory.Create(ConnectionType.DGM200P, 0)) != null)
                return TimeSource.DGM;
        }
        if (TimeSync.Active)
        {
            return TimeSource.Signal;
        }

        return TimeSource.None;
    }

    public int GetNextModuleNr()
    {
        return NextFreeModuleNr(0);
    }

    public int GetNextUserModuleNr()
    {
        // User module numbers start at 1000, so with 1000 and 1001 taken it returns 1002.
        return NextFreeModuleNr(1000);
    }

    internal void LoadFromReader(LineCountingStreamReader reader)
    {
        ScopeFileReader setupReader = new ScopeFileReader(reader, true);
        setupReader.Read(this);
    }

    private XmlElement SaveGroupsToDoc(XmlDocument doc)
    {
        // The Groups element holds one child per group in list order; it is returned unattached,
        // and the caller appends it.
        XmlElement gs = doc.CreateElement("Groups");

        for (int i = 0; i < Groups.Count; i++)
        {
            SignalGroup dgNew = (SignalGroup)Groups[i];
            gs.AppendChild(dgNew.ToXml(doc));
        }

        return gs;
    }

    private void LoadGroupsFromDoc(XmlDocument doc)
    {
        // Groups is cleared first, so a document without a Groups element leaves it empty. The
        // descendant axis takes the first Groups element anywhere in the document.
        Groups.Clear();

        XmlElement el = doc.SelectSingleNode("descendant::Groups") as XmlElement;
        if (el == null)
            return;

        XmlNodeList elNodes = el.GetElementsByTagName("Group");
        for (int i = 0; i < elNodes.Count; i++)
        {
            XmlNode nd = elNodes.Item(i);
            string Name = qualelia.Utility.XmlHelper.LoadElementString(nd, "Name");
            SignalGroup dgNew = new SignalGroup(Name);
            // The group is named from its Name child before LoadXml fills it and resolves its
            // signals against this configuration.
            dgNew.LoadXml(nd, this);
            Groups.Add(dgNew);
        }
    }

    private XmlElement SaveDriverKeysToNode(XmlDocument doc)
    {
        SettingEntry key;

        List<SettingEntry> keyList = new List<SettingEntry>(Keys.Count);

        foreach (SettingEntry val in Keys.Values)
            keyList.Add(val);
        // Sorting makes the element order depend on SettingEntry's comparison rather than on
        // Hashtable enumeration order, which keeps repeated saves stable.
        keyList.Sort();
        
        XmlElement result = doc.CreateElement("DriverKeys");
        XmlElement el;
        foreach( SettingEntry n in keyList)
        {
            el = doc.CreateElement("Key");
            key = n;
            el.SetAttribute("Name", key.name);
            el.SetAttribute("Numeric", key.numeric ? "1" : "0");
            string val;
            // Numeric entries write value as decimal text and the others write str; Numeric itself
            // is stored as "1" or "0".
            if (key.numeric)
              val = key.value.ToString();
            else
              val = key.str;

            el.SetAttribute("Value", val);

            result.AppendChild(el);
        }

        return result;
    }

    private void LoadDriverKeysFromNode(XmlNode node)
    {
        XmlNode nd = node["DriverKeys"];
        if (nd == null)
            return;

        // Keys is cleared only when a DriverKeys element exists; without one, the existing keys
        // stay unchanged.
        Keys.Clear();

        foreach( XmlNode n in ( nd as XmlElement ).GetElementsByTagName("Key"))
        {
            string name = n.Attributes["Name"].Value;
            bool numeric = n.Attributes["Numeric"].Value == "1";
            string val = n.Attributes["Value"].Value;
            if(numeric)
            {
                int iVal = Int32.Parse(val);
                // Numeric values are parsed as Int32 and cast to uint. A repeated Name makes
                // Hashtable.Add throw.
                Keys.Add(name, new SettingEntry(name, (uint)iVal));
            }
            else
                Keys.Add(name, new SettingEntry(name, val));
        }

    }

    private int NextFreeModuleNr(int from)
    {
        // Counts up from the given start until a number is used by neither a module nor a
        // technostring config. From 0, with modules 0 and 1 and a technostring on 2, it returns 3.
        int Nr = from - 1;
        bool Change = true;
        while (Change)
        {
            Nr++;
            Change = false;
            int i;
            for (i = 0; i < modules.Count; i++)
                if (modules[i].ModuleNr == Nr)
                {
                    Change = true;
                    break;
                }

            if (!Change)
            {
                foreach (CTechnostringConfig tsconfig in TechnoConfig.Technostrings)
                    if (tsconfig.ModuleNr == Nr)
                    {
                        Change = true;
                        break;
                    }
            }
        }

        return Nr;
    }

    private static int CompareModules(ModuleBase first, ModuleBase second)
    {
        // BitDecoderModule instances sort after all other modules, and ModuleNr orders the modules
        // within each kind, so a decoder numbered 1 sorts after a plain module numbered 50.
        bool firstIsDecoder = first is BitDecoderModule;
        bool secondIsDecoder = second is BitDecoderModule;
        if (firstIsDecoder != secondIsDecoder)
            return firstIsDecoder ? 1 : -1;
        return first.ModuleNr - second.ModuleNr;
    }

    /// <summary>
    /// Static, so the value is shared by all instances and is not carried by Clone.
    /// </summary>
    public static int  XmlVersion = 3;

    public static bool QualeliaLogicMode = false;
}
