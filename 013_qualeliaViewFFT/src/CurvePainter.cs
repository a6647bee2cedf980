/*
 * Turns each FFT result into filled areas under the spectrum curve and keeps one prepared drawing
 * per plane for later painting. Add maps the visible bin range to x pixels and folds the bins that
 * share a pixel column into at most four points. It then either fills one polygon in the curve
 * colour, or splits the points into Y-zone chunks filled by polygons and rectangles in zone
 * colours, with the region below the lowest Y zone coloured by X zones. The resulting polygon and
 * rectangle sets go into two parallel lists capped at PlaneCount. Paint picks a set by plane
 * index: the Graphics overload draws when printing and adds translucent fill, and the
 * device-context overload draws through GDI on screen.
 */
using System;
using System.Collections.Generic;
using qualelia.FFT.Managed;
using qualelia.View.Utility;
using System.Drawing;

namespace qualelia.View.FFT
{
    /// <summary>
    /// One run of consecutive curve points that all lie in the same Y zone, built by
    /// CalcCurveChunks; neighbouring chunks share the crossing point at the zone boundary between
    /// them.
    /// </summary>
    class CurveZoneChunk
    {
        /// <summary>
        /// Index into visibleZonesY of the zone this run lies in, or -1 when the value is below the
        /// min of every zone or no Y zones exist.
        /// </summary>
        public int iZoneY;
        public List<PointBin> bins;

        public CurveZoneChunk(int iZoneY, int capacity)
        {
            this.iZoneY = iZoneY;
            bins = new List<PointBin>(capacity);
        }
    }

    class CurvePainter : Painter
    {
        /// <summary>
        /// One prepared set per Add, oldest first; Add, RemoveLast and Clear change both lists
        /// together, so the same index names the same plane in each.
        /// </summary>
        List<ColorPolySet> zDataPoly;
        List<ColorRectSet> zDataRect;

        public CurvePainter(Manager manager, Curve curve)
            : base(manager, curve)
        {
            zDataPoly = new List<ColorPolySet>();
            zDataRect = new List<ColorRectSet>();
        }

        //base-method to calculate the pixel for each bin
        int[] CalcBinPixels(int iMin, int iMax, double deltaFreq, AxisBase bAxis)
        {
            // Slot k holds the frequency of bin iMin + k, so the returned pixel array lines up
            // with the data array offset by iMin; CalcVisibleBins relies on this pairing.
            double[] freqValues = new double[iMax - iMin + 1];

            double tempFreq = iMin * deltaFreq;
            for (int i = 0; i < freqValues.Length; i++)
            {
                freqValues[i] = tempFreq;
                tempFreq += deltaFreq;
            }

            return bAxis.CurrentScale.TransformToPixel(freqValues);
        }

