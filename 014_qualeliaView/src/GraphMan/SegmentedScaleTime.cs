/*
 * Maps a time window that ends at a reference timestamp onto an axis, drawing each data period
 * from the axis's segment buffer as its own section with a fixed 20-pixel gap between sections.
 * CreateDivisions is the central call. It derives ticks per pixel from the requested span and
 * pixel width, then rebuilds the sections from right to left with CreateScaleSegments. It then
 * picks a tick step and label format and places labelled divisions inside each section. The
 * pixel/timestamp conversions, Zoom(from, to) and Clone all rely on the axis and section list
 * stored by that call. Drag and SetReference move the reference and snap it to section edges when
 * it leaves a data period, while the zoom methods mainly change the requested span.
 */
namespace qualelia.View.GraphMan
{
    using System;
    using System.Collections.Generic;
    using qualelia.View.Common;
    using qualelia.View.Utility;
    using System.Xml;

    /// <summary>
    /// Class implementing a special variant of an X Scale for times.
    /// </summary>
    [Serializable]
    class SegmentedScaleTime : Scale, IXScale, ITimeScale
    {
        /// <summary>
        /// Right-edge timestamp of the view in server ticks; the rightmost section always ends
        /// here. While it stays inside one data period, SetReference moves it only in whole
        /// multiples of ticksPerPixel.
        /// </summary>
        protected long reference;
        public virtual long XTicks
        {
            // Left-edge timestamp. Sections are ordered right to left, so the last one starts at
            // the leftmost pixel; before any sections exist the requested span is subtracted from
            // the reference instead.
            get { 
                if (scaleSegments.Count == 0)                
                    return reference - spanSoll.Ticks;
                else
                    return scaleSegments[scaleSegments.Count - 1].xBegin;
            }
        }
        public long YTicks { get { return reference; } }
        protected TimeSpan spanSoll;

        /// <summary>
        /// Last reference requested through SetReference or Zoom, kept before pixel rounding, or
        /// the snapped edge when SetReference snapped it.
        /// </summary>
        protected long lastPos;
        public long Reference { get { return reference; } }
        public long LastPosition { get { return lastPos; } }

        public virtual string FormatValue(GraphManager manager, long timestamp, int extraPrecision)
        {
            // Converts server ticks to local time only when a synchronizer exists. Fraction digits
            // are basePrecision from the last CreateDivisions plus extraPrecision, capped at
            // MaxPrecision; e.g. base 3 and extra 2 give "HH:mm:ss.fffff".
            DateTime d = new DateTime(timestamp);
            if (manager.ViewHost.TimeSynchronizer != null)
                d = new DateTime(manager.ViewHost.TimeSynchronizer.ServerToLocal(timestamp));

            int precision = Math.Min(MaxPrecision, basePrecision + extraPrecision);

            string format = "HH:mm:ss";
            if (precision > 0)
                format += "." + new string('f', precision);

            return d.ToString(format);
        }

        public override string FormatValue(double value, int extraPrecision)
        {
            // Same precision rule, printed as a fixed-point number followed by "s", e.g. 1.5 at
            // precision 2 prints 1.50 in the current culture's decimal format.
            int precision = Math.Min(MaxPrecision, basePrecision + extraPrecision);
            return value.ToString("f" + precision.ToString()) + "s";
        }

        public virtual TimeSpan SpanSoll
        {
            get
            {
                return spanSoll;
            }
            set
            {
                // Values below MinimumRange are raised to it; the constructor bypasses this
                // setter, and the zoom methods clamp separately.
                if (value < MinimumRange)
                {
                    spanSoll = MinimumRange;
                    return;
                }
                spanSoll = value;
            }
        }

        protected PlrXAxis axis;
        /// <summary>
        /// Span actually shown: ticksPerPixel times the pixel width, which integer division can
        /// make slightly shorter than spanSoll.
        /// </summary>
        protected TimeSpan spanIst;
        /// <summary>
        /// Set by CreateDivisions; the constructor's 1 holds until then.
        /// </summary>
        protected long ticksPerPixel;
        public virtual TimeSpan SpanIst { get { return spanIst; } }

        public override double X { get { return 0; } }

        /// <summary>
        /// Actual span expressed in microseconds.
        /// </summary>
        public override double Y { get { return spanIst.TotalMilliseconds * 1000; } }

