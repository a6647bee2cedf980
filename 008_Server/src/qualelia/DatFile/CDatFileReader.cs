// Reads the measurement files (.dat) the archiver writes (RecordingFile/FileChannel): "QDAT", the start time
// (uint, seconds since 1970), the text header ($PDA_Start, header values, one beginchannel..endchannel part per
// channel with channel_index, frame_size and timebase), "endheader:", then the data blocks, each
// int channel index + int byte count + the packed samples. QDR product files (ArchiveFile) hold chained records
// (ushort count, int next record, the reals) and their header at the end; each channel names its first record
// (channel_offset) and has no channel_index; their type is real. DatFileReaderProxy calls it on its reader thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using qualelia.IoConfiguration;

namespace qualelia.DatFile
{
	/// <summary>
	/// Open must run before ReadSignal, GetTimeRange or GetConfig. After Open, every sample of
	/// every channel is held in memory until Close or the next Open.
	/// </summary>
	public class CDatFileReader
	{
		protected class Channel
		{
			public SignalId Id;
			public string Code;
			public string Name;
			public string Unit;
			public bool Digital;
			/// <summary>
			/// -1 means no channel_index was read, which marks a chained-record channel.
			/// </summary>
			public int Index = -1;
			public int Offset;
			public int FrameSize;
			public long Timebase;
			public MemoryStream Data = new MemoryStream();
		}

		protected List<Channel> channels = new List<Channel>();
		protected DateTime startTime;
		protected CIoConfig config;

		public void Open(string fileName, string user, string password)
		{
			// Clearing first keeps a second Open from adding to the channels of the previous file.
			Close();
			// FileShare.ReadWrite allows opening a file that another process still has open for
			// writing.
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				BinaryReader input = new BinaryReader(stream);
				byte[] magic = input.ReadBytes(4);
				if (magic.Length != 4 || Encoding.ASCII.GetString(magic) != "QDAT")
					throw new IOException("Not a measurement file: " + fileName);
				uint seconds = input.ReadUInt32();
				// The binary start time is UTC, converted to local time. A valid $PDA_Start in the
				// header replaces it.
				startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
				// The header is read byte by byte from the stream, so the data blocks start right
				// after "endheader:".
				ReadHeader(stream);
				// A block is read only while its 8-byte head fits. A block whose index matches no
				// channel is skipped. A short last block yields fewer bytes than its count.
				while (stream.Length - stream.Position >= 8)
				{
					int index = input.ReadInt32();
					int length = input.ReadInt32();
					byte[] frames = input.ReadBytes(length);
					Channel channel = channels.Find(c => c.Index == index);
					if (channel != null)
						channel.Data.Write(frames, 0, frames.Length);
				}
				foreach (Channel channel in channels)
				{
					// Only channels with no channel_index and 4-byte frames follow records. A
					// next-record value of 0 ends the chain. For example, with Offset 1000 the
					// count is read at 1000, the next position at 1002, and count floats from
					// 1006.
					for (int at = channel.Index < 0 && channel.FrameSize == 4 ? channel.Offset : 0; at > 0; )
					{
						stream.Position = at;
						int count = input.ReadUInt16();
						at = input.ReadInt32();
						channel.Data.Write(input.ReadBytes(count * 4), 0, count * 4);
					}
				}
			}
			config = BuildConfig();
		}

		public CIoConfig OpenAndReadHeader(string fileName, string user, string password)
		{
			Open(fileName, user, password);
			return config;
		}

		public void Close()
		{
			channels.Clear();
			config = null;
		}

		public CIoConfig GetConfig()
		{
			return config;
		}

		/// <summary>The samples of a signal (id as SignalId text, channel code or name); timebase and offset in ms.</summary>
		public float[] ReadSignal(string id, out long timebase, out long xOffset)
		{
			bool valid;
			SignalId signal = SignalId.Parse(id, out valid);
			// Channels are matched by parsed SignalId, then by exact code, then by name ignoring
			// case. The first channel in header order wins.
			Channel channel = channels.Find(c => (valid && c.Id == signal) || c.Code == id || string.Compare(c.Name, id, true) == 0);
			if (channel == null)
				throw new ArgumentException("Signal not in file: " + id);
			// Timebase is held in ticks. For example, 100000 ticks divided by 10000 gives 10 ms.
			timebase = channel.Timebase / TimeSpan.TicksPerMillisecond;
			xOffset = 0L;
			byte[] data = channel.Data.ToArray();
			// Integer division drops any trailing partial frame.
			float[] values = new float[data.Length / channel.FrameSize];
			for (int i = 0; i < values.Length; i++)
			{
				int at = i * channel.FrameSize;
				switch (channel.FrameSize)
				{
					case 1:
						values[i] = data[at];
						break;
					case 2:
						values[i] = BitConverter.ToInt16(data, at);
						break;
					case 3:
						// Three little-endian bytes. The sbyte cast sign-extends the top byte, so
						// 01 00 FF gives 1 - 65536 = -65535.
						values[i] = (data[at] | (data[at + 1] << 8) | ((sbyte)data[at + 2] << 16));
						break;
					default:
						// Any size other than 1, 2 or 3 is read as a 4-byte float.
						values[i] = BitConverter.ToSingle(data, at);
						break;
				}
			}
			return values;
		}