        //calculation of the relevant point to be drawn in valueAxis X
        List<PointBin> CalcVisibleBins(int[] binPixels, int iMin, int iMax,
            double[] values, double deltaFreq, AxisBase bAxis, AxisValue vAxis)
        {
            // Each run of bins on the same x pixel becomes at most four points: the column's first
            // value, its extremes and its last value, so the polyline still spans the full range.
            // All points of a column use that pixel and the frequency of its last bin. Example:
            // values 5, 9, 2, 4 in one column give firstY 5, maxY 9, minY 2, localY 4 and emit 5,
            // 9, 2, 4; values 1, 7, 3 emit 1, 7, 3.
            ScaleDouble vSc = vAxis.CurrentScale;
            // Capacity guess: one point per bin when there are no more bins than pixels, otherwise
            // three per pixel column.
            List<PointBin> result = new List<PointBin>(binPixels.Length <= bAxis.Control.PixelRange ?
                binPixels.Length : bAxis.Control.PixelRange * 3);

            if (binPixels.Length > 0)
            {
                // localPx is the column being collected, firstY its first value, minY and maxY its
                // running extremes, and localY the previous bin's value, which is the column's
                // last value once the pixel changes. localValue advances with i and equals (i - 1)
                // * deltaFreq when a column is emitted.
                int localPx = binPixels[0];
                double localValue = iMin * deltaFreq;
                double localY = values[iMin];
                double firstY = localY;
                double minY = localY;
                double maxY = localY;

                // i walks the data array while j walks binPixels, whose slot 0 belongs to bin
                // iMin.
                for (int i = iMin + 1, j = 1; i <= iMax; i++, j++)
                {
                    if (localPx == binPixels[j])
                    {
                        if (values[i] < minY)
                            minY = values[i];

                        if (values[i] > maxY)
                            maxY = values[i];
                    }
                    else
                    {
                        // All values in the column were equal, so firstY alone stands for the
                        // column.
                        if (minY == maxY)
                        {
                            result.Add(new PointBin(localValue, firstY,
                                localPx, vSc.TransformToPixel(firstY)));
                        }
                        else if (firstY == minY)
                        {
                            if (localY == maxY)     //firstY == minY, localY == maxY
                            {
                                result.Add(new PointBin(localValue, minY,
                                    localPx, vSc.TransformToPixel(minY)));
                                result.Add(new PointBin(localValue, maxY,
                                    localPx, vSc.TransformToPixel(maxY)));
                            }
                            else      //firstY == minY && localY != maxY
                            {
                                result.Add(new PointBin(localValue, minY,
                                    localPx, vSc.TransformToPixel(minY)));
                                result.Add(new PointBin(localValue, maxY,
                                    localPx, vSc.TransformToPixel(maxY)));
                                result.Add(new PointBin(localValue, localY,
                                    localPx, vSc.TransformToPixel(localY)));
                            }
                        }
                        else if (firstY == maxY)
                        {
                            if (localY == minY)     //firstY == maxY, localY == minY
                            {
                                result.Add(new PointBin(localValue, maxY,
                                    localPx, vSc.TransformToPixel(maxY)));
                                result.Add(new PointBin(localValue, minY,
                                    localPx, vSc.TransformToPixel(minY)));
                            }
                            else       //firstY == maxY && localY != minY
                            {
                                result.Add(new PointBin(localValue, maxY,
                                    localPx, vSc.TransformToPixel(maxY)));
                                result.Add(new PointBin(localValue, minY,
                                    localPx, vSc.TransformToPixel(minY)));
                                result.Add(new PointBin(localValue, localY,
                                    localPx, vSc.TransformToPixel(localY)));
                            }
                        }
                        else if (localY == maxY)
                        {
                            result.Add(new PointBin(localValue, firstY,
                                localPx, vSc.TransformToPixel(firstY)));
                            result.Add(new PointBin(localValue, minY,
                                localPx, vSc.TransformToPixel(minY)));
                            result.Add(new PointBin(localValue, maxY,
                                localPx, vSc.TransformToPixel(maxY)));
                        }
                        else if (localY == minY)
                        {
                            result.Add(new PointBin(localValue, firstY,
                                localPx, vSc.TransformToPixel(firstY)));
                            result.Add(new PointBin(localValue, maxY,
                                localPx, vSc.TransformToPixel(maxY)));
                            result.Add(new PointBin(localValue, minY,
                                localPx, vSc.TransformToPixel(minY)));
                        }
                        else
                        {  //firstY and localY are neither minY nor maxY
                            result.Add(new PointBin(localValue, firstY,
                                localPx, vSc.TransformToPixel(firstY)));
                            result.Add(new PointBin(localValue, maxY,
                                localPx, vSc.TransformToPixel(maxY)));
                            result.Add(new PointBin(localValue, minY,
                                localPx, vSc.TransformToPixel(minY)));
                            result.Add(new PointBin(localValue, localY,
                                localPx, vSc.TransformToPixel(localY)));
                        }

                       
                        // The bin that changed the pixel opens the new column, so it becomes that
                        // column's first value and both extremes.
                        double storeValue = values[i];
                        maxY = storeValue;
                        minY = storeValue;
                        firstY = storeValue;
                    }

                    // Updated for every bin, whether or not a column was just emitted, so these
                    // describe bin i when the next iteration starts.
                    localY = values[i];
                    localValue += deltaFreq;
                    localPx = binPixels[j];
                }

                // The last column is never emitted inside the loop, so it is emitted here: first
                // value, then the extreme that is not the last value, then the other extreme, then
                // the last value. When localY equals maxY this yields firstY, minY, maxY, localY,
                // with maxY listed twice.
                if (minY != maxY)
                {
                    double midA = localY == maxY ? minY : maxY;
                    double midB = localY == maxY ? maxY : minY;
                    result.Add(new PointBin(localValue, firstY,
                        localPx, vSc.TransformToPixel(firstY)));
                    result.Add(new PointBin(localValue, midA,
                        localPx, vSc.TransformToPixel(midA)));
                    result.Add(new PointBin(localValue, midB,
                        localPx, vSc.TransformToPixel(midB)));
                }

                // Reached whenever binPixels is not empty, so the result then has at least one
                // point; ApplyNoZones and CalcCurveChunks read bins[0] and depend on that.
                result.Add(new PointBin(localValue, localY,
                    localPx, vSc.TransformToPixel(localY)));
            }

            return result;
        }

