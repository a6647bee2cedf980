/*
 * Property page of the base (frequency) axes: scale type, units, manual range, and notation and
 * position of the main base axis.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client.View;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;

namespace qualelia.View.FFT.Dialogs
{
    using Label = System.Windows.Forms.Label;

    /// <summary>
    /// Edits settings.abSettings and its first axis in place. LoadProperties fills the controls and
    /// SaveProperties writes them back; only in defaults mode does Save also store them in the
    /// registry.
    /// </summary>
    internal class ControlAxesBase : UserControl, IViewPropertyControl
    {
        private CheckBox checkShowUnits;
        private ComboBox comboScale;
        private CheckBox checkManual;
        private FormattedNumericUpDown udMin;
        private FormattedNumericUpDown udMax;
        private ComboBox comboNotation;
        private ComboBox comboPosition;

        /// <summary>
        /// True when the page edits the stored defaults rather than one view's settings; in that
        /// mode the manual range cannot be changed.
        /// </summary>
        private bool showingDefaults;
        private ManagerSettings settings;
        private IViewHost host;

        public ControlAxesBase(bool showingDefaults, ManagerSettings settings, IViewHost host)
        {
            this.showingDefaults = showingDefaults;
            this.settings = settings;
            this.host = host;
            InitializeComponent();
        }

        /// <summary>
        /// Rows are stacked 28 pixels apart through the shared y, and the dialog height follows the
        /// last row. Ticking Manual range enables or disables the two limit boxes.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            int y = 8;
            checkShowUnits = new CheckBox { Text = "Show units", Location = new Point(8, y), AutoSize = true };
            y += 28;
            comboScale = AddCombo("Scale:", ref y, "Linear", "Logarithmic");
            checkManual = new CheckBox { Text = "Manual range", Location = new Point(8, y), AutoSize = true };
            checkManual.CheckedChanged += (s, e) => udMin.Enabled = udMax.Enabled = checkManual.Checked;
            y += 28;
            udMin = AddNumeric("Minimum:", ref y);
            udMax = AddNumeric("Maximum:", ref y);
            comboNotation = AddCombo("Notation:", ref y, "Auto", "Standard", "Scientific");
            comboPosition = AddCombo("Position:", ref y);
            Controls.Add(checkShowUnits);
            Controls.Add(checkManual);
            Size = new Size(320, y + 8);
            ResumeLayout(false);
        }

        /// <summary>
        /// Labels sit at x 8 and inputs at x 110. Every call advances y by one row, so the call
        /// order sets the order on screen.
        /// </summary>
        private ComboBox AddCombo(string text, ref int y, params object[] items)
        {
            Controls.Add(new Label { Text = text, Location = new Point(8, y + 3), AutoSize = true });
            ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, y), Width = 150 };
            combo.Items.AddRange(items);
            Controls.Add(combo);
            y += 28;
            return combo;
        }

        private FormattedNumericUpDown AddNumeric(string text, ref int y)
        {
            Controls.Add(new Label { Text = text, Location = new Point(8, y + 3), AutoSize = true });
            FormattedNumericUpDown ud = new FormattedNumericUpDown();
            ud.Location = new Point(110, y);
            ud.Width = 150;
            ud.Minimum = 0;
            // With Minimum 0, a negative stored limit is shown as 0 after the clamp in
            // LoadProperties.
            ud.Maximum = decimal.MaxValue;
            ud.Notation = FormattedNumericUpDown.NotationType.Engineering;
            Controls.Add(ud);
            y += 28;
            return ud;
        }

        #region IViewPropertyControl Members

        public void LoadProperties()
        {
            AbSettings abs = settings.abSettings;
            AxisBaseSettings axis = abs.axisSettingsList[0];
            // Rebuilt on every load because the choices follow the base alignment: Top and Bottom
            // for horizontal, otherwise Left and Right. The selected index is stored as the
            // position value.
            comboPosition.Items.Clear();
            if (settings.layoutSettings.baseAlign == Alignment.Horizontal)
                comboPosition.Items.AddRange(new object[] { Resources.Top, Resources.Bottom });
            else
                comboPosition.Items.AddRange(new object[] { Resources.Left, Resources.Right });
            checkShowUnits.Checked = abs.showUnits;
            // The stored enum value is used directly as the list index, so it must lie within the
            // items added in InitializeComponent.
            comboScale.SelectedIndex = (int)abs.scaleType;
            checkManual.Checked = abs.manualScale;
            // Setting checkManual above fires CheckedChanged, which enables the boxes. This line
            // runs afterwards so defaults mode keeps them disabled.
            udMin.Enabled = udMax.Enabled = abs.manualScale && !showingDefaults;
            checkManual.Enabled = !showingDefaults;
            // Clamped into the box's range before assignment, because Value throws outside
            // Minimum..Maximum. For example, a stored -5 shows as 0.
            udMin.Value = Math.Min(udMin.Maximum, Math.Max(udMin.Minimum, (decimal)abs.manualMin));
            udMax.Value = Math.Min(udMax.Maximum, Math.Max(udMax.Minimum, (decimal)abs.manualMax));
            comboNotation.SelectedIndex = (int)axis.Notation;
            comboPosition.SelectedIndex = (int)axis.Position;
        }

        public void SaveProperties()
        {
            AbSettings abs = settings.abSettings;
            AxisBaseSettings axis = abs.axisSettingsList[0];
            abs.showUnits = checkShowUnits.Checked;
            abs.scaleType = (ScaleType)comboScale.SelectedIndex;
            abs.manualScale = checkManual.Checked;
            abs.manualMin = decimal.ToDouble(udMin.Value);
            abs.manualMax = decimal.ToDouble(udMax.Value);
            axis.Notation = (Notation)comboNotation.SelectedIndex;
            axis.Position = (Position)comboPosition.SelectedIndex;
            // Outside defaults mode only the in-memory settings change.
            if (showingDefaults)
            {
                abs.SaveToRegistry();
                axis.SaveToRegistry();
            }
        }

        /// <summary>
        /// Nothing has been written until SaveProperties, so cancelling needs no undo.
        /// </summary>
        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        #endregion
    }
}
