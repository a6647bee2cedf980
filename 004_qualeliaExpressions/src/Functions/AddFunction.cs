/*
 * Binary arithmetic steps for the sampling loop in ExpressionFunction.Evaluate: each call reads
 * the current value of both argument iterators and appends their sum to the inserter, or NaN if
 * either value is NaN.
 */
using System;

namespace qualelia.Expressions.Functions
{
	class AddFunction : ExpressionFunction
	{
		public AddFunction(FunctionInfo info) : base(info)
		{
		}

		protected override void OnSample()
		{
			Double v1 = args[0].CurrentDouble;
			Double v2 = args[1].CurrentDouble;
			if (Double.IsNaN(v1) || Double.IsNaN(v2))
			{
				ins.Add(Double.NaN);
			}
			else
			{
				ins.Add(v1 + v2);
			}
		}
	}

    /// <summary>
    /// Same pattern as the addition step, but it appends v1 minus v2.
    /// </summary>
    class SubtractFunction : ExpressionFunction
    {
        public SubtractFunction(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnSample()
        {
            Double v1 = args[0].CurrentDouble;
            Double v2 = args[1].CurrentDouble;
            if (Double.IsNaN(v1) || Double.IsNaN(v2))
            {
                ins.Add(Double.NaN);
            }
            else
            {
                ins.Add(v1 - v2);
            }
        }

    }

}