        /// <summary>
        /// Pixel width of every gap between sections, whatever real time lies between the data
        /// periods.
        /// </summary>
        protected static readonly int SegmentGap = 20;
        /// <summary>
        /// Rebuilt by CreateScaleSegments; index 0 is the rightmost section ending at the
        /// reference, and each later entry lies further left.
        /// </summary>
        private List<ScaleSegment> scaleSegments = new List<ScaleSegment>();

        public SegmentedScaleTime(TimeSpan span)
        {
            // Starts the view at the current time converted to server ticks.
            reference = GraphManViewPlugin.DefaultHost.TimeSynchronizer.LocalToServer(DateTime.Now.Ticks);
            lastPos = reference;
            spanSoll = span;
            
            ticksPerPixel = 1;
        }

        public override bool Equals(object o)
        {
            // Span, direction and reference must all match; IsEqualRange drops the reference, so
            // two windows of equal width compare equal whatever they show.
            SegmentedScaleTime st = o as SegmentedScaleTime;
            return !ReferenceEquals(st, null) &&
                st.spanSoll == this.spanSoll &&
                st.bReverse == this.bReverse &&
                st.reference == this.reference;
        }

        public override bool IsEqualRange(Scale scale)
        {
            SegmentedScaleTime ds = scale as SegmentedScaleTime;

            return (!ReferenceEquals(ds, null) &&
                    ds.spanSoll == spanSoll &&
                    ds.bReverse == bReverse);
        }

        public static bool operator ==(SegmentedScaleTime s1, SegmentedScaleTime s2)
        {
            // Identity and null are settled here so Equals is never called on a null left operand.
            if (ReferenceEquals(s1, s2))
                return true;
            if (ReferenceEquals(s1, null) || ReferenceEquals(s2, null))
                return false;
            return s1.Equals(s2);
        }

        public static bool operator !=(SegmentedScaleTime s1, SegmentedScaleTime s2)
        {
            return !(s1 == s2);
        }

        public override int GetHashCode()
        {
            // Only reference feeds the hash, which stays consistent with Equals because equal
            // scales share it.
            return (int)reference;
        }

        public long GetTicksInGap()
        {
            // Time one gap would span at the current resolution, e.g. 600,000 ticks per pixel
            // gives 12,000,000 ticks.
            return SegmentGap * ticksPerPixel;
        }

        /// <summary>
        /// Create (but doesn't add) a ScaleSegment in a given year pixel
        /// that can display a X-segment iff possible.
        /// </summary>
        /// <param name="end">Ticks of reference for the scale of the last visible point.</param>
        /// <param name="pixel">Pixel to display reference end point.</param>
        /// <param name="segment">Xsegment containing the end point.
        /// Must be set to null when the point is behind the last segment</param>
        /// <returns>The Scalesegment</returns>
        protected ScaleSegment CreateScaleSegment(long end, int pixel, XSegment segment, out bool bFull)
        {
            ScaleSegment s = new ScaleSegment();
            s.xSegment = segment;
            s.xEnd = end;
            s.pixelEnd = pixel;

            // Pixel width of the data from the period's start up to end; with no period it is the
            // whole axis width, which forces the full case. Example: 10,000 ticks per pixel, end
            // 3,000,000 ticks after segment.Begin and pixel 1000 give width 300, so the partial
            // branch sets pixelBegin 700 and xBegin to the period's start. A width of 1200 would
            // take the full branch instead.
            double extrapolatedPixelWidth = segment == null ? axis.pixelRange : (end - segment.Begin) / (double) ticksPerPixel;
            if (extrapolatedPixelWidth >= pixel || segment == null)
            {
                //The requested end point is completely inside the segment or before the first one in data
                bFull = true;
                s.pixelBegin = 0;
                // The section reaches the left edge, so its start is extrapolated back from end by
                // pixel pixels, whether or not data exists there.
                s.xBegin = s.xEnd - pixel * ticksPerPixel;
            }
            else
            {
                bFull = false;
                s.pixelBegin = (int) (pixel - (end - segment.Begin)/ticksPerPixel);
                s.xBegin = segment.Begin;
            }

            return s;
        }

        internal List<ScaleSegment> GetScaleSegments()
        {
            return scaleSegments;
        }
        
