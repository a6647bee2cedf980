/*
 * Chooses a date label format and tick spacing for a time axis, then lists the tick dates. The
 * constructor snaps a requested spacing to the nearest entry of a fixed table that runs from one
 * day to a century. CalcTicks steps backward from the latest time by that spacing, and Process
 * rounds each tick to a whole month or year when the format shows only those.
 */
using System;
using System.Collections.Generic;

namespace qualelia.View.velveNor
{
  struct DateFormat
  {
    /// <summary>
    /// Mean Gregorian year and month lengths in days, so month and year spans are averages rather
    /// than calendar units.
    /// </summary>
    const double avgDaysInYear = 365.2425;
    const double avgDaysInMonth = 30.436875;
    private static DateFormat[] supported;
    static DateFormat()
    {
      // Entries must stay in ascending span order, because the constructor's search relies on it.
      supported = new DateFormat[]{
        new DateFormat(TimeSpan.FromDays(1), "d"),
        new DateFormat(TimeSpan.FromDays(2), "d"),
        new DateFormat(TimeSpan.FromDays(4), "d"),
        new DateFormat(TimeSpan.FromDays(8), "d"),
        new DateFormat(TimeSpan.FromDays(16), "d"),
        new DateFormat(TimeSpan.FromDays(avgDaysInMonth), "MMM yyyy"),
        new DateFormat(TimeSpan.FromDays(avgDaysInMonth * 3), "MMM yyyy"),
        new DateFormat(TimeSpan.FromDays(avgDaysInMonth * 6), "MMM yyyy"),
        new DateFormat(TimeSpan.FromDays(avgDaysInYear), "yyyy"),
        new DateFormat(TimeSpan.FromDays(avgDaysInYear * 2), "yyyy"),
        new DateFormat(TimeSpan.FromDays(avgDaysInYear * 5), "yyyy"),
        new DateFormat(TimeSpan.FromDays(avgDaysInYear * 10), "yyyy"),
        new DateFormat(TimeSpan.FromDays(avgDaysInYear * 25), "yyyy"),
        new DateFormat(TimeSpan.FromDays(avgDaysInYear * 50), "yyyy"),
        new DateFormat(TimeSpan.FromDays(avgDaysInYear * 100), "yyyy")
      };
    }

    string format;
    TimeSpan tickSpan;

    private DateFormat(TimeSpan tickSpan, string format)
    {
      this.format = format;
      this.tickSpan = tickSpan;
    }

    public DateFormat(TimeSpan desiredTickSpan)
    {
      int i = 0;
      if (desiredTickSpan > supported[0].tickSpan)
      {
        for (i++; i < supported.Length - 1 && desiredTickSpan > supported[i].tickSpan; i++) ;

        // Steps down to the lower neighbour only when it is strictly closer: 10 days goes to 8 (2
        // < 6), and 12 days is a tie that keeps 16. A request past the last entry makes the right
        // side negative, so it keeps the last entry.
        if ((desiredTickSpan - supported[i - 1].tickSpan) <
          (supported[i].tickSpan - desiredTickSpan))
          i--;
      }
      format = supported[i].format;
      tickSpan = supported[i].tickSpan;
    }

    public string Format { get { return format; } }

    private DateTime Process(DateTime dt)
    {
      if (format == "MMM yyyy")
      {
        // Rounds to the nearest first of a month: day 16 or later moves to the next month, and
        // December rolls over to January.
        if (dt.Day > 15)
        {
          if (dt.Month == 12)
            dt = new DateTime(dt.Year + 1, 1, 1);
          else
            dt = new DateTime(dt.Year, dt.Month + 1, 1);
        }
        else
          dt = new DateTime(dt.Year, dt.Month, 1);
      }
      else if (format == "yyyy")
      {
        if (dt.Month > 6)
          dt = new DateTime(dt.Year + 1, 1, 1);
        else
          dt = new DateTime(dt.Year, 1, 1);
      }
      return dt;
    }

    public DateTime[] CalcTicks(DateTime dtMax, TimeSpan scaleSpan)
    {
      List<DateTime> arr = new List<DateTime>();

      // Floors dtMax to a whole multiple of the span, counted from tick zero.
      DateTime dt = dtMax - TimeSpan.FromTicks(dtMax.Ticks % tickSpan.Ticks);
      // Clamps the lower bound to tick 1 when the scale would reach back past the start of the
      // calendar.
      DateTime dtMin = dtMax.Ticks > scaleSpan.Ticks ? dtMax - scaleSpan: new DateTime(1);
      if (dtMin == DateTime.MinValue) dtMin = new DateTime(1);

      // Ticks come out newest first; if none fit, dtMin alone is returned.
      while (dt >= dtMin)
      {
        arr.Add(Process(dt));
        dt -= tickSpan;
      }
      if (arr.Count == 0) arr.Add(dtMin);
      return arr.ToArray();
    }
  }
}
