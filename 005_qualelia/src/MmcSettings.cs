/*
 * Holds connection options and a list of variable entries as public fields, and stores them in two
 * ways. LoadSettings and SaveSettings read and write the scalar options in the registry under the
 * section "MMC". SaveXml and LoadXml write and read the same options plus the variable entries as
 * an MMCSettings element. The variable entries are stored only in XML, never in the registry.
 * LoadXml falls back to the current field values, so loading from the registry first makes those
 * values the defaults for any element missing from the XML.
 */
using System;
using System.Collections;
using System.Xml;
using qualelia.IoConfiguration;
using qualelia.Utility;

[Serializable]
public class MmcSettings
{
    /// <summary>
    /// Reads the settings from the registry
    /// </summary>
    public void LoadSettings()
    {
        RegistryStore
            registry = null;

        // The key path and value names here must match those in SaveSettings, so that a save
        // followed by a load restores every option.
        registry = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");

        this.AddressbookPath = registry.ReadString("MMC", "AddressbookPath", "C:\\MMC\\Symbols");
        this.AddressbookUserName = registry.ReadString("MMC", "AddressbookUserName", string.Empty);
        this.AddressbookPassword = registry.ReadString("MMC", "AddressbookPassword", string.Empty);
        this.Active = registry.ReadBool("MMC", "Active", false);
        this.PortNr = registry.ReadInt("MMC", "PortNr", 6115);
        this.EnableCpuReconnectDetection = registry.ReadBool("MMC", "EnableCpuReconnectDetection", false);
        this.IgnoreSignalsOnDeadCpus = registry.ReadBool("MMC", "IgnoreSignalsOnDeadCpus", false);
        this.Timeout = registry.ReadInt("MMC", "Timeout", 20);
    }


    //saving it to the registry
    public void SaveSettings()
    {
        RegistryStore
            registry = null;

        // Writes to the same key that LoadSettings reads, and is called from the device module's
        // Validate when bMachines is true.
        registry = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");

        registry.WriteString("MMC", "AddressbookPath", this.AddressbookPath);
        registry.WriteString("MMC", "AddressbookUserName", this.AddressbookUserName);
        registry.WriteString("MMC", "AddressbookPassword", this.AddressbookPassword);
        registry.WriteBool("MMC", "Active", this.Active);
        registry.WriteInt("MMC", "PortNr", this.PortNr);
        registry.WriteBool("MMC", "EnableCpuReconnectDetection", this.EnableCpuReconnectDetection);
        registry.WriteBool("MMC", "IgnoreSignalsOnDeadCpus", this.IgnoreSignalsOnDeadCpus);
        registry.WriteInt("MMC", "Timeout", this.Timeout);
    }

    //writes the settings to a new "MMCSettings" element
    public System.Xml.XmlElement SaveXml(System.Xml.XmlDocument doc)
    {
        System.Xml.XmlElement
        
            settingsElement = null;
        System.Xml.XmlElement
        
            entryElement;
        System.Xml.XmlElement
        
            entriesElement = null;

        entryElement = null;

        settingsElement = doc.CreateElement("MMCSettings");

        XmlHelper.AddElement(settingsElement, "AddressbookPath", this.AddressbookPath);
        XmlHelper.AddElement(settingsElement, "AddressbookUserName", this.AddressbookUserName);
        XmlHelper.AddElement(settingsElement, "AddressbookPassword", this.AddressbookPassword);
        XmlHelper.AddElement(settingsElement, "Active", this.Active);
        XmlHelper.AddElement(settingsElement, "PortNr", this.PortNr);
        XmlHelper.AddElement(settingsElement, "EnableCpuReconnectDetection", this.EnableCpuReconnectDetection);
        XmlHelper.AddElement(settingsElement, "IgnoreSignalsOnDeadCpus", this.IgnoreSignalsOnDeadCpus);
        XmlHelper.AddElement(settingsElement, "Timeout", this.Timeout);

        // The VEs container is written even when the list is empty, with one VE child per entry
        // holding Name and ProgramName in list order.
        entriesElement = doc.CreateElement("VEs");
        settingsElement.AppendChild(entriesElement);

        foreach (MmcVariableEntry entry in this.VariableEntries)
        {
            entryElement = doc.CreateElement("VE");
            entriesElement.AppendChild(entryElement);

            XmlHelper.AddElement(entryElement, "Name", entry.Name);
            XmlHelper.AddElement(entryElement, "ProgramName", entry.ProgramName);
        }

        System.Xml.XmlElement
        
            result = settingsElement;
            return result;
    }