        /// <summary>
        /// Creates all scale segments to fill the whole axis
        /// </summary>
        protected void CreateScaleSegments()
        {
            // Cleared so every call lays out from scratch; CreateDivisions mirrors these objects'
            // pixels in reverse mode, and a fresh list keeps that from being applied twice.
            scaleSegments.Clear();
            bool full = false;
            SimpleRingBuffer<XSegment> xSegments = axis.SegmentBuffer;
            ScaleSegment s;
            //Find the correct segment to construct the first (right-most) actual scale segment
            int i  = GetSegmentIndex(reference, xSegments, false);
            if (i < 0)
            {				
                //There are no segments in time range!
                //Only construct one scale segment for the unfilled range, which will be extrapolated.
                scaleSegments.Add(CreateScaleSegment(reference, axis.pixelRange, null, out full));
                return;
            }
            XSegment xsBegin = xSegments[i];
            s = CreateScaleSegment(reference, axis.pixelRange, xsBegin, out full);
            scaleSegments.Add(s);

            // Each pass takes the next older period and ends it SegmentGap pixels left of the
            // previous section's start, collapsing the real time between periods into the gap. The
            // loop stops once a section reaches pixel 0.
            while (!full)
            {
                if (i > 0)
                {
                    XSegment xs = xSegments[--i];                    
                    s =
                        CreateScaleSegment(
                            xs.End, s.pixelBegin - SegmentGap, xs, out full);
                    scaleSegments.Add(s);
                }
                else
                {
                    // After the oldest period, the rest is filled by one section without data
                    // ending one gap's worth of ticks before the last start, so this gap stands
                    // for real time; with no period it is always full, which ends the loop.
                    scaleSegments.Add(
                        CreateScaleSegment(
                            s.xBegin - ticksPerPixel * SegmentGap, s.pixelBegin - SegmentGap, null, out full));
                }

            }
        }

        /// <summary>
        /// Get Index of segment in which x should be displayed.
        /// </summary>
        /// <param name="x">Timestamp on server</param>
        /// <param name="xSegments">Segment buffer</param>
        /// <param name="bAlignNext">Align to next segment, if x points into an empty range</param>
        /// <returns></returns>
        private int GetSegmentIndex(long x, SimpleRingBuffer<XSegment> xSegments, bool bAlignNext)
        {
            if (xSegments == null)
                return -1;

            // Scans newest to oldest. With periods [0..10] and [20..30] and x = 15, index 1
            // neither contains x nor ends before it, index 0 ends before it, so 0 is returned, or
            // 1 when bAlignNext is set. An x before every period yields 0.
            for (int i = xSegments.Count - 1; i >= 0; i--)
            {
                XSegment s = xSegments[i];
                if (s.Contains(x))
                    return i;

                if (x > s.End)
                {
                    if (bAlignNext && i < xSegments.Count - 1)
                        return i + 1;

                    return i;
                }
            }

            if (xSegments.Count > 0)
                return 0;

            return -1;
        }

        internal long GetTimestampAtPixel(int pixel)
        {
            // Works on the sections of the last CreateDivisions, including their mirrored pixels
            // in reverse mode. A pixel in the gap after a section continues time from that
            // section's end; a pixel beyond every section is extrapolated back from the leftmost
            // start.
            if (bReverse)
            {
                //Must search forwards in scale segments, but use indexing for bReverse access
                for (int i = 0; i < scaleSegments.Count; i++)
                {
                    ScaleSegment s = scaleSegments[i];
                    // After mirroring, pixelBegin exceeds pixelEnd, so the comparisons flip and
                    // time grows as the pixel decreases.
                    if (pixel <= s.pixelBegin)
                    {
                        //Pixel is at this segment, or may be in the gap after it.
                        if (pixel < s.pixelEnd)
                            return s.xEnd + (s.pixelEnd - pixel)*ticksPerPixel;
                       
                        return s.xBegin + (s.pixelBegin - pixel)*ticksPerPixel;
                    }
                }
                ScaleSegment last = scaleSegments[scaleSegments.Count-1];
                return last.xBegin - (pixel - last.pixelBegin)*ticksPerPixel;
            }
            else
            {
                for (int i = 0; i < scaleSegments.Count; i++)
                {
                    ScaleSegment s = scaleSegments[i];
                    // Example: a section spanning pixels 700 to 1000 that starts at tick T, with
                    // 10,000 ticks per pixel, maps pixel 750 to T + 500,000.
                    if (pixel >= s.pixelBegin)
                    {
                        //Pixel is within or after the segment
                        if (pixel > s.pixelEnd)
                            return s.xEnd + (pixel - s.pixelEnd)*ticksPerPixel;
                        return s.xBegin + (pixel - s.pixelBegin)*ticksPerPixel;
                    }
                }
                ScaleSegment first = scaleSegments[scaleSegments.Count - 1];
                return first.xBegin - (first.pixelBegin - pixel) * ticksPerPixel;
            }
        }

