// Week numbers of the archive folders: the calendar week of a time, with a day that starts at a given time.
using System;
using System.Globalization;

namespace qualelia.Utility
{
	internal class WeekCalculator
	{
		private readonly CalendarWeekRule rule;
		private readonly DayOfWeek firstDay;
		private readonly TimeSpan startOfDay;

		public WeekCalculator(CalendarWeekRule rule, DayOfWeek firstDay, TimeSpan startOfDay)
		{
			this.rule = rule;
			this.firstDay = firstDay;
			this.startOfDay = startOfDay;
		}

		/// <summary>Year * 100 + week number of the time (the day starting at startOfDay).</summary>
		public int GetWeek(DateTime time)
		{
			DateTime day = time - startOfDay;
			Calendar calendar = CultureInfo.InvariantCulture.Calendar;
			int week = calendar.GetWeekOfYear(day, rule, firstDay);
			int year = day.Year;
			if (week >= 52 && day.Month == 1)
			{
				year--;
			}
			else if (week == 1 && day.Month == 12)
			{
				year++;
			}
			return year * 100 + week;
		}
	}
}
