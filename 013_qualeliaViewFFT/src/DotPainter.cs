/*
 * Draws each FFT result as small square dots, one per group of nearby bins, and keeps one prepared
 * rectangle set per plane. Add maps the visible bin range to x pixels, thins the bins with
 * CalcVisibleDots, and colours each dot in the curve colour or by Y and X zones. It then appends
 * the set to a list capped at PlaneCount. Paint picks a set by plane index: the Graphics overload
 * handles printing and translucent fill, and the device-context overload draws through GDI on
 * screen.
 */
using System;
using System.Collections.Generic;
using qualelia.FFT.Managed;
using qualelia.View.Utility;
using System.Drawing;

namespace qualelia.View.FFT
{
    class DotPainter : Painter
    {
        /// <summary>
        /// Each dot is a square reaching dotRadius pixels each way from its centre, so 2 gives a
        /// span of 4 pixels per side.
        /// </summary>
        const int dotRadius = 2;
        /// <summary>
        /// How many x pixels a bin may lie from the kept dot and still be merged into it.
        /// </summary>
        const int dotCohesion = 2;
        /// <summary>
        /// One rectangle set per Add, oldest first; Add, RemoveLast and Clear keep it in step with
        /// the plane count.
        /// </summary>
        List<ColorRectSet> zData;
        public DotPainter(Manager manager, Curve curve)
            : base(manager, curve)
        {
            zData = new List<ColorRectSet>();
        }

        /// <summary>
        /// Slot k of the returned array is the pixel of bin iMin + k, which CalcVisibleDots pairs
        /// with the data array.
        /// </summary>
        int[] CalcDotPixels(int iMin, int iMax, double deltaFreq, AxisBase bAxis)
        {
            double[] freqValues = new double[iMax - iMin + 1];            
            double tempFreq = iMin * deltaFreq;
            for (int i = 0; i < freqValues.Length; i++)
            {
                freqValues[i] = tempFreq;
                tempFreq += deltaFreq;
            }
            return bAxis.CurrentScale.TransformToPixel(freqValues);            
        }

        List<PointBin> CalcVisibleDots(int[] binPixels, int iMin, int iMax, 
            double[] values, double deltaFreq, AxisBase bAxis, AxisValue vAxis)
        {
            // Keeps one dot and skips following bins while they stay within dotCohesion pixels in
            // x and filterYValue in value of it; the first bin outside either limit emits the kept
            // dot and becomes the new one.
            ScaleDouble ySc = vAxis.CurrentScale;
            List<PointBin> result = new List<PointBin>(Math.Min(bAxis.Control.PixelRange, binPixels.Length));

            if (binPixels.Length > 0)
            {
                double minY = ySc.Min;
                double maxY = ySc.Max;
                // filterYValue is the value span of two vertical pixels, and Math.Max keeps a zero
                // pixel range from dividing by zero. Example: an axis from 0 to 100 over 200
                // pixels gives 1.0.
                double filterYValue = (maxY - minY) * 2 / Math.Max(1, (vAxis.Control.PixelRange));

                int xPixel = binPixels[0];
                double localValue = values[iMin];
                double xValue = iMin * deltaFreq;

                for (int i = iMin + 1, j = 1; i <= iMax; i++, j++)
                {
                    // Example: with a kept dot at pixel 50, value 10 and filter 1.0, a bin at
                    // pixel 52, value 10.5 is merged, while one at pixel 53 or with value 11.2
                    // emits the dot.
                    if (binPixels[j] < xPixel - dotCohesion || binPixels[j] > xPixel + dotCohesion
                        || values[i] < localValue - filterYValue || values[i] > localValue + filterYValue)
                    {
                        // The emitted dot keeps the frequency, value and pixel of the bin that
                        // started it, not those of the bins merged into it.
                        result.Add(new PointBin(xValue, localValue, xPixel, ySc.TransformToPixel(localValue)));
                        xPixel = binPixels[j];
                        xValue = i * deltaFreq;
                        localValue = values[i];
                    }
                }

                // The last kept dot is emitted after the loop unless its value is NaN.
                if (!Double.IsNaN(localValue))
                    result.Add(new PointBin(xValue, localValue, xPixel, ySc.TransformToPixel(localValue)));
            }

            return result;
        }

        void ApplyNoZones(List<PointBin> visibleDots, ColorRectSet colRectSet)
        {
            Color col = manager.Res.colorPool[curve.ColorIndex];

            foreach (PointBin point in visibleDots)
            {
                colRectSet.Add(point.pxX - dotRadius, point.pxY - dotRadius,
                    point.pxX + dotRadius, point.pxY + dotRadius, col);
            }
        }

