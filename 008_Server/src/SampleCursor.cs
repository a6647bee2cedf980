/*
 * Down-samples a source by reading one value every timebase ticks: each Next jumps the source
 * forward with NextX rather than stepping sample by sample. With compression, a read only replaces
 * the current value when it moved by more than Precision.
 */
using System;

using qualelia;
using qualelia.Server.Archiver;

internal class SampleCursor : FilterCursor
{
	public SampleCursor(IChannelIterator source, Profile profile) : base(source, profile)
	{
		if (profile.Compression)
		{
			this.precision = profile.Precision;
		}
		else
		{
			this.precision = 0.0;
		}
	}

	public override void Next()
	{
		// The next sampling time is one timebase after the current position.
		long num = this.timebase + this.position;
		this.source.NextX(num);
		if (!this.source.IsEob())
		{
			if (this.precision == 0.0)
			{
				this.currentValue = this.source.CurrentDouble;
			}
			else
			{
				double value = Math.Abs(this.source.CurrentDouble - this.currentValue);
				if (value > this.precision)
				{
					this.currentValue = this.source.CurrentDouble;
				}
			}
		}
		// position advances to the target time even after the source has ended, so the grid never
		// drifts.
		this.position = num;
	}

	public override void GotoX(long x)
	{
		// A repeat GotoX at the current position re-reads the source value, with the deadband
		// applied when precision is set.
		if (x == this.position)
		{
			this.source.GotoX(x);
			if (!this.source.IsEob())
			{
				if (this.precision == 0.0)
				{
					this.currentValue = this.source.CurrentDouble;
					return;
				}
				double value = Math.Abs(this.source.CurrentDouble - this.currentValue);
				if (value > this.precision)
				{
					this.currentValue = this.source.CurrentDouble;
					return;
				}
			}
		}
		else
		{
			// Seeking elsewhere takes the source value unfiltered and snaps position to the
			// source's time.
			this.source.GotoX(x);
			this.currentValue = this.source.CurrentDouble;
			this.position = this.source.CurrentX;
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
}
