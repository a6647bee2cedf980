/*
 * Applies gauge settings live to a container and a shared GaugeStyle. Set the GaugeContainer
 * property first, because the click and value handlers write to gc directly.
 */
using System;
using System.Windows.Forms;
using Dundas.Gauges.WinControl;

namespace qualelia.Views.Gauges
{
    internal partial class PanelControl : UserControl
    {
        private GaugeStyle style;

        public PanelControl(GaugeStyle style)
        {
            InitializeComponent();
            this.style = style;
            // Both colour buttons share one dialog.
            System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog();
            btnPrintColor.ColorDialog = dlg;
            btnColor.ColorDialog = dlg;
            btnPrintColor.SelectedColor = style.PrintBack;

        }

        private GaugeContainer gc;
        public GaugeContainer GaugeContainer
        {
            set 
            {
                gc = value;
                // The style handler skips index 0, so no preset is applied here.
                comboStyle.SelectedIndex = 0;

                btnColor.SelectedColor = value.BackFrame.BackColor;
                // RefreshRate is per second and the box is in milliseconds. A rate of 20 gives
                // 1000/20 = 50 ms, which is clamped to 50–10000 and truncated. Setting the value
                // raises ValueChanged, which writes 1000/50 back.
                udUpdateTime.Value = Decimal.ToInt32(Math.Max(udUpdateTime.Minimum, Math.Min(udUpdateTime.Maximum, new Decimal(1000.0 / value.RefreshRate))));
            }
        }

        private void btnColor_Click(object sender, EventArgs e)
        {
            gc.BackFrame.BackColor = btnColor.SelectedColor;
        }

        private void btnPrintColor_Click(object sender, EventArgs e)
        {
            style.PrintBack = btnPrintColor.SelectedColor;
        }

        private void comboStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (gc != null && comboStyle.SelectedIndex > 0)
            {
                style.Index = comboStyle.SelectedIndex;
                style.ApplyTo(gc);
                // Restores the chosen on-screen background after the preset is applied.
                gc.BackFrame.BackColor = btnColor.SelectedColor;
            }
        }

        private void udUpdateTime_ValueChanged(object sender, EventArgs e)
        {
            gc.RefreshRate = 1000.0 / Decimal.ToDouble(udUpdateTime.Value);
        }
    }
}
