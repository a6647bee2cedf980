/*
 * The missing half of ChannelGroup (the Simadyn/TDC request interface): its constructor, the
 * request state posted by IoConfig and the clean-up of the channel lists; CSDChannel is one
 * requested channel of a controller.
 */
using System;
using System.Collections;

public partial class ChannelGroup
{
	protected bool todReadValid;

	public ChannelGroup(ModuleHost host, IoConfig config)
		: base(host, config)
	{
		settings = new ControllerSettings(host.Type == ConnectionType.TDC_Request);
		settings.LoadFromRegistry();
		channels = new ArrayList[] { new ArrayList(), new ArrayList() };
		links.Add(new ModuleHost2(0, this));
	}

	/// <summary>is the time of day of the controllers read with the requests</summary>
	public bool TodReadValid
	{
		get { return todReadValid; }
	}

	public void PostTodReadOptions(bool timeValid)
	{
		todReadValid = timeValid;
	}

	/// <summary>drops channels listed twice (same full name) so each symbol is requested once</summary>
	protected void FixMasterLinksSlaveSymbol(bool keepLast)
	{
		Hashtable seen = new Hashtable();
		foreach (ArrayList list in channels)
		{
			for (int i = 0; i < list.Count; i++)
			{
				string name = ((qualelia.IoConfiguration.CSDChannel)list[i]).FullName;
				if (seen.ContainsKey(name))
					list.RemoveAt(i--);
				else
					seen[name] = true;
			}
		}
	}
}

namespace qualelia.IoConfiguration
{
	[Serializable]
	public class CSDChannel
	{
		public string FullName = string.Empty;
		public string ShortName = string.Empty;
		public int MaxSignals = 32;
		public int Timebase;

		public CSDChannel()
		{
		}

		public CSDChannel(string controller, string shortName)
		{
			ShortName = shortName;
			FullName = string.IsNullOrEmpty(controller) ? shortName : controller + "." + shortName;
		}
	}
}