        /// <summary>
        /// Get the pixel for a Timestamp, using scale segments.
        /// Segments wont be checked, since this is intended for markers, which must fit into displayed area
        /// </summary>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        internal double GetPixelAtTimestamp(long timestamp)
        {
            // r turns pixel offsets around for the mirrored reverse layout. A timestamp after a
            // section's end lands in the middle of the gap after it, which for index 0 is beyond
            // the axis edge; the division truncates offsets to whole pixels.
            int r = bReverse ? -1 : 1;
            for (int i = 0; i < scaleSegments.Count; i++)
            {
                ScaleSegment s = scaleSegments[i];
                if (timestamp > s.xEnd)
                {
                    return s.pixelEnd + r*(SegmentGap/2);
                }
                else if (timestamp >= s.xBegin)
                {
                    return s.pixelBegin + r*((timestamp - s.xBegin)/ticksPerPixel);
                }
            }
            // Earlier than every section: half a gap outside the leftmost section's start.
            return scaleSegments[scaleSegments.Count - 1].pixelBegin - r * (SegmentGap / 2);
        }

        /// <summary>
        /// Fraction digits of the current tick step, set by CreateDivisions and read by both
        /// FormatValue overloads.
        /// </summary>
        protected int basePrecision;

        public override Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
        {
            // Stored for the conversion, zoom and clone methods.
            this.axis = axis as PlrXAxis;
            this.bReverse = axis.Reverse;

            // gefährlich, wegen DevExpress
            if (pixelRange == 0)
            {
                // This early return leaves ticksPerPixel, spanIst and the section list from the
                // previous call in place.
                iStart = 0;
                tickPercentage = 0.0;
                return new Scale.Division[0];
            }

            // Example: 60 s (600,000,000 ticks) over 1000 pixels gives 600,000 ticks per pixel and
            // exactly 60 s shown; over 700 pixels it gives 857,142 and 599,999,400 ticks shown.
            ticksPerPixel = spanSoll.Ticks / pixelRange;
            spanIst = new TimeSpan(ticksPerPixel * pixelRange);
            // Sections must exist before the loop below places divisions in them.
            CreateScaleSegments();

            List<Division> divList = new List<Division>();

            //choose unit
            DateTime tmpTime = new DateTime(axis.manager.ViewHost.TimeSynchronizer.ServerToLocal(reference));

            string format = "HH:mm:ss";
            basePrecision = 0;

            DateTime firstDivTime;
            TimeSpan divSpan;
            // Aims at about twelve divisions: the span over 12 is rounded up to the next step of a
            // fixed ladder, which also fixes label format and basePrecision. 3 s gives 250 ms
            // steps, 60 s gives 5 s steps, 3 h gives 30 min steps.
            if (spanIst < TimeSpan.FromSeconds(12))
            {
                double ms = spanIst.TotalMilliseconds / 12;
                if (ms <= 0.01)
                {
                    ms = 0.01;
                    basePrecision = 6;
                    format = "HH:mm:ss.ffffff";
                }
                else if (ms <= 0.05)
                {
                    ms = 0.05;
                    basePrecision = 5;
                    format = "HH:mm:ss.fffff";
                }
                else if (ms <= .1)
                {
                    ms = .1;
                    basePrecision = 4;
                    format = "HH:mm:ss.ffff";
                }
                else if (ms <= .5)
                {
                    ms = .5;
                    basePrecision = 4;
                    format = "HH:mm:ss.ffff";
                }
                else if (ms <= 1.0)
                {
                    ms = 1.0;
                    basePrecision = 3;
                    format = "HH:mm:ss.fff";
                }
                else if (ms <= 5.0)
                {
                    ms = 5.0;
                    basePrecision = 3;
                    format = "HH:mm:ss.fff";
                }
                else if (ms <= 10.0)
                {
                    ms = 10.0;
                    basePrecision = 2;
                    format = "HH:mm:ss.ff";
                }
                else if (ms <= 50.0)
                {
                    ms = 50.0;
                    basePrecision = 2;
                    format = "HH:mm:ss.ff";
                }
                else if (ms <= 100.0)
                {
                    ms = 100.0;
                    basePrecision = 1;
                    format = "HH:mm:ss.f";
                }
                else if (ms <= 250.0)
                {
                    ms = 250.0;
                    basePrecision = 1;
                    format = "HH:mm:ss.ff";
                }
                else
                {
                    ms = 500.0;
                    basePrecision = 1;
                    format = "HH:mm:ss.f";
                }

                // firstDivTime is the reference's local time rounded down to a multiple of the
                // step, e.g. 12:00:03.437 with 50 ms steps becomes 12:00:03.400.
                firstDivTime = new DateTime(tmpTime.Year, tmpTime.Month, tmpTime.Day, tmpTime.Hour, tmpTime.Minute, tmpTime.Second);
                int msInt = (int)ms;
                if (msInt >= 1)
                {
                    firstDivTime = new DateTime(firstDivTime.Ticks + (tmpTime.Millisecond / msInt * msInt) * 10000L);
                    divSpan = TimeSpan.FromMilliseconds(ms);
                }
                else
                {
                    //milliticks here!
                    int msIntTemp = (int)(ms * 1000.0);
                    // Below one millisecond the rounding works in microseconds (ticks / 10): a
                    // 0.05 ms step becomes 50 microseconds and a divSpan of 500 ticks.
                    long ttTemp = (tmpTime.Ticks - firstDivTime.Ticks) / 10L;
                    firstDivTime = new DateTime(firstDivTime.Ticks + ((ttTemp / msIntTemp) * msIntTemp) * 10L);
                    //milliseconds * 10 to make ticks
                    divSpan = TimeSpan.FromTicks((long)(ms * 10000.0));
                }
            }
            else if (spanIst < TimeSpan.FromSeconds(360))
            {
                // Example: a 60 s span gives 5, so 5 s steps, and the reference's second is
                // rounded down to a multiple of 5.
                int secs = (int)spanIst.TotalSeconds / 12;
                if (secs <= 1)
                    secs = 1;
                else if (secs <= 5)
                    secs = 5;
                else if (secs <= 10)
                    secs = 10;
                else
                    secs = 30;

                firstDivTime = new DateTime(tmpTime.Year, tmpTime.Month, tmpTime.Day, tmpTime.Hour, tmpTime.Minute, (tmpTime.Second / secs * secs));
                divSpan = TimeSpan.FromSeconds(secs);
            }
            else
            {
                int mins = (int)spanIst.TotalMinutes / 12;
                if (mins <= 1)
                    mins = 1;
                else if (mins <= 5)
                    mins = 5;
                else if (mins <= 10)
                    mins = 10;
                else
                    mins = 30;

                firstDivTime = new DateTime(tmpTime.Year, tmpTime.Month, tmpTime.Day, tmpTime.Hour, (tmpTime.Minute / mins * mins), 0);
                divSpan = TimeSpan.FromMinutes(mins);
            }

            // Step as a fraction of the shown span, e.g. 5 s of 60 s gives about 0.083.
            tickPercentage = divSpan.Ticks / (double)spanIst.Ticks;

            DateTime rightDiv, leftBoundary;
            try
            {
                // Subtracting past DateTime.MinValue throws ArgumentOutOfRangeException; the catch
                // substitutes the current time, and the loop below recomputes leftBoundary per
                // section anyway.
                leftBoundary = tmpTime - spanIst;
            }
            catch(Exception)
            {
                leftBoundary = DateTime.Now;
            }

            if (divSpan.Ticks < 10000L)
                iStart = (int)Math.Ceiling((double)((tmpTime.Ticks - (tmpTime.Ticks / 10000L) * 10000L) / divSpan.Ticks));
            else if (divSpan.Milliseconds != 0)
                iStart = (int)Math.Ceiling((double)(tmpTime.Millisecond / divSpan.Milliseconds));
            else if (divSpan.Seconds != 0)
                iStart = (int)Math.Ceiling((double)(tmpTime.Second / divSpan.Seconds));
            else
                iStart = (int)Math.Ceiling((double)(tmpTime.Minute / divSpan.Minutes));
            // iStart counts whole steps from the start of the enclosing unit to the reference's
            // local time. The operands are integers, so the division truncates before
            // Math.Ceiling: second 37 with 5 s steps yields 7, and a 7,300-tick remainder with
            // 500-tick steps yields 14.
            foreach (ScaleSegment segment in scaleSegments)
            {
                long segmentRight = axis.manager.ViewHost.TimeSynchronizer.ServerToLocal(segment.xEnd);
                tmpTime = new DateTime(segmentRight);

                // The section's local end rounded down to a multiple of the step counted from
                // DateTime tick zero; divisions then step left until they pass the section's
                // start.
                rightDiv = new DateTime((segmentRight / divSpan.Ticks) * divSpan.Ticks);
                leftBoundary = tmpTime - TimeSpan.FromTicks(segment.xEnd - segment.xBegin) ;
                while (rightDiv >= leftBoundary)
                {
                    //Round(how many tickPixels are between now and div?) + pixelstart of div
                    double insertDivPoint = (int)(segment.pixelEnd - (tmpTime - rightDiv).Ticks / ticksPerPixel);
                    // Example: pixelEnd 1000, 600,000 ticks per pixel, section end 12:00:03.2 and
                    // 5 s steps put the first division at 12:00:00, 32,000,000 ticks or 53 pixels
                    // back, i.e. pixel 947, or pixelRange - 947 in reverse mode.
                    int divPoint = bReverse ? (int)(pixelRange - insertDivPoint) : (int)insertDivPoint;
                    divList.Add(new Scale.Division(divPoint, rightDiv.ToString(format)));
                    rightDiv -= divSpan;
                }
                if (bReverse)
                {
                    // Mirrored only after this section's divisions used the unmirrored values;
                    // GetTimestampAtPixel and GetPixelAtTimestamp expect this layout in reverse
                    // mode.
                    segment.pixelBegin = pixelRange - segment.pixelBegin;
                    segment.pixelEnd = pixelRange - segment.pixelEnd; 
                }
            }            

            return divList.ToArray();
        }

