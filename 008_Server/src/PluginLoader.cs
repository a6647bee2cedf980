/*
 * Keeps a name-keyed registry of expression plugins and hands their functions to the expression
 * engine. The constructor registers this manager with FunctionTable and adds the built-in server
 * plugin. LoadPlugins then scans the plugin folder for DLLs, creates each type that implements
 * IPlugin, and adds it both to the registry and to FunctionTable.PluginFunctions. CreateFunction
 * finds a function by plugin and function name, and ResolveAssembly lets the types in plugin
 * assemblies resolve the assemblies they reference from that same folder.
 */
using System;
using System.Reflection;
using System.IO;
using System.Collections;

using qualelia.Logging;
using qualelia.Expressions.Plugin;
using qualelia.Expressions.Functions;

internal class PluginLoader : IPluginManager
{
	public PluginLoader()
	{
		plugins = new SortedList();
		// register with expressions
		FunctionTable.PluginManager = this;
		// Starts false, so CreateFunction rejects every plugin name except the fixed server name
		// until a caller sets it.
		Licensed = false;
		PdaServerPlugin plug = new PdaServerPlugin();
		plugins.Add(plug.Name, plug);
		FunctionTable.PluginFunctions.Add(plug.Name, plug.GetFunctions());
	}
	
	public void LoadPlugins()
	{
		IPlugin plug;
		int i;

		string pluginDir = null;
		Type pluginType = null;
		Type[] types;
		Assembly asm = null;
		string filename;
		string[] files;

		Type ipluginType = null;
		plug = null;

		Exception resErr = null;
		Exception e = null;
		try
		{
			// first find which directory we should search
			pluginDir = AppPaths.GetPath("Plugins");

			if (! Directory.Exists(pluginDir))
			{
				Directory.CreateDirectory(pluginDir);
			}

			// Subscribed before any LoadFrom, so GetTypes and CreateInstance can resolve
			// referenced assemblies from the plugin folder.
			AppDomain.CurrentDomain.AssemblyResolve += 
				new ResolveEventHandler(ResolveAssembly);

			ipluginType = typeof(IPlugin);

			files = Directory.GetFiles(pluginDir, "*.dll");
							
			for (int j = 0; j < files.Length; ++j)
			{
				filename = files[j];
				// A failure in one DLL is logged at debug level and the loop moves on to the next
				// file. Such a failure can come from loading, scanning types, construction, or a
				// duplicate name rejected by SortedList.Add. Plugins already added from that DLL
				// stay registered.
				try 
				{
					// load assembly
					asm = Assembly.LoadFrom(filename);
					// search for all types that implement IPlugin
					types = asm.GetTypes();
					for (i = 0; i < types.Length; ++i)
					{
						pluginType = types[i];

						if (ipluginType.IsAssignableFrom(pluginType))
						{
							// type implements IPlugin
							plug = Activator.CreateInstance(pluginType) as IPlugin;
							if (plug != null)
							{
								// OK, initialised now, add
								plugins.Add(plug.Name, plug);
								FunctionTable.PluginFunctions.Add(plug.Name, plug.GetFunctions());

								qualeliaLogger.DebugFormat("Plugin {0} from assembly {1} loaded", plug.Name, asm.FullName);
							}
						}
					}

				} 
				catch (Exception ex)
				{
					resErr = ex;
					qualeliaLogger.DebugFormat("Error loading assembly {0} : {1}", filename, resErr.ToString());
				}
			}
		}
		catch (Exception ex)
		{
			e = ex;
			qualeliaLogger.Log(Level.Exception, 
				string.Format("Error loading plugins : {0}", e.Message));
		}
	}

	#region IPluginManager Members

	public virtual IExpressionFunction CreateFunction(string pluginName, string functionName)
	{
		if (pluginName != "~qualeliaPDAServer~")
		{
			if (! Licensed)
			{
				throw new Exception(ResourceText.GetString("NoLicenseForExpressionPlugins"));
			}
		}
		// The SortedList indexer gives null for an unknown key, so an unknown plugin falls through
		// to the null return.
		IPlugin plug = plugins[pluginName] as IPlugin;
		if (plug != null)
		{
			PluginFunctionInfo[] infos = plug.GetFunctions();
			for (int i = 0; i < infos.Length; ++i)
			{
				// Exact, case-sensitive match: "Sum" does not match "sum".
				if (string.Compare(infos[i].Name, functionName) == 0)
				{
					// found one !
					return new PluginExpressionFunction(infos[i], 
						plug.CreateFunctionObject(functionName));
				}
			}
		}

		return null; // not found !
	}

	#endregion

	public virtual	void ClearFunctionObjects()
	{
		for (int i = 0; i < plugins.Count ; ++i)
		{
			IPlugin plug = (IPlugin) plugins.GetByIndex(i);
			plug.ClearAllFunctionObjects();
		}
	}

	/// <summary>
	/// Builds a fresh copy keyed by plugin name, calling GetFunctions on each plugin again.
	/// </summary>
	public SortedList GetPluginFunctions()
	{
		SortedList list = new SortedList(plugins.Count);
		for (int i = 0; i < plugins.Count ; ++i)
		{
			string key = (string) plugins.GetKey(i);
			IPlugin plug = (IPlugin) plugins.GetByIndex(i);
			list.Add(key, plug.GetFunctions());
		}
		return list;
	}

	// need this, or plugins will not be found, because the execution path is different from 
	// the original pdaanalyzer !
	protected Assembly ResolveAssembly(object sender, ResolveEventArgs e)
	{
		string pluginPath = AppPaths.GetPath("Plugins");
		string path = e.Name.Split(new char[]{','})[0];
		path += ".dll";
		return Assembly.LoadFrom(Path.Combine(pluginPath, path));
	}

	public bool Licensed;

	/// <summary>
	/// Sorted by plugin name; adding a name that is already present throws.
	/// </summary>
	protected SortedList plugins;
}