		/// <summary>From the start of the file to the end of its longest channel.</summary>
		public TimeRange GetTimeRange()
		{
			long length = 0L;
			foreach (Channel channel in channels)
				length = Math.Max(length, channel.Data.Length / channel.FrameSize * channel.Timebase);
			return new TimeRange(startTime.Ticks, startTime.Ticks + length);
		}

		protected void ReadHeader(Stream stream)
		{
			Channel channel = null;
			string line;
			// Lines without a colon are skipped. The key is the text before the first colon, and
			// the header also ends at end of stream.
			while ((line = ReadLine(stream)) != null && line != "endheader:")
			{
				int colon = line.IndexOf(':');
				if (colon < 0)
					continue;
				string key = line.Substring(0, colon);
				string value = line.Substring(colon + 1).Trim();
				switch (key)
				{
					case "$PDA_Start":
						DateTime time;
						if (DateTime.TryParseExact(value, "dd.MM.yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
							startTime = time;
						break;
					case "beginchannel":
						channel = new Channel();
						channel.Code = value;
						channel.Id = DecodeSignalId(value);
						channels.Add(channel);
						break;
					case "endchannel":
						channel = null;
						break;
				}
				// Properties outside a beginchannel..endchannel part are ignored.
				if (channel == null)
					continue;
				switch (key)
				{
					case "name": channel.Name = value; break;
					case "unit": channel.Unit = value; break;
					case "digchannel": channel.Digital = true; break;
					case "channel_index": channel.Index = int.Parse(value, CultureInfo.InvariantCulture); break;
					case "frame_size": channel.FrameSize = int.Parse(value, CultureInfo.InvariantCulture); break;
					case "timebase": channel.Timebase = long.Parse(value, CultureInfo.InvariantCulture); break;
					case "channel_offset": channel.Offset = int.Parse(value, CultureInfo.InvariantCulture); break;
					// "real" forces 4-byte frames. A frame_size line after it overrides it again.
					case "$PDA_Typ": channel.FrameSize = value == "real" ? 4 : channel.FrameSize; break;
				}
			}
		}

		protected static string ReadLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) >= 0)
			{
				if (b == '\n')
					return line.ToString().TrimEnd('\r');
				// Each byte becomes one char, with no text decoding.
				line.Append((char)b);
			}
			// A last line without a newline is still returned. Null means end of stream with
			// nothing read.
			return line.Length > 0 ? line.ToString() : null;
		}

		/// <summary>The reverse of FileChannel.EncodeSignalId for signals that are not sub signals.</summary>
		protected static SignalId DecodeSignalId(string text)
		{
			uint code;
			// Codes with the top bit set decode to module 0, signal 0.
			if (!uint.TryParse(text, out code) || (code & 0x80000000u) != 0)
				return new SignalId(0, 0, false);
			if ((code & 0x40000000u) != 0)
				return new SignalId((int)((code >> 16) & 0x1FFFu), (int)(code & 0xFFFFu), ((code >> 29) & 1u) != 0);
			// Otherwise the module is bits 6–28, the signal bits 0–4, and bit 5 marks digital.
			return new SignalId((int)((code >> 6) & 0x7FFFFFu), (int)(code & 0x1Fu), ((code >> 5) & 1u) != 0);
		}

		protected CIoConfig BuildConfig()
		{
			// Groups channels by module number in ascending order. List 0 holds analog signals,
			// list 1 digital.
			SortedDictionary<uint, List<CSignal>[]> modules = new SortedDictionary<uint, List<CSignal>[]>();
			foreach (Channel channel in channels)
			{
				List<CSignal>[] lists;
				if (!modules.TryGetValue(channel.Id.ModuleNr, out lists))
					modules[channel.Id.ModuleNr] = lists = new[] { new List<CSignal>(), new List<CSignal>() };
				lists[channel.Digital ? 1 : 0].Add(new CSignal(channel.Id, channel.Name, channel.Unit ?? string.Empty, channel.Digital,
					(int)(channel.Timebase / TimeSpan.TicksPerMillisecond), true, false, string.Empty, string.Empty));
			}
			List<CModule> result = new List<CModule>();
			foreach (KeyValuePair<uint, List<CSignal>[]> module in modules)
				result.Add(new CModule("Module " + module.Key, (int)module.Key, 0, 0, module.Value[0].ToArray(), module.Value[1].ToArray()));
			// The configuration has no groups and an empty global technostring configuration.
			return new CIoConfig(result.ToArray(), new CGroup[0], new CGlobalTechnostringConfig());
		}
	}
}
