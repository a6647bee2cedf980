using qualelia.Expressions.Data;

internal class RatioBlock : ICalculationBlock
{
	private AnalogDataBuffer numerator;
	private AnalogDataBuffer denominator;
	private double result;

	public virtual double Update()
	{
		return this.result;
	}

	public virtual double Evaluate()
	{
		double num = this.numerator.LastValue / this.denominator.LastValue;
		this.result = num;
		return num;
	}
}
