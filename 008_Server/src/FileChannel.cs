/*
 * Writes recording files. RecordingFile creates the data file (using the archiver's name, or a
 * name built from a text value when alternate names are on), writes its header and holds a list of
 * transport channels. AdvanceAll moves each channel on to stopPosition and sums the written amount
 * into framesWritten; before recording starts, that sum is capped at maxLength. FileChannel pulls
 * one signal's samples from an iterator through a FrameCursor into blocks. TextValue and
 * Dcf77Status provide header text that can be rewritten in place, and TextStreamWriter encodes
 * that text straight into the stream. Open resets every channel, and Close or Abort ends the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

using qualelia;
using qualelia.Logging;
using qualelia.Server.Archiver;

///////////////////////////////////////////////////////////////////////////
// Channel that writes the samples of one signal into the recording file

internal partial class FileChannel : IDeviceSession
{
    /// <summary>
    /// Converts cursor frames into position units: the written amount is frames times frameSize,
    /// and a pending sample's Offset divided by frameSize gives its frame index.
    /// </summary>
    public int frameSize;
    public IBufferCursor sink;
    /// <summary>
    /// Position the reader resumes from. GetPosition advances it, and SetOffset sets it directly.
    /// </summary>
    protected long position;
    protected int state;
    protected IChannelIterator reader;
    protected FrameCursor cursor;
    protected RecordingFile owner;
    protected bool isEnabled;
    protected string label;
    protected List<ValuePair> items;
    protected Range range;
    protected bool isDone;
    protected int lastIndex;
    protected int channelOffset;
    protected long total;
    /// <summary>
    /// PendingSample items that WriteEntries replays through a cloned cursor.
    /// </summary>
    protected ArrayList entries;

    /// <summary>
    /// Puts the channel back to its starting state for a new file. RecordingFile.Open calls this on
    /// every channel once the file exists.
    /// </summary>
    public virtual void Reset()
    {
        entries.Clear();
        total = 0;
        cursor.Reset();
        isDone = false;
        lastIndex = -1;
        channelOffset = 0;
        state = 0;
        IBufferCursor buffer = sink;
        if(buffer != null)
        {
            buffer.Rewind();
        }
    }

    /// <summary>
    /// Advances rather than only reading a position. The reader moves to position, then the cursor
    /// takes samples up to owner.stopPosition, and a block is written each time Process reports
    /// more. The first count subtracts the frames the cursor already held: with frameSize 4, a
    /// cursor going from 2 to 5 frames gives 12. Later rounds add the whole cursor size after each
    /// WriteBlock. The total is added to position and returned.
    /// </summary>
    public virtual long GetPosition()
    {
        int startSize = cursor.Size;
        reader.GotoX(position);
        long stop = owner.stopPosition;
        bool more = cursor.Process(reader, stop);
        long written = (long)(cursor.Size - startSize) * frameSize;
        while(more)
        {
            WriteBlock();
            more = cursor.Process(reader, stop);
            written = written + (long)cursor.Size * frameSize;
        }
        IBufferCursor buffer = sink;
        if(buffer != null)
        {
            // Marks the stop position as the sink's end after all blocks of this pass.
            buffer.SetEnd(stop);
        }
        position = position + written;
        return written;
    }

    /// <summary>
    /// Writes the current block and commits the sink. Stop, Open and Close all call this first, so
    /// data is written out before the cursor changes state.
    /// </summary>
    public virtual void Start()
    {
        WriteBlock();
        IBufferCursor buffer = sink;
        if(buffer != null)
        {
            buffer.Commit();
        }
    }

    public virtual void Stop()
    {
        Start();
    }

    /// <summary>
    /// Called for every channel by RecordingFile.SetBasePosition. The sink is moved to the same
    /// offset.
    /// </summary>
    public virtual void SetOffset(long offset)
    {
        position = offset;
        IBufferCursor buffer = sink;
        if(buffer != null)
        {
            buffer.MoveTo(offset);
        }
    }

    public virtual void Open()
    {
        Start();
        cursor.Enable();
    }

    public virtual void Close()
    {
        Start();
        cursor.Disable();
    }

    // packs module, signal and sub signal number into one number
    public static string EncodeSignalId(SignalId signal)
    {
        uint digital = signal.Digital ? 1u : 0u;
        uint code;
        if(!signal.IsSubSignal)
        {
            if(signal.SignalNr < 32u)
            {
                // Bit 5 holds digital, bits 6–28 hold ModuleNr (23 bits) and bits 0–4 hold
                // SignalNr. Digital, module 3, signal 5 gives ((1 | 6) << 5) | 5 = 229.
                code = (((digital & 1u) | ((signal.ModuleNr & 0x7FFFFFu) << 1)) << 5) | (signal.SignalNr & 0x1Fu);
            }
            else
            {
                // Bit 30 is set, bit 29 holds digital, bits 16–28 hold ModuleNr and bits 0–15 hold
                // SignalNr. Analog, module 1, signal 40 gives ((2 << 13 | 1) << 16) | 40 =
                // 1073807400.
                code = (((((digital & 1u) | 2u) << 13) | (signal.ModuleNr & 0x1FFFu)) << 16) | (signal.SignalNr & 0xFFFFu);
            }
        }
        else
        {
            uint parentDigital = signal.ParentDigital ? 1u : 0u;
            if(signal.SubSignalNr < 16u)
            {
                // The shifts add up to 29, so the high ones of the mask fall off and leave bit 31
                // set and bit 30 clear. Bits 16–28 hold ModuleNr, bits 5–15 SignalNr (11 bits),
                // bit 4 the parent's digital flag and bits 0–3 SubSignalNr.
                code = (((((((digital & 1u) | 0xFFFFFFFCu) << 13) | (signal.ModuleNr & 0x1FFFu)) << 11) | (signal.SignalNr & 0x7FFu)) << 1 | (parentDigital & 1u)) << 4 | (signal.SubSignalNr & 0xFu);
            }
            else
            {
                // Bits 31 and 30 are set. Bits 16–28 hold ModuleNr, bits 10–15 SignalNr (6 bits),
                // bit 9 the parent's digital flag and bits 0–8 SubSignalNr.
                code = ((((((digital | 0xFFFFFFFEu) << 13) | (signal.ModuleNr & 0x1FFFu)) << 6) | (signal.SignalNr & 0x3Fu)) << 1 | (parentDigital & 1u)) << 9 | (signal.SubSignalNr & 0x1FFu);
            }
        }
        // Returned as the unsigned decimal number.
        return code.ToString();
    }

    /// <summary>
    /// The limits match the field widths of EncodeSignalId. For sub-signals the checked numbers are
    /// SignalNr and SubSignalNr. For example, plain signal 40 on module 9000 exceeds 8191, so one
    /// message reports 9000 and 8192, and the method returns false.
    /// </summary>
    public static bool ValidateSignalNumbers(SignalId signal, SignalId displayId, string name, IMessageSink messages)
    {
        int outerMax, innerMax, outerNr, innerNr;
        if(!signal.IsSubSignal)
        {
            if(signal.SignalNr < 32u)
            {
                outerMax = 8388607;
                innerMax = 31;
            }
            else
            {
                outerMax = 8191;
                innerMax = 65535;
            }
            outerNr = (int)signal.ModuleNr;
            innerNr = (int)signal.SignalNr;
        }
        else
        {
            if(signal.SubSignalNr < 16u)
            {
                outerMax = 2047;
                innerMax = 15;
            }
            else
            {
                outerMax = 63;
                innerMax = 511;
            }
            outerNr = (int)signal.SignalNr;
            innerNr = (int)signal.SubSignalNr;
        }

        if(outerNr > outerMax)
        {
            string description;
            if(string.IsNullOrEmpty(name))
                description = displayId.ToString();
            else
                description = displayId.ToString() + " (" + name + ")";
            // Only the first failing number produces a message. The limit is shown as max + 1, the
            // count of allowed numbers.
            messages.AddMessage((qualeliaMessageType)3, ResourceText.GetFormatted3("DatastoreInvalidModuleNr", outerNr, description, outerMax + 1));
            return false;
        }
        if(innerNr > innerMax)
        {
            string description;
            if(string.IsNullOrEmpty(name))
                description = displayId.ToString();
            else
                description = displayId.ToString() + " (" + name + ")";
            messages.AddMessage((qualeliaMessageType)3, ResourceText.GetFormatted3("DatastoreInvalidSignalNr", innerNr, description, innerMax + 1));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Always writes name, then either digchannel or unit. The comments follow only when they are
    /// not empty, and then one line for each channel kind that the casts match. Every line ends in
    /// CRLF.
    /// </summary>
    public static void AppendDescription(StringBuilder text, SignalBase channel)
    {
        text.AppendFormat("name:{0}\r\n", channel.Name);
        if(channel.Digital)
        {
            text.Append("digchannel:\r\n");
        }
        else
        {
            text.AppendFormat("unit:{0}\r\n", channel.Unit);
        }
        if(channel.Comment1.Length > 0)
        {
            text.AppendFormat("$PDA_comment1:{0}\r\n", channel.Comment1);
        }
        if(channel.Comment2.Length > 0)
        {
            text.AppendFormat("$PDA_comment2:{0}\r\n", channel.Comment2);
        }

        RequestEntry request = channel as RequestEntry;
        if(request != null)
        {
            text.AppendFormat("$PDA_symbol:{0}\r\n", request.S7SymbolWithCPU);
            text.AppendFormat("$PDA_S7_Operand:{0}\r\n", request.S7OperandName);
        }
        PendingRequest pending = channel as PendingRequest;
        if(pending != null)
        {
            text.AppendFormat("$PDA_HPCiSymbol:{0}\r\n", pending.GetSymbol());
        }
        HistoryVariable variable = channel as HistoryVariable;
        if(variable != null)
        {
            text.AppendFormat("$PDA_symbol:{0}\r\n", variable.GetSymbol());
        }
        ExpressionChannel expression = (object)channel as ExpressionChannel;
        if(expression != null)
        {
            text.AppendFormat("$PDA_expression:{0}\r\n", expression.GetExpression());
        }
        OpcChannel opc = channel as OpcChannel;
        if(opc != null)
        {
            text.AppendFormat("$PDA_OPCTag:{0}\r\n", opc.GetTag());
        }
        FilterChannel filter = channel as FilterChannel;
        if(filter != null)
        {
            float frequency = filter.GetFilterFrequency();
            // The frequency is formatted with the invariant '.' decimal separator from
            // RecordingFile.numberFormat.
            text.AppendFormat("$PDA_filter:{0} Hz\r\n", frequency.ToString(RecordingFile.numberFormat));
            // Gain and sensitivity are written only for filter channels on a Padu8ICP module.
            if(channel.ModuleLink.module.GetModuleType() == DeviceType.Padu8ICP)
            {
                float gain = filter.GetGain();
                text.AppendFormat("$PDA_gain:{0} dB\r\n", gain.ToString(RecordingFile.numberFormat));
                text.AppendFormat("$PDA_Sensitivity:{0}\r\n", filter.GetSensitivity());
            }
        }
        CameraChannel camera = (object)channel as CameraChannel;
        if(camera != null)
        {
            text.AppendFormat("$PDA_Camera:{0}\r\n", camera.Camera);
        }
    }

    /// <summary>
    /// Overwrites the channel_offset line at range.Start and leaves the stream position just after
    /// it.
    /// </summary>
    protected void WriteChannelOffset()
    {
        owner.stream.Seek(range.Start, SeekOrigin.Begin);
        owner.textOut.WriteFormatted("channel_offset:{0}\r\n", FormatOffset(channelOffset));
        owner.stream.Flush();
    }

    /// <summary>
    /// The live cursor is swapped for a clone while entries are replayed, then put back, so
    /// replaying does not disturb the live cursor's state. An Offset of 40 with frameSize 8
    /// attaches the sample at frame 5.
    /// </summary>
    protected void WriteEntries()
    {
        FrameCursor saved = cursor;
        cursor = saved.Clone();
        foreach(PendingSample sample in entries)
        {
            cursor.Attach(sample.Data, sample.Length, (int)(sample.Offset / frameSize));
            WriteBlock(-1);
        }
        cursor = saved;
    }

    protected class OffsetEntry
    {
        public long Timestamp;
        public int Count;

        public OffsetEntry(long timestamp, int count)
        {
            Timestamp = timestamp;
            Count = count;
        }
    }

    protected class PendingSample
    {
        public long Offset;
        public int Length;
        public byte[] Data;

        public PendingSample(long offset, int length, byte[] data)
        {
            Offset = offset;
            Length = length;
            Data = data;
        }
    }

    /// <summary>
    /// Start is the byte position of this channel's channel_offset line, which WriteChannelOffset
    /// seeks to.
    /// </summary>
    protected struct Range
    {
        public int Start;
        public int End;
    }
}

///////////////////////////////////////////////////////////////////////////
// Text value that is written into the file header

internal partial class TextValue
{
    protected string labelText;
    protected string valueText;
    protected bool isLocked;
    protected long lastStamp;
    protected SignalBinding source;

    public string Label
    {
        get { return labelText; }
    }

    public string Value
    {
        get { return valueText; }
    }

    /// <summary>
    /// Returns empty for null or whitespace-only text. Otherwise trailing whitespace is trimmed
    /// (TrimEnd(null) trims whitespace) and invalid characters are replaced.
    /// </summary>
    public string GetTrimmedDisplayValue()
    {
        if(valueText == null)
        {
            return string.Empty;
        }
        string trimmed = valueText.TrimEnd(null);
        if(trimmed.Length == 0)
        {
            return string.Empty;
        }
        return TextCleaner.ReplaceInvalidChars(trimmed);
    }

    public string GetDisplayValue()
    {
        if(valueText == null)
        {
            return string.Empty;
        }
        return TextCleaner.SanitizeText(valueText);
    }

    /// <summary>
    /// A new binding timestamp takes the label, padded to the section length: section length 8 and
    /// label "A1" give "A1" followed by six blanks. With an unchanged timestamp and no lock, the
    /// value becomes all blanks.
    /// </summary>
    public void Refresh()
    {
        SignalBinding binding = source;
        long stamp = binding.Timestamp;
        if(lastStamp == stamp)
        {
            if(!isLocked)
            {
                valueText = new string(' ', binding.Section.Length);
            }
        }
        else
        {
            lastStamp = stamp;
            valueText = binding.Label;
            // PadRight only lengthens, so a label longer than the section keeps its full length.
            valueText = valueText.PadRight(binding.Section.Length);
        }
    }
}

///////////////////////////////////////////////////////////////////////////
// DCF77 time synchronisation status written into the file header

internal class Dcf77Status
{
    public int firstStatus;
    public int secondStatus;
    public int lastUsedIndex;
    protected int savedPosition;

    public Dcf77Status(Dcf77Settings settings)
    {
        bool[] active = settings.Active;
        // An active receiver starts as Invalid and an inactive one as Inactive.
        firstStatus = (int)(active[0] ? Dcf77State.Invalid : Dcf77State.Inactive);
        secondStatus = (int)(active[1] ? Dcf77State.Invalid : Dcf77State.Inactive);
        lastUsedIndex = -1;
        savedPosition = 0;
    }

    /// <summary>
    /// With save set, the start of the three lines is remembered. Otherwise the writer seeks back
    /// there and overwrites them. Fixed widths keep the rewrite the same length, as long as
    /// lastUsedIndex fits in two characters.
    /// </summary>
    public void Write(RecordingFile file, bool save)
    {
        TextStreamWriter writer = file.textOut;
        if(save)
        {
            savedPosition = (int)file.stream.Position;
        }
        else
        {
            file.stream.Seek(savedPosition, SeekOrigin.Begin);
        }
        writer.WriteFormatted("$PDA_DCF77Status1:{0}\r\n", GetStatusName(firstStatus));
        writer.WriteFormatted("$PDA_DCF77Status2:{0}\r\n", GetStatusName(secondStatus));
        // {0,-2} left-aligns the index in at least two columns, so -1 and 7 take the same width.
        writer.WriteFormatted("$PDA_LastUsedIndex:{0,-2}\r\n", lastUsedIndex.ToString());
    }

    /// <summary>
    /// Every name is padded to 10 characters so the rewritten header line keeps its length.
    /// </summary>
    protected string GetStatusName(int status)
    {
        string name;
        switch(status)
        {
            case 0:
                name = "Invalid   ";
                break;
            case 1:
                name = "LostSignal";
                break;
            case 2:
                name = "GotSignal ";
                break;
            case 3:
                name = "Complete  ";
                break;
            case 4:
                name = "Valid     ";
                break;
            case 5:
                name = "InActive  ";
                break;
            default:
                name = "Unknown   ";
                break;
        }
        return name;
    }
}

///////////////////////////////////////////////////////////////////////////
// Writes formatted text into a stream

internal class TextStreamWriter
{
    private Stream stream;
    private Encoding encoding;

    public TextStreamWriter(Stream output)
    {
        stream = output;
        // Encoding.Default depends on the runtime and system. Header positions are byte offsets,
        // so a placeholder's width in characters matches its width in bytes only with a
        // single-byte encoding.
        encoding = Encoding.Default;
    }

    public Encoding TextEncoding
    {
        get { return encoding; }
    }

    public Stream BaseStream
    {
        get { return stream; }
    }

    public void WriteFormatted(string format, object first, object second)
    {
        string text = string.Format(format, first, second);
        byte[] bytes = encoding.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
    }

    public void WriteFormatted(string format, object value)
    {
        string text = string.Format(format, value);
        byte[] bytes = encoding.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
    }

    public void WriteFormatted(string text)
    {
        byte[] bytes = encoding.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
    }
}

///////////////////////////////////////////////////////////////////////////
// One recording file with all of its channels

internal partial class RecordingFile : IDisposable
{
    public FileStream stream;
    public BinaryWriter binaryOut;
    public TextStreamWriter textOut;
    public DateTime startTime;
    /// <summary>
    /// The smallest xBase of the added channels. It turns framesWritten into frames and a trigger
    /// time into a frame index.
    /// </summary>
    public int frameLength;
    /// <summary>
    /// Cap on framesWritten while not recording. Data beyond it moves basePosition forward instead.
    /// </summary>
    public long maxLength;
    /// <summary>
    /// Position the channels advance to. Open sets it to long.MaxValue, and ApplyStopTrigger sets
    /// the trigger's stop.
    /// </summary>
    public long stopPosition;
    /// <summary>
    /// Recording position at which the file's data begins.
    /// </summary>
    public long basePosition;
    public static NumberFormatInfo numberFormat;
    public static DateTimeFormatInfo dateFormat;
    public static int defaultLimit;
    protected ArchiverLevel fileNamer;
    protected IRecordIndex catalogStore;
    protected List<ITransportControl> channels;
    protected List<ModuleBase> sources;
    protected List<TechnostringReceiver> modules;
    protected ITransportControl activeChannel;
    protected int frameCount;
    protected int triggerFrame;
    protected bool isRecording;
    /// <summary>
    /// Counted in position units (the sum of the channels' GetPosition results), not in frames.
    /// Close divides it by frameLength.
    /// </summary>
    protected long framesWritten;
    protected bool isPaused;
    protected string baseName;
    protected List<ValuePair> tags;
    protected Dictionary<string, string> headers;
    protected Dcf77Status dcf77Status;
    protected Header header;
    protected bool useIndexedNames;
    protected bool useAlternateNames;
    protected string lastFileName;
    protected TextValue nameValue;
    protected bool affectsName;
    protected bool affectsValues;
    protected List<TextValue> values;
    protected static int retryCount;

    /// <summary>
    /// Any open file is closed first. The file's start time is the current time minus the age of
    /// position; the difference is taken as 100 ns ticks, so CurrentTicks 5,000,000 and position
    /// 3,000,000 put the start 0.2 s earlier.
    /// </summary>
    public long Open(long position)
    {
        if(stream != null)
        {
            Close();
        }
        TimeSpan offset = new TimeSpan(TimeBounds.CurrentTicks - position);
        startTime = GetTime(false) - offset;
        string fileName = fileNamer.GetFileName(startTime);
        lastFileName = null;
        // With alternate names, the start-time values are refreshed and the name is built from
        // them. When it differs from the archiver's name (case-insensitive, with ".dat"), a
        // fallback file with that name is created instead.
        if(useAlternateNames)
        {
            RefreshValues(true);
            string name = BuildName(fileName);
            if(string.Compare(name + ".dat", fileName, true) != 0)
            {
                fileName = CreateFallbackFile(name);
            }
            else
            {
                fileName = PrepareFile(fileName);
            }
        }
        else
        {
            fileName = PrepareFile(fileName);
        }
        // Every attempt to create the file failed.
        if(stream == null)
        {
            throw new IOException(ResourceText.GetString("FileUnableToCreate"));
        }
        // The offline attribute stays set while the file is written, and Close clears it.
        SetOfflineAttribute(fileName, true);
        textOut = new TextStreamWriter(stream);
        binaryOut = new BinaryWriter(stream);
        basePosition = position;
        stopPosition = long.MaxValue;
        AdvanceTo(0);
        foreach(ITransportControl channel in channels)
        {
            channel.Reset();
        }
        framesWritten = 0;
        frameCount = 0;
        triggerFrame = 0;
        isRecording = false;
        startTime = GetTime(false) - offset;
        headers.Clear();
        WriteHeader(SeekMode.FromStart);
        if(catalogStore != null)
        {
            string currentName = stream != null ? stream.Name : string.Empty;
            catalogStore.SetStartTime(currentName, position, startTime);
        }
        // framesWritten was just set to 0, so a newly opened file always returns 0.
        return framesWritten;
    }

    /// <summary>
    /// A file that never started recording is deleted and its catalog entry removed. Otherwise the
    /// channels are stopped, end-time values are refreshed unless a stop trigger already did so,
    /// and the file may be renamed. The header is then rewritten, the offline attribute cleared,
    /// the catalog entry given the end position and the post-processing command set.
    /// </summary>
    public void Close()
    {
        FileStream file = stream;
        if(file != null)
        {
            if(!isRecording)
            {
                file.Close();
                try
                {
                    // The stream's Name is still readable after Close. A failed delete is ignored.
                    File.Delete(stream.Name);
                }
                catch(Exception)
                {
                }
                if(catalogStore != null)
                {
                    catalogStore.RemoveEntry(GetFileName(), -1L);
                }
            }
            else
            {
                foreach(ITransportControl channel in channels)
                {
                    channel.Stop();
                }
                if(triggerFrame == 0)
                {
                    RefreshValues(false);
                }
                string fileName = stream.Name;
                // The file is renamed only when the name value is refreshed at the end. Only then
                // can the final name differ from the one chosen at Open.
                if(nameValue != null && !affectsName)
                {
                    string name = BuildName(fileName);
                    if(string.Compare(name + ".dat", fileName, true) != 0)
                    {
                        qualeliaLogger.DebugFormat("Closing file {0} without updating frames because it needs to be renamed to {1}.dat", fileName, name);
                        stream.Close();
                        fileName = RenameFile(fileName, name);
                        qualeliaLogger.DebugFormat("Reopening renamed file {0} to update headers", fileName, name);
                        // The stream is reopened under the new name so the header can be rewritten
                        // in the renamed file.
                        stream = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read, 8192);
                        SetOfflineAttribute(fileName, true);
                        textOut = new TextStreamWriter(stream);
                        binaryOut = new BinaryWriter(stream);
                    }
                }
                WriteHeader(SeekMode.FromEnd);
                stream.Close();
                SetOfflineAttribute(fileName, false);
                // For example, framesWritten 50000 with frameLength 1000 logs 50 frames.
                int frames = (int)(framesWritten / frameLength);
                qualeliaLogger.Log(Level.Debug, string.Format("File close : {0}  frames = {1}", stream.Name, frames.ToString()));
                IRecordIndex index = catalogStore;
                if(index != null)
                {
                    index.RemoveEntry(fileName, basePosition + framesWritten);
                }
                fileNamer.SetPostProcCommand(fileName);
            }
            stream = null;
        }
    }

    /// <summary>
    /// Closes without writing a header or renaming, ignores close errors and removes the catalog
    /// entry. The file itself stays on disk.
    /// </summary>
    public void Abort()
    {
        if(stream != null)
        {
            try
            {
                stream.Close();
            }
            catch(Exception)
            {
            }
            GC.SuppressFinalize(stream);
            if(catalogStore != null)
            {
                string name = stream != null ? stream.Name : string.Empty;
                catalogStore.RemoveEntry(name, -1L);
            }
            stream = null;
        }
    }

    /// <summary>
    /// Does nothing until recording starts. Each channel's Start writes its current block and
    /// commits its sink.
    /// </summary>
    public void Flush()
    {
        if(stream != null && isRecording)
        {
            foreach(ITransportControl channel in channels)
            {
                channel.Start();
            }
            binaryOut.Flush();
            stream.Flush();
        }
    }

    public FileChannel AddChannel(int id, string name, string unit, IChannelIterator reader)
    {
        // int.MaxValue means no channel has set the frame length yet; AddTextChannel then uses
        // 10000 instead.
        frameLength = Math.Min(frameLength, reader.xBase);
        FileChannel channel = new FileChannel(id, name, unit, reader, this);
        channels.Add(channel);
        return channel;
    }

    public FileChannel AddSignalChannel(ArchiverSignal signal, SignalBase analog, IChannelIterator reader)
    {
        frameLength = Math.Min(frameLength, reader.xBase);
        FileChannel channel = new FileChannel(signal, analog, reader, this);
        channels.Add(channel);
        ModuleBase board = analog.ModuleLink.module;
        // Each board is listed once in sources, however many of its signals are added.
        if(!sources.Contains(board))
        {
            sources.Add(board);
        }
        return channel;
    }

    public VideoTriggerChannel AddVideoChannel(VideoTriggerChannelConfiguration configuration, IoConfig boards, ChannelList list)
    {
        VideoTriggerChannel channel = new VideoTriggerChannel(this, configuration, boards, list);
        channels.Add(channel);
        return channel;
    }

    public TextChannel AddTextChannel(SignalBinding binding)
    {
        if(frameLength == int.MaxValue)
        {
            frameLength = 10000;
        }
        TextChannel channel = new TextChannel(this, binding);
        channels.Add(channel);
        if(!modules.Contains(binding.Data))
        {
            modules.Add(binding.Data);
        }
        return channel;
    }

    public void SetBasePosition(long position)
    {
        basePosition = position;
        foreach(ITransportControl channel in channels)
        {
            channel.SetOffset(position);
        }
    }

    /// <summary>
    /// Every channel advances to stopPosition, but only activeChannel's amount is counted. Before
    /// recording, the total is capped: maxLength 1000, framesWritten 900 and 300 advanced give
    /// framesWritten 1000 and move basePosition forward by 200.
    /// </summary>
    public long AdvanceAll()
    {
        long advanced = 0;
        foreach(ITransportControl channel in channels)
        {
            if(channel == activeChannel)
            {
                advanced = channel.GetPosition();
            }
            else
            {
                channel.GetPosition();
            }
        }
        if(isRecording)
        {
            framesWritten = framesWritten + advanced;
        }
        else
        {
            long total = framesWritten + advanced;
            if(total > maxLength)
            {
                framesWritten = maxLength;
                basePosition = basePosition + (total - maxLength);
            }
            else
            {
                framesWritten = total;
            }
        }
        return advanced;
    }

    /// <summary>
    /// Sets the stop position only for this one pass and restores the previous one afterwards.
    /// </summary>
    public long AdvanceTo(long position)
    {
        long savedStop = stopPosition;
        stopPosition = position;
        long advanced = AdvanceAll();
        stopPosition = savedStop;
        return advanced;
    }

    public void ApplyStopTrigger(SamplePoint point, long stop)
    {
        long time = point.Time;
        stopPosition = stop;
        // Frame index of the trigger in this file: time 25000, basePosition 5000 and frameLength
        // 1000 give frame 20. A nonzero value keeps Close from refreshing the end values again.
        triggerFrame = (int)((time - basePosition) / frameLength);
        if(!string.IsNullOrEmpty(point.Value))
        {
            headers.Add("stop_event", point.Value);
            headers.Add("stop_event_expression", point.Status);
        }
        RefreshValues(false);
        string eventName;
        if(string.IsNullOrEmpty(point.Value))
        {
            eventName = "";
        }
        else
        {
            eventName = point.Value + " ";
        }
        qualeliaLogger.Log(Level.Debug, string.Format("Stop trigger {0}occured : file {1}\r\n", eventName, stream.Name));
    }

    public string GetFileName()
    {
        FileStream file = stream;
        return file != null ? file.Name : string.Empty;
    }

    public long GetLength()
    {
        FileStream file = stream;
        return file != null ? file.Length : 0L;
    }

    // returns the next free name of the form <name>_NN.dat
    public static string GetNextFileName(string name)
    {
        string pattern = Path.GetFileName(name) + "_*.dat";
        string[] files = Directory.GetFiles(Path.GetDirectoryName(name), pattern);
        int next = 0;
        if(files.Length > 0)
        {
            IComparer comparer = new NaturalStringComparer();
            Array.Sort(files, comparer);
            for(int index = files.Length - 1; index >= 0; index--)
            {
                try
                {
                    string file = files[index];
                    int separator = file.LastIndexOf("_");
                    if(string.Compare(name, file.Substring(0, separator), true) != 0)
                    {
                        continue;
                    }
                    // The number is taken from the characters between '_' and ".dat": for
                    // run_10.dat, length 10 minus 5 minus separator 3 leaves 2 characters.
                    next = int.Parse(file.Substring(separator + 1, file.Length - 5 - separator)) + 1;
                    break;
                }
                catch(Exception)
                {
                }
            }
        }
        return name + "_" + next.ToString("d2") + ".dat";
    }

    public IRecordIndex RecordIndex
    {
        get { return catalogStore; }
    }

    public List<ITransportControl> Channels
    {
        get { return channels; }
    }

    public bool IsPaused
    {
        get { return isPaused; }
    }

    /// <summary>
    /// Only channels that are device sessions are affected. Their Close writes the current block
    /// and then disables the cursor.
    /// </summary>
    public void SuspendAll()
    {
        foreach(ITransportControl channel in channels)
        {
            IDeviceSession session = channel as IDeviceSession;
            if(session != null)
            {
                session.Close();
            }
        }
        isPaused = true;
    }

    public void ResumeAll()
    {
        foreach(ITransportControl channel in channels)
        {
            IDeviceSession session = channel as IDeviceSession;
            if(session != null)
            {
                session.Open();
            }
        }
        isPaused = false;
    }

    /// <summary>
    /// Writes the key with a blank value of width characters and returns where the line starts. A
    /// width of 0 or less writes nothing and returns 0, which WriteHeaderValue treats as no
    /// placeholder.
    /// </summary>
    protected int WriteHeaderPlaceholder(string key, int width)
    {
        if(width <= 0)
        {
            return 0;
        }
        int position = (int)stream.Position;
        string blank = new string(' ', width);
        textOut.WriteFormatted("{0}:{1}\r\n", key, blank);
        return position;
    }

    protected void WriteHeaderValue(int position, string key)
    {
        string value = null;
        if(position > 0 && headers.TryGetValue(key, out value))
        {
            stream.Seek(position, SeekOrigin.Begin);
            // The value is written without a line end, so it reuses the placeholder's CRLF. The
            // blank width limits how long a value can be before it runs into the next line.
            textOut.WriteFormatted("{0}:{1}", key, value);
        }
    }

    /// <summary>
    /// The encoded 32-bit start time sits at byte 4 of the file. The stream is returned to its end
    /// afterwards so that appending continues.
    /// </summary>
    protected void UpdateStartTime()
    {
        stream.Seek(4L, SeekOrigin.Begin);
        uint time = EncodeTime(startTime);
        binaryOut.Write(time);
        binaryOut.Flush();
        stream.Seek(0L, SeekOrigin.End);
    }

    /// <summary>
    /// The directory is created if needed. Up to 100 attempts are made: delete any existing file
    /// and create a new one, and on failure log it and ask the archiver for another name. If all
    /// attempts fail, stream stays null and Open throws.
    /// </summary>
    protected string PrepareFile(string fileName)
    {
        string directory = Path.GetDirectoryName(fileName);
        if(!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        for(int attempt = 0; attempt < 100; attempt++)
        {
            try
            {
                if(File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 8192);
                break;
            }
            catch(Exception ex)
            {
                string message = ResourceText.GetFormatted2("FileCreateError", fileName, ex.Message);
                qualeliaLogger.Log(Level.Exception, message);
                fileName = fileNamer.GetFileName(startTime);
            }
        }
        return fileName;
    }

    /// <summary>
    /// Creates name.dat only when it does not exist yet. Otherwise the next numbered name is tried.
    /// The name of the created file is returned, or name.dat when none was created.
    /// </summary>
    protected string CreateFallbackFile(string name)
    {
        string fileName = null;
        string directory = Path.GetDirectoryName(name);
        if(!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        if(name.EndsWith(".dat"))
        {
            name = name.Remove(name.Length - 4);
        }
        try
        {
            fileName = name + ".dat";
            if(!File.Exists(fileName))
            {
                stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 8192);
            }
            else
            {
                qualeliaLogger.DebugFormat("File {0} already exists", fileName);
            }
        }
        catch(Exception ex)
        {
            string message = ResourceText.GetFormatted2("FileCreateError", fileName, ex.Message);
            qualeliaLogger.Log(Level.Debug, message);
        }
        if(stream == null)
        {
            try
            {
                fileName = GetNextFileName(name);
                if(!File.Exists(fileName))
                {
                    qualeliaLogger.DebugFormat("Creating alternative file {0}", fileName);
                    stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 8192);
                }
                else
                {
                    qualeliaLogger.DebugFormat("Alternative file {0} already exists", fileName);
                }
            }
            catch(Exception ex)
            {
                string message = ResourceText.GetFormatted2("FileCreateError", fileName, ex.Message);
                qualeliaLogger.Log(Level.Debug, message);
            }
        }
        FileStream file = stream;
        if(file != null)
        {
            return file.Name;
        }
        return name + ".dat";
    }

    /// <summary>
    /// Moves the file to name.dat, or to the next numbered name when that exists. A failed move is
    /// retried once after 100 ms, and then a copy is tried, which leaves the source in place. If
    /// all of these fail, the source name is returned.
    /// </summary>
    protected string RenameFile(string source, string name)
    {
        string target = name + ".dat";
        try
        {
            if(File.Exists(target))
            {
                string alternative = GetNextFileName(name);
                qualeliaLogger.DebugFormat("Rename {0} to {1} failed because the destination file already exists -> trying alternative name {2}", source, target, alternative);
                target = alternative;
            }
            File.Move(source, target);
            qualeliaLogger.DebugFormat("Successfully renamed {0} to {1}", source, target);
            return target;
        }
        catch(Exception ex)
        {
            qualeliaLogger.DebugFormat("Rename {0} to {1} failed: {2}", source, target, ex.Message);
        }
        try
        {
            Thread.Sleep(100);
            File.Move(source, target);
            qualeliaLogger.DebugFormat("Successfully renamed {0} to {1}", source, target);
            return target;
        }
        catch(Exception ex)
        {
            qualeliaLogger.DebugFormat("Second attemp to rename {0} to {1} failed: {2}", source, target, ex.Message);
        }
        try
        {
            File.Copy(source, target);
            qualeliaLogger.DebugFormat("Copied {0} to {1}", source, target);
            return target;
        }
        catch(Exception ex)
        {
            qualeliaLogger.DebugFormat("Copy {0} to {1} failed: {2}", source, target, ex.Message);
        }
        return source;
    }

    /// <summary>
    /// A failure to change the attribute is only logged and does not stop the file handling.
    /// </summary>
    protected void SetOfflineAttribute(string fileName, bool offline)
    {
        try
        {
            FileAttributes attributes = File.GetAttributes(fileName);
            if(offline)
            {
                File.SetAttributes(fileName, attributes | FileAttributes.Offline);
            }
            else
            {
                File.SetAttributes(fileName, attributes & ~FileAttributes.Offline);
            }
        }
        catch(Exception ex)
        {
            qualeliaLogger.DebugFormat("Adjusting offline attribute on file {0} failed with error: {1}", fileName, ex.Message);
        }
    }

    /// <summary>
    /// Open passes true and Close or a stop trigger pass false. Each group is refreshed only at the
    /// moment its flag selects: with affectsName true, the name value is refreshed only when the
    /// file opens.
    /// </summary>
    protected void RefreshValues(bool atStart)
    {
        if(atStart == affectsName)
        {
            TextValue value = nameValue;
            if(value != null)
            {
                value.Refresh();
            }
        }
        if(atStart == affectsValues)
        {
            for(int index = 0; index < values.Count; index++)
            {
                values[index].Refresh();
            }
        }
    }

    /// <summary>
    /// Header numbers use '.' as the decimal separator and no group separator, whatever the
    /// culture.
    /// </summary>
    static RecordingFile()
    {
        retryCount = 100;
        defaultLimit = 1000;
        numberFormat = new NumberFormatInfo();
        numberFormat.NumberDecimalSeparator = ".";
        numberFormat.NumberGroupSeparator = string.Empty;
        dateFormat = CultureInfo.InvariantCulture.DateTimeFormat;
    }

    protected virtual void ReleaseResources(bool disposing)
    {
    }

    /// <summary>
    /// ReleaseResources is empty in this class, so Dispose closes no file; only Close or Abort do.
    /// </summary>
    public void Dispose()
    {
        ReleaseResources(true);
        GC.SuppressFinalize(this);
    }

    protected struct Header
    {
        public int Slot0;
        public int Slot1;
        public int Slot2;
        public int Slot3;
        public int Slot4;
        public int Slot5;
        public int Slot6;
        public int Slot7;
        public int Slot8;
        public int Slot9;
    }
}
