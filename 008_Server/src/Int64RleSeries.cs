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
    int d = this.head;
    int num1 = this.bufferSize;
    int index1 = d % num1;
    qualelia.Int64Data[] buffer = this.samples;
    if (buffer[index1].Value == value && (int) buffer[index1].Count < (int) byte.MaxValue)
    {
      buffer[index1].Count = (byte) ((uint) buffer[index1].Count + 1U);
    }
    else
    {
      int num2 = d + 1;
      this.head = num2;
      if (num2 >= num1)
      {
        this.startTime = (long) ((int) buffer[num2 % num1].Count * this.interval) + this.startTime;
        if (num2 == num1 << 1)
          this.head = num2 - num1;
      }
      this.samples[this.head % num1].Value = value;
      this.samples[this.head % this.bufferSize].Count = (byte) 1;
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
    int d = this.head;
    int num1 = this.bufferSize;
    int num2 = d < num1 ? 0 : (d + 1) % num1;
    int index1 = num2;
    int num3 = (int) ((time - this.startTime) / this.interval);
    *count = 1;
    if (num3 > 0)
    {
      qualelia.Int64Data[] buffer = this.samples;
      while (true)
      {
        num3 -= (int) buffer[index1].Count;
        if (num3 <= 0)
          break;
        ++index1;
        if (index1 == this.bufferSize)
          index1 = 0;
      }
      if (num3 == 0)
      {
        if (index1 == this.bufferSize - 1)
          index1 = 0;
        else
          ++index1;
        *count = 1;
      }
      else
        *count = num3 + (int) buffer[index1].Count + 1;
    }
    return index1;
  }

  protected unsafe int SearchBackward(long time, int* count)
  {
    int num1 = this.head % this.bufferSize;
    int num2 = (int) ((this.endTime - time) / this.interval) - 1;
    *count = (int) this.samples[num1].Count;
    if (num2 > 0)
    {
      qualelia.Int64Data[] buffer = this.samples;
      while (true)
      {
        num2 -= (int) buffer[num1].Count;
        if (num2 <= 0)
          break;
        if (num1 == 0)
          num1 = this.bufferSize - 1;
        else
          --num1;
      }
      if (num2 == 0)
      {
        if (num1 == 0)
          num1 = this.bufferSize - 1;
        else
          --num1;
        *count = (int) buffer[num1].Count;
      }
      else
        *count = -num2;
    }
    return num1;
  }
}
