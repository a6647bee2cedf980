/*
 * Feeds a GraphPainter with time-based channel samples for the span the caller marks as invalid,
 * limited to the hard range. Init opens iterators for one of three sources: text data, one
 * dimension of a vector channel, or a plain channel. It can also open an iterator for dynamic
 * color data and, on a Graph2D, for begin and end zone channels. Numeric reads are widened by one
 * timebase on each side so the line reaches past the span's edges. Iterate chooses one loop from
 * the iterators Init obtained, and every x is painted as (x - XReference) / 10.0.
 */
using System;

using qualelia.Client.Data;
using qualelia.View.Common;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Samples in index range, time based
    /// also give samples on at left and one on at right border
    /// transform samples into channel coordinates Begin and Interval
    /// </summary>
    public class GraphPainterIteratorTime : IGraphPainterIterator
    {
        protected IChannelDataIterator rawData;
        protected ITextChannelDataIterator textData;
        protected IChannelDataIterator colorData;

        protected TimeRange invalidRange;
        protected TimeRange hardRange;

        protected Graph graph;
        protected GraphPainter painter;
        protected bool bDrawSamples;

        protected Int64 xReference;

        /// <summary>
        /// Zone iterators are compared against zoneIndex, which holds the dimension index passed to
        /// Init.
        /// </summary>
        protected IChannelDataIterator beginZoneData, endZoneData;
        protected int zoneIndex;


        public GraphPainterIteratorTime(Graph graph, GraphPainter painter)
        {
            this.graph = graph;
            this.painter = painter;
        }

        #region IGraphPainterIterator Members
        /// <summary>
        /// All iterators are cleared first, so a failed Init cannot leave a previous channel's data
        /// to be drawn by Iterate.
        /// </summary>
        public bool Init(ChannelRef channel, int dimIndex)
        {
            rawData = null;
            textData = null;
            colorData = null;
            beginZoneData = null;
            endZoneData = null;
            zoneIndex = dimIndex;

            if (channel.IsText)
            {
                ITextChannelData tData = ((TextChannelRef)channel).GetTextData();
                if (tData == null) return false;
                // For text, the read range is the overlap of the invalid and hard ranges, with no
                // one-sample widening.
                TimeRange range = new TimeRange(Math.Max(invalidRange.Begin, hardRange.Begin),
                                                Math.Min(invalidRange.End, hardRange.End));
                textData = tData.Read(range);

                IChannelData cData = channel.GetDynamicColorData();
                if (cData != null)
                    colorData = cData.Read(ref range);

                // Success depends only on the text iterator; color data is optional.
                return textData != null;
            }
            else
            {
                IChannelData data;
                if (channel is VectorChannelRef)
                    data = ((VectorChannelRef)channel).GetData(dimIndex);
                else
                    data = channel.GetData();

                if (data != null)
                {
                    // reads always one point before and one after invalid range
                    TimeRange realReadRange = new TimeRange(Math.Max(invalidRange.Begin - data.Timebase, hardRange.Begin), 
                                                            Math.Min(invalidRange.End + data.Timebase, hardRange.End));
                    // The read may update realReadRange by reference. An empty result makes Init
                    // fail.
                    rawData = data.Read(ref realReadRange);
                    if (realReadRange.IsEmpty)
                        return false;

                    IChannelData cData = channel.GetDynamicColorData();
                    if (cData != null)
                    {
                        // Color data is widened by its own timebase. An empty read drops color,
                        // and Iterate falls back to the zone or plain loop.
                        realReadRange = new TimeRange(Math.Max(invalidRange.Begin - cData.Timebase, hardRange.Begin),
                                                      Math.Min(invalidRange.End + cData.Timebase, hardRange.End));
                        colorData = cData.Read(ref realReadRange);
                        if (realReadRange.IsEmpty)
                            colorData = null;
                    }

                    // Zone data is read only when the graph is a Graph2D. A missing or empty zone
                    // leaves its iterator null.
                    if (graph is Graph2D)
                    {
                        Graph2D graph2D = (Graph2D)graph;
                        if (graph2D.BeginZone != null)
                        {
                            IChannelData beginData = graph2D.BeginZone.Data;
                            if (beginData != null)
                            {
                                realReadRange = new TimeRange(Math.Max(invalidRange.Begin - beginData.Timebase, hardRange.Begin),
                                                              Math.Min(invalidRange.End + beginData.Timebase, hardRange.End));
                                beginZoneData = beginData.Read(ref realReadRange);
                                if (realReadRange.IsEmpty)
                                    beginZoneData = null;
                            }
                        }
                        if (graph2D.EndZone != null)
                        {
                            IChannelData endData = graph2D.EndZone.Data;
                            if (endData != null)
                            {
                                realReadRange = new TimeRange(Math.Max(invalidRange.Begin - endData.Timebase, hardRange.Begin),
                                                                Math.Min(invalidRange.End + endData.Timebase, hardRange.End));
                                endZoneData = endData.Read(ref realReadRange);
                                if (realReadRange.IsEmpty)
                                    endZoneData = null;
                            }
                        }
                    }
                    // Succeeds once signal data is read, whether or not color or zone data was
                    // found.
                    return true;
                }
            }

            return false;
        }

        public void Iterate()
        {
            if (rawData != null)
            {
                // Dynamic color takes priority, so zones are ignored whenever color data exists.
                if (colorData != null)
                    IterateSignalWithDynamicColor();
                else if ((beginZoneData != null) || (endZoneData != null))
                    IterateSignalWithZones();
                else
                    IterateSignal();
            }
            else if (textData != null)
            {
                if (colorData != null)
                    IterateTextWithDynamicColor();
                else
                    IterateText();
            }
        }
        void IterateSignal()
        {
            // The first x is kept so the optional sample pass can rewind to it with GotoX.
            Int64 start = rawData.CurrentX;

            while (!rawData.IsEob())
            {
                painter.DrawPoint((rawData.CurrentX - xReference) / 10.0, rawData.CurrentValue);
                rawData.NextPoint();
            }

            // redo series but now only samples 
            if (bDrawSamples)
            {
                rawData.GotoX(start);
                while (!rawData.IsEob())
                {
                    painter.DrawSample((rawData.CurrentX - xReference) / 10.0, rawData.CurrentValue);
                    rawData.Next();
                }
            }
        }

        void IterateSignalWithZones()
        {
            // The signal's first x is used to align both zone iterators, since their data may
            // start before or after the signal's range.
            Int64 start = rawData.CurrentX;

            //b and e zone arrays can be smaller than or slightly bigger than timerange
            if (beginZoneData != null)
                beginZoneData.GotoX(start);
            if (endZoneData != null)
                endZoneData.GotoX(start);

            while (!rawData.IsEob())
            {
                double rawValue = rawData.CurrentValue;

                if (beginZoneData != null)
                {
                    // Advances the begin-zone iterator to the current signal x. Past its end, the
                    // zone test is skipped and the value is kept.
                    beginZoneData.NextX(rawData.CurrentX);
                    // A zone value above zoneIndex turns this point into NaN. For example, with
                    // zoneIndex 3 and a begin value of 5, NaN is sent to the painter.
                    if (!beginZoneData.IsEob() && zoneIndex < beginZoneData.CurrentValue)
                        rawValue = double.NaN;
                }

                if (endZoneData != null)
                {
                    endZoneData.NextX(rawData.CurrentX);
                    // Likewise, a value below zoneIndex in the end zone gives NaN. Only indices
                    // between the begin and end values keep their data.
                    if (!endZoneData.IsEob() && zoneIndex > endZoneData.CurrentValue)
                        rawValue = double.NaN;
                }

                painter.DrawPoint((rawData.CurrentX - xReference) / 10.0, rawValue);
                rawData.NextPoint(); 
            }
        }
        void IterateSignalWithDynamicColor()
        {
            Int64 start = rawData.CurrentX;

            // The color iterator supplies the starting color. nextCol holds the x where the
            // pending color takes effect.
            int color = (int)colorData.CurrentValue;
            painter.SetColor(color);

            Int64 nextCol = colorData.CurrentX;

            while (!rawData.IsEob())
            {
                // Handles every pending color change at or before the current sample. The current
                // value is drawn at the change x in the old color, then again after switching
                // color, so the two runs join.
                while (nextCol <= rawData.CurrentX)
                {
                    // A change less than one timebase before the sample is moved onto the sample's
                    // x. For example, with timebase 10, a change at 115 reached at sample 120 (115
                    // > 110) is drawn at 120.
                    if (nextCol > rawData.CurrentX - rawData.Timebase)
                        nextCol = rawData.CurrentX;
                    painter.DrawPoint((nextCol - xReference) / 10.0, rawData.CurrentValue);

                    //change color
                    painter.SetColor(color);
                    painter.DrawPoint((nextCol - xReference) / 10.0, rawData.CurrentValue); //add same point with new color

                    //change next point to change color
                    colorData.NextPoint();
                    // Searches ahead for the next color value that differs from the current one,
                    // recording its x and value. If none is found, nextCol stays at Int64.MaxValue
                    // and no further changes occur.
                    nextCol = Int64.MaxValue;
                    while (!colorData.IsEob() )
                    {
                        if ((int)colorData.CurrentValue != color)
                        {
                             nextCol = colorData.CurrentX;
                             color = (int)colorData.CurrentValue;
                             break;
                        }
                        else
                            colorData.NextPoint();
                    }
                }

                //write out
                painter.DrawPoint((rawData.CurrentX - xReference) / 10.0, rawData.CurrentValue);
                rawData.NextPoint(); 
            }    
            
            // redo series but now only samples 
            if (bDrawSamples)
            {
                // The second pass rewinds both iterators and colors each sample by the color value
                // at its x. After the color data ends, the last color is kept.
                rawData.GotoX(start);
                colorData.GotoX(start);

                while (!rawData.IsEob())
                {
                    colorData.NextX(rawData.CurrentX);
                    if (!colorData.IsEob())
                        painter.SetColor((int)colorData.CurrentValue);

                    painter.DrawSample((rawData.CurrentX - xReference) / 10.0, rawData.CurrentValue);
                    rawData.Next();
                }
            }
        }
        void IterateText()
        {
            while (!textData.IsEob())
            {
                painter.DrawText((textData.CurrentX - xReference) / 10.0, textData.CurrentValue);
                textData.Next();
            }
        }

        void IterateTextWithDynamicColor()
        {
            while (!textData.IsEob())
            {
                // Each text item takes the color found at its x. Once color data runs out, the
                // last color set stays in effect.
                colorData.NextX(textData.CurrentX);
                if (!colorData.IsEob())
                    painter.SetColor((int)colorData.CurrentValue);

                painter.DrawText((textData.CurrentX - xReference) / 10.0, textData.CurrentValue);
                textData.Next();
            }
        }
        #endregion

        public TimeRange InvalidRange
        {
            get { return invalidRange; }
            set { invalidRange = value; }
        }

        public TimeRange HardRange
        {
            get { return hardRange; }
            set { hardRange = value; }
        }

        public long XReference
        {
            get { return xReference; }
            set { xReference = value; }
        }

        public bool DrawSingleSamples
        {
            get { return bDrawSamples; }
            set { bDrawSamples = value; }
        }
    }
}
