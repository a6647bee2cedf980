/// <summary>
/// Scaling info extended with a public integer count.
/// </summary>
internal class SequenceCounter : ScalingInfo
{
	public int Count;
}
