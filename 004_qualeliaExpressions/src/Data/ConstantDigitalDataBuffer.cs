/*
 * Presents a single bool as an endless digital channel. It has a default timebase, no inserter and
 * one shared iterator that repeats the value at every position and reports it as 1 or 0 when read
 * as a double.
 */
namespace qualelia.Expressions.Data
{
	/// <summary>
	/// The internal representation a constant digital expression.
	/// </summary>
	internal class ConstantDigitalDataBuffer: IChannelData
	{
		private int timebase;
		private bool constant;
		ConstantDigitalIterator iterator;

		public ConstantDigitalDataBuffer(bool cte)
		{
			// The default spacing is 1,000,000,000 ticks until xBase is set.
			timebase=1000000000;
			constant=cte;
			iterator=new ConstantDigitalIterator(this);
		}

		#region IChannelData Members

		public string Id
		{
			// The Id is bool.ToString of the constant, and the setter ignores its value.
			get { return constant.ToString(); }
			set {}
		}

		public int xBase
		{
			get { return timebase; }
			set { timebase=value; }
		}

		public bool Digital
		{
			get	{return true; }
		}

        public TimeRange AvailableTime
        {
            get
            {
                return new TimeRange(0, long.MaxValue);
            }
        }

		public IChannelDataIterator CreateIterator(TimeRange range)
		{
			// The range is ignored, and every caller gets the same iterator and shares its
			// position.
			return iterator;
		}

		public IChannelDataInserter CreateInserter()
		{
			// There is no inserter, so a constant cannot be written to.
			return null;
		}
		#endregion

		internal class ConstantDigitalIterator: IChannelDataIterator
		{
			private ConstantDigitalDataBuffer buffer;
			private long currentX;

			public ConstantDigitalIterator(ConstantDigitalDataBuffer buffer)
			{
				this.buffer=buffer;
				currentX=0;
			}

			#region IChannelDataIterator Members

			public int xBase
			{
				get { return buffer.xBase; }
			}

			public long CurrentX
			{
				get { return currentX; }
			}

			public double CurrentDouble
			{
				// True reads as 1 and false reads as 0.
				get { return buffer.constant?1:0; }
			}

			public bool CurrentBool
			{
				get { return buffer.constant; }
			}

			public void GotoX(long x)
			{
				currentX=x;
			}

			public void NextX(long x)
			{
				currentX=x;
			}

			public void Next()
			{
				currentX+=xBase;
			}

			public bool IsEob()
			{
				// The iterator never ends, so callers must bound their loops by X.
				return false;
			}


			public DataType NativeDataType
			{
				get {return DataType.Digital;}
			}
			#endregion
		}

	}
}