        void ApplyNoZones(List<PointBin> bins, ColorPolySet colPolySet, int vAxisMinPx)
        {
            // One polygon in the curve colour that starts on the baseline pixel under the first
            // point, follows every point and returns to the baseline under the last point, filling
            // the area below the curve.
            colPolySet.StartPoly(bins[0].pxX, vAxisMinPx, manager.Res.colorPool[curve.ColorIndex]);
            foreach (PointBin bin in bins)
                colPolySet.Add(bin.pxX, bin.pxY);
            colPolySet.ClosePoly(bins[bins.Count - 1].pxX, vAxisMinPx);
        }

        /// <summary>
        /// Searches from the last zone down and returns the first index whose min is at or below
        /// the point's value, or -1 when the value is below every zone's min.
        /// </summary>
        int CalcZoneIndex(PointBin b)
        {
            for (int i = visibleZonesY.Count - 1; i >= 0; i--)
            {
                if (b.y >= visibleZonesY[i].min)
                    return i;
            }

            return -1;
        }

        PointBin CalcOverlapBin(PointBin binX1, PointBin binX2, double y, int pxY)
        {
            // Linear interpolation along the segment for the place where it reaches value y: x in
            // data units, pxX in pixels with integer division. Example: from (x 100, y 0, px 10,
            // pxY 200) to (x 110, y 10, px 20, pxY 100) at y 5, pxY 150 gives x 105 and pxX 10 +
            // (-50 * 10) / -100 = 15.
            double x = binX1.x + (y - binX1.y) * (binX2.x - binX1.x) / (binX2.y - binX1.y);
            // When both points share a pixel row the divisor becomes 1, so the integer division
            // never divides by zero.
            int pxX = binX1.pxX + (pxY - binX1.pxY) * (binX2.pxX - binX1.pxX) / (binX2.pxY == binX1.pxY ? 1 :
                binX2.pxY - binX1.pxY);
            return new PointBin(x, y, pxX, pxY);
        }

