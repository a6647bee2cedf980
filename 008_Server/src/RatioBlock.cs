/*
 * Evaluate divides the numerator's last value by the denominator's and caches it; a zero
 * denominator gives infinity or NaN.
 */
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
		double ratio = this.numerator.LastValue / this.denominator.LastValue;
		this.result = ratio;
		return ratio;
	}
}
