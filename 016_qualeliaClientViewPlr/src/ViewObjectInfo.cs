/*
 * Describes one view type that a plugin offers, keeping the plugin's key in
 * ViewObjectManager.Plugins along with the view's type name, display name and small image.
 * Creating a view and collecting channels both look up the plugin by that key at the time of the
 * call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace qualelia.Client.View.Plr
{
    [Serializable]
    class ViewObjectInfo
    {
        protected string pluginType;

        public string Type;
        public string DisplayName;
        public Image Image;

        public ViewObjectInfo(string pluginType, ViewInfo info)
        {
            this.pluginType = pluginType;
            Type = info.Type;
            DisplayName = info.DisplayName;
            Image = info.SmallImage;
        }

        /// <summary>
        /// A plugin that implements IViewPlugin2 receives the view host; any other plugin creates
        /// the view without it.
        /// </summary>
        public virtual IView CreateInstance(IViewHost viewHost)
        {
            IViewPlugin plugin = ViewObjectManager.Plugins[pluginType];
            IViewPlugin2 plugin2 = plugin as IViewPlugin2;
            if (plugin2 != null)
            {
                return plugin2.CreateView(Type, viewHost);
            }
            else
            {
                return plugin.CreateView(Type);
            }
        }

        public void GetChannels(XmlNode parentNode, List<string> channels)
        {
            ViewObjectManager.Plugins[pluginType].GetChannels(parentNode, channels);
        }
    }
}
