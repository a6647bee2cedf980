using System;
using System.Collections.Generic;
#if DEBUG_LOG
using qualelia.Logging;
#endif

namespace qualelia.View.selleTro
{
    internal class LinDoubleScale : AxisScale
    {
        public const double MIN_RANGE = 0.000001;
        public const double MAX_RANGE = 1e30;

        public const int PIXEL_LIMIT = 16384; // the dotnet internal limit is around 32767

        #region private members

        private int pixMin;
        private double ratio; // (PixMax-PixMin)/(max - min)
        private double min, max;

        #endregion

        #region Constructor, properties, etc.

        public LinDoubleScale(double min, double max)
        {
            this.min = min;
            this.max = max;
            ValidateRange();
        }

        public bool AutoScale(double newMin, double newMax, float toll)
        {
            double tollRange = (max - min) * toll;
            if (newMax <= max && newMax >= max - tollRange && newMin >= min && newMin <= min + tollRange)
                return false;

            if (newMin == newMax)
            {
                newMin -= 10.0;
                newMax += 10.0;
            }

            tollRange = (newMax - newMin) * toll;
            SetRange(newMin - tollRange, newMax + tollRange);
            return true;
        }

        public bool AutoIncreaseScale(double newMin, double newMax, float toll)
        {
            double tollRange = (newMax - newMin) * toll;
            newMin -= tollRange;
            newMax += tollRange;
            if (min <= newMin && max >= newMax)
                return false;
            if (min < newMin)
                newMin = min;
            if (max > newMax)
                newMax = max;
            
            SetRange(newMin, newMax);
            return true;
        }

        public double Min
        {
            get { return min; }
        }
        public double Max
        {
            get { return max; }
        }
        #endregion

        #region Pixel transformation

        public void ValidateRange()
        {
            if (max - min < MIN_RANGE)
                max = min + MIN_RANGE;
            else if (max - min > MAX_RANGE)
                max = min + MAX_RANGE;
        }

        override public void UpdatePixelRatio(int pixMin, int pixMax)
        {
            this.pixMin = pixMin;
            ratio = (pixMax - pixMin) / (max - min);
        }

        public void SetRange(double newMin, double newMax)
        {
            // ratio should be constant => pixel range of scale should remain constant
            double pixRange = ratio * (max - min);

            // set properties 
            min = newMin;
            max = newMax;
            ValidateRange();

            // calc ratio
            ratio = pixRange / (max - min);
        }

        #endregion

        // ticks
        private string RemoveZeros(string str)
        {
            int exp = str.IndexOf("e");
            if (exp >= 0)
            {
                int i = exp + 1;
                while (i < str.Length - 1 && str[i + 1] == '0')
                    i++;
                if (i == str.Length - 1) // exponent: only zeros
                    return str.Substring(0, exp);
                else if (i > exp + 1) // exponent: has some zeros
                    return str.Remove(exp + 2, i - exp - 1);
            }
            return str;
        }

        override public ScaleTick[] CalculateTicks(Axis axis, out int iStart, out double tickPercentage)
        {
            if (axis.Control.PixelRange == 0)
            {
                iStart = 0;
                tickPercentage = 0;
                return new ScaleTick[0];
            }

            tickPercentage = 1;
            List<ScaleTick> ticks = new List<ScaleTick>();
            double dist = 1.0;

            // check size of range
            double range = max - min;

            int exp = (int)Math.Floor(Math.Log10(range));
            double mant = range / Math.Pow(10, exp);
            dist *= range / mant;

            // check if scientific notation is needed
            bool useSci;
            if (axis.Layout.NumberNotation == AxisLayout.Notation.Scientific)
                useSci = true;
            else if (axis.Layout.NumberNotation == AxisLayout.Notation.Standard)
                useSci = false;
            else 
                useSci = (Math.Abs(min) > 100000 || Math.Abs(max) > 100000 || range < 0.0001);

            // nr of digits after 0 for the first even mant is 1 - exp
            int nrdigits = 1 - exp;
            if (useSci)
            {
                // init nr of digits to max value
                int exp1 = (int)Math.Floor(Math.Log10(dist/Math.Max(Math.Abs(min),Math.Abs(max))));
                nrdigits = -exp1; 
            }

            // get right dist
            if (mant <= 1.25)
                dist *= 0.1;
            else if (mant < 2.5)
            {
                dist *= 0.25;
                nrdigits++;
            }
            else if (mant < 6.0) // between 2.5 and 6
                dist *= 0.5;
            else // between 6 and 10
                nrdigits--;

            nrdigits = Math.Max(0, nrdigits);

            // get first number to show
            double first = dist * Math.Ceiling(min / dist);

            tickPercentage = (float)(dist / range);

            String strFormat = useSci ? "{{0:e{0}}}" : "{{0:f{0}}}";
            strFormat = String.Format(strFormat, nrdigits);

            for (double i = first; i <= max; i += dist)
                ticks.Add(new ScaleTick(TransformToPixel(i), RemoveZeros(String.Format(strFormat, i))));

            if (dist != 0)
                iStart = (int)Math.Ceiling(min / dist);
            else
                iStart = 0;

            return ticks.ToArray();
        }

