using System.Drawing;

namespace qualelia.Client.View
{
    /// <summary>
    /// An implementation allows to Print a View.
    /// </summary>
    public interface IPrintable
    {
        /// <summary>
        /// Size of the view in pixels, used to scale it into the print rectangle.
        /// </summary>
        Size PixelSize { get; }
        /// <summary>
        /// Draws the view onto the printer graphics inside printRect.
        /// </summary>
        void Print(Graphics printGfx, Rectangle printRect);
    }
}
