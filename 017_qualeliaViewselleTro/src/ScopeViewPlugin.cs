/*
 * Builds scope views and their preference pages for a view host. The parameterless constructor
 * registers a single view type, "ScopeView"; the host-name constructor also sets plrHost when the
 * name is "PLR", and that flag is passed to every ScopeView created and decides which preference
 * tree GetPreferences builds. The host given to SetHost is kept in a static field, so it is shared
 * by all plugin instances and is used by the overloads that take no host; the other overloads use
 * their argument instead.
 */
using System;
using System.Collections.Generic;
using qualelia.Client.View;
using System.Xml;
using qualelia.View.selleTro.Settings;

namespace qualelia.View.selleTro
{
    internal class ScopeViewPlugin : IViewPlugin2, IViewPlugin
    {
        /// <summary>
        /// Stays false for the parameterless constructor and for any host name other than exactly
        /// "PLR" (case-sensitive).
        /// </summary>
        private bool plrHost = false;

        /// <summary>
        /// Null until SetHost is called on any instance; a later SetHost call replaces it for every
        /// instance.
        /// </summary>
        private static IViewHost host = null;
        static ScopeViewPlugin()
        {
            profiler = new View.Utility.Profiler("Software\\qualelia\\qualeliaPda\\Preferences\\ScopeView");
        }

        private static View.Utility.Profiler profiler;

        public static View.Utility.Profiler Profiler
        {
            get { return profiler; }
        }

        public ScopeViewPlugin()
        {
            views = new ViewInfo[] { new ViewInfo("ScopeView", Properties.Resources.ScopeView, Properties.Resources.scope_small, Properties.Resources.scope_large) };
        }

        public ScopeViewPlugin(string hostName)
            : this()
        {
            plrHost = (hostName == "PLR");
        }


        #region IViewPlugin Members

        public void SetHost(IViewHost host)
        {
            ScopeViewPlugin.host = host;
        }


        private ViewInfo[] views;

        public ViewInfo[] GetViews()
        {
            return views;
        }

        public IView CreateView(String viewType)
        {
            // Only "ScopeView" is accepted; any other string, including null, throws.
            if (viewType == "ScopeView")
                return new ScopeView(plrHost, host);
            else
                throw new Exception("Unknown view type!");
        }

        public IView CreateView(string viewType, IViewHost host)
        {
            // Uses the host argument rather than the static host, but still takes plrHost from
            // this instance.
            if (viewType == "ScopeView")
                return new ScopeView(plrHost, host);
            else
                throw new Exception("Unknown view type!");
        }

        public void GetChannels(XmlNode parentNode, List<string> channels)
        {
            // The descendant axis matches channelId elements at any depth under parentNode; their
            // text is appended in document order, with duplicates kept.
            XmlNodeList channelIdNodeList = parentNode.SelectNodes("descendant::channelId");
            foreach (XmlNode channelNode in channelIdNodeList)
            {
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
            // Loaded anew on each call, and the same settings object is handed to every page built
            // below.
            ScopeManagerSettings settings = ScopeManagerSettings.LoadFromRegistry(plrHost);
            // The PLR host gets only the main page, with its second flag true; other hosts get the
            // main page with child pages beneath it.
            if (plrHost)
            {
                genericViewProps.AddNode(Properties.Resources.ScopeView, Properties.Resources.scope_small,
                    null, typeof(ControlMain), new object[] { true, true, settings });
            }
            else
            {
                IViewPreferencesNode node = genericViewProps.AddNode(Properties.Resources.ScopeView, Properties.Resources.scope_small,
                    null, typeof(ControlMain), new object[] { true, false, settings }); 

                genericViewProps.AddNode(Properties.Resources.Signals, Properties.Resources.signals_small, 
                    node,typeof(ControlSignals), new object[] { true, settings, host });

                genericViewProps.AddNode(Properties.Resources.BaseAxis, Properties.Resources.x_axis,
                    node, typeof(ControlAxisBase), new object[] { true, settings.axisBaseSettings, host });

                genericViewProps.AddNode(Properties.Resources.ValueAxis, Properties.Resources.y_axis,
                    node, typeof(ControlAxisValue), new object[] { true, settings, 0 }); // single axisValueSettings, id=0

                genericViewProps.AddNode(Properties.Resources.Trigger, Properties.Resources.trigger_small,
                    node, typeof(ControlTrigger), new object[] { true, settings, null });

                node.Nodes.Add(new View.Utility.PrintPropertiesNode(Properties.Resources.ScopeView, Properties.Resources.scope_small,
                    new PrintSettings()));
            }
            return genericViewProps;
        }

        #endregion
    }
}
