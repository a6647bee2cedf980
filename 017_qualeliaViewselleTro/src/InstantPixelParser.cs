/*
 * Reduces a series of (x, y) samples to a compact list of drawing points. Consecutive samples that
 * share an x collapse into one column, which emits at most its first, min, max and last values,
 * and every coordinate is clamped to ±16384. CalcLineData fills the shared point list and records
 * the horizontal and xContainsValues flags, which the AddPoint overloads and GetLineData read
 * afterwards. GetLineData must follow CalcLineData because it appends baseline points to that same
 * list. Calling it twice without recalculating appends the baseline again.
 */
using System;

namespace qualelia.View.selleTro
{
    internal class InstantPixelParser
    {
        /// <summary>
        /// Set on each CalcLineData call; true puts the column position in Point.X and the sample
        /// in Point.Y, false swaps them.
        /// </summary>
        private bool horizontal = false;
        /// <summary>
        /// When true, the column position is clamped like the samples, and GetLineData adds no
        /// baseline points.
        /// </summary>
        private bool xContainsValues = false;
        private FastList<System.Drawing.Point> pList;

        public InstantPixelParser(int initialCapacity)
        {
            pList = new FastList<System.Drawing.Point>(initialCapacity);
        }

        /// <summary>
        /// Clamps to the range [-16384, 16384]; for example 20000 becomes 16384 and -20000 becomes
        /// -16384.
        /// </summary>
        private int CheckPixel(int value)
        {
            if (value > 16384)
                value = 16384;
            else if (value < -16384)
                value = -16384;
            return value;
        }

        private void AddPoint(int x, int y)
        {
            if (xContainsValues)
                x = CheckPixel(x);
            y = CheckPixel(y);
            if (horizontal)
                pList.Add(new System.Drawing.Point(x,y));
            else
                pList.Add(new System.Drawing.Point(y,x));
        }

        /// <summary>
        /// The multi-value overloads emit one point per value, all at column x, in the order the
        /// values are passed.
        /// </summary>
        private void AddPoint(int x, int y1, int y2)
        {
            if (xContainsValues)
                x = CheckPixel(x);
            y1 = CheckPixel(y1);
            y2 = CheckPixel(y2);
            if (horizontal)
                pList.Add(new System.Drawing.Point(x, y1), new System.Drawing.Point(x, y2));
            else
                pList.Add(new System.Drawing.Point(y1, x), new System.Drawing.Point(y2, x));
        }

        private void AddPoint(int x, int y1, int y2, int y3)
        {
            if (xContainsValues)
                x = CheckPixel(x);
            y1 = CheckPixel(y1);
            y2 = CheckPixel(y2);
            y3 = CheckPixel(y3);
            if (horizontal)
                pList.Add(new System.Drawing.Point(x, y1), new System.Drawing.Point(x, y2), new System.Drawing.Point(x, y3));
            else
                pList.Add(new System.Drawing.Point(y1, x), new System.Drawing.Point(y2, x), new System.Drawing.Point(y3, x));
        }

        private void AddPoint(int x, int y1, int y2, int y3, int y4)
        {
            if (xContainsValues)
                x = CheckPixel(x);
            y1 = CheckPixel(y1);
            y2 = CheckPixel(y2);
            y3 = CheckPixel(y3);
            y4 = CheckPixel(y4);
            if (horizontal)
                pList.Add(new System.Drawing.Point(x, y1), new System.Drawing.Point(x, y2), new System.Drawing.Point(x, y3), new System.Drawing.Point(x, y4));
            else
                pList.Add(new System.Drawing.Point(y1, x), new System.Drawing.Point(y2, x), new System.Drawing.Point(y3, x), new System.Drawing.Point(y4, x));
        }

