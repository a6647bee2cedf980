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
    if ((double) this.samples[this.head % this.bufferSize].Value == (double) value && (int) this.samples[this.head % this.bufferSize].Count < 16383)
    {
      int num = (int) this.samples[this.head % this.bufferSize].Count + 1;
      this.samples[this.head % this.bufferSize].Count = (short) num;
    }
    else
    {
      int num1 = this.head + 1;
      this.head = num1;
      int num2 = this.bufferSize;
      if (num1 >= num2)
      {
        this.startTime = (long) this.samples[num1 % num2].Count * (long) this.interval + this.startTime;
        int d = this.head;
        int num3 = num2 << 1;
        if (d == num3)
          this.head = d - num2;
      }
      this.samples[this.head % num2].Value = value;
      this.samples[this.head % this.bufferSize].Count = (short) 1;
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
    int num3 = num2;
    int num4 = (int) ((time - this.startTime) / this.interval);
    *count = 1;
    if (num4 > 0)
    {
      while (true)
      {
        num4 -= (int) this.samples[num3].Count;
        if (num4 <= 0)
          break;
        ++num3;
        if (num3 == this.bufferSize)
          num3 = 0;
      }
      if (num4 == 0)
      {
        if (num3 == this.bufferSize - 1)
          num3 = 0;
        else
          ++num3;
        *count = 1;
      }
      else
        *count = num4 + (int) this.samples[num3].Count + 1;
    }
    return num3;
  }

  protected unsafe int SearchBackward(long time, int* count)
  {
    int num1 = this.head % this.bufferSize;
    int num2 = (int) ((this.endTime - time) / this.interval) - 1;
    *count = (int) this.samples[num1].Count;
    if (num2 > 0)
    {
      while (true)
      {
        num2 -= (int) this.samples[num1].Count;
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
        *count = (int) this.samples[num1].Count;
      }
      else
        *count = -num2;
    }
    return num1;
  }
}
