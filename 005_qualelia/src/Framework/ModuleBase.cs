/*
 * ModuleBase: the base of the 76 module classes (one per DeviceType). Written from its users:
 * a module owns its signal links (links), carries its number, timebase, enable and lock state,
 * creates its links in CreateLinks, saves/loads its XML and exchanges its settings with the
 * SettingsSerializer. Subclasses override these slots under one name each.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using qualelia;
using qualelia.Utility;

/// <summary>
/// Abstract base of the modules; it implements ICustomTypeDescriptor so a property grid sees only
/// the properties GetProperties picks, and IComparable so config.Modules.Sort orders modules by
/// module number.
/// </summary>
[Serializable]
public abstract class ModuleBase : ICustomTypeDescriptor, IComparable
{
    protected IoConfig config;
    /// <summary>
    /// One entry per link, each holding an Analog and a Digital array; entries may be null, and the
    /// signal loops in this class skip null entries, while AppendSME still writes a placeholder
    /// element for them.
    /// </summary>
    public SignalLink[] links;
    protected bool bLocked;
    protected DeviceType modType;
    protected int timebase;
    protected ByteSwapMode swapMode;
    protected bool bEnabled;
    protected int moduleNr;
    protected string errorString;
    protected string name;
    protected bool bDeleted;
    /// <summary>
    /// Starts true and is cleared by the Timebase setter; nothing in this class sets it back, and
    /// LoadFromXml writes the timebase field directly without touching it.
    /// </summary>
    protected bool useGlobalTimebase = true;
    protected bool bSwapDigitals;
    /// <summary>set when the module's data is read asynchronously (copied by XPactDataModule from its source)</summary>
    protected internal bool bAsyncMode;

    /// <summary>
    /// Fields are set before CreateLinks and UpdateSignalOffsets, which are virtual, so a subclass
    /// override runs before the subclass constructor body but can already read config, timebase and
    /// module number.
    /// </summary>
    protected ModuleBase(IoConfig config, DeviceType type)
    {
        this.config = config;
        modType = type;
        bEnabled = true;
        errorString = string.Empty;
        name = type.ToString();
        // Without a configuration the module keeps number 0 and falls back to a timebase of 1000;
        // with one, both values come from the configuration.
        if (config != null)
        {
            timebase = config.DefaultTimebase;
            moduleNr = config.GetNextModuleNr();
        }
        else
            timebase = 1000;
        // Starts empty so a subclass whose CreateLinks adds nothing still has a non-null array for
        // the Length checks and foreach loops below.
        links = new SignalLink[0];
        CreateLinks();
        UpdateSignalOffsets();
    }

    /// <summary>
    /// Builds a module with no configuration, as ModuleLinkEntry2 does for its placeholder.
    /// </summary>
    protected ModuleBase(DeviceType type)
        : this(null, type)
    {
    }

    // Properties -------------------------------------------------------------
    [Browsable(false)]
    public IoConfig Config
    {
        get { return config; }
    }

    [ValueName("Module.Name")]
    public virtual string Name
    {
        get { return name; }
        set { name = value; }
    }

    [Browsable(false)]
    public DeviceType Type
    {
        get { return modType; }
    }

    [Browsable(false)]
    public SignalLink[] Links
    {
        get { return links; }
    }

    [ValueName("Module.ModuleNr")]
    public virtual int ModuleNr
    {
        get { return moduleNr; }
        set
        {
            // An unchanged number returns early and skips rewriting all signal ids and re-sorting
            // the module list.
            if (moduleNr == value)
                return;
            moduleNr = value;
            // Signal ids carry the module number, so they are rewritten before the list is sorted;
            // FindSignal compares the whole id and would otherwise miss signals looked up with the
            // new number.
            AssignSignalIds();
            // Only a module already in config.Modules triggers the re-sort, which uses CompareTo
            // to keep the list in module number order.
            if (config != null && config.Modules.Contains(this))
                config.Modules.Sort();
        }
    }

    [ValueName("Module.Timebase")]
    public virtual int Timebase
    {
        get { return timebase; }
        set
        {
            // Any assignment, even of the current value, turns off the global timebase for this
            // module; SerializeSettings loads through this setter too.
            timebase = value;
            useGlobalTimebase = false;
        }
    }

    [ValueName("Module.SwapMode")]
    public virtual ByteSwapMode SwapMode
    {
        get { return swapMode; }
        set { swapMode = value; }
    }

    [ValueName("Module.SwapDigitals")]
    public virtual bool SwapDigitals
    {
        get { return bSwapDigitals; }
        set { bSwapDigitals = value; }
    }

    [Browsable(false)]
    public virtual bool Locked
    {
        get { return bLocked; }
        set { bLocked = value; }
    }

    [ValueName("Module.Enabled")]
    public virtual bool Enabled
    {
        get { return bEnabled; }
        set { bEnabled = value; }
    }

    [Browsable(false)]
    public virtual bool IsDeleted
    {
        get { return bDeleted; }
    }

    [Browsable(false)]
    public virtual bool IsDeletable
    {
        // A locked module cannot be deleted.
        get { return !bLocked; }
    }

    [Browsable(false)]
    public virtual string LastError
    {
        get { return errorString; }
        // A null text is stored as empty, so HasLoadError only reports real error text.
        set { errorString = value ?? string.Empty; }
    }

    [Browsable(false)]
    public virtual int NrAnalogSignals
    {
        // Counts the first link only; a module without links reports 0. The setter ignores its
        // value.
        get { return links.Length > 0 ? links[0].Analog.Length : 0; }
        set { }
    }

    [Browsable(false)]
    public virtual int NrDigitalSignals
    {
        get { return links.Length > 0 ? links[0].Digital.Length : 0; }
        set { }
    }

    public override string ToString()
    {
        return name;
    }

    public int CompareTo(object obj)
    {
        // Sorts by ascending module number: for numbers 3 and 7 the result is -4, so 3 comes
        // first; obj must be a ModuleBase or the cast throws.
        return moduleNr - ((ModuleBase)obj).moduleNr;
    }

    // Links and signals -------------------------------------------------------
    protected virtual void CreateLinks()
    {
    }

    /// <summary>
    /// Empty here; the constructor and OnChannelsChanged call it after the signal set changes so a
    /// subclass can place its signals again.
    /// </summary>
    public virtual void UpdateSignalOffsets()
    {
    }

    public virtual void Initialize()
    {
        // Restamps every signal id with the current module number, for numbers or links set
        // outside the ModuleNr setter.
        AssignSignalIds();
    }

    /// <summary>tells the configuration that this module changed</summary>
    public void NotifySubscribers()
    {
        // Without a configuration the change is not passed on.
        if (config != null)
            config.ConfigurationXDocumentChanged(true);
    }

    /// <summary>the signals of a link were added or removed: number and place them again</summary>
    protected void OnChannelsChanged()
    {
        // Ids are assigned first so a subclass's UpdateSignalOffsets sees the new signals already
        // bound to this module and numbered.
        AssignSignalIds();
        UpdateSignalOffsets();
    }

    /// <summary>sets the number of analog signals of a link (at most max); new signals, of the
    /// kind the link holds, are added at the end</summary>
    protected void ResizeAnalogSignals(int link, int count, int max = int.MaxValue)
    {
        // links[link] must exist; Resize keeps signals at indices below the new count, so
        // shrinking drops signals from the end and growing leaves the old ones in place.
        SignalLink ml = links[link];
        ml.Analog = (ScaledSignal[])Resize(ml, ml.Analog, typeof(ScaledSignal), count, max);
        OnChannelsChanged();
    }

    /// <summary>sets the number of digital signals of a link (at most max)</summary>
    protected void ResizeDigitalSignals(int link, int count, int max = int.MaxValue)
    {
        SignalLink ml = links[link];
        ml.Digital = (SignalBase[])Resize(ml, ml.Digital, typeof(SignalBase), count, max);
        OnChannelsChanged();
    }

    private static Array Resize(SignalLink ml, Array old, Type defaultType, int count, int max)
    {
        // Clamps the wanted count to 0..max: count 10 with max 8 gives 8, and -1 gives 0.
        count = Math.Max(0, Math.Min(count, max));
        // The result takes the old array's element type, so a ScaledSignal[] stays a
        // ScaledSignal[] and the caller's cast holds.
        Type elementType = old.GetType().GetElementType();
        // New signals copy the runtime type of the last existing signal, so a link of a subclass
        // signal grows with that subclass; an empty array or a null last entry falls back to the
        // element type.
        Type signalType = old.Length > 0 && old.GetValue(old.Length - 1) != null ? old.GetValue(old.Length - 1).GetType() : elementType;
        // Abstract types and types without a (SignalLink, int) constructor cannot be built by
        // Activator, so defaultType is used instead.
        if (signalType.IsAbstract || signalType.GetConstructor(new Type[] { typeof(SignalLink), typeof(int) }) == null)
            signalType = defaultType;
        Array result = Array.CreateInstance(elementType, count);
        for (int i = 0; i < count; i++)
            result.SetValue(i < old.Length ? old.GetValue(i) : Activator.CreateInstance(signalType, ml, i), i);
        return result;
    }

    /// <summary>gives the signals of all links this module's number (keeping their signal numbers)</summary>
    public void AssignSignalIds()
    {
        // Also points each link's module back at this module; each signal keeps its SignalNr and
        // only the module part of its id changes, with the digital flag taken from the array it
        // sits in.
        for (int l = 0; l < links.Length; l++)
        {
            SignalLink link = links[l];
            if (link == null)
                continue;
            link.module = this;
            for (int i = 0; i < link.Analog.Length; i++)
                if (link.Analog[i] != null)
                    link.Analog[i].signalId = new SignalId(moduleNr, (int)link.Analog[i].signalId.SignalNr, false);
            for (int i = 0; i < link.Digital.Length; i++)
                if (link.Digital[i] != null)
                    link.Digital[i].signalId = new SignalId(moduleNr, (int)link.Digital[i].signalId.SignalNr, true);
        }
    }

    /// <summary>number of active signals on all links</summary>
    public int GetNrOfSignals()
    {
        // Counts only active signals, analog and digital together, over all non-null links.
        int n = 0;
        foreach (SignalLink ml in links)
        {
            if (ml == null)
                continue;
            foreach (SignalBase s in ml.Analog)
                if (s != null && s.Active)
                    n++;
            foreach (SignalBase s in ml.Digital)
                if (s != null && s.Active)
                    n++;
        }
        return n;
    }

    public int GetActiveLinkCount()
    {
        int count = 0;
        // Counts links whose own link member is set; null entries and unset members are skipped.
        for (int i = 0; i < links.Length; i++)
            if (links[i] != null && links[i].link != null)
                count++;
        return count;
    }

    public virtual SignalBase GetSignal(SignalId id)
    {
        // Same lookup as FindSignal, but an inactive signal counts as not found.
        SignalBase s = FindSignal(id);
        return (s != null && s.Active) ? s : null;
    }

    public virtual SignalBase FindSignal(SignalId id)
    {
        for (int l = 0; l < links.Length; l++)
        {
            SignalLink link = links[l];
            if (link == null)
                continue;
            // The id's digital flag picks the array searched, so an analog and a digital signal
            // with the same number stay apart; the first match in link order wins.
            SignalBase[] sigs = id.Digital ? link.Digital : link.Analog;
            for (int i = 0; i < sigs.Length; i++)
                if (sigs[i] != null && sigs[i].signalId == id)
                    return sigs[i];
        }
        return null;
    }

    /// <summary>
    /// Name comparison is exact and case-sensitive; within each link analog signals are searched
    /// before digital ones, and the first match is returned.
    /// </summary>
    public virtual SignalBase FindSignalByName(string signalName)
    {
        for (int l = 0; l < links.Length; l++)
        {
            SignalLink link = links[l];
            if (link == null)
                continue;
            for (int i = 0; i < link.Analog.Length; i++)
                if (link.Analog[i] != null && link.Analog[i].Name == signalName)
                    return link.Analog[i];
            for (int i = 0; i < link.Digital.Length; i++)
                if (link.Digital[i] != null && link.Digital[i].Name == signalName)
                    return link.Digital[i];
        }
        return null;
    }

    // Kind and state ------------------------------------------------------------
    [Browsable(false)]
    public virtual int ImageIndex
    {
        get { return 0; }
    }

    [Browsable(false)]
    public virtual bool IsDataRequest
    {
        get { return false; }
    }

    [Browsable(false)]
    public virtual bool IsMasterModule
    {
        get { return false; }
    }

    [Browsable(false)]
    public virtual bool HasOwnTimebase
    {
        get { return false; }
    }

    [Browsable(false)]
    public virtual bool IsChildModule
    {
        get { return false; }
    }

    [Browsable(false)]
    public virtual bool IsLinkedModule
    {
        get { return false; }
    }

    [Browsable(false)]
    public virtual bool HasSubModules
    {
        get { return false; }
    }

    [Browsable(false)]
    public virtual bool SupportsWriting
    {
        get { return false; }
    }

    /// <summary>may the module take another module as its sub module</summary>
    public virtual bool CanApply(ModuleBase module)
    {
        // Refuses null, the module itself and a locked module.
        return module != null && module != this && !module.Locked;
    }

    /// <summary>may a sub module be taken away again</summary>
    public virtual bool CanRevert(ModuleBase module)
    {
        // Unlike CanApply, this does not reject the module itself.
        return module != null && !module.Locked;
    }

    public virtual bool HasExtraState()
    {
        return false;
    }

    protected virtual bool HasDigitalLinks()
    {
        return true;
    }

    public virtual bool IsReadOnly()
    {
        // Read-only follows the lock flag.
        return bLocked;
    }

    protected virtual bool IsConfigurable()
    {
        return true;
    }

    protected virtual bool IsSimulated()
    {
        return false;
    }

    public virtual bool IsEnabled()
    {
        return bEnabled;
    }

    public DeviceType GetModuleType()
    {
        return modType;
    }

    /// <summary>the analog signals of the first link of a direction</summary>
    public ScaledSignal[] AnalogSignals(LinkDirection direction, bool all)
    {
        // Only the first link with the wanted direction is used; with all set the link's own array
        // is returned, so writing into it changes the link, while the filtered case returns a new
        // array. With no such link an empty array comes back.
        foreach (SignalLink link in links)
            if (link != null && link.direction == direction)
                return all ? link.Analog : Array.FindAll(link.Analog, s => s.Active);
        return new ScaledSignal[0];
    }

    /// <summary>the digital signals of the first link of a direction</summary>
    public SignalBase[] DigitalSignals(LinkDirection direction, bool all)
    {
        // Same rules as AnalogSignals, applied to the digital array.
        foreach (SignalLink link in links)
            if (link != null && link.direction == direction)
                return all ? link.Digital : Array.FindAll(link.Digital, s => s.Active);
        return new SignalBase[0];
    }

    /// <summary>did loading the module fail (an error text is set)</summary>
    protected bool HasLoadError()
    {
        // Relies on LastError storing empty for null, so only a non-empty text counts.
        return !string.IsNullOrEmpty(errorString);
    }

    /// <summary>resets the module's runtime state</summary>
    public virtual void ClearState()
    {
        // Resets the signals of each non-null link; the links themselves are kept.
        for (int i = 0; i < links.Length; i++)
            if (links[i] != null)
                links[i].ResetSignals();
    }

    /// <summary>checks the module; messages go to the context</summary>
    public virtual bool Validate(ValidationContext context, bool report)
    {
        // ok is combined with &=, not short-circuited, so every signal is checked and, when report
        // is set, every failing one adds its own message.
        bool ok = true;
        for (int l = 0; l < links.Length; l++)
        {
            SignalLink link = links[l];
            if (link == null)
                continue;
            foreach (SignalBase s in link.Analog)
                ok &= CheckSignal(context, s, report);
            foreach (SignalBase s in link.Digital)
                ok &= CheckSignal(context, s, report);
        }
        return ok;
    }

    private static bool CheckSignal(ValidationContext context, SignalBase s, bool report)
    {
        // Null, inactive and valid signals pass; an invalid active one fails even when nothing is
        // reported because report is false or context is null.
        if (s == null || !s.Active || s.Valid)
            return true;
        if (report && context != null)
        {
            context.AddMessage(qualeliaMessageType.Error, s.IdString + " : " + s.ErrorString);
            context.HasErrors = true;
        }
        return false;
    }

    // Columns of the editor grid ----------------------------------------------
    public virtual ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        // The base ignores direction and gives both directions the same columns.
        return new ColumnDescriptor[] {
            new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.5f),
            new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.2f),
            new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.1f)
        };
    }

    public virtual ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        return new ColumnDescriptor[] {
            new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.7f),
            new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.1f)
        };
    }

    // XML ------------------------------------------------------------------
    /// <summary>writes the module; with its signals when bStore is set</summary>
    public XmlElement CreateXmlElement(XmlDocument doc, bool bStore)
    {
        // bSignals is false here, so signals are written only when bStore is set.
        return SaveToXml(doc, bStore, false);
    }

    /// <summary>reads the module written by CreateXmlElement</summary>
    public void LoadXml(XmlNode node, int version, bool bStore)
    {
        // After reading, ids are stamped with the loaded module number, which signals read from
        // XML or newly built by resizing may not carry yet.
        LoadFromXml(node, version, true, bStore);
        AssignSignalIds();
    }

    protected virtual XmlElement SaveToXml(XmlDocument doc, bool bStore, bool bSignals)
    {
        XmlElement el = doc.CreateElement("Module");
        // The type is written as its integer value; LoadFromXml here does not read it back, since
        // the constructor fixes the type.
        XmlHelper.AddElement(el, "ModuleType", (int)modType);
        XmlHelper.AddElement(el, "Name", name);
        XmlHelper.AddElement(el, "ModuleNr", moduleNr);
        XmlHelper.AddElement(el, "Timebase", timebase);
        XmlHelper.AddElement(el, "Enabled", bEnabled);
        XmlHelper.AddElement(el, "Locked", bLocked);
        XmlHelper.AddElement(el, "SwapMode", (int)swapMode);
        XmlHelper.AddElement(el, "SwapDigitals", bSwapDigitals);
        // Either flag appends the links and signals.
        if (bStore || bSignals)
            AppendSME(doc, bStore, el);
        return el;
    }

    /// <summary>appends the links with their signals to a module element</summary>
    protected void AppendSME(XmlDocument doc, bool bStore, XmlElement moduleNode)
    {
        // A module element that already holds SignalLinks is left as it is, so a subclass may
        // append first without getting a second copy.
        if (moduleNode["SignalLinks"] != null)
            return;
        XmlElement ls = doc.CreateElement("SignalLinks");
        for (int l = 0; l < links.Length; l++)
        {
            SignalLink link = links[l];
            XmlElement le = doc.CreateElement("SignalLink");
            // Nr records the position, but ReadSME ignores it and pairs elements with links by
            // order.
            le.SetAttribute("Nr", l.ToString());
            // A null link still gets an empty SignalLink element so later links keep their place
            // when ReadSME counts elements.
            if (link != null)
            {
                XmlElement an = doc.CreateElement("Analog");
                for (int i = 0; i < link.Analog.Length; i++)
                    an.AppendChild(link.Analog[i].CreateXmlElement(doc, bStore));
                le.AppendChild(an);
                XmlElement di = doc.CreateElement("Digital");
                for (int i = 0; i < link.Digital.Length; i++)
                    di.AppendChild(link.Digital[i].CreateXmlElement(doc, bStore));
                le.AppendChild(di);
            }
            ls.AppendChild(le);
        }
        moduleNode.AppendChild(ls);
    }

    protected virtual void LoadFromXml(XmlNode node, int version, bool bSignals, bool bStore)
    {
        // Each value falls back to the current one when its element is missing, so a file without
        // SwapDigitals keeps the value set by the constructor.
        name = XmlHelper.LoadElementString(node, "Name", name);
        moduleNr = XmlHelper.LoadElementInt(node, "ModuleNr", moduleNr);
        timebase = XmlHelper.LoadElementInt(node, "Timebase", timebase);
        bEnabled = XmlHelper.LoadElementBool(node, "Enabled", bEnabled);
        bLocked = XmlHelper.LoadElementBool(node, "Locked", bLocked);
        swapMode = (ByteSwapMode)XmlHelper.LoadElementInt(node, "SwapMode", (int)swapMode);
        bSwapDigitals = XmlHelper.LoadElementBool(node, "SwapDigitals", bSwapDigitals);
        // Signals are read here whatever bSignals says.
        ReadSME(node, version, bStore);
    }

    /// <summary>reads the signals written by AppendSME</summary>
    protected void ReadSME(XmlNode node, int version, bool bStore)
    {
        XmlNode ls = node["SignalLinks"];
        // Without SignalLinks the signals built by the constructor stay as they are.
        if (ls == null)
            return;
        int l = 0;
        foreach (XmlNode le in ls.ChildNodes)
        {
            // Other child elements are skipped and do not advance the link index.
            if (le.Name != "SignalLink")
                continue;
            // Stored links beyond the module's own count are ignored.
            if (l >= links.Length)
                break;
            SignalLink link = links[l++];
            if (link == null)
                continue;
            // links of a variable size take the number of signals stored
            int nA = le["Analog"] != null ? le["Analog"].ChildNodes.Count : link.Analog.Length;
            int nD = le["Digital"] != null ? le["Digital"].ChildNodes.Count : link.Digital.Length;
            // Resizes with no upper limit, so the stored count wins: a link with 8 analog signals
            // read from an element with 12 ends with 12, the last 4 newly built. This path does
            // not call OnChannelsChanged; LoadXml stamps the ids afterwards.
            if (nA != link.Analog.Length)
                link.Analog = (ScaledSignal[])Resize(link, link.Analog, typeof(ScaledSignal), nA, int.MaxValue);
            if (nD != link.Digital.Length)
                link.Digital = (SignalBase[])Resize(link, link.Digital, typeof(SignalBase), nD, int.MaxValue);
            LoadSignals(le["Analog"], link.Analog, version, bStore);
            LoadSignals(le["Digital"], link.Digital, version, bStore);
        }
    }

    private static void LoadSignals(XmlNode parent, SignalBase[] signals, int version, bool bStore)
    {
        // A missing Analog or Digital element leaves those signals unchanged.
        if (parent == null)
            return;
        int i = 0;
        // The nth child loads into the nth signal; surplus children are dropped, and a null signal
        // slot still uses up its child so the pairing stays aligned.
        foreach (XmlNode sn in parent.ChildNodes)
        {
            if (i >= signals.Length)
                break;
            if (signals[i] != null)
                signals[i].LoadXml(sn, version, bStore);
            i++;
        }
    }

    /// <summary>replaces the signal names of a written module by their encrypted form</summary>
    protected void EncryptSignals(XmlDocument doc, bool bStore, XmlElement moduleNode)
    {
        // Works on an element already filled by AppendSME: the path reaches the Name of every
        // Signal under any child of each SignalLink, Analog and Digital alike; without SignalLinks
        // nothing changes.
        foreach (XmlNode n in moduleNode.SelectNodes("SignalLinks/SignalLink/*/Signal/Name"))
            n.InnerText = Crypt.Encrypt(n.InnerText);
    }

    // Settings exchange ------------------------------------------------------
    internal virtual void SerializeSettings(bool load, SettingsSerializer serializer)
    {
        // Local copies are exchanged by ref and, on load, stored through the Timebase and Enabled
        // setters, so loading settings also turns off the global timebase; the timebase is passed
        // the range 0..int.MaxValue, and the two values use ids 1 and 2.
        int tb = timebase;
        serializer.Exchange(load, 1, ref tb, tb, 0, int.MaxValue);
        if (load)
            Timebase = tb;
        bool en = bEnabled;
        serializer.Exchange(load, 2, ref en, en);
        if (load)
            Enabled = en;
    }

    // Property grid ----------------------------------------------------------
    public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        // Passing true skips this type's own ICustomTypeDescriptor and reads the plain reflected
        // properties, which avoids calling back into this method.
        PropertyDescriptorCollection own = TypeDescriptor.GetProperties(this, attributes, true);
        PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);
        // Only these four, in this order, reach the grid; SwapMode, SwapDigitals and the rest stay
        // hidden unless a subclass overrides this method. A name removed by the attribute filter
        // comes back null and is skipped.
        string[] names = { "Name", "ModuleNr", "Timebase", "Enabled" };
        foreach (string n in names)
        {
            PropertyDescriptor pd = own[n];
            if (pd != null)
                result.Add(new LockedPropertyDescriptor(pd, bLocked));
        }
        return result;
    }

    /// <summary>
    /// These members forward to TypeDescriptor with noCustomTypeDesc set, giving the default
    /// reflected answers without recursion into this implementation.
    /// </summary>
    AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
    string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }
    string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
    TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }
    EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
    PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
    public virtual object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
    EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
    EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
    /// <summary>
    /// Routes to the virtual overload, so a subclass override serves both forms.
    /// </summary>
    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() { return GetProperties(null); }
    object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }
}

/// <summary>byte order helpers</summary>
internal static class ByteOrderHelper
{
    /// <summary>the 32-bit value with its bytes in reverse order</summary>
    public static int ReverseBytes(int value)
    {
        uint v = (uint)value;
        // uint makes the right shifts fill with zeros instead of copying the sign bit. For
        // 0x11223344 the parts are 0x11, 0x2200, 0x330000 and 0x44000000, which OR to 0x44332211.
        return (int)((v >> 24) | ((v >> 8) & 0xFF00) | ((v << 8) & 0xFF0000) | (v << 24));
    }
}
