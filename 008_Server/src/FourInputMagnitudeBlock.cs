/*
 * Evaluate computes sqrt(A²+B²+C²+D²) from the four inputs' last values and caches it; Update only
 * returns the cached value. E.g. 1, 1, 1, 1 gives 2.
 */
using System;
using qualelia.Expressions.Data;

internal class FourInputMagnitudeBlock : ICalculationBlock
{
	private AnalogDataBuffer inputA;
	private AnalogDataBuffer inputB;
	private AnalogDataBuffer inputC;
	private AnalogDataBuffer inputD;
	private double result;

	public virtual double Update()
	{
		return this.result;
	}

	public virtual double Evaluate()
	{
		double squareB = this.inputB.LastValue * this.inputB.LastValue;
		double squaresAB = this.inputA.LastValue * this.inputA.LastValue + squareB;
		double squaresABC = this.inputC.LastValue * this.inputC.LastValue + squaresAB;
		double magnitude = Math.Sqrt(this.inputD.LastValue * this.inputD.LastValue + squaresABC);
		this.result = magnitude;
		return magnitude;
	}
}
