/// <summary>
/// Calculation block whose Update and Evaluate always return 0.0 and read no input.
/// </summary>
internal class ZeroBlock : ICalculationBlock
{
	public virtual double Update()
	{
		return 0.0;
	}

	public virtual double Evaluate()
	{
		return 0.0;
	}
}
