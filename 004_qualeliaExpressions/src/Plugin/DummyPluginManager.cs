/*
 * Creates plugin functions by a linear search of the static FunctionTable.PluginFunctions list,
 * which is keyed by plugin name with an array of function infos as each value. The first function
 * whose name matches is wrapped in a PluginExpressionFunction. If nothing matches, it returns
 * null.
 */
using System.Collections;

using qualelia.Expressions.Data;
using qualelia.Expressions.Functions;

namespace qualelia.Expressions.Plugin
{
	/// <summary>
	/// Summary description for DummyPluginManager.
	/// </summary>
	public class DummyPluginManager : IPluginManager
	{
		public DummyPluginManager()
		{

		}

        #region IPluginManager Members

        public IExpressionFunction CreateFunction(string pluginName, string functionName)
        {
            SortedList list = FunctionTable.PluginFunctions;
            for (int i = 0; i < list.Count; i++)
            {
                string plugin = (string)list.GetKey(i);
                // Plugin names are compared with exact, case-sensitive string equality.
                if (plugin != pluginName) continue;

                PluginFunctionInfo[] functions = (PluginFunctionInfo[])list.GetByIndex(i);
                for (int k = 0; k < functions.Length; k++)
                {
                    if (functions[k].Name == functionName)
                    {
                        // Only the info is wrapped, and the implementation argument is null.
                        return new PluginExpressionFunction(functions[k], null);
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
