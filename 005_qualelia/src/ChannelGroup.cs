using System;
using System.Collections;
using System.Xml;
using qualelia;
using qualelia.IoConfiguration;
using qualelia.Utility;

[Serializable]
public partial class ChannelGroup : InterfaceNode
{
	protected ControllerSettings settings;

	protected ArrayList[] channels;

	public ControllerSettings m_Settings
	{
		get
		{
			ControllerSettings controllerSettings = settings;
			return controllerSettings;
		}
		set
		{
			settings = value;
		}
	}

	public ArrayList[] m_Channels
	{
		get
		{
			ArrayList[] arrayLists = channels;
			return arrayLists;
		}
	}

	public void SetChannel(ArrayList links, int channelIdx)
	{
		if (links == null)
		{
			channels[channelIdx].Clear();
		}
		else
		{
			channels[channelIdx] = links;
		}
		return;
	}

	public void SetChannels(ArrayList[] links)
	{
		int num;
		if (links != null)
		{
			num = 0;
			while (num < (int)channels.Length)
			{
				SetChannel(links[num], num);
				num++;
			}
		}
		else
		{
			int num2 = 0;
			while (num2 < (int)channels.Length)
			{
				channels[num2].Clear();
				num2++;
			}
		}
		return;
	}

	public override bool Validate(ValidationContext context, bool preserve)
	{
		if (preserve)
		{
			settings.SaveToRegistry();
			FixMasterLinksSlaveSymbol(false);
		}
		bool flag = true;
		return flag;
	}

	public override XmlElement ToXml(XmlDocument xmlDoc, bool forceEditable)
	{
		int num;
		XmlElement xmlElement;
		CSDChannel cSDChannel;
		XmlElement xmlElement1 = null;
		int num1;
		XmlElement xmlElement2;
		XmlElement xmlElement3;
		XmlNode xmlNodes = null;
		XmlElement xmlElement4 = null;
		xmlElement2 = null;
		cSDChannel = null;
		xmlElement = null;
		xmlElement1 = base.ToXml(xmlDoc, forceEditable);
		xmlNodes = xmlElement1.SelectSingleNode("child::Links");
		xmlElement4 = settings.SaveToXml(xmlDoc);
		xmlElement1.InsertBefore(xmlElement4, xmlNodes);
		num = 0;
		while (num < (int)channels.Length)
		{
			int num2 = num;
			xmlElement2 = xmlDoc.CreateElement(string.Concat("Channels", num2.ToString()));
			xmlElement1.InsertBefore(xmlElement2, xmlNodes);
			num1 = 0;
			while (num1 < channels[num].Count)
			{
				cSDChannel = (CSDChannel)channels[num][num1];
				xmlElement = xmlDoc.CreateElement("Channel");
				xmlElement2.AppendChild(xmlElement);
				XmlHelper.AddElement(xmlElement, "FullName", cSDChannel.FullName);
				XmlHelper.AddElement(xmlElement, "ShortName", cSDChannel.ShortName);
				XmlHelper.AddElement(xmlElement, "MaxSignals", cSDChannel.MaxSignals);
				XmlHelper.AddElement(xmlElement, "Timebase", cSDChannel.Timebase);
				num1++;
			}
			num++;
		}
		xmlElement3 = xmlElement1;
		return xmlElement3;
	}

	public override void LoadFromXml(XmlNode signalConfigurationNode, int resultVersion, bool isHardwareInput)
	{
		CSDChannel cSDChannel;
		int num;
		int num1;
		XmlNodeList elementsByTagName;
		XmlElement xmlElement = null;
		elementsByTagName = null;
		XmlNode xmlNodes = null;
		cSDChannel = null;
		base.LoadFromXml(signalConfigurationNode, resultVersion, isHardwareInput);
		settings.LoadFromXml(signalConfigurationNode);
		num = 0;
		while (num < (int)channels.Length)
		{
			int num2 = num;
			xmlElement = signalConfigurationNode[string.Concat("Channels", num2.ToString())];
			if (xmlElement != null)
			{
				elementsByTagName = xmlElement.GetElementsByTagName("Channel");
				num1 = 0;
				while (num1 < elementsByTagName.Count)
				{
					xmlNodes = elementsByTagName.Item(num1);
					cSDChannel = new CSDChannel()
					{
						FullName = XmlHelper.LoadElementString(xmlNodes, "FullName", string.Empty),
						ShortName = XmlHelper.LoadElementString(xmlNodes, "ShortName", string.Empty),
						MaxSignals = XmlHelper.LoadElementInt(xmlNodes, "MaxSignals", 32),
						Timebase = XmlHelper.LoadElementInt(xmlNodes, "Timebase", 0)
					};
					channels[num].Add(cSDChannel);
					num1++;
				}
			}
			num++;
		}
		return;
	}
}
