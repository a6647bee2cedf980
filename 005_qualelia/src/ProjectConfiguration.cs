/*
 * Models a project configuration as a tree of boards, each holding links, and maps that tree to
 * the XML elements XPactConfiguration, XPactBoard and XPactLink. Loading and saving both run top
 * down. The configuration constructor builds each board from a child of Boards, each board builds
 * its links from a child of Links, and every child keeps a back-reference to its parent. The
 * server settings are read from and written into the configuration element itself.
 */
using qualelia.Logging;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.Xml;

[Serializable]
public class ProjectConfiguration
{
    public String Name;
    public List<ProjectBoard> Boards;
    public List<String> Resources;
    public List<String> NetworkAddresses;
    public DaqServerConfig DaqServer;


    /// <summary>
    /// Reads a configuration from an XPactConfiguration node. A Boards element is expected, and
    /// every child node of it becomes a board.
    /// </summary>
    internal ProjectConfiguration(XmlNode node)
    {
        XmlNode node2 = null;
        XmlNodeList list;

        Name = XmlHelper.LoadElementString(node, "Name", "");
        Resources = XmlHelper.LoadElementStringList(node, "Resources");
        NetworkAddresses = XmlHelper.LoadElementStringList(node, "NetworkAddresses");

        Boards = new List<ProjectBoard>(4);
        node2 = node["Boards"];
        list = node2.ChildNodes;
        for (int count = 0; count < list.Count; count++)
            Boards.Add(new ProjectBoard(this, list[count]));

        // Defaults are set first so LoadFromXml keeps them for any setting absent from this node.
        DaqServer = new DaqServerConfig();
        DaqServer.LoadFromXml(node);
    }

    /// <summary>
    /// Starts an empty configuration with default server settings, for building a project in code
    /// before calling ToXml.
    /// </summary>
    public ProjectConfiguration(String name)
    {
        Name = name;
        DaqServer = new DaqServerConfig();
        Resources = new List<String>();
        Boards = new List<ProjectBoard>(4);
        NetworkAddresses = new List<String>();
    }

    internal XmlElement ToXml(XmlDocument doc)
    {
        XmlElement element = null;
        XmlElement element2 = null;

        element = doc.CreateElement("XPactConfiguration");
        XmlHelper.AddElement(element, "Name", Name);
        XmlHelper.AddElement(element, "Resources", Resources);
        XmlHelper.AddElement(element, "NetworkAddresses", NetworkAddresses);

        element2 = doc.CreateElement("Boards");
        element.AppendChild(element2);
        for (int count = 0; count < Boards.Count; count++)
            element2.AppendChild(Boards[count].ToXml(doc));

        // Appended last, as a direct child of this element, which is where the loading constructor
        // looks for the settings.
        element.AppendChild(DaqServer.ToXml(doc));

        return element;
    }
}

[Serializable]
public class ProjectBoard : IComparable<ProjectBoard>
{
    public ProjectConfiguration Configuration;
    public String Name;
    public Int32 SlotNr;
    public Boolean IsRfm;
    public List<ModuleLink5> Links;

    /// <summary>
    /// Follows the same pattern as the configuration: a Links element is expected, and each of its
    /// children becomes a link owned by this board.
    /// </summary>
    internal ProjectBoard(ProjectConfiguration conf, XmlNode node)
    {
        XmlNode node2 = null;
        XmlNodeList list;

        Configuration = conf;
        Name = XmlHelper.LoadElementString(node, "Name", "");
        SlotNr = XmlHelper.LoadElementInt(node, "SlotNr", 0);
        IsRfm = XmlHelper.LoadElementBool(node, "IsRfm", false);

        Links = new List<ModuleLink5>(4);
        node2 = node["Links"];
        list = node2.ChildNodes;
        for (int count = 0; count < list.Count; count++)
            Links.Add(new ModuleLink5(this, list[count]));
    }

    public ProjectBoard(ProjectConfiguration conf, String name, Int32 slotNr, Boolean isRfm)
    {
        Configuration = conf;
        Name = name;
        SlotNr = slotNr;
        IsRfm = isRfm;
        Links = new List<ModuleLink5>(4);
    }

    /// <summary>
    /// Orders boards by ascending slot number. For example, slot 2 compared with slot 5 gives -3,
    /// so a sorted list runs from the lowest slot.
    /// </summary>
    public virtual int CompareTo(ProjectBoard board)
    {
        return SlotNr - board.SlotNr;
    }

    /// <summary>
    /// The back-reference to the configuration is not written; the loading constructor restores it
    /// from the board's caller.
    /// </summary>
    internal XmlElement ToXml(XmlDocument doc)
    {
        XmlElement element = null;
        XmlElement element2 = null;

        element = doc.CreateElement("XPactBoard");
        XmlHelper.AddElement(element, "Name", Name);
        XmlHelper.AddElement(element, "SlotNr", SlotNr);
        XmlHelper.AddElement(element, "IsRfm", IsRfm);

        element2 = doc.CreateElement("Links");
        element.AppendChild(element2);
        for (int count = 0; count < Links.Count; count++)
            element2.AppendChild(Links[count].ToXml(doc));

        return element;
    }
}

[Serializable]
public class ModuleLink5
{
    public ProjectBoard Board;
    public Int32 LinkNr;
    public Int32 InterfacePos;
    /// <summary>
    /// Shared by all links and not stored in the XML.
    /// </summary>
    public static int RfmPositionOffset = 0x200;
    public List<Int32> ReservedChannels;

    /// <summary>
    /// Reads one XPactLink node, using 0 for any missing number.
    /// </summary>
    internal ModuleLink5(ProjectBoard board, XmlNode node)
    {
        Board = board;
        LinkNr = XmlHelper.LoadElementInt(node, "LinkNr", 0);
        InterfacePos = XmlHelper.LoadElementInt(node, "InterfacePos", 0);
        ReservedChannels = XmlHelper.LoadElementIntList(node, "ReservedChannels");
    }

    public ModuleLink5(ProjectBoard board, Int32 linkNr, Int32 interfacePos)
    {
        Board = board;
        LinkNr = linkNr;
        InterfacePos = interfacePos;
        ReservedChannels = new List<Int32>(4);
    }

    internal XmlElement ToXml(XmlDocument doc)
    {
        XmlElement element = null;

        element = doc.CreateElement("XPactLink");
        XmlHelper.AddElement(element, "LinkNr", LinkNr);
        XmlHelper.AddElement(element, "InterfacePos", InterfacePos);
        XmlHelper.AddElement(element, "ReservedChannels", ReservedChannels);

        return element;
    }
}
