/*
 * Holds the server-level settings node for HMI capture. The constructor installs a single
 * HmiCaptureModule as link 0. ToXml and LoadFromXml add an AllowInaccessibleServers flag, written
 * as "1" or "0", to what the base class saves and loads.
 */
using System;
using System.Xml;

using qualelia.Utility;

[Serializable]
public class CaptureServerSettings : InterfaceNode
{
    /// <summary>
    /// allow inaccessible servers
    /// </summary>
    public bool AllowInaccessibleServers = false;

    public CaptureServerSettings(ModuleHost pHost, IoConfig pConfig) :
        base(pHost, pConfig)
    {
        links = new System.Collections.ArrayList(1);
        links.Add(new HmiCaptureModule(0, this));
        AllowInaccessibleServers = false;
    }

    /// <summary>
    /// set & get the port number neede for TCPIP communication with the server
    /// </summary>
    public int _Deleted
    {
        get
        {
            return config.FindDriverKey("qualeliaCapturePortListen").value;
        }
        set
        {
            // The port is clamped to 1 to 65535, so 0 is stored as 1 and 70000 as 65535.
            config.FindDriverKey("qualeliaCapturePortListen").value = Math.Max(1, Math.Min(65535, value));
        }
    }

    public override XmlElement ToXml(XmlDocument docu, bool bExport)
    {
        XmlElement el = null;

        el = base.ToXml(docu, bExport);
        // The flag goes ahead of the Links child, or at the end if there is none, because
        // InsertBefore with a null reference appends.
        XmlNode right_before = el.SelectSingleNode("child::Links");
        XmlElement ais = docu.CreateElement("AllowInaccessibleServers");
        ais.InnerText = AllowInaccessibleServers ? "1" : "0";
        el.InsertBefore(ais, right_before);

        return el;
    }

    public override void LoadFromXml(XmlNode node, int type, bool bImport)
    {
        base.LoadFromXml(node, type, bImport);
        // A missing element keeps the current flag.
        AllowInaccessibleServers = XmlHelper.LoadElementBool(node, "AllowInaccessibleServers", AllowInaccessibleServers);        
    }
} // end class CaptureServerSettings
