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
			string str = base.config.FindDriverKey("GENTCPPortList_str").str;
			return str;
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
		List<ushort> result = PortListParser.ToPortList(base.config.FindDriverKey("GENTCPPortList_str").str);
		return result;
	}

	public override XmlElement ToXml(XmlDocument ho, bool all)
	{
		XmlElement xmlElement = null;
		XmlElement xmlElement2;
		XmlNode xmlNode = null;
		xmlElement2 = null;
		xmlElement = base.ToXml(ho, all);
		xmlNode = xmlElement.SelectSingleNode("child::Links");
		xmlElement2 = ho.CreateElement("PortList");
		xmlElement2.InnerText = this.PortList;
		xmlElement.InsertBefore(xmlElement2, xmlNode);
		XmlElement result = xmlElement;
		return result;
	}

	public override void LoadFromXml(XmlNode node, int version, bool all)
	{
		string text = null;
		base.LoadFromXml(node, version, all);
		text = XmlHelper.LoadElementString(node, "PortList", "old");
		if (text == "old")
		{
			int num = XmlHelper.LoadElementInt(node, "PortNr", 5010);
			int num2 = XmlHelper.LoadElementInt(node, "PortDepth", 8);
			if (num2 <= 0)
			{
				text = "";
			}
			else if (num2 == 1)
			{
				int num3 = num;
				text = num3.ToString();
			}
			else
			{
				int num4 = num + num2 - 1;
				int num5 = num;
				text = num5.ToString() + "-" + num4.ToString();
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
