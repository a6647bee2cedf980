/*
 * Holds the bookkeeping shared by the run-length sample buffers: the sample interval, the covered
 * time range and the ring position.
 */
using System;

// base for run-length encoded sample buffers
// implemented by real, bool and int64 buffers
internal abstract partial class RleSeriesBase : ITimeRangeExporter
{
  protected int interval;
  protected long startTime;
  protected long endTime;
  protected int head;
  protected int bufferSize;

  public RleSeriesBase(int readingSize)
  {
    this.interval = readingSize;
    this.startTime = 0L;
    this.endTime = 0L;
    // head -1 marks a buffer with no sample written yet.
    this.head = -1;
    this.bufferSize = 0;
  }

  public virtual int Size
  {
    get
    {
      // The bool, int64 and real buffers override this with their sample array size in bytes.
      return this.interval;
    }
  }

  public virtual qualelia.TimeRange Range
  {
    get
    {
      return new qualelia.TimeRange(this.startTime, this.endTime);
    }
  }

  protected long EndTime
  {
    get
    {
      return this.endTime;
    }
  }

  public abstract void Load(IChannelIterator iterator);

  public abstract unsafe byte[] ExportTimeRange(qualelia.TimeRange* range);
}
