/*
 * Stores bool samples at fixed xBase spacing from a start offset. Initialize sizes the store for a
 * time range, Add fills it in order, and a nested iterator reads it by index. Doubles are
 * converted on insertion, with 0.5 or more becoming true. Reads as double return 1 or 0.
 */
using System;

namespace qualelia.Expressions.Data
{
	/// <summary>
	/// This class represents a digital expression result. <seealso cref="IExpressionItem(TimeRange, ArrayList)"/>
	/// </summary>
	public class DigitalDataBuffer: DataBuffer,IChannelDataInserter
	{
		#region fields
		/// <summary>
		/// The buffer to store the value.
		/// </summary>
		protected bool[] buffer;

		/// <summary>
		/// The actual length.
		/// </summary>
		protected int actLength;
		#endregion

		/// <summary>
		/// Creates an empty DigitalDataBuffer for calculations.
		/// </summary>
		public DigitalDataBuffer(string id,int xBase) : base(id,xBase)
		{
			buffer=new bool[0];
			actLength=0;
		}

		public override void Initialize(TimeRange range)
		{
			int len;
			TimeSpan ts= range.Range;
			// The length is rounded up: a 7-tick range at xBase 2 gives 3 with remainder 1, so len
			// becomes 4.
			len=(int)(ts.Ticks / _xBase);
			if (range.Range.Ticks % _xBase != 0)
				len++;
			// The array is kept unless it is too small or less than half used. For example, len
			// 100 allocates 120, and a later len 59 reallocates to 70.
			if(len>buffer.Length || len<buffer.Length/2)
			{
				buffer=new bool[(int)(len*1.2)];
			}
			// Writes and IsEob are bounded by actLength, not by the array's spare capacity.
			actLength=len;

			base.Initialize(range);
		}

		public override bool Digital
		{
			get { return true; }
		}

		public override IChannelDataIterator CreateIterator(TimeRange range)
		{
			return new DigitalIterator(this);
		}

		public override IChannelDataInserter CreateInserter()
		{
			return this;
		}

		/// <returns>The X position for the next filling.</returns>
		public long NextX
		{
			// For example, offset 500, xBase 20 and two values added give 540.
			get{return xOffset+(long)nextIndex*_xBase;}
		}

        public void Add(double val)
        {
            if (nextIndex >= actLength)
            {
                throw new ArgumentOutOfRangeException("nextIndex", "Buffer overrun!");
            }
            // For example, 0.49 is stored as false and 0.5 as true.
            buffer[nextIndex++] = (val >= 0.5);
        }

        public void Add(bool val)
		{
			// This throws once the planned length is full, even if the array has spare room.
			if(nextIndex>=actLength)
			{
				throw new ArgumentOutOfRangeException("nextIndex","Buffer overrun!");
			}
			buffer[nextIndex++]=val;
		}

		#region DigitalIterator
		internal class DigitalIterator: IChannelDataIterator
		{
			private DigitalDataBuffer buffer;
			private int currentIndex;
			public DigitalIterator(DigitalDataBuffer buffer)
			{
				this.buffer = buffer;
				this.currentIndex = 0;
			}

			#region IChannelDataIterator Members

			public int xBase
			{
				get { return buffer.xBase; }
			}

			public long CurrentX
			{
				get { return buffer.xOffset+(long)currentIndex*buffer.xBase; }
			}

			public double CurrentDouble
			{
                get { return buffer.buffer[currentIndex]?1:0; }
			}

			public bool CurrentBool
			{
                get { return buffer.buffer[currentIndex]; }
			}

			public void GotoX(long x)
			{
				// The division truncates toward zero, and an x before the offset is clamped to 0.
				// An x past the end gives an index at or beyond actLength, so IsEob becomes true.
				currentIndex=(int)((x-buffer.xOffset)/xBase);
				if(currentIndex<0)
					currentIndex=0;
			}

			public void NextX(long x)
			{
				// An x exactly one step ahead advances the index. Any other x seeks by division.
				if(CurrentX+xBase==x)
					currentIndex++;
				else
					GotoX(x);
			}

			public void Next()
			{
				currentIndex++;
			}

			public bool IsEob()
			{
				// The end is checked against the planned length, not against the number of values
				// added.
				return currentIndex>=buffer.actLength;
			}

			public DataType NativeDataType
			{
				get	{return DataType.Digital;}
			}

			#endregion
		}
		#endregion

	}
}