        List<CurveZoneChunk> CalcCurveChunks(List<PointBin> bins)
        {
            // Splits the point list at every Y-zone boundary the curve crosses; it needs at least
            // one point. Each crossing point closes the current chunk and opens the next, so
            // adjacent chunks join without a gap.
            List<CurveZoneChunk> curveChunks = new List<CurveZoneChunk>();

            // Capacity for chunks that may collect many points; chunks that only bridge a crossed
            // zone get 2.
            int initCapacity = Math.Max(8, bins.Count / 64);
            PointBin b0 = bins[0];
            PointBin b1;
            PointBin ov;
            int y;
            int i1 = CalcZoneIndex(b0);
            int i0;
            double zVal;
            CurveZoneChunk chunk = new CurveZoneChunk(i1, initCapacity);
            chunk.bins.Add(b0);
            for (int i = 1; i < bins.Count; i++)
            {
                b1 = bins[i];
                i0 = CalcZoneIndex(b1);

                // The segment from b0 to b1 leaves its zone, and one crossing point is inserted
                // for each boundary between the two zone indices.
                if (i1 != i0)
                {
                    if (i1 < i0)
                    {
                        // Moving up, the boundary leaving zone j is that zone's max, and leaving
                        // the region below all zones (j = -1) it is zone 0's min. Example: from -1
                        // to 1 inserts a point at zone 0's min and one at zone 0's max, leaving a
                        // two-point chunk for zone 0 between them.
                        for (int j = i1; j < i0; j++)
                        {
                            zVal = j < 0 ? visibleZonesY[0].min : visibleZonesY[j].max;
                            y = j < 0 ? visibleZonesY[0].pxMin : visibleZonesY[j].pxMax;

                            ov = CalcOverlapBin(b0, b1, zVal, y);

                            chunk.bins.Add(ov);
                            curveChunks.Add(chunk);

                            // Only the chunk for the destination zone receives further points, so
                            // it gets the larger capacity; a chunk for a zone crossed on the way
                            // holds just its two crossing points.
                            chunk = new CurveZoneChunk(j + 1, j == (i0 - 1) ? initCapacity : 2);
                            chunk.bins.Add(ov);
                        }
                    }
                    else
                    {
                        // Moving down, the boundary leaving zone j is that zone's min, and the
                        // last chunk opened has index i0, which may be -1.
                        for (int j = i1; j > i0; j--)
                        {
                            zVal = visibleZonesY[j].min;
                            y = visibleZonesY[j].pxMin;

                            ov = CalcOverlapBin(b0, b1, zVal, y);

                            chunk.bins.Add(ov);
                            curveChunks.Add(chunk);

                            chunk = new CurveZoneChunk(j - 1, j == (i0 + 1) ? initCapacity : 2);
                            chunk.bins.Add(ov);
                        }
                    }

                    i1 = i0;
                }
                
                // b1 goes into the chunk of its own zone, after any crossing points inserted
                // before it.
                chunk.bins.Add(b1);

                b0 = b1;
            }

            // The open chunk is added after the loop, so the result always holds at least one
            // chunk.
            curveChunks.Add(chunk);

            return curveChunks;
        }

        void ApplyZonesY(List<CurveZoneChunk> curveChunks, ColorPolySet colPolySet, ColorRectSet colRectSet)
        {
            int y;
            ZoneData zone;
            PointBin p0, p1;
            int i;
            
            foreach (CurveZoneChunk chunk in curveChunks)
            {
                // Chunks below every zone are coloured by ApplyZonesX instead.
                if (chunk.iZoneY >= 0)
                {
                    p0 = chunk.bins[0];
                    p1 = chunk.bins[chunk.bins.Count - 1];

                    // The polygon for a chunk runs from the curve down to the lower pixel edge of
                    // its own zone and takes that zone's colour.
                    y = visibleZonesY[chunk.iZoneY].pxMin;

                    colPolySet.StartPoly(p0.pxX, y, visibleZonesY[chunk.iZoneY].color);
                    foreach (PointBin bin in chunk.bins)
                        colPolySet.Add(bin.pxX, bin.pxY);
                    colPolySet.ClosePoly(p1.pxX, y);

                    // Every zone with a lower index than the chunk's is filled as a full band in
                    // its own colour across the chunk's x pixel span, so the area under the curve
                    // shows the stacked zone colours.
                    for (i = 0; i < chunk.iZoneY; i++)
                    {
                        zone = visibleZonesY[i];

                        colRectSet.Add(p0.pxX, zone.pxMin, p1.pxX, zone.pxMax, zone.color);
                    }
                }
            }
        }

