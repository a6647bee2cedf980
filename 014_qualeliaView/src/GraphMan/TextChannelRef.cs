/*
 * Represents a channel of strings in the graph view. It reports itself as text and digital,
 * supports no per-value lookup, and shows only its name in the legend. Turning realtime off clones
 * the text data once, and GetTextData returns that snapshot until realtime is turned back on. Its
 * value range is fixed rather than taken from data. Dropping it onto a 2D graph puts it on that
 * graph's first Y axis. Other drops use the base behaviour unless a manager is found that is not
 * in PlrMode.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;


namespace qualelia.View.GraphMan
{
    /// <summary>
    /// TextChannelRef describes a reference to a text channel (a channel with strings)
    /// </summary>
    public class TextChannelRef : ChannelRef
    {
        /// <summary>
        /// Snapshot set by SetRealTime(false). While null, readers get live data from the channel
        /// info.
        /// </summary>
        qualelia.Client.Data.ITextChannelData clonedTextData;
        internal TextChannelRef(string id, qualelia.Client.Data.IChannelInfo info, qualelia.Client.View.IViewHost viewHost):
            base(id, info, viewHost)
        {
        }

        public override bool IsText
        {
            get
            {
                return true;
            }
        }

        public override bool Digital
        {
            get
            {
                return true;
            }
        }

        public override bool GetValueIsSupported
        {
            get
            {
                return false;
            }
        }

        public override string GetLegendText(float value, bool bShowValue)
        {
            return Name;
        }

        public qualelia.Client.Data.ITextChannelData GetTextData()
        {
            qualelia.Client.Data.ITextChannelInfo textInfo = channelInfo as qualelia.Client.Data.ITextChannelInfo;
            if (textInfo == null)
                return null;
            // With no snapshot, the live text data is fetched on every call.
            if (clonedTextData == null)
                return textInfo.GetTextData();
            return clonedTextData;

        }

        public override void SetRealTime(bool bRealtime)
        {
            qualelia.Client.Data.ITextChannelInfo textInfo = channelInfo as qualelia.Client.Data.ITextChannelInfo;
            if (textInfo == null)
                return;

            // A snapshot is cloned only when none exists, so repeated non-realtime calls keep the
            // first one.
            if (bRealtime)
                clonedTextData = null;
            else
                if (clonedTextData == null)
                    clonedTextData = textInfo.CloneTextData();
        }

        public override PointF GetMinMax(qualelia.Client.Data.TimeRange range, bool bAddMargin, out bool dataAv)
        {
            // The range is always 0..100 whatever the time range, and dataAv is always false.
            dataAv = false;
            PointF res = new PointF(0, 100);
            if (bAddMargin)
            {
                // The margin is 1% of the span: a width of 1 gives -1..101.
                double width = (res.Y - res.X) / 100.0f;
                if (width < 1e17)
                {
                    res.X -= (float)width;
                    res.Y += (float)width;
                }
            }
            return res;
        }

        protected override void OnInternalDrop(object dropOver, int position, Point dropPoint)
        {
            Graph2D graph2D = null;
            if (dropOver is Graph2D)
                graph2D = (Graph2D)dropOver;
            else if (dropOver is YAxis)
                graph2D = ((YAxis)dropOver).graph as Graph2D;
            else if (dropOver is ChannelRef)
                graph2D = ((ChannelRef)dropOver).yAxis.graph as Graph2D;

            if (graph2D == null)
            {
                GraphManager man = null;

                if (dropOver is GraphManager)
                    man = (GraphManager)dropOver;
                else if (dropOver is Graph)
                    man = ((Graph)dropOver).manager;
                else if (dropOver is YAxis)
                    man = ((YAxis)dropOver).graph.manager;
                else if (dropOver is ChannelRef)
                    man = ((ChannelRef)dropOver).yAxis.graph.manager;
                if (man != null && !man.PlrMode)
                    return;
                base.OnInternalDrop(dropOver, position, dropPoint);
            }
            else
            {
                YAxis y = graph2D.yAxises[0];
                // When dropped on another channel, this channel is placed next to that channel on
                // the first axis.
                if (dropOver is ChannelRef)
                {
                    if (yAxis != null)
                        yAxis.RemoveChannel(this);
                    ChannelRef cref = dropOver as ChannelRef;
                    int pos = -1;
                    pos = y.channelRefs.IndexOf(cref);
                    pos += position;
                    // The target's index plus the offset, clamped to at least 1. For example, a
                    // target at index 0 with offset 0 gives 1.
                    pos = Math.Max(1, pos);                    
                    y.AddChannel(this, pos);
                }
                else
                {
                    // Already on this axis, so there is nothing to move.
                    if (yAxis == y)
                        return;
                    if (yAxis != null)
                        yAxis.RemoveChannel(this);
                    y.AddChannel(this, -1);
                }
            }
        }
    }

}