        void ApplyZonesY(List<PointBin> visibleDots, ColorRectSet colRectSet)
        {
            int iZoneY;
            int i;            

            foreach (PointBin point in visibleDots)
            {
                // Each dot takes the colour of the last zone whose min is at or below its value;
                // dots below every zone are skipped here and left to ApplyZonesX.
                iZoneY = -1;
                for (i = visibleZonesY.Count - 1; i >= 0; i--)
                    if (point.y >= visibleZonesY[i].min)
                    {
                        iZoneY = i;
                        break;
                    }

                if (iZoneY != -1)
                    colRectSet.Add(point.pxX - dotRadius, point.pxY - dotRadius,
                        point.pxX + dotRadius, point.pxY + dotRadius, visibleZonesY[iZoneY].color);
            }
        }

        void ApplyZonesX(List<PointBin> visibleDots, ColorRectSet colRectSet, double maxValue)
        {
            // Walks the dots and X zones together: dots left of a zone's min keep the curve
            // colour, dots left of its max take the zone colour, and dots after the last zone keep
            // the curve colour. Only dots below maxValue are added. Boundaries are strict and no
            // point is shared between runs.
            Color[] cp = manager.Res.colorPool;
            int iMin = 0, iZoneX = 0;
          
            PointBin point;
            while (iMin < visibleDots.Count && iZoneX < visibleZonesX.Count)
            {
                if (iMin < visibleDots.Count && visibleDots[iMin].x < visibleZonesX[iZoneX].min)
                {
                    while (iMin < visibleDots.Count && visibleDots[iMin].x < visibleZonesX[iZoneX].min)
                    {
                        point = visibleDots[iMin++];

                        if (point.y < maxValue)
                            colRectSet.Add(point.pxX - dotRadius, point.pxY - dotRadius,
                                point.pxX + dotRadius, point.pxY + dotRadius, cp[curve.ColorIndex]);
                    }
                }

                if (iMin < visibleDots.Count && visibleDots[iMin].x < visibleZonesX[iZoneX].max)
                {
                    while (iMin < visibleDots.Count && visibleDots[iMin].x < visibleZonesX[iZoneX].max)
                    {
                        point = visibleDots[iMin++];

                        if (point.y < maxValue)
                            colRectSet.Add(point.pxX - dotRadius, point.pxY - dotRadius,
                                point.pxX + dotRadius, point.pxY + dotRadius, visibleZonesX[iZoneX].color);
                    }
                }

                iZoneX++;
            }

            while (iMin < visibleDots.Count)
            {
                point = visibleDots[iMin++];

                if (point.y < maxValue)
                    colRectSet.Add(point.pxX - dotRadius, point.pxY - dotRadius,
                        point.pxX + dotRadius, point.pxY + dotRadius, cp[curve.ColorIndex]);
            }
        }

        public override void Add(CurveData curveData)
        {
            base.Add(curveData);

            // Trims the oldest entries so the list holds at most PlaneCount sets after this Add.
            if (zData.Count >= manager.LayoutManager.PlaneCount)
                zData.RemoveRange(0, zData.Count - manager.LayoutManager.PlaneCount + 1);

            double delta = curveData.DeltaFreq;
            
            AxisBase bAxis = manager.AbManager.BaseAxis;
            AxisValue vAxis = manager.AcManager.GetValueAxis(curve);

            int iMin = (int)Math.Max(0, bAxis.CurrentScale.Min / delta);
            // The last bin is the base-axis max divided by the bin width, truncated and clamped to
            // the last data index, with no extra bin past the edge.
            int iMax = (int)Math.Min(curveData.Result.Data.Length - 1, bAxis.CurrentScale.Max / delta);

            ColorRectSet colRectSet;
            if (iMin > iMax)
            {
                // An empty set is still stored so every Add adds exactly one entry and plane
                // indices stay aligned.
                colRectSet = new ColorRectSet(0, manager.LayoutManager.BaseAlign);
            }
            else
            {
                int[] pixelBins = CalcDotPixels(iMin, iMax, delta, bAxis);
                List<PointBin> visibleDots = CalcVisibleDots(pixelBins, iMin, iMax,
                    curveData.Result.Data, delta, bAxis, vAxis);

                colRectSet = new ColorRectSet(visibleDots.Count / 4,
                    manager.LayoutManager.BaseAlign);

                if (visibleZonesY.Count == 0 && visibleZonesX.Count == 0)
                {
                    ApplyNoZones(visibleDots, colRectSet);
                }
                else
                {
                    // Double.MaxValue stays when there are no Y zones; otherwise X-zone colouring
                    // applies only to dots below the first Y zone's min.
                    double maxValue = Double.MaxValue;

                    if (visibleZonesY.Count > 0)
                    {
                        maxValue = visibleZonesY[0].min;

                        ApplyZonesY(visibleDots, colRectSet);
                    }

                    if (maxValue > vAxis.CurrentScale.Min)
                        ApplyZonesX(visibleDots, colRectSet, maxValue);
                }
            }

            colRectSet.FinishAdd(curve.FillStyle == FillStyle.Trans, manager.View.Printing);

            zData.Add(colRectSet);
        }

