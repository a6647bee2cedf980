/*
 * Adapts a plugin function to the expression evaluator. For each X, it reads every argument
 * iterator's double into args, passes them to the plugin's Calculate, appends the result to the
 * inserter, and steps X by the inserter's xBase. The first Evaluate seeds args and calls the
 * plugin's Initialize once. Later calls only re-seek the arguments to the range start. The result
 * type comes from the info, or else follows the first argument.
 */
using System;
using System.Collections;

using qualelia.Expressions.Data;
using qualelia.Expressions.Functions;

namespace qualelia.Expressions.Plugin
{
	/// <summary>
	/// Summary description for PluginExpressionFuncton.
	/// </summary>
	public class PluginExpressionFunction : IExpressionFunction
	{
		protected PluginFunctionInfo info;
        protected IPluginFunction function;
        protected bool bInitialized;
		protected double[] args;

		public PluginExpressionFunction(PluginFunctionInfo info, IPluginFunction function)
		{
			this.info = info;
            this.function = function;
            bInitialized = false;
        }

		protected void InitializeArguments(long x, IChannelDataIterator[] arguments)
		{
    		// The array is sized only here, on the first Evaluate, and later calls reuse it, so
    		// the argument count must not change between calls.
    		args = new double[arguments.Length];
            for (int i = 0; i < arguments.Length; i++)
            {
                arguments[i].GotoX(x);
                args[i] = arguments[i].CurrentDouble;
            }
        }

        #region IExpressionFunction Members

        public string Name
        {
            get  {return info.Name;  }
        }

        public virtual bool Evaluate(TimeRange timeRange, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
			long x=timeRange.Begin;
			int xb = inserter.xBase;

            if (bInitialized)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    arguments[i].GotoX(x);
                    // If any argument has no data at the range start, this returns false before
                    // anything is added.
                    if (arguments[i].IsEob())
                        return false;
                    args[i] = arguments[i].CurrentDouble;
                }
            }
            else
            {
                InitializeArguments(timeRange.Begin, arguments);
                function.Initialize(timeRange.Begin, xb, args);
                bInitialized = true;
            }
			// For example, Begin 0, End 30 and xb 10 compute values at 0, 10 and 20, giving three
			// Adds.
			while(x<timeRange.End)
			{
				inserter.Add(function.Calculate(x,args));

				x+=xb;
                // The arguments advance to the new x after each Add, including after the last one.
                // An argument that ends exactly at End therefore makes the call return false even
                // though every value was added.
                for (int i = 0; i < arguments.Length; i++)
                {
                    arguments[i].NextX(x);
                    if (arguments[i].IsEob())
                        return false;
                    args[i] = arguments[i].CurrentDouble;
                }
			}
            return true;
        }

        public virtual void Reset()
        {
        }

        public virtual int GetXBase(ArrayList arguments)
        {
			// This takes the smallest argument spacing: spacings 10 and 25 give 10. With no
			// arguments the result stays int.MaxValue.
			int ret = int.MaxValue;
            foreach (IExpressionItem exp in arguments)
                ret = Math.Min(exp.xBase, ret);
            return ret;
        }

        public bool IsDigital(ArrayList arguments)
        {
            if (info.ResultType == ResultTypeEnum.AnalogValue)
                return false;
            else if (info.ResultType == ResultTypeEnum.DigitalValue)
                return true;
            // A result type that is neither analog nor digital follows the first argument. With no
            // arguments it is analog.
            return arguments.Count > 0 && ((IExpressionItem)arguments[0]).Digital;
        }

        #endregion
    }
}
