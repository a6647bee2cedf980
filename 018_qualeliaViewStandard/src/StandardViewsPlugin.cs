/*
 * Publishes a single view type, DigiMeter, and creates its views and its preferences page. The
 * host passed to SetHost is kept in a static field that every instance shares, and the overloads
 * without a host argument use it. A host name of "PLR", given to the constructor, is passed into
 * each DigiMeter and each DigiSettings the plug-in makes. GetChannels collects the channel ids
 * stored in a view's XML so the host can see which channels it uses.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Client.View;

namespace qualelia.View.Standard
{
    /// <summary>
    /// The plug-in of the standard views: offers the DigiMeter and keeps the registry defaults.
    /// </summary>
    internal class StandardViewsPlugin : IViewPlugin2, IViewPlugin
    {
        private bool plrHost = false;

        /// <summary>
        /// Static, so the most recent SetHost call from any instance wins. It is null until SetHost
        /// is called.
        /// </summary>
        private static IViewHost host = null;
        static StandardViewsPlugin()
        {
            // The registry profiler is created once, before the class is first used, and shared by
            // all instances through Profiler.
            profiler = new View.Utility.Profiler("Software\\qualelia\\qualeliaPda\\Preferences\\StandardViews");
        }

        private static View.Utility.Profiler profiler;

        public static View.Utility.Profiler Profiler
        {
            get { return profiler; }
        }

        public StandardViewsPlugin()
        {
            views = new ViewInfo[] { new ViewInfo(DigiMeter.PluginViewType, Properties.Resources.DigiMeter, Properties.Resources.digi_small, Properties.Resources.digi_small) };
        }

        public StandardViewsPlugin(string hostName)
            : this()
        {
            // Exact, case-sensitive comparison. Any other name, or the parameterless constructor,
            // leaves plrHost false.
            plrHost = (hostName == "PLR");
        }

        #region IViewPlugin Members

        public void SetHost(IViewHost host)
        {
            StandardViewsPlugin.host = host;
        }

        private ViewInfo[] views;

        public ViewInfo[] GetViews()
        {
            return views;
        }

        public IView CreateView(String viewType)
        {
            return CreateView(viewType, host);
        }

        public IView CreateView(string viewType, IViewHost host)
        {
            // Only the DigiMeter type is known. Any other string throws.
            if (viewType == DigiMeter.PluginViewType)
                return new DigiMeter(plrHost, host);
            else
                throw new Exception("Unknown view type!");
        }

        public void GetChannels(XmlNode parentNode, List<string> channels)
        {
            // The XPath picks every channelId element at any depth below parentNode. Empty texts
            // are skipped, but repeated ids are added each time.
            foreach (XmlNode channelNode in parentNode.SelectNodes("descendant::channelId"))
            {
                if (channelNode.InnerText != "")
                    channels.Add(channelNode.InnerText);
            }
        }

        public IViewPreferences GetPreferences()
        {
            return GetPreferences(host);
        }

        public IViewPreferences GetPreferences(IViewHost host)
        {
            View.Utility.GenericViewProperties genericViewProps = new View.Utility.GenericViewProperties();
            // Passes showingDefaults as true, so the page hides the channel rows and its
            // SaveProperties writes the registry defaults.
            genericViewProps.AddNode(Properties.Resources.DigiMeter, Properties.Resources.digi_small,
                new DigiPropControl(new DigiSettings(plrHost), true, host), null);
            return genericViewProps;
        }

        #endregion
    }
}