        protected override void RemoveLast()
        {
            if (zData.Count > 0)
                zData.RemoveAt(zData.Count - 1);
        }
               
        void PaintPlus(Graphics gfx, ColorRectSet colRectSet, bool drawFrame)
        {
            Pen p = null;
            Brush b = null;
            // For each colour group, the rectangles are outlined only when drawFrame is set and
            // filled unless the fill style is None.
            for (int i = 0; i < colRectSet.Count; i++)
            {
                Color col = colRectSet.GetColor(i);
                Rectangle[] rects = colRectSet.GetRectangles(i);
                if (drawFrame)
                {
                    p = manager.ResManager.ManagedPen(col);
                    gfx.DrawRectangles(p, rects);
                }
                if (curve.FillStyle != FillStyle.None)
                {
                    
                    b = manager.ResManager.ManagedBrush(col, curve.FillStyle == FillStyle.Trans);
                    gfx.FillRectangles(b, rects);
                }
            }
        }

        void PaintGdi(IntPtr hdc, ColorRectSet colRectSet, bool nullBrush)
        {
            if (colRectSet.Count > 0)
            {
                // The first group is drawn outside the loop so the pen and brush it replaces are
                // kept and selected back at the end. Styles other than Opaque select the hollow
                // brush, so only dot outlines are drawn.
                IntPtr hollowBrush = Gdi32.GetStockObject(Gdi32.NULL_BRUSH);

                Color col = colRectSet.GetColor(0);
                RECT[] rects = colRectSet.GetRects(0);
                IntPtr prevPen = Gdi32.SelectObject(hdc, manager.ResManager.NativePen(col));
                IntPtr prevBrush = Gdi32.SelectObject(hdc, nullBrush ? hollowBrush : manager.ResManager.NativeBrush(col));
                Gdi32.Rectangles(hdc, rects, rects.Length);

                for (int i = 1; i < colRectSet.Count; i++)
                {
                    col = colRectSet.GetColor(i);
                    rects = colRectSet.GetRects(i);
                    Gdi32.SelectObject(hdc, manager.ResManager.NativePen(col));
                    Gdi32.SelectObject(hdc, nullBrush ? hollowBrush : manager.ResManager.NativeBrush(col));
                    Gdi32.Rectangles(hdc, rects, rects.Length);
                }

                Gdi32.SelectObject(hdc, prevBrush);
                Gdi32.SelectObject(hdc, prevPen);
                Gdi32.DeleteObject(hollowBrush);
            }
        }

        public override void Paint(Graphics gfx, int zIndex)
        {
            // Maps the caller's plane index onto the stored sets so plane PlaneCount - 1 is the
            // newest; indices that fall outside the list draw nothing.
            zIndex += zData.Count - manager.LayoutManager.PlaneCount;

            if (curve.IsActive() && zIndex >= 0 && zIndex < zData.Count)
            {
                ColorRectSet colRectSet = zData[zIndex];
                // When printing, dots are outlined and filled here; on screen this overload only
                // adds the translucent fill, and the device-context overload draws the outlines.
                if (manager.View.Printing)
                {
                    PaintPlus(gfx, colRectSet, true);
                }
                else
                {
                    if (curve.FillStyle == FillStyle.Trans)
                        PaintPlus(gfx, colRectSet, false);
                }
            }
        }

        public override void Paint(IntPtr hdc, int zIndex)
        {
            zIndex += zData.Count - manager.LayoutManager.PlaneCount;

            if (curve.IsActive() && zIndex >= 0 && zIndex < zData.Count)
            {
                ColorRectSet colRectSet = zData[zIndex];
                if (!manager.View.Printing)
                {
                    PaintGdi(hdc, colRectSet, curve.FillStyle != FillStyle.Opaque);
                }
            }
        }

        public override CurveStyle CurveStyle
        {
            get { return CurveStyle.Dots; }            
        }

        public override void Clear()
        {
            zData.Clear();
        }
    }
}
