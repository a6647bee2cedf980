/*
 * Holds int64 samples run-length encoded in a ring buffer of Int64Data slots and resolves a time
 * to the slot and 1-based position in the run that covers it. Writing and both search directions
 * use the same head, startTime and interval bookkeeping as the bool and real buffers; only the
 * slot type and run limit differ.
 */
using System;

// buffers for int64 values
internal partial class Int64RleSeries : RleSeriesBase
{
  protected qualelia.Int64Data[] samples;

  public override unsafe int Size
  {
    get
    {
      return this.samples.Length * sizeof (qualelia.Int64Data);
    }
  }

  protected void AddSample(long value)
  {
    int current = this.head;
    int size = this.bufferSize;
    int index = current % size;
    qualelia.Int64Data[] buffer = this.samples;
    // A run is extended only when the value is equal and its byte count is under 255, so one slot
    // holds at most 255 samples.
    if (buffer[index].Value == value && buffer[index].Count < byte.MaxValue)
    {
      buffer[index].Count = (byte) (buffer[index].Count + 1);
    }
    else
    {
      int next = current + 1;
      this.head = next;
      if (next >= size)
      {
        this.startTime = buffer[next % size].Count * this.interval + this.startTime;
        // When head reaches 2*size it is pulled back by size, so after the first wrap it stays in
        // [size, 2*size); with size 4, head 8 becomes 4, still slot 0.
        if (next == size << 1)
          this.head = next - size;
      }
      this.samples[this.head % size].Value = value;
      this.samples[this.head % this.bufferSize].Count = 1;
    }
  }

  protected unsafe int LocateSample(long time, int* count)
  {
    long start = this.startTime;
    if (time < start)
      return -1;
    long end = this.endTime;
    if (time >= end)
      return -2;
    return time - start >= end - time ? this.SearchBackward(time, count) : this.SearchForward(time, count);
  }

  protected unsafe int SearchForward(long time, int* count)
  {
    int current = this.head;
    int size = this.bufferSize;
    int index = current < size ? 0 : (current + 1) % size;
    int remaining = (int) ((time - this.startTime) / this.interval);
    *count = 1;
    if (remaining > 0)
    {
      qualelia.Int64Data[] buffer = this.samples;
      while (true)
      {
        remaining -= buffer[index].Count;
        if (remaining <= 0)
          break;
        ++index;
        if (index == this.bufferSize)
          index = 0;
      }
      if (remaining == 0)
      {
        if (index == this.bufferSize - 1)
          index = 0;
        else
          ++index;
        *count = 1;
      }
      else
        *count = remaining + buffer[index].Count + 1;
    }
    return index;
  }

  protected unsafe int SearchBackward(long time, int* count)
  {
    int index = this.head % this.bufferSize;
    // remaining counts the samples after the target; each run passed subtracts its length until
    // the run holding the target is reached.
    int remaining = (int) ((this.endTime - time) / this.interval) - 1;
    *count = this.samples[index].Count;
    if (remaining > 0)
    {
      qualelia.Int64Data[] buffer = this.samples;
      while (true)
      {
        remaining -= buffer[index].Count;
        if (remaining <= 0)
          break;
        if (index == 0)
          index = this.bufferSize - 1;
        else
          --index;
      }
      // Example: run A (count 3) precedes newest run B (count 2), interval 1, endTime 5. Time 2
      // gives remaining 2, and B reduces it to 0. The scan then steps back to A and reports
      // position 3, its last sample.
      if (remaining == 0)
      {
        if (index == 0)
          index = this.bufferSize - 1;
        else
          --index;
        *count = buffer[index].Count;
      }
      else
        *count = -remaining;
    }
    return index;
  }
}