        public int TransformToPixel(double scaleValue)
        {
            return Math.Min(PIXEL_LIMIT,Math.Max((int)Math.Floor((scaleValue - min) * ratio) + pixMin, -PIXEL_LIMIT));
        }

        public void TransformToPixel(FastList<int> pixels, SampleBuffer buffer, int iFrom, int iTo, int iSkip, out float minValue, out float maxValue)
        {
            pixels.Clear();
            minValue = float.MaxValue;
            maxValue = float.MinValue;
            if (iTo - iFrom + 1 < 5000)
            {
                for (int i = iFrom; i <= iTo; i+=iSkip)
                {
                    if (buffer[i] < minValue)
                        minValue = buffer[i];
                    if (buffer[i] > maxValue)
                        maxValue = buffer[i];
                    pixels.Add(pixMin + (int)Math.Floor((buffer[i] - min) * ratio));
                }
            }
            else
            {
                for (int i = iFrom; i <= iTo; i+=iSkip)
                {
                    if (buffer[i] < minValue)
                        minValue = buffer[i];
                    if (buffer[i] > maxValue)
                        maxValue = buffer[i];
                    pixels.Add(pixMin + (int)((buffer[i] - min) * ratio));
                }
            }
        }

        public void TransformToPixel(FastList<int> pixels, SampleBuffer buffer, long oFirst, long oLast, int tbBase, int tbCurve,  out float minValue, out float maxValue)
        {
            pixels.Clear();
            minValue = float.MaxValue;
            maxValue = float.MinValue;

            oFirst -= buffer.TimeRefOffset;
            oLast -= (buffer.TimeRefOffset + tbCurve);

            float value;
            int i;

            for (long offset = oFirst; offset <= oLast; offset += tbBase) // buffer offset
            {
                i = (int)(offset / tbCurve) + 1;
                value = buffer[i] + (float)((i * (long)tbCurve - offset)) / tbCurve * (buffer[i - 1] - buffer[i]); // linear approximation
                if (value < minValue)
                    minValue = value;
                if (value > maxValue)
                    maxValue = value;
                pixels.Add(pixMin + (int)((value - min) * ratio));
            }
        }

        public double TransformToScale(int pixValue)
        {
            return min + (0.5 + pixValue - pixMin) / ratio;
        }

        #region Zoom and pan

        public override bool Zoom(double fctZoomCenter, double fctZoom)
        {
            if (fctZoomCenter < 0 || fctZoomCenter > 1 || fctZoom < 0.5 || fctZoom > 2)
                return false;

            // center = min + range*fctZoomCenter
            double center = min + (max - min) * fctZoomCenter;

            // new mind and max values
            double range = (max - min) * fctZoom;
            double newMin, newMax;
            if (range < MIN_RANGE)
            {
                newMin = center - MIN_RANGE / 2.0;
                newMax = center + MIN_RANGE / 2.0;
            }
            else if (range > MAX_RANGE)
            {
                newMin = center - MAX_RANGE / 2.0;
                newMax = center + MAX_RANGE / 2.0;
            }
            else
            {
                newMin = center - range / 2.0;
                newMax = center + range / 2.0;
            }
            if (newMin == min && newMax == max)
                return false;

            // update ratio (constant ancor position and pixel range)
            ratio *= (max - min) / (newMax - newMin);

            // set properties 
            min = newMin;
            max = newMax;
            return true;
        }

        public override void Zoom(int pixFrom, int pixTo)
        {
            double from = TransformToScale(pixFrom);
            double to = TransformToScale(pixTo);

            // keep pixel range
            double pixRange = ratio * (max - min);

            // set range
            min = from < to ? from : to;
            max = from < to ? to : from;
            if (max - min < MIN_RANGE)
            {
                min += (max - min - MIN_RANGE) / 2;
                max = min + MIN_RANGE;
            }

            // update ratio
            ratio = pixRange / (max - min);
        }

        public override bool Pan(int pixFrom, int pixTo)
        {
            // calc from and to in scale order
            double from = TransformToScale(pixFrom);
            double to = TransformToScale(pixTo);

            min += from - to;
            max += from - to;
            return true;
        }
        #endregion

        #region clone
        public override AxisScale Clone()
        {
            return new LinDoubleScale(min, max) { pixMin = pixMin, ratio = ratio };
        }
        #endregion

    }
}
