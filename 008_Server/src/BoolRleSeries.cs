/*
 * Keeps bool samples as run-length encoded runs in a ring buffer, each slot holding a value and
 * how many consecutive intervals repeat it. AddSample lengthens the newest run or opens the next
 * slot. LocateSample returns -1 before the range and -2 at or after its end. Otherwise it scans
 * from whichever end is nearer and returns the slot plus the sample's 1-based position inside that
 * run.
 */
using System;

// buffers for bool values
internal partial class BoolRleSeries : RleSeriesBase
{
  protected qualelia.BoolData[] samples;

  public override unsafe int Size
  {
    get
    {
      return this.samples.Length * sizeof (qualelia.BoolData);
    }
  }

  protected void AddSample(float value)
  {
    // A run only grows while its count is under 16383, so a long unchanged stretch is split across
    // several slots.
    if ((double) this.samples[this.head % this.bufferSize].Value == (double) value && samples[head % bufferSize].Count < 16383)
    {
      int num = samples[head % bufferSize].Count + 1;
      this.samples[this.head % this.bufferSize].Count = (short) num;
    }
    else
    {
      int next = this.head + 1;
      this.head = next;
      int size = this.bufferSize;
      if (next >= size)
      {
        // Once head has wrapped, the slot being reused holds the oldest run, so its count times
        // interval is cut from the front of the time range.
        this.startTime = samples[next % size].Count * (long) this.interval + this.startTime;
        int current = this.head;
        int wrapAt = size << 1;
        if (current == wrapAt)
          this.head = current - size;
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
    int oldest = current < size ? 0 : (current + 1) % size;
    int slot = oldest;
    int remaining = (int) ((time - this.startTime) / this.interval);
    *count = 1;
    if (remaining > 0)
    {
      while (true)
      {
        remaining -= samples[slot].Count;
        if (remaining <= 0)
          break;
        ++slot;
        if (slot == this.bufferSize)
          slot = 0;
      }
      // Example: the oldest runs have counts 3 and 2, with interval 1 and startTime 0. Time 3
      // gives remaining 3, which the first run cuts to 0, so the target is the first sample of the
      // next run and the count is 1. Time 4 ends at -1 in the second run, giving -1 + 2 + 1 = 2.
      if (remaining == 0)
      {
        if (slot == this.bufferSize - 1)
          slot = 0;
        else
          ++slot;
        *count = 1;
      }
      else
        *count = remaining + samples[slot].Count + 1;
    }
    return slot;
  }

  protected unsafe int SearchBackward(long time, int* count)
  {
    int slot = this.head % this.bufferSize;
    int remaining = (int) ((this.endTime - time) / this.interval) - 1;
    *count = samples[slot].Count;
    if (remaining > 0)
    {
      while (true)
      {
        remaining -= samples[slot].Count;
        if (remaining <= 0)
          break;
        if (slot == 0)
          slot = this.bufferSize - 1;
        else
          --slot;
      }
      if (remaining == 0)
      {
        if (slot == 0)
          slot = this.bufferSize - 1;
        else
          --slot;
        *count = samples[slot].Count;
      }
      else
        *count = -remaining;
    }
    return slot;
  }
}
