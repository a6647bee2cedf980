/*
 * Registers the graph view with the client host. It offers one view type, "TrendGraph", and builds
 * a GraphManager for it. The host given to SetHost is kept in a static field that every instance
 * shares. The parameterless CreateView and GetPreferences, and IsDigital, all use that stored
 * host, so SetHost has to come first. A host name of "PLR" switches both the manager and the
 * preferences into that mode.
 */
using System;
using System.Collections.Generic;
using Client = qualelia.Client;
using ViewInterface = qualelia.Client.View;
using Data = qualelia.Client.Data;
using Resources = qualelia.View.Properties.Resources;
using qualelia.Utility;

namespace qualelia.View
{
	public class GraphManViewPlugin : ViewInterface.IViewPlugin2
	{
		Client.View.ViewInfo[] views;

		private string hostName;

		static ViewInterface.IViewHost defaultHost;

		public GraphManViewPlugin()
			: this(null)
		{
		}

		public GraphManViewPlugin(string hostName)
		{
			this.hostName = hostName;
			views = new ViewInterface.ViewInfo[]{
                new ViewInterface.ViewInfo("TrendGraph",Resources.Recorder_Description, Resources.trending_small, Resources.trending)
			};
		}

		public static ViewInterface.IViewHost DefaultHost
		{
			get
			{
				return defaultHost;
			}
		}

		/// <summary>
		/// Returns null when the host does not implement IViewHost3 or does not provide the parser
		/// service.
		/// </summary>
		public static Client.Data.IChannelIdParser GetChannelIdParser(ViewInterface.IViewHost host)
		{
			ViewInterface.IViewHost3 host3 = host as ViewInterface.IViewHost3;
			if (host3 != null)
				return host3.GetService(typeof(Client.Data.IChannelIdParser)) as Client.Data.IChannelIdParser;
			return null;
		}

		internal static bool IsDigital(string id)
		{
			return defaultHost.DataProvider.IsDigital(id);
		}

		#region IViewPlugin Members

		public void SetHost(ViewInterface.IViewHost host)
		{
			defaultHost = host;
		}

		public qualelia.Client.View.ViewInfo[] GetViews()
		{
			return views;
		}

		public qualelia.Client.View.IView CreateView(string viewType)
		{
			return CreateView(viewType, defaultHost);
		}

		/// <summary>
		/// Collects channel ids from Channel elements below each Recorder element in saved view
		/// XML. It appends to the caller's list without clearing it or checking for duplicates.
		/// </summary>
		public void GetChannels(System.Xml.XmlNode parentNode, List<string> channels)
		{
			System.Xml.XmlNodeList recNodes = parentNode.SelectNodes("descendant::Recorder"); //get the nodes of the recorder
			foreach (System.Xml.XmlNode recNode in recNodes) //for each recorder
			{
				System.Xml.XmlNodeList chNodes = recNode.SelectNodes("descendant::Channel");
				foreach (System.Xml.XmlElement chNode in chNodes)
				{//get the channel id
					string chId = chNode.GetAttribute("Id");
					// Skips empty ids, Util.InvalidId and channels marked Invalid="1".
					if (chId.Length > 0)
						if (chId != Util.InvalidId)
							if (chNode.GetAttribute("Invalid") != "1")
								channels.Add(chId);
				}
			}
		}

		public ViewInterface.IViewPreferences GetPreferences()
		{
			return GetPreferences(defaultHost);
		}

		public ViewInterface.IViewPreferences GetPreferences(ViewInterface.IViewHost host)
		{
			return new ViewPreferencesManager(hostName == "PLR", host);
		}

		#endregion
	
		#region IViewPlugin2 Members

		public qualelia.Client.View.IView CreateView(string viewType, qualelia.Client.View.IViewHost host)
		{
			switch (viewType)
			{
					//create an instance of the recorder manager
				case "TrendGraph":
					{
						return new GraphMan.GraphManager(hostName == "PLR", host);
					}
				default:
					// Any view type other than "TrendGraph" throws.
					throw new Exception("Unknown viewtype!!");
			}
		}

		#endregion
	}

}
