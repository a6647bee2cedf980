using System;
using qualelia.Expressions.Data;

internal class VectorMagnitudeBlock : ICalculationBlock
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
		double num = this.inputB.LastValue * this.inputB.LastValue;
		double num2 = this.inputA.LastValue * this.inputA.LastValue + num;
		double num3 = Math.Sqrt(this.inputC.LastValue * this.inputC.LastValue + num2);
		this.result = num3;
		return num3;
	}
}
