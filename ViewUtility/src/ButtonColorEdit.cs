/*
 * A button that paints a swatch of its colour and lets the user pick a new one through a colour
 * dialog. The dialog's result is set before the base Click is raised, so Click handlers read the
 * new SelectedColor. An optional context menu sets the colour to transparent and raises Click the
 * same way, without the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A button showing a colour; clicking opens a colour dialog and the chosen colour becomes
    /// SelectedColor before the Click event reaches the form. With AllowTransparant the context
    /// menu also offers a transparent colour.
    /// </summary>
    public class ButtonColorEdit : Button
    {
        private Color selectedColor = Color.Black;
        private ColorDialog colorDialog;
        private bool allowTransparant;

        public ButtonColorEdit()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripItem transparent = menu.Items.Add("Transparent");
            // Calls the base OnClick directly, so Click handlers run with Transparent and this
            // class's OnClick does not open the dialog.
            transparent.Click += delegate
            {
                SelectedColor = Color.Transparent;
                base.OnClick(EventArgs.Empty);
            };
            // The menu is always attached, but it is cancelled each time it would open unless
            // AllowTransparant is set.
            menu.Opening += delegate(object sender, System.ComponentModel.CancelEventArgs e) { e.Cancel = !allowTransparant; };
            ContextMenuStrip = menu;
        }

        public Color SelectedColor
        {
            get { return selectedColor; }
            set { selectedColor = value; Invalidate(); }
        }

        public ColorDialog ColorDialog
        {
            get { return colorDialog; }
            set { colorDialog = value; }
        }

        public bool AllowTransparant
        {
            get { return allowTransparant; }
            set { allowTransparant = value; }
        }

        protected override void OnClick(EventArgs e)
        {
            // An assigned dialog is reused and kept; otherwise a temporary one is built with the
            // stored custom colours and disposed in the finally block.
            ColorDialog dlg = colorDialog;
            if (dlg == null)
            {
                dlg = new ColorDialog();
                dlg.CustomColors = new ColorProvider().CustomColors;
            }
            try
            {
                // A fully transparent colour (alpha 0) would be meaningless in the dialog, so it
                // starts at white.
                dlg.Color = selectedColor.A == 0 ? Color.White : selectedColor;
                if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                    SelectedColor = dlg.Color;
            }
            finally
            {
                if (dlg != colorDialog)
                    dlg.Dispose();
            }
            // Click is raised even when the dialog is cancelled; SelectedColor is then unchanged.
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            Rectangle rc = ClientRectangle;
            // Leaves a 5-pixel margin, so a 30x30 button gets a 20x20 swatch; too small a button
            // draws no swatch.
            rc.Inflate(-5, -5);
            if (rc.Width <= 0 || rc.Height <= 0)
                return;
            if (selectedColor.A < 255)
            {
                // checker pattern so transparency is visible
                using (System.Drawing.Drawing2D.HatchBrush hb = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.SmallCheckerBoard, Color.LightGray, Color.White))
                    pevent.Graphics.FillRectangle(hb, rc);
            }
            // When disabled the alpha is cut to a third, e.g. 255 becomes 85, so the swatch looks
            // faded over the checker pattern.
            Color c = Enabled ? selectedColor : Color.FromArgb(selectedColor.A / 3, selectedColor);
            using (SolidBrush b = new SolidBrush(c))
                pevent.Graphics.FillRectangle(b, rc);
            pevent.Graphics.DrawRectangle(Enabled ? SystemPens.ControlText : SystemPens.GrayText, rc);
        }
    }
}
