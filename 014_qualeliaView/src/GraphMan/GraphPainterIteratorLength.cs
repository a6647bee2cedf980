/*
 * Feeds a GraphPainter with one channel's points when the graph's x axis is a PlrLengthAxis,
 * reading cached length-based data rather than raw time samples. HardRange, XScaleInvalidBegin,
 * XScaleInvalidEnd and LReference must be set before Init, because Init uses the first three to
 * fetch the cache and build an iterator, and Iterate uses LReference. Iterate then chooses one
 * drawing loop by the iterator's runtime type: text, signal with per-point color, or plain signal.
 * Every x sent to the painter is shifted left by LReference.
 */
using System;

using qualelia.Client.Data;
using qualelia.View.Common;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Gives channel data in given length / time range
    /// </summary>
    class GraphPainterIteratorLength : IGraphPainterIterator
    {
        protected ChannelRef channel;
        protected TimeRange invalidRange;
        protected TimeRange hardRange;

        protected Graph graph;
        protected GraphPainter painter;
        protected bool bDrawSamples;

        protected Int64 xReference;
        /// <summary>
        /// Offset subtracted from every x handed to the painter.
        /// </summary>
        protected double lReference;

        /// <summary>
        /// Bounds of the scale span to iterate. They are narrowed to float when the iterator is
        /// created.
        /// </summary>
        protected double scaleInvalidBegin;
        protected double scaleInvalidEnd;

        protected IXYDataIterator data;


        public GraphPainterIteratorLength(Graph graph, GraphPainter painter)
        {
            this.graph = graph;
            this.painter = painter;
        }

        #region IGraphPainterIterator Members
        /// <summary>
        /// Returns false without building an iterator when the x axis is not a PlrLengthAxis or no
        /// cached data exists for the channel.
        /// </summary>
        public bool Init(ChannelRef channel, int dimIndex)
        {
            this.channel = channel;
            PlrLengthAxis xAxis = graph.xAxis as PlrLengthAxis;
            if (xAxis == null)
                return false;

            // The cache is looked up by channel and HardRange.Begin, so HardRange must be assigned
            // before Init is called.
            CachedXYData cached = xAxis.GetLengthBasedChannelData(channel, HardRange.Begin);
            if (cached == null)
                return false;

            data = cached.CreateIterator((float)XScaleInvalidBegin, (float)XScaleInvalidEnd, dimIndex);

            return true;
        }
        public void Iterate()
        {
            if (data == null)
                return;

            // The type tests run in order and the first match wins, so an iterator that also
            // implemented the color interface would still be drawn as text.
            if (data is IXTextDataIterator)
                IterateTextData();
            else if (data is IXYColorDataIterator)
                IterateSignalDataWithDynamicColor();
            else
                IterateSignalData();
        }
        void IterateSignalData()
        {
            if (data.IsEob())
                return;

            // A digital channel is drawn as steps. When the value changes, the point at the new x
            // is drawn twice, first with the old y and then with the new y, so the edge is
            // vertical instead of sloped. For example, (0,0),(1,0),(2,1) is drawn as
            // (0,0),(2,0),(2,1).
            if (channel.Digital)
            {
                float lastY = data.CurrentY;
                painter.DrawPoint(data.CurrentX-lReference, lastY);
                data.Next();
                while (!data.IsEob())
                {
                    float curY = data.CurrentY;
                    if (curY != lastY)
                    {
                        painter.DrawPoint(data.CurrentX - lReference, lastY);
                        painter.DrawPoint(data.CurrentX - lReference, curY);
                        lastY = curY;
                    }

                    data.Next();
                }
                // The loop leaves the iterator past the end. Stepping back to the final sample
                // extends the step out to the last x even when its value never changed; for
                // (0,0),(5,0) only (0,0) would be drawn otherwise.
                data.Prev(); //draw last point
                if (!data.IsEob())
                    painter.DrawPoint(data.CurrentX - lReference, data.CurrentY);
            }
            else
            {
                // The do-while is entered only after the IsEob check above, so it always starts on
                // a valid point.
                do
                {
                    painter.DrawPoint(data.CurrentX - lReference, data.CurrentY);
                    data.Next();

                } while (!data.IsEob());                
            }
        }

        void IterateSignalDataWithDynamicColor()
        {
            if (data.IsEob())
                return;

            IXYColorDataIterator colData = (IXYColorDataIterator)data;

            int color = colData.CurrentColor;
            painter.SetColor(color);
            if (channel.Digital)
            {
                float lastY = data.CurrentY;
                painter.DrawPoint(data.CurrentX - lReference, lastY);
                data.Next();
                while (!data.IsEob())
                {
                    // On a color change, the current x with the previous y is drawn in the old
                    // color, then drawn again in the new color. This way the new colored run
                    // starts exactly where the old one ended.
                    if (colData.CurrentColor != color)
                    {
                        painter.DrawPoint(data.CurrentX - lReference, lastY); //copy point at right place
                        color = colData.CurrentColor;
                        painter.SetColor(color); //change color
                        painter.DrawPoint(data.CurrentX - lReference, lastY); //add same point with new color
                    }
                    float curY = data.CurrentY;
                    if (curY != lastY)
                    {
                        painter.DrawPoint(data.CurrentX - lReference, lastY);
                        painter.DrawPoint(data.CurrentX - lReference, curY);
                        lastY = curY;
                    }

                    data.Next();
                }
                data.Prev(); //draw last point
                if (!data.IsEob())
                    painter.DrawPoint(data.CurrentX - lReference, data.CurrentY);
            }
            else
            {            
                // list all points in max precision              
                do
                {
                    // Each point is drawn in the current color first. If the color changes at that
                    // point, it is drawn again in the new color, so adjacent runs share the point.
                    painter.DrawPoint(data.CurrentX - lReference, data.CurrentY);
                    if (colData.CurrentColor != color)
                    {
                        color = colData.CurrentColor;
                        painter.SetColor(color);
                        painter.DrawPoint(data.CurrentX - lReference, data.CurrentY);
                    }
                    data.Next();
                } while (!data.IsEob());
            }
        }

        void IterateTextData()
        {
            // This local shadows the field. An empty text iterator simply skips the loop.
            IXTextDataIterator data = this.data as IXTextDataIterator;
            while (!data.IsEob())
            {
                painter.SetColor(data.CurrentColor);
                painter.DrawText(data.CurrentX - lReference, data.CurrentText);
                data.Next();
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

        public double LReference
        {
            get { return lReference; }
            set { lReference = value; }
        }

        public double XScaleInvalidBegin
        {
            get { return scaleInvalidBegin; }
            set { scaleInvalidBegin = value; }
        }

        public double XScaleInvalidEnd
        {
            get { return scaleInvalidEnd; }
            set { scaleInvalidEnd = value; }
        }

        public bool DrawSingleSamples
        {
            get { return bDrawSamples; }
            set { bDrawSamples = value; }
        }

    }
}
