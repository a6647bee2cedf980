/*
 * Exposes the gauge panel as one view type to the plug-in host. The host object passed to SetHost
 * is kept in a static field shared by all instances; the parameterless CreateView and
 * GetPreferences pass it on.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Client.View;

namespace qualelia.Views.Gauges
{
    /// <summary>
    /// The plug-in of the gauge panel: offers the GaugePanel view.
    /// </summary>
    internal class GaugesPlugin : IViewPlugin2, IViewPlugin
    {
        private static IViewHost host = null;

        public GaugesPlugin()
        {
            views = new ViewInfo[] { new ViewInfo(GaugePanel.PluginViewType, Properties.Resources.GaugePanel, Properties.Resources.prop_small, Properties.Resources.prop_small) };
        }

        public GaugesPlugin(string hostName)
            : this()
        {
        }

        #region IViewPlugin Members

        public void SetHost(IViewHost host)
        {
            GaugesPlugin.host = host;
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
            // Any other view type string throws.
            if (viewType == GaugePanel.PluginViewType)
                return new GaugePanel(host);
            else
                throw new Exception("Unknown view type!");
        }

        /// <summary>The channels are the names of the container's input values.</summary>
        public void GetChannels(XmlNode parentNode, List<string> channels)
        {
            // Collects the Name attribute of every InputValue element at any depth below
            // parentNode. Empty names are skipped, duplicates are kept, and the results are
            // appended to the caller's list.
            foreach (XmlNode node in parentNode.SelectNodes("descendant::InputValue/@Name"))
            {
                if (node.Value != "")
                    channels.Add(node.Value);
            }
        }

        public IViewPreferences GetPreferences()
        {
            return GetPreferences(host);
        }

        public IViewPreferences GetPreferences(IViewHost host)
        {
            // the gauge panel keeps no defaults
            return new qualelia.View.Utility.GenericViewProperties();
        }

        #endregion
    }
}
