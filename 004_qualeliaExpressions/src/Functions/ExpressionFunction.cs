/*
 * Base class for sampled expression functions. Evaluate walks a time range in steps of the
 * inserter's xBase and keeps every argument iterator on the current x. At each step it calls the
 * OnSample hook, where subclasses read args and write results to ins. OnInitialize runs once per
 * instance, before the first evaluation's samples.
 */
using System;
using System.Collections;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;

namespace qualelia.Expressions.Functions
{
	public class ExpressionFunction: IExpressionFunction
	{
		protected FunctionInfo info;
		protected ArrayList arguments;
		protected IChannelDataIterator[] args;
		protected IChannelDataInserter ins;
		protected Boolean bInitialized;
		public ExpressionFunction(FunctionInfo info)
		{
			this.info = info;
			bInitialized = false;
		}

		virtual protected void OnSample() {}
		virtual protected void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments) {}
		
		protected FunctionInfo Info
		{
			get{ return info; }
		}

		#region IExpressionFunction Members

		public string Name
		{
			get
			{
				return info.Name;
			}
		}

		/// <summary>
		/// Returns false as soon as any argument iterator reaches its end of buffer, and true once
		/// the whole range has been sampled. Example: Begin 0, End 30 and xBase 10 give samples at
		/// 0, 10 and 20. OnInitialize runs before args and ins are set, so it must use its own
		/// parameters.
		/// </summary>
		public virtual Boolean Evaluate(TimeRange timeRange, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			if (!bInitialized)
			{
				OnInitialize(timeRange.Begin, inserter, arguments);
				bInitialized = true;
			}
			args = arguments;
			ins = inserter;
			long t = timeRange.Begin;
			int xbase = inserter.xBase;

			// initialize all arguments
			for (int i = 0; i < args.Length; i++)
			{
				args[i].GotoX(t);
				if (args[i].IsEob())
					return false;
			}

			while (t < timeRange.End)
			{
				OnSample();
				t += xbase;
				for (int i = 0; i < args.Length; i++)
				{
					args[i].NextX(t);
					if (args[i].IsEob())
						return false;
				}
			}

			return true;
		}

		public virtual void Reset()
		{
		}

		/// <summary>
		/// Returns the smallest argument xBase, so 10 and 5 give 5; an empty list gives
		/// int.MaxValue.
		/// </summary>
		public virtual int GetXBase(ArrayList arguments)
		{
			// default: the minimal xbase
			int xbase = int.MaxValue;
			foreach (IExpressionItem item in arguments)
			{
				xbase = Math.Min(item.xBase, xbase);
			}
			return xbase;
		}

		/// <summary>
		/// A Keep result type follows the first argument's Digital flag; with no arguments it is
		/// false.
		/// </summary>
		public Boolean IsDigital(ArrayList arguments)
		{
			if (info.ResultType == ResultTypeEnum.Analog)
				return false;
			if (info.ResultType == ResultTypeEnum.Digital)
				return true;
			else
				return (arguments.Count >  0 && ((IExpressionItem)arguments[0]).Digital);
		}
		#endregion

        /// <summary>
        /// Moves the iterator to xBegin as a side effect, and throws instead of returning NaN.
        /// </summary>
        protected double GetFirstVal(int argIndex, IChannelDataIterator[] arguments, long xBegin)
        {
            arguments[argIndex].GotoX(xBegin);
            double x = arguments[argIndex].CurrentDouble;
            if (double.IsNaN(x))
                throw new ExpressionArgumentException(this.Info.type, argIndex);
            else
                return x;
        }
    }
}
