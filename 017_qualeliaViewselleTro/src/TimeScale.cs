using System;
using System.Collections.Generic;
using System.Windows.Forms;
#if DEBUG_LOG
using qualelia.Logging;
#endif

namespace qualelia.View.selleTro
{
    internal class TimeScale : AxisScale
    {
        // min(Min|Max)Extreme specify the extreme range for the value axes of qualeliaView
        public const long MIN_EXTREME_RANGE = 500000L; // 50 ms, because of upsample + mulitplier, this is the minimum
        public const long MAX_EXTREME_RANGE = 1000000000L; // 100 seconds
        // minRange specifies the minimum 
        public const long MIN_RANGE = 3000L; // 300 us -> 1024 channels = 0.31 seconds

        #region private members
        long max; // associated with PixMax
        long range;
        long maxExtreme;
        long extremeRange;

        private double ratio; // (PixMax-PixMin) / (Max - Min)
        private int pixMax;
        private bool centered;

        #endregion

        #region Constructor, properties, etc.
        private TimeScale()
        {
        }

        public TimeScale(long max, long requestedRange, long maxExtreme, long extremeRange, bool centered)
        {
            this.maxExtreme = maxExtreme;
            this.extremeRange = extremeRange;
            ValidateExtremeRange();

            this.max = max;
            range = requestedRange;
            ValidateRange();

            this.centered = centered;
        }

        private void ValidateExtremeRange()
        {
            if (extremeRange < MIN_EXTREME_RANGE) 
                extremeRange = MIN_EXTREME_RANGE;
        }

        private void ValidateRange()
        {
            if (range > extremeRange)
                range = extremeRange;
            else if (range < MIN_RANGE) 
                range = MIN_RANGE;

            if (max > maxExtreme)
                max = maxExtreme;
            else if (max - range < maxExtreme - extremeRange)
                max = maxExtreme - extremeRange + range;
        }

        override public void UpdatePixelRatio(int pixMin, int pixMax)
        {
            this.pixMax = pixMax;
            ratio = ((double)pixMax - pixMin) / range;
        }


        public long MinExtreme
        {
            get { return maxExtreme - extremeRange; }
        }
        public long MaxExtreme
        {
            get { return maxExtreme; }
        }
        public long ExtremeRange
        {
            get { return extremeRange; }
        }

        // should keep ratio
        public void SetExtremeRange(long extremeRange, long maxExtreme)
        {
            // set properties 
            this.maxExtreme = maxExtreme;
            this.extremeRange = extremeRange;
            ValidateExtremeRange();

            // ratio should be constant => pixel range of scale should remain constant
            double pixRange = ratio * range;
            ValidateRange();
            // calc ratio
            ratio = pixRange / range;
        }

        public long Min
        {
            get { return max - range; }
        }
        public long Max
        {
            get { return max; }
        }
        public long Range
        {
            get { return range; }
        }

        // should keep ratio
        public void SetRange(long newRange, long newMax)
        {
            // ratio should be constant => pixel range of scale should remain constant
            double pixRange = ratio * range;

            // set properties 
            max = newMax;
            range = newRange;
            ValidateRange();

            // calc ratio
            ratio = pixRange / range;
        }
        #endregion

        #region Pixel transformation

        public int TransformToPixel(long scaleValue)
        {
            return pixMax - (int)Math.Ceiling((max - scaleValue) * ratio);
        }

        public void TransformToPixel(FastList<int> pixels, long value, int count, int timebase)
        {
            pixels.Clear();
            if (count < 5000)
            {
                for (int i = 0; i < count; i++)
                {
                    pixels.Add(pixMax - (int)Math.Ceiling((max - value) * ratio));
                    value -= timebase;
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    pixels.Add(pixMax - (int)((max - value) * ratio));
                    value -= timebase;
                }
            }
        }

        public long TransformToScale(int pixValue)
        {
            return max - (long)((0.5 + pixMax - pixValue) / ratio);
        }
        #endregion

        #region Ticks
        public bool Centered
        {
            get { return centered; }
            set { centered = value; }
        }

