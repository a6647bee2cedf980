/*
 * Keeps the min and max of each interval received within a sliding time window and reports their
 * averages and extremes. Before appending, Add drops entries older than the window measured back
 * from the new time, so the three parallel lists stay equal in length and in arrival order. The
 * getters return -10 and 10 when nothing is held.
 */
namespace qualelia.View.selleTro
{
	using System.Collections.Generic;

	class SlidingCalculator
	{
		/// <summary>
		/// Window length at 10,000 timeRef units per millisecond, so 500 ms gives 5,000,000;
		/// windows under 100 ms are raised to 100.
		/// </summary>
		long tSlide;

		//data
		List<long> timeBuf; //time[i]: start of interval
		List<float> minBuf; //min[i] : min over interval i
		List<float> maxBuf; //max[i] : max over interval i


		public SlidingCalculator(int ms)
		{
			if (ms < 100)
				ms = 100;

			tSlide = ms * 10000L;

			// Initial capacity is one slot per 50 ms, for example 10 for 500 ms.
			minBuf = new List<float>(ms / 50);
			maxBuf = new List<float>(ms / 50);
			timeBuf = new List<long>(ms / 50);
		}


		public void Add(float min, float max, long timeRef)
		{
			// Intervals whose min equals their max are ignored and do not move the window.
			if (min == max)
				return;

			// Finds the first entry at or after timeRef − tSlide and removes everything before it,
			// or every entry if none qualifies; this pruning assumes times arrive in nondecreasing
			// order.
			int i = timeBuf.FindIndex(
				delegate(long t)
			{ return t >= (timeRef - tSlide); }
			);
			if (i < 0)
				i = timeBuf.Count;
			if (i > 0)
			{
				timeBuf.RemoveRange(0, i);
				minBuf.RemoveRange(0, i);
				maxBuf.RemoveRange(0, i);
			}
			minBuf.Add(min);
			maxBuf.Add(max);
			timeBuf.Add(timeRef);
		}

		public float MinAvg
		{
			get
			{
				if (minBuf.Count == 0)
					return -10;

				float res = 0;
				foreach (float f in minBuf)
					res += f;
				return res / minBuf.Count;
			}
		}
		public float MinMin
		{
			get
			{
				if (minBuf.Count == 0)
					return -10;

				float res = minBuf[0];
				foreach (float f in minBuf)
				{
					if (f < res)
						res = f;
				}
				return res;
			}
		}
		public float MaxAvg
		{
			get
			{
				if (maxBuf.Count == 0)
					return 10;

				float res = 0;
				foreach (float f in maxBuf)
					res += f;
				return res / minBuf.Count;
			}
		}
		public float MaxMax
		{
			get
			{
				if (maxBuf.Count == 0)
					return 10;

				float res = maxBuf[0];
				foreach (float f in maxBuf)
				{
					if (f > res)
						res = f;
				}
				return res;
			}
		}
	}
}
