// Stand-in for the Dundas GaugeContainer control: holds circular gauges, linear gauges, numeric indicators and the
// input values, and draws them with System.Drawing (scales with ticks and labels, needle/marker/bar pointers,
// digital read-outs); Printing.PrintPaint draws the same into a print rectangle; Serializer saves and loads them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

namespace Dundas.Gauges.WinControl
{
    public class GaugeContainer : Control
    {
        private readonly Timer refreshTimer = new Timer();
        private bool dirty;
        private double refreshRate = 30;

        public GaugeContainer()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            Values = new ValueCollection { Container = this };
            NumericIndicators = new NumericIndicatorCollection { Container = this };
            CircularGauges = new CircularGaugeCollection { Container = this };
            LinearGauges = new LinearGaugeCollection { Container = this };
            Serializer = new GaugeSerializer(this);
            Printing = new GaugePrinting(this);
            Size = new Size(300, 300);
            refreshTimer.Interval = 33;
            refreshTimer.Tick += (s, e) => { if (dirty) { dirty = false; lastInvalidate = DateTime.UtcNow; Invalidate(); } else refreshTimer.Stop(); };
        }

        private ValueCollection values;
        /// <summary>The input values; every pointer's ValueSource has one (made on first use).</summary>
        public ValueCollection Values
        {
            get
            {
                if (values != null) SyncValues();
                return values;
            }
            private set { values = value; }
        }

        public NumericIndicatorCollection NumericIndicators { get; private set; }
        public CircularGaugeCollection CircularGauges { get; private set; }
        public LinearGaugeCollection LinearGauges { get; private set; }
        public BackFrame BackFrame { get; } = new BackFrame();
        public GaugeSerializer Serializer { get; private set; }
        public GaugePrinting Printing { get; private set; }
        public bool AutoLayout { get; set; } = true;
        public AntiAliasing AntiAliasing { get; set; } = AntiAliasing.All;

        /// <summary>Redraws per second at most.</summary>
        public double RefreshRate
        {
            get { return refreshRate; }
            set { refreshRate = value; refreshTimer.Interval = (int)Math.Max(10, Math.Min(5000, 1000.0 / Math.Max(0.2, value))); }
        }

        private void SyncValues()
        {
            foreach (PointerBase p in AllPointers())
                if (!string.IsNullOrEmpty(p.ValueSource) && values.GetByName(p.ValueSource) == null)
                    values.Add(new InputValue { Name = p.ValueSource });
        }

        internal IEnumerable<PointerBase> AllPointers()
        {
            foreach (CircularGauge g in CircularGauges) foreach (CircularPointer p in g.Pointers) yield return p;
            foreach (LinearGauge g in LinearGauges) foreach (LinearPointer p in g.Pointers) yield return p;
        }

        private DateTime lastInvalidate = DateTime.MinValue;

