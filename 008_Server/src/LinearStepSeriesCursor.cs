/*
 * A step series cursor that interpolates linearly between samples instead of holding each one. At
 * the end of the data it continues the last slope. Unlike the base class, it reads every segment's
 * Length directly, so no entry may be null. Like the base class, it only moves forward, and
 * Finished is set after the last segment.
 */
using System;
using System.Collections.Generic;

internal class LinearStepSeriesCursor : StepSeriesCursor
{
	public LinearStepSeriesCursor(List<float[]> segments, List<float> times, float interval) : base(segments, times, interval)
	{
	}

	public override void SetUpperLimit(float limit)
	{
		double target = (double)limit;
		if (NextTime <= target)
		{
			while (this.SegmentIndex < this.Segments.Count)
			{
				float[] segment = this.Segments[this.SegmentIndex];
				// This tests whether the limit is at or beyond the end of the remaining samples in
				// this segment. If so, the cursor moves to the next segment.
				if ((double)limit >= (segment.Length - this.SampleIndex) * (double)this.Interval + NextTime)
				{
					this.SegmentIndex++;
					if (this.SegmentIndex < this.Segments.Count)
					{
						this.NextTime = this.Times[this.SegmentIndex];
					}
					else
					{
						this.NextTime = (float)((segment.Length - this.SampleIndex) * (double)this.Interval + NextTime);
					}
					this.SampleIndex = 0;
				}
				else
				{
					int steps = (int)(((double)limit - NextTime) / Interval);
					int index = steps + this.SampleIndex;
					this.SampleIndex = index;
					float gridTime = (float)(Interval * (double)steps + NextTime);
					this.NextTime = gridTime;
					// Limits that fall exactly on a sample take that sample unchanged.
					if ((double)gridTime == (double)limit)
					{
						this.CurrentValue = segment[index];
						return;
					}
					float lower = segment[index];
					float span = this.Interval;
					float upper;
					if (index + 1 < segment.Length)
					{
						upper = segment[index + 1];
					}
					else
					{
						int nextSegment = this.SegmentIndex + 1;
						if (nextSegment < this.Segments.Count && this.Segments[nextSegment].Length != 0)
						{
							// The last sample of a segment interpolates toward the next segment's
							// first sample, over the real time between them.
							upper = this.Segments[this.SegmentIndex + 1][0];
							float nextTime = this.Times[this.SegmentIndex + 1];
							// If the next segment has already begun, the cursor moves into it and
							// looks again.
							if ((double)nextTime < (double)limit)
							{
								this.NextTime = nextTime;
								this.SegmentIndex++;
								this.SampleIndex = 0;
								continue;
							}
							span = (float)((double)nextTime - NextTime);
						}
						else
						{
							int sampleIndex = this.SampleIndex;
							if (sampleIndex > 0)
							{
								// With nothing ahead, the previous sample and a negated span
								// continue the last slope. For example, samples 2 then 4 at 10.5,
								// Interval 0.5 and limit 10.75 give 4 + 0.25 * (2-4) / -0.5 = 5.
								upper = segment[sampleIndex - 1];
								span *= -1f;
							}
							else
							{
								int segmentIndex = this.SegmentIndex;
								if (segmentIndex > 0)
								{
									float[] previous = this.Segments[segmentIndex - 1];
									int previousLength = previous.Length;
									if (previousLength > 0)
									{
										// At the start of a segment, the previous segment's last
										// sample supplies the slope.
										upper = previous[previousLength - 1];
										span *= -1f;
									}
									else
									{
										// With no earlier sample, the value is held flat.
										upper = lower;
									}
								}
								else
								{
									upper = lower;
								}
							}
						}
					}
					this.CurrentValue = (float)(((double)limit - NextTime) * ((double)upper - (double)lower) / (double)span + (double)lower);
					return;
				}
				if (NextTime > target)
				{
					return;
				}
			}
			this.Finished = true;
		}
	}
}