    //reads the settings from the "MMCSettings" child of the given node
    public void LoadXml(System.Xml.XmlNode node)
    {
        System.Xml.XmlNode
        
            settingsNode = null;
        MmcVariableEntry
        
            entry;
        IEnumerator
        
            enumerator;
        System.Xml.XmlNode
        
            entryNode;
        System.Xml.XmlElement
        
            entriesElement = null;

        enumerator = null;
        entryNode = null;
        entry = null;

        settingsNode = node.SelectSingleNode("MMCSettings");
        // Without an MMCSettings child the method returns at once, so every field, including the
        // variable entries, keeps its value.
        if (settingsNode == null) return;

        // Each option passes its current value as the fallback, so an element missing from the XML
        // leaves that option unchanged.
        this.AddressbookPath = XmlHelper.LoadElementString(settingsNode, "AddressbookPath", this.AddressbookPath);
        this.AddressbookUserName = XmlHelper.LoadElementString(settingsNode, "AddressbookUserName", this.AddressbookUserName);
        this.AddressbookPassword = XmlHelper.LoadElementString(settingsNode, "AddressbookPassword", this.AddressbookPassword);
        this.Active = XmlHelper.LoadElementBool(settingsNode, "Active", this.Active);
        this.PortNr = XmlHelper.LoadElementInt(settingsNode, "PortNr", this.PortNr);
        this.EnableCpuReconnectDetection = XmlHelper.LoadElementBool(settingsNode, "EnableCpuReconnectDetection", this.EnableCpuReconnectDetection);
        this.IgnoreSignalsOnDeadCpus = XmlHelper.LoadElementBool(settingsNode, "IgnoreSignalsOnDeadCpus", this.IgnoreSignalsOnDeadCpus);
        this.Timeout = XmlHelper.LoadElementInt(settingsNode, "Timeout", this.Timeout);

        // The list is cleared before VEs is looked up, so the XML replaces the entries rather than
        // adding to them, and a node without VEs leaves the list empty.
        this.VariableEntries.Clear();
        entriesElement = settingsNode["VEs"];
        if (entriesElement != null)
        {
            // GetElementsByTagName matches VE elements at any depth under VEs, not only direct
            // children.
            enumerator = entriesElement.GetElementsByTagName("VE").GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    entryNode = (XmlNode)enumerator.Current;

                    entry = new MmcVariableEntry();
                    // A VE lacking Name or ProgramName gets an empty string for that value.
                    entry.Name = XmlHelper.LoadElementString(entryNode, "Name", String.Empty);
                    entry.ProgramName = XmlHelper.LoadElementString(entryNode, "ProgramName", String.Empty);

                    this.VariableEntries.Add(entry);
                }
            }
            finally
            {
                // Disposing the enumerator when it supports IDisposable does by hand what a
                // foreach loop would do.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }
    }


    //constructor
    public MmcSettings()
    {
        // Only the list is created here, so SaveXml and LoadXml can use it at once; the other
        // fields keep their defaults (null strings, false, zero) until LoadSettings or LoadXml
        // fills them.
        this.VariableEntries = new System.Collections.Generic.List<MmcVariableEntry>();
    }

    public string AddressbookPath;
    public string AddressbookUserName;
    public string AddressbookPassword;
    public bool Active;
    public int PortNr;
    public bool EnableCpuReconnectDetection;
    public bool IgnoreSignalsOnDeadCpus;
    public int Timeout;
    public System.Collections.Generic.List<MmcVariableEntry> VariableEntries;
}
