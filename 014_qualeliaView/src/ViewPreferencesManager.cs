/*
 * Builds and owns the tree of preference nodes for the view's settings dialog, and picks different
 * axis pages depending on the bPlr flag given to the constructor. LoadPreferences fills the tree
 * once. SavePreferences walks the tree depth-first so each node saves its data source, then writes
 * Preferences to the registry. When the host supplies a help namespace, the constructor creates a
 * HelpProvider and also publishes it through ViewPropertiesNode's static HelpProvider property.
 * Dispose therefore clears both references and then disposes the node controls.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.View.Common;
using qualelia.View.GraphMan;
using qualelia.View.Utility;
using System.Drawing;
using qualelia.View.Properties;

namespace qualelia.View
{
    class ViewPreferencesManager : IViewPreferences
    {
        private bool bPlr;
        private IViewHost host;
		protected HelpProvider helpProvider;
		private List<IViewPreferencesNode> nodes;

        public ViewPreferencesManager(bool bPlr, IViewHost host)
        {
            this.bPlr = bPlr;
            this.host = host;
			SetupHelp();
			nodes = new List<IViewPreferencesNode>();
        }

		#region IViewPreferences interface

		public List<IViewPreferencesNode> Nodes
		{
			get { return nodes; }
		}

		public void LoadPreferences()
		{
			// This guard makes loading run only once: a later call keeps the existing tree and any
			// edits held in its nodes.
			if (nodes.Count > 0) return;
			LoadGraphManPreferences();
		}

		public void SavePreferences()
		{
			SavePreferences(nodes);

			// The registry write runs only after every node in the tree has saved its data source.
			Preferences.SaveToRegistry();
		}

		public void Dispose()
		{
			if (helpProvider != null)
			{
				helpProvider.Dispose();
				helpProvider = null;
				// This also resets the static copy set in SetupHelp, which would otherwise still
				// point at the disposed provider.
				ViewPropertiesNode.HelpProvider = null;
			}
			DisposeControls(nodes);
		}

		#endregion
		protected void SetupHelp()
		{
			string helpNamespace = host.HelpNamespace;
			// An empty namespace leaves helpProvider null, and SetHelpTopic then returns without
			// doing anything.
			if (helpNamespace == "") return;
			
			helpProvider = new HelpProvider();
			helpProvider.HelpNamespace = helpNamespace;
			ViewPropertiesNode.HelpProvider = helpProvider;
		}

		protected void SetHelpTopic(Control ctrl, string helpTopic)
		{
			if (helpProvider == null) return;
			helpProvider.SetShowHelp(ctrl, true);
			helpProvider.SetHelpNavigator(ctrl, HelpNavigator.Topic);
			// An empty topic falls back to the default keyword "608.htm".
			if (helpTopic != "")
				helpProvider.SetHelpKeyword(ctrl, helpTopic);
			else
                helpProvider.SetHelpKeyword(ctrl, "608.htm");
		}

		private void LoadGraphManPreferences()
		{
			ViewPropertiesNode nGraphMan = new ViewPropertiesNode(
				GraphManPropertiesTab.DisplayName,
				GraphManPropertiesTab.Image,
				typeof(GraphManPropertiesTab),
                bPlr ? Preferences.PlrGraphMan : Preferences.GraphMan,
                 "629.htm", true);

			nodes.Add(nGraphMan);

			ViewPropertiesNode nGraph = new ViewPropertiesNode(
				Resources.Signals,
                Preferences.ImageList.Images[0],
				typeof (SignalPropertiesTab),
				Preferences.Graph,
                "630.htm", true, host);

			// The Signals node is added under the root in both modes, before any of the axis
			// pages.
			nGraphMan.Nodes.Add(nGraph);

            // In Plr mode the children are the Plr X axis, Plr Y axis and color axis pages, built
            // from the Plr preference objects. Otherwise they are the time axis, Y axis and print
            // pages.
            if (bPlr)
            {
                ViewPropertiesNode nXAxis_plr = new ViewPropertiesNode(
                    PlrXAxisPropertiesControl.DisplayName,
                    PlrXAxisPropertiesControl.Image,
                    typeof(PlrXAxisPropertiesControl),
                    Preferences.PlrXAxis,
                     "", true, host);
                nGraphMan.Nodes.Add(nXAxis_plr);

                ViewPropertiesNode nYAxis_plr = new ViewPropertiesNode(
                    YAxisPropertiesTab.DisplayName,
                    YAxisPropertiesTab.Image,
                    typeof(YAxisPropertiesTab),
                    Preferences.PlrYAxis,
                     "632.htm", true, host);
                nGraphMan.Nodes.Add(nYAxis_plr);

                ViewPropertiesNode nColorAxis = new ViewPropertiesNode(
                    Resources.Recorder_ColorAxis, Preferences.ImageList.Images[8],
                    typeof(ColorAxisPropertiesControl),
                    Preferences.ColorAxis, "", true);
                nGraphMan.Nodes.Add(nColorAxis);

            }
            else
            {
                ViewPropertiesNode nTimeAxis = new ViewPropertiesNode(
                    XAxisPropertiesTab.DisplayName,
                    XAxisPropertiesTab.Image,
                    typeof(XAxisPropertiesTab),
                    Preferences.TimeAxis,
                     "631.htm", true, host);
                nGraphMan.Nodes.Add(nTimeAxis);

                ViewPropertiesNode nYAxis = new ViewPropertiesNode(
                    YAxisPropertiesTab.DisplayName,
                    YAxisPropertiesTab.Image,
                    typeof(YAxisPropertiesTab),
                    Preferences.YAxis,
                     "632.htm", true, host);
                nGraphMan.Nodes.Add(nYAxis);

                GraphMan.PrintPropertiesNode nPrint = new GraphMan.PrintPropertiesNode(
                    GraphManPropertiesTab.DisplayName,
                    GraphManPropertiesTab.Image,
                    Preferences.Print);

                nGraphMan.Nodes.Add(nPrint);
            }
        }

		private void SavePreferences(List<IViewPreferencesNode> nodes)
		{
			// Each parent saves before its children, and the recursion goes down through
			// node.Nodes.
			foreach (IViewPropertiesNode node in nodes)
			{
				node.SaveDatasource(true);
				SavePreferences(node.Nodes);
			}
		}

		private void DisposeControls(List<IViewPreferencesNode> nodes)
		{
			if (nodes == null) return;
			foreach (IViewPreferencesNode node in nodes)
			{
				// Children are disposed before their parent.
				DisposeControls(node.Nodes);
				ViewPropertiesNode vNode = node as ViewPropertiesNode;
				// A ViewPropertiesNode's control is only touched when IsControlCreated is true.
				// Other node types are always checked, and a control that is already disposed is
				// skipped.
				if (vNode == null || vNode.IsControlCreated)
					if (node.PreferencesControl != null && !node.PreferencesControl.IsDisposed)
						node.PreferencesControl.Dispose();
			}
		}
	}
}
