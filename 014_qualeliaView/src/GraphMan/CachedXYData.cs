/*
 * Caches x/y sample pairs read from two channels over a time range, keeping at most one point per
 * x-resolution step, and serves them through index-based iterators and point lookups. UpdateData
 * clears the cache when the range begin changes; otherwise it reads only from the last cached time
 * to the new end, so repeated calls with a growing end extend the cache. With a positive
 * resolution, cached x values strictly increase, which FindIndex, GetYValue and the iterators rely
 * on. CachedXYColorData fills a parallel list of color indices in the same loop, and its iterator
 * reads colors by the same index.
 */
using System;

using qualelia.Utility;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
	class CachedXYData
	{
		#region data members
		/// <summary>
		/// Time span already read into the cache; endTime is where the next UpdateData resumes
		/// reading.
		/// </summary>
		protected long beginTime, endTime;
		/// <summary>
		/// Smallest x value the next sample must reach to be cached; it persists across calls so
		/// thinning continues across extensions.
		/// </summary>
		protected float nextX;
		/// <summary>
		/// Parallel lists: xValues[i] pairs with yValues[i], and both grow together in UpdateData.
		/// </summary>
		protected FastList<float> xValues, yValues;
		#endregion

		public CachedXYData()
		{
			beginTime = 0; endTime = 0; nextX = 0;
			xValues = new FastList<float>(2048);
			yValues = new FastList<float>(2048);
		}
		/// <summary>
		/// A non-positive capacity leaves that list null, and base members that touch it would then
		/// fail.
		/// </summary>
		protected CachedXYData(int capacityX, int capacityY)
		{
			beginTime = 0; endTime = 0; nextX = 0;
			if (capacityX > 0)
				xValues = new FastList<float>(capacityX);
			if (capacityY > 0)
				yValues = new FastList<float>(capacityY);
		}

		#region properties
		public long BeginTime
		{
			get { return beginTime; }
		}
		public long EndTime
		{
			get { return endTime; }
		}

		/// <summary>
		/// Returns 0 for an empty cache, so an empty cache and a last x of 0 look the same.
		/// </summary>
		public float LastX
		{
			get
			{
				if (xValues.Count <= 0)
					return 0;
				return xValues[xValues.Count-1];
			}
		}
		#endregion

		/// <summary>
		/// FindIndex gives the last sample with x &lt;= the argument, or Count past the end, which
		/// yields NaN. Interpolation example: (2,10) and (4,20) at x=3 gives 10 + 10/2*1 = 15.
		/// Below the first sample, index 0 is returned and its y is used as is.
		/// </summary>
		public virtual float GetYValue(float x, bool bInterpolate)
		{
			int i = FindIndex(x);
			if (i < yValues.Count)
			{
				if(bInterpolate && xValues[i] < x && i + 1 < yValues.Count)
				{
					float x0 = xValues[i], x1 = xValues[i+1];
					float y0 = yValues[i], y1 = yValues[i+1];
					return y0 + (y1 - y0) / (x1 - x0) * (x - x0);
				}
				return yValues[i];
			}
			else
				return float.NaN;
		}

		/// <summary>
		/// Guesses an index as if samples were evenly spaced from zero, then walks linearly.
		/// Returns 0 when empty or below the first x, Count when past the last, else the last index
		/// whose x &lt;= xValue. Example: {0,1,2,3} and 2.5: dx=0.75, guess 3, xValues[3]=3&gt;2.5,
		/// walk down to 2.
		/// </summary>
		protected int FindIndex(float xValue)
		{
			if (xValues.Count == 0)
				return 0;

			int bound = xValues.Count - 1;
			float Xstart = xValues[0], Xend = xValues[bound];
			float dx = (Xend - Xstart) / (bound + 1);
			// The guess is clamped into [0, bound]; it is only a starting point for the walks
			// below.
			int index = Math.Max(0, Math.Min(bound, (int)(xValue / dx)));
			if (xValues[index] == xValue)
				return index;
			else
				if (xValue > xValues[bound])
					return bound+1;
				else if (xValues[index] < xValue)
				{
					// Guess too low: step up until an exact match, or return the index before the
					// first larger value.
					while (index < bound)
					{
						index++;
						if (xValues[index] == xValue)
							return index;
						else if (xValues[index] > xValue)
							return index - 1;
					}
					return bound;
				}
				else // (xValues[index] > xValue)
				{
					// Guess too high: step down to the first value <= xValue, falling back to 0.
					while (index > 0)
					{
						index--;
						if (xValues[index] <= xValue)
							return index;
					}
					return 0;
				}
		}

		/// <summary>
		/// A new begin resets the cache; the same begin and end returns at once; otherwise the span
		/// from endTime to range.End is appended.
		/// </summary>
		public virtual void UpdateData(TimeRange range, IChannelData xData, ChannelRef channel)
		{
			if (beginTime != range.Begin)//new timerange, not an extension
			{
				xValues.Clear();
				yValues.Clear();
				nextX = 0;
				beginTime = range.Begin;
				endTime = beginTime;
			}
			else if (endTime == range.End)//timerange hasn't changed
				return;

			if (xData == null)
				return;

			float xResolution = channel.LengthResolution;

			// Read may narrow the range through ref; an empty result means nothing new to read.
			TimeRange localRange = new TimeRange(endTime, range.End);
			IChannelDataIterator xIterator = xData.Read(ref localRange);
			if (xIterator == null || localRange.IsEmpty)
				return;

			IChannelData yData = channel.GetData();
			if (yData == null)
				return;

			// Rebuilt because the x Read may have changed localRange.
			localRange = new TimeRange(endTime, range.End);
			IChannelDataIterator yIterator = yData.Read(ref localRange);
			if (yIterator == null || localRange.IsEmpty)
				return;

			while (!xIterator.IsEob())
			{
				// Points below nextX are skipped, thinning dense input to one point per resolution
				// step.
				if (xIterator.CurrentValue >= nextX)
				{
					// Moves y to the x sample's CurrentX; if y runs out, the loop stops and
					// endTime records where to resume.
					yIterator.NextX(xIterator.CurrentX);
					if (yIterator.IsEob())
						break;

					xValues.Add(xIterator.CurrentValue);
					yValues.Add(yIterator.CurrentValue);
					// Next grid step strictly above the current value: resolution 0.5, value 1.2
					// gives ceil(3.4)*0.5 = 2.0; value 1.0 gives 1.5.
					nextX = (float)Math.Ceiling((xIterator.CurrentValue + xResolution) / xResolution) * xResolution;
				}
				xIterator.NextPoint();
			}			
			endTime = xIterator.CurrentX;
		}

		/// <summary>
		/// Returns null when empty or when xBegin lies past the last sample; the base ignores
		/// dimIndex.
		/// </summary>
		public virtual IXYDataIterator CreateIterator(float xBegin, float xEnd, int dimIndex)
		{
			if (xValues.Count == 0)
				return null;
			if (xBegin > xValues[xValues.Count - 1])
				return null;

			return InternalCreateIterator(xBegin, xEnd, dimIndex);
		}
		protected virtual IXYDataIterator InternalCreateIterator(float xBegin, float xEnd, int dimIndex)
		{
			return new CachedXYDataIterator(this, yValues, xBegin, xEnd);
		}
		/// <summary>
		/// Walks indices beginIndex to endIndex inclusive over the cache's own lists, so a later
		/// UpdateData changes what it reads.
		/// </summary>
		protected class CachedXYDataIterator : IXYDataIterator
		{
			protected CachedXYData data;
			protected FastList<float> yValues;
			protected int beginIndex, endIndex, currentIndex;

			public CachedXYDataIterator(CachedXYData data, FastList<float> yValues, float xBegin, float xEnd)
			{
				this.data = data;
				this.yValues = yValues;
				this.beginIndex = data.FindIndex(xBegin);
				// One point past xEnd is included, capped at the last index: {0,1,2,3} with xEnd
				// 1.5 gives FindIndex 1, endIndex 2.
				this.endIndex = Math.Min(data.xValues.Count - 1, data.FindIndex(xEnd) + 1);
				this.currentIndex = beginIndex;
			}

			#region IXYDataIterator Members

			/// <summary>
			/// FindIndex may return Count for an x past the last sample; IsEob compares only with
			/// endIndex.
			/// </summary>
			public void GotoX(float x)
			{
				currentIndex = data.FindIndex(x);
			}

			public void Next()
			{
				currentIndex++;
			}

			public void Prev()
			{
				currentIndex--;
			}

			public bool IsEob()
			{
				return currentIndex > endIndex;
			}

			public float CurrentX
			{
				get { return data.xValues[currentIndex]; }
			}

			public float CurrentY
			{
				get { return yValues[currentIndex]; }
			}

			#endregion
		}
	}

	/// <summary>
	/// Same caching as the base, plus one color index stored per cached point.
	/// </summary>
	class CachedXYColorData : CachedXYData
	{
		#region data members
		protected FastList<int> colorValues;
		#endregion

		/// <summary>
		/// The base default constructor runs first and allocates the x and y lists.
		/// </summary>
		public CachedXYColorData()
		{
			this.colorValues = new FastList<int>(2048);
		}

		public override void UpdateData(TimeRange range, IChannelData xData, ChannelRef channel)
		{
			if (beginTime != range.Begin)//new timerange, not an extension
			{
				xValues.Clear();
				yValues.Clear();
				colorValues.Clear();
				nextX = 0;
				beginTime = range.Begin;
				endTime = beginTime;
			}
			else if (endTime == range.End)//timerange hasn't changed
				return;

			if (xData == null)
				return;

			float xResolution = channel.LengthResolution;

			TimeRange localRange = new TimeRange(endTime, range.End);
			IChannelDataIterator xIterator = xData.Read(ref localRange);
			if (xIterator == null || localRange.IsEmpty)
				return;

			IChannelData yData = channel.GetData();
			if (yData == null)
				return;

			localRange = new TimeRange(endTime, range.End);
			IChannelDataIterator yIterator = yData.Read(ref localRange);
			if (yIterator == null || localRange.IsEmpty)
				return;

			localRange = new TimeRange(endTime, range.End);
			// Dynamic color data is optional; without it or its iterator, every point gets
			// channel.ColorIndex.
			IChannelData dColorData = channel.GetDynamicColorData();
			IChannelDataIterator colorIterator = (dColorData != null) ? dColorData.Read(ref localRange) : null;
			// Carries forward: once the color iterator is exhausted, the last color read is
			// reused.
			int colorIndex = channel.ColorIndex;

			while (!xIterator.IsEob())
			{
				if (xIterator.CurrentValue >= nextX)
				{
					yIterator.NextX(xIterator.CurrentX);
					if (yIterator.IsEob())
						break;

					xValues.Add(xIterator.CurrentValue);
					yValues.Add(yIterator.CurrentValue);
					if (colorIterator != null)
					{
						colorIterator.NextX(xIterator.CurrentX);
						if(!colorIterator.IsEob())
							colorIndex = (int)colorIterator.CurrentValue;
					}
					// Added for every cached point, so colorValues keeps the same length and
					// indexing as xValues.
					colorValues.Add(colorIndex);
					nextX = (float)Math.Ceiling((xIterator.CurrentValue + xResolution) / xResolution) * xResolution;
				}
				xIterator.NextPoint();
			}			
			endTime = xIterator.CurrentX;
		}

		protected override IXYDataIterator InternalCreateIterator(float xBegin, float xEnd, int dimIndex)
		{
			return new CachedXYColorDataIterator(this, yValues, xBegin, xEnd, colorValues);
		}
		/// <summary>
		/// CurrentColor uses the same currentIndex as CurrentX and CurrentY.
		/// </summary>
		protected class CachedXYColorDataIterator : CachedXYData.CachedXYDataIterator, IXYColorDataIterator
		{
			private FastList<int> colorValues;

			public CachedXYColorDataIterator(CachedXYColorData data, FastList<float> yValues, float xBegin, float xEnd, FastList<int> colorValues)
				:base(data, yValues, xBegin, xEnd)
			{
				this.colorValues = colorValues;
			}

			#region IXYColorDataIterator Members

			public int CurrentColor
			{
				get { return colorValues[currentIndex]; }
			}

			#endregion
		}
	}

}
