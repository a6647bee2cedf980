/*
 * Averages D×B minus C×A. Each Update adds one such term and returns the previous result; Evaluate
 * divides by the update count and resets. E.g. terms 2 and 4 give 3.
 */
using qualelia.Expressions.Data;

internal class AveragePowerBlock : ICalculationBlock
{
	private AnalogDataBuffer inputA;
	private AnalogDataBuffer inputB;
	private AnalogDataBuffer inputC;
	private AnalogDataBuffer inputD;
	private int count;
	private double sum;
	private double result;

	public virtual double Update()
	{
		double num = this.inputD.LastValue * this.inputB.LastValue;
		this.sum = num - this.inputC.LastValue * this.inputA.LastValue + this.sum;
		this.count++;
		return this.result;
	}

	public virtual double Evaluate()
	{
		this.result = this.sum / count;
		this.sum = 0.0;
		this.count = 0;
		return this.result;
	}
}
