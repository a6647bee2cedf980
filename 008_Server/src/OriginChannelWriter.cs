/// <summary>
/// Restarting at a begin position seeds the accumulator with Origin.
/// </summary>
internal class OriginChannelWriter : ChannelWriter
{
	public override void SetBegin(long position)
	{
		base.SetBegin(position);
		this.Accumulator = this.Origin;
	}

	protected float Accumulator;
}
