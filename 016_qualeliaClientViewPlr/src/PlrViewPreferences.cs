/*
 * Builds the preferences tree for the Plr view and passes saving and disposal on to the
 * preferences of each registered view object plugin. LoadPreferences creates a root node that
 * holds each plugin's nodes followed by a print settings node, and it keeps each plugin's
 * preferences object. SavePreferences and Dispose then walk that kept list, so they depend on
 * LoadPreferences having run first.
 */
using System;
using System.Collections.Generic;
using qualelia.View.Utility;
using qualelia.Client.View.Plr.Properties;

namespace qualelia.Client.View.Plr
{
    class PlrViewPreferences: IViewPreferences
    {
        private IViewHost host;
        public PlrViewPreferences(IViewHost host)
        {
            this.host = host;
        }
        private List<IViewPreferencesNode> nodes;
        public List<IViewPreferencesNode> Nodes
        {
            get { return nodes; }
        }

        public void LoadPreferences()
        {
            // Later calls keep the existing tree, so plugins are asked for their preferences and
            // loaded only once.
            if (nodes != null)
                return;
            nodes = new List<IViewPreferencesNode>(1);
            GenericViewPropertiesNode genericPlrNode = new GenericViewPropertiesNode(Resources.PlrDescription,
                                                                Resources.plr_small, new PlrSettingsControl(null));
            nodes.Add(genericPlrNode);
            // A color provider node is added beside the root only when the host is not an
            // IViewHost3.
            if (!(host is IViewHost3))
                nodes.Add(new ColorProviderControl());

            viewObjectPreferences = new List<IViewPreferences>(ViewObjectManager.Plugins.Count);
            foreach (IViewPlugin plugin in ViewObjectManager.Plugins.Values)
            {
                IViewPreferences viewPreferences = null;
                // Plugins that implement IViewPlugin2 are given the host, and the others use the
                // overload that takes no arguments.
                IViewPlugin2 plugin2 = plugin as IViewPlugin2;
                if (plugin2 != null)
                {
                    viewPreferences = plugin2.GetPreferences(host);
                }
                else 
                {
                    viewPreferences = plugin.GetPreferences();
                }

                // A plugin that returns null adds no nodes and is not saved or disposed later.
                if (viewPreferences != null)
                {
                    viewPreferences.LoadPreferences();
                    viewObjectPreferences.Add(viewPreferences);
                    genericPlrNode.Nodes.AddRange(viewPreferences.Nodes);
                }
            }

            // This is added after the loop, so the print node comes after all plugin nodes.
            genericPlrNode.Nodes.Add(new PrintPropertiesNode(Resources.PlrDescription, Resources.plr_small,
                new PlrSettings.PrintSettings()));
        }

        public void SavePreferences()
        {
            foreach (IViewPreferences viewPreferences in viewObjectPreferences)
            {
                viewPreferences.SavePreferences();
            }
        }

        public void Dispose()
        {
            foreach (IViewPreferences preferences in viewObjectPreferences)
                preferences.Dispose();
        }

        private List<IViewPreferences> viewObjectPreferences;
    }
}
