/*
 * Buttons that print as they appear on screen. Print works in two passes: it draws a bitmap of the
 * button with its text blanked, then draws the text separately at print scale. ShowButton hides
 * the button at run time, but DesignMode keeps it shown. OnPaint adds a one-pixel frame in the
 * nearest ancestor's back color.
 */
using System;
using System.Windows.Forms;
using qualelia.Client.View.Plr.Properties;
using qualelia.View.Utility;
using System.Drawing;

namespace qualelia.Client.View.Plr.ViewObjects
{
    internal class PrintableButton : Button, IPrintable
    {
        bool bIgnoreTextChange;
        bool bShowButton;

        public PrintableButton()
            : base()
        {
            bShowButton = true;
            bIgnoreTextChange = false;
            UseVisualStyleBackColor = true;
            if (!Application.RenderWithVisualStyles)
                BackColor = SystemColors.Control;
        }

        #region Properties

        public bool IgnoreTextChange
        {
            get { return bIgnoreTextChange; }
            set { bIgnoreTextChange = value; }
        }

        public bool ShowButton
        {
            get { return bShowButton; }
            set
            {
                bShowButton = value;
                UpdateVisibility();
            }
        }

        #endregion

        #region IPrintable Members

        public Size PixelSize
        {
            get { return ClientSize; }
        }

        public void Print(Graphics printGfx, Rectangle printRect)
        {
            // This checks ShowButton, not Visible, so a hidden button is left off the print even
            // in DesignMode.
            if (!bShowButton)
                return;

            IgnoreTextChange = true;
            bool autosize = AutoSize;
            // AutoSize stays off while Text is blank so that the bitmap keeps the button's real
            // size; the saved value is put back at the end.
            AutoSize = false;
            String text = Text;
            Text = ""; //the text should not be printed
            using (Bitmap bm = new Bitmap(Width, Height))
            {
                DrawToBitmap(bm, ClientRectangle);
                printGfx.DrawImage(bm, printRect);
            }
            // Text is restored before the second pass, which prints it through PrintHelper.
            Text = text;
            IgnoreTextChange = false;

            using (Brush textBrush = new SolidBrush(ForeColor))
            {
                ProportionalPrintLayout pl = new ProportionalPrintLayout(ClientRectangle, printRect);
                // The text is inset 3 pixels on each side; an 80x24 button gives (3,3,74,18). This
                // rectangle is passed both as is and mapped by the layout into print coordinates.
                Rectangle textArea = new Rectangle(3, 3, Width - 6, Height - 6);
                PrintHelper.PrintText(printGfx, Text, Font, textBrush, TextAlign, pl.GetRectangle(textArea), textArea);
            }
            AutoSize = autosize;
        }

        #endregion

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);

            //draw the borders the way the background color of the parent would be
            Color pColor = Color.Transparent;
            // Walks up from Parent and takes each ancestor's BackColor until one is not
            // Transparent; with no parent or only transparent ancestors, pColor stays Transparent
            // and no frame is drawn.
            for (Control parent = Parent;
                parent != null && pColor == Color.Transparent;
                pColor = parent.BackColor, parent = parent.Parent)
            { }
            // Width-1 and Height-1 are used because DrawRectangle covers one pixel more than its
            // size, so the frame lands on the outermost pixels.
            if (pColor != Color.Transparent)
                using (Pen penB = new Pen(pColor))
                    pevent.Graphics.DrawRectangle(penB, new Rectangle(0, 0, Width - 1, Height - 1));
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Visibility is worked out again whenever the button moves to another parent.
            UpdateVisibility();
        }

        public void UpdateVisibility()
        {
            if (DesignMode || bShowButton)
            {
                Visible = true;
                return;
            }
            Visible = false;
        }
    }
}
