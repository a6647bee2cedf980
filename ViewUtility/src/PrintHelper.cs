using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Drawing helpers for printing: colour adjustments against the print background, a control
    /// drawn as image and text scaled from screen to printer coordinates.
    /// </summary>
    public static class PrintHelper
    {
        private static int Brightness(Color c)
        {
            return (c.R * 299 + c.G * 587 + c.B * 114) / 1000;
        }

        /// <summary>
        /// Returns color, or black/white when color would hardly be seen on background.
        /// </summary>
        public static Color EnsureVisibility(this Color color, Color background)
        {
            int diff = Math.Abs(Brightness(color) - Brightness(background));
            int colorDiff = Math.Abs(color.R - background.R) + Math.Abs(color.G - background.G) + Math.Abs(color.B - background.B);
            if (diff >= 64 || colorDiff >= 192)
                return color;
            return Brightness(background) >= 128 ? Color.Black : Color.White;
        }

        /// <summary>The colour halfway to white, keeping its alpha.</summary>
        public static Color Lighten(this Color color)
        {
            return Color.FromArgb(color.A, (color.R + 255) / 2, (color.G + 255) / 2, (color.B + 255) / 2);
        }

        /// <summary>Draws the control as it looks on the screen, scaled into rect.</summary>
        public static void Print(Graphics printGfx, Rectangle rect, Control control)
        {
            if (control == null || control.Width <= 0 || control.Height <= 0 || rect.Width <= 0 || rect.Height <= 0)
                return;
            using (Bitmap bmp = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bmp, new Rectangle(0, 0, control.Width, control.Height));
                printGfx.DrawImage(bmp, rect);
            }
        }

        public static void PrintText(Graphics printGfx, string text, Font font, Brush brush, ContentAlignment alignment, Rectangle dst, Rectangle src)
        {
            PrintText(printGfx, text, font, brush, alignment, (RectangleF)dst, src);
        }

        /// <summary>
        /// Draws text laid out for the screen rectangle src into dst: the font is scaled by the
        /// ratio of the heights, the alignment is kept.
        /// </summary>
        public static void PrintText(Graphics printGfx, string text, Font font, Brush brush, ContentAlignment alignment, RectangleF dst, Rectangle src)
        {
            if (string.IsNullOrEmpty(text) || font == null || src.Height <= 0 || dst.Height <= 0)
                return;
            float scale = Math.Min(dst.Height / src.Height, src.Width > 0 ? dst.Width / src.Width : dst.Height / src.Height);
            // em size in the units of dst (world units), so it fits whatever the printer's page unit is
            float printSize = font.SizeInPoints * 96f / 72f * scale;
            if (printSize <= 0)
                return;
            using (Font printFont = new Font(font.FontFamily, printSize, font.Style, GraphicsUnit.World))
            using (StringFormat sf = new StringFormat())
            {
                sf.Alignment = ToStringAlignment(alignment, true);
                sf.LineAlignment = ToStringAlignment(alignment, false);
                sf.Trimming = StringTrimming.EllipsisCharacter;
                printGfx.DrawString(text, printFont, brush, dst, sf);
            }
        }

        private static StringAlignment ToStringAlignment(ContentAlignment a, bool horizontal)
        {
            if (horizontal)
            {
                if ((a & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
                    return StringAlignment.Center;
                if ((a & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
                    return StringAlignment.Far;
                return StringAlignment.Near;
            }
            if ((a & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
                return StringAlignment.Center;
            if ((a & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
                return StringAlignment.Far;
            return StringAlignment.Near;
        }
    }
}