        void ApplyPolyX(List<PointBin> bins, ColorPolySet colPolySet, int vMin)
        {
            // Walks the points and the X zones together, splitting the points into runs before
            // each zone (curve colour) and up to its max (zone colour), each filled down to pixel
            // vMin. Points after the last zone form a final run in the curve colour; with no X
            // zones that run holds every point.
            Color[] cp = manager.Res.colorPool;

            int iMin = 0, iZoneX = 0;

            PointBin point = bins[0];
            while (iMin < bins.Count && iZoneX < visibleZonesX.Count)
            {
                if (iMin < bins.Count && bins[iMin].x < visibleZonesX[iZoneX].min)
                {
                    colPolySet.StartPoly(bins[iMin].pxX, vMin, cp[curve.ColorIndex]);

                    // A point exactly on the boundary still belongs to this run; point keeps the
                    // last one taken so ClosePoly drops to the baseline under it.
                    while (iMin < bins.Count && bins[iMin].x <= visibleZonesX[iZoneX].min)
                    {
                        point = bins[iMin++];

                        colPolySet.Add(point.pxX, point.pxY);
                    }

                    colPolySet.ClosePoly(point.pxX, vMin);

                    // Stepping back one index makes the last point of this run the first point of
                    // the next, so neighbouring polygons share an edge.
                    if (iMin < bins.Count)
                        iMin--;
                }

                if (iMin < bins.Count && bins[iMin].x < visibleZonesX[iZoneX].max)
                {
                    colPolySet.StartPoly(bins[iMin].pxX, vMin, visibleZonesX[iZoneX].color);

                    while (iMin < bins.Count && bins[iMin].x <= visibleZonesX[iZoneX].max)
                    {
                        point = bins[iMin++];

                        colPolySet.Add(point.pxX, point.pxY);
                    }

                    colPolySet.ClosePoly(point.pxX, vMin);

                    if (iMin < bins.Count)
                        iMin--;
                }

                iZoneX++;
            }

            if (iMin < bins.Count)
            {
                colPolySet.StartPoly(bins[iMin].pxX, vMin, cp[curve.ColorIndex]);

                while (iMin < bins.Count)
                {
                    point = bins[iMin++];

                    colPolySet.Add(point.pxX, point.pxY);
                }

                colPolySet.ClosePoly(point.pxX, vMin);
            }
        }

        void ApplyRectX(List<PointBin> bins, ColorRectSet colRectSet, int pxMin, int pxMax)
        {
            Color[] cp = manager.Res.colorPool;

            // Same walk as ApplyPolyX, but each run becomes one rectangle from its first to its
            // last x pixel and from pxMin to pxMax vertically, without the curve's shape.
            int pxOld = 0;

            int iMin = 0, iZoneX = 0;
            while (iMin < bins.Count && iZoneX < visibleZonesX.Count)
            {
                if (iMin < bins.Count && bins[iMin].x < visibleZonesX[iZoneX].min)
                {
                    pxOld = bins[iMin].pxX;
                    while (iMin < bins.Count && bins[iMin].x <= visibleZonesX[iZoneX].min)
                        iMin++;

                    // bins[iMin - 1] is the last point of the run, which has at least one point
                    // because the test above already accepted bins[iMin].
                    colRectSet.Add(pxOld, pxMin, bins[iMin - 1].pxX, pxMax, cp[curve.ColorIndex]);

                    if (iMin < bins.Count)
                        iMin--;
                }

                if (iMin < bins.Count && bins[iMin].x < visibleZonesX[iZoneX].max)
                {
                    pxOld = bins[iMin].pxX;
                    while (iMin < bins.Count && bins[iMin].x <= visibleZonesX[iZoneX].max)
                        iMin++;

                    colRectSet.Add(pxOld, pxMin, bins[iMin - 1].pxX, pxMax, visibleZonesX[iZoneX].color);

                    if (iMin < bins.Count)
                        iMin--;
                }
                
                iZoneX++;
            }

            // Points after the last X zone, or all points when there are none, share one rectangle
            // in the curve colour.
            if (iMin < bins.Count)
            {
                colRectSet.Add(bins[iMin].pxX, pxMin, bins[bins.Count-1].pxX, pxMax, cp[curve.ColorIndex]);
            }
        }

