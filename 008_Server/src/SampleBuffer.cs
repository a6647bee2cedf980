/*
 * Growable list of SamplePoints. When Interval is positive, it thins them by time. Its queries
 * search in stored order for the first sample at or after a time.
 */
using qualelia.Server.Archiver;
using System;
using System.Runtime.InteropServices;

internal class SampleBuffer
{
	protected SamplePoint[] Samples;

	protected int Count;

	protected long Interval;

	protected long LastTime;

	public SampleBuffer(long dt) : this()
	{
		this.Interval = dt;
	}

	public SampleBuffer()
	{
		this.Samples = new SamplePoint[4];
		this.Count = 0;
		this.Interval = 0;
		this.LastTime = 0;
	}

	/// <summary>
	/// The array doubles when full, from 4 to 8 and so on, even when the sample is then dropped.
	/// With Interval 10, samples at 10, 15 and 20 keep 10 and 20. Because LastTime starts at 0, the
	/// first sample must be at time Interval or later.
	/// </summary>
	public void Append(SamplePoint rec)
	{
		int length = this.Samples.Length;
		if (this.Count == length)
		{
			SamplePoint[] csArray = new SamplePoint[length << 1];
			Array.Copy(this.Samples, 0, csArray, 0, length);
			this.Samples = csArray;
		}
		long interval = this.Interval;
		if (interval > 0)
		{
			long time = rec.Time;
			if (time - this.LastTime < interval)
			{
				return;
			}
			this.LastTime = time;
		}
		this.Samples[this.Count] = rec;
		this.Count = this.Count + 1;
	}

	public void AppendTime(long searchTs)
	{
		this.Append(new SamplePoint(searchTs));
	}

	/// <summary>
	/// Checks only the first sample at or after startTs, so the result means the range [startTs,
	/// endTs) is occupied only when times are stored in ascending order.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsInRange(long startTs, long endTs)
	{
		for (int i = 0; i < this.Count; i++)
		{
			if (this.Samples[i].Time >= startTs)
			{
				if (this.Samples[i].Time >= endTs)
				{
					return false;
				}
				return true;
			}
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool HasSampleAtOrAfter(long ts)
	{
		for (int i = 0; i < this.Count; i++)
		{
			if (this.Samples[i].Time >= ts)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Removes the match and shifts later samples down one slot. With no match it returns a new
	/// point at searchTs whose Value and Status are null.
	/// </summary>
	public SamplePoint TakeAtOrAfter(long searchTs)
	{
		for (int i = 0; i < this.Count; i++)
		{
			if (this.Samples[i].Time >= searchTs)
			{
				SamplePoint item = this.Samples[i];
				if (i < this.Count - 1)
				{
					SamplePoint[] csArray = this.Samples;
					Array.Copy(csArray, i + 1, csArray, i, this.Count - i - 1);
				}
				this.Count = this.Count - 1;
				return item;
			}
		}
		return new SamplePoint(searchTs);
	}

	/// <summary>
	/// Returns ts itself when no stored sample is at or after it.
	/// </summary>
	public long NextTimeAtOrAfter(long ts)
	{
		for (int i = 0; i < this.Count; i++)
		{
			if (this.Samples[i].Time >= ts)
			{
				return this.Samples[i].Time;
			}
		}
		return ts;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsTime(long ts)
	{
		for (int i = 0; i < this.Count; i++)
		{
			if (this.Samples[i].Time == ts)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Resets only Count. LastTime is kept, so thinning continues to measure from the last accepted
	/// time.
	/// </summary>
	public void Clear()
	{
		this.Count = 0;
	}
}
