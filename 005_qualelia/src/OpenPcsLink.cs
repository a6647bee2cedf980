/*
 * Adds an OpenPCS interface to the IO configuration. It is an OpenPcsLink node with one fixed
 * OpenPcsModule2 link that accepts only OpenPcs modules, plus request settings: an enable flag, a
 * session name and auto-disable of invalid signals. The settings are read from the registry when
 * the node is built. Loading a configuration then overrides them from the node's XML. Saving
 * writes them as an element placed before the node's Links element.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using qualelia.Utility;
using qualelia.IoConfiguration;

#region OpenPcsRequestSettings

/// <summary>
/// request settings of the OpenPCS interface, kept in the registry and in the configuration xml
/// </summary>
[Serializable]
public class OpenPcsRequestSettings
{
    public bool Enable;
    public string SessionName;
    public bool AutoDisableInvalidSignals;

    public OpenPcsRequestSettings()
    {
        Enable = false;
        SessionName = "qualelia_localhost";
        AutoDisableInvalidSignals = false;
    }

    /// <summary>
    /// Each read passes the current value as its default, so the constructor's values serve as
    /// defaults for the registry reads.
    /// </summary>
    public void LoadSettings()
    {
        RegistryStore store = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");
        Enable = store.ReadBool("OpenPCS", "Enable", Enable);
        SessionName = store.ReadString("OpenPCS", "SessionName", SessionName);
        AutoDisableInvalidSignals = store.ReadBool("OpenPCS", "AutoDisableInvalidSignals", AutoDisableInvalidSignals);
    }

    public void SaveSettings()
    {
        RegistryStore store = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");
        store.WriteBool("OpenPCS", "Enable", Enable);
        store.WriteString("OpenPCS", "SessionName", SessionName);
        store.WriteBool("OpenPCS", "AutoDisableInvalidSignals", AutoDisableInvalidSignals);
    }

    /// <summary>
    /// A node without an OpenPCSRequestSettings child leaves all three values untouched. Otherwise
    /// each element is read with the current value as its default.
    /// </summary>
    public void LoadFromXml(XmlNode node)
    {
        XmlNode settingsNode = node.SelectSingleNode("OpenPCSRequestSettings");
        if (settingsNode == null)
            return;

        Enable = XmlHelper.LoadElementBool(settingsNode, "Enable", Enable);
        SessionName = XmlHelper.LoadElementString(settingsNode, "SessionName", SessionName);
        AutoDisableInvalidSignals = XmlHelper.LoadElementBool(settingsNode, "AutoDisableInvalidSignals", AutoDisableInvalidSignals);
    }

    /// <summary>
    /// The element is created in doc but not appended anywhere. The caller places it.
    /// </summary>
    public XmlElement ToXml(XmlDocument doc)
    {
        XmlElement settings = doc.CreateElement("OpenPCSRequestSettings");
        XmlHelper.AddElement(settings, "Enable", Enable);
        XmlHelper.AddElement(settings, "SessionName", SessionName);
        XmlHelper.AddElement(settings, "AutoDisableInvalidSignals", AutoDisableInvalidSignals);
        return settings;
    }
}
#endregion

#region OpenPcsLink

[Serializable]
public class OpenPcsLink : InterfaceNode
{
    public OpenPcsRequestSettings RequestSettings;

    public OpenPcsLink(ModuleHost host, IoConfig config) :
        base(host, config)
    {
        links = new ArrayList(1);
        links.Add(new OpenPcsModule2(0, this));
        RequestSettings = new OpenPcsRequestSettings();
        // Registry values are loaded at construction. A later LoadFromXml overwrites them from the
        // configuration.
        RequestSettings.LoadSettings();
    }

    public override XmlElement ToXml(XmlDocument doc, bool forExport)
    {
        XmlElement module = base.ToXml(doc, forExport);
        XmlNode linksNode = module.SelectSingleNode("child::Links");
        XmlElement settings = RequestSettings.ToXml(doc);
        // Puts the settings ahead of the link list. If there is no Links child, InsertBefore with
        // a null reference appends the settings at the end.
        module.InsertBefore(settings, linksNode);
        return module;
    }

    public override void LoadFromXml(XmlNode node, int version, bool forExport)
    {
        // Base data loads first. The settings are then read from the same module node that ToXml
        // wrote them into.
        base.LoadFromXml(node, version, forExport);
        RequestSettings.LoadFromXml(node);
    }
}
#endregion

#region OpenPcsModule2

[Serializable]
public class OpenPcsModule2 : LinkBase
{
    public OpenPcsModule2(int index, InterfaceNode parent) :
        base(index, parent, LinkDirection.Primary)
    {
        // Starts with no module links. GetModuleTypes offers only OpenPcs until MaxModulesPerLink
        // is reached, and then returns null.
        moduleLinks = new List<SignalLink>(0);
    }

    public override DeviceType[] GetModuleTypes()
    {
        if (moduleLinks.Count >= LinkBase.MaxModulesPerLink)
            return null;

        List<DeviceType> types = new List<DeviceType>(1);
        types.Add(DeviceType.OpenPcs);
        return LinkBase.ToDeviceTypeArray(types);
    }

    public override bool IsDeletable
    {
        get
        {
            // The one link that OpenPcsLink creates cannot be deleted.
            return false;
        }
    }
}
#endregion
