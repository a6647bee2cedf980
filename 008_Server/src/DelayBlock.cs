/*
 * Delays input by the ring buffer's length. Update returns a slot's old value before storing the
 * new one, so a length of 3 gives the value from three updates back.
 */
using qualelia.Expressions.Data;

internal class DelayBlock : ICalculationBlock
{
	private AnalogDataBuffer iterator;
	private double[] delayBuffer;
	private int position;
	private double output;

	public virtual double Update()
	{
		this.output = this.delayBuffer[this.position];
		this.delayBuffer[this.position] = this.iterator.LastValue;
		this.position += 1;
		if (this.position >= this.delayBuffer.Length)
		{
			this.position = 0;
		}
		return this.output;
	}

	public virtual double Evaluate()
	{
		return this.output;
	}
}
