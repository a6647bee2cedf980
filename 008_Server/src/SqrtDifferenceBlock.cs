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
		double num = this.inputB.LastValue * this.inputB.LastValue;
		double num2 = Math.Sqrt(num - this.inputA.LastValue * this.inputA.LastValue);
		this.result = num2;
		return num2;
	}
}
