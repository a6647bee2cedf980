/*
 * Holds two groups of I/O configuration settings as public fields and copies them to and from a
 * registry section and an XML element. TcpWatchdogSettings keeps the heartbeat link parameters
 * under the fixed TCPWatchdog section. ControllerSettings keeps addressbook and detection options
 * under a section chosen once in its constructor. Each class uses the same key names in the
 * registry and in XML. SaveToXml returns a detached element that the caller must append, and
 * LoadFromXml takes the parent node and looks that element up by name.
 */
using System;
using System.Xml;
using qualelia.Utility;


/// <summary>
/// Until a load method runs, a new instance holds C# defaults (zero, false, null).
/// </summary>
[Serializable]
public class TcpWatchdogSettings
{
	public bool Enabled;			// enable the alive watchdog
	public int CycleTime;			// time between 2 telegrams in second

	public int PortNr;				// ipPortNr
	public string Address;			// IP-Address
	public bool ActiveNode;			// Active Node: we are the one sending the heartbeat
	public bool Udp;			    // trasfer Mode TCP or UDP
	public bool Binary;             // transfer Mode Ascii or Binary(not used in thisversion)

	public TcpWatchdogSettings()
	{
	}
	/// <summary>
	/// Address is compared ignoring case, so "Host" and "host" count as equal, and two null
	/// addresses also compare equal.
	/// </summary>
	public bool IsEqualTo(TcpWatchdogSettings wd)
	{
		if(Enabled != wd.Enabled) return false;
		if(CycleTime != wd.CycleTime) return false;

		if(PortNr != wd.PortNr) return false;
		if(ActiveNode != wd.ActiveNode) return false;
        if (Udp != wd.Udp) return false;
		
        if (Binary != wd.Binary) return false;

		if(String.Compare(Address, wd.Address, true) != 0) return false;
		return true;
	}

	#region Loading & Saving from the registry
	/// <summary>
	/// Each value falls back to its default when missing, so an empty section yields a disabled
	/// watchdog with CycleTime 10, PortNr 40001, an empty Address and Binary true.
	/// </summary>
	public void LoadFromRegistry()
	{
		RegistryStore ra = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");
		Enabled = ra.ReadBool("TCPWatchdog", "Enabled", false);
		CycleTime = ra.ReadInt("TCPWatchdog", "CycleTime", 10);
		PortNr = ra.ReadInt("TCPWatchdog", "PortNr", 40001);
		Address = ra.ReadString("TCPWatchdog", "Address", "");
		ActiveNode = ra.ReadBool("TCPWatchdog", "ActiveNode", false);
        Udp = ra.ReadBool("TCPWatchdog", "UDP", false);
        Binary = ra.ReadBool("TCPWatchdog", "Binary", true);
	}
	public void SaveToRegistry()
	{
		RegistryStore ra = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");
		ra.Write("TCPWatchdog", "Enabled", Enabled);
		ra.Write("TCPWatchdog", "CycleTime", CycleTime);
		ra.Write("TCPWatchdog", "PortNr", PortNr);
		ra.Write("TCPWatchdog", "Address", Address);
		ra.Write("TCPWatchdog", "ActiveNode", ActiveNode);
        ra.Write("TCPWatchdog", "UDP", Udp);
        ra.Write("TCPWatchdog", "Binary", Binary);
	}
	#endregion

	#region XmlSave
	/// <summary>
	/// node must be the parent of the TCPWatchdogSettings element, and if that child is absent
	/// nothing changes. Elements that are present replace the current values. Missing elements keep
	/// the current values, except Udp and Binary, which become false when their element is missing.
	/// </summary>
	public void LoadFromXml(XmlNode node)
	{
		XmlNode n=null;
		n = node.SelectSingleNode("TCPWatchdogSettings");
		if(n==null)
			return;
		Enabled =			qualelia.Utility.XmlHelper.LoadElementBool(n, "Enabled", Enabled);
		CycleTime =			qualelia.Utility.XmlHelper.LoadElementInt(n, "CycleTime", CycleTime);
		PortNr =			qualelia.Utility.XmlHelper.LoadElementInt(n, "PortNr", PortNr);
		Address =			qualelia.Utility.XmlHelper.LoadElementString(n, "Address", Address);
		ActiveNode =		qualelia.Utility.XmlHelper.LoadElementBool(n, "ActiveNode", ActiveNode);
        Udp =               qualelia.Utility.XmlHelper.LoadElementBool(n, "UDP", false);
        Binary =            qualelia.Utility.XmlHelper.LoadElementBool(n, "Binary", false);
	}
	/// <summary>
	/// doc creates the element but does not attach it; the caller appends it where a later
	/// LoadFromXml call finds it as a direct child.
	/// </summary>
	public XmlElement SaveToXml(XmlDocument doc)
	{
        XmlElement nodeSettings = doc.CreateElement("TCPWatchdogSettings");

		qualelia.Utility.XmlHelper.AddElement(nodeSettings, "Enabled", Enabled);
		qualelia.Utility.XmlHelper.AddElement(nodeSettings, "CycleTime", CycleTime);
		qualelia.Utility.XmlHelper.AddElement(nodeSettings, "PortNr", PortNr);
		qualelia.Utility.XmlHelper.AddElement(nodeSettings, "Address", Address);
		qualelia.Utility.XmlHelper.AddElement(nodeSettings, "ActiveNode", ActiveNode);
        qualelia.Utility.XmlHelper.AddElement(nodeSettings, "UDP", Udp);
        qualelia.Utility.XmlHelper.AddElement(nodeSettings, "Binary", Binary);
			
		return nodeSettings;
	}

