/*
 * Holds the server-level settings node for generic UDP and installs one UdpModule as link 0. The
 * port list is kept as text in the GENUDPPortList_str driver key, with its parsed form in that
 * entry's data. _Deleted reads and writes the text, GetPorts parses it into port numbers, and
 * ToXml and LoadFromXml store it as a PortList element. Validate reports lists that repeat a port
 * or fail to parse.
 */
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.Xml;

[Serializable]
public class UdpServerSettings : InterfaceNode
{
    public UdpServerSettings(ModuleHost pHost, IoConfig pConfig) :
        base(pHost, pConfig)
    {
        links = new System.Collections.ArrayList(1);
        links.Add(new UdpModule(0, this));
        // Any exception while finding or parsing the key is discarded, leaving data unchanged, so
        // construction still completes.
        try
        {
            SettingEntry portEntry = pConfig.FindDriverKey("GENUDPPortList_str");
            portEntry.data = PortListParser.Parse(portEntry.str);
        }
        catch (Exception)
        {
        }
        // Calls CheckFreeMask for GenUdp with 0 on the shared IoMap, when one exists.
        ApplyPortList();
    }

    public void ApplyPortList()
    {
        IoMap map = IoConfig.SharedKeyProvider;
        if (map != null)
        {
            map.CheckFreeMask(ConnectionType.GenUdp, 0);
        }
    }

    /// <summary>
    /// set & get the list of ports used for UDP communication
    /// </summary>
    public string _Deleted
    {
        get
        {
            return config.FindDriverKey("GENUDPPortList_str").str;
        }
        set
        {
            try
            {
                SettingEntry portEntry = config.FindDriverKey("GENUDPPortList_str");
                // The text is stored before parsing, so an unparsable list is kept as text while
                // data keeps its previous value.
                portEntry.str = value;
                portEntry.data = PortListParser.Parse(value);
            }
            catch (Exception)
            {
            }
        }
    }

    public List<ushort> GetPorts()
    {
        // The stored text is parsed again on each call, instead of using the cached data.
        return PortListParser.ToPortList(config.FindDriverKey("GENUDPPortList_str").str);
    }
		
    public override XmlElement ToXml(XmlDocument docu, bool bExport)
    {
        XmlElement el = null;

        el = base.ToXml(docu, bExport);
        XmlNode rightBeforeNode = el.SelectSingleNode("child::Links");
        XmlElement portList = docu.CreateElement("PortList");
        portList.InnerText = _Deleted;
        el.InsertBefore(portList, rightBeforeNode);
        return el;
    }

    public override void LoadFromXml(XmlNode node, int type, bool bImport)
    {
        base.LoadFromXml(node, type, bImport);
        // The fallback "old" marks configurations that have no PortList element.
        string portList = XmlHelper.LoadElementString(node, "PortList", "old");
        if (portList == "old")
        {
            // older configurations store a start port and a number of ports
            int portNr = XmlHelper.LoadElementInt(node, "PortNr", 5010);
            int portDepth = XmlHelper.LoadElementInt(node, "PortDepth", 8);
            if (portDepth <= 0)
            {
                // A depth of zero or less gives an empty list.
                portList = "";
            }
            else if (portDepth == 1)
            {
                portList = portNr.ToString();
            }
            else
            {
                // Example: PortNr 5010 with PortDepth 8 gives lastPort 5017 and the list
                // "5010-5017", which is also the result when neither element exists.
                int lastPort = portNr + portDepth - 1;
                portList = portNr.ToString() + "-" + lastPort.ToString();
            }
        }
        // This goes through the setter, so both the text and the parsed data of the driver key are
        // updated.
        _Deleted = portList;
    }

    public override bool Validate(ValidationContext context, bool bReport)
    {
        try
        {
            List<ushort> ports = GetPorts();
            // Sorting puts equal ports next to each other, so one pass over neighbours finds any
            // duplicate. For example, 5012, 5010, 5012 sorts to 5010, 5012, 5012 and fails at
            // index 2.
            ports.Sort();
            for (int i = 1; i < ports.Count; i++)
            {
                if (ports[i - 1] == ports[i])
                    throw new Exception("Duplicate ports");
            }
            return true;
        }
        catch (Exception)
        {
            // Duplicates and parse failures both end here with the same InvalidPortList error
            // message.
            context.HasErrors = true;
            context.AddMessage(qualelia.qualeliaMessageType.Error, Localizer.GetString("InvalidPortList"));
        }
        return false;
    }
} // end class UdpServerSettings
