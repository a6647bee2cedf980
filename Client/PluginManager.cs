/*
 * Loads every DLL in the given folder and creates one plug-in object per ViewPluginClass attribute
 * on each assembly, handing each the host. Find and CreateView then look view types up across the
 * plug-ins in load order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace qualelia.Client
{
    using qualelia.Client.View;

    /// <summary>Finds the view plug-ins by their ViewPluginClass attribute in the DLLs beside the client.</summary>
    public class PluginManager
    {
        public readonly List<IViewPlugin> Plugins = new List<IViewPlugin>();

        public PluginManager(string folder, IViewHost host)
        {
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                Assembly assembly;
                // An error of the caught kinds is written to standard error and ends only the scan
                // of that file; plug-ins from it that were already added stay.
                try
                {
                    assembly = Assembly.LoadFrom(file);
                    foreach (ViewPluginClassAttribute attribute in assembly.GetCustomAttributes(typeof(ViewPluginClassAttribute), false))
                    {
                        // An exception thrown inside the plug-in's constructor arrives here
                        // wrapped as TargetInvocationException.
                        IViewPlugin plugin = (IViewPlugin)Activator.CreateInstance(attribute.PluginType);
                        plugin.SetHost(host);
                        Plugins.Add(plugin);
                    }
                }
                catch (Exception e) when (e is BadImageFormatException || e is FileLoadException || e is FileNotFoundException || e is TypeLoadException || e is TargetInvocationException)
                {
                    Console.Error.WriteLine("{0}: {1}", Path.GetFileName(file), e.Message);
                }
            }
        }

        /// <summary>The plug-in that offers the view type, or null.</summary>
        public IViewPlugin Find(string viewType)
        {
            // If two plug-ins offer the same view type, the one loaded first wins.
            foreach (IViewPlugin plugin in Plugins)
                foreach (ViewInfo info in plugin.GetViews())
                    if (info.Type == viewType)
                        return plugin;
            return null;
        }

        public IView CreateView(string viewType, IViewHost host)
        {
            IViewPlugin plugin = Find(viewType);
            if (plugin == null)
                return null;
            IViewPlugin2 plugin2 = plugin as IViewPlugin2;
            // Plug-ins implementing IViewPlugin2 receive the host with the request; others get
            // only the type.
            return plugin2 != null ? plugin2.CreateView(viewType, host) : plugin.CreateView(viewType);
        }
    }
}
