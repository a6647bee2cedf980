/*
 * Time scale of the trend graph's X axis: a window of SpanSoll that ends at Reference (server
 * ticks). CreateDivisions derives ticks per pixel from the span and the pixel width and puts a
 * labelled division on every multiple of a step chosen for about twelve divisions. SetReference
 * moves the window in whole pixels and returns the shift, which the axis scrolls by.
 * LimitedScaleTime is the variant read from layouts with axis type TimeLimited.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// The window always ends at reference, and spanIst is the span actually shown, which
    /// CreateDivisions rounds down to whole pixels.
    /// </summary>
    [Serializable]
    public class ScaleTime : Scale, ITimeScale
    {
        protected long reference;
        /// <summary>
        /// The requested span. The SpanSoll setter raises it to at least MinimumRange, but the
        /// constructor stores the given span unchecked.
        /// </summary>
        protected TimeSpan spanSoll;
        /// <summary>
        /// Set to ticksPerPixel * pixelRange by CreateDivisions. With spanSoll 100,000,000 ticks
        /// (10 s) and 300 pixels, ticksPerPixel is 333,333 and spanIst is 99,999,900 ticks.
        /// </summary>
        protected TimeSpan spanIst;
        /// <summary>
        /// Stays 1 until the first CreateDivisions, so any SetReference before then moves the
        /// window by single ticks.
        /// </summary>
        protected long ticksPerPixel;
        protected int basePrecision;

        /// <summary>
        /// Caps the digits FormatValue prints. basePrecision itself can reach 7.
        /// </summary>
        private const int MaxPrecision = 6;
        private readonly static TimeSpan MinimumRange = TimeSpan.FromTicks(3000);

        /// <summary>
        /// Candidate division spacings in ascending order. CreateDivisions takes the first one that
        /// yields at most twelve divisions, and falls back to one day for spans over twelve days.
        /// </summary>
        private static readonly TimeSpan[] Steps = {
            TimeSpan.FromTicks(100), TimeSpan.FromTicks(500), TimeSpan.FromTicks(1000), TimeSpan.FromTicks(5000),
            TimeSpan.FromMilliseconds(1), TimeSpan.FromMilliseconds(5), TimeSpan.FromMilliseconds(10), TimeSpan.FromMilliseconds(50),
            TimeSpan.FromMilliseconds(100), TimeSpan.FromMilliseconds(250), TimeSpan.FromMilliseconds(500),
            TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(30),
            TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(30),
            TimeSpan.FromHours(1), TimeSpan.FromHours(6), TimeSpan.FromDays(1) };

        public ScaleTime(TimeSpan span)
        {
            // The window starts out ending at the current local time, converted to server ticks
            // through the default host's synchronizer.
            reference = GraphManViewPlugin.DefaultHost.TimeSynchronizer.LocalToServer(DateTime.Now.Ticks);
            spanSoll = span;
            spanIst = span;
            ticksPerPixel = 1;
        }

        public long Reference { get { return reference; } }

        public long YTicks { get { return reference; } }

        /// <summary>
        /// The start of the window, one actual span before its end.
        /// </summary>
        public long XTicks { get { return reference - spanIst.Ticks; } }

        public override double X { get { return XTicks; } }

        public override double Y { get { return YTicks; } }

        public virtual TimeSpan SpanSoll
        {
            get { return spanSoll; }
            set
            {
                spanSoll = value < MinimumRange ? MinimumRange : value;
                // Resets spanIst to the request until the next CreateDivisions rounds it to the
                // pixel width again.
                spanIst = spanSoll;
            }
        }

        /// <summary>
        /// Moves the end of the window to newRef in whole pixels; returns the shift in pixels.
        /// </summary>
        public int SetReference(long newRef)
        {
            // Integer division drops the sub-pixel remainder, which the next call counts again.
            // With ticksPerPixel 1000 and a gap of 2500 ticks, the shift is 2, reference moves
            // 2000 ticks and 500 ticks stay pending.
            long shift = (newRef - reference) / ticksPerPixel;
            reference += shift * ticksPerPixel;
            return (int)shift;
        }

        public override bool Equals(object o)
        {
            ScaleTime st = o as ScaleTime;
            // spanIst and ticksPerPixel are left out, so two scales that differ only in their last
            // layout still compare equal.
            return !ReferenceEquals(st, null) && st.spanSoll == spanSoll && st.bReverse == bReverse && st.reference == reference;
        }

        public override int GetHashCode()
        {
            return (int)reference;
        }

        public override bool IsEqualRange(Scale scale)
        {
            ScaleTime st = scale as ScaleTime;
            // Ignores reference, so windows of the same length and direction match even when they
            // end at different times.
            return !ReferenceEquals(st, null) && st.spanSoll == spanSoll && st.bReverse == bReverse;
        }

        public override Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
        {
            bReverse = axis.Reverse;
            iStart = 0;
            tickPercentage = 0.0;
            if (pixelRange <= 0)
                return new Division[0];

            // At least 1, so a span shorter than the pixel width still lays out, with spanIst then
            // equal to pixelRange ticks.
            ticksPerPixel = Math.Max(1, spanSoll.Ticks / pixelRange);
            spanIst = new TimeSpan(ticksPerPixel * pixelRange);

            TimeSpan divSpan = Steps[Steps.Length - 1];
            // For a 60 s span, 5 s * 12 = 60 s is the first step that reaches it, so divSpan is 5
            // s.
            foreach (TimeSpan step in Steps)
            {
                if (step.Ticks * 12 >= spanIst.Ticks)
                {
                    divSpan = step;
                    break;
                }
            }
            basePrecision = 0;
            // Counts the fraction digits divSpan needs by dividing the unit by 10 until divSpan is
            // a multiple of it. For 250 ms (2,500,000 ticks), neither 10,000,000 nor 1,000,000
            // divides it but 100,000 does, so basePrecision is 2.
            for (long unit = TimeSpan.TicksPerSecond; basePrecision < 7 && divSpan.Ticks % unit != 0; unit /= 10)
                basePrecision++;
            string format = basePrecision > 0 ? "HH:mm:ss." + new string('f', basePrecision) : "HH:mm:ss";

            long localEnd = reference;
            // Labels are drawn in local time. Without a manager or synchronizer, the server ticks
            // are used as they are.
            if (axis.manager != null && axis.manager.ViewHost.TimeSynchronizer != null)
                localEnd = axis.manager.ViewHost.TimeSynchronizer.ServerToLocal(reference);
            long localBegin = localEnd - spanIst.Ticks;

            List<Division> divList = new List<Division>();
            // Starts at the last multiple of divSpan at or before the window end and walks left
            // until it passes the window start.
            long kRight = localEnd / divSpan.Ticks;
            for (long k = kRight; k * divSpan.Ticks >= localBegin; k--)
            {
                long div = k * divSpan.Ticks;
                // The window end maps to pixelRange and its start to 0. For 300 pixels and 333,333
                // ticks per pixel, a division 50,000,000 ticks before the end lands at 150.
                int pos = (int)(pixelRange - (localEnd - div) / ticksPerPixel);
                if (bReverse)
                    pos = pixelRange - pos;
                divList.Add(new Division(pos, new DateTime(div).ToString(format)));
            }

            // The layout thins labels on the counter iStart - index, which here equals k, so the
            // same times keep their labels while the axis scrolls.
            iStart = (int)(kRight % 720720);
            // The share of the span covered by one division, for example 5 s / 60 s ≈ 0.083.
            tickPercentage = divSpan.Ticks / (double)spanIst.Ticks;
            return divList.ToArray();
        }

        /// <summary>
        /// The timestamp is in server ticks and is shown in local time when a synchronizer exists.
        /// Extra digits are added to the label precision, up to MaxPrecision.
        /// </summary>
        public virtual string FormatValue(GraphManager manager, long timestamp, int extraPrecision)
        {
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
            int precision = Math.Min(MaxPrecision, basePrecision + extraPrecision);
            // Prints the value unchanged with the combined precision and appends "s". For example,
            // 1.5 with basePrecision 2 and extraPrecision 1 gives "1.500s".
            return value.ToString("f" + precision.ToString()) + "s";
        }

        public override bool Drag(int delta, int pixelRange)
        {
            if (bReverse)
                delta *= -1;
            // A drag of delta pixels moves the end back by that share of the span. For 60 s over
            // 600 pixels, 10 pixels move it 1 s. SetReference then rounds the move to whole
            // pixels.
            long shift = delta * spanIst.Ticks / pixelRange;
            SetReference(reference - shift);
            return true;
        }

        public override void Zoom(double delta)
        {
            // Each unit of delta changes the span by 3%.
            SpanSoll = TimeSpan.FromTicks(spanSoll.Ticks + (long)(delta * 0.03 * spanSoll.Ticks));
        }

        public override Scale Zoom(double from, double to)
        {
            ScaleTime s = (ScaleTime)Clone();
            // The new window ends at fraction to of the current one and covers to - from of it.
            // For 60 s with from 0.25 and to 0.75, it ends 45 s after XTicks and spans 30 s.
            s.reference = XTicks + (long)(to * spanIst.Ticks);
            s.SpanSoll = TimeSpan.FromTicks((long)((to - from) * spanIst.Ticks));
            return s;
        }

        public override Scale Clone()
        {
            return (ScaleTime)MemberwiseClone();
        }

        public override void SaveToXml(XmlTextWriter xmlOut)
        {
            // Only the span is stored. A loaded scale ends at the time of loading, through the
            // constructor.
            XmlHelper.AddElement(xmlOut, "Timespan", (double)spanSoll.Ticks);
        }

        public static ScaleTime LoadFromXml(XmlNode axisNode)
        {
            // Falls back to the preferred time range when the element is absent. The value is not
            // raised to MinimumRange here.
            return new ScaleTime(TimeSpan.FromTicks((long)XmlHelper.LoadElementDouble(axisNode, "Timespan", Preferences.TimeAxis.Range.Ticks)));
        }
    }

    [Serializable]
    public class LimitedScaleTime : ScaleTime
    {
        public LimitedScaleTime(TimeSpan span) : base(span)
        {
        }

        /// <summary>
        /// Hides the base loader so that layouts of this axis type get a LimitedScaleTime with the
        /// same span handling.
        /// </summary>
        public static new LimitedScaleTime LoadFromXml(XmlNode axisNode)
        {
            return new LimitedScaleTime(TimeSpan.FromTicks((long)XmlHelper.LoadElementDouble(axisNode, "Timespan", Preferences.TimeAxis.Range.Ticks)));
        }
    }
}
