/*
 * Keeps a time window of min/max sample pairs and reports the average, maximum or minimum of each
 * series over that window. Add drops entries older than the window before appending, so the
 * getters only see recent values. When nothing is buffered, the max getters return 1.0 and the min
 * getters return -1.0.
 */
using System;
using System.Collections.Generic;


namespace qualelia.View.FFT
{
  class SlideCalc
  {
    private long tSlide;
    private List<long> bufTime;
    private List<double> bufMin;
    private List<double> bufMax;

    public SlideCalc(int ms)
    {
      if (ms < 100) ms = 100;
      // Milliseconds times 10000 gives 100-ns ticks, so timeRef must use that unit; values under
      // 100 ms are raised to 100 first.
      tSlide = ms * 10000L;
      bufMin = new List<double>(ms / 50);
      bufMax = new List<double>(ms / 50);
      bufTime = new List<long>(ms / 50);
    }

    public void Add(double min, double max, long timeRef)
    {
      // Finds the first entry inside the window; for example, with tSlide 10,000,000, times [0,
      // 5M, 12M] and timeRef 13M, the cutoff is 3M, the index is 1 and the entry at 0 is removed.
      int diff = bufTime.FindIndex(delegate(long t) { return t >= timeRef - tSlide; });
      if (diff > 0)
      {
        bufMin.RemoveRange(0, diff);
        bufMax.RemoveRange(0, diff);
        bufTime.RemoveRange(0, diff);
      }
      else if (bufTime.Count > 0 && bufTime[bufTime.Count - 1] < timeRef - tSlide)
      {
        // all old, clear
        bufMin.Clear();
        bufMax.Clear();
        bufTime.Clear();
      }

      bufMin.Add(min);
      bufMax.Add(max);
      bufTime.Add(timeRef);
    }

    private double Avg(List<double> list)
    {
      double v = 0;
      foreach (double d in list) v += d;
      return v / list.Count;
    }

    private double Max(List<double> list)
    {
      double v = Double.NegativeInfinity;
      foreach (double d in list) if (d > v) v = d;
      return v;
    }

    private double Min(List<double> list)
    {
      double v = Double.PositiveInfinity;
      foreach (double d in list) if (d < v) v = d;
      return v;
    }

    /// <summary>
    /// The three lists always grow and shrink together, so one count check covers both series.
    /// </summary>
    public double MaxAvg { get { if (bufMax.Count == 0) return 1.0; return Avg(bufMax); } }
    public double MaxMax { get { if (bufMax.Count == 0) return 1.0; return Max(bufMax); } }
    public double MaxMin { get { if (bufMax.Count == 0) return 1.0; return Min(bufMax); } }

    public double MinAvg { get { if (bufMin.Count == 0) return -1.0; return Avg(bufMin); } }
    public double MinMin { get { if (bufMax.Count == 0) return -1.0; return Min(bufMin); } }
    public double MinMax { get { if (bufMin.Count == 0) return -1.0; return Max(bufMin); } }

  }
}