        void ApplyZonesX(List<CurveZoneChunk> curveChunks, ColorPolySet colPolySet, ColorRectSet colRectSet,
            double vMax, AxisValue vAxis)
        {
            // pxMin is the bottom pixel of the value axis and pxMax the pixel of vMax, which Add
            // sets to the lowest Y zone's min, so rectangles cover only the band below the Y
            // zones.
            int pxMin = vAxis.Control.PixelMin;
            int pxMax = vAxis.CurrentScale.TransformToPixel(vMax);

            foreach (CurveZoneChunk chunk in curveChunks)
            {
                // Chunks below every Y zone keep the curve's shape and are coloured by X zone; a
                // chunk inside a Y zone only needs the band under the Y zones filled, which a
                // plain rectangle per X zone does.
                if (chunk.iZoneY == -1)
                    ApplyPolyX(chunk.bins, colPolySet, pxMin);
                else
                    ApplyRectX(chunk.bins, colRectSet, pxMin, pxMax);
            }
        }

        public override void Add(CurveData curveData)
        {
            base.Add(curveData);

            // Trims the oldest entries so each list holds at most PlaneCount sets after this Add.
            // Example: PlaneCount 3 and Count 3 removes one entry, and the new set brings the
            // count back to 3.
            if (zDataPoly.Count >= manager.LayoutManager.PlaneCount)
                zDataPoly.RemoveRange(0, zDataPoly.Count - manager.LayoutManager.PlaneCount + 1);
            if (zDataRect.Count >= manager.LayoutManager.PlaneCount)
                zDataRect.RemoveRange(0, zDataRect.Count - manager.LayoutManager.PlaneCount + 1);

            double delta = curveData.DeltaFreq;
            AxisBase bAxis = manager.AbManager.BaseAxis;
            AxisValue vAxis = manager.AcManager.GetValueAxis(curve);

            // The first visible bin is the base-axis min divided by the bin width, truncated and
            // clamped at 0; the last is rounded up after extending the max by 0.5 and clamped to
            // the last data index. Example: Max 1000 and delta 10 give ceil(100.05) = 101, one bin
            // past the visible edge, so the curve reaches the right border.
            int iMin = (int)Math.Max(0, bAxis.CurrentScale.Min / delta);
            int iMax = (int)Math.Min(curveData.Result.Data.Length - 1,
                Math.Ceiling((bAxis.CurrentScale.Max+0.5)/delta));

            ColorPolySet colPolySet;
            ColorRectSet colRectSet;

            // When the visible range lies beyond the data, empty sets are still stored, so every
            // Add adds exactly one entry and plane indices stay aligned.
            if (iMin > iMax)
            {
                colPolySet = new ColorPolySet(0, manager.LayoutManager.BaseAlign);
                colRectSet = new ColorRectSet(0, manager.LayoutManager.BaseAlign);
            }
            else
            {
                int[] binPixels = CalcBinPixels(iMin, iMax, delta, bAxis);
                List<PointBin> visibleBins = CalcVisibleBins(binPixels, iMin, iMax,
                    curveData.Result.Data, delta, bAxis, vAxis);

                colPolySet = new ColorPolySet(visibleBins.Count / 8,
                    manager.LayoutManager.BaseAlign);

                if (visibleZonesY.Count == 0 && visibleZonesX.Count == 0)
                {
                    colRectSet = new ColorRectSet(0, manager.LayoutManager.BaseAlign);
                    ApplyNoZones(visibleBins, colPolySet, vAxis.Control.PixelMin);
                }
                else
                {
                    // Double.MaxValue stays when there are no Y zones, and ApplyZonesX then runs
                    // for every chunk.
                    double maxValue = Double.MaxValue;
                    colRectSet = new ColorRectSet(visibleBins.Count / 32,
                    manager.LayoutManager.BaseAlign);

                    List<CurveZoneChunk> curveChunks = CalcCurveChunks(visibleBins);

                    if (visibleZonesY.Count > 0)
                    {
                        // With Y zones, X-zone colouring applies only below the first zone's min,
                        // and is skipped when that lies at or below the axis min. It still runs
                        // without any X zones, and then fills that region in the curve colour.
                        maxValue = visibleZonesY[0].min;

                        // Y zones are applied first, so their polygons and rectangles precede the
                        // X-zone ones in the sets.
                        ApplyZonesY(curveChunks, colPolySet, colRectSet);
                    }

                    if (maxValue > vAxis.CurrentScale.Min)
                        ApplyZonesX(curveChunks, colPolySet, colRectSet, maxValue, vAxis);
                }
            }

            colPolySet.FinishAdd(curve.FillStyle == FillStyle.Trans || manager.View.Printing);
            colRectSet.FinishAdd(curve.FillStyle == FillStyle.Trans, manager.View.Printing);

            // The new set goes to the end, making it the newest plane.
            zDataPoly.Add(colPolySet);
            zDataRect.Add(colRectSet);
        }

