/*
 * Wraps a native IO map whose fields are read at fixed byte offsets from MapPointer, and keeps one
 * process-wide table of named SettingEntry defaults that all instances share. The static
 * constructor fills that table. MergeSettings can then overlay other values, CloneSettings can
 * deep-copy it, and RegisterDriverService writes it into the service's registry key.
 * IsPortAvailable and GetVersionString draw on the record from GetVersionInfo, while GetPcLinkInfo
 * combines settings, the symbol directory and the firmware section, and DescribeMap renders the
 * map header and entry table as text. Dispose runs Release, which frees the UDP locks before
 * handing the map to Module1.UnmanageIoMap.
 */
#pragma warning disable 108
#pragma warning disable 114
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using qualelia.Capture;

/// <summary>
/// A managed wrapper around the native IOMap structure.
/// </summary>
public unsafe partial class IoMap : System.IDisposable
{
    /// <summary>
    /// Base of the native map. Every offset read below is relative to this pointer: entry count at
    /// 0, record size at 10, measuring time at 14, ticker time at 18 and entries from 48. It must
    /// point at live memory before any of those members run.
    /// </summary>
    public IoMapLayout* MapPointer;
    /// <summary>
    /// Per-card firmware flags; GetPcLinkInfo reads only indexes 0 to 3 of the five.
    /// </summary>
    public bool[] FirmwareLoaded = new bool[5];
    public static string LastMessage;
    private bool stateFlag;
    /// <summary>
    /// Raw handle that IsHandleValid compares against -1 and GetNativeHandle returns as is.
    /// </summary>
    private void* nativeHandle;
    private bool activeFlag;
    private DeviceRecord cachedRecord;
    private long counter;
    private int firstCount;
    private int secondCount;
    /// <summary>
    /// Object handed to the ScopeGuard in IsPortAvailable for the span of the version lookup.
    /// </summary>
    private object syncRoot;
    /// <summary>
    /// Shared by all instances and created once by the static constructor. GetSetting and
    /// GetSettings hand out live references into it, so changes made through them are seen
    /// everywhere.
    /// </summary>
    private static Hashtable settings;

