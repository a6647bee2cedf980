using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// A control which displays LineRanges with a time scale.
    /// The user can pan (drag) and zoom (wheel or drag with left mouse button).
    /// A ctrl + right click undoes the last zoom.
    /// </summary>
    class TimeLine : Control
    {
        #region Private constants
        static int lineHeight = 20;
        static long minSpan;
        static long maxSpan = TimeSpan.FromDays(36500).Ticks;

        /// <summary>Approximate tick interval (pixels).</summary>
        const int tickSpanGoal = 125;

        /// <summary>Font for the names on the timeline.</summary>
        static Font nameFont;

        // pens, brushes
        static LinearGradientBrush brushBack;
        // time line
        static Pen PenTime, PenNoMarker, PenTick;
        #endregion

        #region Public constants
        /// <summary>Pen for drawing the perm line range.</summary>
        public static Pen PenPerm, PenPermGray;
        /// <summary>Pen for drawing the temp line range.</summary>
        public static Pen PenTemp, PenTempGray;
        /// <summary>Brush for erasing the perm line range.</summary>
        public static Brush BrushPerm, BrushTemp, BrushPermGray, BrushTempGray;
        /// <summary>Display the names of the lines.</summary>
        public static Brush BrushName;
        #endregion

        static TimeLine()
        {
            minSpan = TimeSpan.FromSeconds(1).Ticks;

            nameFont = new Font("Arial", 8);
            BrushName = new SolidBrush(Color.FromArgb(100, Color.Silver));
            PenTime = new Pen(Color.DodgerBlue, 2);
            PenTime.DashStyle = DashStyle.Dot;
            PenNoMarker = new Pen(Color.Maroon);
            PenNoMarker.DashStyle = DashStyle.Dash;
            BrushPerm = new SolidBrush(Color.FromArgb(100, 165, 240, 0));
            BrushPermGray = new SolidBrush(Color.FromArgb(100, Color.DarkSeaGreen));
            BrushTemp = new SolidBrush(Color.FromArgb(150, Color.FromArgb(255, 215, 0)));
            BrushTempGray = new SolidBrush(Color.FromArgb(60, Color.FromArgb(255, 215, 0)));
            PenPerm = new Pen(Color.FromArgb(105, 160, 50), 2);
            PenPermGray = new Pen(Color.FromArgb(155, 180, 155), 2);
            PenTemp = new Pen(Color.FromArgb(240, 160, 50), 2);
            PenTempGray = new Pen(Color.FromArgb(215, 190, 95), 2);
            PenTick = new Pen(Color.FromArgb(185, 185, 185));
            brushBack = new LinearGradientBrush(new Rectangle(0, 0, 1, 1), Color.Silver, Color.WhiteSmoke, 0f);
        }

        #region Private fields
        bool firstData = true;
        double ratio;
        long max;
        long span;
        LineData[] data = new LineData[0];
        int[] order = new int[0];

        TickCollection ticks;

        List<LineRange> zoomStack;	// stack of zoom ranges

        DateTime dtMarker;			// is the line that follows the mouse
        Rectangle rMarker;

        bool markerVisible;
        bool markerChangeOnDrag;
        #endregion

        event EventHandler markerChangedHandler;
        /// <summary>Fires when the marker is changed.</summary>
        public event EventHandler MarkerChanged
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { markerChangedHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { markerChangedHandler -= value; }
        }

        #region Private methods
        TimeFormat timeFormat;
        DateFormat dateFormat;
        int prevWidth;
        int hTick;
        int hScale;
        Rectangle rScales, rLines;
        int xErase = 0, wErase = 0;
        // mouseMode tells what is done by the mouse, its set by OnMouseDown, OnMouseMove modifies it, OnMouseUp acts according to it
        int mouseMode = 0;	// 0=no button,1=scroll times,2=move marker,3=zoom
        Point prevLocation;	// to calc dragging
        #endregion

        #region Public class methods
        public TimeLine()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            this.Font = new Font("Arial", 7);

            max = DateTime.Now.Ticks;
            span = TimeSpan.FromDays(2).Ticks;

            markerChangeOnDrag = false;
            dtMarker = new DateTime(max - (span / 3));
            ticks = new TickCollection();

            // Init data
            SetData(new LineData[0], new int[0]);

            // Init zoomstack
            zoomStack = new List<LineRange>(4);
        }
        #endregion

        #region Properties
        public DateTime Begin { get { return new DateTime(max - span); } }
        public DateTime End { get { return new DateTime(max); } }
        public LineRange Range { get { return new LineRange(Begin, End); } }

        /// <summary>The current time to display.</summary>
        public DateTime MarkerTime
        {
            get { return dtMarker; }

            set
            {
                dtMarker = value;
                // calc, erase the region where the line is moving, and the region where the marker will be
                Rectangle rClipBounds = rMarker;
                CalcMarker();
                if (rMarker != rClipBounds)
                    Invalidate(rLines); // don't erase the whole line, just the line part!
            }
        }

        /// <summary>When true, will raise the MarkerChanged event every time the mouse is moved while DownMouseButton.
        /// False = only MouseUp.</summary>
        public bool ContinuousMarkerChange { set { markerChangeOnDrag = value; } }
        #endregion

        #region Public methods
        /// <summary>
        /// Set the data to display and the order.
        /// </summary>
        public void SetData(LineData[] data, int[] order)
        {
            if (data == null || order == null || data.Length != order.Length)
            {
                
                return;
            }

            this.data = data;
            this.order = order;

            UpdateHeight();
            if (data.Length > 0 && firstData)
            {
                AutoScale(false);
                firstData = false;
                //will be painted
            }
            else
            {
                CalcLines();
                Invalidate(rLines);
            }
        }

        /// <summary>
        /// Set the order of the names/lines.
        /// </summary>
        public int[] LineOrder
        {
            set
            {
                order = value;
                UpdateLines();
                Invalidate(rLines);
            }
        }

        public void SetTimeData(DateTime[] times)
        {
            if (times == null || data == null)
                return;
            int before, now;
            int w = (int)(PenTime.Width) / 2;    // make two pixels extra.. draw errors?
            foreach (int i in order)
            {
                before = TransFormToPixel(data[i].CurrentTime);
                now = TransFormToPixel(times[i]);
                if (before != now)
                {
                    data[i].CurrentTime = times[i];
                    Invalidate(new Rectangle(before < now ? before - w : now - w, rLines.Top,
                        before < now ? now + w : before + w, rLines.Bottom));
                }
            }
        }

        /// <summary>
        /// Set the "selected" variable of data.
        /// </summary>
        public void UpdateDataSelection(List<bool> selections)
        {
            if (data == null)
                return;
            for (int i = 0; i < data.Length && i < selections.Count; ++i)
                data[i].Selected = selections[i];
            Invalidate(rLines);
        }

        /// <summary>
        /// Scale so that the Marker is in the middle.
        /// </summary>
        public void ScaleAroundMarker()
        {
            bool bChanged = false;
            int pix = TransFormToPixel(dtMarker);
            if (pix > Width - rMarker.Width)
            {
                max = TransformToScale(pix + Width / 5).Ticks;
                bChanged = true;
            }
            else if (pix < rMarker.Width)
            {
                max = TransformToScale(pix - Width / 5).Ticks + span;
                bChanged = true;
            }
            if (bChanged)
            {
                CalcTicks();
                CalcLines();
                Invalidate();
            }
        }
        #endregion

        /// <summary>
        /// Calculates the position of the ranges' bars.
        /// </summary>
        private void CalcLines()
        {
            const int dh = 3;
            int h = lineHeight - 2 * dh;
            for (int i = 0; i < data.Length; ++i)
                data[i].CalcVisuals(this, order[i] * lineHeight + dh, h);
        }

        /// <summary>
        /// Update the visual positions of the lines.
        /// </summary>
        private void UpdateLines()
        {
            const int dh = 3;
            int h = lineHeight - 2 * dh;
            for (int i = 0; i < data.Length; ++i)
                data[i].SetTop(order[i] * lineHeight + dh, h);
        }

        #region Scale calculations
        /// <summary>
        /// Converts DateTime array to labeled pixel locations.
        /// </summary>
        public LineTick[] TransFormToTicks(DateTime[] dts, string format)
        {
            LineTick[] lts = new LineTick[dts.Length];
            for (int i = 0; i < dts.Length; ++i)
                lts[i] = new LineTick(TransFormToPixel(dts[i]), dts[i].ToString(format));
            return lts;
        }

        /// <summary>
        /// Adapt the format of the scale and recalculate the tick positions.
        /// </summary>
        public void CalcTicks()
        {
            if (Width == 0)
                return;
            // see how long one tick is
            double fctSpanTick = tickSpanGoal / (double)Width;
            TimeSpan timespanInterval = new TimeSpan((long)(fctSpanTick * this.span));

            // get ticks and format
            timeFormat = new TimeFormat(timespanInterval);
            dateFormat = new DateFormat(timespanInterval);
            DateTime[] timeTicks = timeFormat.CalcTicks(new DateTime(max), new TimeSpan(span));
            DateTime[] dateTicks = dateFormat.CalcTicks(new DateTime(max), new TimeSpan(span));

            // transform in pixels
            ticks.TimeTicks = TransFormToTicks(timeTicks, timeFormat.Format);
            ticks.DateTicks = TransFormToTicks(dateTicks, dateFormat.Format);

            // non-painting-stuff
            CalcMarker();
        }

        /// <summary>
        /// Calc the position and size of the marker.
        /// </summary>
        private void CalcMarker()
        {
            int pix = TransFormToPixel(dtMarker);
            markerVisible = (pix > 1 && pix < Width - 2);
            if (markerVisible)
                rMarker = new Rectangle(pix - 1, 1, 3, rLines.Height - 1);
            else
            {
                if (pix < 2)
                    rMarker = new Rectangle(1, 1, 3, rLines.Height - 1);
                else
                    rMarker = new Rectangle(Width - 1 - 3, 1, 3, rLines.Height - 1);
            }
        }

        /// <summary>
        /// Has to be called after setting max and span.
        /// </summary>
        private void UpdateRatio()
        {
            ratio = (double)Width / span;
        }

        /// <summary>
        /// The global place of this DateTime on the x-axis.
        /// Assumes that no data is clipped because too long ago.
        /// Use TransformToScale to verify this.
        /// </summary>
        public int TransFormToPixel(DateTime dt)
        {
            double d = Math.Ceiling(ratio * (max - dt.Ticks));
            if (Width - d > Int32.MaxValue)
                return Int32.MaxValue;
            else if (Width - d < Int32.MinValue)
                return Int32.MinValue;
            return Width - (int)d;
        }

        /// <summary>
        /// The exact time corresponding with this pixel.
        /// </summary>
        public DateTime TransformToScale(int pix)
        {
            double d = 0.5 + Width - pix;
            return new DateTime(max - (long)(d / ratio));
        }
        #endregion

        /// <summary>
        /// Fit the span as to contain all data completely.
        /// </summary>
        private void AutoScale(bool invalidate)
        {
            if (data.Length > 0)
            {
                LineRange[] totalRanges = new LineRange[data.Length];
                for (int i = 0; i < data.Length; ++i)
                    totalRanges[i] = data[i].TotalRange;
                LineRange lr = LineRange.Union(totalRanges);
                if (lr.Span.Ticks > 0)
                {
                    long l = lr.Span.Ticks / 10;    // extra space left and right

                    span = lr.Span.Ticks + l;
                    max = lr.End.Ticks + l / 2;
                    UpdateRatio();
                    CalcTicks();
                    CalcLines();
                    if (invalidate)
                        Invalidate();
                }
            }
        }

        #region Zooming/panning
        /// <summary>
        /// Zoom around the center.
        /// </summary>
        /// <param name="fctZoomCenter">The center around which to zoom. [0..1], 0 = left, 1 = right.</param>
        /// <param name="fctZoom">The zoom factor. New span = old span * fctZoom.</param>
        public void CenterZoom(double fctZoomCenter, double fctZoom)
        {
            if (fctZoomCenter < 0 || fctZoomCenter > 1 || fctZoom < 0.5 || fctZoom > 2)
                return; // factors out of range

            fctZoomCenter = 1 - fctZoomCenter;

            long fromTicks = max - (long)(fctZoomCenter * span);
            long spanNew = (long)(fctZoom * span);

            if (spanNew > maxSpan) spanNew = maxSpan;
            else if (spanNew < minSpan) spanNew = minSpan;

            long center = fromTicks + (long)(fctZoomCenter * spanNew);
            if (center > DateTime.MaxValue.Ticks)
                center = DateTime.MaxValue.Ticks;
            else if (center - spanNew < DateTime.MinValue.Ticks)
                center = DateTime.MinValue.Ticks + spanNew;

            if (spanNew == span && center == max)    // no change
                return;

            ratio = ratio * span / spanNew;
            span = spanNew;
            max = center;

            CalcTicks();
            CalcLines();
            Invalidate();
        }

        /// <summary>
        /// Ends up zooming to the area given by the two pixel values (in dev).
        /// Undoable with UndoZoom.
        /// </summary>
        public void Zoom(int pixFrom, int pixTo)
        {
            zoomStack.Add(new LineRange(new DateTime(max - span), new DateTime(max)));
            // new times
            long from, to;
            double fctRatioNew = ratio * span;
            DateTime dtFrom = TransformToScale(pixFrom);
            from = dtFrom.Ticks;
            DateTime dtTo = TransformToScale(pixTo);
            to = dtTo.Ticks;
            long fromNew = from < to ? from : to;
            long toNew = from < to ? to : from;
            span = toNew - fromNew;
            if (span < minSpan) span = minSpan;
            max = fromNew + (toNew - fromNew) / 2 + span / 2;
            ratio = fctRatioNew / span;

            CalcTicks();
            CalcLines();
            Invalidate();
        }

        /// <summary>
        /// Is there anything to undo?
        /// </summary>
        public bool IsZoomed()
        {
            return zoomStack.Count > 0;
        }
        /// <summary>
        /// Removes one zoom step.
        /// </summary>
        public void UndoZoom()
        {
            if (!IsZoomed())
                return;
            // old pixels
            LineRange lrTime = zoomStack[zoomStack.Count - 1];
            zoomStack.RemoveAt(zoomStack.Count - 1);
            max = lrTime.End.Ticks;
            span = lrTime.Span.Ticks;

            UpdateRatio();
            CalcTicks();
            CalcLines();
            Invalidate();
        }
        /// <summary>
        /// Pan the scale to the left or right (when dragging).
        /// </summary>
        public void Pan(int pixFrom, int pixTo)
        {
            long start, end, maxnew;
            DateTime dt = TransformToScale(pixFrom);
            start = dt.Ticks;
            DateTime dt2 = TransformToScale(pixTo);
            end = dt2.Ticks;
            maxnew = max + start - end;

            if (maxnew > DateTime.MaxValue.Ticks)
                maxnew = DateTime.MaxValue.Ticks;
            else if (maxnew - span < DateTime.MinValue.Ticks)
                maxnew = DateTime.MinValue.Ticks + span;
            if (maxnew == max)	// no change
                return;
            this.max = maxnew;

            CalcTicks();
            // Lines and markers are unchanged
            Invalidate(rScales);
        }
        #endregion

        #region Font height
        /// <summary>
        /// Recalculates the variable heights depending on font and line height.
        /// </summary>
        private void UpdateHeight()
        {
            hTick = Font.Height / 5;
            hScale = 2 * (hTick + Font.Height + 3);
            Height = data.Length * lineHeight + hScale;
        }

        /// <summary>
        /// Font of the scale, needs to be updated.
        /// </summary>
        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value; UpdateHeight(); OnResize(EventArgs.Empty); }
        }
        #endregion

        #region Events
        // must call this when width is changed, because OnPaint is someone's else's business too
        protected override void OnResize(EventArgs e)
        {
            rScales = new Rectangle(0, Height - hScale, Width, hScale);
            rLines = new Rectangle(0, 0, Width, Height - hScale);
            if (Width != prevWidth)
            {                // width has actually changed (optimization)
                UpdateRatio();
                CalcTicks();
                CalcLines();
                prevWidth = Width;
            }
            CalcMarker();

            base.OnResize(e);
        }

        /// <summary>Draws the scale ticks and labels.</summary>
        private void DrawScaleTicks(Graphics gfx, LineTick[] lts, int yTick, bool textAboveTick)
        {
            Size s;
            int l = 0, r = int.MaxValue;
            int yText = textAboveTick ? yTick - Font.Height - 1 : yTick + hTick + 1;
            foreach (LineTick lt in lts)
            {
                gfx.DrawLine(Pens.Black, lt.pixel, yTick, lt.pixel, yTick + hTick);
                s = TextRenderer.MeasureText(lt.text, Font);
                l = Math.Max(0, lt.pixel - s.Width / 2);
                if (l + s.Width < r)
                {
                    TextRenderer.DrawText(gfx, lt.text, Font, new Point(l, yText), Color.Black);
                    r = l;
                }
            }
        }
        /// <summary>Draws the vertical lines in the line area.</summary>
        private void DrawLineTicks(Graphics gfx, LineTick[] lts)
        {
            foreach (LineTick lt in lts)
                gfx.DrawLine(PenTick, lt.pixel, 0, lt.pixel, rLines.Bottom - 1);
        }
        /// <summary>Draws the marker and the red boxes.</summary>
        private void DrawMarker(Graphics gfx)
        {
            if (rLines.Height <= 0)
                return;
            Pen p;
            Brush b;
            if (markerVisible)
            {
                p = Pens.OrangeRed;
                b = Brushes.OrangeRed;
            }
            else
            {
                p = TimeLine.PenNoMarker;
                b = Brushes.Maroon;
            }
            int dh = lineHeight / 4;
            gfx.FillRectangle(b, rMarker.Left, rMarker.Top, rMarker.Width, dh);
            gfx.FillRectangle(b, rMarker.Left, rMarker.Bottom - dh, rMarker.Width, dh);
            int x = (rMarker.Left + rMarker.Right) / 2;
            gfx.DrawLine(p, x, rMarker.Top, x, rMarker.Bottom - 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            RectangleF cb = e.Graphics.ClipBounds;

            if (cb.IntersectsWith(rScales))
            {
                DrawScaleTicks(e.Graphics, ticks.TimeTicks, Height - hTick - 1, true);
                DrawScaleTicks(e.Graphics, ticks.DateTicks, Height - hScale, false);
            }
            if (cb.IntersectsWith(rLines))
            {
                DrawLineTicks(e.Graphics, ticks.TimeTicks);
                DrawLineTicks(e.Graphics, ticks.DateTicks);

                int x, i;
                float measureWidth = 0;
                for (i = 0; i < data.Length; ++i)
                {
                    data[i].Paint(e.Graphics, TransFormToPixel(data[i].MinTempRing));
                    x = TransFormToPixel(data[i].CurrentTime);
                    if (0 < x && x < Width)
                        e.Graphics.DrawLine(TimeLine.PenTime, x, order[i] * lineHeight + 1, x, (order[i] + 1) * lineHeight);
                    measureWidth = Math.Max(measureWidth, e.Graphics.MeasureString(data[i].Name, nameFont).Width);
                }

                Rectangle r = new Rectangle(0, 0, (int)measureWidth, rLines.Height);
                if (cb.IntersectsWith(r))
                {
                    e.Graphics.FillRectangle(TimeLine.BrushName, r);
                    int dy = (lineHeight - nameFont.Height) / 2;
                    for (int i2 = 0; i2 < data.Length; ++i2)
                    {
                        e.Graphics.DrawString(data[i2].Name, nameFont, Brushes.White, new PointF(r.X + 3, order[i2] * lineHeight + dy + 1));
                        e.Graphics.DrawString(data[i2].Name, nameFont, Brushes.Black, new PointF(r.X + 2, order[i2] * lineHeight + dy));
                    }
                }
            }

            DrawMarker(e.Graphics);
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);

            base.OnPaint(e);
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Matrix m = new Matrix();
            m.Translate(rScales.X, rScales.Y);
            m.Scale(rScales.Width, rScales.Height);
            m.Rotate(-90);
            brushBack.Transform = m;
            e.Graphics.FillRectangle(brushBack, rScales);
            if (rLines.Height > 0)
            {
                m = new Matrix();
                m.Translate(rLines.X, rLines.Y);
                m.Scale(rLines.Width, rLines.Height);
                m.Rotate(-90);
                brushBack.Transform = m;
                e.Graphics.FillRectangle(brushBack, rLines);
            }
            e.Graphics.DrawLine(Pens.Black, 0, rScales.Y, Width, rScales.Y);
        }

        private void DrawZoomRect(bool erase, bool draw, int x, int w)
        {
            if (erase)
            {
                Rectangle rScreenErase = new Rectangle(PointToScreen(new Point(xErase, 1)), new Size(wErase, rLines.Height - 1));
                ControlPaint.DrawReversibleFrame(rScreenErase, Color.Silver, FrameStyle.Dashed);
            }
            if (draw)
            {
                Rectangle rScreen = new Rectangle(PointToScreen(new Point(x, 1)), new Size(w, rLines.Height - 1));
                ControlPaint.DrawReversibleFrame(rScreen, Color.Silver, FrameStyle.Dashed);
                this.xErase = x;
                this.wErase = w;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!Focused) Focus();
            if (e.Button == MouseButtons.Left)
            {
                if (rScales.Contains(e.Location))
                    mouseMode = 1;
                else if (rMarker.Contains(e.Location))
                    mouseMode = 2;
                else
                    mouseMode = 0;
                prevLocation = e.Location;
            }
            else if (e.Button == MouseButtons.Middle)
                AutoScale(true);
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.None)
            {
                if (rMarker.Contains(e.Location))
                    Cursor = Cursors.SizeWE;
                else if (rScales.Contains(e.Location))
                    Cursor = Cursors.NoMoveHoriz;
                else
                    Cursor = Cursors.Cross;
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (mouseMode == 0)
                {      // first pixel of dragging left mouse button
                    int w = Math.Abs(prevLocation.X - e.X);
                    int x = prevLocation.X < e.X ? prevLocation.X : e.X;
                    if (w > 5 || Math.Abs(prevLocation.Y - e.Y) > 5)
                    {
                        mouseMode = 3;
                        DrawZoomRect(false, true, x, w); // first draw selection rectangle
                    }
                }

                if (mouseMode == 1)
                {     // move
                    if (prevLocation != e.Location)
                    {
                        Pan(prevLocation.X, e.X);
                        prevLocation = e.Location;
                    }
                }
                else if (mouseMode == 2)  // move marker
                    UpdateMarker(e.X, false);
                else if (mouseMode == 3)   // zoom
                    DrawZoomRect(true, true, prevLocation.X < e.X ? prevLocation.X : e.X, Math.Abs(prevLocation.X - e.X));
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Call this when the marker has to move and eventually fire the event.
        /// Does not recalc ticks or lines!
        /// </summary>
        private void UpdateMarker(int x, bool mouseUp)
        {
            // erase and invalidate
            Region r = new Region(rMarker);
            dtMarker = TransformToScale(x);
            CalcMarker();
            r.Union(rMarker);
            Invalidate(r);
            if (markerChangeOnDrag || mouseUp)
                if (markerChangedHandler != null) markerChangedHandler(this, EventArgs.Empty);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (mouseMode == 0)  // single mouse click
                {
                    if (prevLocation == e.Location)
                        UpdateMarker(e.X, true);
                }
                else if (mouseMode == 1)
                {     // pan
                    if (prevLocation != e.Location)
                    {
                        Pan(prevLocation.X, e.X);
                        prevLocation = e.Location;
                    }
                    CalcLines();
                    Invalidate();
                }
                else if (mouseMode == 2)  // move marker
                    UpdateMarker(e.X, true);
                else if (mouseMode == 3)
                {      // zoom
                    DrawZoomRect(true, false, prevLocation.X < e.X ? prevLocation.X : e.X, Math.Abs(prevLocation.X - e.X));
                    Zoom(prevLocation.X, e.X);
                }
                mouseMode = 0;
            }
            else if (e.Button == MouseButtons.Right && ModifierKeys == Keys.Control)
                UndoZoom();

            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // scroll wheel zooming
            CenterZoom((double)e.X / Width, e.Delta < 0 ? 0.8 : 1.25);
        }
        #endregion
    }
}
