/// <summary>
/// Contract shared by the calculation blocks: Update takes in input, and Evaluate produces a value.
/// </summary>
internal interface ICalculationBlock
{
	double Update();

	double Evaluate();
}