    /// <summary>
    /// Order matters here: FreeUdpLocks(true) runs first, and only then does the map pointer go to
    /// Module1.UnmanageIoMap. Only Dispose2(true) reaches this method.
    /// </summary>
    private void Release()
    {
        FreeUdpLocks(true);
        Module1.UnmanageIoMap(MapPointer);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsHandleValid()
    {
        bool flag;
        // Any handle other than -1 counts as valid; the flag-to-byte-to-bool steps below just pass
        // that comparison through.
        if (new IntPtr(nativeHandle) != new IntPtr(-1))
        {
            flag = true;
        }
        else
        {
            flag = false;
        }
        byte num = flag ? ((byte) 1) : ((byte) 0);
        return num != 0;
    }

    /// <summary>
    /// Splits the version into hundreds and remainder, each shown with two digits: 1234 gives
    /// "12.34". With no record, the fixed fallback 8610 gives "86.10".
    /// </summary>
    public string GetVersionString()
    {
        int version;
        DeviceRecord iocompleteVersion = null;
        iocompleteVersion = GetVersionInfo();
        if (iocompleteVersion == null)
        {
            version = 8610;
        }
        else
        {
            version = (int) iocompleteVersion.Version;
        }
        // Integer division and modulo do the split. d2 is only a minimum width, so 12345 prints
        // "123.45".
        return string.Format("{0}.{1}", (version / 100).ToString("d2"), (version % 100).ToString("d2"));
    }

    public long Counter
    {
        get
        {
            return this.counter;
        }
    }

    /// <summary>
    /// Reads the 32-bit int at byte offset 10, the same field DescribeMap prints as recordSize
    /// (there read as unsigned).
    /// </summary>
    public unsafe int RecordSize
    {
        get
        {
            return *((int*) ((byte*) MapPointer + 10));
        }
    }

    /// <summary>
    /// Reads the int at byte offset 14 and multiplies it by 10. DescribeMap prints the same field
    /// divided by 1000 as ms, so a stored 500 is 5000 here and 0.5 there.
    /// </summary>
    public unsafe int MeasuringTime
    {
        get
        {
            return *((int*) ((byte*) MapPointer + 14)) * 10;
        }
    }

    /// <summary>
    /// This accessor and the six after it forward straight to Module1 and use neither MapPointer
    /// nor any instance field.
    /// </summary>
    public unsafe ConfigTable* GetConfigTable()
    {
        return Module1.OntGetFdaV36Manual();
    }

    public unsafe ChannelTable* GetChannelTable()
    {
        return Module1.OntGetFobfPciManual();
    }

    public unsafe byte* GetStatusBuffer()
    {
        return Module1.OntGetL2bPciManual();
    }

    public unsafe byte* GetInputBuffer()
    {
        return Module1.OntGetRe2Manual();
    }

    public unsafe byte* GetOutputBuffer()
    {
        return Module1.OntGetPcLinkManual();
    }

    public unsafe DescriptorTable* GetDescriptorTable()
    {
        return Module1.OntGetCiplinkSnmpManual();
    }

    public unsafe byte* GetFlagBuffer()
    {
        return Module1.OntGetFreewareManual();
    }

    /// <summary>
    /// index selects a group of slots. FOBF_PCI checks four slots starting at index*4, and L2B_PCI
    /// checks two starting at index*2. The result is false when there is no version record or for
    /// any other connection type.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsPortAvailable(ConnectionType sensorType, int index)
    {
        DeviceRecord iocompleteVersion;
        ScopeGuard fh;
        bool flag = false;

        iocompleteVersion = null;
        // The guard is disposed in the finally block, so it is released on every return path,
        // including the early false returns.
        fh = new ScopeGuard(syncRoot);
        try
        {
            iocompleteVersion = GetVersionInfo();
            if (iocompleteVersion == null)
            {
                return false;
            }

            switch (sensorType)
            {
                case ConnectionType.FOBF_PCI:
                {
                    flag = true;
                    for (int fbfindex = 0; fbfindex < 4; fbfindex++)
                    {
                        // A slot blocks the port when its Guid is 1 while its Salt is 0. For
                        // example, index 1 checks slots 4 to 7, and the first such slot ends the
                        // loop with false.
                        if (iocompleteVersion.Guid[index*4 + fbfindex] == 1 && iocompleteVersion.Salt[index*4 + fbfindex] == 0)
                        {
                            flag = false;
                            break;
                        }
                    }
                    break;
                }

                case ConnectionType.L2B_PCI:
                {
                    flag = true;
                    for (int l2bindex = 0; l2bindex < 2; l2bindex++)
                    {
                        // Same rule over two slots, using Extra and Checksum: index 2 checks slots
                        // 4 and 5.
                        if (iocompleteVersion.Extra[index*2 + l2bindex] == 1 && iocompleteVersion.Checksum[index*2 + l2bindex] == 0)
                        {
                            flag = false;
                            break;
                        }
                    }
                    break;
                }

                default:
                {
                    return false;
                }
            }
            return flag;
        }
        finally
        {
            fh.Dispose();
        }
    }

    /// <summary>
    /// Writes under HKEY_LOCAL_MACHINE, so the process needs rights to create those keys. Any
    /// exception, from the registry or from a setting, reaches the caller unchanged.
    /// </summary>
    public static void RegisterDriverService()
    {
        Microsoft.Win32.RegistryKey registryKey;
        Microsoft.Win32.RegistryKey eventlogRegKey = null;
        IDictionaryEnumerator hn = null;
        SettingEntry ikeyvalue = null;
        string username;
        try
        {
            // The event log source key is written and closed before the service key is opened.
            eventlogRegKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Services\\EventLog\\System\\PdaDrv");
            eventlogRegKey.SetValue("TypesSupported", 7);
            eventlogRegKey.SetValue("EventMessageFile", Environment.ExpandEnvironmentVariables("%SystemRoot%\\System32\\Drivers\\PdaDrv.sys"));
            eventlogRegKey.Close();
            registryKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Services\\PdaDrv");
            if (registryKey != null)
            {
                registryKey.SetValue("Type", 1);
                registryKey.SetValue("ErrorControl", 1);
                registryKey.SetValue("Group", "Extended base");
                // Every entry in the shared table becomes a value of the service key, in hashtable
                // enumeration order.
                hn = settings.GetEnumerator();
                while (hn.MoveNext())
                {
                    ikeyvalue = (SettingEntry)hn.Value;
                    // Numeric entries store their value; all others store str under their own
                    // name.
                    if (ikeyvalue.numeric)
                    {
                        registryKey.SetValue(ikeyvalue.name, ikeyvalue.value);
                    }
                    else
                    {
                        registryKey.SetValue(ikeyvalue.name, ikeyvalue.str);
                        if (ikeyvalue.data != null)
                        {
                            // A byte payload is stored under the name minus its last four
                            // characters, so "GENUDPPortList_str" also writes its buffer as
                            // "GENUDPPortList". A data-bearing name shorter than four characters
                            // would make Substring throw.
                            username = ikeyvalue.name.Substring(0, ikeyvalue.name.Length - 4);
                            registryKey.SetValue(username, ikeyvalue.data);
                        }
                    }
                }
                registryKey.Close();
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// The Hashtable indexer returns null for an unknown key, so a miss gives null rather than an
    /// exception. A hit returns the live entry, not a copy.
    /// </summary>
    public static SettingEntry GetSetting(string k)
    {
        return (SettingEntry)settings[k];
    }

    /// <summary>
    /// Each incoming entry is looked up by its name field, not by its table key. A new name adds
    /// the incoming object itself. An existing entry gets value, str and data copied over but keeps
    /// its own name and numeric flag.
    /// </summary>
    public static void MergeSettings(Hashtable hDefault)
    {
        SettingEntry hdef, key = null;
        IDictionaryEnumerator hn = null;

        hdef = null;
        key = null;
        hn = hDefault.GetEnumerator();
        while (hn.MoveNext())
        {
            hdef = (SettingEntry)hn.Value;
            key = IoMap.GetSetting(hdef.name);
            if (key == null)
            {
                settings.Add(hdef.name, hdef);
            }
            else
            {
                key.value = hdef.value;
                key.str = hdef.str;
                key.data = hdef.data;
            }
        }
    }

    public static Hashtable GetSettings()
    {
        return settings;
    }

    /// <summary>
    /// Round-trips the table through BinaryFormatter in memory, so the copy shares no entry objects
    /// with the original. Every entry type must be serializable, or Serialize throws.
    /// </summary>
    public static Hashtable CloneSettings()
    {
        Hashtable hashs;
        MemoryStream memoryStream = null;
        BinaryFormatter binaryFormatter = null;
        Hashtable hashDeepCopy = null;

        memoryStream = new MemoryStream();
        binaryFormatter = new BinaryFormatter();
        binaryFormatter.Serialize(memoryStream, settings);
        memoryStream.Flush();
        // The rewind is needed so Deserialize reads from the start of what was just written.
        memoryStream.Position = 0;
        hashDeepCopy = (Hashtable)binaryFormatter.Deserialize(memoryStream);
        hashs = hashDeepCopy;
        return hashs;
    }

    /// <summary>
    /// Returns cachedRecord when it is set; otherwise returns whatever ReadVersionRecord gives,
    /// which callers here check for null.
    /// </summary>
    public DeviceRecord GetVersionInfo()
    {
        DeviceRecord versionRecord;

        if (cachedRecord != null)
        {
            versionRecord = cachedRecord;
        }
        else
        {
            versionRecord = ReadVersionRecord();
        }
        return versionRecord;
    }

    /// <summary>
    /// Only cards 0 to 3 are accepted; any other number returns null before anything is built.
    /// </summary>
    public unsafe ConfigEntry GetPcLinkInfo(int card)
    {
        ConfigEntry cardInfos = null;
        int i;
        FirmwareSection* firmwareSection;
        string path = null;

        if (card < 0 || card >= 4)
        {
            return null;
        }
        cardInfos = new ConfigEntry();
        cardInfos.IsEnabled = FirmwareLoaded[card];
        if (cardInfos.IsEnabled)
        {
            // The title is the configured firmware file name, looked up as "PCLink_FW" plus the
            // card number; the defaults give "renet.ss3". That key has to be present in the table.
            cardInfos.Title = GetSetting("PCLink_FW" + card.ToString()).str;
        }
        else
        {
            cardInfos.Title = Localizer.GetString("strNotLoaded");
        }

        path = ConfigLoader.GetSymbolPath("PcLink");
        if (Directory.Exists(path))
        {
            // Lists the *.ss3 files and keeps only their file names. A missing directory gives an
            // empty array rather than null.
            cardInfos.Tags = Directory.GetFiles(path, "*.ss3");
            for (i = 0; i < cardInfos.Tags.Length; i++)
            {
                cardInfos.Tags[i] = Path.GetFileName(cardInfos.Tags[i]);
            }
        }
        else
        {
            cardInfos.Tags = new string[0];
        }
        // The version fields are filled only when a firmware section exists; otherwise they keep
        // ConfigEntry's defaults.
        firmwareSection = (FirmwareSection*) GetFirmwareSection(card);
        if (firmwareSection != null)
        {
            // These casts narrow the values. A short 0x0105 at offset 24 becomes Major 5, keeping
            // only the low byte. Minor comes the same way from offset 40, and Patch is the 16-bit
            // word at 58 reinterpreted as signed.
            cardInfos.Major = (sbyte) (*((short*) ((byte*) firmwareSection + 24)));
            cardInfos.Minor = (sbyte) (*((ushort*) ((byte*) firmwareSection + 40)));
            cardInfos.Patch = (short) (*((ushort*) ((byte*) firmwareSection + 58)));
        }
        return cardInfos;
    }

    /// <summary>
    /// Builds a text table: a header from fixed offsets, then one row per entry. The entry count is
    /// read as a 16-bit value at offset 0.
    /// </summary>
    public unsafe string DescribeMap()
    {
        object[] formatArgs = null;
        int i;
        StringBuilder text = null;

        // One ten-slot array serves both the header (slots 0 to 3) and every row. Each row
        // overwrites all ten slots before it is formatted.
        formatArgs = new object[10];
        text = new StringBuilder();

        string dmaText;
        string asyncText;
        uint entriesInMeasuringTime;
        uint skipFactorSample;
        uint skipFactorInterrupt;
        byte bit;
        ushort copyLength;
        uint offset;
        ushort region;
        int entry;
        double tickerTime;
        double measuringTime;
        uint recordSize;
        formatArgs[0] = (*((short*) ((void*) (this.MapPointer)))).ToString();
        recordSize = *((uint*) ((byte*) MapPointer + 10));
        formatArgs[1] = recordSize.ToString();
        // Stored values are divided by 1000 and labelled ms, so 2500 prints as 2.5.
        measuringTime = *((uint*) ((byte*) MapPointer + 14))/1000d;
        formatArgs[2] = measuringTime.ToString("g");
        tickerTime = (*((uint*) ((byte*) MapPointer + 18)))/1000d;
        formatArgs[3] = tickerTime.ToString("g");
        text.Append("IOMap printout\r\n********************************************\r\n");
        text.AppendFormat("entries = {0}\trecordSize = {1}\tmeasuring time = {2}ms\ttickertime = {3}ms\r\n", formatArgs);
        text.Append("Entry  Region  Offset      CopyLength  Bit  SkipFactorInterrupt  SkipFactorSample  EntriesInMeasuringTime  Async  DMA\r\n");
        // The count is reread on each pass; zero or a negative count gives a header with no rows.
        for (i = 0; i < *((short*) ((void*) (this.MapPointer))); i++)
        {
            entry = i;
            formatArgs[0] = entry.ToString();
            // Entries sit 30 bytes apart starting at byte 48, so entry 2 starts at 108. Within an
            // entry: region at +0, offset at +2, copy length at +6, bit at +8, the two skip
            // factors at +10 and +14, and entries in measuring time at +18.
            region = *((ushort*) ((byte*) MapPointer + 48 + entry*30));
            formatArgs[1] = region.ToString();
            offset = (*((uint*) ((byte*) MapPointer + 48 + entry*30 + 2)));
            // Printed as eight uppercase hex digits after the literal 0x in the row format.
            formatArgs[2] = offset.ToString("X8");
            copyLength = *((ushort*) ((byte*) MapPointer + 48 + entry*30 + 6));
            formatArgs[3] = copyLength.ToString();
            bit = *((byte*) MapPointer + 48 + entry*30 + 8);
            formatArgs[4] = bit.ToString();
            skipFactorInterrupt = (*((uint*) ((byte*) MapPointer + 48 + entry*30 + 10)));
            formatArgs[5] = skipFactorInterrupt.ToString();
            skipFactorSample = (*((uint*) ((byte*) MapPointer + 48 + entry*30 + 14)));
            formatArgs[6] = skipFactorSample.ToString();
            entriesInMeasuringTime = (*((uint*) ((byte*) MapPointer + 48 + entry*30 + 18)));
            formatArgs[7] = entriesInMeasuringTime.ToString();
            // The 32-bit flags at +22 and +26 print as 1 for any nonzero value and 0 otherwise.
            if (*((int*) ((byte*) MapPointer + 48 + entry*30 + 22)) != 0)
            {
                asyncText = "1";
            }
            else
            {
                asyncText = "0";
            }
            formatArgs[8] = asyncText;
            if (*((int*) ((byte*) MapPointer + 48 + entry*30 + 26)) != 0)
            {
                dmaText = "1";
            }
            else
            {
                dmaText = "0";
            }
            formatArgs[9] = dmaText;
            text.AppendFormat("{0,-5}  {1,-6}  0x{2}  {3, -10}  {4,-3}  {5,-19}  {6, -16}  {7, -22}  {8, -5}  {9}\r\n", formatArgs);
        }
        text.Append("********************************************\r\n");
        return text.ToString();
    }

    public unsafe void* GetNativeHandle()
    {
        return nativeHandle;
    }

    /// <summary>
    /// Wraps 64 consecutive 86-byte records, so deviceList must span 64 × 86 = 5504 bytes.
    /// </summary>
    private unsafe NativeSummary[] CreateSummaries(NativeHeader* deviceList)
    {
        int i;
        NativeSummary[] summaries = null;
        summaries = new NativeSummary[64];
        for (i = 0; i < 64; i++)
        {
            summaries[i] = new NativeSummary((byte*)deviceList + i * 86);
        }
        return summaries;
    }

    /// <summary>
    /// Builds the defaults table once per process. Hashtable.Add throws on a repeated key, so each
    /// name may appear only once. LoadDriverKeys and ClearLastMessage run only after every default
    /// is in place.
    /// </summary>
    static IoMap()
    {
        byte[] tcpPorts;
        byte[] buf = null;
        tcpPorts = null;
        settings = new Hashtable(150);
        settings.Add("Start", new SettingEntry("Start", 3));
        settings.Add("Int_Vector", new SettingEntry("Int_Vector", 5));
        settings.Add("Int_InterfaceType", new SettingEntry("Int_InterfaceType", 5));
        settings.Add("PCIInterruptSlotNr", new SettingEntry("PCIInterruptSlotNr", 0));
        settings.Add("PCIInterruptBusNr", new SettingEntry("PCIInterruptBusNr", 1));
        settings.Add("TickerTime", new SettingEntry("TickerTime", 1000));
        settings.Add("InterruptBufferSize", new SettingEntry("InterruptBufferSize", 20));
        settings.Add("FOBFPCI0IntMode", new SettingEntry("FOBFPCI0IntMode", 1));
        settings.Add("FOBFPCI1IntMode", new SettingEntry("FOBFPCI1IntMode", 3));
        settings.Add("FOBFPCI2IntMode", new SettingEntry("FOBFPCI2IntMode", 3));
        settings.Add("FOBFPCI3IntMode", new SettingEntry("FOBFPCI3IntMode", 3));
        settings.Add("FOBFPCI0_InUse", new SettingEntry("FOBFPCI0_InUse", 1));
        settings.Add("FOBFPCI1_InUse", new SettingEntry("FOBFPCI1_InUse", 1));
        settings.Add("FOBFPCI2_InUse", new SettingEntry("FOBFPCI2_InUse", 1));
        settings.Add("FOBFPCI3_InUse", new SettingEntry("FOBFPCI3_InUse", 1));
        settings.Add("FOBFPCI0SyncMode", new SettingEntry("FOBFPCI0SyncMode", 0));
        settings.Add("FOBFPCI1SyncMode", new SettingEntry("FOBFPCI1SyncMode", 0));
        settings.Add("FOBFPCI2SyncMode", new SettingEntry("FOBFPCI2SyncMode", 0));
        settings.Add("FOBFPCI3SyncMode", new SettingEntry("FOBFPCI3SyncMode", 0));
        settings.Add("FOBMPCICollectDataAsync", new SettingEntry("FOBMPCICollectDataAsync", 0));
        settings.Add("FOBFPCIBUFCollectDataAsync", new SettingEntry("FOBFPCIBUFCollectDataAsync", 0));
        settings.Add("L2BPCI0IntMode", new SettingEntry("L2BPCI0IntMode", 3));
        settings.Add("L2BPCI1IntMode", new SettingEntry("L2BPCI1IntMode", 3));
        settings.Add("L2BPCI2IntMode", new SettingEntry("L2BPCI2IntMode", 3));
        settings.Add("L2BPCI3IntMode", new SettingEntry("L2BPCI3IntMode", 3));
        settings.Add("L2BPCI0_InUse", new SettingEntry("L2BPCI0_InUse", 1));
        settings.Add("L2BPCI1_InUse", new SettingEntry("L2BPCI1_InUse", 1));
        settings.Add("L2BPCI2_InUse", new SettingEntry("L2BPCI2_InUse", 1));
        settings.Add("L2BPCI3_InUse", new SettingEntry("L2BPCI3_InUse", 1));
        settings.Add("FOBTDC0IntMode", new SettingEntry("FOBTDC0IntMode", 3));
        settings.Add("FOBTDC1IntMode", new SettingEntry("FOBTDC1IntMode", 3));
        settings.Add("FOBTDC2IntMode", new SettingEntry("FOBTDC2IntMode", 3));
        settings.Add("FOBTDC3IntMode", new SettingEntry("FOBTDC3IntMode", 3));
        settings.Add("FOBTDC0_InUse", new SettingEntry("FOBTDC0_InUse", 1));
        settings.Add("FOBTDC1_InUse", new SettingEntry("FOBTDC1_InUse", 1));
        settings.Add("FOBTDC2_InUse", new SettingEntry("FOBTDC2_InUse", 1));
        settings.Add("FOBTDC3_InUse", new SettingEntry("FOBTDC3_InUse", 1));
        settings.Add("FOBSDPCI0IntMode", new SettingEntry("FOBSDPCI0IntMode", 3));
        settings.Add("FOBSDPCI1IntMode", new SettingEntry("FOBSDPCI1IntMode", 3));
        settings.Add("FOBSDPCI2IntMode", new SettingEntry("FOBSDPCI2IntMode", 3));
        settings.Add("FOBSDPCI3IntMode", new SettingEntry("FOBSDPCI3IntMode", 3));
        settings.Add("FOBSDPCI0_InUse", new SettingEntry("FOBSDPCI0_InUse", 1));
        settings.Add("FOBSDPCI1_InUse", new SettingEntry("FOBSDPCI1_InUse", 1));
        settings.Add("FOBSDPCI2_InUse", new SettingEntry("FOBSDPCI2_InUse", 1));
        settings.Add("FOBSDPCI3_InUse", new SettingEntry("FOBSDPCI3_InUse", 1));
        settings.Add("CS22_BgtName", new SettingEntry("CS22_BgtName", "PDA001"));
        settings.Add("SDLite_AutoDisable", new SettingEntry("SDLite_AutoDisable", 0));
        settings.Add("TDC_BgtName", new SettingEntry("TDC_BgtName", "PDA001"));
        settings.Add("TDCLite_AutoDisable", new SettingEntry("TDCLite_AutoDisable", 0));
        settings.Add("RM_MaxLen", new SettingEntry("RM_MaxLen", 0x8000000));
        settings.Add("RM_InUse", new SettingEntry("RM_InUse", 1));
        settings.Add("RM_InUse1", new SettingEntry("RM_InUse1", 1));
        settings.Add("RM_InUse2", new SettingEntry("RM_InUse2", 1));
        settings.Add("RM_InUse3", new SettingEntry("RM_InUse3", 1));
        settings.Add("RM_EnableStatusLed0", new SettingEntry("RM_EnableStatusLed0", 1));
        settings.Add("RM_EnableStatusLed1", new SettingEntry("RM_EnableStatusLed1", 1));
        settings.Add("RM_EnableStatusLed2", new SettingEntry("RM_EnableStatusLed2", 1));
        settings.Add("RM_EnableStatusLed3", new SettingEntry("RM_EnableStatusLed3", 1));
        settings.Add("PCMCIA_F", new SettingEntry("PCMCIA_F", 0));
        settings.Add("FOBF_AcqAddress", new SettingEntry("FOBF_AcqAddress", 0xd000));
        settings.Add("PCLink_InUse", new SettingEntry("PCLink_InUse", 1));
        settings.Add("PCLink_InUse1", new SettingEntry("PCLink_InUse1", 1));
        settings.Add("PCLink_InUse2", new SettingEntry("PCLink_InUse2", 1));
        settings.Add("PCLink_InUse3", new SettingEntry("PCLink_InUse3", 1));
        settings.Add("PCLink_FW0", new SettingEntry("PCLink_FW0", "renet.ss3"));
        settings.Add("PCLink_FW1", new SettingEntry("PCLink_FW1", "renet.ss3"));
        settings.Add("PCLink_FW2", new SettingEntry("PCLink_FW2", "renet.ss3"));
        settings.Add("PCLink_FW3", new SettingEntry("PCLink_FW3", "renet.ss3"));
        settings.Add("TCPAliveTime", new SettingEntry("TCPAliveTime", 10));
        settings.Add("TCPClearOnDisconnect", new SettingEntry("TCPClearOnDisconnect", 0));
        settings.Add("ModbusResponse", new SettingEntry("ModbusResponse", 0));
        settings.Add("ModbusDigSwapping", new SettingEntry("ModbusDigSwapping", 0));
        settings.Add("ModbusByteSwapping", new SettingEntry("ModbusByteSwapping", 1));
        settings.Add("ModbusFloatSwapOnWord", new SettingEntry("ModbusFloatSwapOnWord", 0));
        settings.Add("TCPIPModbus", new SettingEntry("TCPIPModbus", 0));
        settings.Add("TCPIPSISTEAM_BUS", new SettingEntry("TCPIPSISTEAM_BUS", 0));
        settings.Add("QualeliaLogicPortListen", new SettingEntry("QualeliaLogicPortListen", 0x9c40));
        settings.Add("TCPIPQualeliaLogic", new SettingEntry("TCPIPQualeliaLogic", 0));
        settings.Add("TCPIPVIP", new SettingEntry("TCPIPVIP", 0));
        settings.Add("RawEther", new SettingEntry("RawEther", 0));
        settings.Add("RE0_Active", new SettingEntry("RE0_Active", 0));
        settings.Add("RE1_Active", new SettingEntry("RE1_Active", 0));
        settings.Add("RE2_Active", new SettingEntry("RE2_Active", 0));
        settings.Add("RE3_Active", new SettingEntry("RE3_Active", 0));
        settings.Add("RE0_MulticastAddress", new SettingEntry("RE0_MulticastAddress", "010101010101"));
        settings.Add("RE1_MulticastAddress", new SettingEntry("RE1_MulticastAddress", "010101010102"));
        settings.Add("RE2_MulticastAddress", new SettingEntry("RE2_MulticastAddress", "010101010103"));
        settings.Add("RE3_MulticastAddress", new SettingEntry("RE3_MulticastAddress", "010101010104"));
        settings.Add("RE0_NdisAdapter", new SettingEntry("RE0_NdisAdapter", ""));
        settings.Add("RE1_NdisAdapter", new SettingEntry("RE1_NdisAdapter", ""));
        settings.Add("RE2_NdisAdapter", new SettingEntry("RE2_NdisAdapter", ""));
        settings.Add("RE3_NdisAdapter", new SettingEntry("RE3_NdisAdapter", ""));
        settings.Add("S7ResponseTimeout", new SettingEntry("S7ResponseTimeout", 10));
        settings.Add("EthernetIP", new SettingEntry("EthernetIP", 0));
        settings.Add("EIP_TTL", new SettingEntry("EIP_TTL", 1));
        settings.Add("EIP_BaseAddress", new SettingEntry("EIP_BaseAddress", 1684301024));
        settings.Add("EGD", new SettingEntry("EGD", 0));
        settings.Add("EGDPortListen", new SettingEntry("EGDPortListen", 0x4746));
        settings.Add("qualeliaCapture", new SettingEntry("qualeliaCapture", 0));

        // The capture port default comes from CaptureServerDefaults.PdaDataPortNr rather than a
        // literal.
        settings.Add("qualeliaCapturePortListen", new SettingEntry("qualeliaCapturePortListen", CaptureServerDefaults.PdaDataPortNr));

        settings.Add("qualeliaCaptureCAM", new SettingEntry("qualeliaCaptureCAM", 0));
        settings.Add("qualeliaCaptureCAMPortListen", new SettingEntry("qualeliaCaptureCAMPortListen", 0x23a1));
        settings.Add("GENUDP", new SettingEntry("GENUDP", 0));
        // A 128-byte buffer. The loop fills only the first 16 bytes, as eight two-byte pairs, and
        // the rest stay zero. For example, port 3 writes 0x95 then 0x13 at bytes 6 and 7.
        buf = new byte[128];
        for (int port = 0; port < 8; port++)
        {
            buf[port * 2] = (byte) (0x92 + port);
            buf[port * 2 + 1] = 0x13;
        }
        // This entry carries both a display string and the byte buffer. RegisterDriverService
        // writes the buffer under the name without its "_str" suffix.
        settings.Add("GENUDPPortList_str", new SettingEntry("GENUDPPortList_str", "5010-5017", buf));
        settings.Add("S7TCPIP", new SettingEntry("S7TCPIP", 0));
        settings.Add("S7TCPIPPortListen", new SettingEntry("S7TCPIPPortListen", 0x104a));
        settings.Add("GCOM", new SettingEntry("GCOM", 0));
        settings.Add("GCOM0_Active", new SettingEntry("GCOM0_Active", 0));
        settings.Add("GCOM1_Active", new SettingEntry("GCOM1_Active", 0));
        settings.Add("GCOM2_Active", new SettingEntry("GCOM2_Active", 0));
        settings.Add("GCOM3_Active", new SettingEntry("GCOM3_Active", 0));
        settings.Add("GCOM0_NdisAdapter", new SettingEntry("GCOM0_NdisAdapter", ""));
        settings.Add("GCOM1_NdisAdapter", new SettingEntry("GCOM1_NdisAdapter", ""));
        settings.Add("GCOM2_NdisAdapter", new SettingEntry("GCOM2_NdisAdapter", ""));
        settings.Add("GCOM3_NdisAdapter", new SettingEntry("GCOM3_NdisAdapter", ""));
        settings.Add("GCOM0_Mode", new SettingEntry("GCOM0_Mode", 0));
        settings.Add("GCOM1_Mode", new SettingEntry("GCOM1_Mode", 0));
        settings.Add("GCOM2_Mode", new SettingEntry("GCOM2_Mode", 0));
        settings.Add("GCOM3_Mode", new SettingEntry("GCOM3_Mode", 0));
        settings.Add("GCOM0_NetID", new SettingEntry("GCOM0_NetID", 11));
        settings.Add("GCOM1_NetID", new SettingEntry("GCOM1_NetID", 11));
        settings.Add("GCOM2_NetID", new SettingEntry("GCOM2_NetID", 11));
        settings.Add("GCOM3_NetID", new SettingEntry("GCOM3_NetID", 11));
        settings.Add("GCOM0_MasterNodeID", new SettingEntry("GCOM0_MasterNodeID", 11));
        settings.Add("GCOM1_MasterNodeID", new SettingEntry("GCOM1_MasterNodeID", 11));
        settings.Add("GCOM2_MasterNodeID", new SettingEntry("GCOM2_MasterNodeID", 11));
        settings.Add("GCOM3_MasterNodeID", new SettingEntry("GCOM3_MasterNodeID", 11));
        settings.Add("GCOM0_LoggerNodeID", new SettingEntry("GCOM0_LoggerNodeID", 12));
        settings.Add("GCOM1_LoggerNodeID", new SettingEntry("GCOM1_LoggerNodeID", 12));
        settings.Add("GCOM2_LoggerNodeID", new SettingEntry("GCOM2_LoggerNodeID", 12));
        settings.Add("GCOM3_LoggerNodeID", new SettingEntry("GCOM3_LoggerNodeID", 12));
        settings.Add("ANX_DCSNET", new SettingEntry("ANX_DCSNET", 0));
        settings.Add("ANX_DCSNETPortListen", new SettingEntry("ANX_DCSNETPortListen", 0xbb30));
        settings.Add("GENTCP", new SettingEntry("GENTCP", 0));
        // Same construction as the UDP list, but in a separate buffer so the two entries share no
        // array.
        tcpPorts = new byte[128];
        for (int port = 0; port < 8; port++)
        {
            tcpPorts[port * 2] = (byte) (0x92 + port);
            tcpPorts[port * 2 + 1] = 0x13;
        }
        settings.Add("GENTCPPortList_str", new SettingEntry("GENTCPPortList_str", "5010-5017", tcpPorts));
        settings.Add("FOBD0_InUse", new SettingEntry("FOBD0_InUse", 1));
        settings.Add("FOBD1_InUse", new SettingEntry("FOBD1_InUse", 1));
        settings.Add("FOBD2_InUse", new SettingEntry("FOBD2_InUse", 1));
        settings.Add("FOBD3_InUse", new SettingEntry("FOBD3_InUse", 1));
        settings.Add("FOBD4_InUse", new SettingEntry("FOBD4_InUse", 1));
        settings.Add("FOBD5_InUse", new SettingEntry("FOBD5_InUse", 1));
        settings.Add("FOBD6_InUse", new SettingEntry("FOBD6_InUse", 1));
        settings.Add("FOBD7_InUse", new SettingEntry("FOBD7_InUse", 1));
        settings.Add("FOBD0IntMode", new SettingEntry("FOBD0IntMode", 3));
        settings.Add("FOBD1IntMode", new SettingEntry("FOBD1IntMode", 3));
        settings.Add("FOBD2IntMode", new SettingEntry("FOBD2IntMode", 3));
        settings.Add("FOBD3IntMode", new SettingEntry("FOBD3IntMode", 3));
        settings.Add("FOBD4IntMode", new SettingEntry("FOBD4IntMode", 1));
        settings.Add("FOBD5IntMode", new SettingEntry("FOBD5IntMode", 3));
        settings.Add("FOBD6IntMode", new SettingEntry("FOBD6IntMode", 3));
        settings.Add("FOBD7IntMode", new SettingEntry("FOBD7IntMode", 3));
        settings.Add("FOBD0_Watchdog", new SettingEntry("FOBD0_Watchdog", 0));
        settings.Add("FOBD1_Watchdog", new SettingEntry("FOBD1_Watchdog", 0));
        settings.Add("FOBD2_Watchdog", new SettingEntry("FOBD2_Watchdog", 0));
        settings.Add("FOBD3_Watchdog", new SettingEntry("FOBD3_Watchdog", 0));
        settings.Add("FOBD4_Watchdog", new SettingEntry("FOBD4_Watchdog", 0));
        settings.Add("FOBD5_Watchdog", new SettingEntry("FOBD5_Watchdog", 0));
        settings.Add("FOBD6_Watchdog", new SettingEntry("FOBD6_Watchdog", 0));
        settings.Add("FOBD7_Watchdog", new SettingEntry("FOBD7_Watchdog", 0));
        settings.Add("TDCTCPIP", new SettingEntry("TDCTCPIP", 0));
        settings.Add("TDCTCPIPPortListen", new SettingEntry("TDCTCPIPPortListen", 0x104b));
        LoadDriverKeys();
        ClearLastMessage();
    }

    #region IDisposable Members

    /// <summary>
    /// Only a true argument releases the native resources; false does nothing.
    /// </summary>
    protected virtual void Dispose2([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
        if (A_0)
        {
            this.Release();
        }
    }

    /// <summary>
    /// Release runs through Dispose2(true), and only then is finalization suppressed for this
    /// object.
    /// </summary>
    public void Dispose()
    {
        this.Dispose2(true);
        System.GC.SuppressFinalize(this);
    }
    #endregion
}
