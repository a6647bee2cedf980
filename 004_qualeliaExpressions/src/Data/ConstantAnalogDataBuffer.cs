/*
 * Presents a single double as an endless analog channel. Every position yields the same value, no
 * end of data is ever reported, and no inserter is offered. The iterator's X only tracks what
 * callers set or step, starting at 0.
 */
namespace qualelia.Expressions.Data
{
	/// <summary>
	/// Summary description for ConstantAnalogDataBuffer.
	/// </summary>
    internal class ConstantAnalogDataBuffer : IChannelData
    {
        private int timebase;
        private double constant;
        ConstantAnalogIterator iterator;

        public ConstantAnalogDataBuffer(double cte)
        {
            // The default spacing is 1,000,000,000 ticks until a caller sets xBase.
            timebase = 1000000000;
            constant = cte;
            iterator = new ConstantAnalogIterator(this);
        }

        #region IChannelData Members

        public string Id
        {
            // The Id is the constant's text, and assigning an Id has no effect.
            get { return constant.ToString(); }
            set { }
        }

        public int xBase
        {
            get { return timebase; }
            set { timebase = value; }
        }

        public bool Digital
        {
            get { return false; }
        }

        public TimeRange AvailableTime
        {
            // Availability starts at 0 and extends to long.MaxValue, so any requested time lies
            // inside it.
            get { return new TimeRange(0, long.MaxValue); }
        }

        public IChannelDataIterator CreateIterator(TimeRange range)
        {
            // The range is ignored, and the single iterator built in the constructor is returned
            // each time. All callers therefore share one position, and a GotoX by one caller moves
            // it for the others.
            return iterator;
        }

        public IChannelDataInserter CreateInserter()
        {
            // There is no inserter, so callers must not try to write into a constant.
            return null;
        }

        #endregion

        internal class ConstantAnalogIterator : IChannelDataIterator
        {
            private ConstantAnalogDataBuffer buffer;
            private long currentX;

            public ConstantAnalogIterator(ConstantAnalogDataBuffer buffer)
            {
                this.buffer = buffer;
                currentX = 0;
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
                get { return buffer.constant; }
            }

            public bool CurrentBool
            {
                // The threshold is 0.5: a constant of 0.4 reads as false and 0.5 reads as true.
                get { return buffer.constant >= 0.5; }
            }

            public void GotoX(long x)
            {
                currentX = x;
            }

            public void NextX(long x)
            {
                currentX = x;
            }

            public void Next()
            {
                // Next advances by the timebase, for example from 0 to 1,000,000,000 with the
                // default spacing.
                currentX += xBase;
            }

            public bool IsEob()
            {
                // The iterator never ends, so a loop over it must stop on its own X limit.
                return false;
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

    }
}
