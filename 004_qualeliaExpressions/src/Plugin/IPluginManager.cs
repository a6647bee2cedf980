using qualelia.Expressions.Functions;

namespace qualelia.Expressions.Plugin
{
	/// <summary>
	/// Summary description for IPluginManager.
	/// </summary>
	public interface IPluginManager
	{
		IExpressionFunction CreateFunction(string pluginName, string functionName);
	}
}
