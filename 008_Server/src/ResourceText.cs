/*
 * Looks up text in the server resource set of this assembly. It turns the literal escape sequences
 * for CRLF and tab into real characters. Formatted variants pass the result to string.Format. A
 * missing key, or a failed lookup, yields the key name itself, so callers always get some text.
 * The ResourceManager is held only through a weak reference and is rebuilt when it has been
 * collected.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

internal class ResourceText
{
	/// <summary>
	/// Created when the type initializes. It may be collected later, so each lookup checks it and
	/// rebuilds it if needed.
	/// </summary>
	private static WeakReference resourceManagerRef = new WeakReference(ResourceText.CreateResourceManager());

	/// <summary>
	/// A missing key returns name unchanged. A null name makes the ResourceManager lookup throw;
	/// this is caught, logged at debug level as NULL, and null is returned.
	/// </summary>
	public static string GetString(string name)
	{
		ResourceManager resourceManager;
		string resourceText = null;
		string logName;
		string text;
		Exception exception;
		string withLineBreaks = null;
		exception = null;
		try
		{
			resourceManager = null;
			if (ResourceText.resourceManagerRef.IsAlive)
			{
				resourceManager = (ResourceManager)ResourceText.resourceManagerRef.Target;
			}
			if (resourceManager == null)
			{
				resourceManager = ResourceText.CreateResourceManager();
				ResourceText.resourceManagerRef = new WeakReference(resourceManager);
			}
			resourceText = resourceManager.GetString(name);
			if (resourceText != null)
			{
				withLineBreaks = resourceText.Replace("\\r\\n", "\r\n");
				text = withLineBreaks.Replace("\\t", "\t");
			}
			else
			{
				text = name;
			}
		}
		catch (Exception ex)
		{
			exception = ex;
			if (name == null)
			{
				logName = "NULL";
			}
			else
			{
				logName = name;
			}
			qualelia.Logging.qualeliaLogger.DebugFormat("Error trying to retrieve resource {0}: {1}", new object[] { logName, exception.ToString() });
			return name;
		}
		return text;
	}

	/// <summary>
	/// When the key is missing, the key name itself becomes the format string, so braces in it
	/// still go through string.Format.
	/// </summary>
	public static string GetFormatted(string name, params object[] args)
	{
		return string.Format(ResourceText.GetString(name), args);
	}

	public static string GetFormatted3(string name, object arg0, object arg1, object arg2)
	{
		return string.Format(ResourceText.GetString(name), arg0, arg1, arg2);
	}

	public static string GetFormatted2(string name, object arg0, object arg1)
	{
		return string.Format(ResourceText.GetString(name), arg0, arg1);
	}

	public static string GetFormatted1(string name, object arg0)
	{
		return string.Format(ResourceText.GetString(name), arg0);
	}

	/// <summary>
	/// Follows the same path as GetString, but returns true only when the key exists. On a miss or
	/// an error, text is set to name.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool TryGetString(string name, ref string text)
	{
		ResourceManager resourceManager;
		string resourceText = null;
		string logName;
		Exception exception;
		string withLineBreaks = null;
		exception = null;
		bool found;
		try
		{
			resourceManager = null;
			if (ResourceText.resourceManagerRef.IsAlive)
			{
				resourceManager = (ResourceManager)ResourceText.resourceManagerRef.Target;
			}
			if (resourceManager == null)
			{
				resourceManager = ResourceText.CreateResourceManager();
				ResourceText.resourceManagerRef = new WeakReference(resourceManager);
			}
			resourceText = resourceManager.GetString(name);
			if (resourceText != null)
			{
				withLineBreaks = resourceText.Replace("\\r\\n", "\r\n");
				text = withLineBreaks.Replace("\\t", "\t");
				found = true;
			}
			else
			{
				text = name;
				found = false;
			}
		}
		catch (Exception ex)
		{
			exception = ex;
			if (name == null)
			{
				logName = "NULL";
			}
			else
			{
				logName = name;
			}
			qualelia.Logging.qualeliaLogger.DebugFormat("Error trying to retrieve resource {0}: {1}", new object[] { logName, exception.ToString() });
			text = name;
			return false;
		}
		return found;
	}

	/// <summary>
	/// Both lookup methods and the static initializer use this manager.
	/// </summary>
	private static ResourceManager CreateResourceManager()
	{
		Assembly assemblyFromHandle = Assembly.GetAssembly(typeof(ResourceText));
		return new ResourceManager("qualeliaPDAServer.ServerResources", assemblyFromHandle);
	}
}
