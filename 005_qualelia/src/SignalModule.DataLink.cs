/*
 * The missing half of SignalModule (X-Pact signal module): the gain/offset display flag, the
 * project link entry (ModuleLink5) of the module's position on its X-Pact interface, saving the
 * data link that LoadFromXml reads back, and the DataLink grid entry.
 */
using System;
using System.ComponentModel;
using System.Xml;
using qualelia.Utility;

public partial class SignalModule
{
    protected bool showGainOffset;

    /// <summary>the project's link entry at this module's position on its X-Pact interface (null if none)</summary>
    protected ModuleLink5 getProd()
    {
        ProjectModule project = null;
        if (links[0].link != null)
            project = links[0].link.Interface as ProjectModule;
        if (project == null && dataLink != null)
            project = dataLink.Interface as ProjectModule;
        if (project == null)
            return null;
        return project.FindLink(links[0].InterfacePos);
    }

    protected override XmlElement SaveToXml(XmlDocument doc, bool bStore, bool bSignals)
    {
        XmlElement node = base.SaveToXml(doc, bStore, bSignals);
        if (dataLink != null && dataLink.Interface != null)
            XmlHelper.AddElement(node, "DataLink", (int)IoConfig.LinkId(dataLink.Interface, dataLink));
        return node;
    }
}

/// <summary>the DataLink entry of a SignalModule in the property grid (read-only while the module is locked)</summary>
public class DataLinkDescriptor : LockedPropertyDescriptor
{
    public DataLinkDescriptor(SignalModule module)
        : base(TypeDescriptor.GetProperties(module, true)["DataLink"], module.Locked)
    {
    }
}
