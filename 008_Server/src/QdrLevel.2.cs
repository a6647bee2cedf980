// The start of the QDR level from the archiver configuration that was missing from this part: the level runs on
// cursors over the signals it names (shears, the lengths, coil and enable signals of its measurement lines), and
// each measurement line records its signals into its files as an archive level does.
using System.Collections.Generic;
using qualelia;
using qualelia.Server.Archiver;

internal partial class QdrLevel
{
	protected SignalStore signalStore;

	protected List<SignalId> channelIds = new List<SignalId>();

	/// <summary>Starts the level on the acquired signals of the store.</summary>
	public void Start(IoConfig boards, SignalStore store, ArchiverConfiguration config)
	{
		signalStore = store;
		List<SignalId> ids = new List<SignalId>();
		ids.Add(levelConfiguration.Shear1Signal);
		ids.Add(levelConfiguration.Shear2Signal);
		foreach (MLConfiguration ml in levelConfiguration.MLs)
		{
			ids.AddRange(new SignalId[] { ml.L_In, ml.L_Out, ml.CoilId, ml.Enable });
		}
		ChannelList channels = new ChannelList();
		foreach (SignalId id in ids)
		{
			if (!channelIds.Contains(id) && boards.FindSignal(id) != null)
			{
				channelIds.Add(id);
				channels.Add(new StoreCursor(id, store, store.Register(id, this)));
			}
		}
		Start(channels);
		foreach (EntryCoilArchiver line in lines)
		{
			line.Prepare(boards, store, config);
			line.ProcessRecord(null, channels);
		}
	}

	/// <summary>Stops the level and gives its signals back to the store.</summary>
	public void Release()
	{
		EntryCoilArchiver[] stopped = lines;
		Stop(false);
		foreach (EntryCoilArchiver line in stopped)
		{
			line.Release();
		}
		foreach (SignalId id in channelIds)
		{
			signalStore.Unregister(id, this);
		}
	}
}