        /// <summary>
        /// Requires x to have at least as many entries as y; only the first y.Count entries of x
        /// are read. An empty y leaves the list empty.
        /// </summary>
        public void CalcLineData(FastList<int> x, FastList<int> y, bool horizontal, bool xContainsValues)
        {
            //check for invalid input
            if (x.Count < y.Count)
                throw new System.NotSupportedException("InstantPixelParser.CalcLineData: x.Length < y.Length");

            pList.Clear();
            this.horizontal = horizontal;
            this.xContainsValues = xContainsValues;

            if (y.Count > 0)
            {
                int firstY = y[0];
                int minY = y[0];
                int maxY = y[0];

                // Tracks the first, min and max of the current run of equal x values and flushes
                // the run when x changes. Example: x = [5,5,5,6] and y = [3,1,4,2] flush (5:
                // 3,1,4) at i = 3, since last (4) equals max, then (6: 2) after the loop.
                for (int i = 1; i < y.Count; i++)
                {
                    if (x[i] != x[i - 1])
                    {
                        // The emission order is always first, min, max, last, dropping first when
                        // it equals min and last when it equals max.
                        if (minY != maxY)  //min != max --> min-max line
                        {
                            if (firstY != minY)  //first != min
                            {
                                if (y[i - 1] != maxY)  //last != max
                                    AddPoint(x[i - 1], firstY, minY, maxY, y[i - 1]);
                                else
                                    AddPoint(x[i - 1], firstY, minY, maxY);
                            }
                            else //first == min
                            {
                                if (y[i - 1] != maxY)  //last != max
                                    AddPoint(x[i - 1], minY, maxY, y[i - 1]);
                                else
                                    AddPoint(x[i - 1], minY, maxY);
                            }
                        }
                        else
                        {
                            // min==max (flat line)
                            AddPoint(x[i - 1], minY);
                        }

                        // Starts the next run from the sample that triggered the flush.
                        maxY = minY = firstY = y[i];
                    }
                    else
                    {
                        if (y[i] < minY)
                            minY = y[i];
                        if (y[i] > maxY)
                            maxY = y[i];
                    }
                }
                // The final run never meets an x change, so it is flushed here with the same
                // rules.
                int lastIndex = y.Count - 1;
                // A run whose min equals max holds a single distinct value, so y[lastIndex] stands
                // for the whole run.
                if (minY == maxY)
                    AddPoint(x[lastIndex], y[lastIndex]);
                else if (firstY != minY)
                {
                    if (y[lastIndex] != maxY)
                        AddPoint(x[lastIndex], firstY, minY, maxY, y[lastIndex]);
                    else
                        AddPoint(x[lastIndex], firstY, minY, maxY);
                }
                else if (y[lastIndex] != maxY)
                    AddPoint(x[lastIndex], minY, maxY, y[lastIndex]);
                else
                    AddPoint(x[lastIndex], minY, maxY);
            }
        }

        public void GetLineData(out System.Drawing.Point[] points, out System.Collections.Generic.List<POINT[]> gdiPoints, int zeroValuePix)
        {
            // Here points stays null and gdiPoints empty when no points were calculated.
            points = null;
            gdiPoints = new System.Collections.Generic.List<POINT[]>();
            if (pList.Count > 0)
            {
                //add back-line (if needed)
                if (!xContainsValues)
                {
                    if (horizontal)
                    {
                        pList.Add(new System.Drawing.Point(pList[pList.Count - 1].X, zeroValuePix));
                        pList.Add(new System.Drawing.Point(pList[0].X, zeroValuePix));
                    }
                    else
                    {
                        pList.Add(new System.Drawing.Point(zeroValuePix, pList[pList.Count - 1].Y));
                        pList.Add(new System.Drawing.Point(zeroValuePix, pList[0].Y));
                    }
                }
                points = pList.ToArray();

                //convert points into POINT arrays
                int offset = 0;
                // Emits 250-point chunks that start every 249 points, so consecutive chunks share
                // an endpoint, for as long as more than 300 points remain. For example, 600 points
                // give chunks at offsets 0 and 249, then a final 102-point chunk from 498.
                for (; offset < points.Length - 300; offset += (250-1) )  //jump one because the last point is the first point of the next set
                {
                    POINT[] chunk = new POINT[250];
                    for (int j = 0; j < chunk.Length; j++)
                        chunk[j] = (POINT)points[offset + j];
                    gdiPoints.Add(chunk);
                }
                // The final chunk takes the remainder but leaves out the two baseline points, so
                // they appear in points but not in gdiPoints.
                POINT[] last = new POINT[xContainsValues ? points.Length - offset :points.Length - offset - 2];
                for (int j = 0; j < last.Length; j++)
                    last[j] = (POINT)points[offset + j];
                gdiPoints.Add(last);
            }
        }
    }
}
