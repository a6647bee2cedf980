/*
 * Passes a source's samples through a deadband. The published value changes only when a new sample
 * differs from it by more than the profile's Precision. Otherwise the previous value is held while
 * position follows the source's time.
 */
using System;

using qualelia.Server.Archiver;

internal class DeadbandCursor : FilterCursor
{
	public DeadbandCursor(IChannelIterator source, Profile profile) : base(source, profile)
	{
		this.precision = profile.Precision;
	}

	public override void Next()
	{
		this.source.Next();
		if (!this.source.IsEob())
		{
			// Example: with precision 0.5 and a current value of 10, a sample of 10.3 keeps 10,
			// while 10.6 becomes the new value.
			double value = Math.Abs(this.source.CurrentDouble - this.currentValue);
			if (value > this.precision)
			{
				this.currentValue = this.source.CurrentDouble;
			}
		}
		this.position = this.source.CurrentX;
	}

	public override void GotoX(long x)
	{
		// For a repeat GotoX at the current position, the source is re-read but still filtered
		// through the deadband.
		if (x == this.position)
		{
			this.source.GotoX(x);
			if (!this.source.IsEob())
			{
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
			this.source.GotoX(x);
			// Seeking elsewhere takes the source value unfiltered and restarts the deadband from
			// it.
			this.currentValue = this.source.CurrentDouble;
			this.position = this.source.CurrentX;
		}
	}

	public override void NextX(long x)
	{
		this.GotoX(x);
	}

	private double precision;
}