        protected override void RemoveLast()
        {
            // Drops the newest set from each list; an empty list is left as it is.
            if (zDataPoly.Count > 0)
                zDataPoly.RemoveAt(zDataPoly.Count - 1);
            if (zDataRect.Count > 0)
                zDataRect.RemoveAt(zDataRect.Count - 1);
        }
               
        void PaintPlus(Graphics gfx, ColorPolySet colPolySet, ColorRectSet colRectSet,
            bool drawLine)
        {
            Point[][] polys;
            Rectangle[] rects;
            Color c;
            Pen pen = null;
            Brush brush = null;           

            // Polygons come in colour groups; each group is optionally stroked and then filled
            // unless the fill style is None.
            for (int i = 0; i < colPolySet.Count; i++)
            {
                c = colPolySet.GetColor(i);
                polys = colPolySet.GetPolygons(i);
                if (drawLine)
                {
                    pen = manager.ResManager.ManagedPen(c);
                    for (int j = 0; j < polys.Length; j++)
                    {
                        // Skip the first and the last point of the polygon
                        Point[] linePoints = new Point[polys[j].Length - 2];
                        Array.Copy(polys[j], 1, linePoints, 0, linePoints.Length);
                        gfx.DrawLines(pen, linePoints);                        
                    }
                }

                if (curve.FillStyle != FillStyle.None)
                {
                    brush = manager.ResManager.ManagedBrush(c, curve.FillStyle == FillStyle.Trans);
                    foreach (Point[] poly in polys)
                    {
                        gfx.FillPolygon(brush, poly);
                    }
                }
            }

            // Rectangles are only filled, never outlined, and only when a fill style is set.
            if (curve.FillStyle != FillStyle.None)
            {
                for (int i = 0; i < colRectSet.Count; i++)
                {
                    c = colRectSet.GetColor(i);
                    rects = colRectSet.GetRectangles(i);
                    brush = manager.ResManager.ManagedBrush(c, curve.FillStyle == FillStyle.Trans);
                    gfx.FillRectangles(brush, rects);
                }
            }
        }

        void DrawPolys(IntPtr hdc, POINT[][] polys, bool nullBrush)
        {
            // With a hollow brush only the line is drawn: Polyline receives 1 and Length - 2, the
            // same slice of points that PaintPlus strokes. Otherwise Polygon fills with the
            // selected brush and outlines with the selected pen.
            if (nullBrush)
            {
                for (int i = 0; i < polys.Length; i++)
                {
                    Gdi32.Polyline(hdc, polys[i], 1, polys[i].Length - 2);
                }
            }
            else
            {
                for (int i = 0; i < polys.Length; i++)
                {
                    Gdi32.Polygon(hdc, polys[i], polys[i].Length);
                }
            }
        }

