/*
 * An assembly-level attribute naming the plugin class type; AttributeUsage restricts it to
 * assemblies, and PluginType returns the stored Type.
 */
using System;

namespace qualelia.Client.View
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ViewPluginClassAttribute : Attribute
    {
        private Type pluginType;
        public ViewPluginClassAttribute(Type pluginType)
        {
            this.pluginType = pluginType;
        }

        public Type PluginType { get => pluginType; }
    }
}
