/*
 * A small editor for a NumberFormatter. Two spin boxes set the digit counts, a check box chooses
 * between "+" and no sign, and a label shows 3.14159265 formatted with the current choice. The
 * Formatter getter builds a new formatter from the controls on each call. Its setter loads the
 * controls while change events are suppressed, then refreshes the example once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Edits a <see cref="NumberFormatter"/>: digits before and after the point, the sign of
    /// positive numbers, with an example.
    /// </summary>
    public class NumberFormatterControl : UserControl
    {
        private readonly NumericUpDown udBefore;
        private readonly NumericUpDown udAfter;
        private readonly CheckBox chkSign;
        private readonly Label lblExample;
        /// <summary>
        /// True while the Formatter setter writes the controls, so the example is not recomputed
        /// for each single control change.
        /// </summary>
        private bool updating;

        public NumberFormatterControl()
        {
            Label l1 = new Label();
            l1.Text = "Digits before point:";
            l1.Bounds = new Rectangle(3, 6, 130, 20);
            udBefore = new NumericUpDown();
            udBefore.Bounds = new Rectangle(140, 3, 60, 20);
            // The minimum of 1 matches NumberFormatter, which always writes at least one integer
            // digit.
            udBefore.Minimum = 1;
            udBefore.Maximum = 15;
            Label l2 = new Label();
            l2.Text = "Digits after point:";
            l2.Bounds = new Rectangle(3, 32, 130, 20);
            udAfter = new NumericUpDown();
            udAfter.Bounds = new Rectangle(140, 29, 60, 20);
            udAfter.Minimum = 0;
            udAfter.Maximum = 15;
            chkSign = new CheckBox();
            chkSign.Text = "Show '+' sign";
            chkSign.Bounds = new Rectangle(3, 55, 200, 22);
            lblExample = new Label();
            lblExample.Bounds = new Rectangle(3, 80, 200, 24);
            lblExample.BorderStyle = BorderStyle.FixedSingle;
            lblExample.TextAlign = ContentAlignment.MiddleRight;
            Controls.AddRange(new Control[] { l1, udBefore, l2, udAfter, chkSign, lblExample });
            udBefore.ValueChanged += new EventHandler(OnChanged);
            udAfter.ValueChanged += new EventHandler(OnChanged);
            chkSign.CheckedChanged += new EventHandler(OnChanged);
            Size = new Size(210, 108);
            // Sets the initial state through the setter, so the example shows 3.14, with the
            // culture's decimal separator, from the start.
            Formatter = new NumberFormatter(1, 2, "");
        }

        public NumberFormatter Formatter
        {
            // Any non-empty positive sign loads as a checked box, and reading back always yields
            // "+" or "".
            get { return new NumberFormatter((int)udBefore.Value, (int)udAfter.Value, chkSign.Checked ? "+" : ""); }
            set
            {
                if (value == null)
                    return;
                updating = true;
                // Values are clamped to the spin box range, because assigning Value outside
                // Minimum..Maximum throws; for example, 20 decimals become 15.
                udBefore.Value = Math.Max(udBefore.Minimum, Math.Min(udBefore.Maximum, value.NrBeforePoint));
                udAfter.Value = Math.Max(udAfter.Minimum, Math.Min(udAfter.Maximum, value.NrAfterPoint));
                chkSign.Checked = !string.IsNullOrEmpty(value.PositiveSign);
                updating = false;
                UpdateExample();
            }
        }

        public void SetExampleFont(Font font)
        {
            lblExample.Font = font;
        }

        private void OnChanged(object sender, EventArgs e)
        {
            if (!updating)
                UpdateExample();
        }

        private void UpdateExample()
        {
            lblExample.Text = Formatter.Format(3.14159265f);
        }
    }
}
