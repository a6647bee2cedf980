// The rest of PeriodicTrigger: the trigger points it gives, at the start (when configured) and every period
// from the start time of the day on.
using System;

internal partial class PeriodicTrigger
{
	public virtual void Notify(long start, SampleBuffer buffer)
	{
		long end = Math.Min(TimeBounds.End, EndTicks);
		if (TriggerAtStart)
		{
			TriggerAtStart = false;
			buffer.Append(new SamplePoint(start));
		}
		if (Period <= 0L)
		{
			return;
		}
		long first = new DateTime(start).Date.Ticks + StartTime;
		long time = first + (long)Math.Ceiling((start - first) / (double)Period) * Period;
		for (; time < end; time += Period)
		{
			buffer.Append(new SamplePoint(time));
			if (KeepLast)
			{
				EndTicks = time;
				break;
			}
		}
	}
}
