/*
 * Formats a tick count as a 24-hour time of day with microseconds, dropping the date.
 */
using qualelia.Server.Archiver;
using System;

public class TimeFormatter
{
	public static string FormatTicks(long ticks)
	{
		DateTime dateTime = new DateTime(ticks);
		return dateTime.ToString("HH:mm:ss.ffffff");
	}
}
