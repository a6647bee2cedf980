/*
 * Joins the buckets of several coils into one continuous series that can be read at any position.
 * It interpolates linearly between samples. At each coil boundary it adds the previous coil's
 * Remaining value so the series stays continuous. Start rebases output to zero at the start
 * position, and Seek moves forward only. Finished is set past EndPosition or after the last
 * segment.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal class ConcatenatedSeriesCursor : CursorBase
{
	public ConcatenatedSeriesCursor(List<EntryCoilData> coils, float startOffset, float length, float interval, float step)
	{
		this.Interval = interval;
		this.Segments = new List<float[]>();
		this.Times = new List<float>();
		this.Gaps = new List<float>();
		this.StartOffset = startOffset;
		this.EndPosition = 0f;
		this.Step = step;
		int coilIndex = 0;
		// coils must be non-empty, because the first coil's Duration is the time origin.
		float position = coils[0].Duration;
		while (coilIndex < coils.Count)
		{
			EntryCoilData coil = coils[coilIndex];
			List<float[]> buckets = coil.GetBuckets(-1);
			this.Segments.AddRange(buckets);
			float coilStart = position;
			this.Times.Add(position);
			float gap;
			if (coilIndex == 0)
			{
				gap = 0f;
			}
			else
			{
				// Only the first bucket of a coil after the first carries a gap: the previous
				// coil's Remaining. Every other bucket gets 0.
				gap = coils[coilIndex - 1].Remaining;
			}
			this.Gaps.Add(gap);
			if (coilIndex == coils.Count - 1)
			{
				// The readable end is the last coil's start plus length minus its Duration.
				this.EndPosition = (float)((double)position + (double)length - coil.Duration);
			}
			for (int i = 1; i < buckets.Count; i++)
			{
				position = (float)(buckets[i - 1].Length * (double)interval + (double)position);
				this.Times.Add(position);
				this.Gaps.Add(0f);
			}
			position = (float)((double)coil.Length + (double)coilStart - coil.Duration);
			coilIndex++;
		}
		this.SegmentIndex = 0;
		this.SampleIndex = 0;
		this.Finished = false;
		this.NextTime = this.Times[0];
		this.CurrentValue = 0f;
		this.PendingGap = 0f;
		this.AccumulatedGap = 0f;
	}

	public virtual void Start(float position)
	{
		this.SegmentIndex = 0;
		this.SampleIndex = 0;
		this.NextTime = this.Times[0];
		this.PendingGap = 0f;
		this.AccumulatedGap = 0f;
		this.Seek(position);
		// The value at the start becomes PendingGap, so later readings are relative to it. For
		// example, a raw value of 5 at the start and 7 later reads 2.
		this.PendingGap = this.CurrentValue;
		this.AccumulatedGap = 0f;
		this.CurrentValue = 0f;
	}

	public virtual void Seek(float position)
	{
		if ((double)position > EndPosition)
		{
			this.Finished = true;
			return;
		}
		double target = (double)position;
		// A position before NextTime changes nothing, so CurrentValue keeps its last result.
		if (NextTime <= target)
		{
			while (this.SegmentIndex < this.Segments.Count)
			{
				float[] array = this.Segments[this.SegmentIndex];
				// This tests whether the position is at or past the end of the remaining samples
				// in this segment. Empty segments always pass the test and are skipped.
				if ((double)position >= (array.Length - this.SampleIndex) * (double)this.Interval + NextTime)
				{
					this.SegmentIndex++;
					if (this.SegmentIndex < this.Segments.Count)
					{
						this.NextTime = this.Times[this.SegmentIndex];
						if (this.Gaps[this.SegmentIndex] != 0f)
						{
							// Crossing into a gap segment folds the pending start offset into the
							// accumulated gap. For example, gap 3 and pending 5 give -2, and the
							// pending value becomes 0.
							this.AccumulatedGap = (float)((double)this.Gaps[this.SegmentIndex] + AccumulatedGap - PendingGap);
							this.PendingGap = 0f;
						}
					}
					else
					{
						// Past the last segment, NextTime becomes that segment's end time.
						this.NextTime = (float)((array.Length - this.SampleIndex) * (double)this.Interval + NextTime);
					}
					this.SampleIndex = 0;
				}
				else
				{
					// The sample is found by truncating whole intervals. For example, with
					// Interval 0.5, NextTime 10 and position 10.25, steps is 0 and the value is
					// taken from the first sample.
					int steps = (int)(((double)position - NextTime) / Interval);
					int index = steps + this.SampleIndex;
					this.SampleIndex = index;
					float gridTime = (float)(Interval * (double)steps + NextTime);
					this.NextTime = gridTime;
					if ((double)gridTime == (double)position)
					{
						this.CurrentValue = array[index];
					}
					else
					{
						float lower = array[index];
						float span = this.Interval;
						float upper;
						if (index + 1 < array.Length)
						{
							upper = array[index + 1];
						}
						else
						{
							int nextSegment = this.SegmentIndex + 1;
							// At the end of a segment, interpolation runs toward the next
							// segment's first sample plus its gap, over the real time between
							// them.
							if (nextSegment < this.Segments.Count && this.Segments[nextSegment].Length != 0)
							{
								double firstValue = this.Segments[this.SegmentIndex + 1][0];
								upper = (float)((double)this.Gaps[this.SegmentIndex + 1] + firstValue);
								float nextTime = this.Times[this.SegmentIndex + 1];
								// If the next segment has already started, the cursor moves into
								// it and looks again.
								if ((double)nextTime < (double)position)
								{
									this.NextTime = nextTime;
									nextSegment = this.SegmentIndex + 1;
									this.SegmentIndex = nextSegment;
									this.SampleIndex = 0;
									if (this.Gaps[nextSegment] != 0f)
									{
										this.AccumulatedGap = (float)((double)this.Gaps[this.SegmentIndex] + AccumulatedGap - PendingGap);
										this.PendingGap = 0f;
									}
									continue;
								}
								span = (float)((double)nextTime - NextTime);
							}
							else
							{
								// With no following data, the last sample is held flat.
								upper = lower;
							}
						}
						// For example, samples 1 and 3 with offset 0.25 over a span of 0.5 give 1
						// + 0.25 * 2 / 0.5 = 2.
						this.CurrentValue = (float)(((double)position - NextTime) * ((double)upper - (double)lower) / (double)span + (double)lower);
					}
					this.CurrentValue = (float)(CurrentValue + (double)this.AccumulatedGap - PendingGap);
					return;
				}
				// The position lies in a gap before the next segment starts.
				if (NextTime > target)
				{
					return;
				}
			}
			this.Finished = true;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsFinished()
	{
		return this.Finished;
	}

	public virtual float CurrentSample
	{
		get
		{
			return this.CurrentValue;
		}
	}

	public float Offset
	{
		get
		{
			return this.StartOffset;
		}
	}

	public virtual float Length
	{
		get
		{
			return this.EndPosition;
		}
	}

	public virtual float TotalLength
	{
		get
		{
			return this.Step;
		}
	}

	protected List<float[]> Segments;

	protected List<float> Times;

	protected float Interval;

	protected int SegmentIndex;

	protected int SampleIndex;

	protected bool Finished;

	protected float NextTime;

	protected float CurrentValue;

	protected float StartOffset;

	protected float EndPosition;

	protected float Step;

	protected float PendingGap;

	protected float AccumulatedGap;

	protected List<float> Gaps;
}
