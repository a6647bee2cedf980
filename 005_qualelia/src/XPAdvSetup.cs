using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml;
using qualelia.IoConfiguration;

/// <summary>
/// XPAdvSetup
/// The XPADV module
/// </summary>
[Serializable]
public class XPAdvSetup : InterfaceNode
{
    #region members

	/// <summary>
	/// global ADV settings
	/// </summary>
    public CXPAdvRequestSettings RequestSettings;

	#endregion members

	/// <summary>
	/// constructor
	/// </summary>
	/// <param name="pIo">specifies the module host</param>
	/// <param name="pParent">specifies the parent io configuration</param>
	public XPAdvSetup(ModuleHost pIo, IoConfig pParent)
        : base(pIo, pParent)
    {
        // create link
        this.links = new ArrayList(1);
        this.links.Add(new XPAdvLink(0, this));

        // load global ADV-settings from registry
        RequestSettings = new CXPAdvRequestSettings(); 
        RequestSettings.LoadFromRegistry();
    }	// constructor

    #region overrides

	/// <summary>
	/// Validate
	/// </summary>
	/// <param name="context"></param>
	/// <param name="doReinit"></param>
	/// <returns></returns>
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool Validate(ValidationContext context, [MarshalAs(UnmanagedType.U1)] bool doReinit)
	{
		if (doReinit)
		{
			RequestSettings.SaveToRegistry();
		}

		return (true);
	} // Validate

	/// <summary>
	/// ToXml
	/// </summary>
	/// <param name="xmldoc"></param>
	/// <param name="copy"></param>
	/// <returns></returns>
	public override XmlElement ToXml(XmlDocument xmldoc, [MarshalAs(UnmanagedType.U1)] bool copy)
    {
        // call default
        XmlElement node = base.ToXml(xmldoc, copy);

		// save RequestSettings
        XmlElement xeSettings = RequestSettings.SaveToXml(xmldoc);
		XmlNode xnLinks = node.SelectSingleNode("child::Links");
		node.InsertBefore(xeSettings, xnLinks);

        return (node);
    } // ToXml

	/// <summary>
	/// LoadFromXml
	/// </summary>
	/// <param name="node"></param>
	/// <param name="fileVersion"></param>
	/// <param name="copy"></param>
	public override void LoadFromXml(XmlNode node, int fileVersion, [MarshalAs(UnmanagedType.U1)] bool copy)
    {
        // first the parent method
        base.LoadFromXml(node, fileVersion, copy);

		// load settings (if no settings, then global settings)
        RequestSettings.LoadFromXml(node);
    } // LoadFromXml		

    #endregion overrides
} // class XPAdvSetup
