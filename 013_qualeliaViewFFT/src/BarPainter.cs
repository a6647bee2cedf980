/*
 * Turns each FFT result passed to Add into colored bar rectangles and keeps one finished
 * ColorRectSet per depth plane, dropping the oldest sets once PlaneCount is reached. Add first
 * lets the base class fill the visible zone lists, then finds the bins that overlap the base axis
 * and maps their left edges to pixels. Bins that start on the same pixel are merged into one bar
 * that keeps the largest value. Each bar is colored by Y zones, X zones or the curve color. Paint
 * maps a plane index to a stored set and draws it through Graphics when printing or for
 * transparent fill, and through native GDI calls on screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.FFT.Managed;
using qualelia.Logging;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    internal class BarPainter : Painter
    {
        /// <summary>
        /// Holds one finished rectangle set per Add call, oldest first, so the newest set is always
        /// last.
        /// </summary>
        private List<ColorRectSet> zData;

        public BarPainter(Manager manager, Curve curve)
            : base(manager, curve)
        {
            this.zData = new List<ColorRectSet>();
        }

        /// <summary>
        /// Returns the base-axis pixel of the left edge of every bin from iMin to iMax. Bin i is
        /// centered on i*deltaFreq, so its left edge is half a step lower: deltaFreq 10 and iMin 3
        /// give edges 25, 35, 45 and so on.
        /// </summary>
        private int[] CalcBarMinPixels(int iMin, int iMax, double deltaFreq, AxisBase bAxis)
        {
            double[] binMin = new double[iMax - iMin + 1];
            double f = iMin * deltaFreq - deltaFreq / 2d;
            for (int i = 0; i < binMin.Length; i++)
            {
                binMin[i] = f;
                f += deltaFreq;
            }
            return bAxis.CurrentScale.TransformToPixel(binMin);
        }

        /// <summary>
        /// Walks the bins in order and merges consecutive bins whose left edge falls on the same
        /// pixel into one bar. The bar keeps the largest value and the frequency of the bin that
        /// held it. binMinPixels must hold iMax-iMin+1 entries, and j indexes it in step with i.
        /// Example: pixels [5,5,6] and values [1,3,2] give a bar from pixel 5 to 6 with value 3,
        /// then a final bar starting at pixel 6 with value 2.
        /// </summary>
        private List<BarBin> CalcVisibleBars(int[] binMinPixels, int iMin, int iMax, double[] values, double deltaFreq, AxisBase bAxis, AxisValue vAxis)
        {
            ScaleDouble vScale = vAxis.CurrentScale;
            // This is only the initial capacity; the list still grows if there are more bars than
            // pixels.
            List<BarBin> visibleBars = new List<BarBin>(Math.Min(bAxis.Control.PixelRange, binMinPixels.Length));
            if (binMinPixels.Length > 0)
            {
                int iBinMinPixels = 0;
                // Start pixel of the bar being built; a change in the next edge pixel closes it.
                int unsafeMinPixel = binMinPixels[0];
                double max = values[iMin];
                double xMax = iMin * deltaFreq;

                for (int i = iMin + 1, j = 1; i <= iMax; i++, j++)
                {
                    if (unsafeMinPixel != binMinPixels[j])
                    {
                        // The closed bar ends where the next bar starts, so adjacent bars share an
                        // edge pixel.
                        visibleBars.Add(new BarBin(xMax, unsafeMinPixel, binMinPixels[j], max, vScale.TransformToPixel(max)));
                        iBinMinPixels = j;
                        unsafeMinPixel = binMinPixels[j];
                        max = values[i];
                        xMax = i * deltaFreq;
                    }
                    else if (values[i] > max)
                    {
                        max = values[i];
                        xMax = i * deltaFreq;
                    }
                }
                // The last bar has no following edge, so its right edge is the max bin's center
                // plus half a step. A final group whose value is NaN is not added.
                if (!double.IsNaN(max))
                    visibleBars.Add(new BarBin(xMax, unsafeMinPixel, bAxis.CurrentScale.TransformToPixel(xMax + deltaFreq / 2d), max, vScale.TransformToPixel(max)));
            }

            return visibleBars;
        }

        /// <summary>
        /// Draws each bar as one rectangle from its top pixel down to the value axis minimum pixel,
        /// in the curve's pool color.
        /// </summary>
        private void ApplyNoZones(List<BarBin> visibleBars, ColorRectSet colRectSet, int vAxisMinPx)
        {
            Color color = manager.Res.colorPool[curve.ColorIndex];
            foreach (BarBin barBin in visibleBars)
                colRectSet.Add(barBin.pxX1, barBin.pxY, barBin.pxX2, vAxisMinPx, color);
        }

        /// <summary>
        /// For each bar, the search runs from the end of the list and picks the last zone whose min
        /// the bar's value reaches. The top segment runs from the bar's pixel to that zone's pxMin
        /// in the zone's color, and every zone before it in the list is then drawn in full, from
        /// pxMax to pxMin. Example: zones with min 0, 10 and 20 and a bar value of 15 give index 1,
        /// so the top goes in zone 1's color and zone 0 is drawn in full. A bar below every zone's
        /// min gets no rectangle here.
        /// </summary>
        private void ApplyZonesY(List<BarBin> visibleBars, ColorRectSet colRectSet)
        {
            int index, i;
            foreach (BarBin bar in visibleBars)
            {
                index = -1;
                for (i = visibleZonesY.Count - 1; i >= 0; i--)
                {
                    if (bar.y >= visibleZonesY[i].min)
                    {
                        index = i;
                        break;
                    }
                }
                if (index >= 0)
                    colRectSet.Add(bar.pxX1, bar.pxY, bar.pxX2, visibleZonesY[index].pxMin, visibleZonesY[index].color);
                for (i = index - 1; i >= 0; i--)
                    colRectSet.Add(bar.pxX1, visibleZonesY[i].pxMax, bar.pxX2, visibleZonesY[i].pxMin, visibleZonesY[i].color);
            }
        }

        /// <summary>
        /// Merges bars and X zones in a single forward pass. Bars whose center lies before the
        /// current zone's min get the curve color, and bars whose center lies before its max get
        /// the zone color; then the next zone is taken. Bars left after the last zone get the curve
        /// color. Every rectangle starts at the value axis minimum pixel. A value above vMax is
        /// drawn only up to vMax's pixel, so the part above it is left to the Y-zone rectangles.
        /// </summary>
        private void ApplyZonesX(List<BarBin> visibleBars, ColorRectSet colRectSet, double vMax, AxisValue vAxis)
        {
            Color[] colors = manager.Res.colorPool;
            int pxMin = vAxis.Control.PixelMin;
            // vMax is the first Y zone's min, or double.MaxValue when there are no Y zones; in
            // that case no bar exceeds it and pxMax is never used.
            int pxMax = vAxis.CurrentScale.TransformToPixel(vMax);

            BarBin bar;
            int iBar = 0;
            int iZone = 0;
            while (iBar < visibleBars.Count && iZone < visibleZonesX.Count)
            {
                while (iBar < visibleBars.Count && visibleBars[iBar].xCenter < visibleZonesX[iZone].min)
                {
                    bar = visibleBars[iBar++];
                    colRectSet.Add(bar.pxX1, bar.y > vMax ? pxMax : bar.pxY, bar.pxX2, pxMin, colors[curve.ColorIndex]);
                }
                while (iBar < visibleBars.Count && visibleBars[iBar].xCenter < visibleZonesX[iZone].max)
                {
                    bar = visibleBars[iBar++];
                    colRectSet.Add(bar.pxX1, bar.y > vMax ? pxMax : bar.pxY, bar.pxX2, pxMin, visibleZonesX[iZone].color);
                }
                iZone++;
            }
            while (iBar < visibleBars.Count)
            {
                bar = visibleBars[iBar++];
                colRectSet.Add(bar.pxX1, bar.y > vMax ? pxMax : bar.pxY, bar.pxX2, pxMin, colors[curve.ColorIndex]);
            }
        }

        /// <summary>
        /// base.Add must run first because it refills visibleZonesX and visibleZonesY for this
        /// data.
        /// </summary>
        public override void Add(CurveData curveData)
        {
            base.Add(curveData);

            // Trims the list so that it holds at most PlaneCount sets after the append below.
            // Example: PlaneCount 4 and Count 4 remove one set from the front.
            if (zData.Count >= manager.LayoutManager.PlaneCount)
                zData.RemoveRange(0, zData.Count - manager.LayoutManager.PlaneCount + 1);

            double deltaFreq = curveData.DeltaFreq;
            AxisBase bAxis = manager.AbManager.BaseAxis;
            AxisValue vAxis = manager.AcManager.GetValueAxis(curve);
            // Both limits cover the bins whose half-width span overlaps the axis. Example:
            // deltaFreq 10, Min 25 and Max 100 give iMin = (int)3.0 = 3 and iMax = Ceiling(9.5) =
            // 10, capped at the last data index. Max(0) keeps iMin from going negative.
            int iMin = (int)Math.Max(0d, (bAxis.CurrentScale.Min + deltaFreq / 2d) / deltaFreq);
            int iMax = (int)Math.Min(curveData.Result.Data.Length - 1, Math.Ceiling((bAxis.CurrentScale.Max - deltaFreq / 2d) / deltaFreq));

            ColorRectSet colRectSet;
            // An empty set is still finalized and appended, so each Add call fills exactly one
            // plane slot.
            if (iMin > iMax)
                colRectSet = new ColorRectSet(0, manager.LayoutManager.BaseAlign);
            else
            {
                int[] binMinPixels = CalcBarMinPixels(iMin, iMax, deltaFreq, bAxis);
                List<BarBin> visibleBars = CalcVisibleBars(binMinPixels, iMin, iMax, curveData.Result.Data, deltaFreq, bAxis, vAxis);
                // A quarter of the bar count is used as the initial capacity of each per-color
                // list.
                colRectSet = new ColorRectSet(visibleBars.Count / 4, manager.LayoutManager.BaseAlign);

                if (this.visibleZonesY.Count == 0 && this.visibleZonesX.Count == 0)
                    ApplyNoZones(visibleBars, colRectSet, vAxis.Control.PixelMin);
                else
                {
                    // With Y zones, X coloring applies only below the first Y zone's min.
                    // ApplyZonesX is skipped when that limit does not lie above the value axis
                    // minimum.
                    double transformationLimit = double.MaxValue;
                    if (this.visibleZonesY.Count > 0)
                    {
                        transformationLimit = visibleZonesY[0].min;
                        ApplyZonesY(visibleBars, colRectSet);
                    }
                    if (transformationLimit > vAxis.CurrentScale.Min)
                        ApplyZonesX(visibleBars, colRectSet, transformationLimit, vAxis);
                }
            }

            // Rectangle copies for Graphics are built only for transparent fill or printing, which
            // are the only cases in which Paint uses them.
            colRectSet.FinishAdd(curve.FillStyle == FillStyle.Trans, manager.View.Printing);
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
        /// For each color group, draws outlines when drawFrame is set and fills unless the fill
        /// style is None. Trans fill uses a translucent managed brush. Pens and brushes are
        /// obtained from ResManager per color.
        /// </summary>
        private void PaintPlus(Graphics gfx, ColorRectSet colRectSet, bool drawFrame)
        {
            Pen pen = null;
            Brush brush = null;
            Rectangle[] rects;
            Color color;
            for (int i = 0; i < colRectSet.Count; i++)
            {
                color = colRectSet.GetColor(i);
                rects = colRectSet.GetRectangles(i);

                if (drawFrame)
                {
                    pen = manager.ResManager.ManagedPen(color);
                    gfx.DrawRectangles(pen, rects);
                }
                if (curve.FillStyle != FillStyle.None)
                {
                    brush = manager.ResManager.ManagedBrush(color, curve.FillStyle == FillStyle.Trans);
                    gfx.FillRectangles(brush, rects);
                }
            }
        }

        /// <summary>
        /// Selects a pen and brush for each color and draws all rectangles of that color with one
        /// Rectangles call, then restores the previously selected objects. With nullBrush the stock
        /// null brush is selected, so only outlines are drawn.
        /// </summary>
        private void PaintGdi(IntPtr hdc, ColorRectSet colRectSet, bool nullBrush)
        {
            if (colRectSet.Count > 0)
            {
                IntPtr stock = Gdi32.GetStockObject(Gdi32.NULL_BRUSH);

                Color color = colRectSet.GetColor(0);
                RECT[] rects = colRectSet.GetRects(0);
                IntPtr oldPen = Gdi32.SelectObject(hdc, manager.ResManager.NativePen(color));
                IntPtr oldBrush = Gdi32.SelectObject(hdc, nullBrush ? stock : manager.ResManager.NativeBrush(color));
                Gdi32.Rectangles(hdc, rects, rects.Length);

                for (int i = 1; i < colRectSet.Count; i++)
                {
                    color = colRectSet.GetColor(i);
                    rects = colRectSet.GetRects(i);
                    Gdi32.SelectObject(hdc, manager.ResManager.NativePen(color));
                    Gdi32.SelectObject(hdc, nullBrush ? stock : manager.ResManager.NativeBrush(color));
                    Gdi32.Rectangles(hdc, rects, rects.Length);
                }

                Gdi32.SelectObject(hdc, oldBrush);
                Gdi32.SelectObject(hdc, oldPen);
                Gdi32.DeleteObject(stock);
            }
        }

        /// <summary>
        /// The offset aligns the newest set with the last plane. Example: PlaneCount 5 and 3 stored
        /// sets map zIndex 4 to 2, the newest set, while zIndex 0 maps to -2 and is skipped. On
        /// screen only transparent fill goes through Graphics; the other styles are drawn by the
        /// hdc overload.
        /// </summary>
        public override void Paint(Graphics gfx, int zIndex)
        {
            zIndex += zData.Count - manager.LayoutManager.PlaneCount;
            if (curve.IsActive() && zIndex >= 0 && zIndex < zData.Count)
            {
                ColorRectSet colRectSet = zData[zIndex];
                try
                {
                    if (manager.View.Printing)
                        PaintPlus(gfx, colRectSet, true);
                    else if (curve.FillStyle == FillStyle.Trans)
                        PaintPlus(gfx, colRectSet, false);
                }
                catch (OverflowException ex)
                {
                    // A drawing overflow is logged with a dump of the rectangle set and the stack
                    // trace, and only this plane is skipped.
                    qualeliaLogger.Log(Level.Debug, "FFTView: BarPainter.Paint -> OverflowException");
                    qualeliaLogger.Log(Level.Debug, "ColorRectSet:");
                    qualeliaLogger.Log(Level.Debug, colRectSet.ToString());
                    qualeliaLogger.Log(Level.Debug, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Used only when not printing. The brush is null unless the fill style is Opaque, so None
        /// and Trans get outlines only here; the Trans fill comes from the Graphics overload.
        /// </summary>
        public override void Paint(IntPtr hdc, int zIndex)
        {
            zIndex += zData.Count - manager.LayoutManager.PlaneCount;
            if (curve.IsActive() && zIndex >= 0 && zIndex < zData.Count)
            {
                ColorRectSet colRectSet = zData[zIndex];
                if (!manager.View.Printing)
                    PaintGdi(hdc, colRectSet, curve.FillStyle != FillStyle.Opaque);
            }
        }

        public override CurveStyle CurveStyle
        {
            get { return CurveStyle.Bars; }
        }

        public override void Clear()
        {
            this.zData.Clear();
        }
    }
}
