/*
 * Caches, for a vector channel, one x value and one y value per component at each kept point. The
 * value lists are parallel, and component 0 reuses the base yValues list. UpdateData appends from
 * the cached end time and restarts when the range begin changes. It skips x values closer than the
 * channel's length resolution, and can limit each point to the components between the graph's
 * begin and end zones, filling the rest with NaN. InternalCreateIterator pairs the shared x list
 * with one component's list.
 */
using System;
using qualelia.Utility;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    internal class CachedXYVectorData : CachedXYData
    {
        protected FastList<float>[] yVectorValues;

        public CachedXYVectorData(int dimension)
        {
            // A dimension below 1 is raised to 1, so component 0 always exists.
            if (dimension < 1) dimension = 1;
            yVectorValues = new FastList<float>[dimension];
            // Component 0 shares the base list, so base code that reads yValues sees the first
            // component.
            yVectorValues[0] = yValues;
            for (int i = 1; i < yVectorValues.Length; i++)
                yVectorValues[i] = new FastList<float>(2048);
        }

        public int Dimension { get { return yVectorValues.Length; } }

        public override void UpdateData(TimeRange range, IChannelData xData, ChannelRef channel)
        {
            if (beginTime != range.Begin)
            {
                xValues.Clear();
                foreach (FastList<float> list in yVectorValues)
                    list.Clear();
                beginTime = range.Begin;
                endTime = beginTime;
                // Resetting nextX lets the first x value of the new range be kept.
                nextX = 0;
            }
            else
            { //nothing changed, no need to update
                if (endTime == range.End)
                    return;
            }

            if (xData == null) return;

            // Sets the minimum spacing, in x units, between kept points; nextX is worked out from
            // it.
            float extensionResolution = channel.LengthResolution;

            //read new x-data from chart recorder
            TimeRange dataRange = new TimeRange(endTime, range.End);
            IChannelDataIterator xIt = xData.Read(ref dataRange);
            if (xIt == null || dataRange.IsEmpty) //no new data
                return;

            VectorChannelRef vectorChannel = channel as VectorChannelRef;
            IChannelDataIterator[] yIts = new IChannelDataIterator[this.yVectorValues.Length];
            for (int i = 0; i < this.yVectorValues.Length; i++)
            {
                IChannelData yData = vectorChannel.GetData(i);
                if (yData != null)
                {
                    dataRange = new TimeRange(endTime, range.End);
                    IChannelDataIterator yIt = yData.Read(ref dataRange);
                    // A component with no data, or with an empty range, keeps a null iterator and
                    // gets NaN values.
                    if (yIt != null && !dataRange.IsEmpty)
                        yIts[i] = yIt;
                }
            }
            
            //and optional begin and end-zone extensions
            IChannelDataIterator beginIt = null;
            IChannelDataIterator endIt = null;
            if (channel.yAxis != null)
            {
                // The begin and end zones give, for each time, the first and last component index
                // that holds data.
                Graph2D g2d = channel.yAxis.graph as Graph2D;

                if (g2d.BeginZone != null && g2d.BeginZone.Data != null)
                {
                    dataRange = new TimeRange(endTime, range.End);
                    beginIt = g2d.BeginZone.Data.Read(ref dataRange);
                    if (dataRange.IsEmpty) //no new data
                        beginIt = null;
                }

                if (g2d.EndZone != null && g2d.EndZone.Data != null)
                {
                    dataRange = new TimeRange(endTime, range.End);
                    endIt = g2d.EndZone.Data.Read(ref dataRange);
                    if (dataRange.IsEmpty) //no new data
                        endIt = null;
                }
            }

            while (!xIt.IsEob())
            {
                if (xIt.CurrentValue >= nextX)
                {
                    int begin = 0;
                    if (beginIt != null)
                    {
                        beginIt.NextX(xIt.CurrentX);
                        if (!beginIt.IsEob())
                        {
                            // The zone value is clamped to 0..Dimension.
                            begin = Math.Min(yVectorValues.Length, Math.Max(0, (int)beginIt.CurrentValue));
                        }
                    }

                    int end = yVectorValues.Length;
                    if (endIt != null)
                    {
                        endIt.NextX(xIt.CurrentX);
                        if (!endIt.IsEob())
                        {
                            // Adding 1 makes the end zone value inclusive. Example: Dimension 10,
                            // begin 2, end value 5 give end 6, so components 2 to 5 get data and
                            // the others get NaN.
                            end = Math.Min(yVectorValues.Length, Math.Max(0, (int)endIt.CurrentValue + 1));
                        }
                    }

                    // Any component running out returns before a value is added, so every list
                    // keeps the same length as xValues. endTime is set to this x time, so the
                    // point is retried on the next update.
                    for (int i = begin; i < end; i++) //advance all components before adding any value
                    {
                        IChannelDataIterator yIt = yIts[i];
                        if (yIt != null)
                        {
                            yIt.NextX(xIt.CurrentX);
                            if (yIt.IsEob())
                            {
                                endTime = xIt.CurrentX;
                                return;
                            }
                        }
                    }

                    for (int i = 0; i < begin; i++) //add space for extensions with NaN
                        yVectorValues[i].Add(float.NaN);
                    // Starting at Max(begin, end) gives each component exactly one entry, even
                    // when end is less than begin.
                    for (int i = Math.Max(begin, end); i < yVectorValues.Length; i++) //add space for extensions with NaN
                        yVectorValues[i].Add(float.NaN);

                    for (int i = begin; i < end; i++)
                    {
                        IChannelDataIterator yIt = yIts[i];
                        if (yIt == null)
                        {
                            yVectorValues[i].Add(float.NaN);
                        }
                        else
                        {
                            yVectorValues[i].Add(yIt.CurrentValue);
                        }
                    }
                    xValues.Add(xIt.CurrentValue);

                    // Moves the threshold to a multiple of the resolution at least one step past
                    // x. Example: resolution 0.5 and x 1.2 give ceil(3.4) = 4, so nextX is 2.0; x
                    // 1.0 gives 1.5.
                    nextX = (float)Math.Ceiling((xIt.CurrentValue + extensionResolution) / extensionResolution) * extensionResolution;
                }

                xIt.NextPoint();
            }
            // The next update resumes from the time where the x iterator stopped.
            endTime = xIt.CurrentX;
        }

        protected override IXYDataIterator InternalCreateIterator(float xBegin, float xEnd, int dimIndex)
        {
            if (dimIndex >= yVectorValues.Length) return null;

            return new CachedXYDataIterator(this, yVectorValues[dimIndex], xBegin, xEnd);
        }
    }
}
