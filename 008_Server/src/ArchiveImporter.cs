/*
 * Pairs an archiver signal with its channel settings. The five-argument Import passes -1 as the
 * final argument to the six-argument overload.
 */
using System.Collections.Generic;
using System.IO;

internal partial class ArchiveImporter
{
	public ArchiveImporter(qualelia.Server.Archiver.ArchiverSignal signal, AnalogChannel2 settings)
	{
		this.SignalSource = signal;
		this.Settings = settings;
	}

	public qualelia.Server.Archiver.ArchiverSignal Signal
	{
		get
		{
			return this.SignalSource;
		}
	}

	public void Import(TimestampedChannelHeader header, List<EntryCoilData> coils, BinaryReader[] readers, float origin, float length)
	{
		this.Import(header, coils, readers, origin, length, -1);
	}

	protected qualelia.Server.Archiver.ArchiverSignal SignalSource;

	protected AnalogChannel2 Settings;
}
