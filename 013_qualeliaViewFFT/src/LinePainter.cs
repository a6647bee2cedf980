/*
 * Turns each FFT result passed to Add into vertical line segments and keeps one ColorRectSet per
 * depth plane, trimmed to PlaneCount. Bins are placed at their center frequency. Bins on the same
 * pixel column merge into one line holding the largest value, drawn from that value down to the
 * value axis minimum. Lines are colored by Y zones, X zones or the curve color. Screen drawing
 * uses GDI with a null brush, and printing uses Graphics pens, so only outlines are ever drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.FFT.Managed;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    internal class LinePainter : Painter
    {
        /// <summary>
        /// Holds one finished set per Add call, oldest first, so the newest set is always last.
        /// </summary>
        private List<ColorRectSet> zData;

        public LinePainter(Manager manager, Curve curve)
            : base(manager, curve)
        {
            this.zData = new List<ColorRectSet>();
        }

        /// <summary>
        /// Maps each bin's center frequency i*deltaFreq to a base-axis pixel: deltaFreq 10 and iMin
        /// 3 give 30, 40, 50 and so on.
        /// </summary>
        private int[] CalcLinePixels(int iMin, int iMax, double deltaFreq, AxisBase bAxis)
        {
            double[] binMin = new double[iMax - iMin + 1];
            double f = iMin * deltaFreq;
            for (int i = 0; i < binMin.Length; i++)
            {
                binMin[i] = f;
                f += deltaFreq;
            }
            return bAxis.CurrentScale.TransformToPixel(binMin);
        }

        /// <summary>
        /// Groups consecutive bins that map to the same pixel and keeps the largest value with its
        /// frequency. Each group becomes one PointBin at that pixel. Example: pixels [7,7,8] and
        /// values [2,5,1] give a point at 7 with value 5, then a point at 8 with value 1. binPixels
        /// must hold iMax-iMin+1 entries, and j tracks i.
        /// </summary>
        private List<PointBin> CalcVisibleLines(int[] binPixels, int iMin, int iMax, double[] values, double deltaFreq, AxisBase bAxis, AxisValue vAxis)
        {
            ScaleDouble vScale = vAxis.CurrentScale;
            List<PointBin> visibleLines = new List<PointBin>(Math.Min(bAxis.Control.PixelRange, binPixels.Length));
            if (binPixels.Length > 0)
            {
                int unsafePixel = binPixels[0];
                double max = values[iMin];
                double xMax = iMin * deltaFreq;

                for (int i = iMin + 1, j = 1; i <= iMax; i++, j++)
                {
                    if (unsafePixel != binPixels[j])
                    {
                        // The closed group's point is emitted before the state is reset to the bin
                        // that opened the new pixel.
                        visibleLines.Add(new PointBin(xMax, max, unsafePixel, vScale.TransformToPixel(max)));
                        unsafePixel = binPixels[j];
                        xMax = i * deltaFreq;
                        max = values[i];
                    }
                    else if (values[i] > max)
                    {
                        max = values[i];
                        xMax = i * deltaFreq;
                    }
                }
                // The last group is emitted here; it is skipped if its value is NaN.
                if (!double.IsNaN(max))
                    visibleLines.Add(new PointBin(xMax, max, unsafePixel, vScale.TransformToPixel(max)));
            }

            return visibleLines;
        }

        /// <summary>
        /// Each line is a zero-width rectangle (x1 equals x2) from the point's pixel down to the
        /// value axis minimum pixel.
        /// </summary>
        private void ApplyNoZones(List<PointBin> visibleLines, ColorRectSet colRectSet, int vAxisMinPx)
        {
            Color color = manager.Res.colorPool[curve.ColorIndex];
            foreach (PointBin line in visibleLines)
                colRectSet.Add(line.pxX, line.pxY, line.pxX, vAxisMinPx, color);
        }

        /// <summary>
        /// Uses the same rule as for bars. The search picks the last zone in the list whose min the
        /// value reaches, draws from the point down to that zone's pxMin in its color, and then
        /// draws every earlier zone in full. A value below every zone's min gets no segment.
        /// </summary>
        private void ApplyZonesY(List<PointBin> visibleLines, ColorRectSet colRectSet)
        {
            int index, i;
            foreach (PointBin line in visibleLines)
            {
                index = -1;
                for (i = visibleZonesY.Count - 1; i >= 0; i--)
                {
                    if (line.y >= visibleZonesY[i].min)
                    {
                        index = i;
                        break;
                    }
                }
                if (index >= 0)
                    colRectSet.Add(line.pxX, line.pxY, line.pxX, visibleZonesY[index].pxMin, visibleZonesY[index].color);
                for (i = index - 1; i >= 0; i--)
                    colRectSet.Add(line.pxX, visibleZonesY[i].pxMax, line.pxX, visibleZonesY[i].pxMin, visibleZonesY[i].color);
            }
        }

        /// <summary>
        /// Single forward merge of lines with X zones, compared on bin frequency. Lines before the
        /// current zone's min get the curve color, lines before its max get the zone color, and
        /// lines after the last zone get the curve color. Values above vMax are cut at vMax's
        /// pixel, leaving the upper part to the Y-zone segments.
        /// </summary>
        private void ApplyZonesX(List<PointBin> visibleLines, ColorRectSet colRectSet, double vMax, AxisValue vAxis)
        {
            Color[] colors = manager.Res.colorPool;
            int pxMin = vAxis.Control.PixelMin;
            int pxMax = vAxis.CurrentScale.TransformToPixel(vMax);

            PointBin line;
            int iLine = 0;
            int iZone = 0;
            while (iLine < visibleLines.Count && iZone < visibleZonesX.Count)
            {
                while (iLine < visibleLines.Count && visibleLines[iLine].x < visibleZonesX[iZone].min)
                {
                    line = visibleLines[iLine++];
                    colRectSet.Add(line.pxX, line.y > vMax ? pxMax : line.pxY, line.pxX, pxMin, colors[curve.ColorIndex]);
                }
                while (iLine < visibleLines.Count && visibleLines[iLine].x < visibleZonesX[iZone].max)
                {
                    line = visibleLines[iLine++];
                    colRectSet.Add(line.pxX, line.y > vMax ? pxMax : line.pxY, line.pxX, pxMin, visibleZonesX[iZone].color);
                }
                iZone++;
            }
            while (iLine < visibleLines.Count)
            {
                line = visibleLines[iLine++];
                colRectSet.Add(line.pxX, line.y > vMax ? pxMax : line.pxY, line.pxX, pxMin, colors[curve.ColorIndex]);
            }
        }

        /// <summary>
        /// base.Add must run first because it refills the visible zone lists. Only bins whose
        /// center lies within the axis range are used. Example: deltaFreq 10, Min 25 and Max 98
        /// give iMin 2 and iMax 9, with iMax capped at the last data index.
        /// </summary>
        public override void Add(CurveData curveData)
        {
            base.Add(curveData);

            // Trims the list so that it holds at most PlaneCount sets after the append below.
            if (zData.Count >= manager.LayoutManager.PlaneCount)
                zData.RemoveRange(0, zData.Count - manager.LayoutManager.PlaneCount + 1);

            double deltaFreq = curveData.DeltaFreq;
            AxisBase bAxis = manager.AbManager.BaseAxis;
            AxisValue vAxis = manager.AcManager.GetValueAxis(curve);
            int iMin = (int)Math.Max(0d, bAxis.CurrentScale.Min / deltaFreq);
            int iMax = (int)Math.Min(curveData.Result.Data.Length - 1, bAxis.CurrentScale.Max / deltaFreq);

            ColorRectSet colRectSet;
            // An empty set is still finalized and appended, so each Add call fills exactly one
            // plane slot.
            if (iMin > iMax)
                colRectSet = new ColorRectSet(0, manager.LayoutManager.BaseAlign);
            else
            {
                int[] linePixels = CalcLinePixels(iMin, iMax, deltaFreq, bAxis);
                List<PointBin> visibleLines = CalcVisibleLines(linePixels, iMin, iMax, curveData.Result.Data, deltaFreq, bAxis, vAxis);
                colRectSet = new ColorRectSet(visibleLines.Count / 4, manager.LayoutManager.BaseAlign);

                if (this.visibleZonesY.Count == 0 && this.visibleZonesX.Count == 0)
                    ApplyNoZones(visibleLines, colRectSet, vAxis.Control.PixelMin);
                else
                {
                    // With Y zones, X coloring applies only below the first Y zone's min, and only
                    // if that limit lies above the value axis minimum.
                    double transformationLimit = double.MaxValue;
                    if (this.visibleZonesY.Count > 0)
                    {
                        transformationLimit = visibleZonesY[0].min;
                        ApplyZonesY(visibleLines, colRectSet);
                    }
                    if (transformationLimit > vAxis.CurrentScale.Min)
                        ApplyZonesX(visibleLines, colRectSet, transformationLimit, vAxis);
                }
            }

            // Rectangle copies, and the widening of zero-width lines to 1, are needed only for
            // printing, because the screen path uses the RECT arrays.
            colRectSet.FinishAdd(manager.View.Printing, manager.View.Printing);
            this.zData.Add(colRectSet);
        }

        /// <summary>
        /// Drops the newest set; Replace calls it before adding new data.
        /// </summary>
        protected override void RemoveLast()
        {
            if (zData.Count > 0)
                zData.RemoveAt(zData.Count - 1);
        }

        /// <summary>
        /// Draws outlines only, with one pen per color group.
        /// </summary>
        private void PaintPlus(Graphics gfx, ColorRectSet colRectSet)
        {
            Pen pen = null;
            Rectangle[] rects;
            Color color;
            for (int i = 0; i < colRectSet.Count; i++)
            {
                color = colRectSet.GetColor(i);
                rects = colRectSet.GetRectangles(i);

                pen = manager.ResManager.ManagedPen(color);
                gfx.DrawRectangles(pen, rects);
            }
        }

        /// <summary>
        /// Selects the stock null brush once and changes only the pen per color. The previously
        /// selected pen and brush are restored afterwards.
        /// </summary>
        private void PaintGdi(IntPtr hdc, ColorRectSet colRectSet)
        {
            if (colRectSet.Count > 0)
            {
                IntPtr stock = Gdi32.GetStockObject(Gdi32.NULL_BRUSH);

                Color color = colRectSet.GetColor(0);
                RECT[] rects = colRectSet.GetRects(0);
                IntPtr oldPen = Gdi32.SelectObject(hdc, manager.ResManager.NativePen(color));
                IntPtr oldBrush = Gdi32.SelectObject(hdc, stock);
                Gdi32.Rectangles(hdc, rects, rects.Length);

                for (int i = 1; i < colRectSet.Count; i++)
                {
                    color = colRectSet.GetColor(i);
                    rects = colRectSet.GetRects(i);
                    Gdi32.SelectObject(hdc, manager.ResManager.NativePen(color));
                    Gdi32.Rectangles(hdc, rects, rects.Length);
                }

                Gdi32.SelectObject(hdc, oldBrush);
                Gdi32.SelectObject(hdc, oldPen);
                Gdi32.DeleteObject(stock);
            }
        }

        /// <summary>
        /// Used only when printing. The offset aligns the newest set with the last plane:
        /// PlaneCount 5 and 3 stored sets map zIndex 4 to 2.
        /// </summary>
        public override void Paint(Graphics gfx, int zIndex)
        {
            zIndex += zData.Count - manager.LayoutManager.PlaneCount;
            if (curve.IsActive() && zIndex >= 0 && zIndex < zData.Count)
            {
                ColorRectSet colRectSet = zData[zIndex];
                if (manager.View.Printing)
                    PaintPlus(gfx, colRectSet);
            }
        }

        /// <summary>
        /// Used only when not printing; it shares the same plane offset as the Graphics overload.
        /// </summary>
        public override void Paint(IntPtr hdc, int zIndex)
        {
            zIndex += zData.Count - manager.LayoutManager.PlaneCount;
            if (curve.IsActive() && zIndex >= 0 && zIndex < zData.Count)
            {
                ColorRectSet colRectSet = zData[zIndex];
                if (!manager.View.Printing)
                    PaintGdi(hdc, colRectSet);
            }
        }

        public override CurveStyle CurveStyle
        {
            get { return CurveStyle.Lines; }
        }

        public override void Clear()
        {
            this.zData.Clear();
        }
    }
}