        override public ScaleTick[] CalculateTicks(Axis axis, out int iStart, out double tickPercentage)
        {
            if (axis.Control.PixelRange == 0)
            {
                iStart = 0;
                tickPercentage = 0;
                return new ScaleTick[0];
            }

            TimeSpan span = TimeSpan.FromTicks(range);
            TimeSpan dist;
            DateTime maxTime = new DateTime(Math.Abs(max)); // ?? time is stored wrong, get absolute value to check the wrong sign
            DateTime firstTime;
            String strFormat = "HH:mm:ss";

            if (span < TimeSpan.FromSeconds(12)) // total range less than 12 seconds -> millisecond precision
            {
                double msDist = span.TotalMilliseconds / 12.0;
                
                // calc ticks
                if (msDist <= 0.01)
                {
                    msDist = 0.01;
                    strFormat = centered ? "ss.ffffff" : "HH:mm:ss.ffffff";
                }
                else if (msDist <= 0.05)
                {
                    msDist = 0.05;
                    strFormat = centered ? "ss.fffff" : "HH:mm:ss.fffff";
                }
                else if (msDist <= 0.1)
                {
                    msDist = 0.1;
                    strFormat = centered ? "ss.ffff" : "HH:mm:ss.ffff";
                }
                else if (msDist <= 0.5)
                {
                    msDist = 0.5;
                    strFormat = centered ? "ss.ffff" : "HH:mm:ss.ffff";
                }
                else if (msDist <= 1)
                {
                    msDist = 1;
                    strFormat = centered ? "ss.fff" : "HH:mm:ss.fff";
                }
                else if (msDist <= 5)
                {
                    msDist = 5;
                    strFormat = centered ? "ss.fff" : "HH:mm:ss.fff";
                }
                else if (msDist <= 10)
                {
                    msDist = 10;
                    strFormat = centered ? "ss.ff" : "HH:mm:ss.ff";
                }
                else if (msDist <= 50)
                {
                    msDist = 50;
                    strFormat = centered ? "ss.ff" : "HH:mm:ss.ff";
                }
                else if (msDist <= 100)
                {
                    msDist = 100;
                    strFormat = centered ? "ss.f" : "HH:mm:ss.f";
                }
                else if (msDist <= 250)
                {
                    msDist = 250;
                    strFormat = centered ? "ss.ff" : "HH:mm:ss.ff";
                }
                else // currently > 250
                {
                    msDist = 500;
                    strFormat = centered ? "ss.f" : "HH:mm:ss.f";
                }

                // calculate start to show ticks
                // round to integral 
                firstTime = new DateTime(maxTime.Year, maxTime.Month, maxTime.Day, maxTime.Hour, maxTime.Minute, maxTime.Second);
                
                int iMsDist = (int)msDist;
                if (iMsDist >= 1)
                {
                    firstTime = new DateTime(firstTime.Ticks + maxTime.Millisecond / iMsDist * iMsDist * TimeSpan.TicksPerMillisecond);
                    dist = TimeSpan.FromMilliseconds(msDist);
                }
                else
                {
                    int iIntv = (int)(msDist * 1000.0);
                    long microsec = (maxTime.Ticks - firstTime.Ticks) / 10;
                    firstTime = new DateTime(firstTime.Ticks + microsec / iIntv * iIntv * 10);
                    dist = TimeSpan.FromTicks((long)(msDist * TimeSpan.TicksPerMillisecond));
                }
            }
            else if (span < TimeSpan.FromSeconds(360)) // total range less than 6 minutes (=360 seconds) -> second prescision
            {
                strFormat = centered ? "mm:ss" : "HH:mm:ss";
                
                // check which seconds interval is used
                int sec = (int)(span.TotalSeconds / 12);

                if (sec <= 1)
                    sec = 1;
                else if (sec <= 5)
                    sec = 5;
                else if (sec <= 10)
                    sec = 10;
                else
                    sec = 30;

                // round down
                firstTime = new DateTime(maxTime.Year, maxTime.Month, maxTime.Day, maxTime.Hour, maxTime.Minute, maxTime.Second / sec * sec);
                dist = TimeSpan.FromSeconds(sec);
            }
            else // minute precision
            {
                int min = (int)span.TotalMinutes / 12;

                // round down
                if (min <= 1)
                    min = 1;
                else if (min <= 5)
                    min = 5;
                else if (min <= 10)
                    min = 10;
                else
                    min = 30;

                firstTime = new DateTime(maxTime.Year, maxTime.Month, maxTime.Day, maxTime.Hour, maxTime.Minute / min * min, 0);
                dist = TimeSpan.FromMinutes(min);
            }
            
            tickPercentage = (double)dist.Ticks / span.Ticks;

            List<ScaleTick> retVal = new List<ScaleTick>();

            // calculate ticks
            if (max < 0) // all negative
            {
                DateTime tMax = new DateTime(-Min);
                
                // start rounding up
                if (firstTime < maxTime)
                    firstTime += dist;

                // calc ticks
                while (firstTime <= tMax)
                {
                    retVal.Add(new ScaleTick(TransformToPixel(-firstTime.Ticks), "-" + firstTime.ToString(strFormat)));
                    firstTime += dist;
                }
            }
            else if (Min < 0) // straddles zero
            {
                DateTime tMin = new DateTime(-Min);
                DateTime tDist = new DateTime(dist.Ticks);
                // start rounding down;
                while (firstTime >= tDist)
                {
                    retVal.Add(new ScaleTick(TransformToPixel(firstTime.Ticks), firstTime.ToString(strFormat)));
                    firstTime -= dist;
                }
                // process 0 tick
                if (firstTime.Ticks == 0)
                    retVal.Add(new ScaleTick(TransformToPixel(firstTime.Ticks), firstTime.ToString(strFormat)));
                // start negative ticks.
                firstTime = new DateTime(dist.Ticks - firstTime.Ticks);
                while (firstTime <= tMin)
                {
                    retVal.Add(new ScaleTick(TransformToPixel(-firstTime.Ticks), "-" + firstTime.ToString(strFormat)));
                    firstTime += dist;
                }
            }
            else // all positive
            {
                DateTime tMin = Min > dist.Ticks ? new DateTime(Min) : new DateTime(dist.Ticks);
                while (firstTime >= tMin)
                {
                    retVal.Add(new ScaleTick(TransformToPixel(firstTime.Ticks), firstTime.ToString(strFormat)));
                    firstTime -= dist;
                }
            }

            // calculate iStart
            // convert every thing with respect to smallest interval
            if (dist.Ticks < TimeSpan.TicksPerMillisecond)
                iStart = (int)Math.Ceiling((double)((maxTime.Ticks - maxTime.Ticks / TimeSpan.TicksPerMillisecond * TimeSpan.TicksPerMillisecond) / dist.Ticks));
            else if (dist.Milliseconds != 0)
                iStart = (int)Math.Ceiling((double)(maxTime.Millisecond / dist.Milliseconds));
            else if (dist.Seconds != 0)
                iStart = (int)Math.Ceiling((double)(maxTime.Second / dist.Seconds));
            else // min != 0
                iStart = (int)Math.Ceiling((double)(maxTime.Minute / dist.Minutes));

            // return
            return retVal.ToArray();
        }

