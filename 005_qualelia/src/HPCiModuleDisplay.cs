/*
 * Holds the HPCi request options: enable flag, timeout, dead-CPU handling and four async-mode
 * flags. HPCiRequestModule loads them from the registry when it is built, lets a loaded XML config
 * override them, and writes them back to the registry when validation reports a change. In the
 * node's XML they form an HPCiRequestSettings block placed before Links. The single request link
 * offers only HPCi request modules and cannot be deleted.
 */
using System;
using System.Collections.Generic;


using qualelia.Utility;

[Serializable]
public class HPCiRequestSettings
{
    public bool Enable;
    public int HPCiTimeout;
    public bool IgnoreSignalsOnDeadCpus;
    public bool EnableCpuReconnectDetection;
    public bool AutoRestartOnDeadCpu;
    public bool[] UseAsyncMode;

    public HPCiRequestSettings()
    {
        // There are always four flags, stored under the names UseAsyncMode1 to UseAsyncMode4
        // (index plus one).
        UseAsyncMode = new bool[4];
    }

    /// <summary>
    /// config must be non-null, and its flag array at least as long as this one. The first field
    /// that differs returns false.
    /// </summary>
    public bool SettingsEquals(HPCiRequestSettings config)
    {
        if (Enable != config.Enable)
            return false;
        if (HPCiTimeout != config.HPCiTimeout)
            return false;
        if (IgnoreSignalsOnDeadCpus != config.IgnoreSignalsOnDeadCpus)
            return false;
        if (EnableCpuReconnectDetection != config.EnableCpuReconnectDetection)
            return false;
        if (AutoRestartOnDeadCpu != config.AutoRestartOnDeadCpu)
            return false;

        for (int i = 0; i < UseAsyncMode.Length; i++)
            if (UseAsyncMode[i] != config.UseAsyncMode[i])
                return false;
        return true;
    }

    public HPCiRequestSettings Clone()
    {
        HPCiRequestSettings config = null;
        config = new HPCiRequestSettings();
        config.Enable = Enable;
        config.HPCiTimeout = HPCiTimeout;
        config.IgnoreSignalsOnDeadCpus = IgnoreSignalsOnDeadCpus;
        config.EnableCpuReconnectDetection = EnableCpuReconnectDetection;
        config.AutoRestartOnDeadCpu = AutoRestartOnDeadCpu;
        // The flags are copied element by element, so the clone gets its own array and does not
        // share it with the original.
        for (int i = 0; i < UseAsyncMode.Length; i++)
            config.UseAsyncMode[i] = UseAsyncMode[i];
        return config;
    }

    public void LoadFromRegistry()
    {
        RegistryStore qualelia_xml_registry = null;
        qualelia_xml_registry = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");
        Enable = qualelia_xml_registry.ReadBool("HPCi", "Enable", false);
        // Registry defaults: disabled, timeout 20, and every flag false.
        HPCiTimeout = qualelia_xml_registry.ReadInt("HPCi", "HPCiTimeout", 20);
        IgnoreSignalsOnDeadCpus = qualelia_xml_registry.ReadBool("HPCi", "IgnoreSignalsOnDeadCpus", false);
        EnableCpuReconnectDetection = qualelia_xml_registry.ReadBool("HPCi", "EnableCpuReconnectDetection", false);
        AutoRestartOnDeadCpu = qualelia_xml_registry.ReadBool("HPCi", "AutoRestartOnDeadCpu", false);
        for (int i = 0; i < UseAsyncMode.Length; i++)
            UseAsyncMode[i] = qualelia_xml_registry.ReadBool("HPCi", "UseAsyncMode" + (i + 1).ToString(), false);
    }

    public void SaveToRegistry()
    {
        RegistryStore qualelia_xml_registry = null;
        qualelia_xml_registry = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");
        qualelia_xml_registry.WriteBool("HPCi", "Enable", Enable);
        qualelia_xml_registry.WriteInt("HPCi", "HPCiTimeout", HPCiTimeout);
        qualelia_xml_registry.WriteBool("HPCi", "IgnoreSignalsOnDeadCpus", IgnoreSignalsOnDeadCpus);
        qualelia_xml_registry.WriteBool("HPCi", "EnableCpuReconnectDetection", EnableCpuReconnectDetection);
        qualelia_xml_registry.WriteBool("HPCi", "AutoRestartOnDeadCpu", AutoRestartOnDeadCpu);
        for (int i = 0; i < UseAsyncMode.Length; i++)
            qualelia_xml_registry.WriteBool("HPCi", "UseAsyncMode" + (i + 1).ToString(), UseAsyncMode[i]);
    }

