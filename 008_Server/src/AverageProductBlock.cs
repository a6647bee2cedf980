/*
 * Averages A×B over the Updates since the last Evaluate. Update returns the previous result, and
 * Evaluate resets the sum and count.
 */
using qualelia.Expressions.Data;

internal class AverageProductBlock : ICalculationBlock
{
	private AnalogDataBuffer inputA;
	private AnalogDataBuffer inputB;
	private int count;
	private double sum;
	private double result;

	public virtual double Update()
	{
		this.sum += this.inputB.LastValue * this.inputA.LastValue;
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
