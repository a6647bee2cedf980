/*
 * Reduces a source iterator to the minimum of each window of timebase ticks. It mirrors MaxCursor,
 * with double.MaxValue as the empty-accumulator marker and Math.Min as the fold. With compression
 * on, a new minimum replaces the current value only when it differs by more than Precision.
 * Seeking to a new time takes the source's value there and resets the accumulator.
 */
using System;

using qualelia;
using qualelia.Server.Archiver;

internal class MinCursor : FilterCursor
{
	public MinCursor(IChannelIterator source, Profile profile) : base(source, profile)
	{
		if (profile.Compression)
		{
			this.precision = profile.Precision;
		}
		else
		{
			this.precision = 0.0;
		}
		this.minimum = double.MaxValue;
	}

	public override void Next()
	{
		// The window covers source samples up to and including position + timebase.
		long windowEnd = this.timebase + this.position;
		if (!this.source.IsEob())
		{
			while (this.source.CurrentX <= windowEnd)
			{
				this.minimum = Math.Min(this.minimum, this.source.CurrentDouble);
				this.source.Next();
				if (this.source.IsEob())
				{
					break;
				}
			}
		}
		// Publishes once the source has passed the window end before TimeBounds.End. Example:
		// samples 3, 8 and 5 publish 3.
		if (this.source.CurrentX >= windowEnd && windowEnd < TimeBounds.End)
		{
			if (this.precision == 0.0)
			{
				this.currentValue = this.minimum;
			}
			else
			{
				double value = Math.Abs(this.minimum - this.currentValue);
				if (value > this.precision)
				{
					this.currentValue = this.minimum;
				}
			}
			// Resets to the sentinel so the next window starts empty.
			this.minimum = double.MaxValue;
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
					this.minimum = Math.Min(this.minimum, this.source.CurrentDouble);
					this.source.Next();
					if (this.source.IsEob())
					{
						break;
					}
				}
			}
			// The sentinel check means GotoX publishes only if at least one sample was seen.
			if (this.source.CurrentX >= x && x < TimeBounds.End && this.minimum != double.MaxValue)
			{
				if (this.precision == 0.0)
				{
					this.currentValue = this.minimum;
				}
				else
				{
					double value = Math.Abs(this.minimum - this.currentValue);
					if (value > this.precision)
					{
						this.currentValue = this.minimum;
					}
				}
				this.minimum = double.MaxValue;
			}
		}
		else
		{
			this.source.GotoX(x);
			this.currentValue = this.source.CurrentDouble;
			// position follows the source's actual time, which may differ from x.
			this.position = this.source.CurrentX;
			this.minimum = double.MaxValue;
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

	private double minimum;
}