        void PaintGdi(IntPtr hdc, ColorPolySet colPolySet, ColorRectSet colRectSet, bool nullBrush)
        {
            // The first colour group is drawn outside the loop so the pen and brush it replaces
            // are kept and selected back at the end, leaving the device context as it was.
            if (colPolySet.Count > 0)
            {
                IntPtr hollowBrush = Gdi32.GetStockObject(Gdi32.NULL_BRUSH);

                Color col = colPolySet.GetColor(0);
                POINT[][] polys = colPolySet.GetPolys(0);
                IntPtr prevPen = Gdi32.SelectObject(hdc, manager.ResManager.NativePen(col));
                IntPtr prevBrush = Gdi32.SelectObject(hdc, nullBrush ? hollowBrush : manager.ResManager.NativeBrush(col));
                DrawPolys(hdc, polys, nullBrush);

                for (int i = 1; i < colPolySet.Count; i++)
                {
                    col = colPolySet.GetColor(i);
                    polys = colPolySet.GetPolys(i);
                    Gdi32.SelectObject(hdc, manager.ResManager.NativePen(col));
                    Gdi32.SelectObject(hdc, nullBrush ? hollowBrush : manager.ResManager.NativeBrush(col));
                    DrawPolys(hdc, polys, nullBrush);
                }

                // Zone rectangles are drawn only when filling, since with the hollow brush there
                // is nothing for them to fill.
                if (!nullBrush)
                {
                    for (int i = 0; i < colRectSet.Count; i++)
                    {
                        col = colRectSet.GetColor(i);
                        RECT[] rects = colRectSet.GetRects(i);
                        Gdi32.SelectObject(hdc, manager.ResManager.NativePen(col));
                        Gdi32.SelectObject(hdc, manager.ResManager.NativeBrush(col));
                        Gdi32.Rectangles(hdc, rects, rects.Length);
                    }
                }

                Gdi32.SelectObject(hdc, prevBrush);
                Gdi32.SelectObject(hdc, prevPen);
                Gdi32.DeleteObject(hollowBrush);
            }
        }

        public override void Paint(Graphics gfx, int zIndex)
        {
            // Maps the caller's plane index onto the stored sets so plane PlaneCount - 1 is the
            // newest set. Example: PlaneCount 4 with 2 stored sets maps planes 2 and 3 to sets 0
            // and 1, while planes 0 and 1 become negative and draw nothing.
            zIndex += zDataPoly.Count - manager.LayoutManager.PlaneCount;

            if (curve.IsActive() && zIndex >= 0 && zIndex < zDataPoly.Count)
            {
                ColorPolySet colPolySet = zDataPoly[zIndex];
                ColorRectSet colRectSet = zDataRect[zIndex];
                try
                {
                    // When printing, everything including the line is drawn here; on screen this
                    // overload only adds the translucent fill, and the device-context overload
                    // draws the rest.
                    if (manager.View.Printing)
                    {
                        PaintPlus(gfx, colPolySet, colRectSet, true);
                    }
                    else
                    {
                        if (curve.FillStyle == FillStyle.Trans)
                            PaintPlus(gfx, colPolySet, colRectSet, false);
                    }
                }
                catch (OverflowException e)
                {
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug, 
                        "FFTView: CurvePainter.Paint -> OverflowException");
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug,
                        "ColorRectSet:");
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug,
                        colRectSet.ToString());
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug,
                        "ColPolySet:");
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug,
                        colPolySet.ToString());
                    qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug, 
                        e.StackTrace);
                }
            }
        }

        public override void Paint(IntPtr hdc, int zIndex)
        {
            zIndex += zDataPoly.Count - manager.LayoutManager.PlaneCount;

            if (curve.IsActive() && zIndex >= 0 && zIndex < zDataPoly.Count)
            {
                ColorPolySet colPolySet = zDataPoly[zIndex];
                ColorRectSet colRectSet = zDataRect[zIndex];
                // On screen, styles other than Opaque select a hollow brush, so only the curve
                // line is drawn here and the translucent fill comes from the Graphics overload.
                if (!manager.View.Printing)
                {
                    PaintGdi(hdc, colPolySet, colRectSet, curve.FillStyle != FillStyle.Opaque);
                }
            }
        }

        public override CurveStyle CurveStyle
        {
            get { return CurveStyle.Curve; }
        }

        public override void Clear()
        {
            zDataPoly.Clear();
            zDataRect.Clear();
        }
    }
}
