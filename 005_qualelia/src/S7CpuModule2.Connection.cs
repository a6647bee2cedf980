/*
 * The missing half of S7CpuModule2 (S7 analyzer over TCP or PC-CP): its constructor, which picks
 * the connection parameters by device type, and the loading of what SaveToXml writes.
 */
using System;
using System.Xml;
using qualelia.Utility;

public partial class S7CpuModule2
{
    /// <summary>
    /// Chooses the parameter object by device type: S7AnaPCCP gets PCCP parameters and every other
    /// type gets TCP ones. LoadFromXml reads the element set that matches this object.
    /// </summary>
    public S7CpuModule2(IoConfig config, DeviceType type)
        : base(config, type)
    {
        cpuName = string.Empty;
        updateTime = 1;
        if (type == DeviceType.S7AnaPCCP)
            parameters = new PccpConnectionParams();
        else
            parameters = new TcpConnectionParams();
    }

    protected override void LoadFromXml(XmlNode node, int version, bool bSignals, bool bStore)
    {
        cpuName = XmlHelper.LoadElementString(node, "CPUName", cpuName);
        updateTime = XmlHelper.LoadElementInt(node, "UpdateTime", updateTime);
        // Each parameter set is read only when parameters is of that type, from elements with the
        // TCP_ or PCCP_ prefix. Current values are passed as fallbacks for absent elements.
        TcpConnectionParams tcp = parameters as TcpConnectionParams;
        if (tcp != null)
        {
            tcp.ConnTyp = XmlHelper.LoadElementInt(node, "TCP_ConnType", tcp.ConnTyp);
            tcp.Timeout = XmlHelper.LoadElementInt(node, "TCP_Timeout", tcp.Timeout);
            tcp.Dest = XmlHelper.LoadElementString(node, "TCP_Destination", tcp.Dest);
            tcp.Rack = XmlHelper.LoadElementInt(node, "TCP_Rack", tcp.Rack);
            tcp.Slot = XmlHelper.LoadElementInt(node, "TCP_Slot", tcp.Slot);
        }
        PccpConnectionParams pccp = parameters as PccpConnectionParams;
        if (pccp != null)
        {
            pccp.ConnTyp = XmlHelper.LoadElementInt(node, "PCCP_ConnType", pccp.ConnTyp);
            pccp.Timeout = XmlHelper.LoadElementInt(node, "PCCP_Timeout", pccp.Timeout);
            pccp.AccessPoint = XmlHelper.LoadElementString(node, "PCCP_AccessPoint", pccp.AccessPoint);
            pccp.ProtType = XmlHelper.LoadElementInt(node, "PCCP_ProtType", pccp.ProtType);
            pccp.Dest = XmlHelper.LoadElementString(node, "PCCP_Destination", pccp.Dest);
            pccp.Rack = XmlHelper.LoadElementInt(node, "PCCP_Rack", pccp.Rack);
            pccp.Slot = XmlHelper.LoadElementInt(node, "PCCP_Slot", pccp.Slot);
            pccp.PLCNr = XmlHelper.LoadElementInt(node, "PCCP_PLCNr", pccp.PLCNr);
        }
        // Own fields are loaded before the base. Signals are then read through ReadSME only when
        // bSignals is set.
        base.LoadFromXml(node, version, bSignals, bStore);
        if (bSignals)
            ReadSME(node, version, bStore);
    }
}
