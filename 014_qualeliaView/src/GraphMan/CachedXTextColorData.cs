/*
 * Caches one x position, text and color for each entry of a text channel, with the x values taken
 * from a separate x channel. UpdateData extends three parallel lists from the cached end time up
 * to the requested end, and starts over whenever the range begin changes. CreateIterator hands
 * these same lists to a nested iterator, which reads them at the base iterator's current index.
 * All three lists must therefore always grow together.
 */
using qualelia.Utility;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    internal class CachedXTextColorData : CachedXYData
    {
        protected FastList<string> textValues;
        protected FastList<int> colorValues;

        public CachedXTextColorData() : base(16, 0)
        {
            textValues = new FastList<string>(16);
            colorValues = new FastList<int>(16);
        }

        public override void UpdateData(TimeRange range, IChannelData xData, ChannelRef channel)
        {
            // A new begin time invalidates everything, so the lists are cleared and reading
            // restarts at the begin time.
            if (beginTime != range.Begin)
            {
                xValues.Clear();
                textValues.Clear();
                colorValues.Clear();
                beginTime = range.Begin;
                endTime = beginTime;
            }
            else
            { //nothing changed, no need to update
                if (endTime == range.End)
                    return;
            }

            if (xData == null) return;

            //read new x-data from chart recorder
            TimeRange dataRange = new TimeRange(endTime, range.End);
            // Read may narrow dataRange. If it is null or empty, endTime is left unchanged, so the
            // next call retries the same span.
            IChannelDataIterator xIt = xData.Read(ref dataRange);
            if (xIt == null || dataRange.IsEmpty) //no new data
                return;

            TextChannelRef textChannel = channel as TextChannelRef;
            ITextChannelData channelData = textChannel.GetTextData();
            if (channelData == null) return;

            dataRange = new TimeRange(endTime, range.End);
            ITextChannelDataIterator yIt = channelData.Read(dataRange);
            if (yIt == null) return;

            //read optional color
            dataRange = new TimeRange(endTime, range.End);
            IChannelData colorData = channel.GetDynamicColorData();
            IChannelDataIterator colorIt = colorData?.Read(ref dataRange);
            // The channel color is the fallback. Each dynamic color found replaces it, and later
            // entries keep that value when the color data has run out.
            int defaultColor = channel.ColorIndex;

            while (!yIt.IsEob())
            {
                // An entry stamped before the x iterator's current time adds no point.
                if (yIt.CurrentX >= xIt.CurrentX)
                {
                    // Positions the x data one timebase before the text entry's time.
                    xIt.NextX(yIt.CurrentX - xIt.Timebase);
                    if (xIt.IsEob())
                    {
                        // Saving the entry's own time makes the next update reread this entry
                        // instead of dropping it.
                        endTime = yIt.CurrentX; //continue from this text entry on next update
                        return;
                    }
                    float xOld = xIt.CurrentValue;
                    float x = xOld;
                    // Moves on to the first x value that is larger than the value at the start, or
                    // to a NaN. Example: values 3.0, 3.0, 3.5 give 3.5.
                    do
                    {
                        xIt.NextPoint();
                        if (xIt.IsEob())
                        {
                            endTime = yIt.CurrentX; //continue from this text entry on next update
                            return;
                        }
                        x = xIt.CurrentValue;
                    } while (!float.IsNaN(x) && x <= xOld);
                    
                    xValues.Add(x);
                    textValues.Add(yIt.CurrentValue);

                    if (colorIt != null)
                    {
                        // The color is sampled at the time of the chosen x point, not at the time
                        // of the text entry.
                        colorIt.NextX(xIt.CurrentX);
                        if (!colorIt.IsEob())
                            defaultColor = (int)colorIt.CurrentValue;
                    }
                    colorValues.Add(defaultColor);
                }

                yIt.Next();
            }

            endTime = range.End;
        }

        public override IXYDataIterator CreateIterator(float xBegin, float xEnd, int dimIndex)
        {
            //time-text charts have no y data
            if (xValues.Count == 0) return null;

            // The iterator gets the cached lists themselves, not copies. dimIndex is not used.
            return new CachedXTextColorDataIterator(this, textValues, colorValues, xBegin, xEnd);
        }

        protected class CachedXTextColorDataIterator : CachedXYDataIterator, IXTextDataIterator, IXYColorDataIterator
        {
            private FastList<string> textValues;
            private FastList<int> colorValues;

            public CachedXTextColorDataIterator(CachedXTextColorData data, FastList<string> textValues, FastList<int> colorValues, float xBegin, float xEnd)
                : base(data, null, xBegin, xEnd)
            {
                this.textValues = textValues;
                this.colorValues = colorValues;
            }

            #region IXTextDataIterator Members

            public string CurrentText
            {
                // currentIndex comes from the base iterator and walks xValues, which has the same
                // length as this list.
                get { return textValues[currentIndex]; }
            }

            #endregion

            #region IXYColorDataIterator Members

            public int CurrentColor
            {
                get { return colorValues[currentIndex]; }
            }

            #endregion
        }
    }
}