        public int SetReference(long newRef)
        {
            // Returns the pixel shift for a move within one data period, 0 when a snap lands on
            // the current reference, or -axis.pixelRange when the reference jumps. Without an axis
            // or data there is no snapping, and the move is rounded to whole pixels; before
            // CreateDivisions ticksPerPixel is 1, so the move is exact.
            if (axis == null || axis.SegmentBuffer == null || axis.SegmentBuffer.Count == 0)
            {
                long diff = newRef - reference;
                long shift = diff / ticksPerPixel;

                // Example: 600,000 ticks per pixel and a 1,500,000-tick request give shift 2, so
                // reference moves 1,200,000 ticks while lastPos keeps the exact request.
                reference += shift * ticksPerPixel;
                lastPos = newRef;
                return (int)shift;
            }
            
            SimpleRingBuffer<XSegment> xSegments = axis.SegmentBuffer;
            // If we follow online (newRef == Lastsegment.End), get last segment
            int i = GetSegmentIndex(newRef, xSegments, false);
            if(i >= 0)
            {
	            // Outcomes: both points inside one period shift by pixels. Past a finished last
	            // period, newRef snaps to that period's end. Past an unfinished last period,
	            // newRef is taken as given. In a gap before the last period, moving right snaps to
	            // the next period's start and moving left to period i's end. The empty else {}
	            // binds to the Finished test, so the else after it pairs with the last-period
	            // test.
	            XSegment xs  = xSegments[i];
	            // If we remain in the segment just dragged (shift should be minimal)
	            // or we can follow online and remain in the segment (maintain proportion)
                if ((xs.Contains(newRef) && xs.Contains(reference)))
                {
	                long diff = newRef - reference;
	                long shift = diff / ticksPerPixel;
	
	                reference += shift * ticksPerPixel;
	                lastPos = newRef;
	                return (int)shift;
                }
                
                // newRef lies outside an actual segment, so decide what to do
                if(!xs.Contains(newRef))
	                if(i == xSegments.Count-1)
	                	// it's the last segment, so if it's finished, snap to its end (i.e. grow to the right at fixed left margin)
	                	if(xs.Finished)
	                	{
	                	    // lastPos takes the snapped end, so LastPosition reports the snap
	                	    // rather than the request.
	                	    newRef = xs.End;
	                        lastPos = newRef;
	                        if (newRef == reference)
	                            return 0;
	                	    // if we want to go right and the reference can be kept
	                        if (newRef > reference && xs.Contains(reference))
	                        {
	                            // Reference still inside the finished last period: it moves right
	                            // to the period's end in whole pixels, like an in-period drag.
	                            long diff = newRef - reference;
	                            long shift = diff / ticksPerPixel;
	
	                            reference += shift * ticksPerPixel;
	                            return (int)shift;
	                        }
	                	}
	                	else {} // do nothing - non-finished last segment - we'll simply lose timebase in the gap
	                else
	                	// it's not the last segment - we've dragged into a gap or to a previous segment
	                	if(newRef > reference)
	                		// dragging right
	                	{ xs = xSegments[i+1]; newRef = xs.Begin; } // snap to beginning of next segment
	                	else
	                		// it can be a click (just setting the cursor/timebase) or a drag to the left
	                		newRef = xs.End; // snap to ending of the segment
            }
            // We set a new reference
            reference = newRef;
            // Every snapped or unsnapped jump ends here with the reference set exactly and a full
            // axis width reported as the shift.
            lastPos = newRef;
            return -axis.pixelRange;
        }