    public void LoadFromXml(System.Xml.XmlNode node)
    {
        System.Xml.XmlNode requestNode = null;
        requestNode = node.SelectSingleNode("HPCiRequestSettings");
        // A config with no HPCiRequestSettings block keeps all current values, which are usually
        // the ones from the registry.
        if (requestNode == null)
            return;

        // Each current value serves as the default, so a missing element leaves that field
        // unchanged.
        Enable = XmlHelper.LoadElementBool(requestNode, "Enable", Enable);
        HPCiTimeout = XmlHelper.LoadElementInt(requestNode, "HPCiTimeout", HPCiTimeout);
        IgnoreSignalsOnDeadCpus = XmlHelper.LoadElementBool(requestNode, "IgnoreSignalsOnDeadCpus", IgnoreSignalsOnDeadCpus);
        EnableCpuReconnectDetection = XmlHelper.LoadElementBool(requestNode, "EnableCpuReconnectDetection", EnableCpuReconnectDetection);
        AutoRestartOnDeadCpu = XmlHelper.LoadElementBool(requestNode, "AutoRestartOnDeadCpu", AutoRestartOnDeadCpu);
        
        for (int i = 0; i < UseAsyncMode.Length; i++)
            UseAsyncMode[i] = XmlHelper.LoadElementBool(requestNode, "UseAsyncMode" + (i + 1).ToString(), UseAsyncMode[i]);
    }

    public System.Xml.XmlElement SaveToXml(System.Xml.XmlDocument doc)
    {
        System.Xml.XmlElement requestNode = null;
        // The element is returned unattached, and ToXml places it in the document.
        requestNode = doc.CreateElement("HPCiRequestSettings");
        XmlHelper.AddElement(requestNode, "Enable", Enable);
        XmlHelper.AddElement(requestNode, "HPCiTimeout", HPCiTimeout);
        XmlHelper.AddElement(requestNode, "IgnoreSignalsOnDeadCpus", IgnoreSignalsOnDeadCpus);
        XmlHelper.AddElement(requestNode, "EnableCpuReconnectDetection", EnableCpuReconnectDetection);
        XmlHelper.AddElement(requestNode, "AutoRestartOnDeadCpu", AutoRestartOnDeadCpu);

        for (int i = 0; i < UseAsyncMode.Length; i++)
            XmlHelper.AddElement(requestNode, "UseAsyncMode" + (i + 1).ToString(), UseAsyncMode[i]);

        return requestNode;
    }
}

[Serializable]
public class HPCiRequestModule : InterfaceNode
{
    public HPCiRequestModule(ModuleHost pHost, IoConfig pSL) : base(pHost, pSL)
    {
        links = new System.Collections.ArrayList(1);
        links.Add(new HPCiRequestLink(0, this));

        // Settings come from the registry straight away. An XML load replaces them later.
        RequestSettings = new HPCiRequestSettings();
        RequestSettings.LoadFromRegistry();
    }

    public HPCiRequestSettings RequestSettings;

    public override bool Validate(ValidationContext context, bool bChanged)
    {
        // The registry is written only when something changed. Validation never fails.
        if (bChanged)
        {
            RequestSettings.SaveToRegistry();
        }
        return true;
    }

    public override System.Xml.XmlElement ToXml(System.Xml.XmlDocument doc, bool bFullConfig)
    {
        System.Xml.XmlElement node = null;
        System.Xml.XmlElement mySettings = null;
        System.Xml.XmlNode linksTag = null;
        node = base.ToXml(doc, bFullConfig);
        linksTag = node.SelectSingleNode("child::Links");
        mySettings = RequestSettings.SaveToXml(doc);
        // The block goes before the Links child. If there is none, InsertBefore with a null
        // reference appends it at the end.
        node.InsertBefore(mySettings, linksTag);
        return node;
    }

    public override void LoadFromXml(System.Xml.XmlNode node, int iVersion, bool bChecking)
    {
        base.LoadFromXml(node, iVersion, bChecking);
        // Settings are read from the same node after the base has loaded it.
        RequestSettings.LoadFromXml(node);
    }
}


[Serializable]
public class HPCiRequestLink : LinkBase
{
    public HPCiRequestLink(int pNum, InterfaceNode pAS) : base(pNum, pAS, LinkDirection.Primary)
    {
        moduleLinks = new List<SignalLink>(0);
    }

    public override DeviceType[] GetModuleTypes()
    {
        DeviceType[] module_types = null;
        List<DeviceType> modules = null;
        // Once the link holds MaxModulesPerLink modules it returns null, which offers nothing.
        // Otherwise the only offered type is HPCiRequest.
        if (moduleLinks.Count >= MaxModulesPerLink)
            return null;
        modules = new List<DeviceType>(1);
        modules.Add(DeviceType.HPCiRequest);
        module_types = LinkBase.ToDeviceTypeArray(modules);
        return module_types;
    }

    public override bool IsDeletable
    {
        get
        {
            // The request link stays for the node's whole life.
            return false;
        }
    }
}
