/*
 * Reduces a source iterator to the maximum of each window of timebase ticks. It uses the same
 * window walk as AverageCursor, with a running maximum instead of a sum. double.MinValue marks an
 * empty accumulator. With compression on, the new maximum replaces the current value only when it
 * differs by more than Precision. A GotoX to a new time takes the source's value there directly
 * and resets the accumulator.
 */
using System;

using qualelia;
using qualelia.Server.Archiver;

internal class MaxCursor : FilterCursor
{
	public MaxCursor(IChannelIterator source, Profile profile) : base(source, profile)
	{
		if (profile.Compression)
		{
			this.precision = profile.Precision;
		}
		else
		{
			this.precision = 0.0;
		}
		this.maximum = double.MinValue;
	}

	public override void Next()
	{
		// The window covers source samples up to and including position + timebase.
		long windowEnd = this.timebase + this.position;
		if (!this.source.IsEob())
		{
			while (this.source.CurrentX <= windowEnd)
			{
				this.maximum = Math.Max(this.maximum, this.source.CurrentDouble);
				this.source.Next();
				if (this.source.IsEob())
				{
					break;
				}
			}
		}
		// The window is published once the source has reached its end and the window lies before
		// TimeBounds.End. Example: samples 3, 8 and 5 publish 8.
		if (this.source.CurrentX >= windowEnd && windowEnd < TimeBounds.End)
		{
			if (this.precision == 0.0)
			{
				this.currentValue = this.maximum;
			}
			else
			{
				double value = Math.Abs(this.maximum - this.currentValue);
				if (value > this.precision)
				{
					this.currentValue = this.maximum;
				}
			}
			// Resets to the sentinel so the next window starts empty.
			this.maximum = double.MinValue;
		}
		this.position = windowEnd;
	}

	public override void GotoX(long x)
	{
		if (x == this.position)
		{
			this.source.GotoX(this.source.CurrentX);
			if (!this.source.IsEob())
			{
				while (this.source.CurrentX <= x)
				{
					this.maximum = Math.Max(this.maximum, this.source.CurrentDouble);
					this.source.Next();
					if (this.source.IsEob())
					{
						break;
					}
				}
			}
			// The sentinel check means GotoX publishes only if at least one sample was folded in.
			if (this.source.CurrentX >= x && x < TimeBounds.End && this.maximum != double.MinValue)
			{
				if (this.precision == 0.0)
				{
					this.currentValue = this.maximum;
				}
				else
				{
					double value = Math.Abs(this.maximum - this.currentValue);
					if (value > this.precision)
					{
						this.currentValue = this.maximum;
					}
				}
				this.maximum = double.MinValue;
			}
		}
		else
		{
			this.source.GotoX(x);
			this.currentValue = this.source.CurrentDouble;
			// position follows the source's actual time, which may differ from x.
			this.position = this.source.CurrentX;
			this.maximum = double.MinValue;
		}
	}

	public override void NextX(long x)
	{
		this.GotoX(x);
	}

	public override long EndX
	{
		get
		{
			return TimeBounds.End;
		}
	}

	public override TimeRange TimeRange
	{
		get
		{
			return new TimeRange(TimeBounds.Start, TimeBounds.End);
		}
	}

	private double precision;

	private double maximum;
}
