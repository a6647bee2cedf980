/*
 * Lets the user edit one entry of the axis settings list, chosen by index, through a notation
 * list, a position list, three scaling-mode radio buttons and manual minimum and maximum up-downs.
 * LoadProperties copies the entry into the controls and SaveProperties writes the controls back.
 * Adjust rebuilds the position choices from the layout's base alignment at construction and on
 * every visibility change. The value-changed handlers keep the manual maximum at least 0.000001
 * above the minimum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using qualelia.Utility;
using qualelia.View.Utility;

using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT.Dialogs
{
    using Label = System.Windows.Forms.Label;

    internal class ControlAxisValue : UserControl, IViewPropertyControl
    {
        private IContainer components;
        private RadioButton radioDynAutoInc;
        private RadioButton radioDynAuto;
        private Label lbMax;
        private Label lbMin;
        private RadioButton radioMan;
        private ComboBox comboNotation;
        private Label label1;
        private GroupBox gbType;
        private ComboBox comboPosition;
        private Label label4;
        private GroupBox gbScalemode;
        private FormattedNumericUpDown udManualMax;
        private FormattedNumericUpDown udManualMin;
        /// <summary>
        /// Position of the edited entry in settings.acSettings.axisSettingsList.
        /// </summary>
        private int index;
        /// <summary>
        /// When true, saving also calls SaveToRegistry on list entry 0.
        /// </summary>
        private bool showingDefaults;
        private ManagerSettings settings;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlAxisValue));
            radioDynAutoInc = new System.Windows.Forms.RadioButton();
            radioDynAuto = new System.Windows.Forms.RadioButton();
            lbMax = new System.Windows.Forms.Label();
            lbMin = new System.Windows.Forms.Label();
            radioMan = new System.Windows.Forms.RadioButton();
            comboNotation = new System.Windows.Forms.ComboBox();
            label1 = new System.Windows.Forms.Label();
            gbType = new System.Windows.Forms.GroupBox();
            comboPosition = new System.Windows.Forms.ComboBox();
            label4 = new System.Windows.Forms.Label();
            gbScalemode = new System.Windows.Forms.GroupBox();
            udManualMax = new qualelia.View.Utility.FormattedNumericUpDown();
            udManualMin = new qualelia.View.Utility.FormattedNumericUpDown();
            gbType.SuspendLayout();
            gbScalemode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(udManualMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(udManualMin)).BeginInit();
            this.SuspendLayout();
            // 
            // radioDynAutoInc
            // 
            resources.ApplyResources(radioDynAutoInc, "radioDynAutoInc");
            radioDynAutoInc.Name = "radioDynAutoInc";
            // 
            // radioDynAuto
            // 
            resources.ApplyResources(radioDynAuto, "radioDynAuto");
            radioDynAuto.Name = "radioDynAuto";
            // 
            // lbMax
            // 
            resources.ApplyResources(lbMax, "lbMax");
            lbMax.Name = "lbMax";
            // 
            // lbMin
            // 
            resources.ApplyResources(lbMin, "lbMin");
            lbMin.Name = "lbMin";
            // 
            // radioMan
            // 
            resources.ApplyResources(radioMan, "radioMan");
            radioMan.Name = "radioMan";
            // 
            // comboNotation
            // 
            comboNotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(comboNotation, "comboNotation");
            comboNotation.Items.AddRange(new object[] {
            resources.GetString("comboNotation.Items"),
            resources.GetString("comboNotation.Items1"),
            resources.GetString("comboNotation.Items2")});
            comboNotation.Name = "comboNotation";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // gbType
            // 
            resources.ApplyResources(gbType, "gbType");
            gbType.Controls.Add(comboPosition);
            gbType.Controls.Add(label4);
            gbType.Controls.Add(label1);
            gbType.Controls.Add(comboNotation);
            gbType.Name = "gbType";
            gbType.TabStop = false;
            // 
            // comboPosition
            // 
            this.comboPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPosition.FormattingEnabled = true;
            resources.ApplyResources(this.comboPosition, "comboPosition");
            this.comboPosition.Name = "comboPosition";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // gbScalemode
            // 
            resources.ApplyResources(gbScalemode, "gbScalemode");
            gbScalemode.Controls.Add(udManualMax);
            gbScalemode.Controls.Add(udManualMin);
            gbScalemode.Controls.Add(radioDynAuto);
            gbScalemode.Controls.Add(radioDynAutoInc);
            gbScalemode.Controls.Add(radioMan);
            gbScalemode.Controls.Add(lbMin);
            gbScalemode.Controls.Add(lbMax);
            gbScalemode.Name = "gbScalemode";
            gbScalemode.TabStop = false;
            // 
            // udManualMax
            // 
            resources.ApplyResources(udManualMax, "udManualMax");
            udManualMax.Name = "udManualMax";
            udManualMax.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.Engineering;
            // 
            // udManualMin
            // 
            resources.ApplyResources(udManualMin, "udManualMin");
            udManualMin.Name = "udManualMin";
            udManualMin.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.Engineering;
            // 
            // ControlAxisValue
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(gbType);
            this.Controls.Add(gbScalemode);
            this.Name = "ControlAxisValue";
            gbType.ResumeLayout(false);
            gbType.PerformLayout();
            gbScalemode.ResumeLayout(false);
            gbScalemode.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(udManualMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(udManualMin)).EndInit();
            this.ResumeLayout(false);

        }

        public ControlAxisValue(bool showingDefaults, ManagerSettings settings, int index)
        {
            this.InitializeComponent();
            // Opens both up-downs to the full decimal range, so stored limits are clamped only at
            // its ends.
            udManualMax.Maximum = decimal.MaxValue;
            udManualMax.Minimum = decimal.MinValue;
            udManualMin.Minimum = decimal.MinValue;
            udManualMin.Maximum = decimal.MaxValue;
            udManualMin.ValueChanged += udManualMin_ValueChanged;
            udManualMax.ValueChanged += udManualMax_ValueChanged;
            this.showingDefaults = showingDefaults;
            this.settings = settings;
            this.index = index;
            Adjust();
        }

        private void Adjust()
        {
            // Clearing Items resets SelectedIndex to -1, so the choice is saved first and restored
            // afterwards. Both branches add two items, so a saved 0 or 1 stays valid.
            int saveIndex = comboPosition.SelectedIndex;
            comboPosition.Items.Clear();
            if (settings.layoutSettings.baseAlign == Alignment.Horizontal)
            {
                comboPosition.Items.Add(Resources.Left);
                comboPosition.Items.Add(Resources.Right);
            }
            else
            {
                comboPosition.Items.Add(Resources.Top);
                comboPosition.Items.Add(Resources.Bottom);
            }
            comboPosition.SelectedIndex = saveIndex;
        }

        #region IViewPropertyControl Members

        public void LoadProperties()
        {
            AxisValueSettings axisSettings = settings.acSettings.axisSettingsList[index];
            // Combo indexes are cast straight to and from the enum values, so the item order must
            // match the enum order.
            comboNotation.SelectedIndex = (int)axisSettings.notation;
            comboPosition.SelectedIndex = (int)axisSettings.prefPosition;
            radioMan.Checked = axisSettings.mode == ScalingMode.Manual;
            radioDynAuto.Checked = axisSettings.mode == ScalingMode.DynAuto;
            radioDynAutoInc.Checked = axisSettings.mode == ScalingMode.DynAutoInc;
            // The Value setter rejects out-of-range input, so the stored double is clamped to
            // Minimum..Maximum first.
            udManualMin.Value = Math.Min(udManualMin.Maximum, Math.Max(udManualMin.Minimum, (decimal)axisSettings.min));
            udManualMax.Value = Math.Min(udManualMax.Maximum, Math.Max(udManualMax.Minimum, (decimal)axisSettings.max));
        }

        public void SaveProperties()
        {
            AxisValueSettings axisSettings = settings.acSettings.axisSettingsList[index];
            axisSettings.notation = (Notation)comboNotation.SelectedIndex;
            axisSettings.prefPosition = (Position)comboPosition.SelectedIndex;
            // Anything that is neither Manual nor DynAuto, including no button checked, is saved
            // as DynAutoInc.
            if (radioMan.Checked) axisSettings.mode = ScalingMode.Manual;
            else if (radioDynAuto.Checked) axisSettings.mode = ScalingMode.DynAuto;
            else axisSettings.mode = ScalingMode.DynAutoInc;
            axisSettings.min = decimal.ToDouble(udManualMin.Value);
            axisSettings.max = decimal.ToDouble(udManualMax.Value);
            if(showingDefaults)
                settings.acSettings.axisSettingsList[0].SaveToRegistry();
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        #endregion

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Refreshes the position names against the current baseAlign each time visibility
            // changes.
            Adjust();
            base.OnVisibleChanged(e);
        }

        private void udManualMin_ValueChanged(object sender, EventArgs e)
        {
            // Raising the minimum to 5 while the maximum is 5 pushes the maximum to 5.000001. The
            // gap then equals the step, so the other handler leaves it alone.
            if (udManualMax.Value - udManualMin.Value < (decimal)0.000001f)
                udManualMax.Value = udManualMin.Value + (decimal)0.000001f;
        }

        private void udManualMax_ValueChanged(object sender, EventArgs e)
        {
            // Lowering the maximum to 2 while the minimum is 3 pulls the minimum down to 1.999999.
            if (udManualMax.Value - udManualMin.Value < (decimal)0.000001f)
                udManualMin.Value = udManualMax.Value - (decimal)0.000001f;
        }

    }
}
