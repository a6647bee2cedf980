/*
 * Writes one channel of coil data as resampled binary records. WriteChannel places each coil's
 * buckets on a shared time axis and steps a combined cursor across a grid. It feeds the samples
 * into a threshold encoder and writes a record each time the encoder fills. Commit sends the
 * buffered floats to the sink under ChannelIndex.
 */
using System;
using System.Collections.Generic;

internal partial class ChannelWriter : IBufferCursor
{
	public qualelia.Server.Archiver.ArchiverSignal Signal
	{
		get
		{
			return this.SignalSource;
		}
	}

	public virtual void MoveTo(long position)
	{
		this.StartTime = position;
	}

	public virtual void Rewind()
	{
		this.Active = false;
	}

	public virtual void Commit()
	{
		// ToArray returns null when nothing is buffered, so an empty buffer sends nothing.
		float[] array = this.Buffer.ToArray();
		if (array != null)
		{
			this.Sink.AddSample(this.ChannelIndex, array);
			this.Buffer.Clear();
		}
	}

	public void WriteChannel(ChannelHeader header, List<EntryCoilData> coils, float origin, GridCursor grid, int flagIndex)
	{
		// No coils produce no records.
		if (coils.Count == 0)
		{
			return;
		}
		// The encoder starts empty for this channel.
		this.Encoder.ResetThreshold();
		// The time axis starts at the first coil's Duration.
		float position = coils[0].Duration;
		List<float> times = new List<float>();
		List<float[]> segments = new List<float[]>();
		for (int i = 0; i < coils.Count; i++)
		{
			EntryCoilData coil = coils[i];
			List<float[]> buckets = coil.GetBuckets(this.ChannelIndex);
			bool active = true;
			// With a flag index, a coil counts only if its Flags array is present, long enough and
			// true at that index. A negative index keeps every coil.
			if (flagIndex >= 0)
			{
				bool[] flags = coil.Flags;
				if (flags != null && flagIndex < flags.Length)
				{
					active = coil.Flags[flagIndex];
				}
				else
				{
					active = false;
				}
			}
			float coilStart = position;
			if (active)
			{
				// The last coil's buckets are kept whole, and each bucket start is advanced by the
				// previous bucket's sample count times Interval.
				if (i == coils.Count - 1)
				{
					for (int j = 0; j < buckets.Count; j++)
					{
						segments.Add(buckets[j]);
					}
					times.Add(position);
					for (int j = 1; j < buckets.Count; j++)
					{
						position = (float)(buckets[j - 1].Length * (double)this.Interval + (double)position);
						times.Add(position);
					}
				}
				else
				{
					// The limit is where the next coil begins. At full Cutoff length one extra
					// interval is allowed; otherwise the limit is rounded up to a whole multiple
					// of Interval.
					float limit = (float)((double)coil.Length + (double)position - coil.Duration);
					if ((double)coil.Length == coil.Cutoff)
					{
						limit += this.Interval;
					}
					else
					{
						limit = (float)(Math.Ceiling((double)limit / Interval) * Interval);
					}
					for (int k = 0; k < buckets.Count; k++)
					{
						float[] array = buckets[k];
						int length = array.Length;
						float end = (float)(Interval * (double)length + (double)position);
						// Samples past the limit are cut off. For example, with Interval 0.5,
						// position 10, 6 samples and limit 12: end is 13, excess is 2, 4 samples
						// are kept and end becomes 12.
						if ((double)end > (double)limit)
						{
							int excess = (int)(((double)end - (double)limit) / Interval);
							if (excess >= length)
							{
								// When the bucket starts at or beyond the limit, it and all later
								// buckets of this coil are dropped.
								break;
							}
							if (excess > 0)
							{
								float[] trimmed = new float[length - excess];
								Array.Copy(array, trimmed, trimmed.Length);
								array = trimmed;
								end = (float)((double)end - Interval * (double)excess);
							}
						}
						segments.Add(array);
						times.Add(position);
						position = end;
					}
				}
			}
			else
			{
				// An inactive coil becomes a null segment, which the step cursor reports as NaN.
				segments.Add(null);
				times.Add(position);
			}
			// The next coil's start is computed from this coil's start, whatever trimming
			// happened.
			position = (float)((double)coil.Length + (double)coilStart - coil.Duration);
		}
		ILimitRange series = new StepSeriesCursor(segments, times, this.Interval);
		float upperLimit = 0f;
		CombinedCursor cursor = new CombinedCursor(grid, series, origin, this.Interval);
		cursor.SetLowerLimit(0f);
		while (!cursor.IsWithinLimits())
		{
			// A full encoder is written out as a record and reset, and the sample it refused is
			// then re-added.
			if (!this.Encoder.TrySetThreshold(cursor.CurrentSample))
			{
				EncodedBlock block = this.Encoder.GetState();
				header.WriteRecord(block.Data, block.Count);
				this.Encoder.ResetThreshold();
				this.Encoder.TrySetThreshold(cursor.CurrentSample);
			}
			upperLimit += this.Step;
			cursor.SetUpperLimit(upperLimit);
		}
		// GetState is null when nothing is pending, so no empty trailing record is written.
		EncodedBlock lastBlock = this.Encoder.GetState();
		if (lastBlock != null)
		{
			header.WriteRecord(lastBlock.Data, lastBlock.Count);
		}
	}

	public void WriteChannel(ChannelHeader header, List<EntryCoilData> coils, float origin, GridCursor grid)
	{
		this.WriteChannel(header, coils, origin, grid, -1);
	}

	internal IChannelIterator GetOutput()
	{
		return this.Output;
	}

	protected int ChannelIndex;

	protected EntryCoilArchiver Sink;

	protected IChannelIterator Output;

	protected FloatBuffer Buffer;

	protected IThresholdMonitor Encoder;

	protected qualelia.Server.Archiver.ArchiverSignal SignalSource;

	protected long StartTime;

	protected int Offset;

	protected float Step;

	protected float Interval;

	protected bool Started;

	protected bool Active;

	protected float Scale;

	protected float Origin;

	protected float Limit;
}
