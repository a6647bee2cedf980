using System;

namespace qualelia.Expressions.Plugin
{
    /// <summary>
    /// Describes the result type enumeration.
    /// </summary>
    public enum ResultTypeEnum
    {
        /// <summary>
        /// The result is a floating point analog number
        /// </summary>
        Analog = 0,
        /// <summary>
        /// The result is a boolean digital variable
        /// </summary>
        Digital = 1,
        /// <summary>
        /// The result does not depend on the x-axis at all
        /// </summary>
        Invariant = 2,
        /// <summary>
        /// The result type follows the first argument
        /// </summary>
        Keep = 3,
        /// <summary>
        /// Older names of Analog and Digital
        /// </summary>
        AnalogValue = Analog,
        DigitalValue = Digital
    }

    /// <summary>
    /// Describing information about a function provided by the plugin.
    /// This will be used in the host application's function creation dialog and expression editor
    /// </summary>
    [Serializable]
    public class PluginFunctionInfo
    {
        /// <summary>
        /// The name of the function.
        /// This name will appear in the expression editor and in the function
        /// drop down list of the plugins.
        /// Note that each plugin function has to have an unique name.
        /// Exception will be thrown if there will be two functions with exactly
        /// the same names.
        /// </summary>
        public string Name;
        /// <summary>
        /// The minimum number of arguments this function can have.
        /// </summary>
        public int MinArguments;
        /// <summary>
        /// The maximum number of arguments this function can have.
        /// </summary>
        public int MaxArguments;
        /// <summary>
        /// What kind of result does this function provide:
        /// Analog float.
        /// Digital boolean.
        /// Invariant of the x-axis.
        /// </summary>
        public ResultTypeEnum ResultType;
        /// <summary>
        /// The prototype or the way the function should be called.
        /// This can be same as the the name except that it might have
        /// arguments represented by names.
        /// The syntax of passed arguments in most case 
        /// will be same as the name of the function: "FuncName(&lt;inputNumber&gt;, &lt;otherInputNumber&gt;...)"
        /// For example a horizontal gradient function will look like: "horizontalGradient(50, 200)"
		/// <example>myCoolDownSample($1, 100, $3)</example>
        /// </summary>
        public string Prototype;
        /// <summary>
        /// A description of the function.
        /// </summary>
        public string Description;
		/// <summary>
		/// Constructor
		/// </summary>
        public PluginFunctionInfo(string name, int minArg, int maxArg, ResultTypeEnum res, string prot, string descr)
        {
            Name = name;
            MinArguments = minArg;
            MaxArguments = maxArg;
            ResultType = res;
            Prototype = prot;
            Description = descr;
        }
    }
}
