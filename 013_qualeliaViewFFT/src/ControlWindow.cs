/*
 * Draws a preview of an FFT window shape inside a framed control. Setting Window picks one of five
 * weighting functions, with Hanning for any other value, then recomputes the points through
 * OnResize. OnResize samples the function every ten pixels across the inner width. It maps weight
 * 1 to the top inset and weight 0 to the bottom inset. OnPaint draws the frame, a dashed line at
 * zero weight and the curve.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using qualelia;
using qualelia.FFT.Managed;

namespace qualelia.View.FFT
{
    class ControlWindow : Control
    {
        const int POINTFREQ = 10;
        const int SIDEDIST = 8;

        Pen dashPen;
        Pen normalPen;
        Point[] points;

        /// <summary>
        /// Takes the sample offset j and the span m, and returns the weight at position j/m across
        /// the window.
        /// </summary>
        delegate double WindowFunction(int j, int m);
        WindowFunction fWin;
        FFTWindow window;

        public ControlWindow()
        {
            dashPen = new Pen(Color.Black, 1);
            normalPen = new Pen(Color.Black, 1);
            dashPen.DashStyle = DashStyle.Dash;
        }

        public FFTWindow Window
        {
            get { return window; }
            set
            {
                window = value;
                switch (value)
                {
                    case FFTWindow.Rectangular: fWin = new WindowFunction(Rectangular); break;
                    case FFTWindow.Bartlett: fWin = new WindowFunction(Bartlett); break;
                    case FFTWindow.Blackman: fWin = new WindowFunction(Blackmann); break;
                    case FFTWindow.Hamming: fWin = new WindowFunction(Hamming); break;
                    default: fWin = new WindowFunction(Hanning); break;
                }
                OnResize(new EventArgs());
                Invalidate();
            }
        }

        private double Rectangular(int j, int m)
        {
            return 1.0;
        }

        private double Bartlett(int j, int m)
        {
            // Triangle shape: j=0 gives 0, j=m/2 gives 1 and j=m gives 0.
            return 1 - Math.Abs((2 * j - m) / (double)m);
        }

        private double Blackmann(int j, int m)
        {
            return 0.42 - 0.5 * Math.Cos(2 * Math.PI * j / m) + 0.08 * Math.Cos(2 * Math.PI * 2 * j / m);
        }

        private double Hamming(int j, int m)
        {
            return 0.54 - 0.46 * Math.Cos(2 * Math.PI * j / m);
        }

        private double Hanning(int j, int m)
        {
            return 0.5 * (1d - Math.Cos(2.0 * Math.PI * j / m));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

            e.Graphics.DrawRectangle(normalPen, new Rectangle(0, 0, Width - 1, Height - 1));
            e.Graphics.DrawLine(dashPen, 0, Height - SIDEDIST, Width, Height - SIDEDIST);
            // DrawLines needs at least two points.
            if (points.Length > 1)
                e.Graphics.DrawLines(normalPen, points);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int graphWidth = Width - (2 * SIDEDIST);
            int graphHeight = Height - (2 * SIDEDIST);
            // With Width 216 the graph width is 200 and the array has 21 points. Twenty are
            // sampled at x offsets 0..190, and the last is pinned to the right edge at j=m.
            points = new Point[graphWidth / POINTFREQ + 1];
           
            // Before a Window is set there is no function, so the array is left unfilled.
            if (fWin != null)
            {
                for (int i = 0; i < points.Length - 1; i++)
                    points[i] = new Point(SIDEDIST + i * POINTFREQ, SIDEDIST + (int)(graphHeight * (1d - fWin(i * POINTFREQ, graphWidth))));

                points[points.Length - 1] = new Point(Width - SIDEDIST, SIDEDIST + (int)(graphHeight * (1d - fWin(graphWidth, graphWidth))));
                Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            dashPen.Dispose();
            normalPen.Dispose();
            base.Dispose(disposing);
        }
    }

}
