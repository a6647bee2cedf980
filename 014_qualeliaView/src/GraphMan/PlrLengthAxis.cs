/*
 * X axis for PLR graphs that positions data by a length read from a configured length channel
 * instead of by time. UpdateSegments scans new samples of that channel and cuts them into
 * XLengthSegments, one per counter run, starting a new one when the length drops by
 * DiffLengthReset or restarts in 0..1. For each segment, UpdateLengthBasedChannelData fills
 * per-channel caches of the graphs' data, keyed by that segment's begin time. AdvanceTime runs
 * this on each time step and then, depending on LengthScrollMode, scrolls, pages, doubles the span
 * or repaints only the strip between the old and new cursor length. Pixel, length and timestamp
 * conversions go through the SegmentedScaleLength in ZoomedScale, after subtracting the signal bar
 * strip when bars are shown. Until ApplyConfiguration registers a length channel nothing is read,
 * and caches exist only for channels added by UpdateLengthBasedChannels after layout.
 */
using System;
using System.Collections.Generic;
using qualelia.View.Common;
using qualelia.Client.Data;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace qualelia.View.GraphMan
{
    class PlrLengthAxis : PlrXAxis
    {
        #region Variables
        
        /// <summary>
        /// Registered in ApplyConfiguration and released on a channel change or in OnRemove. While
        /// it is null, no segments are built.
        /// </summary>
        protected IChannelInfo lengthChannel;
        protected IChannelData clonedLengthData;

        /// <summary>
        /// Timestamp of the greatest length in the open segment. -1 means no valid sample yet, so
        /// the next valid sample opens a segment.
        /// </summary>
        protected long lastValidX;
        /// <summary>
        /// Greatest length seen in the open segment.
        /// </summary>
        protected float lastValidL;
        /// <summary>
        /// Holds the previous non-NaN sample; resets are measured against it.
        /// </summary>
        protected float lastSavedL; //indicator if we are still looking for max
        /// <summary>
        /// Set from UpdateLengthBasedChannelData after each scan; AdvanceTime caps the repaint
        /// start at it.
        /// </summary>
        protected float lowestInvalidL; //max length where there are no channel data
        /// <summary>
        /// Cursor length as last drawn; AdvanceTime repaints from here to the new end.
        /// </summary>
        protected double lengthPos;

        /// <summary>
        /// For each channel, caches ordered newest first, one per length segment, matched by
        /// segment begin time.
        /// </summary>
        private Dictionary<ChannelRef, LinkedList<CachedXYData>> lengthBasedChannelDatas;

        #endregion

        #region Construction

        public PlrLengthAxis(Scale scale)
            : this(null, scale)
        {
        }

        public PlrLengthAxis(GraphManager manager, Scale scale)
            : base(manager, scale)
        {
            // Segment history is held in a ring buffer created with capacity 50.
            segmentBuffer = new Common.SimpleRingBuffer<XSegment>(50);
            lengthBasedChannelDatas = new Dictionary<ChannelRef, LinkedList<CachedXYData>>();
        }
        #endregion
        #region Other functional
        public override AxisType AxisType { get { return AxisType.PlrLength; } }

        /// <summary>
        /// Both tick counts need ZoomedScale to be a SegmentedScaleLength; the cast throws
        /// otherwise.
        /// </summary>
        public override long XTicks
        {
            get
            {
                return ((SegmentedScaleLength)ZoomedScale).XTicks;
            }
        }

        public override long YTicks
        {
            get
            {
                return ((SegmentedScaleLength)ZoomedScale).YTicks;
            }
        }

        /// <summary>
        /// Prefers the scale's own last position. Otherwise Scroll mode falls back to YTicks and
        /// the other modes to the cursor timestamp.
        /// </summary>
        public override long LastPosition
        {
            get
            {
                IXScale xscale = ZoomedScale as IXScale;
                if (xscale != null)
                    return xscale.LastPosition;
                if (config.LengthScrollMode == PlrLengthScrollMode.Scroll)
                    return YTicks;
                return cursorPos;
            }
        }

        /// <summary>
        /// Works on a clone, so later edits to newConfig have no effect here.
        /// </summary>
        public override void ApplyConfiguration(PrefPlrXAxis newConfig)
        {
            config = newConfig.Clone();
            bool bCurrentValueChanged = rangeValue.ApplyConfiguration(config.LengthRange, prevSegmentsRef, manager.DataProvider);

            bool bClear = false;
            // A new length channel id invalidates every segment; the old registration is released
            // before the new one is made.
            if (lengthChannel == null || (lengthChannel.Id != config.LengthChannelId))
            {
                if (lengthChannel != null)
                    ChannelRef.UnregisterData(lengthChannel.Id, manager.DataProvider);
                lengthChannel = ChannelRef.RegisterData(config.LengthChannelId, manager.DataProvider);
                bClear = true;
            }
            if (bClear)
            {
                segmentBuffer.Clear();
                // prevSegmentsRef becomes -1 so the rescan starts at the channel's earliest
                // available data and runs up to the old reference. When the old reference was -1,
                // nothing is read.
                long savedPrevRef = prevSegmentsRef;
                prevSegmentsRef = -1;
                lastValidX = -1;
                lastValidL = -1;
                lastSavedL = -1;

                double lastVal;
                long lastTime;
                UpdateSegments(savedPrevRef, out lastTime, out lastVal);
            }

            // Outside Scroll mode, ReferenceLength moves with a span change; for example, a span
            // of 100 becoming 150 adds 50. The scale is then set as Unzoomed.
            if (bCurrentValueChanged)
            {
                SegmentedScaleLength scale = ZoomedScale as SegmentedScaleLength;
                double diff = rangeValue.CurrentValue - scale.SpanSoll;
                scale.SpanSoll = rangeValue.CurrentValue;
                if (Config.LengthScrollMode != PlrLengthScrollMode.Scroll)
                    scale.ReferenceLength += diff;
                Unzoomed = scale;
            }
            // The manual scale always takes the current span, whether or not it changed.
            SegmentedScaleLength s = ManualScale as SegmentedScaleLength;
            s.SpanSoll = rangeValue.CurrentValue;
        }

        /// <summary>
        /// Applies the manual span to the current zoom level's scale, using Zoomed when zoomed in
        /// and ZoomedScale otherwise, with the same reference shift as ApplyConfiguration. When
        /// zoomed, the scale is then added to scaleStack.
        /// </summary>
        public override void RestoreManualScale()
        {
            SegmentedScaleLength s;
            if (ZoomLevel > 0)
            {
                s = (SegmentedScaleLength)Zoomed;
            }
            else s = (SegmentedScaleLength)ZoomedScale;
            double newSpan = ((SegmentedScaleLength)ManualScale).SpanSoll;
            double diff = newSpan - s.SpanSoll;
            s.SpanSoll = newSpan;
            if (Config.LengthScrollMode != PlrLengthScrollMode.Scroll)
                s.ReferenceLength += diff;
            if (ZoomLevel > 0)
            {
                scaleStack.Add(s);
            }
            OnChange();
        }

        /// <summary>
        /// Releases the length channel registration before the base cleanup.
        /// </summary>
        public override void OnRemove()
        {
            if (lengthChannel != null)
            {
                ChannelRef.UnregisterData(lengthChannel.Id, manager.DataProvider);
                lengthChannel = null;
            }
            base.OnRemove();
        }

        /// <summary>
        /// Caches are rebuilt after the base layout so their keys match the channels now on the
        /// graphs.
        /// </summary>
        public override void OnEndLayout()
        {
            base.OnEndLayout();
            UpdateLengthBasedChannels();
        }

        /// <summary>
        /// IChannelData that can be used for temporary reads (does not have any registered segments)
        /// </summary>
        /// <returns></returns>
        public IChannelData GetLengthData()
        {
            // Null without a channel. Otherwise returns the cloned data when set, or else the
            // channel's Data.
            if (lengthChannel == null)
                return null;
            if (clonedLengthData == null)
                return lengthChannel.Data;
            return clonedLengthData;
        }

        public override double TimestampToPixel(long val)
        {
            return 0;   //not used
        }

        /// <summary>
        /// The signal bar strip is removed first (its width left-to-right, its height
        /// top-to-bottom). The pixel is then rounded before mapping, for example 12.6 becomes 13.
        /// </summary>
        public override long PixelToTimestamp(double val)
        {
            Graph graph = GetXAxisGraph();

            if (manager.Config.ShowSignalBars && graph != null)
            {
                switch (manager.LayoutType)
                {
                    case LayoutType.LeftToRight:
                        val -= graph.rectBars.Width;
                        break;
                    case LayoutType.TopToBottom:
                        val -= graph.rectBars.Height;
                        break;
                }
            }

            double v;
            long ts;
            ((SegmentedScaleLength)ZoomedScale).GetLengthAndTimestampAt((int)(val + 0.5), out v, out ts);
            return ts;
        }

        /// <summary>
        /// Pixel -2 asks for the newest position: the begin of the last segment, or lastValidX when
        /// there is none, with the greatest length. Pixel -1 yields timestamp -1 and position 0.
        /// Any other pixel is shifted past the signal bars and mapped to a length and the begin of
        /// the segment under it.
        /// </summary>
        public override void PixelToScalePosition(int pixel, out long timestamp, out double scalePos)
        {
            if (pixel == -2)
            {
                if (segmentBuffer.Count > 0)
                    timestamp = segmentBuffer[segmentBuffer.Count - 1].Begin;
                else
                    timestamp = lastValidX;
                scalePos = lastValidL;
                return;
            }
            else if (pixel == -1)
            {
                timestamp = -1;
                scalePos = 0;
                return;
            }

            Graph graph = GetXAxisGraph();

            if (manager.Config.ShowSignalBars && graph != null)
            {
                switch (manager.LayoutType)
                {
                    case LayoutType.LeftToRight:
                        pixel -= graph.rectBars.Width;
                        break;
                    case LayoutType.TopToBottom:
                        pixel -= graph.rectBars.Height;
                        break;
                }
            }

            ((SegmentedScaleLength)ZoomedScale).GetLengthAndSegmentBeginAt(pixel, out scalePos, out timestamp);
        }

        /// <summary>
        /// Maps a pixel within one scale segment to a timestamp by indexing the segment's
        /// per-length timestamp list. bAlignLower truncates the fractional index; otherwise it is
        /// rounded up. For example, offset 20, gain 2, lengthBegin 5 and val 31 give index 10.5, so
        /// 10 or 11. An index before the list returns 10000 before xBegin; one past the list
        /// returns 10000 after the segment end.
        /// </summary>
        public override long PixelToTimestamp(double val, ScaleSegment segment, bool bAlignLower)
        {
            LengthScaleSegment s = segment as LengthScaleSegment;
            if (s.xSegment == null)
                return segment.xBegin;

            double offset;
            // A positive scaleOffset is counted back by pixelRange. GetLengthAtPixel and
            // GetSegmentScalingFactors use the same rule.
            if (scaleOffset > 0)
                offset = scaleOffset - pixelRange + segment.pixelBegin;
            else
                offset = scaleOffset + segment.pixelBegin;

            List<long> timestamps = s.lengthSegment.Timestamps;

            double dIndex = (val - offset) / scaleGain + s.lengthBegin;
            int index = bAlignLower? (int)dIndex : (int)Math.Ceiling(dIndex);
            if (index < 0)
                return s.xBegin - 10000;
            else if (index < timestamps.Count)
                return timestamps[index];
            else
                return s.xSegment.End + 10000;
        }

        /// <summary>
        /// Same mapping as the segment form of PixelToTimestamp, but returns the fractional length
        /// itself. Without an xSegment it returns the segment's begin length.
        /// </summary>
        public double GetLengthAtPixel(int pixel, ScaleSegment segment)
        {
            LengthScaleSegment s = segment as LengthScaleSegment;
            if (s.xSegment == null)
                return s.lengthBegin;

            double offset;
            if (scaleOffset > 0)
                offset = scaleOffset - pixelRange + segment.pixelBegin;
            else
                offset = scaleOffset + segment.pixelBegin;

            double dIndex = (pixel - offset) / scaleGain + s.lengthBegin;
            return dIndex;
        }

        /// <summary>
        /// Tries to update segments
        /// up to date until timeRef
        /// </summary>
        /// <param name="timeRef"></param>
        /// <returns>true: new segments available</returns>
        protected override bool UpdateSegments(long timeRef, out long lastTime, out double lastVal)
        {
            // The outputs default to the last known end, so early returns still report it;
            // lowestInvalidL starts from the same value.
            lastTime = lastValidX;
            lastVal = lastValidL;
            lowestInvalidL = lastValidL;
            // Nothing to do when timeRef is not past what was already read, or when no channel is
            // set.
            if (timeRef <= prevSegmentsRef || lengthChannel == null)
                return false;   //no new data available
            IChannelData data = lengthChannel.Data;
            if (data == null) //no (valid) data so there is nothing to update
                return false;
            bool bNewSegments = false;
            XLengthSegment s = null;
            // The last segment is continued unless it is finished. If the data's available range
            // now begins after that segment's end, all segments, scan state and caches are dropped
            // and reading restarts from the earliest data.
            if (segmentBuffer.Count > 0)
            {
                s = segmentBuffer[segmentBuffer.Count - 1] as XLengthSegment;
                if (s.Finished)//last segment completed? we didn't manage to complete last segment!!!
                    s = null;
                else if (data.AvailableTimeRange.Begin > s.End)
                {
                    //information got sooo far behind our completed segment
                    //need to reset
                    segmentBuffer.Clear();
                    s = null;
                    prevSegmentsRef = -1;
                    lastValidX = -1;
                    lastValidL = -1;
                    lastSavedL = -1;
                    foreach (KeyValuePair<ChannelRef, LinkedList<CachedXYData>> pair in lengthBasedChannelDatas)
                    {
                        if (pair.Value != null)
                            pair.Value.Clear();
                    }
                }
            }
            // Reads from where the last scan ended, or from the earliest available sample after a
            // reset.
            long readBegin = prevSegmentsRef < 0 ? data.AvailableTimeRange.Begin : prevSegmentsRef;

            TimeRange timeRange = new TimeRange(readBegin, timeRef);
            // Read takes timeRange by ref; its End is stored afterwards as the new reference.
            IChannelDataIterator iter = data.Read(ref timeRange);
            if (iter == null)
            {
                (data as IDisposable)?.Dispose();
                return false;
            }
            try
            {
                bool bNoValues = true;
                float l;
                while (!iter.IsEob())
                {
                    // NaN samples are skipped entirely and do not update lastSavedL.
                    if (!float.IsNaN(iter.CurrentValue))
                    {
                        // The first valid sample opens a segment at its own time and length.
                        if (lastValidX < 0)
                        {
                            lastValidX = iter.CurrentX;
                            lastValidL = iter.CurrentValue;
                            lastSavedL = iter.CurrentValue;
                            s = new XLengthSegment(lastValidX, lastValidL);
                            segmentBuffer.Add(s);
                            bNewSegments = true;
                            bNoValues = false;
                        }
                        l = iter.CurrentValue;
                        // A rising length extends the open segment; for example, 10 then 20 moves
                        // its end to 20.
                        if (l > lastValidL)
                        {
                            lastValidX = iter.CurrentX;
                            lastValidL = l;
                            s.IncreaseLength(lastValidL, lastValidX);
                        }
                        else if (lastSavedL - l >= config.DiffLengthReset)
                        {
                            //new counter!
                            s.Finished = true;
                            // A drop of at least DiffLengthReset from the previous sample closes
                            // the segment, fills its caches and opens a new one at this sample.
                            // For example, with DiffLengthReset 5, samples 20 then 3 drop by 17,
                            // so a new segment starts at 3.
                            UpdateLengthBasedChannelData(s);
                            lastValidX = iter.CurrentX;
                            lastValidL = l;
                            s = new XLengthSegment(lastValidX, lastValidL);
                            segmentBuffer.Add(s);
                            bNewSegments = true;
                            bNoValues = false;
                        }
                        else if (l > lastSavedL && l >= 0 && l <= 1 && s.EndVal > 1)
                        {
                            //new counter! Search again for first occurence
                            //if old value is greater than 1 => old length was definitely determined by the reset type width
                            //and not the bread length
                            s.Finished = true;
                            // A rise inside 0..1, after a segment that ended above 1, also closes
                            // it. The new segment begins one timebase earlier with the previous
                            // sample's length; for example, with DiffLengthReset above 2.3,
                            // samples 2.5, 0.2, 0.6 open a segment at 0.2.
                            UpdateLengthBasedChannelData(s);
                            lastValidX = iter.CurrentX;
                            lastValidL = l;
                            s = new XLengthSegment(lastValidX - iter.Timebase, lastSavedL);
                            segmentBuffer.Add(s);
                            bNewSegments = true;
                            bNoValues = false;
                        }
                        lastSavedL = l;
                    }
                    iter.NextPoint();
                }
                // Closes the scan at the end Read reported. The open segment's caches are
                // refreshed so that lowestInvalidL reflects them.
                prevSegmentsRef = timeRange.End;
                lastTime = lastValidX;
                lastVal = lastValidL;
                if (s != null)
                    lowestInvalidL = UpdateLengthBasedChannelData(s);
                // bNoValues only clears when a segment is created, so true means a segment was
                // opened in this call.
                if (bNewSegments)
                    return true;
                return (!bNoValues);
            }
            finally
            {
                (iter as IDisposable)?.Dispose();
                (data as IDisposable)?.Dispose();
            }
        }
        public override List<ScaleSegment> GetScaleSegments()
        {
            SegmentedScaleLength z = ZoomedScale as SegmentedScaleLength;
            return z.GetScaleSegments();
        }

        /// <summary>
        /// Pixels per length unit spread the range over the span; for example, pixelRange 999 and
        /// span 50 give 20. A reversed axis negates the gain.
        /// </summary>
        public override void GetSegmentScalingFactors(ScaleSegment segment, out double segmentGain, out double segmentOffset)
        {
            LengthScaleSegment s = (LengthScaleSegment)segment;
            segmentGain = (pixelRange + 1) / ((SegmentedScaleLength)ZoomedScale).SpanSoll;
            if (bReverse)
                segmentGain = -segmentGain;            
            if (scaleOffset > 0)
                segmentOffset = scaleOffset - pixelRange + segment.pixelBegin;
            else
                segmentOffset = scaleOffset + segment.pixelBegin;
        }

        /// <summary>
        /// Tries to advance all necessary timestamps to timeRef
        /// </summary>
        /// <param name="timeRef"></param>
        public override void AdvanceTime(long timeRef)
        {
            // Segments are brought up to timeRef before anything reads the scale.
            long lastTime;
            double lastLength;
            bool bNewSegments = UpdateSegments(timeRef, out lastTime, out lastLength);

            SegmentedScaleLength scale = (SegmentedScaleLength)ZoomedScale;
            scale.UpdateLastPosition(timeRef);

            // A changed range value always updates the manual scale. With no new segments, it is
            // applied to the live scale at once and nothing else happens this step.
            if (rangeValue.UpdateValue(timeRef))
            {
                ((SegmentedScaleLength)ManualScale).SpanSoll = rangeValue.CurrentValue;
                if (!bNewSegments)
                {
                    double diff = rangeValue.CurrentValue - scale.SpanSoll;
                    scale.SpanSoll = rangeValue.CurrentValue;
                    if (Config.LengthScrollMode != PlrLengthScrollMode.Scroll)
                        scale.ReferenceLength += diff;
                    OnChange();
                    return;
                }
            }

            // The remaining steps work on the newest segment.
            if (segmentBuffer.Count == 0)
                return;
            XLengthSegment seg = segmentBuffer[segmentBuffer.Count - 1] as XLengthSegment;
            bool bScroll = config.LengthScrollMode == PlrLengthScrollMode.Scroll;
            // FixedScroll switches to scrolling while the current segment has run past the
            // reference length and no new segment started.
            if (config.LengthScrollMode == PlrLengthScrollMode.FixedScroll && 
                !bNewSegments && seg.EndVal > scale.ReferenceLength)
                bScroll = true; //force always scrolling in fixed mode since we need to scroll some time in the future

            if (bScroll)
            {
                // The SetReference result selects the redraw: 0 refreshes only the signal bars,
                // and anything else re-lays out and is passed on to UpdateContent.
                int res = scale.SetReference(this, lastTime, lastLength);
                cursorPos = lastTime;
                if (layout == null)
                    return;
                // If the previous cursor length differs from lowestInvalidL by more than 0.1, a
                // full redraw (-1) is forced so that cache data arriving late is painted.
                if (Math.Abs(lengthPos - lowestInvalidL) > 0.1)
                    res = -1;
                lengthPos = lastLength;
                if (res == 0)   //no redraw
                {
                    if (manager.Config.ShowSignalBars)
                        foreach (Graph g in graphs)
                        {
                            if (g.Visible)
                                g.UpdateSignalBars();
                        }
                }
                else
                {
                    // Layout needs a Graphics from the manager, which is released right after.
                    Graphics g = manager.CreateGraphics();
                    layout.OnLayout(g, ZoomedScale);
                    g.Dispose();

                    foreach (Graph myGraph in graphs)
                    {
                        if (myGraph.Visible)
                            myGraph.UpdateContent(res);
                    }

                    foreach (System.Windows.Forms.Control col in controls)
                    {
                        col.Invalidate();
                    }
                    UpdateDynamicScales(timeRef);
                }
            }
            else
            {
                // Fixed modes: a new segment starts a fresh page whose reference is the segment's
                // begin length plus the span; for example, begin 200 and span 100 give 300.
                if (bNewSegments)
                {
                    if (scale.SpanSoll != rangeValue.CurrentValue)
                    {
                        scale.SpanSoll = rangeValue.CurrentValue;
                        OnChange();
                    }
                    scale.SetReference(this, seg.End, seg.BeginVal + scale.SpanSoll);
                    UpdateLayout();
                    cursorPos = lastTime;
                    lengthPos = lastLength;
                    return;
                }
                // The open segment has passed the end of the page.
                if (seg.EndVal > scale.ReferenceLength)
                {
                    //need to advance fixed
                    switch (config.LengthScrollMode)
                    {
                        case PlrLengthScrollMode.Scroll:
                            //cant happen?
                            break;
                        // FixedClear moves to the next page: the reference grows by one span.
                        case PlrLengthScrollMode.FixedClear:
                            scale.SetReference(this, seg.End, scale.ReferenceLength + scale.SpanSoll);
                            cursorPos = timeRef;
                            lengthPos = seg.EndVal;
                            UpdateLayout();
                            break;
                        case PlrLengthScrollMode.FixedScroll:
                            //can't happen?
                            break;
                        // FixedIncrease doubles the span and moves the reference by the old span;
                        // for example, span 100 and reference 100 become 200 and 200.
                        case PlrLengthScrollMode.FixedIncrease:
                            scale.SpanSoll *= 2;
                            UpdateScalingFactors();
                            scale.SetReference(this, seg.End, scale.ReferenceLength + scale.SpanSoll / 2);
                            cursorPos = timeRef;
                            lengthPos = seg.EndVal;
                            UpdateLayout();
                            break;
                    }
                    return;
                }
                // just advance cursor position and repaint
                LengthScaleSegment s = scale.GetScaleSegments()[0] as LengthScaleSegment;
                // Otherwise only the strip between the old and new cursor is repainted, using the
                // first scale segment's factors. lengthPos is first capped at lowestInvalidL so
                // that lengths whose cache arrived late are included. For example, lengthBegin 0,
                // gain 20, offset 0, moving from 3 to 3.4 repaints pixels 60 to 68.
                double segmentGain, segmentOffset;
                GetSegmentScalingFactors(s, out segmentGain, out segmentOffset);
                lengthPos = Math.Min(lengthPos, lowestInvalidL);
                int oldX = (int)((lengthPos - s.lengthBegin) * segmentGain + segmentOffset);
                int newX = (int)((seg.EndVal - s.lengthBegin) * segmentGain + segmentOffset);
                lengthPos = seg.EndVal;
                cursorPos = seg.End;
                scale.UpdateTimeReference(cursorPos);
                // When no pixel moved, only the signal bars are refreshed.
                if (oldX != newX)
                {
                    foreach (Graph myGraph in graphs)
                    {
                        if (myGraph.Visible)
                            myGraph.UpdateRange(oldX, newX);
                    }
                    UpdateDynamicScales(cursorPos);
                }
                else
                {
                    if (manager.Config.ShowSignalBars)
                        foreach (Graph g in graphs)
                        {
                            if (g.Visible)
                                g.UpdateSignalBars();
                        }
                }
            }
        }

        /// <summary>
        /// Adds the length channel so it is requested together with the graphs' channels.
        /// </summary>
        public override void GetAllChannels(List<string> channels)
        {
            base.GetAllChannels(channels);
            if (lengthChannel != null)
                channels.Add(lengthChannel.Id);
        }

        /// <summary>
        /// Returns null when the channel has no cache list or no cache for that segment begin.
        /// </summary>
        public CachedXYData GetLengthBasedChannelData(ChannelRef channel, long segmentBegin)
        {
            LinkedList<CachedXYData> list;
            if (!lengthBasedChannelDatas.TryGetValue(channel, out list))
                return null;
            foreach (CachedXYData cachedData in list)
            {
                if (cachedData.BeginTime == segmentBegin)
                    return cachedData;
            }
            return null;
        }

        /// <summary>
        /// Updates the list of cached XYData
        /// when a new graph layout has been made.
        /// It iterates over all visible graphs, creating new YData objects,
        /// while trying to retrieve already existing data
        /// </summary>
        public void UpdateLengthBasedChannels()
        {
            // Builds a fresh map, so channels no longer on any graph drop out; every graph is
            // scanned regardless of visibility. Each ChannelRef may appear once, because
            // Dictionary.Add throws on a duplicate key.
            Dictionary<ChannelRef, LinkedList<CachedXYData>> newRefs = new Dictionary<ChannelRef, LinkedList<CachedXYData>>(lengthBasedChannelDatas.Count);
            foreach (Graph g in graphs)
            {
                foreach (YAxis yAxis in g.yAxises)
                {
                    foreach (ChannelRef chRef in yAxis.channelRefs)
                    {
                        LinkedList<CachedXYData> cache;
                        // An existing cache is reused unless a vector channel's dimension changed,
                        // which needs an empty list.
                        if (lengthBasedChannelDatas.TryGetValue(chRef, out cache))
                        {
                            //cache already available (from previous layout or scroll)
                            if (chRef is VectorChannelRef &&
                                cache.Count > 0 &&
                                ((VectorChannelRef)chRef).GetDimension() != ((CachedXYVectorData)cache.First.Value).Dimension) //vector data, dimension should be updated
                            {
                                cache = new LinkedList<CachedXYData>();
                            }
                        }
                        else
                        {
                            //cache not available, create new
                            cache = new LinkedList<CachedXYData>();
                        }
                        newRefs.Add(chRef, cache);
                    }
                }
            }
            lengthBasedChannelDatas = newRefs;
        }

        /// <summary>
        /// Empties the channel's caches but keeps its entry, so the next segment update refills it.
        /// </summary>
        public void RemoveLengthBasedData(ChannelRef channel)
        {
            LinkedList<CachedXYData> cachedData;
            if (lengthBasedChannelDatas.TryGetValue(channel, out cachedData))
            {
                cachedData.Clear();
            }
        }

        /// <summary>
        /// Makes sure each cached channel has data for this segment at the front of its list, then
        /// reads the segment's time range into it. Returns the segment's end length, lowered to the
        /// smallest previous LastX of any cache that gained data; for example, end 50 with one
        /// cache grown from 42 gives 42.
        /// </summary>
        private float UpdateLengthBasedChannelData(XLengthSegment segment)
        {
            int removeUnusedIndex = -1;//index from which to remove old segments
            float lengthAvailable = (float)segment.EndVal;//max length at which there is channel data present
            TimeRange r = new TimeRange(segment.Begin, segment.End);
            foreach (KeyValuePair<ChannelRef, LinkedList<CachedXYData>> pair in lengthBasedChannelDatas)
            {
                ChannelRef chRef = pair.Key;
                LinkedList<CachedXYData> list = pair.Value;
                CachedXYData myData = null;
                if (list.Count > 0)
                {
                    myData = list.First.Value;
                    // The front cache belongs to another segment, so a new one is created after
                    // older caches are trimmed.
                    if (myData.BeginTime != segment.Begin)
                    {
                        //the first item doesnt have the same beginTime as the segment object, create a new segment
                        myData = null;
                        // The trim index is worked out once per call, from the first channel that
                        // needs it, and then applied to all channels.
                        if (removeUnusedIndex < 0)
                        {
                            // Scroll mode keeps the newest caches until their LastX values sum
                            // past twice the span. For example, span 40 and LastX values 60, 50,
                            // 40 sum to 110 at the second, passing 80, so two are kept. Other
                            // modes drop every old cache.
                            if (config.LengthScrollMode == PlrLengthScrollMode.Scroll)
                            {
                                //current length span counts towards the remove index
                                removeUnusedIndex = list.Count;
                                //check if we did not need 2 times the current length span
                                double currentSpan = rangeValue.CurrentValue;
                                double sumTimestamps = 0;
                                LinkedListNode<CachedXYData> removeIndexNode = list.First;
                                for (int i = 0; i < list.Count; i++)
                                {
                                    sumTimestamps += removeIndexNode.Value.LastX;
                                    if (sumTimestamps > 2 * currentSpan)
                                    {
                                        removeUnusedIndex = i + 1;
                                        break;
                                    }
                                    removeIndexNode = removeIndexNode.Next;
                                }
                            }
                            else
                            {
                                //we don't care for old data (default Length 1.5 should be enough)
                                removeUnusedIndex = 0;
                            }
                        }
                        while (list.Count > removeUnusedIndex)
                        {
                            list.RemoveLast();
                        }
                    }
                }
                if (myData == null)
                {
                    // The cache type follows the channel kind: vector, text, dynamic color, or
                    // plain.
                    if (chRef is VectorChannelRef)
                        myData = new CachedXYVectorData(((VectorChannelRef)chRef).GetDimension());
                    else if (chRef is TextChannelRef)
                        myData = new CachedXTextColorData();
                    else if (chRef.IsUsingDynamicColor)
                        myData = new CachedXYColorData();
                    else
                        myData = new CachedXYData();
                    list.AddFirst(myData);
                }
                // Channels without their own length data are read against the axis's length
                // channel.
                IChannelData cData = chRef.GetLengthChannelData();
                if (cData == null)
                    cData = lengthChannel.Data;
                float lastX = myData.LastX;
                myData.UpdateData(r, cData, chRef);                
                if (lastX < myData.LastX)
                    lengthAvailable = Math.Min(lengthAvailable, lastX);
            }
            return lengthAvailable;
        }

        #endregion
    }
}
