using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

internal class ResourceText
{
	private static WeakReference resourceManagerRef = new WeakReference(ResourceText.CreateResourceManager());

	public static string GetString(string name)
	{
		ResourceManager resourceManager;
		string str = null;
		string str1;
		string str2;
		Exception exception;
		string str3 = null;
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
			str = resourceManager.GetString(name);
			if (str != null)
			{
				str3 = str.Replace("\\r\\n", "\r\n");
				str2 = str3.Replace("\\t", "\t");
			}
			else
			{
				str2 = name;
			}
		}
		catch (Exception exception6)
		{
			exception = exception6;
			if (name == null)
			{
				str1 = "NULL";
			}
			else
			{
				str1 = name;
			}
			qualelia.Logging.qualeliaLogger.DebugFormat("Error trying to retrieve resource {0}: {1}", new object[] { str1, exception.ToString() });
			return name;
		}
		return str2;
	}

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

	[return: MarshalAs(UnmanagedType.U1)]
	public static bool TryGetString(string name, ref string text)
	{
		ResourceManager resourceManager;
		string str = null;
		string str1;
		Exception exception;
		string str2 = null;
		exception = null;
		bool flag;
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
			str = resourceManager.GetString(name);
			if (str != null)
			{
				str2 = str.Replace("\\r\\n", "\r\n");
				text = str2.Replace("\\t", "\t");
				flag = true;
			}
			else
			{
				text = name;
				flag = false;
			}
		}
		catch (Exception exception6)
		{
			exception = exception6;
			if (name == null)
			{
				str1 = "NULL";
			}
			else
			{
				str1 = name;
			}
			qualelia.Logging.qualeliaLogger.DebugFormat("Error trying to retrieve resource {0}: {1}", new object[] { str1, exception.ToString() });
			text = name;
			return false;
		}
		return flag;
	}

	private static ResourceManager CreateResourceManager()
	{
		Assembly assemblyFromHandle = Assembly.GetAssembly(typeof(ResourceText));
		return new ResourceManager("qualeliaPDAServer.ServerResources", assemblyFromHandle);
	}
}
