/// <summary>
/// Pairs a signal id with the alignment it came from.
/// </summary>
internal class AlignedSignal
{
	public qualelia.SignalId Signal;

	public Alignment Source;

	public AlignedSignal(qualelia.SignalId _signalId, Alignment _alignment)
	{
		Signal = _signalId;
		Source = _alignment;
	}
}
