/*
 * Each Update squares the sum A+B+C and adds it to the total; Evaluate returns the RMS of those
 * sums since the last Evaluate and resets. E.g. sums 1 and 7 give 5.
 */
using System;
using qualelia.Expressions.Data;

internal class SumSquareRmsBlock : ICalculationBlock
{
	private AnalogDataBuffer inputA;
	private AnalogDataBuffer inputB;
	private AnalogDataBuffer inputC;
	private double sum;
	private int count;
	private double result;

	public virtual double Update()
	{
		double partialSum = this.inputB.LastValue + this.inputA.LastValue;
		double sample = this.inputC.LastValue + partialSum;
		this.sum += sample * sample;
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
