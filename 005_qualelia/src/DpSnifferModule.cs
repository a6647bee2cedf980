/*
 * Models a PROFIBUS DP sniffer as a master module that owns slave modules (ICpuModule) as sub
 * modules, marks each one's first link as sniffed, and merges their active slave numbers for buses
 * 0 and 1. Its settings (IP address, auto upload, force reset, per-bus scan times and slave
 * timeouts) are offered to a property grid and kept in XML and in a keyed settings serializer.
 * CreateConfigArgs renders three semicolon-separated text files from the channels of links[0] and
 * the sub modules' active slaves. ApplyConfigArgs reads files in that layout into a DeviceHost and
 * then sets up a ConfigWriter. On XML load, sub modules are rebuilt by type number, attached
 * through CanApply, and registered with the owning config.
 */
using qualelia.IoConfiguration;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;

/// <summary>
/// PROFIBUS DP sniffer module that holds the DP slave modules as sub modules
/// </summary>
[Serializable]
public class DpSnifferModule : ModuleBase, IConfigurable3, IValidationRules
{
    #region Fields

    /// <summary>
    /// Read by HasActiveUploadModule for DpmsGen and DpmsDig512 slaves, and persisted through XML
    /// and the settings serializer.
    /// </summary>
    private bool autoUpload = true;
    /// <summary>
    /// Field initializers run before the base constructor, so this holds 10000 when the constructor
    /// body copies it into Timebase.
    /// </summary>
    protected int linkTimebase = 10000;
    protected string ipAddress = String.Empty;
    protected bool forceReset = false;
    /// <summary>
    /// Kept sorted by CanApply, because BinarySearch there finds the insert position only in a
    /// sorted list.
    /// </summary>
    protected List<ModuleBase> subModules = new List<ModuleBase>();

    /// <summary>
    /// Scan times (mainly for profibus)
    /// </summary>
    protected UInt16[] scanTimes = new UInt16[2] { 0, 0 };

    /// <summary>
    /// Slavetimeout (mainly for profibus)
    /// </summary>
    protected UInt16[] slaveTimeouts = new UInt16[2] { 0, 0 };

    #endregion Fields

    /// <summary>
    /// Setting Timebase through the override applies its clamping and rounding and clears
    /// useGlobalTimebase.
    /// </summary>
    public DpSnifferModule(IoConfig config)
        : base(config, DeviceType.DpmsDevice)
    {
        Timebase = linkTimebase;
    }

    #region Properties

    /// <summary>
    /// Gets or sets the module timebase
    /// </summary>
    public override int Timebase
    {
        get { return timebase; }
        set
        {
            // Clamps to 10000..10000000, then rounds to the nearest multiple of 10000, with ties
            // going down. For example, 23000 gives 20000, 25000 gives 20000 (5000 <= 5000), and
            // 26000 gives 30000. An input of 10000000 stays there, because its distance to lower
            // is 0.
            value = Math.Min(value, 10000000);
            int lowerLimit = 10000;
            value = Math.Max(value, lowerLimit);
            int lower = Math.Max(lowerLimit, (value / lowerLimit) * lowerLimit);
            int upper = (value / lowerLimit + 1) * lowerLimit;
            if (value - lower <= upper - value)
                timebase = lower;
            else
                timebase = upper;
            // Any explicit assignment, including the one in the constructor, makes the module stop
            // following the global timebase.
            useGlobalTimebase = false;
        }
    }

    public override bool IsMasterModule
    {
        // Always true, which tells callers that this module holds sub modules through SubModules.
        get { return true; }
    }

    /// <summary>
    /// activates if new slaves automatically uploads sniffer tables
    /// </summary>
    [DefaultValue(true)]
    [ValueName("DPSnifferModule.AutoUpload")]
    public bool AutoUpload
    {
        get { return autoUpload; }
        set { autoUpload = value; }
    }

    /// <summary>
    /// Gets or sets the other device link mode
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [ValueName("FobFastModule.LinkMode")]
    public virtual MessageCycleTime LinkMode
    {
        // Fixed value. The setter discards its input, so the grid can show the mode but cannot
        // change it.
        get { return MessageCycleTime.Msg18_800usec; }
        set { }
    }

    /// <summary>
    /// Gets and sets the other device link timebase
    /// </summary>
    [ValueName("FobFastModule.LinkTimebase")]
    [RefreshProperties(RefreshProperties.All)]
    public virtual int LinkTimebase
    {
        // Always 10000, which matches linkTimebase. Assignments are ignored.
        get { return 10000; }
        set { }
    }

