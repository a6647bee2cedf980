/*
 * Holds a group's controller settings plus an array of channel lists, one list per group index,
 * and converts them to and from XML. ToXml writes the base element, then the settings, then one
 * "ChannelsN" element per group, all placed ahead of the "Links" child. LoadFromXml reads back in
 * the same order and appends each channel it finds to the matching list. SetChannel and
 * SetChannels replace or empty those lists, and Validate saves the settings to the registry only
 * when asked to preserve them.
 */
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

	/// <summary>
	/// Indexed by group number; each element holds CSDChannel objects, which ToXml casts back from
	/// the list.
	/// </summary>
	protected ArrayList[] channels;

	public ControllerSettings m_Settings
	{
		get
		{
			return settings;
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
			return channels;
		}
	}

	/// <summary>
	/// A null list empties the existing list in place and keeps the same object; a non-null list is
	/// stored by reference, so the caller's list and this group share it afterwards.
	/// </summary>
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

	/// <summary>
	/// A non-null array must hold at least channels.Length entries, one per group; a null array
	/// empties every existing list.
	/// </summary>
	public void SetChannels(ArrayList[] links)
	{
		int num;
		if (links != null)
		{
			num = 0;
			while (num < channels.Length)
			{
				SetChannel(links[num], num);
				num++;
			}
		}
		else
		{
			int channelIdx = 0;
			while (channelIdx < channels.Length)
			{
				channels[channelIdx].Clear();
				channelIdx++;
			}
		}
		return;
	}

	/// <summary>
	/// Only a preserving call saves settings and calls FixMasterLinksSlaveSymbol; both paths report
	/// success.
	/// </summary>
	public override bool Validate(ValidationContext context, bool preserve)
	{
		if (preserve)
		{
			settings.SaveToRegistry();
			FixMasterLinksSlaveSymbol(false);
		}
		return true;
	}

	public override XmlElement ToXml(XmlDocument xmlDoc, bool forceEditable)
	{
		int groupIdx;
		XmlElement channelElement;
		CSDChannel channel;
		XmlElement moduleElement = null;
		int channelIdx;
		XmlElement channelsElement;
		XmlNode linksNode = null;
		XmlElement settingsElement = null;
		channelsElement = null;
		channel = null;
		channelElement = null;
		moduleElement = base.ToXml(xmlDoc, forceEditable);
		// When no "Links" child exists, linksNode is null and InsertBefore appends at the end
		// instead.
		linksNode = moduleElement.SelectSingleNode("child::Links");
		settingsElement = settings.SaveToXml(xmlDoc);
		moduleElement.InsertBefore(settingsElement, linksNode);
		groupIdx = 0;
		while (groupIdx < channels.Length)
		{
			// Groups are numbered from zero, so two groups produce "Channels0" and then
			// "Channels1", in that order, before "Links".
			channelsElement = xmlDoc.CreateElement(string.Concat("Channels", groupIdx.ToString()));
			moduleElement.InsertBefore(channelsElement, linksNode);
			channelIdx = 0;
			while (channelIdx < channels[groupIdx].Count)
			{
				channel = (CSDChannel)channels[groupIdx][channelIdx];
				channelElement = xmlDoc.CreateElement("Channel");
				channelsElement.AppendChild(channelElement);
				XmlHelper.AddElement(channelElement, "FullName", channel.FullName);
				XmlHelper.AddElement(channelElement, "ShortName", channel.ShortName);
				XmlHelper.AddElement(channelElement, "MaxSignals", channel.MaxSignals);
				XmlHelper.AddElement(channelElement, "Timebase", channel.Timebase);
				channelIdx++;
			}
			groupIdx++;
		}
		return moduleElement;
	}

	public override void LoadFromXml(XmlNode signalConfigurationNode, int resultVersion, bool isHardwareInput)
	{
		CSDChannel channel;
		int groupIdx;
		int channelIdx;
		XmlNodeList elementsByTagName;
		XmlElement channelsElement = null;
		elementsByTagName = null;
		XmlNode channelNode = null;
		channel = null;
		base.LoadFromXml(signalConfigurationNode, resultVersion, isHardwareInput);
		settings.LoadFromXml(signalConfigurationNode);
		groupIdx = 0;
		while (groupIdx < channels.Length)
		{
			// The element indexer takes the first child with that name; a missing group element
			// leaves that list untouched.
			channelsElement = signalConfigurationNode[string.Concat("Channels", groupIdx.ToString())];
			if (channelsElement != null)
			{
				// GetElementsByTagName also matches nested "Channel" elements, not only direct
				// children.
				elementsByTagName = channelsElement.GetElementsByTagName("Channel");
				channelIdx = 0;
				while (channelIdx < elementsByTagName.Count)
				{
					channelNode = elementsByTagName.Item(channelIdx);
					// Missing fields fall back to empty names, 32 for MaxSignals and 0 for
					// Timebase.
					channel = new CSDChannel()
					{
						FullName = XmlHelper.LoadElementString(channelNode, "FullName", string.Empty),
						ShortName = XmlHelper.LoadElementString(channelNode, "ShortName", string.Empty),
						MaxSignals = XmlHelper.LoadElementInt(channelNode, "MaxSignals", 32),
						Timebase = XmlHelper.LoadElementInt(channelNode, "Timebase", 0)
					};
					// The lists are not cleared first, so loading into lists that already hold
					// channels appends to them.
					channels[groupIdx].Add(channel);
					channelIdx++;
				}
			}
			groupIdx++;
		}
		return;
	}
}
