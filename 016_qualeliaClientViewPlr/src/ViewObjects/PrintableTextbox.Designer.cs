using System.Windows.Forms;
using System.Drawing;
using qualelia.Client.View.Plr.Properties;
using qualelia.View.Utility;

namespace qualelia.Client.View.Plr.ViewObjects
{
    internal class PrintableTextbox : TextBox, IPrintable
    {
        bool bIgnoreTextChange;

        public PrintableTextbox()
            : base()
        {
            bIgnoreTextChange = false;
        }

        #region Properties

        public bool IgnoreTextChange
        {
            get { return bIgnoreTextChange; }
            set { bIgnoreTextChange = value; }
        }

        #endregion

        #region IPrintable Members

        public Size PixelSize
        {
            get { return ClientSize; }
        }

        public void Print(Graphics printGfx, Rectangle printRect)
        {
            IgnoreTextChange = true;
            string text = Text;
            Text = ""; //the text should not be printed
            Bitmap bm = new Bitmap(Width, Height);
            DrawToBitmap(bm, new Rectangle(0, 0, Width, Height));
            printGfx.DrawImage(bm, printRect);
            bm.Dispose();
            Text = text;
            IgnoreTextChange = false;

            using (Brush textBrush = new SolidBrush(ForeColor))
            {
                ProportionalPrintLayout pl = new ProportionalPrintLayout(ClientRectangle, printRect);
                ContentAlignment align;
                switch (TextAlign)
                {
                    case HorizontalAlignment.Center:
                        align = ContentAlignment.MiddleCenter;
                        break;
                    case HorizontalAlignment.Right:
                        align = ContentAlignment.MiddleRight;
                        break;
                    default:
                        align = ContentAlignment.MiddleLeft;
                        break;
                }
                Rectangle textArea = new Rectangle(1, 1, Width - 2, Height - 2);
                PrintHelper.PrintText(printGfx, Text, Font, textBrush, align, pl.GetRectangle(textArea), textArea);
            }
        }

        #endregion
    }
}
