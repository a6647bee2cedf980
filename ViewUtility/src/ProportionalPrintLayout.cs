using System;
using System.Drawing;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Maps positions and lengths of a screen rectangle into a print rectangle. Lengths are
    /// scaled per axis (proportional) or by the smaller of both factors (keeping the aspect).
    /// </summary>
    public class ProportionalPrintLayout
    {
        private readonly Rectangle screen;
        private readonly Rectangle print;
        private readonly float fx;
        private readonly float fy;

        public ProportionalPrintLayout(Rectangle screen, Rectangle print)
        {
            this.screen = screen;
            this.print = print;
            fx = screen.Width > 0 ? (float)print.Width / screen.Width : 1f;
            fy = screen.Height > 0 ? (float)print.Height / screen.Height : 1f;
        }

        public Rectangle GetRectangle(Rectangle rc)
        {
            int left = print.X + (int)Math.Round((rc.Left - screen.X) * fx);
            int top = print.Y + (int)Math.Round((rc.Top - screen.Y) * fy);
            int right = print.X + (int)Math.Round((rc.Right - screen.X) * fx);
            int bottom = print.Y + (int)Math.Round((rc.Bottom - screen.Y) * fy);
            return Rectangle.FromLTRB(left, top, right, bottom);
        }

        public int GetWidth(int width, bool proportional)
        {
            return (int)Math.Round(width * (proportional ? fx : Math.Min(fx, fy)));
        }

        public int GetHeight(int height, bool proportional)
        {
            return (int)Math.Round(height * (proportional ? fy : Math.Min(fx, fy)));
        }
    }
}
