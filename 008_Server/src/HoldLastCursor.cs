/*
 * An ArrayCursor whose Append fills the gaps between timestamped samples by repeating the last
 * value seen, so the buffer stays on its slot grid. A final append at TimeBounds.End minus
 * holdTimebase pads the rest of the buffer up to count.
 */
using qualelia;

internal class HoldLastCursor : ArrayCursor
{
	public HoldLastCursor(float value, int timebase, IChannelIterator source) : base(value, source)
	{
		this.holdTimebase = timebase;
		this.lastValue = 0f;
	}

	public override void Append(long time, float value)
	{
		long slotTime = 0L;
		int slot = this.index;
		// The time the next unwritten slot stands for.
		slotTime = timebase * (long)slot + this.start;
		if (time == slotTime)
		{
			this.values[slot] = value;
			this.index++;
		}
		else
		{
			// Example: start 0, timebase 10, index 2 with Append(50, 7). Slots 2 to 4 get the
			// previous value, then slot 5 gets 7. A time between slots, such as 45, fills up to
			// slot 4 and writes nothing for 45 itself. A time before the slot writes nothing.
			if (time > slotTime)
			{
				float[] array = this.values;
				for (;;)
				{
					array[this.index] = this.lastValue;
					this.index++;
					slotTime += timebase;
					if (time <= slotTime)
					{
						break;
					}
				}
			}
			if (time == slotTime)
			{
				this.values[this.index] = value;
				this.index++;
			}
		}
		// lastValue starts at 0, not at the initial value passed to the constructor, so gaps
		// before the first sample are filled with 0.
		this.lastValue = value;
		// Padding triggers only on this exact time, so it depends on the caller appending at that
		// instant.
		if (time == TimeBounds.End - this.holdTimebase && this.index < this.count)
		{
			float[] array = this.values;
			do
			{
				array[this.index] = this.lastValue;
				this.index++;
			}
			while (this.index < this.count);
		}
	}

	private int holdTimebase;

	private float lastValue;
}
