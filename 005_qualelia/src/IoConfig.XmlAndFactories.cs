/*
 * The missing half of IoConfig: XML load/save, the module and interface factories, interface
 * management, CSV import, conversion to 009's CIoConfig, the interface hash, the channel search
 * of IChannelDataStore and the licence application.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using qualelia;
using qualelia.Expressions.Data;
using qualelia.Utility;
using qualelia.IoConfiguration;

public partial class IoConfig
{
    /// <summary>the server's driver context (set once at start)</summary>
    [NonSerialized]
    public static object Context;

    /// <summary>
    /// InitChanged reads each general flag under this key; a name missing from the key yields the
    /// false default that each read passes.
    /// </summary>
    private const string RegistryPath = "Software\\qualelia\\qualeliaPDA\\IoConfiguration";

    // Module classes by device type; classes that serve several types take the type as second
    // constructor argument. Names, so that the table holds only the classes of this build.
    private static readonly Dictionary<DeviceType, string> moduleClasses = new Dictionary<DeviceType, string>();
    /// <summary>
    /// Device types whose class FillModuleClasses cannot find by probing fill the gaps left after
    /// probing, and a probed class wins for the same type. CreateModule resolves each name with
    /// Assembly.GetType, so a name must be the type's full name; a name that matches no type makes
    /// CreateModule throw ErrUnknownModuleType for that device type.
    /// </summary>
    private static readonly Dictionary<DeviceType, string> sharedModuleClasses = new Dictionary<DeviceType, string>
    {
        { DeviceType.Padu8, "AnalogModule" },
        { DeviceType.Padu16, "AnalogModule" },
        { DeviceType.Padu32, "AnalogModule" },
        { DeviceType.OldPadu32, "AnalogModule" },
        { DeviceType.qualeliaLogic, "AnalogModule" },
        { DeviceType.Modbus_Int, "SwapIoModule" },
        { DeviceType.Modbus_Real, "SwapIoModule" },
        { DeviceType.Vip_Int, "SwapIoModule" },
        { DeviceType.Vip_Real, "SwapIoModule" },
        { DeviceType.Sisteam_Int, "SisteamIoModule" },
        { DeviceType.Sisteam_Real, "SisteamIoModule" },
        { DeviceType.GenUdp, "GenUdpModule" },
        { DeviceType.Modbus_Dig512, "DigitalModuleBase" },
        { DeviceType.DpmsS7Req, "S7Module" },
        { DeviceType.L2BS7Req, "S7CpuModule" },
        { DeviceType.S7AnaTcp, "S7CpuModule2" },
        { DeviceType.S7AnaPCCP, "S7CpuModule2" },
        { DeviceType.HPCiDataOnDGM, "Dgm200Source" },
        { DeviceType.HPCiDataOnRM, "HPCiModule" },
        { DeviceType.HPCiLiteDGM, "HPCiModule" },
        { DeviceType.XPact, "SignalModule" },
        { DeviceType.XPactRfm, "ReflectiveMemoryModule3" },
        { DeviceType.XPactData, "XPactDataModule" },
        { DeviceType.XPactRfmData, "XPactDataModule" },
        { DeviceType.XPAdvLite, "SignalModule2" },
        { DeviceType.SD_Request, "RequestSignalModule" },
        { DeviceType.Paco4, "ChannelConfig" },
        { DeviceType.Padu8I, "PaduInputModule" },
        { DeviceType.Dummy, "IoModule2" },
        { DeviceType.toPda, "IoModule2" },
        { DeviceType.Padu8O, "IoModule2" },
        { DeviceType.Wago, "IoModule2" },
        { DeviceType.SM128, "IoModule2" },
        { DeviceType.DPM64, "IoModule2" },
        { DeviceType.RM, "IoModule2" },
        { DeviceType.RM_Dig512, "IoModule2" },
        { DeviceType.L2BInt, "IoModule2" },
        { DeviceType.L2BReal, "IoModule2" },
        { DeviceType.L2BS7Real, "IoModule2" },
        { DeviceType.FobFast, "IoModule2" },
        { DeviceType.FobAlarm, "IoModule2" },
        { DeviceType.Dig40, "IoModule2" },
        { DeviceType.DGM200P, "IoModule2" },
        { DeviceType.Modbus_Gen, "IoModule2" },
        { DeviceType.Sisteam_Gen, "IoModule2" },
        { DeviceType.S7TcpInt, "SwapIoModule" },
        { DeviceType.S7TcpReal, "SwapIoModule" },
        { DeviceType.TDCTcpInt, "SwapIoModule" },
        { DeviceType.TDCTcpReal, "SwapIoModule" },
        { DeviceType.L2BIntIO, "EndianModule" },
        { DeviceType.L2BRealIO, "EndianModule" },
        { DeviceType.L2BS7RealIO, "EndianModule" },
        { DeviceType.BitDecoder16, "BitDecoderModule" },
        { DeviceType.BitDecoder32, "BitDecoderModule" },
        { DeviceType.PNIrtCtrl, "PnControllerModule" },
        { DeviceType.PNRtCtrl, "PnControllerModule" },
        { DeviceType.GcomStart, "MillTagLink" },
        { DeviceType.GcomFlatness, "MillTagLink" },
        { DeviceType.GcomStop, "MillTagLink" },
        { DeviceType.GcomDiagnose, "MillTagLink" },
        { DeviceType.ElectricDelta, "ElectricModule" },
        { DeviceType.ElectricStar, "ElectricModule" },
        { DeviceType.ElectricSingle, "ElectricModule" },
    };
    /// <summary>
    /// CreateInterface returns null for a connection type not listed here, or one whose name
    /// matches no type. AddInterface then returns null, and CreateFromDoc skips that interface.
    /// </summary>
    private static readonly Dictionary<ConnectionType, string> interfaceClasses = new Dictionary<ConnectionType, string>
    {
        { ConnectionType.UnMapped, "DualLinkNode" },
        { ConnectionType.Virtual, "VirtualNode" },
        { ConnectionType.OPC, "OpcDaLink" },
        { ConnectionType.HPCi, "HPCiRequestModule" },
        { ConnectionType.Anx, "AnxDevice" },
        { ConnectionType.Gcom, "GcomDevice" },
        { ConnectionType.GenTcp, "GenTcpDevice" },
        { ConnectionType.GenUdp, "UdpServerSettings" },
        { ConnectionType.RawEthernet, "RawEthernetModule" },
        { ConnectionType.EthernetIP, "EipSettings" },
        { ConnectionType.DebugItf, "DebugDevice" },
        { ConnectionType.Pcmcia, "LinkManager" },
        { ConnectionType.ReflMem, "ReflectiveMemoryModule" },
        { ConnectionType.PcLink, "PcLinkDevice" },
        { ConnectionType.Playback, "PlaybackSession" },
        { ConnectionType.OpenPcs, "OpenPcsLink" },
        { ConnectionType.XPactAdv, "XPAdvSetup" },
        { ConnectionType.XPact, "ProjectModule" },
        { ConnectionType.Mmc, "MmcDeviceModule" },
        { ConnectionType.Serial, "SerialPortHost" },
        { ConnectionType.qualeliaCaptureCAM, "CameraServerSettings" },
        { ConnectionType.qualeliaCaptureHMI, "CaptureServerSettings" },
        { ConnectionType.Simadyn_Request, "ChannelGroup" },
        { ConnectionType.TDC_Request, "ChannelGroup" },
        { ConnectionType.FOBF_PCI, "FobPciBoard" },
        { ConnectionType.FOBD_PCI, "FobDevice2" },
        { ConnectionType.L2B_PCI, "BoardModule" },
        { ConnectionType.DGM200P, "BusCard" },
        { ConnectionType.TcpIp_toPda, "PortNrLink" },
        { ConnectionType.TcpIp_S7, "PortListenLink" },
        { ConnectionType.S7Analyzer, "StartLinkValidator" },
    };

    /// <summary>raised when a module changed what the configuration holds (signals, timebases)</summary>
    [field: NonSerialized]
    public event EventHandler Changed;

    /// <summary>
    /// Marked NonSerialized, so a serialized configuration does not carry it. In the code here only
    /// ConfigurationXDocumentChanged sets it.
    /// </summary>
    [NonSerialized]
    private bool changedSinceSave;

    public bool IsChanged
    {
        // Nothing in this code clears the flag, so once true it stays true for the object's
        // lifetime.
        get { return changedSinceSave; }
    }

    public void ConfigurationXDocumentChanged(bool changed)
    {
        // OR-ing means a call with false never clears a change already recorded.
        changedSinceSave |= changed;
        // Copying the delegate first makes the null check and the call use the same value, even if
        // a handler is removed in between.
        EventHandler h = Changed;
        if (changed && h != null)
            h(this, EventArgs.Empty);
    }

    // Settings --------------------------------------------------------------
    /// <summary>reads the general settings last saved by SaveSettingsToRegistry</summary>
    private void InitChanged()
    {
        // A failure part way through the reads is caught below. Flags read before it keep their
        // new values and the rest keep what they had.
        RegistryStore key = new RegistryStore(RegistryPath);
        try
        {
            AutoStartOnStartup = key.ReadBool(string.Empty, "AutoStartOnStartup", false);
            AutoRestartOnError = key.ReadBool(string.Empty, "AutoRestartOnError", false);
            AutoDisableModulesOnBrokenFobFastLink = key.ReadBool(string.Empty, "AutoDisableModulesOnBrokenFobFastLink", false);
            // The registry name differs from the XML element name ("English") that
            // SaveIoConfigToXmlDoc and CreateFromDoc use for the same field.
            english = key.ReadBool(string.Empty, "EnglishS7Operands", false);
            DisableOPCItemWarnings = key.ReadBool(string.Empty, "DisableOPCItemWarnings", false);
            FobFastBrokenLinkDetection = key.ReadBool(string.Empty, "FobFastBrokenLinkDetection", false);
            FobFastLinkReconnectDetection = key.ReadBool(string.Empty, "FobFastLinkReconnectDetection", false);
            FobFastBufferOverflowDetection = key.ReadBool(string.Empty, "FobFastBufferOverflowDetection", false);
            FobFastLinkBufferEmptyDetection = key.ReadBool(string.Empty, "FobFastLinkBufferEmptyDetection", false);
            FobFastReportLinkStatus = key.ReadBool(string.Empty, "FobFastReportLinkStatus", false);
            FobMBrokenLinkDetection = key.ReadBool(string.Empty, "FobMBrokenLinkDetection", false);
            FobMLinkReconnectDetection = key.ReadBool(string.Empty, "FobMLinkReconnectDetection", false);
            FobMBufferOverflowDetection = key.ReadBool(string.Empty, "FobMBufferOverflowDetection", false);
            FobMLinkBufferEmptyDetection = key.ReadBool(string.Empty, "FobMLinkBufferEmptyDetection", false);
            FobDBrokenLinkDetection = key.ReadBool(string.Empty, "FobDBrokenLinkDetection", false);
            FobDLinkReconnectDetection = key.ReadBool(string.Empty, "FobDLinkReconnectDetection", false);
            FobDLinkBufferEmptyDetection = key.ReadBool(string.Empty, "FobDLinkBufferEmptyDetection", false);
            FobDClearValues = key.ReadBool(string.Empty, "FobDClearValues", false);
        }
        catch (Exception)
        {
            // no registry access: defaults
        }
    }

    /// <summary>the interfaces every configuration has</summary>
    public void InitDefaults()
    {
        // Calling this more than once still leaves exactly one virtual interface added by it,
        // because the count check comes first.
        if (GetInterfaceCount(ConnectionType.Virtual) == 0)
            AddInterface(ConnectionType.Virtual);
    }

    // Interfaces -------------------------------------------------------------
    /// <summary>the interface with the given id; index >= 0 picks the index-th interface instead</summary>
    public InterfaceNode GetInterface(ModuleHost host, int index)
    {
        // With index >= 0 the host is ignored, and an index past the end gives null rather than an
        // exception.
        if (index >= 0)
            return index < Interfaces.Count ? Interfaces[index] : null;
        // The unmapped interface is matched before the list is searched, so its id resolves even
        // though the list loop never checks it.
        if (host == UnmappedItf.Id)
            return UnmappedItf;
        foreach (InterfaceNode itf in Interfaces)
            if (itf.Id == host)
                return itf;
        return null;
    }

    public InterfaceNode GetModule(ModuleHost host)
    {
        // Lookup by id only: -1 forces the id path of GetInterface.
        return GetInterface(host, -1);
    }

    public int GetInterfaceCount(ConnectionType type)
    {
        int count = 0;
        foreach (InterfaceNode itf in Interfaces)
            if (itf.Id.Type == type)
                count++;
        return count;
    }

    /// <summary>creates an interface of the given kind with the next free instance number</summary>
    public InterfaceNode AddInterface(ConnectionType type)
    {
        // Finds the lowest free instance number. With instances 0 and 2 present, the loop stops at
        // 1, so gaps are reused before new numbers.
        int instance = 0;
        while (GetInterface(ModuleKeyFactory.Create(type, instance), -1) != null)
            instance++;
        InterfaceNode itf = CreateInterface(ModuleKeyFactory.Create(type, instance));
        // A type without a resolvable class adds nothing and returns null.
        if (itf == null)
            return null;
        Interfaces.Add(itf);
        // Sorting after each add keeps the list ordered, so the new interface takes its place
        // among the existing ones rather than at the end.
        Interfaces.Sort();
        return itf;
    }

    public InterfaceNode CreateInterface(ModuleHost host)
    {
        string className;
        if (!interfaceClasses.TryGetValue(host.Type, out className))
            return null;
        Type t = typeof(IoConfig).Assembly.GetType(className);
        if (t == null)
            return null;
        // A constructor taking a link count is preferred. The -1 asks for that interface's default
        // number of links.
        if (t.GetConstructor(new Type[] { typeof(ModuleHost), typeof(IoConfig), typeof(int) }) != null)
            return (InterfaceNode)Activator.CreateInstance(t, host, this, -1);   // boards: their default number of links
        return (InterfaceNode)Activator.CreateInstance(t, host, this);
    }

    /// <summary>removes an interface; the modules on its links are detached</summary>
    public void RemoveInterface(InterfaceNode itf)
    {
        // Input and output links are both emptied before the interface leaves the list. The
        // modules themselves stay in the configuration, only detached.
        foreach (LinkBase link in itf.Links)
            DetachAll(link);
        foreach (LinkBase link in itf.OutputLinks)
            DetachAll(link);
        Interfaces.Remove(itf);
    }

    private static void DetachAll(LinkBase link)
    {
        // Iterates over a copy because RemoveModule changes moduleLinks; enumerating a List while
        // it is modified throws InvalidOperationException.
        foreach (SignalLink ml in link.moduleLinks.ToArray())
            link.RemoveModule(ml);
    }

    /// <summary>the link with the given id: interface key, link number in the low byte of the instance</summary>
    public LinkBase FindLink(ModuleHost host)
    {
        // Only input links (Links) are searched, so an output link's id never matches here.
        foreach (InterfaceNode itf in Interfaces)
            foreach (LinkBase link in itf.Links)
                if (LinkId(itf, link) == host.Key)
                    return link;
        return null;
    }

    public static uint LinkId(InterfaceNode itf, LinkBase link)
    {
        // Link number plus one is added at bit 16. Link 0 adds 0x10000 and link 2 adds 0x30000 to
        // the interface key, so link ids never equal the bare interface key.
        return itf.Id.Key + (uint)((link.Nr + 1) << 16);
    }

    // Modules ----------------------------------------------------------------
    /// <summary>creates a module of the given type (not yet added)</summary>
    public ModuleBase CreateModule(DeviceType type)
    {
        // The lock lets only one caller fill the table. A second caller waits, then sees a
        // non-empty table and skips the fill.
        lock (moduleClasses)
        {
            if (moduleClasses.Count == 0)
                FillModuleClasses();
        }
        string className;
        // An unknown device type throws ConfigException ErrUnknownModuleType with the type's name,
        // instead of returning null as CreateInterface does.
        if (!moduleClasses.TryGetValue(type, out className))
            throw new ConfigException("ErrUnknownModuleType", type.ToString());
        Type t = typeof(IoConfig).Assembly.GetType(className);
        if (t == null)
            throw new ConfigException("ErrUnknownModuleType", type.ToString());
        // Classes serving several device types take the type as second argument, and that
        // constructor is tried first.
        if (t.GetConstructor(new Type[] { typeof(IoConfig), typeof(DeviceType) }) != null)
            return (ModuleBase)Activator.CreateInstance(t, this, type);
        return (ModuleBase)Activator.CreateInstance(t, this);
    }

    /// <summary>finds the module class of each device type: each class with an (IoConfig)
    /// constructor names its type when made once</summary>
    private void FillModuleClasses()
    {
        // Each probe module is created against this throwaway configuration rather than against
        // the one being filled.
        IoConfig scratch = new IoConfig();
        foreach (Type t in typeof(IoConfig).Assembly.GetTypes())
        {
            if (t.IsAbstract || !typeof(ModuleBase).IsAssignableFrom(t))
                continue;
            // Only classes with a single (IoConfig) constructor are probed. Classes that need the
            // device type come from sharedModuleClasses.
            if (t.GetConstructor(new Type[] { typeof(IoConfig) }) == null)
                continue;
            try
            {
                // A constructor that throws is ignored, so its class simply stays unregistered.
                ModuleBase m = (ModuleBase)Activator.CreateInstance(t, scratch);
                // The first class reporting a type keeps it. Assembly.GetTypes returns types in no
                // guaranteed order, so with two classes per type the winner is not fixed.
                if (!moduleClasses.ContainsKey(m.Type))
                    moduleClasses[m.Type] = t.FullName;
            }
            catch (Exception)
            {
            }
        }
        // Shared entries only fill types that probing did not find.
        foreach (KeyValuePair<DeviceType, string> e in sharedModuleClasses)
            if (!moduleClasses.ContainsKey(e.Key))
                moduleClasses[e.Key] = e.Value;
    }

    /// <summary>removes a module: its links leave their interface links, its signals the groups</summary>
    public void RemoveModule(ModuleBase module)
    {
        // For each module link: detach it from its interface link, then strip its signals from
        // every group. After that the module leaves the list. Null entries in Links are skipped.
        foreach (SignalLink ml in module.Links)
        {
            if (ml == null)
                continue;
            if (ml.link != null)
                ml.link.RemoveModule(ml);
            foreach (SignalGroup g in Groups)
            {
                // Both the analog and the digital arrays are removed from each group over their
                // full length.
                g.RemoveSignalRange(ml.Analog, 0, ml.Analog.Length);
                g.RemoveSignalRange(ml.Digital, 0, ml.Digital.Length);
            }
        }
        modules.Remove(module);
    }

    /// <summary>the driver key of the given name</summary>
    public SettingEntry Find(string name)
    {
        // Same lookup as FindDriverKey, under a shorter name.
        return FindDriverKey(name);
    }

    // XML ------------------------------------------------------------------
    public XmlDocument SaveIoConfigToXmlDoc(bool bForceV3)
    {
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("IoConfiguration");
        // bForceV3 writes version 3 in place of XmlVersion. CreateFromDoc reads this number and
        // hands it to every module and interface loader.
        root.SetAttribute("Version", (bForceV3 ? 3 : XmlVersion).ToString());
        doc.AppendChild(root);

        // General settings, read back element by element by CreateFromDoc, where a missing element
        // keeps the new configuration's default.
        XmlElement general = doc.CreateElement("General");
        XmlHelper.AddElement(general, "DefaultTimebase", defaultTimebase);
        XmlHelper.AddElement(general, "MaxRecordCount", MaxRecordCount);
        XmlHelper.AddElement(general, "MaxBufferSize", MaxBufferSize);
        XmlHelper.AddElement(general, "AutoStartOnStartup", AutoStartOnStartup);
        XmlHelper.AddElement(general, "AutoRestartOnError", AutoRestartOnError);
        XmlHelper.AddElement(general, "ForceDriverReload", ForceDriverReload);
        XmlHelper.AddElement(general, "English", english);
        root.AppendChild(general);

        root.AppendChild(SaveDriverKeysToNode(doc));

        XmlElement mods = doc.CreateElement("Modules");
        foreach (ModuleBase m in modules)
        {
            // Sub modules owned by a master are skipped at top level, so each one is written once,
            // inside its master's element.
            ICpuModule sub = m as ICpuModule;
            if (sub != null && sub.MasterModule != null)
                continue;   // saved inside its master (DpSnifferModule's SubModules)
            ChildModule child = m as ChildModule;
            if (child != null && child.DeviceParent != null)
                continue;   // saved inside its gateway (CanGatewayModule's SubModules)
            mods.AppendChild(m.CreateXmlElement(doc, true));
        }
        root.AppendChild(mods);

        // Each interface writes its own element. CreateFromDoc reads them back by their "id"
        // attribute.
        XmlElement itfs = doc.CreateElement("PcInterfaces");
        foreach (InterfaceNode itf in Interfaces)
            itfs.AppendChild(itf.ToXml(doc, true));
        root.AppendChild(itfs);

        root.AppendChild(SaveGroupsToDoc(doc));
        root.AppendChild(TechnoConfig.SaveToXml(doc));
        root.AppendChild(WatchdogSettings.SaveToXml(doc));
        root.AppendChild(DCF77.ToXml(doc));
        root.AppendChild(TimeSync.ToXml(doc));
        // The dongle section is written only when a dongle was applied. CreateFromDoc leaves
        // dongle unset when the section is absent.
        if (dongle != null)
            root.AppendChild(dongle.ToXml(doc));
        return doc;
    }

    public static IoConfig CreateFromDoc(XmlDocument doc)
    {
        XmlElement root = doc.DocumentElement;
        // A missing root or a different root name throws ConfigException InvalidIoConfig before
        // anything is created.
        if (root == null || root.Name != "IoConfiguration")
            throw new ConfigException("InvalidIoConfig", string.Empty);
        // GetAttribute returns an empty string when the attribute is missing, and int.Parse then
        // throws FormatException.
        int version = int.Parse(root.GetAttribute("Version"), CultureInfo.InvariantCulture);

        // Values of this fresh configuration serve as the defaults for every General element that
        // is missing.
        IoConfig cfg = new IoConfig();
        XmlNode general = root["General"];
        if (general != null)
        {
            cfg.defaultTimebase = XmlHelper.LoadElementInt(general, "DefaultTimebase", cfg.defaultTimebase);
            cfg.MaxRecordCount = XmlHelper.LoadElementInt(general, "MaxRecordCount", cfg.MaxRecordCount);
            cfg.MaxBufferSize = XmlHelper.LoadElementInt(general, "MaxBufferSize", cfg.MaxBufferSize);
            cfg.AutoStartOnStartup = XmlHelper.LoadElementBool(general, "AutoStartOnStartup", cfg.AutoStartOnStartup);
            cfg.AutoRestartOnError = XmlHelper.LoadElementBool(general, "AutoRestartOnError", cfg.AutoRestartOnError);
            cfg.ForceDriverReload = XmlHelper.LoadElementBool(general, "ForceDriverReload", cfg.ForceDriverReload);
            cfg.english = XmlHelper.LoadElementBool(general, "English", cfg.english);
        }
        cfg.LoadDriverKeysFromNode(root);

        XmlNode mods = root["Modules"];
        if (mods != null)
        {
            foreach (XmlNode n in mods.ChildNodes)
            {
                if (n.Name != "Module")
                    continue;
                // A missing ModuleType element gives type 0. An unknown type makes CreateModule
                // throw, which ends the whole load.
                DeviceType type = (DeviceType)XmlHelper.LoadElementInt(n, "ModuleType", 0);
                ModuleBase m = cfg.CreateModule(type);
                // The module loads its own settings for the file's version before being added.
                m.LoadXml(n, version, true);
                cfg.AddModule(m);
            }
        }

        XmlNode itfs = root["PcInterfaces"];
        if (itfs != null)
        {
            foreach (XmlNode n in itfs.ChildNodes)
            {
                if (n.Name != "PcInterface")
                    continue;
                // The first two characters of the id are dropped and the rest parsed as hex. For
                // example, "0x1A" gives key 26.
                string id = ((XmlElement)n).GetAttribute("id");
                ModuleHost host = new ModuleHost(uint.Parse(id.Substring(2), NumberStyles.HexNumber));
                InterfaceNode itf = cfg.CreateInterface(host);
                // An interface type without a class is skipped silently, unlike an unknown module
                // type.
                if (itf == null)
                    continue;
                itf.LoadFromXml(n, version, true);
                cfg.Interfaces.Add(itf);
            }
            // Interfaces are added unsorted and sorted once at the end, so file order does not
            // matter.
            cfg.Interfaces.Sort();
        }

        cfg.LoadGroupsFromDoc(doc);
        // Presence is tested on the section, but its loader receives the root element.
        XmlNode techno = root["GlobalTechnostringConfiguration"];
        if (techno != null)
            cfg.TechnoConfig.LoadFromXml(root);
        // The watchdog loader, unlike the technostring one, receives its own node.
        XmlNode wd = root["TcpWatchdog"];
        if (wd != null)
            cfg.WatchdogSettings.LoadFromXml(wd);
        // DCF77 and time sync are always handed the root, whether or not their sections exist.
        cfg.DCF77.LoadXml(root);
        cfg.TimeSync.LoadXml(root);
        XmlNode dongleNode = root["DongleInfo"];
        if (dongleNode != null)
        {
            // A new DongleInfo is made only when its section exists, and it reads from the root
            // with the file's version.
            cfg.dongle = new DongleInfo();
            cfg.dongle.LoadFromXml(root, version);
        }
        return cfg;
    }

    // CSV import -------------------------------------------------------------
    /// <summary>
    /// reads signal settings from a CSV file: a header line naming the columns (Id, Name, Unit,
    /// Comment1, Comment2, Active; separated by ';' or ','), then one line per signal. With
    /// deleteNotFound, the signals of the named modules that the file does not list are
    /// switched off.
    /// </summary>
    internal void ImportAcqCsvIoConfig(LineCountingStreamReader reader, bool deleteNotFound)
    {
        string header = ReadCsvLine(reader);
        // An empty file changes nothing, even with deleteNotFound.
        if (header == null)
            return;
        // Any ';' in the header selects ';' for every line. The header "Id,Name;Unit" therefore
        // splits as "Id,Name" and "Unit", and no Id column is found.
        char sep = header.IndexOf(';') >= 0 ? ';' : ',';
        string[] cols = header.Split(sep);
        // Column names match case-insensitively after trimming. Without an Id column the import
        // throws before any signal changes.
        int idCol = Array.FindIndex(cols, c => string.Compare(c.Trim(), "Id", true) == 0);
        if (idCol < 0)
            throw new ConfigException("ErrMissingColumn", "Id");

        List<SignalBase> found = new List<SignalBase>();
        List<int> touchedModules = new List<int>();
        string line;
        while ((line = ReadCsvLine(reader)) != null)
        {
            // Blank or whitespace-only lines are skipped and do not count as listed signals.
            if (line.Trim().Length == 0)
                continue;
            // Lines are split plainly on the separator, with no quote handling, so a value
            // containing the separator shifts the later columns.
            string[] f = line.Split(sep);
            // The Id field is first tried as a signal name, and only then parsed as a signal id.
            SignalBase s = GetSignalByName(f[idCol].Trim());
            if (s == null)
            {
                bool ok;
                SignalId id = SignalId.Parse(f[idCol].Trim(), out ok, true);
                // An Id that is neither a known name nor a parsable id stops the import with the
                // file name and the reader's line count.
                if (!ok)
                    throw new ConfigException("ErrInFileAtLine", reader.FileName, reader.lineNr.ToString());
                s = FindSignal(id);
                // A well-formed id with no matching signal skips the line.
                if (s == null)
                    continue;
            }
            ModuleBase owner = s.ModuleLink.module;
            // A locked module ends the import with an exception. Signals changed by earlier lines
            // keep their new settings.
            if (owner.Locked)
                throw new ConfigException("ErrIELockedModule", owner.ModuleNr.ToString(), owner.Name);
            // Values are applied by header position, up to the shorter of header and line. Unknown
            // columns, and the Id column itself, change nothing.
            for (int c = 0; c < cols.Length && c < f.Length; c++)
            {
                string v = f[c].Trim();
                switch (cols[c].Trim().ToLowerInvariant())
                {
                    case "name": s.Name = v; break;
                    case "unit": s.Unit = v; break;
                    case "comment1": s.Comment1 = v; break;
                    case "comment2": s.Comment2 = v; break;
                    // Only "1" or "true" in any case turns a signal on. "yes", "0" or an empty
                    // field turn it off.
                    case "active": s.Active = v == "1" || string.Compare(v, "true", true) == 0; break;
                }
            }
            found.Add(s);
            // Modules are tracked by number, so deleteNotFound touches only modules with at least
            // one listed signal.
            if (!touchedModules.Contains(owner.ModuleNr))
                touchedModules.Add(owner.ModuleNr);
        }

        // Without deleteNotFound, signals absent from the file stay as they were.
        if (!deleteNotFound)
            return;
        foreach (int nr in touchedModules)
        {
            // Every signal of a touched module that no line named is switched off, analog and
            // digital alike.
            ModuleBase m = GetModule(nr);
            foreach (SignalLink ml in m.Links)
            {
                foreach (SignalBase s in ml.Analog)
                    if (!found.Contains(s))
                        s.Active = false;
                foreach (SignalBase s in ml.Digital)
                    if (!found.Contains(s))
                        s.Active = false;
            }
        }
    }

    private static string ReadCsvLine(LineCountingStreamReader reader)
    {
        // Reading through LineCountingStreamReader keeps lineNr current for the error thrown on a
        // bad Id.
        return reader.ReadLine();
    }

    // Conversion for the server ----------------------------------------------
    /// <summary>
    /// the configuration as 009's CIoConfig: enabled modules with their active signals, camera channels as
    /// CCameraSignal; dataTimebase, when given, is the timebase of the samples the signals are delivered at
    /// </summary>
    public CIoConfig ConvertToIoConfig(bool onlyActive, int dataTimebase = 0)
    {
        List<CModule> cmods = new List<CModule>();
        foreach (ModuleBase m in modules)
        {
            // Disabled modules are left out entirely, together with all their signals.
            if (!m.Enabled)
                continue;
            // A positive dataTimebase replaces every module's own timebase. Zero or a negative
            // value keeps each module's timebase.
            int tb = dataTimebase > 0 ? dataTimebase : m.Timebase;
            List<CSignal> analog = new List<CSignal>();
            List<CSignal> digital = new List<CSignal>();
            foreach (SignalLink ml in m.Links)
            {
                if (ml == null)
                    continue;
                // Camera channels are checked first and become CCameraSignal. A null entry fails
                // both tests and is skipped.
                foreach (ScaledSignal s in ml.Analog)
                    if (s is CameraChannel c && (!onlyActive || s.Active))
                        analog.Add(new CCameraSignal(s.Id, s.Name, s.Unit, false, tb, s.Valid, s.TempDisabled,
                            s.Comment1, s.Comment2, c.Camera, c.VideoServer));
                    else if (s != null && (!onlyActive || s.Active))
                        analog.Add(new CScaledSignal(s.Id, s.Name, s.Unit, false, tb, s.Valid, s.TempDisabled,
                            s.Comment1, s.Comment2, s.X2 * s.ScaleGain + s.ScaleOffset, s.X1 * s.ScaleGain + s.ScaleOffset));
                // Digital signals carry true for the digital flag and have no scaling.
                foreach (SignalBase s in ml.Digital)
                    if (s != null && (!onlyActive || s.Active))
                        digital.Add(new CSignal(s.Id, s.Name, s.Unit, true, tb, s.Valid, s.TempDisabled,
                            s.Comment1, s.Comment2));
            }
            cmods.Add(new CModule(m.Name, m.ModuleNr, 0, (int)m.Type, analog.ToArray(), digital.ToArray()));
        }

        // Group members are copied whatever onlyActive says and whether or not their module is
        // enabled. Each takes its own module's timebase unless dataTimebase overrides it.
        List<CGroup> cgroups = new List<CGroup>();
        foreach (SignalGroup g in Groups)
        {
            List<CSignal> sigs = new List<CSignal>();
            foreach (SignalBase s in g.Signals)
                sigs.Add(new CSignal(s.Id, s.Name, s.Unit, s.Digital, dataTimebase > 0 ? dataTimebase : s.ModuleLink.module.Timebase, s.Valid,
                    s.TempDisabled, s.Comment1, s.Comment2));
            cgroups.Add(new CGroup(g.Name, g.IsVector, sigs.ToArray()));
        }
        return new CIoConfig(cmods.ToArray(), cgroups.ToArray(), TechnoConfig);
    }

    /// <summary>hash over the interfaces, their links and the modules placed on them</summary>
    private int ComputeInterfaceHash()
    {
        // Seeded with the interface count and folded by 31. int arithmetic wraps on overflow,
        // which a hash tolerates. Order matters, so the sorted list order is part of the result.
        int hash = Interfaces.Count;
        foreach (InterfaceNode itf in Interfaces)
        {
            hash = hash * 31 + (int)itf.Id.Key;
            foreach (LinkBase link in itf.Links)
            {
                // Only input links count; output links and their modules do not change the hash.
                hash = hash * 31 + link.Nr;
                foreach (SignalLink ml in link.moduleLinks)
                    hash = hash * 31 + (ml.module != null ? ml.module.ModuleNr : -1) * 7 + ml.InterfacePos;
            }
        }
        return hash;
    }

    // IChannelDataStore --------------------------------------------------------
    public virtual IChannelData SearchChannel(string id)
    {
        // Only names are searched here, not ids. An unknown name gives null.
        SignalBase s = GetSignalByName(id);
        if (s == null)
            return null;
        // A new channel object is made on every call, and its constructor adds it to References.
        return new DiagnosableChannelData(s);
    }

    // Server helpers -----------------------------------------------------------
    /// <summary>editable: modules unlocked; not editable: all modules locked</summary>
    public void SetEditable(bool editable)
    {
        // Overwrites every module's lock. SetEditable(true) after ApplyLicense therefore also
        // unlocks modules the licence locked.
        foreach (ModuleBase m in modules)
            m.Locked = !editable;
    }

    /// <summary>does the configuration use Profibus (DP) modules</summary>
    public bool HasProfibus()
    {
        foreach (ModuleBase m in modules)
        {
            // Disabled modules count as well. The first module of a listed type returns true.
            switch (m.Type)
            {
                case DeviceType.DPM64:
                case DeviceType.OldDPMS:
                case DeviceType.DpmsDevice:
                case DeviceType.DpmsDig512:
                case DeviceType.DpmsGen:
                case DeviceType.DpmsS7Req:
                case DeviceType.DpmsS7ReqDig512:
                case DeviceType.FM458OnDPMS:
                case DeviceType.TDCOnDPMS:
                    return true;
            }
        }
        return false;
    }

    /// <summary>checks the enabled modules (each its own Validate) and that no two active signals share a
    /// name (expressions find signals by name); messages go to the context</summary>
    public bool Validate(ValidationContext context)
    {
        // ok is combined with &=, which always evaluates its right side, so every enabled module
        // is validated even after one fails.
        bool ok = true;
        Dictionary<string, SignalBase> names = new Dictionary<string, SignalBase>();
        foreach (ModuleBase m in modules)
        {
            // Signals of disabled modules are neither checked nor reserved, so they may reuse
            // names freely.
            if (!m.Enabled)
                continue;
            ok &= m.Validate(context, true);
            foreach (SignalLink link in m.Links)
                foreach (SignalBase s in link == null ? new SignalBase[0] : System.Linq.Enumerable.Concat<SignalBase>(link.Analog, link.Digital))
                {
                    // Null, inactive or unnamed signals take no part in the name check.
                    if (s == null || !s.Active || string.IsNullOrEmpty(s.Name))
                        continue;
                    // Names compare case-sensitively with the default comparer. The first signal
                    // keeps the name, and each later one is reported against it.
                    if (names.ContainsKey(s.Name))
                    {
                        // WriteMessage with Error also sets the context's HasErrors, which
                        // AddMessage would not.
                        context.WriteMessage(qualeliaMessageType.Error, s.IdString + " : name " + s.Name + " is used by " + names[s.Name].IdString + " too");
                        ok = false;
                    }
                    else
                        names[s.Name] = s;
                }
        }
        return ok;
    }

    /// <summary>writes a text listing of the modules and their active signals</summary>
    public void WriteIoConfigTxt(string fileName)
    {
        // An existing file is overwritten, and the using block closes it even when a write throws.
        using (StreamWriter w = new StreamWriter(fileName, false))
        {
            foreach (ModuleBase m in modules)
            {
                // Every module is listed, disabled ones too, but below it only active signals
                // appear.
                w.WriteLine("Module {0}\t{1}\t{2}\t{3}", m.ModuleNr, m.Type, m.Name, m.Enabled ? "enabled" : "disabled");
                foreach (SignalLink ml in m.Links)
                {
                    if (ml == null)
                        continue;
                    foreach (SignalBase s in ml.Analog)
                        if (s != null && s.Active)
                            w.WriteLine("\t{0}\t{1}\t{2}", s.IdString, s.Name, s.Unit);
                    foreach (SignalBase s in ml.Digital)
                        if (s != null && s.Active)
                            w.WriteLine("\t{0}\t{1}", s.IdString, s.Name);
                }
            }
        }
    }

    public void WriteIoConfigTxt()
    {
        // Writes to IoConfig.txt at the path ConfigLoader gives for configuration files.
        WriteIoConfigTxt(ConfigLoader.GetConfigFilePath("IoConfig.txt"));
    }

    // Licence ----------------------------------------------------------------
    /// <summary>keeps the dongle data and switches off the modules and interfaces it does not license</summary>
    public void ApplyLicense(DongleInfo dongleInfo)
    {
        // The dongle is stored even when null. A null dongle then disables and locks every module
        // and deactivates every interface's links.
        dongle = dongleInfo;
        foreach (ModuleBase m in modules)
        {
            if (dongleInfo == null || !dongleInfo.IsDeviceLicensed(m.Type))
            {
                // This only switches off. A licensed module is left as it was, so a module locked
                // earlier stays locked.
                m.Enabled = false;
                m.Locked = true;
            }
        }
        // Interfaces are not removed; their links are set inactive, keeping their modules
        // attached.
        foreach (InterfaceNode itf in Interfaces)
            if (dongleInfo == null || !dongleInfo.IsConnectionLicensed(itf.Id.Type))
                itf.SetLinksActive(false);
    }
}

/// <summary>channel data of a technostring</summary>
internal class TechnostringChannelData : FixedChannelData
{
    public TechnostringChannelData(string technostring)
        : base(technostring, false, 1)
    {
    }
}

internal partial class DiagnosableChannelData
{
    /// <summary>
    /// Needs a signal whose ModuleLink and module are set, since the timebase is taken from the
    /// owning module.
    /// </summary>
    public DiagnosableChannelData(SignalBase signal)
        : base(signal.IdString, signal.Digital, signal.ModuleLink.module.Timebase)
    {
        virtSignal = signal;
        // Every instance registers itself in References on construction.
        References.Add(this);
    }

    /// <summary>lists the signal's state under the given nodes; false when it cannot deliver</summary>
    public bool Diagnose(System.Windows.Forms.TreeNodeCollection nodes)
    {
        // Inactivity is reported before validity, so an inactive invalid signal shows "inactive"
        // without its error.
        string text = virtSignal.IdString + " " + virtSignal.Name;
        if (!virtSignal.Active)
            nodes.Add(text + ": inactive");
        else if (!virtSignal.Valid)
            nodes.Add(text + ": " + virtSignal.ErrorString);
        else
            return true;
        // A node is added only when the signal cannot deliver. An active, valid signal returns
        // true and adds nothing.
        return false;
    }
}
