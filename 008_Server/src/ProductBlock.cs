/*
 * Evaluate multiplies the last values of A and B and caches the product; Update just returns the
 * cached value.
 */
using qualelia.Expressions.Data;

internal class ProductBlock : ICalculationBlock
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
		double product = this.inputB.LastValue * this.inputA.LastValue;
		this.result = product;
		return product;
	}
}