    /// <summary>
    /// Gets or sets the controller ip address as string
    /// </summary>
    [ValueName("DPSnifferModule.IpAddress")]
    public string IpAddress
    {
        get { return ipAddress; }
        set
        {
            // Null is turned into an empty string, so ipAddress is never null when
            // CreateConfigArgs or SaveToXml reads it.
            if (value == null)
                value = string.Empty;
            ipAddress = value;
        }
    }

    /// <summary>
    /// Gets or sets the force state of the ProfiBus master
    /// </summary>
    [DefaultValue(false)]
    [ValueName("DPSnifferModule.ForceReset")]
    public bool ForceReset
    {
        get { return forceReset; }
        set { forceReset = value; }
    }

    /// <summary>
    /// Gets the active slaves in CSV format
    /// bus 0
    /// </summary>
    [ValueName("DPSnifferModule.ActiveSlaves0")]
    public string ActiveSlaves0
    {
        // Recomputed on every read from the enabled sub modules. It has no setter, so XML load
        // never restores it.
        get { return FormatActiveSlaves(GetActiveSlaves(0)); }
    }

    #endregion Properties

    /// <summary>
    /// Gets the active slaves in CSV format
    /// bus 1
    /// </summary>
    [ValueName("DPSnifferModule.ActiveSlaves1")]
    public string ActiveSlaves1
    {
        get { return FormatActiveSlaves(GetActiveSlaves(1)); }
    }

    [DefaultValue(0)]
    [ValueName("DPSnifferModule.ScanTime0")]
    public int ScanTime0
    {
        get { return scanTimes[0]; }
        // Clamps before the cast so the ushort cannot wrap. For example, 70000 is stored as 65535
        // and -5 as 0.
        set { scanTimes[0] = (ushort)Math.Max(0, Math.Min(0xffff, value)); }
    }

    [DefaultValue(0)]
    [ValueName("DPSnifferModule.ScanTime1")]
    public int ScanTime1
    {
        get { return scanTimes[1]; }
        set { scanTimes[1] = (ushort)Math.Max(0, Math.Min(0xffff, value)); }
    }

    /// <summary>
    /// Returns the live array, so writes through it change this module's values directly.
    /// </summary>
    public ushort[] ScanTimes
    {
        get { return scanTimes; }
    }

    [DefaultValue(0)]
    [ValueName("DPSnifferModule.SlaveTimeout0")]
    public int SlaveTimeout0
    {
        get { return slaveTimeouts[0]; }
        set { slaveTimeouts[0] = (ushort)Math.Max(0, Math.Min(0xffff, value)); }
    }

    public ushort[] SlaveTimeouts
    {
        get { return slaveTimeouts; }
    }

    [DefaultValue(0)]
    [ValueName("DPSnifferModule.SlaveTimeout1")]
    public int SlaveTimeout1
    {
        get { return slaveTimeouts[1]; }
        set { slaveTimeouts[1] = (ushort)Math.Max(0, Math.Min(0xffff, value)); }
    }

    #region Methods

    /// <summary>
    /// Gets the module specific properties
    /// </summary>
    /// <param name="attributes"></param>
    /// <returns>custom PropertyDescriptorCollection</returns>
    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection basePropColl = null;
        PropertyDescriptorCollection ret = null;
        PropertyDescriptor pd = null;

        // Reads all properties of this object by reflection, bypassing custom descriptors, so
        // entries can be found by name. The grid list starts from the base module's collection.
        basePropColl = TypeDescriptor.GetProperties(this, attributes, true);
        ret = base.GetProperties(attributes);

        // IpAddress
        pd = basePropColl["IpAddress"];
        // IpAddress, AutoUpload and ForceReset become editable unless the module is locked
        // (bLocked).
        ret.Add(new LockedPropertyDescriptor(pd, bLocked));

        // AutoUpload
        pd = basePropColl["AutoUpload"];
        ret.Add(new LockedPropertyDescriptor(pd, bLocked));

        // ForceReset
        pd = basePropColl["ForceReset"];
        ret.Add(new LockedPropertyDescriptor(pd, bLocked));

        // Moves every descriptor added so far, including those from the base, into category 1. The
        // cast requires the base collection to hold only LockedPropertyDescriptor entries. Entries
        // added after this loop keep their own category.
        for (int i = 0; i < ret.Count; i++)
            ((LockedPropertyDescriptor)ret[i]).ChangeCategory(1);

        // read-only properties
        pd = basePropColl["ActiveSlaves0"];
        // The active slave lists are always read-only. Scan time and slave timeout are shown with
        // unit "ms" and factor 1.
        ret.Add(new LockedPropertyDescriptor(pd, true));
        pd = basePropColl["ScanTime0"];
        ret.Add(new UnitPropertyDescriptor(1, "ms", pd, bLocked));

