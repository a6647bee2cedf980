/*
 * Device module that owns a single link and one settings object. The constructor builds link 0 and
 * fills the settings from the registry. Validate writes the settings back to the registry only
 * when bMachines is true, always passes the variable entries to the current configuration host,
 * and always returns true. ToXml and LoadFromXml extend the base XML with an MMCSettings element.
 */
using System;
using System.Collections;
using System.Xml;

[Serializable]
public class MmcDeviceModule : InterfaceNode
{
    //constructor
    public MmcDeviceModule(ModuleHost host, IoConfig ioConfig)
        : base(host, ioConfig)
    {
        this.links = new ArrayList(1);
        this.links.Add(new MmcLink(0, this));

        this.settings = new MmcSettings();
        this.settings.LoadSettings();
    }

    #region Properties
    public MmcSettings _Deleted
    {
        get { return settings; }
        set { settings = value; }
    }
    #endregion Properties


    #region public Functions

    public override bool Validate(ValidationContext context, bool bMachines)
    {
        if (bMachines) 
            this.settings.SaveSettings(); 

        ConfigurationHost.Current.SetVariables(this.settings.VariableEntries);

        return true;
    }

    //Gets the stuff that will be serialized and written to XML
    public override System.Xml.XmlElement ToXml(System.Xml.XmlDocument doc, bool bMachines)
    {
        System.Xml.XmlElement
        
            moduleElement = null,
            settingsElement = null;
        System.Xml.XmlNode
        
            linksNode;

        settingsElement = null;
        linksNode = null;


        moduleElement = base.ToXml(doc, bMachines);

        //append custom settings
        linksNode = moduleElement.SelectSingleNode("child::Links");

        settingsElement = this.settings.SaveXml(doc);
        // When the base element has no Links child, linksNode is null and InsertBefore appends the
        // settings element at the end instead.
        moduleElement.InsertBefore(settingsElement, linksNode);

        System.Xml.XmlElement
            result = moduleElement;
        return result;
    }

    public override void LoadFromXml(System.Xml.XmlNode node, int version, bool bMachines)
    {
        base.LoadFromXml(node, version, bMachines);
        // Options missing from the node keep the values already held, such as those read from the
        // registry in the constructor.
        this.settings.LoadXml(node);
    }
    #endregion public Functions

    #region protected
    protected MmcSettings settings;
#endregion
}