        public override bool Drag(int delta, int pixelRange)
        {
            if (bReverse)
                delta *= -1;

            // Example: a 100-pixel drag on a 1000-pixel axis showing 60 s moves the reference 6 s
            // earlier; reverse mode negates delta first.
            long shift = delta * spanIst.Ticks / pixelRange;
            SetReference(reference - shift);

            return true;
        }

        public override void Zoom(double delta)
        {
            // Each unit of delta changes the span by 3%: delta 1 on 60 s adds 1.8 s. Large
            // negative deltas can push the span below MinimumRange or negative, and the clamp
            // below catches both.
            long d = (long)(delta * 0.03 * spanSoll.Ticks);
            spanSoll = TimeSpan.FromTicks(spanSoll.Ticks + d);

            if (spanSoll < MinimumRange)
                spanSoll = MinimumRange;
        }

        public override Scale Zoom(double from, double to)
        {
            // from and to are fractions of the axis, so 0.25 to 0.75 on 60 s gives 30 s. The new
            // reference is looked up in the sections of the last CreateDivisions, since they are
            // not rebuilt until the next call; the axis must already be set.
            spanSoll = TimeSpan.FromTicks((long)((to - from) * spanSoll.Ticks));

            if (spanSoll < MinimumRange)
                spanSoll = MinimumRange;

            double toPixel = to * axis.pixelRange;
            reference = GetTimestampAtPixel(bReverse ? (int)(axis.pixelRange - toPixel) : (int)toPixel );
            lastPos = reference;

            return this;
        }

