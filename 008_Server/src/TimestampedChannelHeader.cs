/*
 * A channel header that records its creation time. It uses DateTime.Now, which is local time. The
 * time is written as an extra $QDR_channel_start line after the header text and before
 * channel_offset, formatted as day.month.year with milliseconds. Everything else matches the base
 * header.
 */
using System;

internal class TimestampedChannelHeader : ChannelHeader
{
	public TimestampedChannelHeader(ArchiveFile file, int index, qualelia.Server.Archiver.ArchiverSignal signal, AnalogChannel2 channel) : base(file, index, signal, channel, true)
	{
		this.StartTime = DateTime.Now;
	}

	public override void WriteHeader(TextStreamWriter writer)
	{
		writer.WriteFormatted(this.HeaderText);
		writer.WriteFormatted("$QDR_channel_start:{0}\r\n", this.StartTime.ToString("dd.MM.yyyy HH:mm:ss.fff"));
		writer.WriteFormatted("channel_offset:{0}\r\n", FileChannel.EncodeOffset(this.FirstRecord));
		if (this.XOffset != 0f)
		{
			writer.WriteFormatted("xoffset:{0}\r\n", this.XOffset.ToString(RecordingFile.numberFormat));
		}
		writer.WriteFormatted("endchannel:\r\n");
	}

	public DateTime StartTime;
}
