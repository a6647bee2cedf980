/*
 * Reads a series of sample segments as a step function. Each sample is held until the next one. A
 * null segment stands for an inactive span and reads as NaN until the limit reaches the next
 * segment's start time. SetLowerLimit rewinds to the first segment and then positions the cursor.
 * SetUpperLimit only moves forward. Finished is set after the last segment ends.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal class StepSeriesCursor : ILimitRange
{
	public StepSeriesCursor(List<float[]> segments, List<float> times, float interval)
	{
		this.Segments = segments;
		this.Times = times;
		this.Interval = interval;
		this.SegmentIndex = 0;
		this.SampleIndex = 0;
		this.Finished = false;
		// times must be non-empty.
		this.NextTime = times[0];
		this.CurrentValue = 0f;
	}

	public virtual float CurrentSample
	{
		get
		{
			return this.CurrentValue;
		}
	}

	public virtual void SetLowerLimit(float limit)
	{
		this.Finished = false;
		this.SegmentIndex = 0;
		this.SampleIndex = 0;
		this.NextTime = this.Times[0];
		this.SetUpperLimit(limit);
	}

	public virtual void SetUpperLimit(float limit)
	{
		double target = (double)limit;
		if (NextTime <= target)
		{
			while (this.SegmentIndex < this.Segments.Count)
			{
				float[] segment = this.Segments[this.SegmentIndex];
				if (segment != null)
				{
					// This tests whether the limit lies before the end of this segment. For
					// example, with Times [10], Interval 0.5 and 3 samples, limit 11.2 gives steps
					// 2 and returns the third sample.
					if (!((double)limit >= (segment.Length - this.SampleIndex) * (double)this.Interval + NextTime))
					{
						int steps = (int)(((double)limit - NextTime) / Interval);
						int index = steps + this.SampleIndex;
						this.SampleIndex = index;
						this.NextTime = (float)(Interval * (double)steps + NextTime);
						this.CurrentValue = segment[index];
						return;
					}
					this.SegmentIndex++;
					if (this.SegmentIndex < this.Segments.Count)
					{
						this.NextTime = this.Times[this.SegmentIndex];
					}
					else
					{
						// Past the last segment, NextTime becomes that segment's end time, which
						// is 11.5 in the example above.
						this.NextTime = (float)((segment.Length - this.SampleIndex) * (double)this.Interval + NextTime);
					}
					this.SampleIndex = 0;
				}
				else if (this.SegmentIndex < this.Segments.Count - 1 && (double)limit >= (double)this.Times[this.SegmentIndex + 1])
				{
					this.SegmentIndex++;
					this.NextTime = this.Times[this.SegmentIndex];
					this.SampleIndex = 0;
				}
				else
				{
					this.CurrentValue = float.NaN;
					return;
				}
				// The limit lies before the next segment's start, so CurrentValue keeps its last
				// result.
				if (NextTime > target)
				{
					return;
				}
			}
			this.Finished = true;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsWithinLimits()
	{
		return this.Finished;
	}

	protected List<float[]> Segments;

	protected List<float> Times;

	protected float Interval;

	protected int SegmentIndex;

	protected int SampleIndex;

	protected bool Finished;

	protected float NextTime;

	protected float CurrentValue;
}