        #endregion

        #region Zoom, pan, and clone
        public override bool Zoom(double fctZoomCenter, double fctZoom)
        {
            if (fctZoomCenter < 0 || fctZoomCenter > 1 || fctZoom < 0.5 || fctZoom > 2)
                return false;

            // backup old values
            long maxOld = max;
            long rangeOld = range;

            long center = max - (long)((1.0 - fctZoomCenter) * range);
            double pixRange = ratio * range;

            range = (long)(fctZoom * range);
            if (range > extremeRange)
                range = extremeRange;
            else if (range < MIN_RANGE)
                range = MIN_RANGE;

            max = center + range / 2;
            if (max > maxExtreme)
                max = maxExtreme;
            else if (max - range < maxExtreme - extremeRange)
                max = maxExtreme - extremeRange + range;

            ratio = pixRange / range;
            if (rangeOld == range && maxOld == max)
                return false;
            return true;
        }

        public override void Zoom(int pixFrom, int pixTo)
        {
            long newTMax = TransformToScale(pixFrom);
            long newTMin = TransformToScale(pixTo);

            // set new range
            long timeStart = newTMax < newTMin ? newTMax : newTMin;
            long timeEnd = newTMax < newTMin ? newTMin : newTMax;

            // keep constant ratio
            double pixRectRange = ratio * range;

            range = timeEnd - timeStart;
            if (range < MIN_RANGE)
                range = MIN_RANGE;

            ratio = pixRectRange / range;

            max = timeStart + (timeEnd - timeStart) / 2 + range / 2;
            if (max > maxExtreme)
                max = maxExtreme;
            else if (max - range < maxExtreme - extremeRange)
                max = maxExtreme - extremeRange + range;
        }

        public override bool Pan(int pixFrom, int pixTo)
        {
            // calc from and to in scale order to prevent rounding errors!!
            long from = TransformToScale(pixFrom);
            long to = TransformToScale(pixTo);

            // backup old
            long parMaxOld = max;
            long parRangeOld = range;

            SetRange(range, max + from - to);

            if (parRangeOld == range && max == parMaxOld)
                return false;

            return true;
        }
        #endregion

        #region Clone

        public override AxisScale Clone()
        {
            return new TimeScale { max = max, 
                                   range = range,
                                   maxExtreme = maxExtreme,
                                   extremeRange = extremeRange,
                                   ratio = ratio,
                                   pixMax = pixMax,
                                   centered = centered
            };
        }
        #endregion
        
        #region Pan Extreme

        public void PanExtreme(long nrTicks)
        {
            maxExtreme += nrTicks;
            max += nrTicks;
        }

        public void PanExtreme(int pixFrom, int pixTo)
        {
            // calc from and to in scale order to prevent rounding errors!!
            long from = TransformToScale(pixFrom);
            long to = TransformToScale(pixTo);
            PanExtreme(from - to);
        }

        #endregion
    }
}
