/*
 * Adds a free-text Category to the plugin function description and passes the other six
 * constructor arguments unchanged to the base.
 */
using System;
using qualelia.Expressions.Plugin;

namespace qualelia.Expressions.Plugin
{
    [Serializable]
    public class qualeliaPdaServerFunctionInfo : PluginFunctionInfo
    {
        public string Category;

        public qualeliaPdaServerFunctionInfo(string name, int minArg, int maxArg, ResultTypeEnum res, string prot, string descr, string category) :
            base(name, minArg, maxArg, res, prot, descr) 
        { 
            Category = category; 
        }
    }
}
