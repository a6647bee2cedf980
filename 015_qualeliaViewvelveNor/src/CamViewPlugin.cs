/*
 * Registers the camera view plug-in for the host through the assembly attribute and offers exactly
 * one view type, whose views it creates as CamView. The host passed to SetHost is kept in a static
 * field, so the one-argument CreateView and GetPreferences use the most recent host. GetChannels
 * lists every channel id in a saved layout. The preferences have a general page, plus a print page
 * unless the host type is Manager.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Client.View;
using qualelia.View.velveNor.Properties;

[assembly: qualelia.Client.View.ViewPluginClass(typeof(qualelia.View.velveNor.CamViewPlugin))]

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Entry of the camera view plug-in: the shell creates it without arguments, the panel host (016)
    /// with "PLR"; the view then runs as a Qpanel view (scenario player and layouts).
    /// </summary>
    internal class CamViewPlugin : IViewPlugin, IViewPlugin2
    {
        /// <summary>
        /// This is static, so all instances share the host that was set last.
        /// </summary>
        private static IViewHost host;
        private HostType hostType = HostType.Pda;
        private ViewInfo[] views;

        static CamViewPlugin()
        {
            // Runs once per process. The overlay defaults and CamViewSettings read their values
            // from this profile.
            Profiler = new qualelia.View.Utility.Profiler("Software\\qualelia\\qualeliaPda\\Preferences\\CamView");
        }

        public static qualelia.View.Utility.Profiler Profiler;

        public CamViewPlugin()
        {
            views = new ViewInfo[] { new ViewInfo(CamView.PluginViewType, Resources.CamView, Resources.cam_small, Resources.cam_large) };
        }

        public CamViewPlugin(string hostName) : this()
        {
            if (hostName == "PLR")
                hostType = HostType.Qpanel;
        }

        public void SetHost(IViewHost host)
        {
            CamViewPlugin.host = host;
        }

        public ViewInfo[] GetViews()
        {
            return views;
        }

        public IView CreateView(string viewType)
        {
            return CreateView(viewType, CamViewPlugin.host);
        }

        public IView CreateView(string viewType, IViewHost host)
        {
            if (viewType == CamView.PluginViewType)
                return new CamView(host, hostType);
            // Any view type other than the one registered throws.
            throw new Exception("Unknown view type!");
        }

        public void GetChannels(XmlNode parentNode, List<string> channels)
        {
            // The descendant search picks up both the camera id and the overlay id that
            // CamControl.SaveToXml writes, and skips empty ids.
            foreach (XmlNode node in parentNode.SelectNodes("descendant::ChannelId"))
                if (node.InnerText.Length > 0)
                    channels.Add(node.InnerText);
        }

        public IViewPreferences GetPreferences()
        {
            return GetPreferences(CamViewPlugin.host);
        }

        public IViewPreferences GetPreferences(IViewHost host)
        {
            qualelia.View.Utility.GenericViewProperties props = new qualelia.View.Utility.GenericViewProperties();
            IViewPreferencesNode node = props.AddNode(Resources.CamView, Resources.cam_small, null,
                typeof(ControlGeneral), new object[] { new CamViewSettings(), true, false });
            if (hostType != HostType.Manager)
                node.Nodes.Add(new qualelia.View.Utility.PrintPropertiesNode(Resources.CamView, Resources.cam_small, new PrintSettings()));
            return props;
        }
    }
}
