/*
 * Averages three input products (A×D, B×E, C×F) over the Updates since the last Evaluate and
 * returns their sum, then resets the sums and count.
 */
using qualelia.Expressions.Data;

internal class ThreePhaseAveragePowerBlock : ICalculationBlock
{
	private AnalogDataBuffer inputA;
	private AnalogDataBuffer inputB;
	private AnalogDataBuffer inputC;
	private AnalogDataBuffer inputD;
	private AnalogDataBuffer inputE;
	private AnalogDataBuffer inputF;
	private int count;
	private double sumA;
	private double sumB;
	private double sumC;
	private double result;

	public virtual double Update()
	{
		this.sumA += this.inputD.LastValue * this.inputA.LastValue;
		this.sumB += this.inputE.LastValue * this.inputB.LastValue;
		this.sumC += this.inputF.LastValue * this.inputC.LastValue;
		this.count++;
		return this.result;
	}

	public virtual double Evaluate()
	{
		double num = this.count;
		// Each sum is divided by the same count, e.g. count 2 with sums 4, 6 and 8 gives 2+3+4 =
		// 9.
		this.result = this.sumB / num + this.sumA / num + this.sumC / num;
		this.sumC = 0.0;
		this.sumB = 0.0;
		this.sumA = 0.0;
		this.count = 0;
		return this.result;
	}
}
