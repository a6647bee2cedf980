// The start of the QDR level from the archiver configuration that was missing from this part: the level runs on
// cursors over the signals it names (shears, the lengths, coil and enable signals of its measurement lines), and
// each measurement line records its signals into its files as an archive level does. Each cycle the shear signal
// is followed; a cut by shear is handed to the background writer, which writes the product file (ArchiveFile.Open.cs).
using System;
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

	/// <summary>One cycle of the level: the cuts by shear acquired since the last cycle.</summary>
	public void Cycle()
	{
		if (isRunning && virtualCutter != null)
		{
			virtualCutter.TrackShear();
		}
	}

	/// <summary>The input length of the line at each metre its output length passed in the product (from its start to its cut).</summary>
	public float[] ResampleInput(EntryCoilArchiver line, CutAction cut)
	{
		MLConfiguration config = (MLConfiguration)line.Configuration;
		List<float> values = new List<float>();
		if (!channelIds.Contains(config.L_In) || !channelIds.Contains(config.L_Out))
		{
			return values.ToArray();
		}
		StoreCursor input = new StoreCursor(config.L_In, signalStore, signalStore.Register(config.L_In, this));
		StoreCursor output = new StoreCursor(config.L_Out, signalStore, signalStore.Register(config.L_Out, this));
		input.GotoX(cut.StartTime.Ticks);
		output.GotoX(cut.StartTime.Ticks);
		for (double metre = Math.Floor(output.CurrentDouble) + 1.0; !output.IsEob() && output.CurrentX <= cut.CutTime.Ticks; output.Next())
		{
			input.NextX(output.CurrentX);
			for (; output.CurrentDouble >= metre; metre++)
			{
				values.Add((float)input.CurrentDouble);
			}
		}
		return values.ToArray();
	}

	/// <summary>The info fields of the product files (or of the entry product files).</summary>
	public List<TextValue> GetInfoValues(bool isEntryProductFile)
	{
		return isEntryProductFile ? entryInfoFiles : infoFiles;
	}

	protected partial class VirtualCutter
	{
		/// <summary>Follows the shear signal from the start of the acquisition: a change to a non-zero value is a cut by shear.</summary>
		public void TrackShear()
		{
			if (cutDescriptor == null)
			{
				cutDescriptor = new FloatChangeTracker();
				pendingTime = TimeBounds.Start;
			}
			for (sourceCursor.GotoX(pendingTime); !sourceCursor.IsEob(); sourceCursor.Next())
			{
				pendingTime = sourceCursor.CurrentX + sourceCursor.xBase;
				float value = (float)sourceCursor.CurrentDouble;
				if (cutDescriptor.UpdateIfChanged(value) && value != 0f)
				{
					lastCutTime = sourceCursor.CurrentX;
					if (owner.hasEntryFiles)
					{
						owner.AddEntryCut(lastCutTime, virtualCutX, virtualCutY, virtualCutX, virtualCutY, "Cut by shear");
					}
					owner.AddCut(lastCutTime, virtualCutX, virtualCutY, virtualCutX, virtualCutY, "Cut by shear");
				}
			}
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
