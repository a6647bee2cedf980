/*
 * Renders vector channels as a color map into an ARGB int buffer covering UpdateRect, then draws
 * that buffer, the grid lines and any text channels on top. BeginPaint must run first: it fixes
 * normRect and sizes and clears the buffer. For each vector channel, PaintChannel makes one
 * ZChannel per distinct zone pixel row and runs the iterator, whose DrawPoint callbacks add
 * per-column values to the current ZChannel. EndChannel turns those sums into averages, and
 * FillPixelBuffer colors the rows between neighbouring ZChannels through the ColorAxis. All work
 * is done in normRect, which is UpdateRect transposed in vertical layout, so one code path serves
 * both orientations.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    public class GraphPainter2D : GraphPainter
    {
        #region fields

        protected XAxis xAxis;
        /// <summary>
        /// Read once from the manager's layout in the constructor; false makes normRect and the
        /// buffer indexing transposed.
        /// </summary>
        protected bool bHorizontal = false;
        /// <summary>
        /// The caller sets this before painting; its size fixes the buffer length and the bitmap
        /// size, and an empty width or height stops painting in BeginPaint.
        /// </summary>
        public Rectangle UpdateRect;

        /// <summary>
        /// Rebuilt for each vector channel in zone order; neighbouring entries never share a
        /// PixelPosition, which keeps the row difference used as a divisor in FillPixelBuffer
        /// non-zero.
        /// </summary>
        protected List<ZChannel> zChannels;
        /// <summary>
        /// The ZChannel that DrawPoint currently feeds; zones that land on the same pixel row reuse
        /// it, so their samples are averaged together.
        /// </summary>
        protected ZChannel zChannel;
        /// <summary>
        /// One ARGB value per UpdateRect pixel, stored as rows of UpdateRect.Width ints to match
        /// the bitmap stride in DrawPixelBuffer.
        /// </summary>
        protected int[] pixelBuffer;
        protected Rectangle normRect; //normalized rect: corrects the left part of the updaterect for the levels drawn
        /// <summary>
        /// Previous DrawPoint position in normRect columns; a NaN yPrev means there is nothing to
        /// interpolate from.
        /// </summary>
        private int xPrev;
        private double yPrev;
        protected float textPos;
        /// <summary>
        /// Exists only while DrawTextChannels runs; SetColor does nothing while it is null.
        /// </summary>
        protected Brush textBrush;

        #endregion

        #region ctor

        public GraphPainter2D(GraphContent content, Graphics graphics, Rectangle clip) : base(content, graphics, clip) 
        {
            xAxis = graph.xAxis;
            bHorizontal = graph.manager.IsLayoutHorizontal;
        }

        #endregion

        #region over's

        protected override bool BeginPaint()
        {
            //test on updaterect
            if (UpdateRect.Width == 0 || UpdateRect.Height == 0) return false;

            // In vertical layout time runs down the screen, so the width/height swap lets later
            // code always treat time as normRect's width and zones as its height.
            if (bHorizontal)
                normRect = UpdateRect;
            else
                normRect = new Rectangle(UpdateRect.Y, UpdateRect.X, UpdateRect.Height, UpdateRect.Width);
            pixelBuffer = new int[UpdateRect.Width * UpdateRect.Height];
            Color background;
            if (graph.manager.Printing)
                background = graph.manager.PrintConfig.ChartColor;
            else
                background = graph.manager.Config.BackColor.Colors[0];
            int backColorInt = background.ToArgb();
            for(int i = 0; i < pixelBuffer.Length; i++)
                pixelBuffer[i] = backColorInt;

            return true;
        }

        protected override bool BeginChannel(ChannelRef pChannel)
        {
            return (pChannel.IsVector && pChannel.GetData() != null); //only vector channels
        }

        protected override void PaintChannel(ChannelRef pChannel)
        {
            VectorChannelRef vector = pChannel as VectorChannelRef;

            int dimension = vector.GetDimension();
            zChannels = new List<ZChannel>(dimension);
            zChannel = null;

            YAxis2D yAxis = graph.yAxises[0] as YAxis2D;
            double firstzone = yAxis.FirstZone;
            double zonewidth = yAxis.ZoneWidth;
            // Visible zone indices, with one extra zone at the top end. Example: FirstZone 0,
            // ZoneWidth 10 and an axis range of 25..55 give iFrom 2 and iTo 6, clamped to
            // dimension-1.
            int iFrom = Math.Max(0, ((int)((yAxis.X - firstzone) / zonewidth)));
            int iTo = Math.Min(dimension - 1, 1 + (int)((yAxis.Y - firstzone) / zonewidth));
            for(int i = iFrom; i <= iTo; i++)
            {
                int pos = (int)yAxis.ScaleToPixel(firstzone + i * zonewidth);
                // Row relative to the visible area; it can be negative or past normRect.Height for
                // zones off screen.
                pos -= normRect.Top;
                if(zChannel == null || zChannel.PixelPosition != pos)
                {
                    //add new ZChannel
                    zChannels.Add(zChannel = new ZChannel(normRect.Width, pos));
                }

                Iterator.DrawSingleSamples = false;
                if (Iterator.Init(vector, i))
                {
                    // Clearing yPrev stops DrawPoint from interpolating from the last point of the
                    // previous zone into this zone.
                    yPrev = double.NaN;
                    Iterator.Iterate();
                }
            }
        }

        protected override void EndChannel(ChannelRef pChannel)
        {
            // Calc must run before filling, because FillPixelBuffer reads each ZPoint.Value as an
            // average.
            zChannels.ForEach(z => z.Calc());
            FillPixelBuffer();
        }

        private void FillPixelBuffer()
        {
            //fill frame with closest zchannel
            int bufferMove;
            int scanLineMove;
            //eg. a vertical gridline needs a backward buffer move (we are filling a vertical scanline!) eg. A_line is a vertical line -> it can contain multiple zChannels
            if (bHorizontal)
            {
                bufferMove = UpdateRect.Width;
                scanLineMove = 1;
            }
            else
            {
                bufferMove = 1;
                scanLineMove = UpdateRect.Width;
            }

            ColorAxis cAxis = ((Graph2D)graph).ColorAxis;
            double colorFrom = cAxis.X;
            // Values are normalized to the color axis range. Example: axis 0..100 and a value of
            // 25 give 0.25 for GetColor.
            double zoom = cAxis.Y - cAxis.X;
            if( zChannels.Count > 1)
            {
                //at least two zchannels
                //interpolated lines between
                for(int i = 1; i < zChannels.Count; i++)
                {
                    ZChannel zTop;
                    ZChannel zBottom;
                    // Zones can map to rows in either order, so the pair is sorted to make
                    // startLine the smaller row.
                    if (zChannels[i].PixelPosition >= zChannels[i - 1].PixelPosition)
                    {
                        zBottom = zChannels[i - 1];
                        zTop = zChannels[i];
                    }
                    else
                    {
                        zBottom = zChannels[i];
                        zTop = zChannels[i - 1];
                    }
                    int startLine = zBottom.PixelPosition;
                    int endLine = zTop.PixelPosition;
                    int pixHeight = endLine - startLine;
                    // Pairs lying wholly above or below the buffer are skipped.
                    if(startLine < normRect.Height && endLine >= 0)
                    {
                        for (int j = 0, jj = zBottom.zPoints.Length; j < jj; j++)
                        {
                            ZPoint zp1 = zBottom.zPoints[j];
                            // Columns with no sample in either channel are left unchanged, so the
                            // background or an earlier fill shows through.
                            if (zp1.Count != 0)
                            {
                                double y1 = (zp1.Value - colorFrom) / zoom ;
                                ZPoint zp2 = zTop.zPoints[j];
                                if (zp2.Count != 0)
                                {
                                    double y2 = (zp2.Value - colorFrom) / zoom;
                                    // The start row gets y1 when visible. Otherwise position
                                    // becomes -1, so the increment below begins filling at row 0
                                    // while the interpolation still counts from startLine.
                                    int position = startLine;
                                    //first the stuff under normRect
                                    if (position >= 0)
                                        pixelBuffer[position * bufferMove + j * scanLineMove] = cAxis.GetColor(y1);
                                    else
                                        position = -1;
                                    // Example: startLine 10, endLine 20, y1 0.2 and y2 0.7 give a
                                    // slope of 0.05, so row 15 gets 0.45. The end row gets y2, the
                                    // same value the next pair writes as its start.
                                    double slope = (y2 - y1) / pixHeight;
                                    // Clamped so rows past the buffer bottom are never written.
                                    int imax = Math.Min(endLine, normRect.Height - 1);
                                    position++;
                                    int buffIndex = position * bufferMove + j * scanLineMove;
                                    while (position <= imax)
                                    {
                                        double yNew = y1 + (position - startLine) * slope;
                                        pixelBuffer[buffIndex] = cAxis.GetColor(yNew);
                                        position++;
                                        buffIndex += bufferMove;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if( zChannels.Count == 1)
            {
                //one zchannel
                ZChannel z = zChannels[0];

                YAxis2D yAxis = graph.yAxises[0] as YAxis2D;
                double firstzone = yAxis.FirstZone;
                double zonewidth = yAxis.ZoneWidth;
                // A single ZChannel has no partner to interpolate with, so the band between its
                // row and the pixel row of zone index 1 gets one flat color per column.
                int nextPlatinum = (int)yAxis.ScaleToPixel(firstzone + 1 * zonewidth);
                nextPlatinum -= normRect.Top; //might be off screen

                //draw rect from the zchannel to the furthest horizontal grid line
                int i1;//first pixel in pixelbuff
                int i2;//last pixel in pixelbuff
                // Example: channel row 40 and zone-1 row 10 give i1 10 and i2 40; both ends are
                // clamped to the buffer.
                if (z.PixelPosition < nextPlatinum)
                {
                    //zchannel is above next platinum => draw till par second platinum line up
                    i1 = Math.Max(0, z.PixelPosition);
                    i2 = Math.Min(normRect.Height - 1, nextPlatinum);
                }
                else
                {
                    //zchannel is below next platinum => draw till first platinum line down
                    i1 = Math.Max(0, nextPlatinum);
                    i2 = Math.Min(normRect.Height - 1, z.PixelPosition);
                }
                //draw single color for each zpoint, over whole rect
                if (i1 >= normRect.Height || i2 < 0) return; //rect not on screen

                // When i1 equals i2 nothing is drawn.
                int length = i2 - i1;
                if (length > 0)
                {
                    for (int i = 0, ii = z.zPoints.Length; i < ii; i++)
                    {
                        ZPoint zp = z.zPoints[i];
                        if (zp.Count != 0)
                        {
                            double zy = (zp.Value - colorFrom) / zoom ;
                            int zcol = cAxis.GetColor(zy);
                            int position = i1 * bufferMove + i * scanLineMove;
                            int posmax = i1;
                            while (posmax <= i2)
                            {
                                pixelBuffer[position] = zcol;
                                posmax++;
                                position += bufferMove;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The buffer goes down first, so grid lines and then texts stay visible over the color
        /// map.
        /// </summary>
        protected override void EndPaint()
        {
            //draw buffer to surface
            DrawPixelBuffer();

            //draw platinums as a grid, save buffer
            content.DrawGridLines(g);
            //draw text channels after the grid to make sure all texts are visible
            DrawTextChannels();
        }

        private unsafe void DrawPixelBuffer()
        {
            // The bitmap reads the pinned array directly (stride Width*4 bytes for 32-bit pixels),
            // so it must be drawn and disposed inside the fixed block. BeginPaint's size check
            // keeps element 0 valid.
            fixed (int* pData = &pixelBuffer[0])
            {
                using (Bitmap b = new Bitmap(UpdateRect.Width, UpdateRect.Height, UpdateRect.Width * 4, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, new IntPtr(pData)))
                    g.DrawImage(b, UpdateRect);
            }
        }

        protected void DrawTextChannels()
        {
            // Labels sit 5 pixels inside the edge across from the time axis.
            if(bHorizontal)
                textPos = content.Height - 5;
            else
                textPos = 5;
            foreach(ChannelRef c in graph.yAxises[0].channelRefs)
                if (c.IsText)
                {
                    if (Iterator.Init(c, 0))
                    {
                        // One brush per text channel, in that channel's pen color, disposed once
                        // iteration ends.
                        textBrush = new SolidBrush(graph.gdi.penChannel[c.ColorIndex].Color);
                        Iterator.Iterate();
                        textBrush.Dispose();
                    }
                }
        }

        #endregion

        /// <summary>
        /// Accumulates a sum and a count. After ZChannel.Calc, Value holds the average, and Count 0
        /// marks a column with no data.
        /// </summary>
        public struct ZPoint
        {
            public int Count;
            public double Value;
            public void AddValue(double v)
            {
                Count++;
                Value += v;
            }
        }
        /// <summary>
        /// One buffer row at PixelPosition, relative to normRect's top, with one ZPoint per time
        /// column.
        /// </summary>
        public class ZChannel
        {
            public int PixelPosition;
            public ZPoint[] zPoints;

            public ZChannel(int dimension, int pixelPos)
            {
                PixelPosition = pixelPos;
                zPoints = new ZPoint[dimension];
            }

            /// <summary>
            /// Divides sums in place, so it must run exactly once per fill.
            /// </summary>
            public void Calc()
            {
                for (int i = 0; i < zPoints.Length; i++)
                    if (zPoints[i].Count > 0)
                        zPoints[i].Value = zPoints[i].Value / zPoints[i].Count;
            }
        }

        #region concrete

        /// <summary>
        /// Adds y to the current time column and feeds linearly interpolated values into every
        /// column strictly between the previous and the current one, so sparse points still fill
        /// the row.
        /// </summary>
        public override void DrawPoint(double x, double y)
        {
            double fx = ax * x + bx;
            int xPixel = (int)(fx + 0.5) - normRect.Left; // rounded with normrect offset
            // A NaN y adds nothing and, once stored as yPrev, breaks interpolation to the next
            // point.
            if (!double.IsNaN(y))
            {
                if (xPixel >= 0)
                {
                    //interpolate
                    if (!double.IsNaN(yPrev) && xPixel != xPrev)
                    {
                        // Example: xPrev 3 and xPixel 7 fill columns 4..6 with m = (y - yPrev)/4,
                        // and column 7 gets y below. The reverse direction fills the same columns;
                        // ifrom is clamped to 0 and ito to the column count.
                        int ifrom = Math.Max(Math.Min(xPrev + 1, xPixel + 1), 0);
                        int ito = Math.Min(Math.Max(xPrev, xPixel), zChannel.zPoints.Length);
                        double m = (y - yPrev) / (xPixel - xPrev);
                        for (int i = ifrom; i < ito; i++)
                            zChannel.zPoints[i].AddValue(m * (i - xPrev) + yPrev);
                    }
                    if (xPixel < normRect.Width)
                        zChannel.zPoints[xPixel].AddValue(y);
                }
                else if (!double.IsNaN(yPrev) && xPixel != xPrev) //xPixel < 0
                {
                    int ifrom = Math.Max(Math.Min(xPrev + 1, xPixel + 1), 0);
                    int ito = Math.Min(Math.Max(xPrev, xPixel), zChannel.zPoints.Length);
                    double m = (y - yPrev) / (xPixel - xPrev);
                    for (int i = ifrom; i < ito; i++)
                        zChannel.zPoints[i].AddValue(m * (i - xPrev) + yPrev);
                }
            }
            xPrev = xPixel;
            yPrev = y;
        }

        public override void DrawSample(double x, double y)
        {
            //don't expect samples
        }

        public override void DrawText(double x, string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            float fx = (float)(ax * x + bx) ;
            // Positions that are NaN or 10000 or more pixels away are dropped before reaching GDI.
            if (float.IsNaN(fx) || Math.Abs(fx) >= 10000) return;
            if (bHorizontal)
            {
                GraphicsState gs = g.Save();
                // Rotating and then translating makes the text read bottom to top, starting at
                // column fx near the bottom edge.
                g.RotateTransform(-90);
                g.TranslateTransform(fx, textPos, MatrixOrder.Append);
                g.DrawString(text, graph.gdi.fontText, textBrush, 0, 0);
                g.Restore(gs);
            }
            else
                g.DrawString(text, graph.gdi.fontText, textBrush, textPos, fx - graph.gdi.fontText.Height);
        }

        public override void SetColor(int colorIndex)
        {
            if (textBrush == null) return; //invalid in this painter, but keep calls the same
            // The index is clamped into range. The brush is replaced only when the color actually
            // changes.
            int ic = Math.Max(0, Math.Min(graph.gdi.brushChannel.Length - 1, colorIndex));
            if (((SolidBrush)textBrush).Color == graph.gdi.penChannel[ic].Color) return;
            //save 'old' brush
            textBrush.Dispose();
            textBrush = new SolidBrush(graph.gdi.penChannel[ic].Color);
        }

        #endregion
    }
}
