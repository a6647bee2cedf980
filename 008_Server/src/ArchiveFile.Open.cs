// The opening of the QDR product file that was missing from this part: the background writer opens one file per
// cut (an entry cut in the entry product folder), named by the cut, and writes for each measurement line its
// length-based channel; CloseFile then adds the header (start, info fields, channels) at the end of the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using qualelia.Server.Archiver;

internal partial class ArchiveFile
{
	/// <summary>Opens the product file of the cut and writes the input length of each line over its output length.</summary>
	public void Open(QdrLevel level, CutAction cut)
	{
		ArchiverFileConfiguration config = cut.IsEntry ? level.Configuration.EntryProductFileConfig : level.Configuration.FileConfig;
		string directory = ArchiverLevel.BuildDirectory(cut.CutTime, config, level.IsOnShare(cut.IsEntry));
		Directory.CreateDirectory(directory);
		Stream = new FileStream(directory + cut.CoilName + ".dat", FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
		Writer = new BinaryWriter(Stream);
		Writer.Write(Encoding.ASCII.GetBytes("QDAT"));
		Writer.Write((uint)Math.Max(0.0, (cut.StartTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds));
		Header = level;
		Archiver = cut;
		IsOpen = true;
		FileRegistry = new FileRegistry(config.PostProcCmd);
		HeaderText = "\r\n";
		AppendHeaderLine("$PDA_Start", cut.StartTime.ToString("dd.MM.yyyy HH:mm:ss.fff"));
		foreach (TextValue value in level.GetInfoValues(cut.IsEntry))
		{
			value.Refresh();
			AppendHeaderLine(value.Label, value.GetDisplayValue());
		}
		Channels = new List<ChannelHeader>[] { new List<ChannelHeader>() };
		for (int i = 0; i < level.Lines.Length; i++)
		{
			ChannelHeader channel = new ChannelHeader(this, i);
			Channels[0].Add(channel);
			float[] values = level.ResampleInput(level.Lines[i], cut);
			byte[] data = new byte[values.Length * 4];
			Buffer.BlockCopy(values, 0, data, 0, data.Length);
			for (int at = 0; at < data.Length; at += 4000)
			{
				channel.WriteRecord(data, Math.Min(4000, data.Length - at) / 4, at, Math.Min(4000, data.Length - at));
			}
		}
	}
}
