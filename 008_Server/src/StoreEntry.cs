/*
 * Links a signal to its series owner; Detach loads the data iterator into the owner.
 */
using System.Collections;

internal partial class StoreEntry
{
	public qualelia.SignalId Signal;

	public ArrayList Items;

	protected RleSeriesBase Owner;

	protected IChannelIterator Data;

	public ITimeRangeExporter Exporter => Owner;

	public void Detach()
	{
		Owner.Load(Data);
	}
}
