/*
 * Turns a source iterator into one averaged value per window of timebase ticks. Next and GotoX
 * fold source samples into a running sum and count until the source passes the window end, then
 * publish the mean. When the profile enables compression, the mean only replaces the current value
 * if it moved by more than Precision. GotoX to a different time skips averaging entirely: it takes
 * the source's value at that time and resets the accumulators. position, currentValue and the
 * source's own cursor form the shared state, so calls must go forward in time for the windows to
 * line up.
 */
using System;

using qualelia;
using qualelia.Server.Archiver;

internal class AverageCursor : FilterCursor
{
	public AverageCursor(IChannelIterator source, Profile profile) : base(source, profile)
	{
		// With compression off, precision is 0, which the publish step treats as "always take the
		// mean".
		if (profile.Compression)
		{
			this.precision = profile.Precision;
		}
		else
		{
			this.precision = 0.0;
		}
		this.sum = 0.0;
		this.count = 0;
	}

	public override void Next()
	{
		// The window runs from the previous position up to and including position + timebase.
		long windowEnd = timebase + this.position;
		if (!this.source.IsEob())
		{
			while (this.source.CurrentX <= windowEnd)
			{
				this.sum = this.source.CurrentDouble + this.sum;
				this.count++;
				this.source.Next();
				if (this.source.IsEob())
				{
					break;
				}
			}
		}
		// Publishes only when the source has reached the window end, the window lies before
		// TimeBounds.End, and at least one sample was summed. Example: samples 2 and 4 give a mean
		// of 3. With precision 0.5 and a current value of 2.8, the change of 0.2 keeps 2.8.
		if (this.source.CurrentX >= windowEnd && windowEnd < TimeBounds.End && this.count > 0)
		{
			if (this.precision == 0.0)
			{
				this.currentValue = this.sum / count;
			}
			else
			{
				double mean = this.sum / count;
				double value = Math.Abs(mean - this.currentValue);
				if (value > this.precision)
				{
					this.currentValue = mean;
				}
			}
			this.sum = 0.0;
			this.count = 0;
		}
		// position advances by one window even when nothing was published, so the next window
		// starts from here.
		this.position = windowEnd;
	}

	public override void GotoX(long x)
	{
		if (x == this.position)
		{
			// Re-seeks the source to where it already stands before resuming accumulation up to x.
			this.source.GotoX(this.source.CurrentX);
			if (!this.source.IsEob())
			{
				while (this.source.CurrentX <= x)
				{
					this.sum = this.source.CurrentDouble + this.sum;
					this.count++;
					this.source.Next();
					if (this.source.IsEob())
					{
						break;
					}
				}
			}
			if (this.source.CurrentX >= x && x < TimeBounds.End && this.count > 0)
			{
				if (this.precision == 0.0)
				{
					this.currentValue = this.sum / count;
				}
				else
				{
					double mean = this.sum / count;
					double value = Math.Abs(mean - this.currentValue);
					if (value > this.precision)
					{
						this.currentValue = mean;
					}
				}
				this.sum = 0.0;
				this.count = 0;
			}
		}
		else
		{
			this.source.GotoX(x);
			this.currentValue = this.source.CurrentDouble;
			// position takes the source's actual time, which can differ from the requested x.
			this.position = this.source.CurrentX;
			this.sum = 0.0;
			this.count = 0;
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

	private double sum;

	private int count;
}
