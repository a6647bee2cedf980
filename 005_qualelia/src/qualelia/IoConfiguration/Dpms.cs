/*
 * Models a device of type OldDPMS as one primary link holding analog and digital signals, plus a
 * list of active slave numbers for each of two buses, a name string kept as the IP address, and an
 * auto-upload flag. The module timebase is always rounded to a multiple of the link timebase, so
 * any change to the link timebase re-runs the Timebase setter. The whole configuration is written
 * out as three semicolon-separated texts (active slaves, analog signals, digital signals) and read
 * back from them by matching loaders. The same settings also travel through XML save/load and
 * copy/paste. ActiveSlavesEditor lets the property grid edit a slave list through a shared modal
 * form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Xml;

using qualelia;
using qualelia.IoConfiguration;
using qualelia.Utility;


[Serializable]
public class DpmsModule : ModuleBase, IConfigurable, IConfigurable3, ISignalModule
{
    // upload DP station configuration
    private bool autoUpload = true;

    /// <summary>
    /// Step size for the module timebase; the Timebase setter rounds to a multiple of this value,
    /// so it must be set before Timebase is assigned.
    /// </summary>
    protected int linkTimebase;

    /// <summary>
    /// Free text. The setter turns null into an empty string, and the value is also used as the
    /// configuration name in CreateGinaConfigArgs.
    /// </summary>
    protected string ipAddress;

    // output slaves
    protected int[] activeSlaves0;
    // input slaves
    protected int[] activeSlaves1;

    /// <summary>
    /// linkTimebase is assigned before Timebase because the Timebase setter rounds against it.
    /// Assigning through the setter also clears useGlobalTimebase, so a new module starts with its
    /// own timebase of 10000 and empty slave lists.
    /// </summary>
    public DpmsModule(IoConfig config): base(config, DeviceType.OldDPMS)
    {
        linkTimebase = 10000;
        Timebase = linkTimebase;
        ipAddress = "dpms_0100";
        activeSlaves0 = new int[0];
        activeSlaves1 = new int[0];
        autoUpload = true;
    }

    #region Property overrides

    public override int Timebase
    {
        get
        {
            return timebase;
        }
        // Clamps the value to [linkTimebase, 10000000] and then snaps it to the nearest multiple
        // of linkTimebase, with ties going down. With linkTimebase 10000: 25000 gives low 20000
        // and high 30000, and the distances 5000 and 5000 tie, so 20000 is kept. 26000 gives
        // distances 6000 and 4000, so 30000 is kept.
        set
        {
            value = Math.Min(value, 10000000);
            value = Math.Max(value, linkTimebase);
            int low = Math.Max(linkTimebase, value / linkTimebase * linkTimebase);
            int high = (value / linkTimebase + 1) * linkTimebase;
            if (value - low <= high - value)
            {
                timebase = low;
            }
            else 
            {
                timebase = high;
            }
            // Any explicit timebase, including the re-rounding triggered by LinkTimebase, detaches
            // the module from the global timebase.
            useGlobalTimebase = false;
        }
    } //Timebase

    public override bool IsDeletable
    {
        get 
        {
            return true;
        }
    } //_Deleted

    [ValueName("FobFastModule.LinkMode")]
    [RefreshProperties(RefreshProperties.All)]
    public virtual MessageCycleTime LinkMode
    {
        get
        {
            // Always the same fixed cycle time, so the minimum applied in LinkTimebase depends
            // only on this constant.
            return MessageCycleTime.Msg18_800usec;
        }
        set
        {
        }
    }

    [ValueName("FobFastModule.LinkTimebase")]
    [RefreshProperties(RefreshProperties.All)]
    public virtual int LinkTimebase
    {
        get
        {
            return linkTimebase;
        }
        // An unchanged value returns early, so the timebase is not re-rounded and the
        // configuration is not marked changed. A new value is raised to at least the minimum
        // interval for LinkMode.
        set
        {
            if (value == linkTimebase)
                return;  // nothing has changed

            int min = FobFastTables.GetFastModeInterval(LinkMode);
            // local value change
            linkTimebase = Math.Max(value, min);

            // Re-assigning the current timebase makes the Timebase setter round it to a multiple
            // of the new linkTimebase, which is why linkTimebase is updated first.
            Timebase = timebase; // call overridden method after changed

            config.ConfigurationXDocumentChanged(false);
        }
    }

    [ValueName("FobFastModule.NrAnalogSignals")]
    public virtual int NrAnalogSignals
    {
        get
        {
            return links[0].Analog.Length;
        }
        // The count is clamped to 0..512 (for example -5 becomes 0 and 600 becomes 512) before
        // link 0's analog array is resized and subscribers are notified.
        set
        {
                value = Math.Min(512, Math.Max(value, 0));
                ResizeAnalogSignals(0, value);
                NotifySubscribers();
        }
    }

    [ValueName("FobFastModule.NrDigitalSignals")]
    public virtual int NrDigitalSignals
    {
        get
        {
            return links[0].Digital.Length;
        }
        // Same clamping to 0..512 as NrAnalogSignals, applied to link 0's digital array.
        set
        {
                value = Math.Min(512, Math.Max(value, 0));
                ResizeDigitalSignals(0, value);
                NotifySubscribers();
        }
    }

    [ValueName("DPSnifferModule.IpAddress")]
    public string IpAddress
    {
        get
        {
            return ipAddress;
        }
        set
        {
            if (value == null)
                value = String.Empty;

            ipAddress = value;
        }
    }

    [ValueName("DPSnifferModule.ActiveSlaves0")]
    [Editor(typeof(ActiveSlavesEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string ActiveSlaves0
    {
        get
        {
            return FormatSlaves(activeSlaves0);
        }
        // The text is parsed with ParseSlaves. If it holds a non-numeric entry, the exception is
        // caught here and the previous slave array stays in place.
        set
        {
            try
            {
                activeSlaves0 = ParseSlaves(value);
            }
            catch (Exception)
            {
            }

        }
    }

    [ValueName("DPSnifferModule.ActiveSlaves1")]
    [Editor(typeof(ActiveSlavesEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string ActiveSlaves1
    {
        get
        {
            return FormatSlaves(activeSlaves1);
        }
        set
        {
            try
            {
                activeSlaves1 = ParseSlaves(value);
            }
            catch (Exception)
            {
            }
        }
    }

    [ValueName("DPSnifferModule.AutoUpload")]
    public bool AutoUpload
    {
        get
        {
            return autoUpload;
        }
        set
        {
            autoUpload = value;
        }
    }

    /// <summary>
    /// Starts from the base class's descriptors and adds IpAddress and AutoUpload, each wrapped
    /// with the current lock state. Everything collected so far is made visible. ActiveSlaves0 and
    /// ActiveSlaves1 are added only after that loop, so SetVisibility is not called on them.
    /// </summary>
    public override PropertyDescriptorCollection GetProperties(Attribute [] attributes)
    {
        PropertyDescriptor pd = null;
        PropertyDescriptorCollection pdc;
        PropertyDescriptorCollection pdcnew = null;
        pdc = null;

        pdcnew = TypeDescriptor.GetProperties(this, attributes, true);
        pdc = base.GetProperties(attributes);	// test of the base-class properties hide when needed

        pd = pdcnew["IpAddress"];
        pdc.Add(new LockedPropertyDescriptor(pd, bLocked));

        pd = pdcnew["AutoUpload"];
        pdc.Add(new LockedPropertyDescriptor(pd, bLocked));

        for(int i = 0; i < pdc.Count; i ++)
            ((LockedPropertyDescriptor)(pdc[i])).SetVisibility(true);

        pd = pdcnew["ActiveSlaves0"];
        pdc.Add(new LockedPropertyDescriptor(pd, bLocked));

        pd = pdcnew["ActiveSlaves1"];
        pdc.Add(new LockedPropertyDescriptor(pd, bLocked));

        return pdc;			
    } //GetProperties

    #endregion Property overrides


    #region other new methods

    #region helper methods
    /// <summary>
    /// Stores the given array reference as it is. Any bus number other than 0 or 1 is ignored.
    /// </summary>
    public void SetActiveSlaves(int busNr, int[] slaves)
    {
        if (busNr == 0)            
            activeSlaves0 = slaves;            
        if (busNr == 1)            
            activeSlaves1 = slaves;
    }

    /// <summary>
    /// Any bus number other than 0, for example 2 or -1, returns the bus-1 list.
    /// </summary>
    public int[] GetActiveSlaves(int busNr)
    {            
        if (busNr == 0)
            return activeSlaves0;            
        else
            return activeSlaves1;
    }

    /// <summary>
    /// Joins the numbers with commas and no spaces: [3,5,7] gives "3,5,7", and an empty array gives
    /// "".
    /// </summary>
    public static string FormatSlaves(int[] slaves)
    {
        StringBuilder text = new StringBuilder();
        for (int i = 0; i < slaves.Length; i++)
        {
            if (i == 0)
                text.AppendFormat("{0}", slaves[i].ToString());
            else
                text.AppendFormat(",{0}", slaves[i].ToString());
        }
        return text.ToString();
    } //FormatSlaves

    /// <summary>
    /// Inverse of FormatSlaves: "3,5,7" gives [3,5,7], and null or "" gives an empty array. An
    /// empty or non-numeric part such as the middle of "3,,5" makes int.Parse throw, while
    /// surrounding spaces ("3, 5") are accepted by int.Parse's default style.
    /// </summary>
    public static int[] ParseSlaves(string text)
    {
        if (text == null || text.Length == 0)
            return new int[0];

        string[] parts = text.Split(new char[] { ',' });
        int[] slaves = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
            slaves[i] = int.Parse(parts[i]);

        return slaves;
    } //ParseSlaves

    #endregion helper methods


    #region NewMethods

    /// <summary>
    /// Case-insensitive, so "address" and "BITNR" also count as address fields.
    /// </summary>
    public virtual bool IsAddressField(string fieldName)
    {
        return ((string.Compare(fieldName, "Address", true) == 0 || string.Compare(fieldName, "BitNr", true) == 0)? true : false);
    } //IsAddressField

    /// <summary>
    /// Renumbers the signals after curSignal in link 0 that share its SlaveNr, so that they follow
    /// on without gaps. The walk stops at the first signal with another SlaveNr or when the next
    /// position would leave the 0..243 byte range, which is also the range of the Address column
    /// editor.
    /// </summary>
    public virtual void AdjustFollowingAddresses(string fieldName, SignalBase curSignal)
    {
        AnalogSignal3[] analogs;
        DigitalSignal7[] digitals;

        AnalogSignal3 analog = null;
        DigitalSignal7 digital = null;

        analogs = null;
        digital = null;


        if (curSignal == null)
            return;

        if (curSignal.Digital)
        {
            // The casts rely on link 0 holding AnalogSignal3 and DigitalSignal7 arrays, which is
            // what CreateLinks creates.
            digitals = (DigitalSignal7[])links[0].Digital;

            int index = Array.IndexOf(digitals, curSignal);
            if (index < 0)
                return;

            digital = digitals[index];
            int bitNr = digital.BitNr;
            int nextAddress = digital.Address;
            for (int i = index + 1; i < digitals.Length; i++)
            {
                if (digitals[i].SlaveNr != digital.SlaveNr)
                    break;

                // Bits advance 0..7 and then wrap into the next byte. Starting from Address 10,
                // BitNr 6, the following signals get 10/7, 11/0 and 11/1.
                if (++bitNr >= 8)
                {
                    bitNr = 0;
                    nextAddress++;

                    if (nextAddress >= 244) // no space left 
                        break;
                }

                digitals[i].BitNr = bitNr;
                digitals[i].Address = nextAddress;
            }
        }
        else
        {
            analogs = (AnalogSignal3[])links[0].Analog;
            int index = Array.IndexOf(analogs, curSignal);
            if (index < 0)
                return;

            analog = analogs[index];
            int nextAddress = analog.Address;
            for (int i = index + 1; i < analogs.Length; i++)
            {
                if (analogs[i].SlaveNr != analog.SlaveNr)
                    break;

                // Each following address is the previous signal's address plus the increment for
                // the previous signal's type. The signal is only moved if its own type's increment
                // still fits below 244.
                nextAddress += SignalBase.Incr[(int)analog.Type];
                if (nextAddress > 244 - SignalBase.Incr[(int)analogs[i].Type])
                    break;

                analogs[i].Address = nextAddress;
                // The just-placed signal becomes the base, so the next step adds the increment for
                // this signal's type.
                analog = analogs[i]; // addressinncrease for next signal
            }
        }
    } //AdjustFollowingAddresses

    #endregion NewMethods


    #endregion other new methods


    #region overridden helper methods

    // These methods define the listview columns for the analog and digital signals

    public override ColumnDescriptor [] GetAnalogColumns(LinkDirection direction)
    {
        // Each column names a signal property, a header, an editor kind that bounds its input, and
        // a width fraction. The eleven fractions add up to exactly 1.00.
        ColumnDescriptor [] Parameters = new ColumnDescriptor[11];
        Parameters[0]= new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.21F);
        Parameters[1]= new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.07F);
        Parameters[2]= new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08F);
        Parameters[3]= new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08F);
        Parameters[4]= new ColumnDescriptor("BusNr", "BusNr", EditorKind.SpinEdit_0_1_1, 0.06F);
        Parameters[5] = new ColumnDescriptor("SlaveNr", "SlaveNr", EditorKind.SpinEdit_0_126_1, 0.07F);
        Parameters[6]= new ColumnDescriptor("DPDirection", "Dir", EditorKind.ComboDirection, 0.07F);
        Parameters[7] = new ColumnDescriptor("Address", "Address", EditorKind.SpinEdit_0_243_1, 0.08F);
        Parameters[8] = new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboAllRawDataTypeEdit, 0.12F);
        Parameters[9] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06F);
        Parameters[10] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.10F);

        return Parameters;
    } //GetAnalogColumns

    public override ColumnDescriptor [] GetDigitalColumns(LinkDirection direction)
    {
        // The eight digital column widths also add up to 1.00, with Name taking half. BitNr is
        // limited to 0..7, matching the wrap in AdjustFollowingAddresses.
        ColumnDescriptor [] Parameters = new ColumnDescriptor[8];
        Parameters[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.51F);
        Parameters[1] = new ColumnDescriptor("BusNr", "BusNr", EditorKind.SpinEdit_0_1_1, 0.06F);
        Parameters[2]= new ColumnDescriptor("SlaveNr", "SlaveNr", EditorKind.SpinEdit_0_126_1, 0.07F);
        Parameters[3]= new ColumnDescriptor("DPDirection", "Dir", EditorKind.ComboDigDirection, 0.07F);
        Parameters[4]= new ColumnDescriptor("Address", "Address", EditorKind.SpinEdit_0_243_1, 0.08F);
        Parameters[5]  = new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_7_1, 0.07F);
        Parameters[6] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06F);
        Parameters[7] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08F);

        return Parameters;
    } //GetDigitalColumns

    #endregion overridden helper methods


    #region GINA methods
    /// <summary>
    /// The three file names and the three file texts are paired by index. ApplyGinaConfigArgs
    /// expects the same order: active slaves, analog, digital.
    /// </summary>
    public GinaConfigArgs CreateGinaConfigArgs()
    {
        GinaConfigArgs args = null;
        string[] fileNames = null;

        string name = ipAddress;
        args = new GinaConfigArgs(0, name);

        fileNames = new string[] { "DPMS_active_slave.csv", "DPMS_analog.csv", "DPMS_digital.csv" };
        args.FileNames = fileNames;
        args.ConfigFiles = new string[] { CreateActiveSlavesFile(), CreateAnalogSignalsFile(), CreateDigitalSignalsFile() };

        return args;
    } //CreateGinaConfigArgs

    public void ApplyGinaConfigArgs(GinaConfigArgs args)
    {
        // Returns without changes unless both arrays exist and hold at least three entries. Any
        // entries beyond the third are ignored.
        if (args == null || args.FileNames == null || args.ConfigFiles == null)
            return;

        if (args.FileNames.Length < 3 || args.ConfigFiles.Length < 3)
            return;

        // Each loader replaces its own part of the configuration, so a failure in a later file
        // leaves the earlier ones already applied.
        LoadActiveSlavesFile(args.FileNames[0], args.ConfigFiles[0]);
        LoadAnalogSignalsFile(args.FileNames[1], args.ConfigFiles[1]);
        LoadDigitalSignalsFile(args.FileNames[2], args.ConfigFiles[2]);
    } //ApplyGinaConfigArgs

    #endregion GINA methods


    #region Copy&Paste methods

    /// <summary>
    /// The local activeSlaves0 and activeSlaves1 strings shadow the int-array fields. The slave
    /// lists are exchanged in their comma-separated text form.
    /// </summary>
    internal override void SerializeSettings(bool bCopy, SettingsSerializer pastedata)
    {
        base.SerializeSettings(bCopy, pastedata);

        string activeSlaves0 = null;
        string activeSlaves1 = null;

        pastedata.Exchange(bCopy, 56, ref ipAddress, this.ipAddress, 100);

        activeSlaves0 = ActiveSlaves0;
        activeSlaves1 = ActiveSlaves1;

        pastedata.Exchange(bCopy, 57, ref activeSlaves0, activeSlaves0, 200);
        pastedata.Exchange(bCopy, 58, ref activeSlaves1, activeSlaves1, 200);

        // In the bCopy branch the exchanged values are written back through the property setters.
        // The slave strings are therefore parsed into arrays, and the link timebase is clamped and
        // re-rounds the timebase. Otherwise linkTimebase is exchanged directly as a field.
        if (bCopy)
        {
            int value = linkTimebase;
            pastedata.Exchange(bCopy, 35, ref value, value, 0, int.MaxValue);
            LinkTimebase = value;   // set via the property so that the timebase is adjusted as well

            ActiveSlaves0 = activeSlaves0;
            ActiveSlaves1 = activeSlaves1;
        }
        else
        {
            pastedata.Exchange(bCopy, 35, ref linkTimebase, linkTimebase, 0, int.MaxValue);
        }
    } //SerializeSettings

    #endregion Copy&Paste methods


    /// <summary>
    /// Builds the only link, with 64 analog and 64 digital signals numbered by their index. The
    /// concrete AnalogSignal3[] and DigitalSignal7[] array types are what the later casts in this
    /// class expect.
    /// </summary>
    protected override void CreateLinks()
    {
        ModuleDescriptor link = new ModuleDescriptor(this, string.Empty, LinkDirection.Primary);
        int count = 64;
        ScaledSignal[] analogs = new AnalogSignal3[count];
        SignalBase[] digitals = new DigitalSignal7[count];

        for (int i = 0; i < count; i++)
        {
            analogs[i] = new AnalogSignal3(link, i);
            digitals[i] = new DigitalSignal7(link, i);
        }

        link.Analog = analogs;
        link.Digital = digitals;
        links = new ModuleDescriptor[] { link };
    } //CreateSignalLinks


    #region XML methods

    protected override XmlElement SaveToXml(XmlDocument doc, bool refxml, bool bHolding)
    {
        XmlElement el = null;

        // The base is always called with bHolding false, so when bHolding is set the AppendSME
        // data comes after this module's own elements.
        el = base.SaveToXml(doc, refxml, false);
        XmlHelper.AddElement(el, "IpAddress", ipAddress);
        XmlHelper.AddElement(el, "ActiveSlaves0", ActiveSlaves0);
        XmlHelper.AddElement(el, "ActiveSlaves1", ActiveSlaves1);

        XmlHelper.AddElement(el, "AutoUpload", autoUpload);

        if (bHolding)
        {
            AppendSME(doc, refxml, el);
        }

        return el;
    } //SaveToXml


    /// <summary>
    /// The values are applied through the properties, so a null IP address becomes empty and the
    /// slave strings are parsed into arrays. The current values are passed as the fallback for
    /// missing elements. The module's own fields are read before the base class loads.
    /// </summary>
    protected override void LoadFromXml(XmlNode n, int iFileVersion, bool refxml, bool bHolding)
    {
        IpAddress = XmlHelper.LoadElementString(n, "IpAddress", ipAddress);
        ActiveSlaves0 = XmlHelper.LoadElementString(n, "ActiveSlaves0", ActiveSlaves0);
        ActiveSlaves1 = XmlHelper.LoadElementString(n, "ActiveSlaves1", ActiveSlaves1);

        autoUpload = XmlHelper.LoadElementBool(n, "AutoUpload", autoUpload);

        base.LoadFromXml(n, iFileVersion, refxml, bHolding);
    } //LoadFromXml

    #endregion XML methods

    /// <summary>
    /// Produces "#" comment lines, then one ";bus;slave" line for each active slave, then "END".
    /// The leading ";" leaves field 0 empty so the bus lands in field 1, as LoadActiveSlavesFile
    /// reads it. For example, bus 0 [3,5] and bus 1 [7] give ";0;3", ";0;5", ";1;7".
    /// </summary>
    protected string CreateActiveSlavesFile()
    {
        #region Format String Building

        StringBuilder format = new StringBuilder();
        // ToString(3) writes only the first three version components (major.minor.build) into the
        // header.
        string version = this.GetType().Assembly.GetName().Version.ToString(3);
        format.Append("#Active slaves file generated by qualeliaPDA v" + version + "\r\n#\r\n");
        format.Append("#;Bus Nr.;Slave Adr.\r\n");
        for (int bus = 0; bus < 2; bus++)
        {
            int[] slaves = GetActiveSlaves(bus);
            for (int i = 0; i < slaves.Length; i++)
            {					
                format.AppendFormat(";{0};{1}\r\n", bus, slaves[i]);
            }
        }
        format.Append("END\r\n");

        #endregion Format String Building

        return format.ToString();
    } //CreateActiveSlavesFile

    /// <summary>
    /// One line per analog signal of link 0, with IO/RAM, default-active and default value fixed to
    /// IO, YES and 0. The signal number is the array index.
    /// </summary>
    protected string CreateAnalogSignalsFile()
    {
        #region Format String Building
        StringBuilder format = new StringBuilder();
        string version = this.GetType().Assembly.GetName().Version.ToString(3);
        format.Append("#Analog signals file generated by qualeliaPDA v" + version + "\r\n#\r\n");
        format.Append("#;Bus Nr.;Slave Nr.;Byte Offset;Direction;Format;IO/RAM;Default value active?;Default value;Signal name;Unit;Signal number\r\n");

        AnalogSignal3[] analogs = links[0].Analog as AnalogSignal3[];
        for (int i = 0; i < analogs.Length; i++)
        {
            AnalogSignal3 an = analogs[i];
            object[] args = new object[] {
                an.BusNr,
                an.SlaveNr,
                an.Address,
                an.DPDirection== DpDirection.In ? "INPUT" : "OUTPUT",
                an.RawDataTypeString,
                an.Name,
                an.Unit,
                i
            };
            // The placeholders {5} to {7} are filled from args after the three fixed fields, so
            // the name, unit and number end up in fields 9, 10 and 11, where LoadAnalogSignalsFile
            // looks for them.
            format.AppendFormat(";{0};{1};{2};{3};{4};IO;YES;0;{5};{6};{7}\r\n", args);
        }
        format.Append("END\r\n");
        #endregion

        return format.ToString();
    } //CreateAnalogSignalsFile

    /// <summary>
    /// Same layout as the analog file, with a bit number in place of the format and without the
    /// unit.
    /// </summary>
    protected string CreateDigitalSignalsFile()
    {
        #region Format String Building
        object[] args;
        StringBuilder format = new StringBuilder();
        string version = this.GetType().Assembly.GetName().Version.ToString(3);
        format.Append("#Digital signals file generated by qualeliaPDA v" + version + "\r\n#\r\n");
        format.Append("#;Bus Nr.;Slave Nr.;Byte Offset;Direction;Bit Nr.;IO/RAM;Default value active?;Default value;Signal name;Signal number\r\n");
        DigitalSignal7[] digitals = links[0].Digital as DigitalSignal7[];
        for (int i = 0; i < digitals.Length; i++)
        {
            DigitalSignal7 di = digitals[i];
            // A Status signal is written as OUTPUT in the direction field and SLAVE in the IO/RAM
            // field. LoadDigitalSignalsFile restores Status from that SLAVE marker.
            args = new object[] {
                di.BusNr,
                di.SlaveNr,
                di.Address,
                di.DPDirection== DpDirection.In ? "INPUT" : "OUTPUT",
                di.BitNr,
                di.DPDirection != DpDirection.Status ? "IO" : "SLAVE",
                di.Name,
                i
            };
            format.AppendFormat(";{0};{1};{2};{3};{4};{5};YES;0;{6};{7}\r\n", args);
        }
        format.Append("END\r\n");
        #endregion

        return format.ToString();
    } //CreateDigitalSignalsFile


    /// <summary>
    /// Empty or null content leaves both lists untouched. Otherwise both buses are replaced, and a
    /// bus with no lines becomes empty.
    /// </summary>
    protected void LoadActiveSlavesFile(string fileName, string fileContent)
    {
        List<int>[] activeSlaves = null;
        int i, j, busnr, slaveId;
        char[] delimiters;

        if (String.IsNullOrEmpty(fileContent))
            return;

        activeSlaves = new List<int>[2];
        for (j = 0; j < activeSlaves.Length; j++)
            activeSlaves[j] = new List<int>();

        System.IO.StringReader stringReader = new System.IO.StringReader(fileContent);
        delimiters = new char[1] { ';' };
        CAddressBook book = new CAddressBook(fileName, stringReader, false, delimiters);
        try
        {
            while (book.NextNonEmptyLine())
            {
                // Lines starting with "#" are header comments and are skipped. Parsing stops at
                // the first line whose field 0 is "END".
                if (book.CurrentLine.StartsWith("#"))
                    continue;

                if (book[0] == "END")
                    break;

                busnr = int.Parse(book[1]);
                slaveId = int.Parse(book[2]);

                // Lines for bus numbers 2 and above are dropped.
                if (busnr < activeSlaves.Length)
                    activeSlaves[busnr].Add(slaveId);
            }

            // The lists are only assigned after the whole text has parsed, so an int.Parse
            // exception leaves the previous slave lists in place. The finally block still disposes
            // the reader.
            for (i = 0; i < activeSlaves.Length; i++)
                SetActiveSlaves(i, activeSlaves[i].ToArray());
        }
        finally
        {
            book.Dispose();
        }
    } //LoadActiveSlavesFile

    /// <summary>
    /// Each data row overwrites the next signal in order, starting at index 0. Fields 6 to 8 and
    /// the signal number in field 11 are not read.
    /// </summary>
    protected void LoadAnalogSignalsFile(string fileName, string fileContent)
    {
        int i;
        char[] delimiters;
        AnalogSignal3[] analogs;
        string directionAbbrev;
        System.IO.StringReader stringReader = null;

        analogs = null;
        directionAbbrev = null;

        // Grows the list to the 512 maximum first so that up to 512 rows fit. The array is read
        // only after the resize, so the loop sees what the link holds afterwards.
        NrAnalogSignals = 512;
        analogs = links[0].Analog as AnalogSignal3[];
        i = 0;

        stringReader = new StringReader(fileContent);

        delimiters = new char[1] { ';' };
        CAddressBook book = new CAddressBook(fileName, stringReader, false, delimiters);
        try
        {
            AnalogSignal3 analog = null;
            while (book.NextNonEmptyLine())
            {
                if (book.CurrentLine.StartsWith("#"))
                    continue;

                if (book[0] == "END")
                    break;

                if (i >= analogs.Length)
                    break;

                analog = analogs[i];
                analog.BusNr = int.Parse(book[1]);
                analog.SlaveNr = int.Parse(book[2]);
                analog.Address = int.Parse(book[3]);
                directionAbbrev = book[4];
                // Any direction text other than "INPUT" becomes Out.
                if (directionAbbrev == "INPUT")
                    analog.DPDirection = DpDirection.In;
                else
                    analog.DPDirection = DpDirection.Out;

                analog.RawDataTypeString = book[5];

                //IO/RAM 6
                //Default value active 7
                //Default 8

                if (book.NrSegments > 9)
                    analog.Name = book[9];

                if (book.NrSegments > 10)
                    analog.Unit = book[10];
                //Number 11

                i++;
            }
            // Shrinks the list to the rows actually read: a file with 3 data rows leaves 3 analog
            // signals.
            NrAnalogSignals = i;
        }
        finally
        {
            book.Dispose();
        }
    } //LoadAnalogSignalsFile

    /// <summary>
    /// Mirrors LoadAnalogSignalsFile, reading the bit number from field 5 and the IO/RAM marker
    /// from field 6.
    /// </summary>
    protected void LoadDigitalSignalsFile(string fileName, string fileContent)
    {
        int i;
        char[] delimiters;
        DigitalSignal7[] digitals;
        string directionAbbrev;
        string ioAbbrev;
        System.IO.StringReader stringReader=null;

        digitals = null;
        directionAbbrev = null;
        ioAbbrev = null;

        NrDigitalSignals = 512;
        digitals = links[0].Digital as DigitalSignal7[];
        i = 0;

        stringReader = new StringReader(fileContent);

        delimiters = new char[1] { ';' };
        CAddressBook book = new CAddressBook(fileName, stringReader, false, delimiters);
        try
        {
            DigitalSignal7 digital = null;
            while (book.NextNonEmptyLine())
            {
                if (book.CurrentLine.StartsWith("#"))
                    continue;

                if (book[0] == "END")
                    break;

                if (i >= digitals.Length)
                    break;

                digital = digitals[i];
                digital.BusNr = int.Parse(book[1]);
                digital.SlaveNr = int.Parse(book[2]);
                digital.Address = int.Parse(book[3]);
                directionAbbrev = book[4];

                if (directionAbbrev == "INPUT")
                    digital.DPDirection = DpDirection.In;
                else
                    digital.DPDirection = DpDirection.Out;

                digital.BitNr = int.Parse(book[5]);
                ioAbbrev = book[6];
                // SLAVE overrides the direction just set, so a row with OUTPUT and SLAVE becomes a
                // Status signal, matching how CreateDigitalSignalsFile writes it.
                if (ioAbbrev == "SLAVE")
                    digital.DPDirection = DpDirection.Status;

                //Default value active 7
                //Default 8
                if (book.NrSegments > 9)
                    digital.Name = book[9];
                //Signal number 10
                i++;
            }
            // Shrinks the digital list to the number of rows read, after it was grown to 512
            // above.
            NrDigitalSignals = i;
        }
        finally
        {
            book.Dispose();
        }
    } //LoadDigitalSignalsFile        

} // DpmsModule


namespace qualelia.IoConfiguration
{
    [System.Reflection.Obfuscation]
    public class ActiveSlavesEditor : UITypeEditor
    {
        /// <summary>
        /// Shared by every property that uses this editor. While it is null, EditValue returns the
        /// value unchanged.
        /// </summary>
        public static SlaveSelectionForm SlavesForm = null;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Read-only properties and a missing form both return the incoming value. Otherwise the
        /// current comma-separated text is handed to the form, and its result becomes the new value
        /// that the ActiveSlaves setters parse.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.IsReadOnly)
            {
                return value;
            }

            if (SlavesForm == null)
            {
                return value;
            }

            string stringValue = value as string;

            return SlavesForm.EditSlaveList(stringValue);
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }
    } //ActiveSlavesEditor
} //qualelia.IoConfiguration
