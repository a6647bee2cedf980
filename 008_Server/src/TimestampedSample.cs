/*
 * Sample with a DateTime stamp, a tick count and a double value.
 */
using qualelia.Server.Archiver;
using System;

internal partial class TimestampedSample
{
	protected DateTime StampTime;

	protected long Ticks;

	protected double Value;

	public DateTime Timestamp
	{
		get
		{
			return this.StampTime;
		}
	}

	public TimestampedSample()
	{
	}
}
