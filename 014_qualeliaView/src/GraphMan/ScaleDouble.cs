/*
 * Linear value scale of a Y, Z or colour axis, from X (bottom) to Y (top). CreateDivisions puts a
 * major tick on every multiple of a 1/2/5 step (or on the axis's manual ticks), Drag shifts the
 * range by a pixel distance, the zooms change the range around its centre or to a part of it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using qualelia.View.Common;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    [Serializable]
    public class ScaleDouble : Scale
    {
        protected double x;
        protected double y;

        /// <summary>
        /// Fraction digits of the major step of the last CreateDivisions.
        /// </summary>
        protected int basePrecision;

        public ScaleDouble(double x, double y)
        {
            this.x = x;
            this.y = y;
            basePrecision = 2;
        }

        public override double X { get { return x; } }

        public override double Y { get { return y; } }

        /// <summary>
        /// Sets a new range; returns true when it changed. An empty range is widened by one unit on
        /// both sides.
        /// </summary>
        public bool SetXY(float newX, float newY)
        {
            double nx = newX, ny = newY;
            if (nx >= ny)
            {
                nx -= 1;
                ny += 1;
            }
            if (nx == x && ny == y)
                return false;
            x = nx;
            y = ny;
            return true;
        }

        public override bool Equals(object o)
        {
            ScaleDouble sd = o as ScaleDouble;
            return !ReferenceEquals(sd, null) && sd.x == x && sd.y == y && sd.bReverse == bReverse;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ y.GetHashCode();
        }

        public override bool IsEqualRange(Scale scale)
        {
            ScaleDouble sd = scale as ScaleDouble;
            return !ReferenceEquals(sd, null) && sd.x == x && sd.y == y;
        }

        public override Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
        {
            bReverse = axis.Reverse;
            iStart = 0;
            tickPercentage = 0.0;
            double range = y - x;
            List<Division> divList = new List<Division>();
            if (pixelRange <= 0 || !(range > 0) || double.IsInfinity(range))
                return divList.ToArray();

            double reference = 0.0;
            double step = NiceStep(range / 10.0);
            int nrMinor = 0;
            YAxis yAxis = axis as YAxis;
            if (yAxis != null && yAxis.Config.UseManualTicks && yAxis.Config.ManualTickMajorStep > 0 &&
                range / yAxis.Config.ManualTickMajorStep <= pixelRange)
            {
                reference = yAxis.Config.ManualTickReference;
                step = yAxis.Config.ManualTickMajorStep;
                nrMinor = Math.Max(0, yAxis.Config.ManualTickNrMinor);
                if (range / step * (nrMinor + 1) > pixelRange)
                    nrMinor = 0;
            }

            basePrecision = Math.Max(0, (int)Math.Ceiling(-Math.Log10(step) - 1e-9));
            double minorStep = step / (nrMinor + 1);
            long first = (long)Math.Ceiling((x - reference) / minorStep - 1e-9);
            long last = (long)Math.Floor((y - reference) / minorStep + 1e-9);
            ScientificMode mode = axis.DisplayMode;
            for (long k = first; k <= last; k++)
            {
                double v = reference + k * minorStep;
                bool major = (k % (nrMinor + 1)) == 0;
                double p = (v - x) / range * pixelRange;
                int pos = (int)Math.Round(bReverse ? pixelRange - p : p);
                divList.Add(new Division(pos, major ? FormatLabel(v, step, mode) : "", !major));
            }

            // Labels are thinned by the layout on the counter iStart - index, which here equals -k,
            // so the same values keep their labels while the scale moves.
            iStart = (int)(-first % 720720);
            tickPercentage = minorStep / range;
            return divList.ToArray();
        }

        private static double NiceStep(double rough)
        {
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            double n = rough / magnitude;
            if (n <= 1) return magnitude;
            if (n <= 2) return 2 * magnitude;
            if (n <= 5) return 5 * magnitude;
            return 10 * magnitude;
        }

        private string FormatLabel(double value, double step, ScientificMode mode)
        {
            if (Math.Abs(value) < step * 1e-9)
                value = 0.0;
            bool scientific = mode == ScientificMode.Always ||
                (mode == ScientificMode.Auto && (Math.Abs(value) >= 1e6 || step < 1e-4));
            if (scientific)
                return value.ToString("0.###E+0", CultureInfo.CurrentCulture);
            return value.ToString("f" + basePrecision.ToString(), CultureInfo.CurrentCulture);
        }

        public override string FormatValue(double value, int extraPrecision)
        {
            return value.ToString("f" + (basePrecision + extraPrecision).ToString());
        }

        public override bool Drag(int delta, int pixelRange)
        {
            if (pixelRange <= 0)
                return false;
            if (bReverse)
                delta = -delta;
            double shift = delta * (y - x) / pixelRange;
            x -= shift;
            y -= shift;
            return true;
        }

        public override void Zoom(double delta)
        {
            // Each unit of delta changes the range by 3% around its centre.
            double d = delta * 0.03 * (y - x);
            x -= d / 2;
            y += d / 2;
        }

        public override Scale Zoom(double from, double to)
        {
            double range = y - x;
            ScaleDouble s = new ScaleDouble(x + from * range, x + to * range);
            s.bReverse = bReverse;
            return s;
        }

        public override Scale Clone()
        {
            return (ScaleDouble)MemberwiseClone();
        }

        public override void SaveToXml(XmlTextWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "ScaleMin", x);
            XmlHelper.AddElement(xmlOut, "ScaleMax", y);
        }

        public static ScaleDouble LoadFromXml(XmlNode axisNode)
        {
            return new ScaleDouble(XmlHelper.LoadElementDouble(axisNode, "ScaleMin", 0.0),
                XmlHelper.LoadElementDouble(axisNode, "ScaleMax", 100.0));
        }
    }
}