        public override Scale Clone()
        {
            // The constructor reads the current time, which the copied fields then overwrite.
            SegmentedScaleTime s = new SegmentedScaleTime(spanSoll);

            s.reference = reference;
            s.lastPos = lastPos;
            s.bReverse = bReverse;
            if (axis != null)
            {
                int iStart;
                double tickpct;
                // Running CreateDivisions on the shared axis gives the clone its own
                // ticksPerPixel, spanIst, sections and basePrecision, so it can convert pixels at
                // once.
                s.CreateDivisions(axis, axis.pixelRange, out iStart, out tickpct);
            }
            return s;
        }

        public override void SaveToXml(XmlTextWriter xmlOut)
        {
            // Only the requested span is stored; the loaded scale gets the current time as
            // reference, and direction and position are not restored.
            XmlHelper.AddElement(xmlOut, "Timespan", (double)spanSoll.Ticks);
        }

        public static SegmentedScaleTime LoadFromXml(XmlNode axisNode)
        {
            long ts = long.Parse(axisNode["Timespan"].InnerText);
            // The span goes through the constructor, so the MinimumRange clamp of the SpanSoll
            // setter is not applied here.
            return new SegmentedScaleTime(TimeSpan.FromTicks(ts));
        }

        /// <summary>
        /// Upper limit on fraction digits for both FormatValue overloads.
        /// </summary>
        private const int MaxPrecision = 6;

        /// <summary>
        /// Smallest span allowed by the setter and the zoom methods: 3000 ticks, i.e. 0.3 ms.
        /// </summary>
        private readonly static TimeSpan MinimumRange = TimeSpan.FromTicks(3000);
    }
}
