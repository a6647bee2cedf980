/*
 * Shows the general spectrum-analysis settings held in a shared ManagerSettings object and writes
 * user edits back into that same object. The constructor stores the settings and whether
 * application defaults are being edited; in that case it hides the per-document input-mode group
 * and moves the other groups up. LoadProperties copies settings into the controls, clamping most
 * numbers to each spinner's range. SaveProperties writes them back, derives the x-axis unit,
 * copies mode and start length into every curve, and writes to the registry only for defaults.
 * Mode_Changed and Unit_Changed update settings while the user is still editing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using qualelia.View.FFT.Properties;
using qualelia.View.Utility;

using qualelia.FFT.Managed;

namespace qualelia.View.FFT.Dialogs
{
    using Label = System.Windows.Forms.Label;

    [ToolboxItem(false)]
    class ControlGeneral : UserControl, IViewPropertyControl
    {
        public ControlGeneral(bool showingDefaults, ManagerSettings settings)
        {
            InitializeComponent();

            this.settings = settings;
            this.showingDefaults = showingDefaults;

            if (showingDefaults)
            {
                // These controls are per document, so they are hidden in the app defaults
                gbAdvanceMode.Visible = false;
                // Each visible group moves up by the hidden group's height, so no empty band is
                // left where it was.
                gbMarkers.Top -= gbAdvanceMode.Height;
                gbMarkers2.Top -= gbAdvanceMode.Height;
                gbPerspective.Top -= gbAdvanceMode.Height;
            }
        }

        /// <summary>
        /// Setting tbLengthUnit.Text raises Unit_Changed, which also refreshes lblResetUnit.
        /// Setting the mode radios raises Mode_Changed, which writes back the same inputMode.
        /// </summary>
        public void LoadProperties()
        {
            // Advanced Mode
            tbLengthUnit.Text           = settings.generalSettings.lengthUnit;
            // Unlike the spinners below, this value is not clamped, so startLength must already
            // lie within udLengthReset's range.
            udLengthReset.Value         = (decimal)settings.generalSettings.startLength;
            FFTInputMode mode           = settings.generalSettings.inputMode;
            radioModeTime.Checked       = mode == FFTInputMode.Time;
            radioModeSpeed.Checked      = mode == FFTInputMode.Speed;
            radioModeLength.Checked     = mode == FFTInputMode.Length;
            // Perspective
            radio3D.Checked             = settings.layoutSettings.showPlanes;
            radio2D.Checked             = !settings.layoutSettings.showPlanes;
            // Only modeZ == 1 checks the box; any other stored value shows unchecked and is saved
            // back as 0.
            checkSyncPlane.Checked      = settings.generalSettings.modeZ == 1;
            // Clamps into the spinner's range before assigning. For example, a planeCount of 3
            // with Minimum 5 becomes Max(5, 3) = 5.
            udPlaneCount.Value          = Math.Min(udPlaneCount.Maximum, Math.Max(udPlaneCount.Minimum, settings.layoutSettings.planeCount));
            // Harmonics and Sidebands
            checkShowHarmonic.Checked   = settings.markerSettings.showBaseLabels;
            // With Maximum 10, a stored harmonicAbove of 12 shows as Min(10, 12) = 10.
            udHarmAbove.Value           = Math.Max(udHarmAbove.Minimum, Math.Min(udHarmAbove.Maximum, settings.markerSettings.harmonicAbove));
            udHarmBelow.Value           = Math.Max(udHarmBelow.Minimum, Math.Min(udHarmBelow.Maximum, settings.markerSettings.harmonicBelow));
            udSideCount.Value           = Math.Max(udSideCount.Minimum, Math.Min(udSideCount.Maximum, settings.markerSettings.sidebandCount));
            udSideOffset.Value          = Math.Max(udSideOffset.Minimum, Math.Min(udSideOffset.Maximum, (decimal)settings.markerSettings.sidebandOffset));
        }

        /// <summary>
        /// Mode and length unit must be written first, because the axis unit and the curve settings
        /// below are derived from them.
        /// </summary>
        public void SaveProperties()
        {
            // Advanced Mode
            if (radioModeTime.Checked)
                settings.generalSettings.inputMode = FFTInputMode.Time;
            else if (radioModeSpeed.Checked)
                settings.generalSettings.inputMode = FFTInputMode.Speed;
            else
                settings.generalSettings.inputMode = FFTInputMode.Length;
            settings.generalSettings.lengthUnit = tbLengthUnit.Text;
            // decimal.ToInt32 truncates toward zero, so 12.7 becomes 12. The axis unit becomes the
            // Hz resource in Time mode and otherwise "1/" plus the unit, for example "1/m".
            settings.generalSettings.startLength = decimal.ToInt32(udLengthReset.Value);

            // The x-axis unit is entirely defined by the input mode (abscissa Hz OR 1/length)
            if (settings.generalSettings.inputMode == FFTInputMode.Time)
                settings.abSettings.axisSettingsList[0].Unit = Resources.Hz;
            else
                settings.abSettings.axisSettingsList[0].Unit = "1/" + settings.generalSettings.lengthUnit;

            // Sync these settings with those in each curve
            foreach (CurveSettings cs in settings.acSettings.curveSettingsList)
            {
                // Every existing curve gets the page's mode and start length, so all curves
                // compute with the same input mode.
                cs.CalcSettings.InputMode = settings.generalSettings.inputMode;
                cs.CalcSettings.StartLength = settings.generalSettings.startLength;
            }

            // Perspective
            settings.layoutSettings.showPlanes = radio3D.Checked;
            settings.generalSettings.modeZ = (checkSyncPlane.Checked) ? 1 : 0;
            settings.layoutSettings.planeCount = decimal.ToInt32(udPlaneCount.Value);
            // Harmonics and Sidebands
            settings.markerSettings.showBaseLabels   = checkShowHarmonic.Checked;
            settings.markerSettings.harmonicBelow    = decimal.ToInt32(udHarmBelow.Value);
            settings.markerSettings.harmonicAbove    = decimal.ToInt32(udHarmAbove.Value);
            settings.markerSettings.sidebandCount    = decimal.ToInt32(udSideCount.Value);
            // Marker values are truncated to int, except the offset, which keeps its fraction as a
            // double.
            settings.markerSettings.sidebandOffset   = decimal.ToDouble(udSideOffset.Value);

            // Only save settings when they need to be saved as default (= active for the whole program)
            if (showingDefaults)
            {
                // The three groups this page edits are written to the registry. Axis settings
                // change only in memory here.
                settings.generalSettings.SaveToRegistry();
                settings.layoutSettings.SaveToRegistry();
                settings.markerSettings.SaveToRegistry();
            }
        }

        /// <summary>
        /// Does nothing, so values already written by Mode_Changed and Unit_Changed stay in
        /// settings.
        /// </summary>
        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        /// <summary>
        /// A switch raises CheckedChanged on both the old and the new button. Each call reads all
        /// three buttons, and if none is checked the mode falls to Length.
        /// </summary>
        private void Mode_Changed(object sender, EventArgs e)
        {
            // Only update the mode
            if (radioModeTime.Checked)
                settings.generalSettings.inputMode = FFTInputMode.Time;
            else if (radioModeSpeed.Checked)
                settings.generalSettings.inputMode = FFTInputMode.Speed;
            else
                settings.generalSettings.inputMode = FFTInputMode.Length;
        }

        /// <summary>
        /// Keeps the unit label beside the start-length spinner in step with the typed unit.
        /// </summary>
        private void Unit_Changed(object sender, EventArgs e)
        {
            settings.generalSettings.lengthUnit = tbLengthUnit.Text;
            lblResetUnit.Text = tbLengthUnit.Text;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlGeneral));
            this.gbAdvanceMode = new System.Windows.Forms.GroupBox();
            this.radioModeLength = new System.Windows.Forms.RadioButton();
            this.udLengthReset = new qualelia.View.Utility.FormattedNumericUpDown();
            this.lblResetUnit = new System.Windows.Forms.Label();
            this.lblLengthReset = new System.Windows.Forms.Label();
            this.tbLengthUnit = new System.Windows.Forms.TextBox();
            this.lblLengthUnit = new System.Windows.Forms.Label();
            this.radioModeSpeed = new System.Windows.Forms.RadioButton();
            this.radioModeTime = new System.Windows.Forms.RadioButton();
            this.gbPerspective = new System.Windows.Forms.GroupBox();
            this.radio3D = new System.Windows.Forms.RadioButton();
            this.radio2D = new System.Windows.Forms.RadioButton();
            this.checkSyncPlane = new System.Windows.Forms.CheckBox();
            this.udPlaneCount = new System.Windows.Forms.NumericUpDown();
            this.lblPlaneCount = new System.Windows.Forms.Label();
            this.gbMarkers2 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.udSideOffset = new qualelia.View.Utility.FormattedNumericUpDown();
            this.udSideCount = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.gbMarkers = new System.Windows.Forms.GroupBox();
            this.checkShowHarmonic = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.udHarmBelow = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.udHarmAbove = new System.Windows.Forms.NumericUpDown();
            this.gbAdvanceMode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udLengthReset)).BeginInit();
            this.gbPerspective.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udPlaneCount)).BeginInit();
            this.gbMarkers2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udSideOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udSideCount)).BeginInit();
            this.gbMarkers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udHarmBelow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udHarmAbove)).BeginInit();
            this.SuspendLayout();
            // 
            // gbAdvanceMode
            // 
            resources.ApplyResources(this.gbAdvanceMode, "gbAdvanceMode");
            this.gbAdvanceMode.Controls.Add(this.radioModeLength);
            this.gbAdvanceMode.Controls.Add(this.udLengthReset);
            this.gbAdvanceMode.Controls.Add(this.lblResetUnit);
            this.gbAdvanceMode.Controls.Add(this.lblLengthReset);
            this.gbAdvanceMode.Controls.Add(this.tbLengthUnit);
            this.gbAdvanceMode.Controls.Add(this.lblLengthUnit);
            this.gbAdvanceMode.Controls.Add(this.radioModeSpeed);
            this.gbAdvanceMode.Controls.Add(this.radioModeTime);
            this.gbAdvanceMode.Name = "gbAdvanceMode";
            this.gbAdvanceMode.TabStop = false;
            // 
            // radioModeLength
            // 
            resources.ApplyResources(this.radioModeLength, "radioModeLength");
            this.radioModeLength.Name = "radioModeLength";
            this.radioModeLength.TabStop = true;
            this.radioModeLength.UseVisualStyleBackColor = true;
            this.radioModeLength.CheckedChanged += new System.EventHandler(this.Mode_Changed);
            // 
            // udLengthReset
            // 
            resources.ApplyResources(this.udLengthReset, "udLengthReset");
            this.udLengthReset.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.udLengthReset.Name = "udLengthReset";
            this.udLengthReset.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.Engineering;
            // 
            // lblResetUnit
            // 
            resources.ApplyResources(this.lblResetUnit, "lblResetUnit");
            this.lblResetUnit.Name = "lblResetUnit";
            // 
            // lblLengthReset
            // 
            resources.ApplyResources(this.lblLengthReset, "lblLengthReset");
            this.lblLengthReset.Name = "lblLengthReset";
            // 
            // tbLengthUnit
            // 
            resources.ApplyResources(this.tbLengthUnit, "tbLengthUnit");
            this.tbLengthUnit.Name = "tbLengthUnit";
            this.tbLengthUnit.TextChanged += new System.EventHandler(this.Unit_Changed);
            // 
            // lblLengthUnit
            // 
            resources.ApplyResources(this.lblLengthUnit, "lblLengthUnit");
            this.lblLengthUnit.Name = "lblLengthUnit";
            // 
            // radioModeSpeed
            // 
            resources.ApplyResources(this.radioModeSpeed, "radioModeSpeed");
            this.radioModeSpeed.Name = "radioModeSpeed";
            this.radioModeSpeed.TabStop = true;
            this.radioModeSpeed.UseVisualStyleBackColor = true;
            this.radioModeSpeed.CheckedChanged += new System.EventHandler(this.Mode_Changed);
            // 
            // radioModeTime
            // 
            resources.ApplyResources(this.radioModeTime, "radioModeTime");
            this.radioModeTime.Name = "radioModeTime";
            this.radioModeTime.TabStop = true;
            this.radioModeTime.UseVisualStyleBackColor = true;
            this.radioModeTime.CheckedChanged += new System.EventHandler(this.Mode_Changed);
            // 
            // gbPerspective
            // 
            resources.ApplyResources(this.gbPerspective, "gbPerspective");
            this.gbPerspective.Controls.Add(this.radio3D);
            this.gbPerspective.Controls.Add(this.radio2D);
            this.gbPerspective.Controls.Add(this.checkSyncPlane);
            this.gbPerspective.Controls.Add(this.udPlaneCount);
            this.gbPerspective.Controls.Add(this.lblPlaneCount);
            this.gbPerspective.Name = "gbPerspective";
            this.gbPerspective.TabStop = false;
            // 
            // radio3D
            // 
            resources.ApplyResources(this.radio3D, "radio3D");
            this.radio3D.Name = "radio3D";
            this.radio3D.TabStop = true;
            this.radio3D.UseVisualStyleBackColor = true;
            // 
            // radio2D
            // 
            resources.ApplyResources(this.radio2D, "radio2D");
            this.radio2D.Name = "radio2D";
            this.radio2D.TabStop = true;
            this.radio2D.UseVisualStyleBackColor = true;
            // 
            // checkSyncPlane
            // 
            resources.ApplyResources(this.checkSyncPlane, "checkSyncPlane");
            this.checkSyncPlane.Name = "checkSyncPlane";
            this.checkSyncPlane.UseVisualStyleBackColor = true;
            // 
            // udPlaneCount
            // 
            resources.ApplyResources(this.udPlaneCount, "udPlaneCount");
            this.udPlaneCount.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.udPlaneCount.Name = "udPlaneCount";
            this.udPlaneCount.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            // 
            // lblPlaneCount
            // 
            resources.ApplyResources(this.lblPlaneCount, "lblPlaneCount");
            this.lblPlaneCount.Name = "lblPlaneCount";
            // 
            // gbMarkers2
            // 
            resources.ApplyResources(this.gbMarkers2, "gbMarkers2");
            this.gbMarkers2.Controls.Add(this.label5);
            this.gbMarkers2.Controls.Add(this.udSideOffset);
            this.gbMarkers2.Controls.Add(this.udSideCount);
            this.gbMarkers2.Controls.Add(this.label6);
            this.gbMarkers2.Name = "gbMarkers2";
            this.gbMarkers2.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // udSideOffset
            // 
            resources.ApplyResources(this.udSideOffset, "udSideOffset");
            this.udSideOffset.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.udSideOffset.Name = "udSideOffset";
            this.udSideOffset.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.Engineering;
            // 
            // udSideCount
            // 
            resources.ApplyResources(this.udSideCount, "udSideCount");
            this.udSideCount.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.udSideCount.Name = "udSideCount";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // gbMarkers
            // 
            this.gbMarkers.Controls.Add(this.checkShowHarmonic);
            this.gbMarkers.Controls.Add(this.label3);
            this.gbMarkers.Controls.Add(this.udHarmBelow);
            this.gbMarkers.Controls.Add(this.label2);
            this.gbMarkers.Controls.Add(this.udHarmAbove);
            resources.ApplyResources(this.gbMarkers, "gbMarkers");
            this.gbMarkers.Name = "gbMarkers";
            this.gbMarkers.TabStop = false;
            // 
            // checkShowHarmonic
            // 
            resources.ApplyResources(this.checkShowHarmonic, "checkShowHarmonic");
            this.checkShowHarmonic.Name = "checkShowHarmonic";
            this.checkShowHarmonic.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // udHarmBelow
            // 
            resources.ApplyResources(this.udHarmBelow, "udHarmBelow");
            this.udHarmBelow.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.udHarmBelow.Name = "udHarmBelow";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // udHarmAbove
            // 
            resources.ApplyResources(this.udHarmAbove, "udHarmAbove");
            this.udHarmAbove.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.udHarmAbove.Name = "udHarmAbove";
            // 
            // ControlGeneral
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbMarkers2);
            this.Controls.Add(this.gbMarkers);
            this.Controls.Add(this.gbPerspective);
            this.Controls.Add(this.gbAdvanceMode);
            this.Name = "ControlGeneral";
            this.gbAdvanceMode.ResumeLayout(false);
            this.gbAdvanceMode.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udLengthReset)).EndInit();
            this.gbPerspective.ResumeLayout(false);
            this.gbPerspective.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udPlaneCount)).EndInit();
            this.gbMarkers2.ResumeLayout(false);
            this.gbMarkers2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udSideOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udSideCount)).EndInit();
            this.gbMarkers.ResumeLayout(false);
            this.gbMarkers.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udHarmBelow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udHarmAbove)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private IContainer components;
        // Advance Mode
        private GroupBox gbAdvanceMode;
        private RadioButton radioModeSpeed;
        private RadioButton radioModeTime;
        private TextBox tbLengthUnit;
        private Label lblLengthUnit;
        private Label lblLengthReset;
        private RadioButton radioModeLength;
        // Perspective Settings
        private GroupBox gbPerspective;
        private CheckBox checkSyncPlane;
        private NumericUpDown udPlaneCount;
        private Label lblPlaneCount;
        private RadioButton radio3D;
        private RadioButton radio2D;
        // Markers and Sidebands
        private GroupBox gbMarkers2;
        private Label label5;
        private Label label6;
        private GroupBox gbMarkers;
        private CheckBox checkShowHarmonic;
        private Label label3;
        private Label label2;

        private FormattedNumericUpDown udLengthReset;
        private Label lblResetUnit;

        private FormattedNumericUpDown udSideOffset;
        private NumericUpDown udSideCount;
        private NumericUpDown udHarmBelow;
        private NumericUpDown udHarmAbove;

        /// <summary>
        /// Set once in the constructor; it decides both the hidden group and whether SaveProperties
        /// writes to the registry.
        /// </summary>
        private bool showingDefaults;
        /// <summary>
        /// Shared with the caller and changed in place, so edits are visible to other holders
        /// before any save.
        /// </summary>
        private ManagerSettings settings;
    }
}