        pd = basePropColl["SlaveTimeout0"];
        ret.Add(new UnitPropertyDescriptor(1, "ms", pd, bLocked));

        pd = basePropColl["ActiveSlaves1"];
        ret.Add(new LockedPropertyDescriptor(pd, true));
        pd = basePropColl["ScanTime1"];
        ret.Add(new UnitPropertyDescriptor(1, "ms", pd, bLocked));

        pd = basePropColl["SlaveTimeout1"];
        ret.Add(new UnitPropertyDescriptor(1, "ms", pd, bLocked));

        return ret;
    }

    /// <summary>
    /// Builds analog signal editor columns
    /// </summary>
    /// <param name="direction">link direction</param>
    /// <returns>custom signal editor columns</returns>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        // The direction argument is not used, so both directions get the same eight columns.
        // Widths are fractions that add up to 1.00 (0.50+0.06+0.07+0.07+0.08+0.12+0.10), with
        // Source at width 0.
        ColumnDescriptor[] dtdsIn = null;
        dtdsIn = new ColumnDescriptor[8];

        dtdsIn[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.50f);
        dtdsIn[1] = new ColumnDescriptor("BusNr", "BusNr", EditorKind.SpinEdit_0_1_1, 0.06f);
        dtdsIn[2] = new ColumnDescriptor("SlaveNr", "SlaveNr", EditorKind.SpinEdit_0_126_1, 0.07f);
        dtdsIn[3] = new ColumnDescriptor("DPDirection", "Dir", EditorKind.ComboDirection, 0.07f);
        dtdsIn[4] = new ColumnDescriptor("Address", "Address", EditorKind.SpinEdit_0_243_1, 0.08f);
        dtdsIn[5] = new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboAllRawDataTypeEdit, 0.12f);
        dtdsIn[6] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.10f);
        dtdsIn[7] = new ColumnDescriptor("Source", "Source", EditorKind.ReadOnlyTextEdit, 0f, 0, true);

        return dtdsIn;
    }

    /// <summary>
    /// Builds digital signal editor columns
    /// </summary>
    /// <param name="direction">link direction</param>
    /// <returns>custom signal editor columns</returns>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        // Same layout as the analog columns, but with a wider Name, a BitNr column instead of
        // DataType, and a digital direction combo. Widths again add up to 1.00.
        ColumnDescriptor[] dtdsIn = null;
        dtdsIn = new ColumnDescriptor[8];

        dtdsIn[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.57f);
        dtdsIn[1] = new ColumnDescriptor("BusNr", "BusNr", EditorKind.SpinEdit_0_1_1, 0.06f);
        dtdsIn[2] = new ColumnDescriptor("SlaveNr", "SlaveNr", EditorKind.SpinEdit_0_126_1, 0.07f);
        dtdsIn[3] = new ColumnDescriptor("DPDirection", "Dir", EditorKind.ComboDigDirection, 0.07f);
        dtdsIn[4] = new ColumnDescriptor("Address", "Address", EditorKind.SpinEdit_0_243_1, 0.08f);
        dtdsIn[5] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_7_1, 0.07f);
        dtdsIn[6] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);
        dtdsIn[7] = new ColumnDescriptor("Source", "Source", EditorKind.ReadOnlyTextEdit, 0f, 0, true);
        return dtdsIn;
    }

    /// <summary>
    /// Builds the CSV format string from a set of numbers
    /// </summary>
    /// <param name="values">input array of numbers</param>
    /// <returns>CSV string</returns>
    public static string FormatActiveSlaves(int[] values)
    {
        StringBuilder sb = new StringBuilder();
        // Joins the numbers with commas and no spaces. For example, {3,7,12} gives "3,7,12", and
        // an empty array gives an empty string. ParseActiveSlaves reverses this.
        for (int i = 0; i < values.Length; i++)
        {
            if (i == 0)
                sb.AppendFormat("{0}", values[i].ToString());
            else
                sb.AppendFormat(",{0}", values[i].ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Parses a CSV string into an array of numbers
    /// </summary>
    /// <param name="csvString">string of csv format</param>
    /// <returns>parsed array of numbers</returns>
    public static int[] ParseActiveSlaves(string csvString)
    {
        string[] tokens = null;
        int[] values = null;
        // Null or empty input gives an empty array instead of a single empty token.
        if ((csvString == null) || (csvString.Length == 0))
        {
            return new int[0];
        }
        else
        {
            tokens = csvString.Split(new char[] { ',' });
            values = new int[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                // Int32.Parse accepts surrounding whitespace but throws on an empty token, so
                // "3,,7" throws FormatException.
                values[i] = Int32.Parse(tokens[i]);
            }
            return values;
        }
    }

    /// <summary>
    /// Setup config args for automatic IO configuration on GINA devices
    /// </summary>
    /// <returns>config file args</returns>
    public qualelia.GinaConfigArgs CreateConfigArgs()
    {
        qualelia.GinaConfigArgs args = null;
        string[] fNames = null;
        // File names and contents share an index: 0 is active slaves, 1 is analog, 2 is digital.
        // ApplyConfigArgs relies on the same order.
        args = new qualelia.GinaConfigArgs(0, ipAddress);
        fNames = new string[3];
        fNames[0] = "DPMS_active_slave.csv";
        fNames[1] = "DPMS_analog.csv";
        fNames[2] = "DPMS_digital.csv";
        args.FileNames = fNames;
        args.ConfigFiles = new string[3];
        args.ConfigFiles[0] = BuildActiveSlavesFile();
        args.ConfigFiles[1] = BuildAnalogSignalsFile();
        args.ConfigFiles[2] = BuildDigitalSignalsFile();
        return args;
    }

    public void ApplyConfigArgs(qualelia.GinaConfigArgs args, DeviceHost host)
    {
        ConfigWriter writer = null;
        // Incomplete arguments are ignored without an error. At least three names and three
        // contents are required.
        if (args == null)
            return;
        if ((args.FileNames == null) || (args.ConfigFiles == null))
            return;
        if ((args.FileNames.Length < 3) || (args.ConfigFiles.Length < 3))
            return;
        // The parsers fill the given host, not this module. Active slaves come first, then analog,
        // then digital.
        ParseActiveSlavesFile(args.FileNames[0], args.ConfigFiles[0], host);
        ParseAnalogSignalsFile(args.FileNames[1], args.ConfigFiles[1], host);
        ParseDigitalSignalsFile(args.FileNames[2], args.ConfigFiles[2], host);
        try
        {
            // The writer is built on this module's link. The host prepares it (SetupCosModule)
            // before Open is called.
            writer = new ConfigWriter(links[0]);
            host.SetupCosModule(writer);
            writer.Open();
        }
        catch (Exception)
        { throw; }
    }

    /// <summary>
    /// Gets the slave modules
    /// </summary>
    public virtual List<ModuleBase> SubModules
    {
        get { return subModules; }
    }

    /// <summary>
    /// Adds a submodule to this (master) module
    /// </summary>
    /// <param name="mod"></param>
    public virtual bool CanApply(ModuleBase mod)
    {
        // Only ICpuModule instances are accepted. For any other module, the method returns false
        // and changes nothing.
        ICpuModule slave = mod as ICpuModule;
        if (slave == null)
            return false;

        // Sorting first is needed because BinarySearch gives a valid insert point only in a sorted
        // list. A negative result is the complement of the insert index. For example, searching B
        // in [A, C] returns ~1, so B is inserted at 1.
        slave.MasterModule = this;
        // after config import, the sub modules cannot be expected to be correctly ordered
        subModules.Sort();
        // insert with ordering (negative input value is (~smallest of all larger values))
        int index = subModules.BinarySearch(mod);
        // A module that compares equal to an existing entry is not added again, but it is still
        // marked as sniffed and true is returned.
        if (index < 0)
            subModules.Insert(~index, mod);
        mod.links[0].IsSniffed = true;
        return true;
    }

    /// <summary>
    /// Removes a submodule from this (master) module
    /// </summary>
    /// <param name="mod"></param>
    public virtual bool CanRevert(ModuleBase mod)
    {
        // IsSniffed is cleared before removal, so it stays cleared even when the module was not in
        // the list and false is returned.
        mod.links[0].IsSniffed = false;
        bool ret = SubModules.Remove(mod);
        if (!ret)
            return false;
        ICpuModule slave = mod as ICpuModule;
        slave.MasterModule = null;

        return true;
    }

    /// <summary>
    /// Are there any active DP-Slaves among the master's submodules
    /// </summary>
    /// <returns>true if there are any</returns>
    public bool HasActiveUploadModule(ref bool oldAnalogModules)
    {
        // The out flag is reset first, so it reports only what this call finds.
        ModuleBase mod = null;
        bool ret = false;
        oldAnalogModules = false;
        foreach (ModuleBase modI in SubModules)
        {
            mod = modI;
            // Only enabled modules that have at least one signal count.
            if (mod.Enabled && (mod.GetNrOfSignals() > 0))
            {
                // DpmsGen and DpmsDig512 slaves count only while autoUpload is set. Any other type
                // always counts and also raises oldAnalogModules. For example, a single enabled
                // DpmsGen slave with signals and autoUpload false gives false.
                if ((mod.Type == DeviceType.DpmsGen)
                    || (mod.Type == DeviceType.DpmsDig512))
                {
                    ret = ret || autoUpload;
                }
                else
                {
                    ret = true;
                    oldAnalogModules = true;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// This procedure fetches all nodes which are part of the logical ring on a certain bus segment
    /// from the signals assigned to the master
    /// </summary>
    /// <param name="busNr">bus number of the segment to handle</param>
    /// <returns>array of slave numbers</returns>
    public int[] GetActiveSlaves(int busNr)
    {
        // Builds a union of the bus's active slaves across enabled sub modules, in first-seen
        // order and without duplicates. For example, {5,3} and {3,9} give {5,3,9}. Every sub
        // module is cast to ICpuModule, which is the kind CanApply admits.
        int j;
        int[] slaves;
        List<int> list = new List<int>();
        ICpuModule mod = null;
        slaves = null;
        foreach (ModuleBase m in subModules)
        {
            mod = (ICpuModule)m;
            {
                if (!(mod as ModuleBase).Enabled)
                    continue;
            }
            slaves = mod.GetActiveSlaves(busNr);
            for (j = 0; j < slaves.Length; j++)
            {
                // A linear IndexOf check keeps each slave number once. The result is not sorted.
                if (list.IndexOf(slaves[j]) < 0)
                    list.Add(slaves[j]);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Initializes the links of the module
    /// </summary>
    protected override void CreateLinks()
    {
        // Creates exactly one primary link with no channels. The rest of the class reads links[0],
        // and signals are added later through the resize calls in LoadFromXml.
        DpmsLink lc = null;
        lc = new DpmsLink(this, String.Empty, LinkDirection.Primary);
        lc.Analog = new AnalogChannel[0];
        lc.Digital = new DigitalChannel[0];
        links = new DpmsLink[1];
        links[0] = lc;
    }

    /// <summary>
    /// Saves the module config
    /// </summary>
    /// <param name="doc">XmlDocument of the configuration to save</param>
    /// <param name="fulldata">specifies if live data should be included</param>
    /// <param name="anonymous">specifies if it should be anonymized</param>
    /// <returns>self in XmlElement form</returns>
    protected override XmlElement SaveToXml(XmlDocument doc, bool fulldata, bool anonymous)
    {
        XmlElement me = null;
        int i;
        XmlElement subNode = null;
        ModuleBase subModule = null;
        // Module-specific elements are added after the base element is created. ActiveSlaves0 and
        // ActiveSlaves1 are written, but LoadFromXml does not read them back, because they are
        // derived.
        me = base.SaveToXml(doc, fulldata, anonymous);
        XmlHelper.AddElement(me, "IpAddress", ipAddress);
        XmlHelper.AddElement(me, "ActiveSlaves0", ActiveSlaves0);
        XmlHelper.AddElement(me, "ActiveSlaves1", ActiveSlaves1);
        XmlHelper.AddElement(me, "AutoUpload", autoUpload);
        // Both arrays have two entries, so one loop writes ScanTime0, SlaveTimeout0, ScanTime1 and
        // SlaveTimeout1.
        for (i = 0; i < scanTimes.Length; i++)
        {
            XmlHelper.AddElement(me, "ScanTime" + i.ToString(), scanTimes[i]);
            XmlHelper.AddElement(me, "SlaveTimeout" + i.ToString(), slaveTimeouts[i]);
        }
        // The force state and live signal counts are saved only with fulldata.
        if (fulldata)
        {
            XmlHelper.AddElement(me, "ForceReset", forceReset);
            XmlHelper.AddElement(me, "NrAnalogSignals", links[0].Analog.Length);
            XmlHelper.AddElement(me, "NrDigitalSignals", links[0].Digital.Length);
        }

        subNode = doc.CreateElement("SubModules");
        me.AppendChild(subNode);
        // Sub modules are written in the list's sorted order, each as its own element under
        // SubModules.
        foreach (ModuleBase s in subModules)
        {
            subModule = s;
            subNode.AppendChild(subModule.CreateXmlElement(doc, fulldata));
        }

        return me;
    }

    /// <summary>
    /// Loads the module config
    /// </summary>
    /// <param name="node">XmlNode to create config from</param>
    /// <param name="version">Version of the configuration</param>
    /// <param name="serverConfig">passed on to the base module</param>
    /// <param name="fulldata">specifies if live data should be included</param>
    protected override void LoadFromXml(
        XmlNode node, int version, bool serverConfig, bool fulldata)
    {
        int i;
        XmlNode subModulesNode = null;
        ModuleBase subModule = null;
        // Current values act as defaults for missing elements. IpAddress goes through the property
        // so that null is normalized.
        IpAddress = XmlHelper.LoadElementString(node, "IpAddress", ipAddress);
        autoUpload = XmlHelper.LoadElementBool(node, "AutoUpload", autoUpload);
        // Reset here so that a load without fulldata never keeps a forced reset. The saved value
        // is read only in the fulldata branch.
        forceReset = false;
        for (i = 0; i < scanTimes.Length; i++)
        {
            scanTimes[i] = XmlHelper.LoadElementUInt16(node, "ScanTime" + i.ToString(), scanTimes[i]);
            slaveTimeouts[i] = XmlHelper.LoadElementUInt16(node, "SlaveTimeout" + i.ToString(), slaveTimeouts[i]);
        }
        // Existing entries in subModules are kept. Each child is created from its ModuleType
        // number, unknown types are skipped, and the rest are loaded, attached through CanApply
        // (which keeps the list sorted), and added to the config.
        subModulesNode = node["SubModules"];
        if (subModulesNode != null)
        {
            foreach (XmlNode subModuleNode in subModulesNode.ChildNodes)
            {
                int modType = XmlHelper.LoadElementInt(subModuleNode, "ModuleType");
                subModule = config.CreateModule((DeviceType)modType);
                if (subModule == null)
                    continue;
                subModule.LoadXml(subModuleNode, version, fulldata);
                CanApply(subModule);
                config.AddModule(subModule);
            }
        }

        if (fulldata)
        {
            forceReset = XmlHelper.LoadElementBool(node, "ForceReset", forceReset);
            // If the element is missing, the signal count defaults to the current link length.
            ResizeAnalogSignals(0, XmlHelper.LoadElementInt(node, "NrAnalogSignals", links[0].Analog.Length),
                10000);
            ResizeDigitalSignals(0, XmlHelper.LoadElementInt(node, "NrDigitalSignals", links[0].Digital.Length),
                10000);
        }
        // The base module loads after the module-specific values and sub modules are in place.
        base.LoadFromXml(node, version, serverConfig, fulldata);
    }

    /// <summary>
    /// specifies that the module is not configurable
    /// </summary>
    /// <returns></returns>
    protected override bool IsConfigurable()
    {
        // Always false for this module.
        return false;
    }

    #endregion Methods

    /// <summary>
    /// Builds the active slave config file from the module and slave config of all slave modules
    /// </summary>
    /// <returns></returns>
    protected string BuildActiveSlavesFile()
    {
        int i, j;
        StringBuilder stb = null;
        string version;
        stb = new StringBuilder();
        // Only the first three version components appear in the header comment.
        version = GetType().Assembly.GetName().Version.ToString(3);
        stb.Append("#Active slaves file generated by qualeliaPDA v" + version + "\r\n#\r\n");
        stb.Append("#;Bus Nr.;Slave Adr.\r\n");
        // Writes one line per active slave for buses 0 and 1 as ";bus;slave". The leading empty
        // field makes the bus field 1 and the slave field 2, which are the positions
        // ParseActiveSlavesFile reads. For example, bus 1, slave 12 gives ";1;12". The END line
        // closes the file.
        for (i = 0; i < 2; i++)
        {
            int[] slaves = GetActiveSlaves(i);
            for (j = 0; j < slaves.Length; j++)
            {
                stb.AppendFormat(";{0};{1}\r\n", i, slaves[j]);
            }
        }
        stb.Append("END\r\n");
        return stb.ToString();
    }

    /// <summary>
    /// Builds the analog config file from the module and slave config of all slave modules
    /// </summary>
    /// <returns></returns>
    protected string BuildAnalogSignalsFile()
    {
        StringBuilder stb = null;
        string version;
        int i;
        AnalogChannel[] sigArray = null;
        AnalogChannel sig = null;
        string dir;
        stb = new StringBuilder();
        version = GetType().Assembly.GetName().Version.ToString(3);
        stb.Append("#Analog signals file generated by qualeliaPDA v" + version + "\r\n#\r\n");
        stb.Append("#;Bus Nr.;Slave Nr.;Byte Offset;Direction;Format;IO/RAM;Default value active?;Default value;Signal name;Unit;Signal number\r\n");
        // Every analog channel of links[0] becomes one line. Fields 1 to 5 are bus, slave, byte
        // offset, direction and format. The IO/RAM, default-active and default-value fields are
        // fixed, followed by name (field 9), unit (field 10) and the channel index.
        sigArray = links[0].Analog as AnalogChannel[];
        for (i = 0; i < sigArray.Length; i++)
        {
            sig = sigArray[i];
            // Any direction other than In is written as OUTPUT.
            if (sig.DPDirection == DpDirection.In)
                dir = "INPUT";
            else
                dir = "OUTPUT";
            stb.AppendFormat(";{0};{1};{2};{3};{4};IO;YES;0;{5};{6};{7}\r\n",
                sig.BusNr, sig.SlaveNr, sig.Address, dir, sig.RawDataTypeString, sig.Name, sig.Unit, i);
        }
        stb.Append("END\r\n");
        return stb.ToString();
    }

    /// <summary>
    /// Builds the digital config file from the module and slave config of all slave modules
    /// </summary>
    /// <returns></returns>
    protected string BuildDigitalSignalsFile()
    {
        StringBuilder stb = null;
        string version;
        int i;
        DigitalChannel[] sigArray = null;
        DigitalChannel sig = null;
        string io, dir;
        stb = new StringBuilder();
        version = GetType().Assembly.GetName().Version.ToString(3);
        stb.Append("#Digital signals file generated by qualeliaPDA v" + version + "\r\n#\r\n");
        stb.Append("#;Bus Nr.;Slave Nr.;Byte Offset;Direction;Bit Nr.;IO/RAM;Default value active?;Default value;Signal name;Signal number\r\n");
        // Field 5 is the bit number and field 6 is IO or SLAVE. Name is field 9, and the last
        // field is the channel index.
        sigArray = links[0].Digital as DigitalChannel[];
        for (i = 0; i < sigArray.Length; i++)
        {
            sig = sigArray[i];
            // Dig512 channels are left out, but i still counts them, so signal numbers follow
            // channel positions and can have gaps.
            if (sig.IsDig512)
                continue;
            if (sig.DPDirection == DpDirection.In)
                dir = "INPUT";
            else
                dir = "OUTPUT";
            // Status channels are written with direction OUTPUT and the SLAVE marker. The parser
            // restores Status from that marker.
            if (sig.DPDirection == DpDirection.Status)
                io = "SLAVE";
            else
                io = "IO";
            stb.AppendFormat(";{0};{1};{2};{3};{4};{5};YES;0;{6};{7}\r\n",
                sig.BusNr, sig.SlaveNr, sig.Address, dir, sig.BitNr, io, sig.Name, i);
        }
        stb.Append("END\r\n");
        return stb.ToString();
    }

    /// <summary>
    /// Load the active slave list into the host
    /// </summary>
    /// <param name="content">content of config file</param>
    protected void ParseActiveSlavesFile(string fileName, string content, DeviceHost host)
    {
        // Empty or null content returns early and leaves the host's active slaves unchanged.
        List<int>[] slaves = new List<int>[2];
        int i, busNr, slaveNr;
        char[] separators = null;
        if (String.IsNullOrEmpty(content))
            return;

        // initialize
        for (i = 0; i < slaves.Length; i++)
            slaves[i] = new List<int>();

        System.IO.StringReader sr = new System.IO.StringReader(content);
        separators = new char[] { ';' };
        using (CAddressBook abook = new CAddressBook(fileName, sr, false, separators))
        {
            while (abook.NextNonEmptyLine())
            {
                // Lines starting with "#" are comments, and the first field "END" stops reading.
                // Field 0 is the empty field before the first separator.
                if (abook.CurrentLine.StartsWith("#"))
                    continue;
                if (abook[0] == "END")
                    break;

                busNr = Int32.Parse(abook[1]);
                slaveNr = Int32.Parse(abook[2]);

                // Only buses 0 and 1 are kept. Rows for higher bus numbers are dropped.
                if (busNr < slaves.Length)
                    slaves[busNr].Add(slaveNr);
            }
            // Both buses are always set, so a bus with no rows ends up with an empty list.
            for (i = 0; i < slaves.Length; i++)
                host.SetActiveSlaves(i, slaves[i].ToArray());
        }
    }

    /// <summary>
    /// Load the analog signals list into the host
    /// </summary>
    /// <param name="content">content of config file</param>
    protected void ParseAnalogSignalsFile(string fileName, string content, DeviceHost host)
    {
        AnalogSignal3 sig = null;
        int index = 0;
        char[] separators = null;
        AnalogSignal3[] sigs = null;
        string io;
        // The host is first sized to 512 slots, which are filled in file order, then shrunk to the
        // number of rows read. Rows past the 512th are ignored.
        host.NrAnalogSignals = 512;
        sigs = host.links[0].Analog as AnalogSignal3[];
        index = 0;
        System.IO.StringReader sr = new System.IO.StringReader(content);
        separators = new char[] { ';' };
        using (CAddressBook abook = new CAddressBook(fileName, sr, false, separators))
        {
            while (abook.NextNonEmptyLine())
            {
                if (abook.CurrentLine.StartsWith("#"))
                    continue;
                if (abook[0] == "END")
                    break;
                if (index >= sigs.Length)
                    break;
                sig = sigs[index];
                sig.BusNr = Int32.Parse(abook[1]);
                sig.SlaveNr = Int32.Parse(abook[2]);
                sig.Address = Int32.Parse(abook[3]);
                io = abook[4];
                // Anything other than INPUT becomes Out.
                if (io == "INPUT")
                    sig.DPDirection = DpDirection.In;
                else
                    sig.DPDirection = DpDirection.Out;

                sig.RawDataTypeString = abook[5];

                // Name and unit are set only when the row reaches those fields. Otherwise the slot
                // keeps its earlier values.
                if (abook.NrSegments > 9)
                    sig.Name = StripNamePrefix(abook[9]);
                if (abook.NrSegments > 10)
                    sig.Unit = abook[10];
                index++;
            }
            host.NrAnalogSignals = index;
        }
    }

    /// <summary>
    /// Load the digital signals list into the host
    /// </summary>
    /// <param name="content">content of config file</param>
    protected void ParseDigitalSignalsFile(string fileName, string content, DeviceHost host)
    {
        DigitalSignal7 sig = null;
        int index = 0;
        char[] separators = null;
        DigitalSignal7[] sigs = null;
        string io, str;
        // Works like the analog parser. Field 5 is the bit number, and a SLAVE marker in field 6
        // replaces the parsed direction with Status.
        host.NrDigitalSignals = 512;
        sigs = host.links[0].Digital as DigitalSignal7[];
        index = 0;
        System.IO.StringReader sr = new System.IO.StringReader(content);
        separators = new char[] { ';' };
        using (CAddressBook abook = new CAddressBook(fileName, sr, false, separators))
        {
            while (abook.NextNonEmptyLine())
            {
                if (abook.CurrentLine.StartsWith("#"))
                    continue;
                if (abook[0] == "END")
                    break;
                if (index >= sigs.Length)
                    break;
                sig = sigs[index];
                sig.BusNr = Int32.Parse(abook[1]);
                sig.SlaveNr = Int32.Parse(abook[2]);
                sig.Address = Int32.Parse(abook[3]);
                io = abook[4];
                if (io == "INPUT")
                    sig.DPDirection = DpDirection.In;
                else
                    sig.DPDirection = DpDirection.Out;
                sig.BitNr = Int32.Parse(abook[5]);
                str = abook[6];
                if (str == "SLAVE")
                    sig.DPDirection = DpDirection.Status;
                if (abook.NrSegments > 9)
                    sig.Name = StripNamePrefix(abook[9]);
                index++;
            }
            host.NrDigitalSignals = index;
        }
    }

    /// <summary>
    /// Removes a leading bracketed prefix ending with "]:" from a signal name
    /// </summary>
    /// <param name="name">signal name with optional prefix</param>
    /// <returns>signal name without prefix</returns>
    protected string StripNamePrefix(string name)
    {
        int pos;
        // Null or empty names, and names without "]:", are returned unchanged. For example, "[S5]:
        // Temp" finds "]:" at 3, removes 5 characters to leave " Temp", and trims that to "Temp".
        if (!string.IsNullOrEmpty(name))
        {
            if (name.StartsWith("["))
            {
                pos = name.IndexOf("]:");
                if (pos > 0)
                {
                    name = name.Remove(0, pos + 2);
                    name = name.TrimStart();
                }
            }
        }
        return name;
    }

    /// <summary>
    /// The same calls read or write depending on fromFile. Values are exchanged through locals and
    /// copied back only on read. Each value has its own numeric key, with per-bus keys 81/82 for
    /// scan time and 83/84 for slave timeout.
    /// </summary>
    internal override void SerializeSettings(bool fromFile, SettingsSerializer serializer)
    {
        int i;
        ushort scanTime, slaveTimeout;
        base.SerializeSettings(fromFile, serializer);
        bool upload = autoUpload;
        serializer.Exchange(fromFile, 76, ref upload, true);
        if (fromFile)
            autoUpload = upload;
        serializer.Exchange(fromFile, 56, ref ipAddress, ipAddress, 100);
        serializer.Exchange(fromFile, 85, ref forceReset, false);
        for (i = 0; i < scanTimes.Length; i++)
        {
            scanTime = scanTimes[i];
            // Scan times and slave timeouts are exchanged with the full ushort range as bounds.
            serializer.Exchange(fromFile, i + 81, ref scanTime, scanTime, (ushort)0, ushort.MaxValue);
            slaveTimeout = slaveTimeouts[i];
            serializer.Exchange(fromFile, i + 83, ref slaveTimeout, slaveTimeout, (ushort)0, ushort.MaxValue);
            if (fromFile)
            {
                scanTimes[i] = scanTime;
                slaveTimeouts[i] = slaveTimeout;
            }
        }
    }
}
