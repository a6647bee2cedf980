/*
 * Steps backward through a SampleBuffer from beginIndex down to endIndex. At each step it exposes
 * the pair of samples at curIndex and curIndex minus 1, with their time offsets. Each offset is
 * derived as index times timebase plus the buffer's TimeRefOffset, and curOffset moves together
 * with curIndex.
 */
using System;

namespace qualelia.View.selleTro
{
    class CurvePairIterator
    {
        private SampleBuffer buffer;
        int curIndex, endIndex, timebase;
        Int64 curOffset, beginOffset, endOffset;
        public CurvePairIterator(int beginIndex, int endIndex, SampleBuffer buffer, int timebase) 
        {
            this.buffer = buffer;

            curIndex = beginIndex;
            this.endIndex = endIndex;
            this.timebase = timebase;

            curOffset = beginOffset = (long)beginIndex * timebase + buffer.TimeRefOffset;
            endOffset = (long)endIndex * timebase + buffer.TimeRefOffset;
        }

        public Int64 oFirst { get { return beginOffset; } }
        public Int64 oFrom  { get { return curOffset; } }
        public Int64 oTo { get { return curOffset - timebase; } }
        public Int64 oLast { get { return endOffset; } }
        public float vFrom { get { return buffer[curIndex]; } }
        public float vTo { get { return buffer[curIndex - 1]; } }
        /// <summary>
        /// True while at least one pair remains above endIndex.
        /// </summary>
        public bool HasNext() { return curIndex > endIndex; }
        public void Next() { --curIndex; curOffset -= timebase; }
        public void Skip(Int64 ticksForward) 
        {
            // Skips whole timebases only; for example, timebase 10 and Skip(25) move two samples
            // back and 20 ticks.
            int deltaIndex = (int)(ticksForward / timebase);
            curIndex -= deltaIndex;
            curOffset -= (long)deltaIndex * timebase;
        }

        public int Timebase { get { return timebase; } }

    }
}
