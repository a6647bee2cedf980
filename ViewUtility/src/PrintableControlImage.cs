/*
 * Adapts a control to IPrintable: the pixel size is the control's size, and printing draws a
 * screen capture of the control scaled into the print rectangle.
 */
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>Prints a control as the image it shows on the screen.</summary>
    public class PrintableControlImage : IPrintable
    {
        private readonly Control control;

        public PrintableControlImage(Control control)
        {
            this.control = control;
        }

        public Size PixelSize
        {
            get { return control.Size; }
        }

        public void Print(Graphics printGfx, Rectangle printRect)
        {
            PrintHelper.Print(printGfx, printRect, control);
        }
    }
}
