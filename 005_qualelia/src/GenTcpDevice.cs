/*
 * Configures a generic TCP interface node whose one setting, a port list, is kept in the driver
 * key GENTCPPortList_str as raw text plus parsed data. The constructor attaches a single
 * TcpLinkModule. PortList keeps the text and the parsed data in step. XML save and load carry the
 * list, and Validate rejects lists that fail to parse or that repeat a port.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using qualelia;
using qualelia.Utility;

[Serializable]
public class GenTcpDevice : InterfaceNode
{
	public GenTcpDevice(ModuleHost file, IoConfig sys) : base(file, sys)
	{
		links = new ArrayList(1);
		links.Add(new TcpLinkModule(0, this));
		try
		{
			SettingEntry keyValuePair = sys.FindDriverKey("GENTCPPortList_str");
			keyValuePair.data = PortListParser.Parse(keyValuePair.str);
		}
		catch (Exception)
		{
		}
		this.RegisterDriver();
	}

	public string PortList
	{
		get
		{
			return base.config.FindDriverKey("GENTCPPortList_str").str;
		}
		set
		{
			try
			{
				SettingEntry keyValuePair = base.config.FindDriverKey("GENTCPPortList_str");
				keyValuePair.str = value;
				keyValuePair.data = PortListParser.Parse(value);
			}
			catch (Exception)
			{
			}
		}
	}

	public List<ushort> GetPortNumbers()
	{
		return PortListParser.ToPortList(base.config.FindDriverKey("GENTCPPortList_str").str);
	}

	public override XmlElement ToXml(XmlDocument ho, bool all)
	{
		XmlElement moduleElement = null;
		XmlElement portListElement;
		XmlNode linksNode = null;
		portListElement = null;
		moduleElement = base.ToXml(ho, all);
		// If there is no Links child, linksNode is null and InsertBefore appends PortList at the
		// end instead.
		linksNode = moduleElement.SelectSingleNode("child::Links");
		portListElement = ho.CreateElement("PortList");
		portListElement.InnerText = this.PortList;
		moduleElement.InsertBefore(portListElement, linksNode);
		return moduleElement;
	}

	public override void LoadFromXml(XmlNode node, int version, bool all)
	{
		string text = null;
		base.LoadFromXml(node, version, all);
		text = XmlHelper.LoadElementString(node, "PortList", "old");
		// A missing PortList element yields the "old" default, and the list is rebuilt from the
		// PortNr and PortDepth elements. With their defaults of 5010 and 8, lastPort is 5017 and
		// text becomes "5010-5017". A depth of 1 gives "5010", and a depth of 0 or less gives an
		// empty list.
		if (text == "old")
		{
			int firstPort = XmlHelper.LoadElementInt(node, "PortNr", 5010);
			int portDepth = XmlHelper.LoadElementInt(node, "PortDepth", 8);
			if (portDepth <= 0)
			{
				text = "";
			}
			else if (portDepth == 1)
			{
				text = firstPort.ToString();
			}
			else
			{
				int lastPort = firstPort + portDepth - 1;
				text = firstPort.ToString() + "-" + lastPort.ToString();
			}
		}
		this.PortList = text;
	}

	public override bool Validate(ValidationContext context, bool all)
	{
		List<ushort> list = null;
		bool result;
		try
		{
			list = this.GetPortNumbers();
			// Sorting puts equal ports next to each other, so one pass over neighbours finds any
			// repeat: [5012, 5010, 5012] sorts to [5010, 5012, 5012] and fails.
			list.Sort();
			for (int i = 1; i < list.Count; i++)
			{
				if (list[i - 1] == list[i])
				{
					throw new Exception("Duplicate ports");
				}
			}
			result = true;
		}
		catch (Exception)
		{
			context.HasErrors = true;
			context.AddMessage(qualeliaMessageType.Error, Localizer.GetString("InvalidPortList"));
			result = false;
		}
		return result;
	}

	public void RegisterDriver()
	{
		IoMap ioMap = IoConfig.SharedKeyProvider;
		if (ioMap == null)
		{
			return;
		}
		ioMap.CheckFreeMask(ConnectionType.GenTcp, 0);
	}
}
