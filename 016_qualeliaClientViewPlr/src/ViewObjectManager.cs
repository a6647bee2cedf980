/*
 * Builds a process-wide catalogue of view types once, in the static constructor, and creates views
 * from it by type name. The catalogue is filled from a built-in plugin, then from every assembly
 * in the program's directory that matches the plugin file pattern, then from a fixed list of
 * assemblies that each contribute one named view type. Plugins are keyed by the full name of their
 * class, and each catalogue entry refers back to its plugin through that key. Load failures are
 * logged and skipped, so one bad assembly does not stop the rest from loading.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

namespace qualelia.Client.View.Plr
{
    class ViewObjectManager
    {
        /// <summary>
        /// Entries stay in load order. Lookups return the first entry with a matching type name, so
        /// an earlier plugin wins when two plugins offer the same type.
        /// </summary>
        public static List<ViewObjectInfo> ViewObjects;
        public static Dictionary<string, IViewPlugin> Plugins;

        public static ViewObjectInfo GetViewObjectInfo(string type)
        {
            return ViewObjects.Find( v => v.Type == type);
        }

        /// <summary>
        /// Returns null when no entry has the requested type.
        /// </summary>
        public static IView CreateViewObject(string type, IViewHost viewHost)
        {
            foreach (ViewObjectInfo t in ViewObjects)
            {
                if (t.Type == type)
                    return t.CreateInstance(viewHost);
            }

            return null;
        }

        /// <summary>
        /// The order of these calls matters: plugins loaded earlier take precedence in lookups, and
        /// the special views reuse any plugin already registered by the directory scan.
        /// </summary>
        static ViewObjectManager()
        {
            ViewObjects = new List<ViewObjectInfo>();
            Plugins = new Dictionary<string, IViewPlugin>();

            AddPlugin(new qualelia.Client.View.Plr.ViewObjects.LocalViewObjectsPlugin());
            LoadExternalViewObjects();

            AddSpecialView("View.qualeliaGraphManager.dll", "TrendGraph");
            AddSpecialView("View.qualeliaFFT.dll", "FFTView");
            AddSpecialView("View.velveNor.dll", "CamView");
            AddSpecialView("View.selleTro.dll", "ScopeView");
            AddSpecialView("View.Standard.dll", "DigiMeter");
        }

        /// <summary>
        /// Every view type the plugin offers goes into the catalogue. Plugins.Add throws on a
        /// second plugin of the same class; during the directory scan that exception is caught and
        /// logged for that assembly.
        /// </summary>
        private static void AddPlugin(IViewPlugin plugin)
        {
            string pluginType = plugin.GetType().ToString();
            Plugins.Add(pluginType, plugin);
            
            plugin.SetHost(PlrViewPlugin.DefaultHost);

            ViewInfo[] views = plugin.GetViews();
            foreach (ViewInfo view in views)
            {
                ViewObjects.Add(new ViewObjectInfo(pluginType, view));
                qualelia.Logging.qualeliaLogger.DebugFormat("QPanel: Successfully loaded viewtype {0} from assembly {1}", view.Type, plugin.GetType().Assembly.Location);
            }
        }

        /// <summary>
        /// An exception while loading one assembly or creating its plugins is logged, and the scan
        /// moves on to the next file. A failure while listing the directory ends the scan.
        /// </summary>
        private static void LoadExternalViewObjects()
        {
            try
            {
                string path = Path.GetDirectoryName(typeof(ViewObjectManager).Assembly.Location);
                string[] viewPlugins = Directory.GetFiles(path, "QPanel.*.dll");

                foreach (string fileName in viewPlugins)
                {
                    try
                    {
                        Assembly assembly = Assembly.LoadFrom(fileName);

                        // Each ViewPluginClassAttribute on the assembly names one plugin class,
                        // which is created through its parameterless constructor.
                        object[] attributes = assembly.GetCustomAttributes(typeof(ViewPluginClassAttribute), false);
                        if (attributes != null)
                        {
                            foreach (ViewPluginClassAttribute att in attributes)
                            {
                                IViewPlugin plugin = (IViewPlugin)Activator.CreateInstance(att.PluginType);
                                AddPlugin(plugin);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        qualelia.Logging.qualeliaLogger.DebugFormat("QPanel: Error loading assembly {0} : {1}", fileName, e.ToString());
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Exception, string.Format("QPanel: Error loading plugins : {0}", e.Message));
            }
        }

        /// <summary>
        /// Adds a single named view type from one fixed assembly. When the file is missing or
        /// anything throws, the method logs and returns.
        /// </summary>
        private static void AddSpecialView(string dllName, string viewType)
        {
            try
            {
                string path = Path.GetDirectoryName(typeof(ViewObjectManager).Assembly.Location);
                string pathToDll = Path.Combine(path, dllName);

                if (!File.Exists(pathToDll))
                {
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Exception, "QPanel: Cannot find " + pathToDll);
                    return;
                }
                
                Assembly assembly = Assembly.LoadFrom(pathToDll);
                object[] attributes = assembly.GetCustomAttributes(typeof(ViewPluginClassAttribute), false);
                // Only the first plugin attribute on the assembly is used.
                if (attributes != null && attributes.Length > 0)
                {
                    string pluginType = ((ViewPluginClassAttribute)attributes[0]).PluginType.ToString();
                     IViewPlugin plugin;
                     // A plugin that is already registered is reused. Otherwise a new one is
                     // created with one string constructor argument and given the default host,
                     // and it is registered only if it offers the requested type.
                     if (!Plugins.TryGetValue(pluginType, out plugin))
                     {
                         plugin = (IViewPlugin)Activator.CreateInstance(((ViewPluginClassAttribute)attributes[0]).PluginType, new object[] { "PLR" });
                         plugin.SetHost(PlrViewPlugin.DefaultHost);
                     }
              
                    ViewInfo[] views = plugin.GetViews();
                    foreach (ViewInfo view in views)
                    {
                        if (view.Type == viewType)
                        {
                            if (!Plugins.ContainsKey(pluginType))
                                Plugins.Add(pluginType, plugin);

                            // These entries are created as SpecialViewObjectInfo, and the method
                            // stops at the first view whose type matches.
                            ViewObjects.Add(new SpecialViewObjectInfo(pluginType, view));
                            qualelia.Logging.qualeliaLogger.DebugFormat("QPanel: Successfully loaded viewtype {0} from assembly {1}", view.Type, plugin.GetType().Assembly.Location);
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Exception, string.Format("QPanel: Error loading plugin {0} from {1} : {2}", viewType, dllName, e.Message));
            }
        }
    }
}
