/*
 * Edits the axis settings of a flatness chart that are held in a shared Settings object.
 * LoadProperties copies settings.axes into the controls and SaveProperties copies them back. The
 * defaults flag decides how the Y limits are edited: plain numeric boxes that write DefaultValue
 * and persist through SaveToRegistry, or DynValueEditor expression editors placed over the same
 * spots. Several event handlers write into settings.axes while the user edits, so those values
 * change before SaveProperties runs.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using qualelia.View.Utility;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    [System.ComponentModel.ToolboxItem(false)]
    internal partial class ControlAxes : UserControl, IViewPropertyControl
    {
        /// <summary>
        /// The same object the caller passed in; handlers and SaveProperties change its axes in
        /// place.
        /// </summary>
        Settings settings;
        /// <summary>
        /// True shows the numeric Y limit boxes and saves only their DefaultValue; false shows the
        /// expression editors and saves their whole values.
        /// </summary>
        bool defaults;

        qualelia.View.Utility.DynValueEditor edYMin;
        qualelia.View.Utility.DynValueEditor edYMax;

        public ControlAxes(Settings settings, bool defaults, IViewHost host)
        {
            InitializeComponent();
            this.settings = settings;
            this.defaults = defaults;

            // tbUnits
            lbUnit1.DataBindings.Add(new Binding("Text", this.tbXUnit, "Text"));
            lbUnit3.DataBindings.Add(new Binding("Text", this.tbXUnit, "Text"));
            lbUnit4.DataBindings.Add(new Binding("Text", this.tbXUnit, "Text"));

            // These bindings make the Y unit labels follow tbYUnit's text as it is typed; the X
            // unit labels follow tbXUnit the same way.
            lbYUnit2.DataBindings.Add(new Binding("Text", this.tbYUnit, "Text"));
            lbYUnit1.DataBindings.Add(new Binding("Text", this.tbYUnit, "Text"));
            lbYUnit3.DataBindings.Add(new Binding("Text", this.tbYUnit, "Text"));
            lbYUnit4.DataBindings.Add(new Binding("Text", this.tbYUnit, "Text"));

            // Each editor takes the bounds and parent of its numeric box, so both occupy one spot
            // and the visibility lines below decide which one is seen.
            edYMin = new DynValueEditor(host);
            edYMin.Bounds = numYMin.Bounds;
            this.numYMin.Parent.Controls.Add(edYMin);
            edYMax = new DynValueEditor(host);
            edYMax.Bounds = numYMax.Bounds;
            this.numYMax.Parent.Controls.Add(edYMax);

            edYMin.Tree.AfterSelectionChanged += new EventHandler(ed_AfterSelectionChanged);
            edYMax.Tree.AfterSelectionChanged += new EventHandler(ed_AfterSelectionChanged);

            edYMax.Visible = !defaults;
            edYMin.Visible = !defaults;
            numYMax.Visible = defaults;
            numYMin.Visible = defaults;
        }

        /// <summary>
        /// Setting radioRelative and radioAbsolute raises radio_CheckedChanged, which sets the
        /// range and value of numXMajTick; nothing else here loads that box.
        /// </summary>
        public void LoadProperties()
        {
            SettingsAxes axes = settings.axes;
            radioRelative.Checked = axes.baseRelative;
            radioAbsolute.Checked = !axes.baseRelative;
            tbXName.Text = axes.axisXName;
            tbXUnit.Text = axes.axisXUnit;
            checkXFlip.Checked = axes.flipXScale;
            checkXZeroCenter.Checked = axes.bandWidthDivided;
            checkXGrid.Checked = axes.showXGrid;
            checkXMinTick.Checked = axes.showXMinorTick;
            // Clamp is needed because NumericUpDown.Value throws when given a value outside
            // Minimum..Maximum.
            numBandWidth.Value = Clamp(numBandWidth, axes.bandWidth);
            numXMinTick.Value = Clamp(numXMinTick, axes.scaleXMinorStep);
            numXMajDec.Value = Clamp(numXMajDec, axes.scaleXDecimals);

            tbYName.Text = axes.axisYName;
            tbYUnit.Text = axes.axisYUnit;
            checkYFlip.Checked = axes.flipYScale;
            checkYGrid.Checked = axes.showYGrid;
            checkYMinTick.Checked = axes.showYMinorTick;
            numYMinTick.Enabled = axes.showYMinorTick;
            // Both the numeric boxes and the editors are loaded in either mode, though only one
            // pair is visible.
            numYMin.Value = Clamp(numYMin, axes.scaleYMin.DefaultValue);
            numYMax.Value = Clamp(numYMax, axes.scaleYMax.DefaultValue);
            edYMin.DynamicValue = axes.scaleYMin;
            edYMax.DynamicValue = axes.scaleYMax;
            numYMajTick.Value = Clamp(numYMajTick, axes.scaleYMajorStep);
            numYMinTick.Value = Clamp(numYMinTick, axes.scaleYMinorStep);
            numYMajDec.Value = Clamp(numYMajDec, axes.scaleYDecimals);
        }

        /// <summary>
        /// Limits a stored double to the control's range, so a stored 9 decimals becomes 6 in
        /// numXMajDec. new decimal(double) throws OverflowException for NaN, infinity or magnitudes
        /// beyond decimal.
        /// </summary>
        static decimal Clamp(NumericUpDown num, double value)
        {
            return Math.Min(num.Maximum, Math.Max(num.Minimum, new decimal(value)));
        }

        public void SaveProperties()
        {
            SettingsAxes axes = settings.axes;
            axes.baseRelative = radioRelative.Checked;
            axes.axisXName = tbXName.Text;
            axes.axisXUnit = tbXUnit.Text;
            axes.flipXScale = checkXFlip.Checked;
            axes.showXMinorTick = checkXMinTick.Checked;
            axes.bandWidthDivided = checkXZeroCenter.Checked;
            axes.showXGrid = checkXGrid.Checked;
            axes.bandWidth = decimal.ToDouble(numBandWidth.Value);
            // Only the step for the current mode is written; the other keeps its stored value.
            // decimal.ToInt32 truncates, so 2.7 becomes 2.
            if (radioRelative.Checked)
                axes.scaleXRelStep = decimal.ToInt32(numXMajTick.Value);
            else
                axes.scaleXMajorStep = decimal.ToDouble(numXMajTick.Value);
            axes.scaleXMinorStep = decimal.ToDouble(numXMinTick.Value);
            axes.scaleXDecimals = decimal.ToInt32(numXMajDec.Value);

            axes.axisYName = tbYName.Text;
            axes.axisYUnit = tbYUnit.Text;
            axes.flipYScale = checkYFlip.Checked;
            axes.showYMinorTick = checkYMinTick.Checked;
            axes.showYGrid = checkYGrid.Checked;
            axes.scaleYMajorStep = decimal.ToDouble(numYMajTick.Value);
            axes.scaleYMinorStep = decimal.ToDouble(numYMinTick.Value);
            axes.scaleYDecimals = decimal.ToInt32(numYMajDec.Value);

            // In defaults mode the existing scale objects only get new DefaultValue numbers and
            // are persisted, and the method returns before the editor values can replace them.
            if (defaults)
            {
                axes.scaleYMin.DefaultValue = decimal.ToDouble(numYMin.Value);
                axes.scaleYMax.DefaultValue = decimal.ToDouble(numYMax.Value);
                axes.SaveToRegistry();
                return;
            }
            axes.scaleYMin = edYMin.DynamicValue;
            axes.scaleYMax = edYMax.DynamicValue;
        }
        /// <summary>
        /// Changes already written by the handlers below stay in settings.axes, because nothing
        /// here reverts them.
        /// </summary>
        public void CancelProperties()
        {
            // do nothing
        }
        public void CloseProperties()
        {
            // do nothing
        }

        /// <summary>
        /// Shared by both minor tick checkboxes. The X spinner also needs absolute mode, matching
        /// radio_CheckedChanged.
        /// </summary>
        private void checkMinTick_CheckedChanged(object sender, EventArgs e)
        {
            if (sender == this.checkXMinTick)
            {
                numXMinTick.Enabled = radioAbsolute.Checked && checkXMinTick.Checked;
            }
            else
            {
                numYMinTick.Enabled = checkYMinTick.Checked;
            }
        }

        /// <summary>
        /// Unchecking the other radio raises this handler too, and the Checked test skips that
        /// call. In absolute mode the step range is 0.0000001 to 10000000 and its value comes from
        /// scaleXMajorStep. In relative mode the range is 1 to 999 and the value comes from
        /// scaleXRelStep, so a stored 1500 shows as 999.
        /// </summary>
        private void radio_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radio = sender as RadioButton;
            if (radio.Checked)
            {
                bool value = radio == radioAbsolute;
                settings.axes.baseRelative = !value;
                lbMill.Enabled = value;
                lbXTickDec.Enabled = value;
                lblUnitX.Enabled = value;

                numXMajTick.Minimum = value ? 0.0000001m : 1m;
                numXMajTick.Maximum = value ? 10000000m : 999m;
                numXMajTick.Value = Math.Min(numXMajTick.Maximum, Math.Max(numXMajTick.Minimum,
                    new decimal(value ? settings.axes.scaleXMajorStep : settings.axes.scaleXRelStep)));

                tbXUnit.Enabled = value;
                numBandWidth.Enabled = value;
                numXMajDec.Enabled = value;
                numXMinTick.Enabled = value && checkXMinTick.Checked;
                checkXMinTick.Enabled = value;
                checkXGrid.Enabled = value;

                lbUnit1.Enabled = value;
                lbUnit3.Enabled = value;
                lbUnit4.Enabled = value;
            }
        }

        /// <summary>
        /// Runs after either editor's selection changes and returns while edYMax has no value. The
        /// Y step and decimal controls stay enabled only while both limits are static values.
        /// </summary>
        private void ed_AfterSelectionChanged(object sender, EventArgs e)
        {
            if (edYMax.DynamicValue == null)
                return;

            // check if entered expressions result in a static numeric value
            bool dynamic = !(edYMin.DynamicValue.IsStatic() && edYMax.DynamicValue.IsStatic());
            
            // enable or disable the controls accordingly
            numYMajDec.Enabled = !dynamic;
            numYMajTick.Enabled = !dynamic;
            numYMinTick.Enabled = !dynamic && checkYMinTick.Checked;
            checkYMinTick.Enabled = !dynamic;
            lbYMajStep.Enabled = !dynamic;
            lbYTickDec.Enabled = !dynamic;
            lbYUnit3.Enabled = !dynamic;
            lbYUnit4.Enabled = !dynamic;
        }

        /// <summary>
        /// Written to settings at once rather than waiting for SaveProperties.
        /// </summary>
        private void checkXZeroCenter_CheckedChanged(object sender, EventArgs e)
        {
            settings.axes.bandWidthDivided = checkXZeroCenter.Checked;
        }

        /// <summary>
        /// Also written at once, so the current band width is in settings.axes before
        /// SaveProperties runs.
        /// </summary>
        private void numBandWidth_ValueChanged(object sender, EventArgs e)
        {
            settings.axes.bandWidth = decimal.ToDouble(numBandWidth.Value);
        }
    }
}
