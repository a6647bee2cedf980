/*
 * Registers six local view types with the host: GetViews returns their descriptions, and
 * CreateView builds a view from its type string, returning null for any unknown type. GetChannels
 * scans saved view XML for channel ids, and GetPreferences assembles preference nodes for the
 * configurable views plus print nodes for the printable ones. SetHost keeps nothing, so each view
 * gets its host from the CreateView call or from PlrViewPlugin.DefaultHost.
 */
using System.Collections.Generic;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View.Plr;
using qualelia.Client.View.Plr.Properties;
using qualelia.Client.View.Plr.ViewObjects;
using qualelia.View.Utility;

namespace qualelia.Client.View.Plr.ViewObjects
{
    /// <summary>
    /// Plugin that exports all ViewObjects
    /// </summary>
    class LocalViewObjectsPlugin : IViewPlugin2
    {
        /// <summary>
        /// Built once in the constructor; GetViews returns this same array on every call.
        /// </summary>
        private ViewInfo[] views;

        public LocalViewObjectsPlugin()
        {
            views = new ViewInfo[]
            {
                new ViewInfo("NStateLabel", Resources.NStateLabel, Resources.nstate_small, Resources.nstate_large),
                new ViewInfo(LabelViewObject.PluginViewType, Resources.Label_DisplayName, Resources.label_small, Resources.label_large),
                new ViewInfo("FlatnessRotorView", Resources.FlatnessRotorView, Resources.flatness_small, Resources.flatness_large),
                new ViewInfo(CommandButtonViewObject.PluginViewType, Resources.CommandButtonDescription, Resources.close_small, Resources.close_small),
                new ViewInfo(NStatePicture.PluginViewType, Resources.NStatePicture, Resources.npic_small, Resources.npic_large),
                new ViewInfo("TextInput", Resources.TextInputObject, Resources.textinput_small, Resources.textinput_small)
            };
        }
        
        public void SetHost(IViewHost host) {}
        
        public ViewInfo[] GetViews()
        {
            return views;
        }

        /// <summary>
        /// Uses PlrViewPlugin.DefaultHost as the host.
        /// </summary>
        public IView CreateView(string viewType)
        {
            return CreateView(viewType, PlrViewPlugin.DefaultHost);
        }

        /// <summary>
        /// Type strings must match exactly, including case; any other string gives null.
        /// </summary>
        public IView CreateView(string viewType, IViewHost host)
        {
            switch (viewType)
            {
                case "Label": return new LabelViewObject(host);
                case "CloseButton": return new CommandButtonViewObject(host);
                case "NStateLabel": return new NStateLabel(host);
                case NStatePicture.PluginViewType: return new NStatePicture(host);
                case "FlatnessRotorView": return new Flatness.FlatnessView(host);
                case "TextInput": return new TextInputViewObject(host);

                default: return null;
            }
        }

        /// <summary>
        /// Collects ids from the text of any descendant element named ChannelID in one of four
        /// casings, then from the Id attribute of any descendant Channel element. Duplicates are
        /// kept and ids are appended after existing entries.
        /// </summary>
        public void GetChannels(XmlNode parentNode, List<string> channels)
        {
            XmlNodeList nodes = parentNode.SelectNodes("descendant::ChannelID | descendant::channelID | descendant::ChannelId | descendant::channelId");
            foreach (XmlNode node in nodes)
            {
                channels.Add(node.InnerText);
            }
            nodes = parentNode.SelectNodes("descendant::Channel");
            foreach (XmlNode node in nodes)
            {
                XmlAttribute attrib = node.Attributes["Id"];
                if (attrib != null)
                {
                    channels.Add(attrib.Value);
                }
            }
        }

        public IViewPreferences GetPreferences()
        {
            // Passes a null host to each node factory.
            return GetPreferences(null);
        }

        /// <summary>
        /// Each view type with editable settings gets a preferences node, and each printable one is
        /// followed by a print-properties node backed by a new print-settings object.
        /// </summary>
        public IViewPreferences GetPreferences(IViewHost host)
        {
            return new GenericViewProperties()
                {
                    Nodes = 
                {
                    NStateLabel.CreatePreferencesNode(host),
                    CommandButtonViewObject.CreatePreferencesNode(host),
                    NStatePicture.CreatePreferencesNode(host),
                    new PrintPropertiesNode(Resources.NStatePicture, Resources.npic_small, new NStatePicture.PrintSettings()),
                    LabelViewObject.CreatePreferencesNode(host),
                    new PrintPropertiesNode(Resources.Label_DisplayName, Resources.label_small, new LabelViewObjectSettings.PrintSettings()),
                    Flatness.FlatnessView.CreatePreferencesNode(),
                    new PrintPropertiesNode(Resources.FlatnessRotorView, Resources.flatness_small, new Flatness.SettingsPrint()),
                    TextInputViewObject.CreatePreferencesNode(host),
                    new PrintPropertiesNode(Resources.TextInputObject, Resources.textinput_small, new TextInputPrintSettings())
                }
                };
        }
    }
}
