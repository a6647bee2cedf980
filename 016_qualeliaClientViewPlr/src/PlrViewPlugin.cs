/*
 * Registers a single view type, described by its resource text and small and large icons, and
 * creates PlrView instances and PlrViewPreferences for that type. SetHost stores the host in a
 * static field shared by every plugin instance, so the one-argument CreateView and GetPreferences
 * and GetChannelIdParser use whichever host was set last, or null before any SetHost call.
 * GetChannels scans saved layout XML and lets each known view object type add the channel ids it
 * needs. The static Profiler is also read and written by CommandButtonSettings for registry
 * defaults.
 */
namespace qualelia.Client.View.Plr
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using System.Xml;
    using qualelia.View.Utility;
    using qualelia.Client.Data;

    #endregion

    class PlrViewPlugin : IViewPlugin2
    {
        #region Private Members

        private ViewInfo[] views;
        /// <summary>
        /// Static, so a later SetHost on any instance replaces the host for all of them.
        /// </summary>
        static private IViewHost host;

        /// <summary>
        /// Shared registry store for per-user default settings of the view objects in this plugin.
        /// </summary>
        static public Profiler Profiler = new Profiler(@"Software\qualelia\draleTor");

        public PlrViewPlugin()
        {
            views = new ViewInfo[] {
                                       new ViewInfo(PlrView.PluginViewType,
                                           Properties.Resources.PlrDescription,
                                           Properties.Resources.plr_small,
                                           Properties.Resources.plr_large)
                                       };
        }

        #endregion

        #region IViewPlugin Members

        static public IViewHost DefaultHost
        {
            get { return host; }
        }

        /// <summary>
        /// Returns null if no host is set, if the host does not implement IViewHost3, or if the
        /// service it returns is not an IChannelIdParser.
        /// </summary>
        static public IChannelIdParser GetChannelIdParser()
        {
            IViewHost3 host3 = host as IViewHost3;
            if (host3 != null)
                return host3.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
            else
                return null;
        }

        public void SetHost(IViewHost host)
		{
            PlrViewPlugin.host = host;
		}

		public ViewInfo[] GetViews()
		{
            return views;
		}

		public IView CreateView(string viewType)
		{
            return CreateView(viewType, host);
        }

        public IView CreateView(string viewType, IViewHost host)
        {
            // Only the type advertised in the views array is accepted, and any other string
            // throws.
            if (viewType != PlrView.PluginViewType)
                throw new Exception("Unknow viewtype!!");

            PlrView view = new PlrView(host);
            return view;
        }

        public void GetChannels(XmlNode parentNode, List<string> channels)
        {
            // The descendant axis matches PlrView elements at any depth below parentNode, and
            // ViewObject elements at any depth below each of them.
            XmlNodeList plrViewNodes = parentNode.SelectNodes("descendant::PlrView");

            foreach (XmlNode plrViewNode in plrViewNodes)
            {
                XmlNodeList viewObjectNodes = plrViewNode.SelectNodes("descendant::ViewObject");
                foreach (XmlNode viewObjectNode in viewObjectNodes)
                {
                    string strType = viewObjectNode.Attributes["Type"].Value;
                    // Types that ViewObjectManager does not recognise return null and add no
                    // channels.
                    ViewObjectInfo info = ViewObjectManager.GetViewObjectInfo(strType);
                    if (info != null)
                        info.GetChannels(viewObjectNode, channels);
                }
            }

        }

        public IViewPreferences GetPreferences()
        {
            return GetPreferences(host);
        }

        public IViewPreferences GetPreferences(IViewHost host)
        {
            // Each call builds a new preferences object bound to the given host.
            return new PlrViewPreferences(host);
        }

        #endregion
   }
}
