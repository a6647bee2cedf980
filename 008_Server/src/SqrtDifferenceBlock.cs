/*
 * Evaluate returns sqrt(B²−A²) of the last values and caches it; when |A| exceeds |B| the result
 * is NaN. E.g. A=3 and B=5 give 4.
 */
using System;
using qualelia.Expressions.Data;

internal class SqrtDifferenceBlock : ICalculationBlock
{
	private AnalogDataBuffer inputA;
	private AnalogDataBuffer inputB;
	private double result;

	public virtual double Update()
	{
		return this.result;
	}

	public virtual double Evaluate()
	{
		double squareB = this.inputB.LastValue * this.inputB.LastValue;
		double root = Math.Sqrt(squareB - this.inputA.LastValue * this.inputA.LastValue);
		this.result = root;
		return root;
	}
}
