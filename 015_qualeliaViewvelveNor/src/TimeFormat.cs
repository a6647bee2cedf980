/*
 * Chooses a time-of-day label format and tick spacing, from one microsecond to twelve hours, and
 * lists the tick times across a span. The constructor snaps a requested spacing to the nearest
 * table entry. It leaves the format empty for zero or for more than a day. CalcTicks then steps
 * backward from the latest time, and returns nothing when the format is empty.
 */
using System;
using System.Collections.Generic;

namespace qualelia.View.velveNor
{
  struct TimeFormat
  {
    private static TimeFormat[] supported;
    static TimeFormat()
    {
      // Entries are in ascending span order, and the fractional-second digits match the precision
      // each span needs; for example, 250 ticks (25 µs) needs six digits.
      supported = new TimeFormat[]{
        new TimeFormat(TimeSpan.FromTicks(10), "HH:mm:ss.ffffff"),
        new TimeFormat(TimeSpan.FromTicks(20), "HH:mm:ss.ffffff"),
        new TimeFormat(TimeSpan.FromTicks(50), "HH:mm:ss.ffffff"),
        new TimeFormat(TimeSpan.FromTicks(100), "HH:mm:ss.fffff"),
        new TimeFormat(TimeSpan.FromTicks(250), "HH:mm:ss.ffffff"),
        new TimeFormat(TimeSpan.FromTicks(500), "HH:mm:ss.fffff"),
        new TimeFormat(TimeSpan.FromTicks(1000), "HH:mm:ss.ffff"),
        new TimeFormat(TimeSpan.FromTicks(2500), "HH:mm:ss.fffff"),
        new TimeFormat(TimeSpan.FromTicks(5000), "HH:mm:ss.ffff"),
        new TimeFormat(TimeSpan.FromTicks(10000), "HH:mm:ss.fff"),
        new TimeFormat(TimeSpan.FromTicks(25000), "HH:mm:ss.ffff"),
        new TimeFormat(TimeSpan.FromMilliseconds(5), "HH:mm:ss.fff"),
        new TimeFormat(TimeSpan.FromMilliseconds(10), "HH:mm:ss.ff"),
        new TimeFormat(TimeSpan.FromMilliseconds(25), "HH:mm:ss.fff"),
        new TimeFormat(TimeSpan.FromMilliseconds(50), "HH:mm:ss.ff"),
        new TimeFormat(TimeSpan.FromMilliseconds(100), "HH:mm:ss.f"),
        new TimeFormat(TimeSpan.FromMilliseconds(250), "HH:mm:ss.ff"),
        new TimeFormat(TimeSpan.FromMilliseconds(500), "HH:mm:ss.f"),
        new TimeFormat(TimeSpan.FromSeconds(1), "HH:mm:ss"),
        new TimeFormat(TimeSpan.FromSeconds(2), "HH:mm:ss"),
        new TimeFormat(TimeSpan.FromSeconds(5), "HH:mm:ss"),
        new TimeFormat(TimeSpan.FromSeconds(15), "HH:mm:ss"),
        new TimeFormat(TimeSpan.FromSeconds(30), "HH:mm:ss"),
        new TimeFormat(TimeSpan.FromMinutes(1), "HH:mm"),
        new TimeFormat(TimeSpan.FromMinutes(2), "HH:mm"),
        new TimeFormat(TimeSpan.FromMinutes(5), "HH:mm"),
        new TimeFormat(TimeSpan.FromMinutes(15), "HH:mm"),
        new TimeFormat(TimeSpan.FromMinutes(30), "HH:mm"),
        new TimeFormat(TimeSpan.FromHours(1), "HH:mm"),
        new TimeFormat(TimeSpan.FromHours(2), "HH:mm"),
        new TimeFormat(TimeSpan.FromHours(4), "HH:mm"),
        new TimeFormat(TimeSpan.FromHours(6), "HH:mm"),
        new TimeFormat(TimeSpan.FromHours(8), "HH:mm"),
        new TimeFormat(TimeSpan.FromHours(12), "HH:mm")
      };
    }

    string format;
    TimeSpan tickSpan;

    private TimeFormat(TimeSpan tickSpan, string format)
    {
      this.format = format;
      this.tickSpan = tickSpan;
    }

    public TimeFormat(TimeSpan desiredTickSpan)
    {
      format = "";
      tickSpan = TimeSpan.FromTicks(0);
      // Spans of zero or over one day get no time format, and the empty format makes CalcTicks
      // return no ticks.
      if (desiredTickSpan.Ticks == 0 || desiredTickSpan > TimeSpan.FromDays(1))
        return;

      int i = 0;
      if (desiredTickSpan > supported[0].tickSpan)
      {
        for (i++; i < supported.Length - 1 && desiredTickSpan > supported[i].tickSpan; i++) ;

        // Picks the nearest match, with ties going to the larger span. For 3 s, the 1 s gap to 2 s
        // beats the 2 s gap to 5 s, so it drops to 2 s. For 4 s, the 2 s gap loses to the 1 s gap,
        // so it keeps 5 s.
        if ((desiredTickSpan - supported[i - 1].tickSpan) <
          (supported[i].tickSpan - desiredTickSpan))
          i--;
      }
      format = supported[i].format;
      tickSpan = supported[i].tickSpan;
    }

    public string Format { get { return format; } }

    public DateTime[] CalcTicks(DateTime dtMax, TimeSpan scaleSpan)
    {
      if (format == "")
        return new DateTime[0];

      List<DateTime> arr = new List<DateTime>();

      // Flooring to a multiple of the span from tick zero lines the ticks up with the clock,
      // because a day holds a whole number of every span. For example, 12:00:07.3 with a 2 s span
      // starts at 12:00:06.
      DateTime dt = dtMax - TimeSpan.FromTicks(dtMax.Ticks % tickSpan.Ticks);
      DateTime dtMin = dtMax - scaleSpan;

      // Produces ticks newest first, without rounding, and may return an empty array.
      while (dt >= dtMin)
      {
        arr.Add(dt);
        dt -= tickSpan;
      }

      return arr.ToArray();
    }
  }
}
