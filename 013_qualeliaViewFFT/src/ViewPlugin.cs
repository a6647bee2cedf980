/*
 * Exposes the FFT view to a plugin host: it advertises one view type, creates FFTView instances
 * for that type, collects channel ids from an XML layout, and builds the preferences tree. The
 * host passed to SetHost is stored statically, so the single-argument CreateView and
 * GetPreferences use whatever host was set last and need SetHost to have been called first. The
 * host name given at construction sets plrHost, which is passed into each FFTView and reduces the
 * preferences to the general and visuals pages.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using qualelia.Client;
using qualelia.Client.View;

namespace qualelia.View.FFT
{
    class ViewPlugin : IViewPlugin, IViewPlugin2
    {
        /// <summary>
        /// Static, so every plugin instance shares the host from the most recent SetHost call.
        /// </summary>
        static private IViewHost host;
        private bool plrHost;
        private ViewInfo[] views;

        static ViewPlugin()
        {
            // The static constructor creates the shared Profiler once, before the class is first
            // used.
            Profiler = new qualelia.View.Utility.Profiler("Software\\qualelia\\qualeliaPda\\Preferences\\FFT");
        }

        public ViewPlugin()
        {
          views = new ViewInfo[]
          {
            new ViewInfo(
              FFTView.PluginViewType,
              Properties.Resources.FFTview,
              Properties.Resources.fft_small,
              Properties.Resources.fft_large)
          };
        }

        public ViewPlugin(string hostName) : this()
        {
          // Only the exact string "PLR" enables the reduced host mode; the parameterless
          // constructor leaves it false.
          plrHost = (hostName == "PLR");
        }

        public void SetHost(IViewHost host)
        {
            ViewPlugin.host = host;
        }

        public ViewInfo[] GetViews()
        {
          return views;
        }

        public IView CreateView(string viewType)
        {
          // Passes the static host, which is still null if SetHost has not run.
          return CreateView(viewType, ViewPlugin.host);
        }

        public IView CreateView(string viewType, IViewHost host)
        {
          if (viewType == FFTView.PluginViewType)
          {
            FFTView v = new FFTView(plrHost, host);
            return v;
          }
          // Any view type other than FFTView.PluginViewType throws here.
          throw new Exception("Unknown view type!");
        }

      public static qualelia.View.Utility.Profiler Profiler;
      
      #region GetChannels

      /// <summary>
      /// Appends to the caller's list without removing duplicates: first the text of every
      /// ChannelId element, then the Id attribute of each Channel element whose Active attribute is
      /// missing or "1".
      /// </summary>
      public void GetChannels(XmlNode parentNode, List<string> channels)
        {
            XmlNodeList nodes = parentNode.SelectNodes("descendant::ChannelId");
            foreach (XmlNode node in nodes)
                channels.Add(node.InnerText);
            nodes = parentNode.SelectNodes("descendant::Channel");
            foreach (XmlNode node in nodes)
            {
                XmlAttribute activeAttrib = node.Attributes["Active"];
                if (activeAttrib == null || activeAttrib.Value == "1")
                    channels.Add(node.Attributes["Id"].Value);
            }
        }

        #endregion GetChannels

        #region GetPreferences

        public IViewPreferences GetPreferences()
        {
          return GetPreferences(ViewPlugin.host);
        }

        public IViewPreferences GetPreferences(IViewHost host)
        {
          qualelia.View.Utility.GenericViewProperties viewProps = new qualelia.View.Utility.GenericViewProperties();

            // One ManagerSettings instance is loaded and the same object is passed to every page.
            ManagerSettings ms = ManagerSettings.LoadFromRegistry(plrHost);
            IViewPreferencesNode parent = viewProps.AddNode(
            Properties.Resources.FFTview,
            Properties.Resources.fft_small, null,
            typeof(Dialogs.ControlGeneral), new object[] { true, ms });

            viewProps.AddNode(
            Properties.Resources.Visuals,
            Properties.Resources.palette, parent,
                typeof(Dialogs.ControlVisuals), new object[] { true, ms });

            // A PLR host gets only the general and visuals pages; other hosts also get the axis,
            // spectra and print pages.
            if (!plrHost)
            {
              viewProps.AddNode(
                Properties.Resources.BaseAxes,
                Properties.Resources.x_axis, parent,
                typeof(Dialogs.ControlAxesBase), new object[] { true, ms, host });
              viewProps.AddNode(
                Properties.Resources.ValueAxes,
                Properties.Resources.y_axis, parent,
                  typeof(Dialogs.ControlAxisValue), new object[] { true, ms, 0 });
              viewProps.AddNode(
                Properties.Resources.Spectra,
                Properties.Resources.signal_trans, parent,
                  typeof(Dialogs.ControlCurve), new object[] { true, ms, 0, host });
              parent.Nodes.Add(new qualelia.View.Utility.PrintPropertiesNode(
                Properties.Resources.FFTview,
                Properties.Resources.fft_small, new PrintSettings()));
            }
            return viewProps;
        }

        #endregion GetPreferences
    }
}
