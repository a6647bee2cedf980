// The rest of the run-length encoded sample series (RleSeriesBase and its real, bool and int64 buffers):
// construction, appending the acquired samples, loading from an iterator and exporting a time range.
using System;
using System.IO;
using qualelia;

internal abstract partial class RleSeriesBase
{
  /// <summary>Count (repetitions) of the run at a buffer index.</summary>
  protected abstract int RunCount(int index);

  /// <summary>Appends the value of the next sample at the given time.</summary>
  public abstract void Append(long time, double value);

  /// <summary>
  /// A head of -1 marks an empty series. BeginAppend and ExportRuns both test for it.
  /// </summary>
  protected void Initialize(int interval, int bufferSize)
  {
    this.interval = interval;
    this.bufferSize = bufferSize;
    this.head = -1;
    this.startTime = 0L;
    this.endTime = 0L;
  }

  /// <summary>Starts the first run or advances the end time after a sample was added.</summary>
  protected bool BeginAppend(long time)
  {
    // On the first sample, the start is taken from its time, and the method returns true so the
    // caller writes slot 0 itself. Later calls ignore their time and only advance endTime by one
    // interval. Example: interval 10, first sample at 100, giving start 100 and end 110; three
    // more samples bring end to 140.
    if (this.head < 0)
    {
      this.head = 0;
      this.startTime = time;
      this.endTime = time + this.interval;
      return true;
    }
    this.endTime += this.interval;
    return false;
  }

  /// <summary>
  /// Writes the samples from range.Begin to range.End (clipped to the buffered time) with the writer,
  /// one per interval; the range is set to the time span written.
  /// </summary>
  protected unsafe void ExportRuns(qualelia.TimeRange* range, Action<BinaryWriter, int> writeRun)
  {
    long begin = Math.Max(range->Begin, this.startTime);
    long end = Math.Min(range->End, this.endTime);
    MemoryStream stream = new MemoryStream();
    BinaryWriter writer = new BinaryWriter(stream);
    // With no samples, or no overlap with the buffered time, the range collapses to end.
    // lastExport keeps the empty array set by the caller.
    if (this.head < 0 || end <= begin)
    {
      range->Begin = range->End = end;
      return;
    }
    // align to the sample grid
    begin = this.startTime + (begin - this.startTime + this.interval - 1) / this.interval * this.interval;
    // While head is below bufferSize, the oldest run is in slot 0. After that it is the slot after
    // head. Example: bufferSize 4, head 5 gives (5 + 1) % 4 = 2.
    int index = this.head < this.bufferSize ? 0 : (this.head + 1) % this.bufferSize;
    long time = this.startTime;
    long written = begin;
    // Visits at most bufferSize runs, oldest first. Each repetition of a run counts as one
    // interval of time, so samples before begin still advance time.
    for (int n = 0; n <= Math.Min(this.head, this.bufferSize - 1) && time < end; n++)
    {
      int count = RunCount(index);
      for (int k = 0; k < count && time < end; k++, time += this.interval)
      {
        if (time >= begin)
        {
          writeRun(writer, index);
          // The written span ends one interval after the last sample written.
          written = time + this.interval;
        }
      }
      index = (index + 1) % this.bufferSize;
    }
    // If no sample fell inside the range, End stays at begin and the span is empty.
    range->Begin = begin;
    range->End = written;
    writer.Flush();
    lastExport = stream.ToArray();
  }

  /// <summary>
  /// Holds the bytes of the most recent export, which ExportTimeRange returns.
  /// </summary>
  protected byte[] lastExport = new byte[0];
}

internal partial class RealRleSeries
{
  public RealRleSeries(int interval, int bufferSize)
    : base(interval)
  {
    Initialize(interval, bufferSize);
    this.samples = new qualelia.RealData[bufferSize];
  }

  protected override int RunCount(int index)
  {
    return this.samples[index].Count;
  }

  public override void Append(long time, double value)
  {
    // Only the first sample is stored directly, as a run of one in slot 0; later values go to
    // AddSample as a float.
    if (BeginAppend(time))
    {
      this.samples[0] = new qualelia.RealData(1, (float)value);
      return;
    }
    AddSample((float)value);
  }

  public override void Load(IChannelIterator iterator)
  {
    if (iterator == null)
      return;
    // Reading starts at endTime, the time just past the last buffered sample, so repeated loads
    // continue where the buffer ends. A null iterator is ignored.
    for (iterator.GotoX(this.endTime); !iterator.IsEob(); iterator.Next())
      Append(iterator.CurrentX, iterator.CurrentDouble);
  }

  public override unsafe byte[] ExportTimeRange(qualelia.TimeRange* range)
  {
    // Cleared first, so an export that writes nothing returns an empty array rather than the
    // previous export's bytes.
    lastExport = new byte[0];
    ExportRuns(range, (w, i) => w.Write(this.samples[i].Value));
    return lastExport;
  }
}

internal partial class BoolRleSeries
{
  public BoolRleSeries(int interval, int bufferSize)
    : base(interval)
  {
    Initialize(interval, bufferSize);
    this.samples = new qualelia.BoolData[bufferSize];
  }

  protected override int RunCount(int index)
  {
    return this.samples[index].Count;
  }

  public override void Append(long time, double value)
  {
    if (BeginAppend(time))
    {
      this.samples[0].Value = (float)value;
      this.samples[0].Count = 1;
      return;
    }
    AddSample((float)value);
  }

  public override void Load(IChannelIterator iterator)
  {
    if (iterator == null)
      return;
    for (iterator.GotoX(this.endTime); !iterator.IsEob(); iterator.Next())
      Append(iterator.CurrentX, iterator.CurrentDouble);
  }

  public override unsafe byte[] ExportTimeRange(qualelia.TimeRange* range)
  {
    lastExport = new byte[0];
    // Each sample is written as one byte, true when the value is not zero.
    ExportRuns(range, (w, i) => w.Write(this.samples[i].Value != 0f));
    return lastExport;
  }
}

internal partial class Int64RleSeries
{
  public Int64RleSeries(int interval, int bufferSize)
    : base(interval)
  {
    Initialize(interval, bufferSize);
    this.samples = new qualelia.Int64Data[bufferSize];
  }

  protected override int RunCount(int index)
  {
    return this.samples[index].Count;
  }

  public override void Append(long time, double value)
  {
    if (BeginAppend(time))
    {
      // The cast to long truncates toward zero, so 2.9 is stored as 2.
      this.samples[0] = new qualelia.Int64Data(1, (long)value);
      return;
    }
    AddSample((long)value);
  }

  public override void Load(IChannelIterator iterator)
  {
    if (iterator == null)
      return;
    for (iterator.GotoX(this.endTime); !iterator.IsEob(); iterator.Next())
      Append(iterator.CurrentX, iterator.CurrentDouble);
  }

  public override unsafe byte[] ExportTimeRange(qualelia.TimeRange* range)
  {
    lastExport = new byte[0];
    // Each sample is written as an eight-byte long.
    ExportRuns(range, (w, i) => w.Write(this.samples[i].Value));
    return lastExport;
  }
}
