/*
 * Holds one displayed signal curve and its CurveSettings on top of CurveBase. CalcPaintData turns
 * a range of drawBuffer samples into pixel y values through the curve's value axis and feeds them,
 * with the caller's x pixels, to an InstantPixelParser. It keeps the resulting points and GDI
 * point lists, which Paint or PaintPlus draw until ClearPaintData or the next CalcPaintData. Other
 * methods map time offsets to sample indices using the channel timebase and the buffer's
 * TimeRefOffset, for trigger search and for reading the value at a position.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Collections.Generic;

namespace qualelia.View.selleTro
{
    class Curve : CurveBase
	{
        public static int MIN_SAMPLES = 150;
        private const int DOT_R = 3;
        public const int MAX_SAMPLES = 150000;

		private CurveSettings settings;

        // for painting
        private Point[] points;
        /// <summary>
        /// Point lists for the line drawing in Paint, each one drawn as a separate polyline.
        /// </summary>
        private List<POINT[]> gdiPoints;
        private float minVisValue;
        private float maxVisValue;
        /// <summary>
        /// Base axis pixel range divided by the number of points, or 0 when there are none; it
        /// decides interpolation in GetDrawValueAt and whether sample dots are drawn.
        /// </summary>
        private int pixelsPerSample;

        // helpers 
        private InstantPixelParser iPixParser;
		
        public Curve( AvCManager manager, CurveSettings settings, bool createChannel)
            : base( manager, settings.SignalId, false )
		{
			this.manager = manager;
			this.settings = settings;		
            iPixParser = new InstantPixelParser(1000);

            // When createChannel is false, as in LoadFromXml, channel info is not set up here.
            if (createChannel) UpdateChannelInfo();
		}

        // public properties
        public CurveSettings Settings { get { return settings; } }
        /// <summary>
        /// Does nothing when the settings are equal. A color change recolors the value axis only
        /// when this curve is the first one on it. A signal change asks for a memory length check,
        /// any change invalidates the chart, and the new settings are stored as a clone before the
        /// channel info is refreshed.
        /// </summary>
        public void ApplySettings( CurveSettings newSettings, ScopeSettingsActions actions)
        {
            if (!settings.Equals(newSettings))
            {
                if (settings.ColorIndex != newSettings.ColorIndex)
                {
                    // update axis color if needed
                    AxisValue axisVal = manager.GetValueAxis(this);
                    if (manager.IsFirst(this, axisVal))
                    {
                        axisVal.ColorIndex = newSettings.ColorIndex;
                        axisVal.Control.Invalidate();
                    }
                }
                if (settings.SignalId != newSettings.SignalId)
                {
                    actions.checkMemLength = true;
                }
                actions.invalidateChart = true;

                settings = newSettings.Clone();
                UpdateChannelInfo();
            }
        }
        // overrides
        public override string Id
        {
            get {  return settings.SignalId; }
            // Writes the new id into both the settings and the base class.
            set {  base.Id = settings.SignalId = value; }
        }

        // min max
        public long GetTriggerStartOffset(long offset)
        {
            // Returns the offset of the sample after the one containing offset, clamped to the
            // last sample, or 0 when the curve is inactive or the buffer is empty. Example:
            // TimeRefOffset 1000, timebase 10 and offset 1025 give sample 3 and offset 1030; with
            // only 3 samples it clamps to sample 2 and offset 1020.
            if (!IsActive || buffer.Count == 0) return 0;

            int tb = channelInfo.Data.Timebase;
            long curSample = (offset             - buffer.TimeRefOffset) / tb + 1;
            if (curSample >= buffer.Count)
                return (buffer.Count - 1) * (long)tb + buffer.TimeRefOffset;
            else
                return curSample * tb + buffer.TimeRefOffset;
        }
        public CurvePairIterator GetTriggerPairIterator(long oFrom, long oTo)
        {
            // The iterator walks backward from oFrom to oTo, so oFrom must lie later than oTo. The
            // result is null when the curve is inactive or the range covers less than one sample
            // step. Example: TimeRefOffset 0, timebase 10, oFrom 100 and oTo 50 give begin 10 and
            // end 6.
            if (!IsActive) return null;

            int tickBase = channelInfo.Data.Timebase;
            int beginSample = (int)(((oFrom           ) - buffer.TimeRefOffset) / tickBase); // nr samples from trigger start
            int endSample = (int)(((oTo           ) - buffer.TimeRefOffset) / tickBase + 1); // nr samples from trigger stop

            if (beginSample - endSample < 1) return null;

            return new CurvePairIterator(beginSample, endSample, buffer, tickBase);
        }

        public float GetDrawValueAt(long offset)
        {
            if (!IsActive || drawBuffer == null || drawBuffer.Count == 0) return float.NaN;
            int tb = channelInfo.Data.Timebase;
            // Index of the sample following offset; the result is NaN beyond the end of the
            // buffer.
            int bufferPos = (int)((offset - drawBuffer.TimeRefOffset) / tb) + 1;
            if (bufferPos >= drawBuffer.Count) return float.NaN;
            // With fewer than two pixels per sample, interpolation would not be visible, so the
            // sample value is returned directly.
            if (pixelsPerSample < 2)
            {
                return drawBuffer[bufferPos];
            }
            else // interpolate linear
            {
                float v2 = drawBuffer[bufferPos];
                float v1 = drawBuffer[bufferPos - 1];
                long y = (long)bufferPos * tb + drawBuffer.TimeRefOffset;
                // Interpolates between the previous sample and this one by how far offset lies
                // before y. Example: timebase 10, TimeRefOffset 0 and offset 25 give bufferPos 3
                // and y 30, so the result is v[3] plus 0.5 times (v[2] minus v[3]).
                float v = v2 + (float)(y - offset) / tb * (v1 - v2);
                return v;
            }

        }

        public qualelia.Client.Data.IChannelIdParser ChannelParser 
        {
            get { return manager.ScopeManager.ChannelParser; }
        }

        public int ColorIndex {
            get { return settings.ColorIndex; }
            set { settings.ColorIndex = value; }
        }
        public float MinVisValue { get { return minVisValue; }}       // value at vert. zero at screen
        public float MaxVisValue { get { return maxVisValue; }}
        public int Width { get { return settings.Width; } }

        // paint data
        public   void ClearPaintData() 
        {
            // Both are cleared together, since Paint checks only points but then iterates
            // gdiPoints.
            points = null;
            gdiPoints = null;
        }
        public   void CalcPaintData( FastList<int> xPixList, FastList<int> yPixList, int iStart, int iStop)
        {
            ClearPaintData();

            // Needs at least two samples from iStart onward; iStop is clamped to the last sample.
            if (IsDrawable && iStart < drawBuffer.Count - 1)
            {
                if (iStop >= drawBuffer.Count) iStop = drawBuffer.Count - 1;
                AxisValue valueAxis = manager.GetValueAxis(this);
                AxisBase baseAxis = manager.ScopeManager.BaseAxis;

                // Fills yPixList with one pixel value per sample and records the lowest and
                // highest visible values.
                valueAxis.TransformToPixelValue(yPixList, drawBuffer, iStart, iStop, 1, out minVisValue, out maxVisValue);

                iPixParser.CalcLineData(xPixList, yPixList, baseAxis.Layout.Align == Alignment.Horizontal, false);
                // The pixel of value 0 is passed to the parser as the baseline for the line data.
                iPixParser.GetLineData(out this.points, out this.gdiPoints, valueAxis.TransformToPixelValue(0));
            }
            // Example: a pixel range of 600 and 100 points give 6 pixels per sample.
            pixelsPerSample = points != null ? manager.ScopeManager.BaseAxis.Control.PixelRange / points.Length : 0;
        }

        /// <summary>
        /// Works like the index overload, but the range is given as time offsets on a base timebase
        /// tbBase, which may differ from the curve's own timebase.
        /// </summary>
        public   void CalcPaintData( FastList<int> xPixList, FastList<int> yPixList, 
            long oFirst, long oLast, int tbBase )
        // backward from offsetEnd to offsetFirst 
        {
            ClearPaintData();
            if (IsDrawable)
            {
                int curveTB = channelInfo.Data.Timebase;
                AxisValue valueAxis = manager.GetValueAxis(this);
                // calc samples (indices)
                int iFirstInBuffer = (int)((oFirst - DrawTimeRefOffset) / curveTB);
                int iLastInBuffer = (int)((oLast - DrawTimeRefOffset) / curveTB);

                if (iFirstInBuffer < drawBuffer.Count - 1)
                {
                    int iLastRequested = iLastInBuffer;
                    if (iLastInBuffer >= drawBuffer.Count) iLastInBuffer = drawBuffer.Count - 1;

                    // When tbBase is a whole multiple of the curve timebase, every istep-th sample
                    // lines up with a base step. Example: tbBase 40 and curveTB 10 pick every 4th
                    // sample.
                    if (tbBase % curveTB == 0)
                    { // equidistant in samples
                        int istep = tbBase / curveTB;

                        valueAxis.TransformToPixelValue(yPixList, drawBuffer, iFirstInBuffer, iLastInBuffer, istep, out minVisValue, out maxVisValue);
                    }
                    else
                    {
                        // correct last to last actual available sample
                        if (iLastInBuffer < iLastRequested)
                            oLast -= (long)curveTB * (iLastRequested - iLastInBuffer);

                        valueAxis.TransformToPixelValue(yPixList, drawBuffer, 
                            oFirst,
                            oLast, tbBase, curveTB, out minVisValue, out maxVisValue);
                    } 
                    iPixParser.CalcLineData(xPixList, yPixList, 
                        manager.ScopeManager.BaseAxis.Layout.Align == Alignment.Horizontal,true);
                    iPixParser.GetLineData(out this.points, out this.gdiPoints, valueAxis.TransformToPixelValue(0));
                }
            }
            pixelsPerSample = points != null ? manager.ScopeManager.BaseAxis.Control.PixelRange / points.Length : 0;
        }
        public   void Paint( Graphics g )
        {
            // There is nothing to draw until CalcPaintData has produced points.
            if (points == null) return;
            
            // paint color
            if (manager.ScopeManager.BaseAxis.Mode == AxisBaseMode.Time
                && settings.Filled) 
                g.FillPolygon( manager.Res.curveFillBrushes[ColorIndex], points );

            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {   // gdi32 is not there under Mono: the same lines and dots drawn with System.Drawing
                using (Pen mpen = new Pen(manager.Res.CurveColors[ColorIndex], settings.Width))
                using (Brush mbrush = new SolidBrush(manager.Res.CurveColors[ColorIndex]))
                    foreach (POINT[] parrList in gdiPoints)
                    {
                        Point[] pts = Array.ConvertAll(parrList, q => new Point(q.x, q.y));
                        if (pts.Length > 1) g.DrawLines(mpen, pts);
                        // Dots are drawn only when samples lie more than 18 pixels apart, which is
                        // 6 times DOT_R.
                        if (pixelsPerSample > DOT_R * 6) foreach (Point p in pts)
                                g.FillEllipse(mbrush, p.X - DOT_R + 1, p.Y - DOT_R + 1, 2 * DOT_R - 1, 2 * DOT_R - 1);
                    }
                return;
            }

            // The GDI device context is clipped to the Graphics clip bounds inside SaveDC and
            // RestoreDC, so the clip is undone before ReleaseHdc hands the context back.
            Rectangle clientRect = Rectangle.Round(g.ClipBounds);
            IntPtr hdc = g.GetHdc();
            int chk = Gdi32.SaveDC(hdc);
            Gdi32.IntersectClipRect(hdc, clientRect.Left, clientRect.Top, 
                    clientRect.Right, clientRect.Bottom);

            Color color = manager.Res.CurveColors[ColorIndex];
            // Win32 colors are laid out as 0x00BBGGRR, with red in the low byte. Example: R 255, G
            // 128 and B 0 give 0x0080FF.
            int rgbcolor = color.R | (color.G << 8) | (color.B << 16);
            // Pen style 0 is a solid pen of the curve width.
            IntPtr pen = Gdi32.CreatePen(0,settings.Width,rgbcolor);
            IntPtr oldPen = Gdi32.SelectObject(hdc, pen);
            IntPtr brush = Gdi32.CreateSolidBrush(rgbcolor);
            IntPtr oldBrush = Gdi32.SelectObject(hdc, brush);

            foreach (POINT[] parrList in gdiPoints)
            {
                Gdi32.Polyline(hdc, parrList, parrList.Length);
            }

            if (pixelsPerSample > DOT_R * 6) foreach (POINT[] parrList in gdiPoints)
                {
                    foreach (POINT point in parrList)
                        Gdi32.Ellipse(hdc, point.x - DOT_R+1, point.y - DOT_R+1, point.x + DOT_R, point.y + DOT_R);
                }
           // selecting back old objects (to allow subsequent cleanup Gdi objects)
            Gdi32.SelectObject(hdc, oldPen);
            Gdi32.DeleteObject(pen);
            Gdi32.SelectObject(hdc, oldBrush);
            Gdi32.DeleteObject(brush);

            Gdi32.RestoreDC(hdc, chk);
            // ReleaseHdc must come before the Graphics is used again.
            g.ReleaseHdc(hdc);
        }
        public   void PaintPlus( Graphics g )
        {
            if (points == null) return;
            
            // paint color
            if (manager.ScopeManager.BaseAxis.Mode == AxisBaseMode.Time
                && settings.Filled) 
                g.FillPolygon( manager.Res.curveFillBrushes[ColorIndex], points );
            // Replaces the last point with the one before it. This changes the stored points, so
            // later fills use the altered shape until the next CalcPaintData.
            if (points.Length > 1) points[points.Length - 1] = points[points.Length - 2];

            Pen p = manager.Res.curvePens[ColorIndex];
            // The width is set on the shared resource pen, so it stays on that pen for its other
            // users.
            p.Width = settings.Width;
            g.DrawLines(p, points);
            if (pixelsPerSample > DOT_R * 6) foreach (Point point in points)
                    g.FillEllipse(manager.Res.curveFillBrushes[ColorIndex], point.X - DOT_R+1, point.Y - DOT_R+1, DOT_R + 1, DOT_R + 1);
        }
        // xml
        public   static Curve LoadFromXml( AvCManager manager, XmlNode node)
		{
			CurveSettings settings = CurveSettings.LoadFromXml(node);
			// The channel is not created on load.
			return new Curve( manager, settings, false );
		}

		public   void SaveToXml( XmlTextWriter xmlOut )
		{
			// The settings are written wrapped in a Curve element.
			xmlOut.WriteStartElement("Curve");
			settings.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();
		}
	}
}
