/*
 * Each Update adds the input's square; Evaluate returns sqrt(sum/count), the root mean square,
 * then resets. E.g. inputs 3 and −3 give 3.
 */
using System;
using qualelia.Expressions.Data;

internal class MeanSquareBlock : ICalculationBlock
{
	private AnalogDataBuffer iterator;
	private double sum;
	private int count;
	private double result;

	public virtual double Update()
	{
		this.sum += this.iterator.LastValue * this.iterator.LastValue;
		this.count++;
		return this.result;
	}

	public virtual double Evaluate()
	{
		double rms = Math.Sqrt(this.sum / this.count);
		this.result = rms;
		this.sum = 0.0;
		this.count = 0;
		return rms;
	}
}
