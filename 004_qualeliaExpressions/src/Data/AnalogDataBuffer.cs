/*
 * Holds a fixed-length series of double samples spaced xBase ticks apart from a start offset.
 * Initialize sizes the series for a time range, Add fills it in order, and a nested index-based
 * iterator reads it back. The buffer is its own inserter, and every iterator reads the same array
 * and offset, so a later Initialize and refill is seen by iterators already handed out. Booleans
 * are stored as 1 or 0, and any value of 0.5 or more reads back as true.
 */
namespace qualelia.Expressions.Data
{
	using System;

    public class AnalogDataBuffer : DataBuffer, IChannelDataInserter
    {
        protected double[] buffer;
        protected int actLength;

        /// <summary>
        /// Creates an empty AnalogDataBuffer for calculations.
        /// </summary>
        public AnalogDataBuffer(string id, int xBase) : base(id, xBase)
        {
            buffer = new double[0];
            actLength = 0;
        }

        public override void Initialize(TimeRange range)
        {
            int len;
            TimeSpan ts = range.Range;
            // The length is the range divided by xBase, rounded up: 10,000 ticks at xBase 3,000
            // gives 3 with remainder 1,000, so len becomes 4.
            len = (int)(ts.Ticks / _xBase);
            if (range.Range.Ticks % _xBase != 0)
                len++;
            // The array is kept unless it is too small or less than half used, and a new one gets
            // 20% spare. For example, len 100 allocates 120; a later len 110 or 70 reuses it,
            // while len 59 (below 60) allocates 70.
            if (len > buffer.Length || len < buffer.Length / 2)
            {
                buffer = new double[(int)(len * 1.2)];
            }
            // Writes and iteration are bounded by actLength, not by the array length, so the spare
            // capacity is never exposed.
            actLength = len;

            base.Initialize(range);
        }

        public override bool Digital
        {
            get { return false; }
        }

        public override IChannelDataIterator CreateIterator(TimeRange range)
        {
            return new AnalogIterator(this);
        }

        public override IChannelDataInserter CreateInserter()
        {
            return this;
        }

        /// <returns>The X position for the next filling.</returns>
        public long NextX
        {
            // For example, offset 1,000, xBase 10 and three values already added give 1,030.
            get { return xOffset + (long)nextIndex * _xBase; }
        }

        public void Add(double val)
        {
            // This throws once actLength values have been written, even though the array may still
            // have spare room.
            if (nextIndex >= actLength)
            {
                throw new ArgumentOutOfRangeException("nextIndex", "Buffer overrun!");
            }
            buffer[nextIndex++] = val;
        }

        public void Add(bool val)
        {
            if (nextIndex >= actLength)
            {
                throw new ArgumentOutOfRangeException("nextIndex", "Buffer overrun!");
            }
            buffer[nextIndex++] = val ? 1 : 0;
        }

        public double LastValue
        {
            // This is the most recent Add. Before any Add, nextIndex is 0, so the index is -1 and
            // the array access throws.
            get { return buffer[nextIndex - 1]; }
        }

        #region AnalogIterator

        internal class AnalogIterator : IChannelDataIterator
        {
            private AnalogDataBuffer buffer;
            private int currentIndex;

            public AnalogIterator(AnalogDataBuffer buffer)
            {
                this.buffer = buffer;
                currentIndex = 0;
            }

            #region IChannelDataIterator Members

            public int xBase
            {
                get { return buffer.xBase; }
            }

            public long CurrentX
            {
                get { return buffer.xOffset + (long)currentIndex * buffer.xBase; }
            }

            public double CurrentDouble
            {
                get { return buffer.buffer[currentIndex]; }
            }

            public bool CurrentBool
            {
                get { return buffer.buffer[currentIndex] >= 0.5f; }
            }

            public void GotoX(long x)
            {
                // The division truncates: with offset 1,000 and xBase 10, x = 1,035 gives index 3.
                // Any x before the offset is clamped to the first sample.
                currentIndex = (int)((x - buffer.xOffset) / xBase);
                if (currentIndex < 0)
                    currentIndex = 0;
            }

            public void NextX(long x)
            {
                // When x is exactly the next sample's position, this steps one index. Otherwise it
                // seeks by division.
                if (CurrentX + xBase == x)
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
                // The end is measured against the length planned by Initialize, not against how
                // many values have been added.
                return currentIndex >= buffer.actLength;
            }


            public DataType NativeDataType
            {
                get
                {
                    return DataType.Analog;
                }
            }

            #endregion

        }
        #endregion

    }

}
