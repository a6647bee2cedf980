/*
 * Describes one channel inside an archive file. It writes binary records as a forward-linked chain
 * and produces the channel's text header block. Each record has a 2-byte count, a 4-byte link to
 * the next record (0 until patched) and the payload.
 */
using System.IO;
using System.Text;

internal partial class ChannelHeader
{
	public ChannelHeader(ArchiveFile file, int index)
	{
		this.File = file;
		this.FirstRecord = 0;
		this.LastRecord = -1;
		StringBuilder stringBuilder = new StringBuilder();
		// The channel id is the index plus a fixed constant.
		uint channelId = (uint)(index + 536870912);
		stringBuilder.AppendFormat("beginchannel:{0}\r\n", channelId.ToString());
		int channelIndex = index;
		stringBuilder.AppendFormat("name:Lin resampled with Lout for ML {0}\r\n", channelIndex.ToString());
		stringBuilder.Append("unit:m\r\n");
		stringBuilder.Append("Lengthbased:\r\n");
		stringBuilder.Append("$PDA_TBase:1\r\n");
		stringBuilder.Append("$PDA_Typ:real\r\n");
		this.HeaderText = stringBuilder.ToString();
	}

	public void Reset()
	{
		// The chain returns to empty: LastRecord -1 makes the next written record become
		// FirstRecord.
		this.FirstRecord = 0;
		this.LastRecord = -1;
		this.XOffset = 0f;
	}

	public void WriteRecord(byte[] data, int count, int offset, int length)
	{
		BinaryWriter writer = this.File.Writer;
		// Every record is appended at the end of the file, wherever an earlier patch left the
		// writer.
		long position = writer.Seek(0, SeekOrigin.End);
		writer.Write((ushort)count);
		// This placeholder link stays 0 until a later record patches it.
		writer.Write(0);
		writer.Write(data, offset, length);
		int lastRecord = this.LastRecord;
		if (lastRecord > 0)
		{
			// The +2 skips the previous record's ushort count, so the link field is overwritten
			// with this record's offset.
			writer.Seek(lastRecord + 2, SeekOrigin.Begin);
			writer.Write((int)position);
		}
		else if (lastRecord == -1)
		{
			// The first record of an empty chain marks the start that channel_offset refers to.
			this.FirstRecord = (int)position;
		}
		this.LastRecord = (int)position;
		writer.Flush();
	}

	public void WriteRecord(byte[] data, int count)
	{
		this.WriteRecord(data, count, 0, data.Length);
	}

	public virtual void WriteHeader(TextStreamWriter writer)
	{
		writer.WriteFormatted(this.HeaderText);
		// xoffset is written only when it is non-zero.
		writer.WriteFormatted("channel_offset:{0}\r\n", FileChannel.EncodeOffset(this.FirstRecord));
		if (this.XOffset != 0f)
		{
			writer.WriteFormatted("xoffset:{0}\r\n", this.XOffset.ToString(RecordingFile.numberFormat));
		}
		writer.WriteFormatted("endchannel:\r\n");
	}

	protected ArchiveFile File;

	protected string HeaderText;

	protected int FirstRecord;

	public float XOffset;

	protected int LastRecord;
}
