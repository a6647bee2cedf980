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
		long num = 0L;
		int num2 = this.index;
		num = (long)this.timebase * (long)num2 + this.start;
		if (time == num)
		{
			this.values[num2] = value;
			this.index++;
		}
		else
		{
			if (time > num)
			{
				float[] array = this.values;
				for (;;)
				{
					array[this.index] = this.lastValue;
					this.index++;
					num += (long)this.timebase;
					if (time <= num)
					{
						break;
					}
				}
			}
			if (time == num)
			{
				this.values[this.index] = value;
				this.index++;
			}
		}
		this.lastValue = value;
		long num3 = (long)this.holdTimebase;
		if (time == TimeBounds.End - num3 && this.index < this.count)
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
