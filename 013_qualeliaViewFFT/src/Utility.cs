/*
 * Measures text size, using TextRenderer when no Graphics is given, otherwise
 * Graphics.MeasureString rounded to whole pixels.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace qualelia.View.FFT
{
  class Utility
  {
    public static Size MeasureText(Graphics gfx, string text, Font font)
    {
      if (gfx == null) return TextRenderer.MeasureText(text, font);
      return Size.Round(gfx.MeasureString(text, font));
    }
  }
}
