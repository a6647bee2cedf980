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
		double num = this.inputB.LastValue * this.inputB.LastValue;
		double num2 = this.inputA.LastValue * this.inputA.LastValue + num;
		double num3 = this.inputC.LastValue * this.inputC.LastValue + num2;
		double num4 = Math.Sqrt(this.inputD.LastValue * this.inputD.LastValue + num3);
		this.result = num4;
		return num4;
	}
}
