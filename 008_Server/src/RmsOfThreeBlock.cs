/*
 * Evaluate returns sqrt((A²+B²+C²)/3), the RMS of the three inputs' last values, and caches it for
 * Update. E.g. 1, 2, 2 gives sqrt(3).
 */
using System;
using qualelia.Expressions.Data;

internal class RmsOfThreeBlock : ICalculationBlock
{
	private AnalogDataBuffer inputA;
	private AnalogDataBuffer inputB;
	private AnalogDataBuffer inputC;
	private double result;

	public virtual double Update()
	{
		return this.result;
	}

	public virtual double Evaluate()
	{
		double squareB = this.inputB.LastValue * this.inputB.LastValue;
		double squaresAB = this.inputA.LastValue * this.inputA.LastValue + squareB;
		double rms = Math.Sqrt((this.inputC.LastValue * this.inputC.LastValue + squaresAB) / 3.0);
		this.result = rms;
		return rms;
	}
}
