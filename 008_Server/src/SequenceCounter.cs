public class SequenceCounter : ScalingInfo
{
	public int Count;
}
