/*
 * Maps a double value range onto a pixel span, either linearly or in log10, and derives the axis
 * ticks and their texts. Create picks ScaleLin or ScaleLog, then sets the extremes before the
 * visible range, because SetRange clamps into the extremes. Every transform works in the forward
 * space of Fwd (identity or log10): it interpolates between Fwd(min) and Fwd(max) against
 * pixMin..pixMax and maps back with Inv. Zoom and Pan compute new bounds in that space and pass
 * them through SetChecked, which reports whether Min or Max changed. CalcTicks fills a
 * DoubleTickList of DoubleTick entries, and Format later rewrites their texts from the tick step
 * and the largest tick magnitude.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace qualelia.View.FFT
{
    /// <summary>
    /// A value range (Min..Max inside MinExtreme..MaxExtreme) mapped on a pixel range, linear or
    /// logarithmic; zooming, panning, tick calculation and tick formatting of the axes.
    /// </summary>
    internal abstract class ScaleDouble
    {
        /// <summary>
        /// min..max is the visible range and minExtreme..maxExtreme the allowed one; after
        /// SetRange, min and max lie inside the extremes except in the widening case.
        /// </summary>
        protected double min, max, minExtreme, maxExtreme;
        /// <summary>
        /// pixMax starts at 1 so the pixel span is non-zero before UpdatePixelRatio is first
        /// called.
        /// </summary>
        protected int pixMin, pixMax = 1;

        public static ScaleDouble Create(ScaleType type, double minExtreme, double maxExtreme)
        {
            return Create(type, minExtreme, maxExtreme, minExtreme, maxExtreme);
        }

        public static ScaleDouble Create(ScaleType type, double minExtreme, double maxExtreme, double min, double max)
        {
            ScaleDouble s = type == ScaleType.Logarithmic ? new ScaleLog() : new ScaleLin();
            // The extremes must be set first: with their default of 0..0, SetRange would clamp the
            // new range to nothing.
            s.SetExtremeRange(minExtreme, maxExtreme);
            s.SetRange(min, max);
            return s;
        }

        public abstract ScaleType Type { get; }
        protected abstract double Fwd(double v);
        protected abstract double Inv(double f);
        public abstract DoubleTickList CalcTicks(Axis axis);

        public double Min { get { return min; } }
        public double Max { get { return max; } }
        public double MinExtreme { get { return minExtreme; } }
        public double MaxExtreme { get { return maxExtreme; } }

        public ScaleDouble Clone()
        {
            // Every field is a value type, so this shallow copy is fully independent of the
            // original.
            return (ScaleDouble)MemberwiseClone();
        }

        public void SetExtremeRange(double minExtreme, double maxExtreme)
        {
            // Accepts the bounds in either order.
            this.minExtreme = Math.Min(minExtreme, maxExtreme);
            this.maxExtreme = Math.Max(minExtreme, maxExtreme);
        }

        public void SetRange(double min, double max)
        {
            if (min > max)
            {
                double t = min; min = max; max = t;
            }
            // Clamps into the extremes, e.g. SetRange(-5, 50) with extremes 0..100 gives 0..50.
            min = Math.Max(min, minExtreme);
            max = Math.Min(max, maxExtreme);
            // The negated comparison also catches NaN bounds and a range that clamping left empty
            // or reversed.
            if (!(max > min))
            {
                // an empty range: widen it around its value
                double d = min != 0 ? Math.Abs(min) * 0.1 : 1.0;
                // The widened bounds are clamped again: 5..5 inside 0..100 gives d = 0.5 and
                // 4.5..5.5, while 0..0 uses d = 1 and gives 0..1.
                min = Math.Max(minExtreme, min - d);
                max = Math.Min(maxExtreme, max + d);
            }
            this.min = min;
            this.max = max;
        }

        public void UpdatePixelRatio(int pixMin, int pixMax)
        {
            this.pixMin = pixMin;
            // Equal pixel bounds become a one-pixel span, so the divisions in both transforms
            // never divide by zero.
            this.pixMax = pixMax == pixMin ? pixMin + 1 : pixMax;
        }

        public int TransformToPixel(double value)
        {
            // Linear example: range 0..100 on pixels 0..500 puts 25 at 125. Log example: range
            // 1..1000 on pixels 0..300 puts 10 at (1 - 0) / (3 - 0) * 300 = 100.
            double p = pixMin + (Fwd(value) - Fwd(min)) / (Fwd(max) - Fwd(min)) * (pixMax - pixMin);
            // NaN is drawn at 0, and the result is kept within ±1E6 so the int cast cannot
            // overflow for values far outside the range.
            return (int)Math.Round(Math.Max(-1E6, Math.Min(1E6, double.IsNaN(p) ? 0 : p)));
        }

        public int[] TransformToPixel(double[] values)
        {
            int[] px = new int[values.Length];
            for (int i = 0; i < values.Length; i++)
                px[i] = TransformToPixel(values[i]);
            return px;
        }

        public double TransformToScale(int pixel)
        {
            // Inverse of TransformToPixel without rounding (pixel 125 gives 25 in the linear
            // example), so a round trip can differ by the rounding of the forward transform.
            return Inv(Fwd(min) + (double)(pixel - pixMin) / (pixMax - pixMin) * (Fwd(max) - Fwd(min)));
        }

        /// <summary>Zooms to the values between two pixels.</summary>
        public bool Zoom(int pixFrom, int pixTo)
        {
            // A zero-width selection changes nothing and reports false.
            if (pixFrom == pixTo)
                return false;
            // The two values may come in descending order; SetRange swaps them.
            return SetChecked(TransformToScale(pixFrom), TransformToScale(pixTo));
        }

        /// <summary>Scales the range by fctZoom around the point at fctZoomCenter (0..1 from Min).</summary>
        public bool Zoom(double fctZoomCenter, float fctZoom)
        {
            // Zooming in forward space keeps a log axis balanced in decades around the centre.
            double fMin = Fwd(min), fMax = Fwd(max);
            // c is the value that stays fixed. For example, range 0..100 with centre 0.5 and
            // fctZoom 0.5 gives c = 50 and a new range of 25..75; a factor above 1 widens the
            // range, and SetRange clamps it to the extremes.
            double c = fMin + fctZoomCenter * (fMax - fMin);
            return SetChecked(Inv(c - (c - fMin) * fctZoom), Inv(c + (fMax - c) * fctZoom));
        }

        /// <summary>Moves the range by the distance between two pixels, inside the extremes.</summary>
        public bool Pan(int pixFrom, int pixTo)
        {
            double fMin = Fwd(min), fMax = Fwd(max);
            // d is Fwd(value under pixFrom) minus Fwd(value under pixTo), so after the shift the
            // value that was under pixFrom appears under pixTo.
            double d = Fwd(TransformToScale(pixFrom)) - Fwd(TransformToScale(pixTo));
            // The shift is shortened at an extreme so the range keeps its width instead of being
            // clipped on one side: range 10..30 in 0..100 with d = -15 becomes d = -10 and gives
            // 0..20.
            if (Inv(fMin + d) < minExtreme)
                d = Fwd(minExtreme) - fMin;
            if (Inv(fMax + d) > maxExtreme)
                d = Fwd(maxExtreme) - fMax;
            return SetChecked(Inv(fMin + d), Inv(fMax + d));
        }

        private bool SetChecked(double newMin, double newMax)
        {
            double oldMin = min, oldMax = max;
            SetRange(newMin, newMax);
            // True only when a bound actually changed, including when SetRange clamped away the
            // whole request.
            return oldMin != min || oldMax != max;
        }

        /// <summary>Writes the texts of the ticks of the axis in the axis' notation.</summary>
        public void Format(Axis axis)
        {
            // Works on whatever list axis.Layout.TickList holds, not on a freshly computed one.
            DoubleTickList list = axis.Layout.TickList;
            double step = 0;
            // step becomes the first non-zero gap between a drawn, non-NaN tick and the tick
            // before it; it stays 0 with fewer than two ticks.
            for (int i = 1; i < list.ticks.Count; i++)
                if (list.ticks[i].drawTick && !double.IsNaN(list.ticks[i].value))
                {
                    step = Math.Abs(list.ticks[i].value - list.ticks[i - 1].value);
                    if (step > 0) break;
                }
            double big = 0;
            foreach (DoubleTick t in list.ticks)
                if (!double.IsNaN(t.value))
                    big = Math.Max(big, Math.Abs(t.value));
            Notation notation = axis.Layout.Notation;
            // In Auto mode, scientific notation is chosen when any |value| reaches 1E6 or the step
            // is below 1E-4.
            bool scientific = notation == Notation.Scientific ||
                (notation == Notation.Auto && (big >= 1E6 || (step > 0 && step < 1E-4)));
            // Decimals needed to show the step: 0.05 gives floor(-1.301) = -2, so 2 decimals, and
            // 20 gives 0; the 1E-9 stops a log10 just below an integer from adding one digit.
            int decimals = step > 0 ? Math.Max(0, (int)-Math.Floor(Math.Log10(step) + 1E-9)) : 0;
            foreach (DoubleTick t in list.ticks)
            {
                // Ticks given an empty text, such as the log scale's unlabelled ticks, stay
                // unlabelled.
                if (double.IsNaN(t.value) || t.text == "")
                    continue;
                // A residue within 1E-9 of a step of zero prints as 0 rather than as a tiny value.
                double v = Math.Abs(t.value) < step * 1E-9 ? 0 : t.value;
                // "F" precision is capped at 15; the scientific pattern shows up to three mantissa
                // decimals, e.g. 1234567 becomes 1.235E+6.
                t.text = scientific ? v.ToString("0.###E+0") : v.ToString("F" + Math.Min(decimals, 15));
            }
        }
    }

    internal class ScaleLin : ScaleDouble
    {
        public override ScaleType Type { get { return ScaleType.Linear; } }
        protected override double Fwd(double v) { return v; }
        protected override double Inv(double f) { return f; }

        /// <summary>Ticks at a round step (1, 2 or 5 times a power of ten) about 50 pixels apart.</summary>
        public override DoubleTickList CalcTicks(Axis axis)
        {
            DoubleTickList list = new DoubleTickList();
            // Pixel span is at least 1.
            int range = Math.Max(1, axis.Control.PixelRange);
            // Aims at one tick about every 50 pixels: 0..100 over 500 pixels gives 10 intervals
            // and a raw step of 10.
            double raw = (max - min) / Math.Max(1, range / 50);
            double mag = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            // Rounds raw up to 1, 2, 5 or 10 times its power of ten: a raw step of 13 gives mag 10
            // and ratio 1.3, so the step is 20.
            double step = raw / mag <= 1 ? mag : raw / mag <= 2 ? 2 * mag : raw / mag <= 5 ? 5 * mag : 10 * mag;
            // An empty range or a non-finite range produces an unusable step and an empty list.
            if (double.IsNaN(step) || double.IsInfinity(step) || step <= 0)
                return list;
            // Index of the first multiple of the step at or above min; min 3 with step 20 gives
            // ceil(0.15) = 1, a first tick at 20. The -1E-9 keeps an exact multiple from being
            // skipped.
            long first = (long)Math.Ceiling(min / step - 1E-9);
            list.linStartIndex = (int)first;
            // Pixel distance of one step, forced to at least 1.
            list.linTickFct = Math.Abs(TransformToPixel(min + step) - TransformToPixel(min));
            if (list.linTickFct == 0) list.linTickFct = 1;
            // Runs while i*step is within max (with tolerance) and stops at 1000 ticks.
            for (long i = first; i * step <= max + step * 1E-9 && list.ticks.Count < 1000; i++)
            {
                double v = i * step;
                list.ticks.Add(new DoubleTick(TransformToPixel(v), v));
            }
            return list;
        }
    }

    internal class ScaleLog : ScaleDouble
    {
        public override ScaleType Type { get { return ScaleType.Logarithmic; } }
        /// <summary>
        /// Values at or below 0 are floored at 1E-300, so log10 stays finite at -300.
        /// </summary>
        protected override double Fwd(double v) { return Math.Log10(Math.Max(v, 1E-300)); }
        protected override double Inv(double f) { return Math.Pow(10, f); }

        /// <summary>Ticks at 1..9 times each power of ten; only the powers of ten get a text.</summary>
        public override DoubleTickList CalcTicks(Axis axis)
        {
            DoubleTickList list = new DoubleTickList();
            // Decades covering the range: 3..2000 gives lo = 0 and hi = ceil(3.301) = 4.
            int lo = (int)Math.Floor(Fwd(min)), hi = (int)Math.Ceiling(Fwd(max));
            for (int e = lo; e <= hi && list.ticks.Count < 1000; e++)
                for (int m = 1; m < 10; m++)
                {
                    double v = m * Math.Pow(10, e);
                    // A relative tolerance of 1E-9 keeps the bounds themselves; for 3..2000 the
                    // list becomes 3..9, 10..90, 100..900, 1000 and 2000.
                    if (v < min * (1 - 1E-9) || v > max * (1 + 1E-9))
                        continue;
                    DoubleTick t = new DoubleTick(TransformToPixel(v), v);
                    // Only the powers of ten keep the constructor's text; the others get "", which
                    // Format skips.
                    if (m != 1)
                        t.text = "";
                    list.ticks.Add(t);
                }
            // The log scale sets a fixed factor of 1 and leaves linStartIndex at 0.
            list.linTickFct = 1;
            return list;
        }
    }

    /// <summary>
    /// A tick's pixel position, value and label; the label starts as value.ToString() in the
    /// current culture, and drawTick starts true.
    /// </summary>
    internal class DoubleTick
    {
        public int pos;
        public double value;
        public string text;
        public bool drawTick = true;

        public DoubleTick(int pos, double value)
        {
            this.pos = pos;
            this.value = value;
            this.text = value.ToString();
        }

        public DoubleTick Clone()
        {
            // Shallow copy is enough because every field is a value type or an immutable string.
            return (DoubleTick)MemberwiseClone();
        }
    }

    internal class DoubleTickList
    {
        public List<DoubleTick> ticks = new List<DoubleTick>();
        public int linStartIndex;
        public double linTickFct = 1;

        public DoubleTickList Clone()
        {
            DoubleTickList l = (DoubleTickList)MemberwiseClone();
            // Clones each tick as well, so changing a cloned tick leaves the original list
            // untouched.
            l.ticks = ticks.ConvertAll(t => t.Clone());
            return l;
        }

        public override string ToString()
        {
            StringBuilder b = new StringBuilder();
            foreach (DoubleTick t in ticks)
                b.AppendLine("[" + t.pos + "," + t.value + ",\"" + t.text + "\"]");
            return b.ToString();
        }
    }
}
