/*
 * Models a gateway that keeps per-bus settings, a list of per-COB timeouts and a sorted list of
 * attached child modules. Per-bus settings sit in three parallel arrays indexed by bus number, and
 * BaudRate0/1, Timeout0/1 and Ack0/1 are typed views over entries 0 and 1. The XML and settings
 * loops run over baudRates.Length and read globalTimeouts and acks at the same index, so those two
 * arrays must be at least as long. Sub-modules enter through CanApply, both when ModuleLink3
 * attaches them and when LoadFromXml recreates them from nested elements, and they leave through
 * CanRevert. CCanCobTimeout is the record kept in cobTimeouts and written inside the CobTimeouts
 * element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public partial class CanGatewayModule : ModuleBase, IConfigurable3, IValidationRules
{
    private bool autoUpload;
    protected int linkTimebase;
    protected string ipAddress;
    protected bool forceReset;
    protected List<ModuleBase> subModules;
    protected int[] baudRates;
    protected ushort[] globalTimeouts;
    protected bool[] acks;
    protected List<CCanCobTimeout> cobTimeouts;

    public override int Timebase
    {
        get
        {
            return this.timebase;
        }
        set
        {
            // Snaps to multiples of 10000 within 10000..10000000, rounding to the nearest multiple
            // with ties going down: 3000 becomes 10000, 25000 becomes 20000 on the tie, and 26000
            // becomes 30000.
            value = Math.Min(value, 10000000);
            int lRes = 10000;
            value = Math.Max(value, lRes);
            int help1 = Math.Max(lRes, value / lRes * lRes);
            int help2 = value / lRes + 1;
            help2 *= lRes;
            if (value - help1 <= help2 - value)
            {
                this.timebase = help1;
            }
            else
            {
                this.timebase = help2;
            }
            // As in IlsModule, any assignment clears useGlobalTimebase.
            this.useGlobalTimebase = false;
        }
    }

    public override bool IsDeletable
    {
        get
        {
            return true;
        }
    }

    [ValueName("FobFastModule.LinkMode")]
    [RefreshProperties(RefreshProperties.All)]
    public virtual MessageCycleTime LinkMode
    {
        get
        {
            return MessageCycleTime.Msg18_800usec;
        }
        set
        {
        }
    }

    [RefreshProperties(RefreshProperties.All)]
    [ValueName("FobFastModule.LinkTimebase")]
    public virtual int LinkTimebase
    {
        get
        {
            return 10000;
        }
        set
        {
        }
    }

    [ValueName("CanModule.IpAddress")]
    public string IpAddress
    {
        get
        {
            return this.ipAddress;
        }
        set
        {
            // A null assignment is stored as an empty string, so ipAddress is non-null after any
            // set; LoadFromXml also goes through this setter.
            if (value == null)
            {
                value = string.Empty;
            }
            this.ipAddress = value;
        }
    }

    [ValueName("CanModule.Baudrate0")]
    [DefaultValue(CanBaudrate.BR1000000)]
    public CanBaudrate BaudRate0
    {
        get
        {
            // Stored as int in baudRates and cast to CanBaudrate; casting to an enum does not
            // check the value, so numbers outside the enum pass through.
            return (CanBaudrate)baudRates[0];
        }
        set
        {
            baudRates[0] = (int)value;
        }
    }

    [DefaultValue(CanBaudrate.BR1000000)]
    [ValueName("CanModule.Baudrate1")]
    public CanBaudrate BaudRate1
    {
        get
        {
            return (CanBaudrate)baudRates[1];
        }
        set
        {
            baudRates[1] = (int)value;
        }
    }

    /// <summary>
    /// Returns the live array, so writes through it change the module directly; GlobalTimeouts and
    /// Acks behave the same way.
    /// </summary>
    public int[] BaudRates
    {
        get
        {
            return baudRates;
        }
    }

    [DefaultValue(10000)]
    [ValueName("CanModule.Timeout0")]
    public int Timeout0
    {
        get
        {
            return globalTimeouts[0];
        }
        set
        {
            // Clamped to 0..65535 before the ushort cast, so 70000 stores 65535 and -5 stores 0
            // instead of wrapping.
            globalTimeouts[0] = (ushort)Math.Max(0, Math.Min(65535, value));
        }
    }

    [ValueName("CanModule.Timeout1")]
    [DefaultValue(10000)]
    public int Timeout1
    {
        get
        {
            return globalTimeouts[1];
        }
        set
        {
            globalTimeouts[1] = (ushort)Math.Max(0, Math.Min(65535, value));
        }
    }

    public ushort[] GlobalTimeouts
    {
        get
        {
            return globalTimeouts;
        }
    }

    public List<CCanCobTimeout> CobTimeouts
    {
        get
        {
            return cobTimeouts;
        }
    }

    [DefaultValue(false)]
    [ValueName("CanModule.Ack0")]
    public bool Ack0
    {
        get
        {
            return acks[0];
        }
        set
        {
            acks[0] = value;
        }
    }

    [ValueName("CanModule.Ack1")]
    [DefaultValue(false)]
    public bool Ack1
    {
        get
        {
            return acks[1];
        }
        set
        {
            acks[1] = value;
        }
    }

    public bool[] Acks
    {
        get
        {
            return acks;
        }
    }

    [DefaultValue(true)]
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

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptor myProperty = null;
        PropertyDescriptorCollection pdc = null, myCollection = null;
        myCollection = null;
        myProperty = null;
        // Starts from the base collection, adds IpAddress and AutoUpload, then sets
        // RefreshProperties.All on every entry so far. The loop casts each entry to
        // LockedPropertyDescriptor, so the base entries must be of that type. The per-bus entries
        // appended after the loop are not touched by it.
        pdc = TypeDescriptor.GetProperties(this, attributes, true);
        myCollection = base.GetProperties(attributes);
        myProperty = pdc["IpAddress"];
        myCollection.Add(new LockedPropertyDescriptor(myProperty, bLocked));
        myProperty = pdc["AutoUpload"];
        myCollection.Add(new LockedPropertyDescriptor(myProperty, bLocked));
        for (int i = 0; i < myCollection.Count; i++)
        {
            ((LockedPropertyDescriptor)myCollection[i]).SetRefreshProperties(RefreshProperties.All);
        }
        // One converter instance serves both baud-rate entries; the timeouts use a unit descriptor
        // with factor 1000 and unit s.
        EnumValueConverter<CanBaudrate> ecBauds = new EnumValueConverter<CanBaudrate>();
        myProperty = pdc["BaudRate0"];
        myCollection.Add(new LockedPropertyDescriptor(myProperty, bLocked, ecBauds));
        myProperty = pdc["Timeout0"];
        myCollection.Add(new UnitPropertyDescriptor(1000, "s", myProperty, bLocked));
        myProperty = pdc["Ack0"];
        myCollection.Add(new LockedPropertyDescriptor(myProperty, bLocked));
        myProperty = pdc["BaudRate1"];
        myCollection.Add(new LockedPropertyDescriptor(myProperty, bLocked, ecBauds));
        myProperty = pdc["Timeout1"];
        myCollection.Add(new UnitPropertyDescriptor(1000, "s", myProperty, bLocked));
        myProperty = pdc["Ack1"];
        myCollection.Add(new LockedPropertyDescriptor(myProperty, bLocked));
        return myCollection;
    }

    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection type)
    {
        ColumnDescriptor[] list = null;
        // The eight widths add up to 1.0, and the zero-width Source column with Uncolumn style
        // adds nothing to that sum.
        list = new ColumnDescriptor[8];
        list[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.48f);
        list[1] = new ColumnDescriptor("BusNr", "BusNr", EditorKind.SpinEdit_0_1_1, 0.06f);
        list[2] = new ColumnDescriptor("CobNr", "CobNr", EditorKind.CanCobEdit, 0.10f);
        list[3] = new ColumnDescriptor("Access", "CanSource", EditorKind.ComboCanAnalogAccess, 0.07f);
        list[4] = new ColumnDescriptor("Address", "Address", EditorKind.SpinEdit_0_1048575_1, 0.08f);
        list[5] = new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboAllRawDataTypeEdit, 0.11f);
        list[6] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f);
        list[7] = new ColumnDescriptor("Source", "Source", EditorKind.ReadOnlyTextEdit, 0.00f,
            BGridColumnStyle.Uncolumn, true);
        return list;
    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection type)
    {
        ColumnDescriptor[] list = null;
        // Mirrors the analog layout, with the digital access editor and BitNr in place of
        // DataType; the widths again add up to 1.0.
        list = new ColumnDescriptor[8];
        list[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.54f);
        list[1] = new ColumnDescriptor("BusNr", "BusNr", EditorKind.SpinEdit_0_1_1, 0.06f);
        list[2] = new ColumnDescriptor("CobNr", "CobNr", EditorKind.CanCobEdit, 0.10f);
        list[3] = new ColumnDescriptor("Access", "CanSource", EditorKind.ComboCanDigitalAccess, 0.07f);
        list[4] = new ColumnDescriptor("Address", "Address", EditorKind.SpinEdit_0_1048575_1, 0.08f);
        list[5] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_7_1, 0.07f);
        list[6] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);
        list[7] = new ColumnDescriptor("Source", "Source", EditorKind.ReadOnlyTextEdit, 0.00f,
            BGridColumnStyle.Uncolumn, true);
        return list;
    }

    public virtual List<ModuleBase> SubModules
    {
        get
        {
            return this.subModules;
        }
    }

    public virtual bool CanApply(ModuleBase pbe3Module)
    {
        // Only ChildModule instances are accepted; any other module returns false with nothing
        // changed.
        ChildModule pcm = pbe3Module as ChildModule;
        if (pcm == null)
        {
            return (false);
        }
        pcm.DeviceParent = this;
        // Sort and BinarySearch both use the default comparer for ModuleBase, and the search is
        // only valid on the freshly sorted list.
        subModules.Sort();
        // A negative result is the complement of the insertion point, so -3 inserts at 2 and keeps
        // the list sorted. A module already present is not added twice, but its parent and
        // connected flag are still set.
        int index = subModules.BinarySearch(pbe3Module);
        if (index < 0)
        {
            subModules.Insert(~index, pbe3Module);
        }
        pbe3Module.links[0].IsConnected = true;
        return (true);
    }

    public virtual bool CanRevert(ModuleBase pbe3Module)
    {
        ChildModule pcm = null;
        // The connected flag is cleared before the removal is tried; a module not in the list
        // returns false and keeps its DeviceParent.
        pbe3Module.links[0].IsConnected = false;
        bool done = subModules.Remove(pbe3Module);
        if (!done)
        {
            return (false);
        }
        pcm = pbe3Module as ChildModule;
        // Modules added through CanApply are all ChildModule instances.
        pcm.DeviceParent = null;
        return (true);
    }

    public bool ReadAndClearAutoUpload(ref bool showChildren)
    {
        // Sets showChildren to false on every call and returns the current autoUpload flag.
        showChildren = false;
        return autoUpload;
    }

    #region Implementation of Module

    protected override void CreateLinks()
    {
        ModuleLink3 sig = null;
        // A single primary link with empty analog and digital arrays; every links[0] access in
        // this class relies on this one entry.
        sig = new ModuleLink3(this, string.Empty, LinkDirection.Primary);
        sig.Analog = new SourceSignal[0];
        sig.Digital = new Dig512SourceSignal[0];
        links = new ModuleLink3[1];
        links[0] = sig;
    }

    protected override XmlElement SaveToXml(XmlDocument pDoc, bool bStore, bool bWithSignals)
    {
        XmlElement modelem = null;
        XmlElement cobstgs = null;
        XmlElement submodelem = null;
        submodelem = null;
        // Base writes the common part; per-bus elements are named by index (BaudRate0, Timeout0,
        // Ack0, BaudRate1, ...), which are the names LoadFromXml looks up.
        modelem = base.SaveToXml(pDoc, bStore, bWithSignals);
        XmlHelper.AddElement(modelem, "IpAddress", ipAddress);
        XmlHelper.AddElement(modelem, "AutoUpload", autoUpload);
        for (int i = 0; i < baudRates.Length; i++)
        {
            int cur = i;
            XmlHelper.AddElement(modelem, "BaudRate" + cur, baudRates[i]);
            XmlHelper.AddElement(modelem, "Timeout" + cur, globalTimeouts[i]);
            XmlHelper.AddElement(modelem, "Ack" + cur, acks[i]);
        }
        // Signal counts are written only when storing, not when exporting, and LoadFromXml reads
        // them only when bNoAddressChange is set.
        if (bStore)
        {
            XmlHelper.AddElement(modelem, "NrAnalogSignals", links[0].Analog.Length);
            XmlHelper.AddElement(modelem, "NrDigitalSignals", links[0].Digital.Length);
        }
        // The CobTimeouts and SubModules containers are written even when empty, and each
        // sub-module writes its own element through CreateXmlElement.
        cobstgs = pDoc.CreateElement("CobTimeouts");
        modelem.AppendChild(cobstgs);
        foreach (CCanCobTimeout ct in cobTimeouts)
        {
            cobstgs.AppendChild(ct.SaveToXml(pDoc));
        }
        submodelem = pDoc.CreateElement("SubModules");
        modelem.AppendChild(submodelem);
        foreach (ModuleBase m in subModules)
        {
            submodelem.AppendChild(m.CreateXmlElement(pDoc, bStore));
        }
        return modelem;
    }

    protected override void LoadFromXml(XmlNode node, int loadFullXml, bool bLoadSignals, bool bNoAddressChange)
    {
        ModuleBase mod = null;
        int moduletype;
        XmlNode subnode, subnodes;
        IEnumerator enumerator, cobtimeoutenumerator;
        XmlNode cobtimeoutnode;
        XmlNode cobtimeouts = null;
        cobtimeoutnode = null;
        cobtimeoutenumerator = null;
        IDisposable disp, disp2;
        enumerator = null;
        subnodes = null;
        subnode = null;
        mod = null;
        // Own fields are read before base.LoadFromXml, the reverse of SaveToXml, and each per-bus
        // element falls back to the value in memory when it is missing. Going through IpAddress
        // turns a null string into an empty one.
        IpAddress = XmlHelper.LoadElementString(node, "IpAddress", ipAddress);
        autoUpload = XmlHelper.LoadElementBool(node, "AutoUpload", autoUpload);
        for (int i = 0; i < baudRates.Length; i++)
        {
            int cur = i;
            baudRates[i] = XmlHelper.LoadElementInt(node, "BaudRate" + cur, baudRates[i]);
            globalTimeouts[i] = XmlHelper.LoadElementUInt16(node, "Timeout" + cur, globalTimeouts[i]);
            acks[i] = XmlHelper.LoadElementBool(node, "Ack" + cur, acks[i]);
        }
        cobtimeouts = node["CobTimeouts"];
        if (cobtimeouts != null)
        {
            cobtimeoutenumerator = cobtimeouts.ChildNodes.GetEnumerator();
            try
            {
                while (cobtimeoutenumerator.MoveNext())
                {
                    cobtimeoutnode = (XmlNode) cobtimeoutenumerator.Current;
                    // Loaded entries are appended to whatever cobTimeouts already holds.
                    cobTimeouts.Add(new CCanCobTimeout(cobtimeoutnode));
                }
            }
            finally
            {
                // Disposing the enumerator in finally matches what a foreach loop does.
                disp = cobtimeoutenumerator as IDisposable;
                if (disp != null)
                {
                    disp.Dispose();
                }
            }
        }
        subnodes = node["SubModules"];
        if (subnodes != null)
        {
            enumerator = subnodes.ChildNodes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    subnode = (XmlNode) enumerator.Current;
                    // Each child element names its ModuleType; a type that CreateModule cannot
                    // build yields null, and that child is skipped. A built module loads its own
                    // XML, is attached to this gateway through CanApply and is then registered
                    // with config.
                    moduletype = XmlHelper.LoadElementInt(subnode, "ModuleType");
                    mod = config.CreateModule((DeviceType) moduletype);
                    if (mod == null)
                    {
                        continue;
                    }
                    mod.LoadXml(subnode, loadFullXml, bNoAddressChange);
                    this.CanApply(mod);
                    config.AddModule(mod);
                }
            }
            finally
            {
                disp2 = enumerator as IDisposable;
                if (disp2 != null)
                {
                    disp2.Dispose();
                }
            }
        }
        // Counts fall back to the current lengths when absent. Resizing comes before
        // base.LoadFromXml, so the link arrays already have the stored sizes when the base load
        // runs.
        if (bNoAddressChange)
        {
            int anas = XmlHelper.LoadElementInt(node, "NrAnalogSignals", links[0].Analog.Length);
            this.ResizeAnalogSignals(0, anas, 10000);
            int dig = XmlHelper.LoadElementInt(node, "NrDigitalSignals", links[0].Digital.Length);
            this.ResizeDigitalSignals(0, dig, 10000);
        }
        base.LoadFromXml(node, loadFullXml, bLoadSignals, bNoAddressChange);
    }

    public override bool IsReadOnly()
    {
        return false;
    }
    #endregion

    internal override void SerializeSettings(bool importing, SettingsSerializer pLoader)
    {
        base.SerializeSettings(importing, pLoader);
        bool bAuto = autoUpload;
        // Exchange takes its value by ref, so autoUpload and the per-bus values go through locals
        // that are copied back only when importing; ipAddress is a field and is exchanged
        // directly.
        pLoader.Exchange(importing, 76, ref bAuto, true);
        if (importing)
        {
            autoUpload = bAuto;
        }
        pLoader.Exchange(importing, 56, ref ipAddress, ipAddress, 100);
        // The ids per bus are 88+i for baud, 83+i for timeout and 90+i for ack, so bus 0 uses 88,
        // 83 and 90 and bus 1 uses 89, 84 and 91. These stay distinct only while there are at most
        // two buses, because a third would give baud id 90, bus 0's ack id.
        for (int i = 0; i < baudRates.Length; i++)
        {
            int baud = baudRates[i];
            pLoader.Exchange(importing, 88 + i, ref baud, baud, 0, 1000000);
            ushort gtime = globalTimeouts[i];
            pLoader.Exchange(importing, 83 + i, ref gtime, gtime, 0, 65536);
            bool ack = acks[i];
            pLoader.Exchange(importing, 90 + i, ref ack, ack);
            if (importing)
            {
                baudRates[i] = baud;
                globalTimeouts[i] = gtime;
                acks[i] = ack;
            }
        }
    }
}

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// Per-COB timeout record holding a bus number, a CobId, an extended flag and a 16-bit timeout,
    /// round-tripped through a CobTimeout element.
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation]
    public class CCanCobTimeout
    {
        private int busNr;
        private int cobId;
        private bool extended;
        private ushort timeout;

        public CCanCobTimeout(XmlNode node)
        {
            // Missing elements give 0, 0, false and 1000, the same timeout the parameterless
            // constructor sets. The int is cast to ushort without a range check, so in the default
            // unchecked context 70000 keeps its low 16 bits and becomes 4464.
            busNr = XmlHelper.LoadElementInt(node, "BusNr", 0);
            cobId = XmlHelper.LoadElementInt(node, "CobId", 0);
            extended = XmlHelper.LoadElementBool(node, "Extended", false);
            timeout = (ushort) XmlHelper.LoadElementInt(node, "Timeout", 1000);
        }

        public CCanCobTimeout()
        {
            timeout = 1000;
        }

        public int BusNr
        {
            get
            {
                return this.busNr;
            }
            set
            {
                this.busNr = value;
            }
        }

        public int CobId
        {
            get
            {
                return this.cobId;
            }
            set
            {
                this.cobId = value;
            }
        }

        public bool Extended
        {
            get
            {
                return this.extended;
            }
            set
            {
                this.extended = value;
            }
        }

        public ushort Timeout
        {
            get
            {
                return this.timeout;
            }
            set
            {
                this.timeout = value;
            }
        }

        public XmlElement SaveToXml(XmlDocument pDoc)
        {
            XmlElement elem = null;
            // The element names match those the XmlNode constructor reads, so a saved entry loads
            // back with the same values.
            elem = pDoc.CreateElement("CobTimeout");
            XmlHelper.AddElement(elem, "BusNr", this.busNr);
            XmlHelper.AddElement(elem, "CobId", this.cobId);
            XmlHelper.AddElement(elem, "Extended", this.extended);
            XmlHelper.AddElement(elem, "Timeout", timeout);
            return elem;
        }
    }
}
