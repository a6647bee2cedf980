/*
 * Holds the schedule for a periodic trigger: a period, a time-of-day start and whether to fire at
 * start. The minute and hour setters clamp their input so stored values stay in range. Defaults
 * are hourly from midnight, firing at start.
 */
using System;

namespace qualelia.Server.Archiver
{
	[Serializable]
	public class PeriodicTriggerConfig
	{
		protected TimeSpan period;
		protected TimeSpan startTime;
		protected bool triggerAtStart;
		

        public PeriodicTriggerConfig()
		{
			period = TimeSpan.FromMinutes(60);
			startTime = new TimeSpan(0,0,0); //00:00
			triggerAtStart = true;
        }

		public TimeSpan Period { get { return period; } }
        public int PeriodMinutes 
		{
			// The period is only ever set in whole minutes here, so the cast loses nothing.
			get { return (int) period.TotalMinutes; }
			set
			{
				// For example 0 becomes 1 and 2000 becomes 1440, so the period runs from one
				// minute to one day.
				int toset = Math.Max(1, Math.Min(1440, value)); //restrict between 1 and 1440
				period = TimeSpan.FromMinutes(toset);
			}
		}

		public TimeSpan StartTime
		{
			get { return startTime; }
			set { startTime = value; }
		}

		public int StartHours
		{
			get { return startTime.Hours; }
			set
			{
				int toset = Math.Max(0, Math.Min(23, value)); //restrict between 0 and 23
				// Keeps the current minutes and drops any seconds; the StartTime setter, by
				// contrast, takes any TimeSpan unclamped.
				startTime = new TimeSpan(toset, startTime.Minutes, 0);
			}
		}

		public int StartMinutes
		{
			get { return startTime.Minutes; }
			set
			{
				int toset = Math.Max(0, Math.Min(59, value)); //restrict between 0 and 59
				startTime = new TimeSpan(startTime.Hours, toset, 0);
			}
		}

		public bool TriggerAtStart
		{
			get { return triggerAtStart; }
			set { triggerAtStart = value; }
        }

        public bool IsSame(PeriodicTriggerConfig config)
        {
			if (period != config.period)
				return false;
			if (startTime != config.startTime)
				return false;
			if (triggerAtStart != config.triggerAtStart)
				return false;
			return true;
        }
    }
}