	#endregion
}

/// <summary>
/// The constructor flag picks the category "TDC" or "Simadyn", which names both the registry
/// section and the XML element (TDCSettings or SimadynSettings), so the two kinds are stored side
/// by side.
/// </summary>
[Serializable]
public class ControllerSettings
{
	public string AddressbookPath;
	public string AddressbookUserName;
	public string AddressbookPassword;

	public bool EnableDeadProcessorDetection;
	public bool EnableBgtRestartDetection;
	public bool AutoDisableSignals;
	public int Timeout;
	protected bool isTdc;
	protected string category;
    /// <summary>
    /// Reports the tdc flag given to the constructor.
    /// </summary>
    public bool _Deleted { get { return isTdc; } }

    public ControllerSettings(bool tdc)
	{
		isTdc=tdc;
		if(tdc)
			category="TDC";
		else
			category="Simadyn";
	}

	

	#region Loading & Saving from the registry
	public void LoadFromRegistry()
	{
		RegistryStore ra = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");

		// Defaults: path C:\AddressBooks, empty user name and password, all three flags off and
		// Timeout 20.
		AddressbookPath = ra.ReadString(category, "AddressbookPath", "C:\\AddressBooks");
		AddressbookUserName = ra.ReadString(category, "AddressbookUserName", "");
		AddressbookPassword = ra.ReadString(category, "AddressbookPassword", "");
		EnableDeadProcessorDetection = ra.ReadBool(category, "EnableDeadProcessorDetection", false);
		EnableBgtRestartDetection = ra.ReadBool(category, "EnableBgtRestartDetection", false);
		AutoDisableSignals = ra.ReadBool(category, "AutoDisableSignals", false);
		Timeout = ra.ReadInt(category, "Timeout", 20);
	}

	public void SaveToRegistry()
	{
		RegistryStore ra = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");
		ra.Write(category, "AddressbookPath", AddressbookPath);
		ra.Write(category, "AddressbookUserName", AddressbookUserName);
		ra.Write(category, "AddressbookPassword", AddressbookPassword);
		ra.Write(category, "EnableDeadProcessorDetection", EnableDeadProcessorDetection);
		ra.Write(category, "EnableBgtRestartDetection", EnableBgtRestartDetection);
		ra.Write(category, "AutoDisableSignals", AutoDisableSignals);
		ra.Write(category, "Timeout", Timeout);
	}
	#endregion


	#region XmlSave
	public void LoadFromXml(XmlNode node)
	{
		XmlNode n=null;
		// A TDC instance reads only TDCSettings and ignores a SimadynSettings sibling; missing
		// child elements keep the current field values.
		n = node.SelectSingleNode(category+"Settings");
		if(n==null)
			return;
		
		AddressbookPath =			qualelia.Utility.XmlHelper.LoadElementString(n, "AddressbookPath", AddressbookPath);
		AddressbookUserName =		qualelia.Utility.XmlHelper.LoadElementString(n, "AddressbookUserName", AddressbookUserName);
		AddressbookPassword =		qualelia.Utility.XmlHelper.LoadElementString(n, "AddressbookPassword", AddressbookPassword);
		EnableDeadProcessorDetection=	qualelia.Utility.XmlHelper.LoadElementBool(n, "EnableDeadProcessorDetection", EnableDeadProcessorDetection);
		EnableBgtRestartDetection =	qualelia.Utility.XmlHelper.LoadElementBool(n, "EnableBgtRestartDetection", EnableBgtRestartDetection);
		AutoDisableSignals =			qualelia.Utility.XmlHelper.LoadElementBool(n, "AutoDisableSignals", AutoDisableSignals);
		Timeout =				qualelia.Utility.XmlHelper.LoadElementInt(n, "Timeout", Timeout);
	}
	public XmlElement SaveToXml(XmlDocument doc)
	{
		XmlElement nodeSettings = doc.CreateElement(category + "Settings");
		qualelia.Utility.XmlHelper.AddElement(nodeSettings, "AddressbookPath", this.AddressbookPath);
		qualelia.Utility.XmlHelper.AddElement(nodeSettings, "AddressbookUserName", this.AddressbookUserName);
		qualelia.Utility.XmlHelper.AddElement(nodeSettings, "AddressbookPassword", this.AddressbookPassword);
		qualelia.Utility.XmlHelper.AddElement(nodeSettings, "EnableDeadProcessorDetection", EnableDeadProcessorDetection);
		qualelia.Utility.XmlHelper.AddElement(nodeSettings, "EnableBgtRestartDetection", EnableBgtRestartDetection);
		qualelia.Utility.XmlHelper.AddElement(nodeSettings, "AutoDisableSignals", AutoDisableSignals);
		qualelia.Utility.XmlHelper.AddElement(nodeSettings, "Timeout", Timeout);
		return nodeSettings;
	}

	#endregion
}
