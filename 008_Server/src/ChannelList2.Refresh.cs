internal partial class ChannelList2
{
	/// <summary>Puts the channels back at the start of the new time range.</summary>
	public void Refresh()
	{
		for (int i = 0; i < size; i++)
		{
			channels[i].GotoX(TimeBounds.Start);
		}
		phase = 0;
		offset = 0;
	}
}
