/// <summary>
/// Restarting at a begin position also clears the accumulator and sample index.
/// </summary>
internal class DoubleOffsetChannelWriter : ChannelWriter
{
	public override void SetBegin(long position)
	{
		base.SetBegin(position);
		this.Accumulator = 0.0;
		this.SampleIndex = 0;
	}

	protected double Accumulator;

	protected int SampleIndex;
}
