/*
 * Names two SmoothingMode values so drawing code can choose fast or antialiased rendering.
 */
using System.Drawing.Drawing2D;

namespace qualelia.View.Common
{
    public class PaintMode
    {
        public static readonly SmoothingMode HighSpeed = SmoothingMode.HighSpeed;
        public static readonly SmoothingMode HighQuality = SmoothingMode.AntiAlias;
    }
}
