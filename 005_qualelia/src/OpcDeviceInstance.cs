/*
 * Configures an OPC DA interface node and manages its server connections. OpcDaLink creates one
 * primary input link and one secondary output link, each an OpcModuleLink. It writes its four
 * connection settings into its XML before the Links child and reads them back after the base load.
 * Open servers are kept per string key in a non-serialized dictionary that DisconnectAllServers
 * empties and drops.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using OPCDA.NET;
using System.Collections;

/// <summary>
/// Stores a connected server or the error message from a failed attempt.
/// </summary>
public class ServerConnection
{
    public OpcServer Server = null;
    public string ErrorMessage = null;

    public ServerConnection()
    {
    }
}


[Serializable]
public class OpcDaLink : InterfaceNode
{
    public bool AllowInaccessibleServers = false;
    /// <summary>
    /// Written to and read from XML as a plain integer.
    /// </summary>
    public int ConnectTimeout = -30;
    public bool ClearOutputsOnStop = false;
    public bool IgnoreUnavailableTags = false;

    [NonSerialized()]
    protected Dictionary<string, ServerConnection> serverConnections = null;

    public OpcDaLink(ModuleHost host, IoConfig gl) : base(host, gl)
    {
        links = new System.Collections.ArrayList(1);
        links.Add(new OpcModuleLink(0, this, LinkDirection.Primary));
        outputLinks = new System.Collections.ArrayList(1);
        outputLinks.Add(new OpcModuleLink(0, this, LinkDirection.Secondary));
    }

    public override System.Xml.XmlElement ToXml(System.Xml.XmlDocument doc, bool isTask)
    {
		System.Xml.XmlElement e = null;
		System.Xml.XmlNode linksNode = null;

        e = base.ToXml(doc, isTask);
        // If there is no Links child, the node is null and InsertBefore appends the settings at
        // the end.
        linksNode = e.SelectSingleNode("child::Links");
        System.Xml.XmlElement node = doc.CreateElement("AllowInaccessibleServers");
        // Booleans are stored as "1" or "0".
        node.InnerText = (AllowInaccessibleServers==true?"1":"0");
        e.InsertBefore(node, linksNode);

        node = doc.CreateElement("ConnectTimeout");
        node.InnerText = ConnectTimeout.ToString();
        e.InsertBefore(node, linksNode);

        node = doc.CreateElement("ClearOutputsOnStop");
        node.InnerText = (ClearOutputsOnStop == true?"1":"0");
        e.InsertBefore(node, linksNode);

        node = doc.CreateElement("IgnoreUnavailableTags");
        node.InnerText = (IgnoreUnavailableTags == true?"1":"0");
        e.InsertBefore(node, linksNode);

        return e;
    }

    public override void LoadFromXml(System.Xml.XmlNode node, int version, bool isTask)
    {
        base.LoadFromXml(node, version, isTask);
        // The current field values are the defaults when an element is missing.
        AllowInaccessibleServers = qualelia.Utility.XmlHelper.LoadElementBool(node, "AllowInaccessibleServers", AllowInaccessibleServers);
        ConnectTimeout = qualelia.Utility.XmlHelper.LoadElementInt(node, "ConnectTimeout", ConnectTimeout);
        ClearOutputsOnStop =  qualelia.Utility.XmlHelper.LoadElementBool(node, "ClearOutputsOnStop",ClearOutputsOnStop );
        IgnoreUnavailableTags = qualelia.Utility.XmlHelper.LoadElementBool(node, "IgnoreUnavailableTags", IgnoreUnavailableTags);
    }

    public void DisconnectAllServers()
    {
        ServerConnection connection = null;
        if (serverConnections == null)
            return;
        
        foreach (Object obj in serverConnections.Values)
        {
            connection = (ServerConnection) obj;
            if (connection.Server != null)
            {
                // Any exception from Disconnect is ignored, so the other servers are still
                // disconnected.
                try
                {
                    connection.Server.Disconnect();
                }
                catch (Exception)
                {
                }
            }
        }
        serverConnections.Clear();
        // Setting the field to null makes the next caller build a new dictionary.
        serverConnections = null;
    }

}


[Serializable]
public class OpcModuleLink : LinkBase
{
    public OpcModuleLink(int number, InterfaceNode parent, LinkDirection direction) : base(number, parent, direction) 
    {
        moduleLinks = new List<SignalLink>(0);
    }

    /*
     * Lieferung der für diesen HW-Bus erlaubten Modultypen.
     * Wird es hier nicht überschrieben, werden alle Modulltypen verwendet.
    */
    public override DeviceType[] GetModuleTypes()
    {
        List<DeviceType> allowed = null;
        // Returns null when the link already holds the maximum number of modules, so no further
        // type can be offered.
        if (moduleLinks.Count >= LinkBase.MaxModulesPerLink)
            return null;
        allowed = new List<DeviceType>(2);
        // The primary link accepts OPC and OPCServer modules; every other direction accepts only
        // OPCOut.
        if (dir == LinkDirection.Primary)
        {
            allowed.Add(DeviceType.OPC);
            allowed.Add(DeviceType.OPCServer);
        }
        else
            allowed.Add(DeviceType.OPCOut);
        return LinkBase.ToDeviceTypeArray(allowed);
    }

    public override bool IsDeletable
    {
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        get
        {
            return false;
        }
    }


}
