/*
 * LinkBase: one link of a PC interface (InterfaceNode); the modules on it are attached through
 * their SignalLinks (moduleLinks). Written from its users.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Utility;

[Serializable]
public abstract class LinkBase
{
    public static int MaxModulesPerLink = 32;

    protected int nr;
    protected InterfaceNode itf;
    protected LinkDirection dir;
    protected bool active;
    protected int timebase;
    public List<SignalLink> moduleLinks;

    protected LinkBase(int nr, InterfaceNode itf, LinkDirection dir)
    {
        this.nr = nr;
        this.itf = itf;
        this.dir = dir;
        active = true;
        moduleLinks = new List<SignalLink>();
    }

    public int Nr
    {
        get { return nr; }
    }

    internal void Renumber(int newNr)
    {
        nr = newNr;
    }

    public InterfaceNode Interface
    {
        get { return itf; }
    }

    public LinkDirection Direction
    {
        get { return dir; }
    }

    public virtual int Timebase
    {
        get { return timebase; }
        set { timebase = value; }
    }

    public virtual bool Enabled
    {
        get { return active; }
        set { active = value; }
    }

    public virtual bool IsHardwareLink
    {
        get { return true; }
    }

    public virtual bool IsDeletable
    {
        get { return true; }
    }

    public virtual bool IsConfigurable
    {
        get { return false; }
    }

    public virtual int ImageIndex
    {
        get { return 0; }
    }

    public virtual string DisplayName
    {
        get { return (nr + 1).ToString(); }
    }

    public virtual int DeviceOutputModuleCode
    {
        get { return 0; }
    }

    public override string ToString()
    {
        return DisplayName;
    }

    // Module types ------------------------------------------------------------
    /// <summary>the module types that may be placed on this link</summary>
    public virtual DeviceType[] GetModuleTypes()
    {
        return GetModuleTypes(0);
    }

    /// <summary>the module types that may be placed at position index of this link</summary>
    public virtual DeviceType[] GetModuleTypes(int index)
    {
        return new DeviceType[0];
    }

    public static DeviceType[] ToDeviceTypeArray(List<DeviceType> list)
    {
        return list.ToArray();
    }

    public static DeviceType[] SortTypes(List<DeviceType> list)
    {
        list.Sort(delegate (DeviceType x, DeviceType y) { return string.CompareOrdinal(x.ToString(), y.ToString()); });
        return list.ToArray();
    }

    /// <summary>the kind of the interface this link belongs to</summary>
    public ConnectionType GetConnectionType()
    {
        return itf != null && itf.Id != null ? itf.Id.Type : ConnectionType.UnMapped;
    }

    /// <summary>does the link take the module: its type must be one the link offers on an
    /// interface of the given kind</summary>
    protected bool Adjust_IEannex(SignalLink mod, ConnectionType type)
    {
        if (mod == null || mod.module == null || type != GetConnectionType())
            return false;
        DeviceType[] types = GetModuleTypes();
        return types != null && Array.IndexOf(types, mod.module.Type) >= 0;
    }

    /// <summary>the position a module of the given type takes on this link; -1 when the link
    /// already holds one of that type</summary>
    public int IndexOfDeviceType(DeviceType type)
    {
        foreach (SignalLink ml in moduleLinks)
            if (ml.module != null && ml.module.Type == type)
                return -1;
        return moduleLinks.Count;
    }

    protected virtual int GetModuleCount()
    {
        return moduleLinks.Count;
    }

    public virtual bool IsBitmaskSet()
    {
        return false;
    }

    protected virtual int GetBitmaskValue()
    {
        return 0;
    }

    // Modules -----------------------------------------------------------------
    public virtual bool AcceptsModule(SignalLink mod)
    {
        string dummy = null;
        return ValidateModule(mod, ref dummy);
    }

    /// <summary>checks a module link for this link; error text in message</summary>
    public virtual bool ValidateModule(SignalLink mod, ref string message)
    {
        return HasRoomForModule(mod, MaxModulesPerLink, ref message);
    }

    /// <summary>true while the link holds fewer than max modules (0: none allowed)</summary>
    protected bool HasRoomForModule(SignalLink mod, int max, ref string message)
    {
        if (moduleLinks.Contains(mod))
            return true;
        if (moduleLinks.Count >= max)
        {
            message = Localizer.GetString("ErrTooManyModules");
            return false;
        }
        return true;
    }

    /// <summary>may the module link take the given position of this link; error text in message</summary>
    public virtual bool IsAllowToAddModule(SignalLink mod, int position, ref string message)
    {
        return ValidateModule(mod, ref message);
    }

    public virtual bool TryAddModule(SignalLink mod, int position)
    {
        string message = null;
        if (!ValidateModule(mod, ref message))
            return false;
        mod.Apply(this, position);
        return true;
    }

    public virtual bool RemoveModule(SignalLink mod)
    {
        bool removed = moduleLinks.Remove(mod);
        if (mod.link == this)
            mod.Attach(null, -1);
        return removed;
    }

    /// <summary>switches the link's state after a change of its settings</summary>
    public virtual void ApplyLinkState(bool active)
    {
        this.active = active;
    }

    public virtual unsafe void ApplyPowerState(bool on, bool* changed)
    {
        if (changed != null)
            *changed = active != on;
        active = on;
    }

    /// <summary>delay (in 10 µs ticks) the link's data takes on its way; 0 for most links</summary>
    public virtual int GetDelay(bool output)
    {
        return 0;
    }

    public virtual void SetDeleted(bool deleted)
    {
    }

    public virtual void OnSettingsChanged(bool flag)
    {
    }

    /// <summary>is the link active (has modules and is enabled)</summary>
    public bool IsInUse()
    {
        return active && moduleLinks.Count > 0;
    }

    /// <summary>switch the link on or off</summary>
    public void SetActive(bool enable)
    {
        active = enable;
    }

    // XML ------------------------------------------------------------------
    public XmlElement ToXml(XmlDocument doc, bool bStore)
    {
        return SaveToXml(doc, bStore);
    }

    public void LoadXml(XmlNode node, int version, bool bStore)
    {
        LoadFromXml(node, version, bStore);
    }

    protected virtual XmlElement SaveToXml(XmlDocument doc, bool bStore)
    {
        XmlElement el = doc.CreateElement(dir == LinkDirection.Primary ? "Link" : "OutputLink");
        el.SetAttribute("Nr", nr.ToString());
        XmlHelper.AddElement(el, "Active", active);
        XmlHelper.AddElement(el, "Timebase", timebase);
        XmlElement mods = doc.CreateElement("Modules");
        foreach (SignalLink ml in moduleLinks)
        {
            if (ml.module == null)
                continue;
            XmlElement m = doc.CreateElement("ModuleRef");
            m.SetAttribute("ModuleNr", ml.module.ModuleNr.ToString());
            m.SetAttribute("Link", Array.IndexOf(ml.module.Links, ml).ToString());
            m.SetAttribute("Pos", ml.InterfacePos.ToString());
            mods.AppendChild(m);
        }
        el.AppendChild(mods);
        return el;
    }

    protected virtual void LoadFromXml(XmlNode node, int version, bool bStore)
    {
        active = XmlHelper.LoadElementBool(node, "Active", active);
        timebase = XmlHelper.LoadElementInt(node, "Timebase", timebase);
        XmlNode mods = node["Modules"];
        if (mods == null || itf == null || itf.Config == null)
            return;
        foreach (XmlNode m in mods.ChildNodes)
        {
            if (m.Attributes == null || m.Attributes["ModuleNr"] == null)
                continue;
            ModuleBase module = itf.Config.GetModule(int.Parse(m.Attributes["ModuleNr"].Value));
            if (module == null)
                continue;
            int l = int.Parse(m.Attributes["Link"].Value);
            if (l < 0 || l >= module.Links.Length)
                continue;
            module.Links[l].Apply(this, int.Parse(m.Attributes["Pos"].Value));
        }
    }
}