        /// <summary>Repaints after a change at most RefreshRate times a second (later changes wait for the timer).</summary>
        internal void OnElementChanged()
        {
            if (!IsHandleCreated) return;
            if ((DateTime.UtcNow - lastInvalidate).TotalMilliseconds >= refreshTimer.Interval)
            {
                lastInvalidate = DateTime.UtcNow;
                dirty = false;
                Invalidate();
                return;
            }
            dirty = true;
            if (!refreshTimer.Enabled) refreshTimer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) refreshTimer.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Paint(e.Graphics, ClientRectangle);
        }

        private double PointerValue(PointerBase p)
        {
            if (string.IsNullOrEmpty(p.ValueSource)) return p.Value;
            InputValue v = values.GetByName(p.ValueSource) as InputValue;
            return v != null ? v.Value : p.Value;
        }

        /// <summary>Draws the whole container into rect.</summary>
        internal void Paint(Graphics g, Rectangle rect)
        {
            g.SmoothingMode = AntiAliasing == AntiAliasing.None ? SmoothingMode.None : SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            DrawFrame(g, rect, BackFrame);
            foreach (CircularGauge cg in CircularGauges) DrawCircular(g, Sub(rect, cg.Location, cg.Size), cg);
            foreach (LinearGauge lg in LinearGauges) DrawLinear(g, Sub(rect, lg.Location, lg.Size), lg);
            foreach (NumericIndicator ni in NumericIndicators) DrawNumeric(g, Sub(rect, ni.Location, ni.Size), ni);
        }

        private static RectangleF Sub(RectangleF r, GaugeLocation loc, GaugeSize size)
        {
            return new RectangleF(r.X + r.Width * loc.X / 100f, r.Y + r.Height * loc.Y / 100f, r.Width * size.Width / 100f, r.Height * size.Height / 100f);
        }

        private static Brush FillBrush(RectangleF r, Color c1, Color c2, GradientType type)
        {
            if (type == GradientType.None || r.Width < 1 || r.Height < 1) return new SolidBrush(c1);
            LinearGradientMode mode = type == GradientType.LeftRight ? LinearGradientMode.Horizontal
                : type == GradientType.TopBottom ? LinearGradientMode.Vertical
                : type == GradientType.DiagonalLeft ? LinearGradientMode.ForwardDiagonal : LinearGradientMode.BackwardDiagonal;
            return new LinearGradientBrush(r, c1, c2, mode);
        }

        private static void DrawFrame(Graphics g, RectangleF r, BackFrame f)
        {
            if (f.BackColor.A > 0)
                using (Brush b = FillBrush(r, f.BackColor, ControlPaint.Light(f.BackColor), f.BackGradientType))
                {
                    if (f.FrameShape == BackFrameShape.Circular) g.FillEllipse(b, r); else g.FillRectangle(b, r);
                }
            if (f.FrameStyle == BackFrameStyle.None || (f.FrameWidth <= 0 && f.BorderWidth <= 0)) return;
            float w = Math.Max(1, f.FrameStyle == BackFrameStyle.Edge ? Math.Max(f.BorderWidth, 1) : f.FrameWidth);
            using (Pen p = new Pen(f.FrameStyle == BackFrameStyle.Edge ? SystemColors.ControlDark : f.FrameColor, w))
            {
                RectangleF fr = RectangleF.Inflate(r, -w / 2, -w / 2);
                if (f.FrameShape == BackFrameShape.Circular) g.DrawEllipse(p, fr); else g.DrawRectangle(p, fr.X, fr.Y, fr.Width, fr.Height);
            }
        }

        private static float FontSize(LabelStyle ls, float basis)
        {
            float s = ls.FontUnit == FontUnit.Percent ? ls.Font.SizeInPoints * basis / 600f : ls.Font.SizeInPoints;
            return Math.Max(5f, Math.Min(72f, s));
        }

        private static string Label(LabelStyle ls, double v)
        {
            try { return string.IsNullOrEmpty(ls.FormatString) ? v.ToString("0.##", CultureInfo.CurrentCulture) : string.Format(CultureInfo.CurrentCulture, ls.FormatString.Contains("{") ? ls.FormatString : "{0:" + ls.FormatString + "}", v); }
            catch (FormatException) { return v.ToString(CultureInfo.CurrentCulture); }
        }

        private static IEnumerable<double> Ticks(ScaleBase s, double interval)
        {
            double span = s.Maximum - s.Minimum;
            if (!(span > 0)) yield break;
            if (double.IsNaN(interval) || interval <= 0) interval = NiceStep(span / 10);
            int n = 0;
            for (double v = s.Minimum; v <= s.Maximum + interval * 1e-6 && n < 1000; v = s.Minimum + (++n) * interval)
                yield return Math.Min(v, s.Maximum);
        }

        private static double NiceStep(double raw)
        {
            if (!(raw > 0)) return 1;
            double e = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double m = raw / e;
            return (m <= 1 ? 1 : m <= 2 ? 2 : m <= 5 ? 5 : 10) * e;
        }

        private void DrawCircular(Graphics g, RectangleF r, CircularGauge cg)
        {
            DrawFrame(g, r, cg.BackFrame);
            float size = Math.Min(r.Width, r.Height);
            foreach (CircularScale s in cg.Scales)
            {
                if (!s.Visible) continue;
                PointF c = new PointF(r.X + r.Width * s.GaugePivotPoint.X / 100f, r.Y + r.Height * s.GaugePivotPoint.Y / 100f);
                float rad = size * s.Radius / 100f, w = Math.Max(1, size * s.Width / 100f);
                // angles: 0 = bottom, clockwise (GDI: 0 = right, clockwise) → GDI angle = start + 90
                float a0 = s.StartAngle + 90;
                using (Pen p = new Pen(s.FillColor, w)) if (rad > 0) g.DrawArc(p, c.X - rad, c.Y - rad, 2 * rad, 2 * rad, a0, s.SweepAngle);
                Func<double, float> angle = v => a0 + (float)(s.Fraction(v) * s.SweepAngle);
                DrawCircularTicks(g, s, s.MinorTickMark, c, rad, size, angle, null);
                DrawCircularTicks(g, s, s.MajorTickMark, c, rad, size, angle, s.LabelStyle);
            }
            foreach (CircularPointer p in cg.Pointers)
            {
                if (!p.Visible) continue;
                CircularScale s = (CircularScale)(cg.Scales.GetByName(p.ScaleName) ?? (cg.Scales.Count > 0 ? cg.Scales[0] : null));
                if (s == null) continue;
                PointF c = new PointF(r.X + r.Width * s.GaugePivotPoint.X / 100f, r.Y + r.Height * s.GaugePivotPoint.Y / 100f);
                float rad = size * s.Radius / 100f;
                double v = PointerValue(p);
                float a = s.StartAngle + 90 + (float)(s.Fraction(v) * s.SweepAngle);
                double ar = a * Math.PI / 180;
                float w = Math.Max(1, size * p.Width / 100f);
                using (Brush b = new SolidBrush(p.FillColor))
                using (Pen border = new Pen(p.BorderColor, Math.Max(1, p.BorderWidth)))
                {
                    if (p.Type == CircularPointerType.Needle)
                    {
                        PointF tip = new PointF(c.X + (float)Math.Cos(ar) * rad, c.Y + (float)Math.Sin(ar) * rad);
                        double nr = ar + Math.PI / 2;
                        PointF[] poly = {
                            new PointF(c.X + (float)Math.Cos(nr) * w / 2, c.Y + (float)Math.Sin(nr) * w / 2), tip,
                            new PointF(c.X - (float)Math.Cos(nr) * w / 2, c.Y - (float)Math.Sin(nr) * w / 2) };
                        g.FillPolygon(b, poly);
                        g.DrawPolygon(border, poly);
                        if (p.CapVisible)
                        {
                            float cw = size * p.CapWidth / 200f;
                            using (Brush cb = new SolidBrush(p.CapFillColor)) g.FillEllipse(cb, c.X - cw / 2, c.Y - cw / 2, cw, cw);
                            g.DrawEllipse(border, c.X - cw / 2, c.Y - cw / 2, cw, cw);
                        }
                    }
                    else if (p.Type == CircularPointerType.Bar)
                    {
                        float a0 = s.StartAngle + 90 + (float)((p.BarStart == BarStart.Zero ? s.Fraction(0) : 0) * s.SweepAngle);
                        using (Pen bp = new Pen(p.FillColor, w)) if (rad > 0) g.DrawArc(bp, c.X - rad, c.Y - rad, 2 * rad, 2 * rad, a0, a - a0);
                    }
                    else
                    {
                        float ml = size * p.MarkerLength / 100f;
                        PointF tip = new PointF(c.X + (float)Math.Cos(ar) * rad, c.Y + (float)Math.Sin(ar) * rad);
                        PointF back = new PointF(c.X + (float)Math.Cos(ar) * (rad + ml), c.Y + (float)Math.Sin(ar) * (rad + ml));
                        double nr = ar + Math.PI / 2;
                        PointF[] poly = { tip, new PointF(back.X + (float)Math.Cos(nr) * w / 2, back.Y + (float)Math.Sin(nr) * w / 2),
                            new PointF(back.X - (float)Math.Cos(nr) * w / 2, back.Y - (float)Math.Sin(nr) * w / 2) };
                        g.FillPolygon(b, poly);
                        g.DrawPolygon(border, poly);
                    }
                }
            }
        }

        private static void DrawCircularTicks(Graphics g, CircularScale s, TickMark t, PointF c, float rad, float size, Func<double, float> angle, CircularLabelStyle labels)
        {
            if (!t.Visible && labels == null) return;
            float len = size * t.Length / 100f;
            float inner = t.Placement == Placement.Inside ? rad - len : t.Placement == Placement.Outside ? rad : rad - len / 2;
            double interval = t.Interval;
            if (labels == null && (double.IsNaN(interval) || interval <= 0)) interval = NiceStep((s.Maximum - s.Minimum) / 10) / 5;
            using (Pen p = new Pen(t.FillColor, Math.Max(1, size * t.Width / 300f)))
            using (Font f = labels != null ? new Font(labels.Font.FontFamily, FontSize(labels, size), labels.Font.Style) : null)
            using (Brush tb = labels != null ? new SolidBrush(labels.TextColor) : null)
            {
                foreach (double v in Ticks(s, interval))
                {
                    double ar = angle(v) * Math.PI / 180;
                    float cos = (float)Math.Cos(ar), sin = (float)Math.Sin(ar);
                    if (t.Visible)
                        g.DrawLine(p, c.X + cos * inner, c.Y + sin * inner, c.X + cos * (inner + len), c.Y + sin * (inner + len));
                    if (labels != null && labels.Visible)
                    {
                        string text = Label(labels, v);
                        SizeF ts = g.MeasureString(text, f);
                        float lr = labels.Placement == Placement.Outside ? rad + len + ts.Height : inner - ts.Height * 0.8f - size * labels.DistanceFromScale / 100f;
                        g.DrawString(text, f, tb, c.X + cos * lr - ts.Width / 2, c.Y + sin * lr - ts.Height / 2);
                    }
                }
            }
        }

        private void DrawLinear(Graphics g, RectangleF r, LinearGauge lg)
        {
            DrawFrame(g, r, lg.BackFrame);
            bool horizontal = r.Width >= r.Height;
            float len = horizontal ? r.Width : r.Height, across = horizontal ? r.Height : r.Width;
            foreach (LinearScale s in lg.Scales)
            {
                if (!s.Visible) continue;
                Func<double, PointF> at = v =>
                {
                    float f = (float)s.Fraction(v);
                    float pos = len * (s.StartMargin + f * (100 - s.StartMargin - s.EndMargin)) / 100f;
                    float cross = across * s.Position / 100f;
                    return horizontal ? new PointF(r.X + pos, r.Y + cross) : new PointF(r.X + cross, r.Bottom - pos);
                };
                float w = Math.Max(1, across * s.Width / 100f);
                using (Pen p = new Pen(s.FillColor, w)) { PointF a = at(s.Minimum), b = at(s.Maximum); g.DrawLine(p, a, b); }
                using (Pen tp = new Pen(s.MajorTickMark.FillColor, Math.Max(1, across * s.MajorTickMark.Width / 300f)))
                using (Font f = new Font(s.LabelStyle.Font.FontFamily, FontSize(s.LabelStyle, across), s.LabelStyle.Font.Style))
                using (Brush tb = new SolidBrush(s.LabelStyle.TextColor))
                {
                    float tl = across * s.MajorTickMark.Length / 100f;
                    foreach (double v in Ticks(s, s.MajorTickMark.Interval))
                    {
                        PointF pt = at(v);
                        if (s.MajorTickMark.Visible)
                        {
                            if (horizontal) g.DrawLine(tp, pt.X, pt.Y - tl / 2, pt.X, pt.Y + tl / 2); else g.DrawLine(tp, pt.X - tl / 2, pt.Y, pt.X + tl / 2, pt.Y);
                        }
                        if (s.LabelStyle.Visible)
                        {
                            string text = Label(s.LabelStyle, v);
                            SizeF ts = g.MeasureString(text, f);
                            if (horizontal) g.DrawString(text, f, tb, pt.X - ts.Width / 2, pt.Y + tl / 2 + 1);
                            else g.DrawString(text, f, tb, pt.X + tl / 2 + 1, pt.Y - ts.Height / 2);
                        }
                    }
                }
                foreach (LinearPointer p in lg.Pointers)
                {
                    if (!p.Visible || (p.ScaleName.Length > 0 && p.ScaleName != s.Name) || (p.ScaleName.Length == 0 && s != lg.Scales[0])) continue;
                    double v = PointerValue(p);
                    PointF pv = at(v), p0 = at(p.BarStart == BarStart.Zero ? Math.Max(s.Minimum, Math.Min(s.Maximum, 0)) : s.Minimum);
                    float pw = Math.Max(1, across * p.Width / 100f);
                    using (Brush b = new SolidBrush(p.FillColor))
                    {
                        if (p.Type == LinearPointerType.Marker)
                        {
                            float ml = across * p.MarkerLength / 100f;
                            PointF[] tri = horizontal
                                ? new[] { pv, new PointF(pv.X - pw / 2, pv.Y - ml), new PointF(pv.X + pw / 2, pv.Y - ml) }
                                : new[] { pv, new PointF(pv.X - ml, pv.Y - pw / 2), new PointF(pv.X - ml, pv.Y + pw / 2) };
                            g.FillPolygon(b, tri);
                        }
                        else
                        {
                            RectangleF bar = horizontal
                                ? RectangleF.FromLTRB(Math.Min(p0.X, pv.X), pv.Y - pw / 2, Math.Max(p0.X, pv.X), pv.Y + pw / 2)
                                : RectangleF.FromLTRB(pv.X - pw / 2, Math.Min(p0.Y, pv.Y), pv.X + pw / 2, Math.Max(p0.Y, pv.Y));
                            g.FillRectangle(b, bar);
                            if (p.Type == LinearPointerType.Thermometer)
                            {
                                float bulb = pw * p.ThermometerBulbSize / 25f;
                                PointF st = at(s.Minimum);
                                g.FillEllipse(b, st.X - bulb / 2, st.Y - bulb / 2, bulb, bulb);
                            }
                        }
                    }
                }
            }
        }

        private static void DrawNumeric(Graphics g, RectangleF r, NumericIndicator ni)
        {
            if (r.Width < 2 || r.Height < 2) return;
            using (Brush bg = FillBrush(r, ni.BackColor, ControlPaint.Dark(ni.BackColor), ni.BackGradientType)) g.FillRectangle(bg, r);
            if (ni.BorderWidth > 0) using (Pen p = new Pen(Color.Black, ni.BorderWidth)) g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
            string text = ni.GetText();
            int cells = Math.Max(1, text.Length);
            float cellW = r.Width / cells;
            float fontSize = Math.Max(4f, Math.Min(r.Height * 0.6f, cellW * 1.2f));
            FontFamily family = ni.IndicatorStyle == NumericIndicatorStyle.Mechanical ? FontFamily.GenericSansSerif : FontFamily.GenericMonospace;
            using (Font f = new Font(family, fontSize, FontStyle.Bold, GraphicsUnit.Pixel))
            using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                int point = text.IndexOf('.');
                for (int i = 0; i < text.Length; i++)
                {
                    RectangleF cell = new RectangleF(r.X + i * cellW, r.Y, cellW, r.Height);
                    if (ni.IndicatorStyle == NumericIndicatorStyle.LedStyle && !ni.LedDimColor.IsEmpty)
                        using (Brush dim = new SolidBrush(ni.LedDimColor)) g.DrawString("8", f, dim, cell, sf);
                    Color c = point >= 0 && i > point ? ni.DecimalColor : ni.DigitColor;
                    using (Brush b = new SolidBrush(c)) g.DrawString(text[i].ToString(), f, b, cell, sf);
                }
            }
        }
    }

    /// <summary>Printing helper of a container.</summary>
    public class GaugePrinting
    {
        private readonly GaugeContainer owner;
        internal GaugePrinting(GaugeContainer owner) { this.owner = owner; }

        /// <summary>Draws the container's gauges into the given rectangle of a print graphics.</summary>
        public void PrintPaint(Graphics graphics, Rectangle position)
        {
            GraphicsState st = graphics.Save();
            graphics.SetClip(position);
            owner.Paint(graphics, position);
            graphics.Restore(st);
        }
    }
}
