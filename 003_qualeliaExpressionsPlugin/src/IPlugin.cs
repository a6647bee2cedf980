namespace qualelia.Expressions.Plugin
{
	/// <summary>
	/// This is the main interface of plugin communication.
	/// </summary>
    public interface IPlugin
	{
		/// <summary>
		/// Get the unique name of the plugin
		/// </summary>
		string Name { get; }
		/// <summary>
		/// This function should return an array of available functions for this plugin.
		/// This function is expected to return all the functions it supports.
		/// The array will have to contain the name of the function, minimum and maximum arguments 
		/// it can accept, the result type and some descriptions.
		/// </summary>
        PluginFunctionInfo[] GetFunctions();

		/// <summary>
		/// If one of the functions are selected the host application will request a function object
		/// through this call.
		/// This function should have such functionality that the function object 
		/// creation is completely separated from the plugin and communication should
		/// happen only through the interface defined in IPluginFunction.
		/// This is also preferred because of the fact that function objects might reside
		/// in one thread while the plugin should be in one thread and the host application in another.
		/// </summary>
        IPluginFunction CreateFunctionObject(string functionName);
		/// <summary>
		/// This function should remove all the completely function objects.
		/// Note that some function objects might be in use.
		/// The plugin shouldn't delete this immediatelly (posting an event could be a good idea)
		/// because it might cause deadlocks or program crashes.
		/// </summary>
        void ClearAllFunctionObjects();
    }
}
