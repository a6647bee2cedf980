/*
 * Supplies localized exception messages to the remoting channel library. Messages come from the
 * same server resource set as ResourceText, through a weakly held ResourceManager that is rebuilt
 * when collected.
 */
using System;
using System.Reflection;
using System.Resources;

internal class ServerExceptionLocalizer : Belikov.GenuineChannels.IGenuineExceptionLocalizer
{
	private WeakReference resourceManagerRef;

	public ServerExceptionLocalizer()
	{
		ResourceManager resourceManager;
		Assembly assemblyFromHandle = Assembly.GetAssembly(typeof(ServerExceptionLocalizer));
		resourceManager = new ResourceManager("qualeliaPDAServer.ServerResources", assemblyFromHandle);
		this.resourceManagerRef = new WeakReference(resourceManager);
	}

	/// <summary>
	/// Returns null when the ID has no text or empty text, instead of falling back to the ID.
	/// Otherwise the text is formatted with messageParameters. A null errorId makes the
	/// ResourceManager throw, and nothing here catches it.
	/// </summary>
	public virtual string Localize(string errorId, object[] messageParameters)
	{
		ResourceManager resourceManager;
		string format;
		resourceManager = (ResourceManager)this.resourceManagerRef.Target;
		if (resourceManager == null)
		{
			Assembly assemblyFromHandle = Assembly.GetAssembly(typeof(ServerExceptionLocalizer));
			resourceManager = new ResourceManager("qualeliaPDAServer.ServerResources", assemblyFromHandle);
			this.resourceManagerRef = new WeakReference(resourceManager);
		}
		format = resourceManager.GetString(errorId);
		if (string.IsNullOrEmpty(format))
		{
			return null;
		}
		return string.Format(format, messageParameters);
	}

	private ResourceManager CreateResourceManager()
	{
		Assembly assemblyFromHandle = Assembly.GetAssembly(typeof(ServerExceptionLocalizer));
		return new ResourceManager("qualeliaPDAServer.ServerResources", assemblyFromHandle);
	}
}
