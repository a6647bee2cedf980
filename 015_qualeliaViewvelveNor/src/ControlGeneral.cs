/*
 * Edits the live camera viewer's general options by copying values between a CamViewSettings
 * object and the page's controls. The host calls LoadProperties to fill the controls and
 * SaveProperties to write them back, because the constructor does not load anything. Numbers are
 * clamped on load, seconds on screen are stored as milliseconds, and keyframe playback is packed
 * into one integer. Two change handlers enable dependent controls only while their checkbox is on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.Client.View;

namespace qualelia.View.velveNor
{
	internal class ControlGeneral : UserControl, IViewPropertyControl
	{
		private System.ComponentModel.IContainer components;
        private GroupBox gbInteraction;
        private RadioButton radioSelectCams;
        private CheckBox checkKeyframe;
        private RadioButton radioAllCams;
        private CheckBox checkTime;
        private CheckBox checkState;
        private CheckBox checkName;
        private CheckBox checkSelectAll;
        private NumericUpDown udSpeed;
        private Label label1;
        private CheckBox checkLineDock;
        private NumericUpDown udLineRefresh;
        private Label lblRefresh;
        private Label lblSec;
        private GroupBox groupBox2;
        private Label label4;
        private NumericUpDown udSkipSpeed;
        private Label label5;
        private CheckBox checkShowkey;
		private CheckBox checkSpeed;
        private GroupBox gbScenario;
        private Label label6;
        private NumericUpDown udRuleDelay;
        private Label label7;
		private GroupBox gbMisc;
        /// <summary>
        /// When true, the page edits the default settings: scenario options are hidden and
        /// SaveProperties also calls SaveToRegistry.
        /// </summary>
        private bool showDefaults = false;
        private CamViewSettings settings = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlGeneral));
			this.gbInteraction = new GroupBox();
			this.label5 = new Label();
			this.udSkipSpeed = new NumericUpDown();
			this.label4 = new Label();
			this.udSpeed = new NumericUpDown();
			this.label1 = new Label();
			this.lblSec = new Label();
			this.radioSelectCams = new RadioButton();
			this.udLineRefresh = new NumericUpDown();
			this.checkKeyframe = new CheckBox();
			this.lblRefresh = new Label();
			this.checkSelectAll = new CheckBox();
			this.radioAllCams = new RadioButton();
			this.checkLineDock = new CheckBox();
			this.checkTime = new CheckBox();
			this.checkState = new CheckBox();
			this.checkName = new CheckBox();
			this.groupBox2 = new GroupBox();
			this.checkShowkey = new CheckBox();
			this.checkSpeed = new CheckBox();
			this.gbScenario = new GroupBox();
			this.label6 = new Label();
			this.udRuleDelay = new NumericUpDown();
			this.label7 = new Label();
			this.gbMisc = new GroupBox();
			this.gbInteraction.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udSkipSpeed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udSpeed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udLineRefresh)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.gbScenario.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udRuleDelay)).BeginInit();
			this.gbMisc.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbInteraction
			// 
			resources.ApplyResources(this.gbInteraction, "gbInteraction");
			this.gbInteraction.Controls.Add(this.label5);
			this.gbInteraction.Controls.Add(this.udSkipSpeed);
			this.gbInteraction.Controls.Add(this.label4);
			this.gbInteraction.Controls.Add(this.udSpeed);
			this.gbInteraction.Controls.Add(this.label1);
			this.gbInteraction.Name = "gbInteraction";
			this.gbInteraction.TabStop = false;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// udSkipSpeed
			// 
			resources.ApplyResources(this.udSkipSpeed, "udSkipSpeed");
			this.udSkipSpeed.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
			this.udSkipSpeed.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.udSkipSpeed.Name = "udSkipSpeed";
			this.udSkipSpeed.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// udSpeed
			// 
			this.udSpeed.DecimalPlaces = 1;
			this.udSpeed.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			resources.ApplyResources(this.udSpeed, "udSpeed");
			this.udSpeed.Maximum = new decimal(new int[] {
            25,
            0,
            0,
            65536});
			this.udSpeed.Minimum = new decimal(new int[] {
            25,
            0,
            0,
            -2147418112});
			this.udSpeed.Name = "udSpeed";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// lblSec
			// 
			resources.ApplyResources(this.lblSec, "lblSec");
			this.lblSec.Name = "lblSec";
			// 
			// radioSelectCams
			// 
			resources.ApplyResources(this.radioSelectCams, "radioSelectCams");
			this.radioSelectCams.Name = "radioSelectCams";
			this.radioSelectCams.UseVisualStyleBackColor = true;
			// 
			// udLineRefresh
			// 
			resources.ApplyResources(this.udLineRefresh, "udLineRefresh");
			this.udLineRefresh.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
			this.udLineRefresh.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.udLineRefresh.Name = "udLineRefresh";
			this.udLineRefresh.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			// 
			// checkKeyframe
			// 
			resources.ApplyResources(this.checkKeyframe, "checkKeyframe");
			this.checkKeyframe.Name = "checkKeyframe";
			this.checkKeyframe.UseVisualStyleBackColor = true;
			this.checkKeyframe.CheckedChanged += new System.EventHandler(this.checkKeyframe_CheckedChanged);
			// 
			// lblRefresh
			// 
			resources.ApplyResources(this.lblRefresh, "lblRefresh");
			this.lblRefresh.Name = "lblRefresh";
			// 
			// checkSelectAll
			// 
			resources.ApplyResources(this.checkSelectAll, "checkSelectAll");
			this.checkSelectAll.Name = "checkSelectAll";
			this.checkSelectAll.UseVisualStyleBackColor = true;
			// 
			// radioAllCams
			// 
			resources.ApplyResources(this.radioAllCams, "radioAllCams");
			this.radioAllCams.Name = "radioAllCams";
			this.radioAllCams.UseVisualStyleBackColor = true;
			// 
			// checkLineDock
			// 
			resources.ApplyResources(this.checkLineDock, "checkLineDock");
			this.checkLineDock.Name = "checkLineDock";
			this.checkLineDock.UseVisualStyleBackColor = true;
			this.checkLineDock.CheckedChanged += new System.EventHandler(this.checkLineDock_CheckedChanged);
			// 
			// checkTime
			// 
			resources.ApplyResources(this.checkTime, "checkTime");
			this.checkTime.Name = "checkTime";
			this.checkTime.UseVisualStyleBackColor = true;
			// 
			// checkState
			// 
			resources.ApplyResources(this.checkState, "checkState");
			this.checkState.Name = "checkState";
			this.checkState.UseVisualStyleBackColor = true;
			// 
			// checkName
			// 
			resources.ApplyResources(this.checkName, "checkName");
			this.checkName.Name = "checkName";
			this.checkName.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.checkShowkey);
			this.groupBox2.Controls.Add(this.checkSpeed);
			this.groupBox2.Controls.Add(this.checkTime);
			this.groupBox2.Controls.Add(this.checkName);
			this.groupBox2.Controls.Add(this.checkState);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// checkShowkey
			// 
			resources.ApplyResources(this.checkShowkey, "checkShowkey");
			this.checkShowkey.Name = "checkShowkey";
			this.checkShowkey.UseVisualStyleBackColor = true;
			// 
			// checkSpeed
			// 
			resources.ApplyResources(this.checkSpeed, "checkSpeed");
			this.checkSpeed.Name = "checkSpeed";
			this.checkSpeed.UseVisualStyleBackColor = true;
			// 
			// gbScenario
			// 
			resources.ApplyResources(this.gbScenario, "gbScenario");
			this.gbScenario.Controls.Add(this.label6);
			this.gbScenario.Controls.Add(this.udRuleDelay);
			this.gbScenario.Controls.Add(this.label7);
			this.gbScenario.Name = "gbScenario";
			this.gbScenario.TabStop = false;
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// udRuleDelay
			// 
			this.udRuleDelay.DecimalPlaces = 1;
			this.udRuleDelay.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			resources.ApplyResources(this.udRuleDelay, "udRuleDelay");
			this.udRuleDelay.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.udRuleDelay.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.udRuleDelay.Name = "udRuleDelay";
			this.udRuleDelay.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// gbMisc
			// 
			this.gbMisc.Controls.Add(this.checkSelectAll);
			this.gbMisc.Controls.Add(this.checkLineDock);
			this.gbMisc.Controls.Add(this.lblSec);
			this.gbMisc.Controls.Add(this.radioAllCams);
			this.gbMisc.Controls.Add(this.lblRefresh);
			this.gbMisc.Controls.Add(this.radioSelectCams);
			this.gbMisc.Controls.Add(this.checkKeyframe);
			this.gbMisc.Controls.Add(this.udLineRefresh);
			resources.ApplyResources(this.gbMisc, "gbMisc");
			this.gbMisc.Name = "gbMisc";
			this.gbMisc.TabStop = false;
			// 
			// ControlGeneral
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbMisc);
			this.Controls.Add(this.gbScenario);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.gbInteraction);
			this.Name = "ControlGeneral";
			this.gbInteraction.ResumeLayout(false);
			this.gbInteraction.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udSkipSpeed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udSpeed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udLineRefresh)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.gbScenario.ResumeLayout(false);
			this.gbScenario.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udRuleDelay)).EndInit();
			this.gbMisc.ResumeLayout(false);
			this.gbMisc.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		#region construct



        public ControlGeneral(CamViewSettings settings, bool showDefaults, bool showScenario)
        {
            this.showDefaults = showDefaults;
			this.settings = settings;

			InitializeComponent();

			// when setting the default values, scenario settings are not necessary
            // so don't show them
            gbScenario.Visible = this.showDefaults ? false : showScenario;
		}


		#endregion

        #region IViewPropertyControl Members

        public void LoadProperties()
        {
            checkSelectAll.Checked = settings.selectAll;
            // Clamping avoids the exception NumericUpDown throws for a value outside
            // Minimum..Maximum; for skip speed, a stored 20 shows as 15 and a stored 0 as 1.
            udSpeed.Value = Math.Max(udSpeed.Minimum, Math.Min(udSpeed.Maximum, (decimal)settings.jumpSpeed));
			udSkipSpeed.Value = Math.Max(udSkipSpeed.Minimum, Math.Min(udSkipSpeed.Maximum, (decimal)settings.skipSpeed));
			checkName.Checked = settings.showCamNames;
			checkTime.Checked = settings.showCamTimes;
			checkState.Checked = settings.showCamModes;
            checkSpeed.Checked = settings.showCamSpeeds;
			checkShowkey.Checked = settings.showCamKeys;
            // keyFrameOnly holds three states: 0 off, 1 all cameras, 2 selected cameras. When it
            // is 0, neither radio is checked here.
            checkKeyframe.Checked = (settings.keyFrameOnly != CamViewSettings.NONE);
            checkKeyframe_CheckedChanged(checkKeyframe, EventArgs.Empty);
            radioAllCams.Checked = settings.keyFrameOnly == CamViewSettings.ALL;
            radioSelectCams.Checked = settings.keyFrameOnly == CamViewSettings.SELECTED;
            checkLineDock.Checked = settings.lineDocked;
            checkLineDock_CheckedChanged(checkLineDock, EventArgs.Empty);
            // Stored milliseconds become seconds with one decimal, so 2500 becomes 2.5.
            udRuleDelay.Value = Math.Max(udRuleDelay.Minimum, Math.Min(udRuleDelay.Maximum, (decimal)settings.ruleDelay / 1000));
            // Here the division happens before the conversion to decimal, and the result is held
            // to 10..60, so 5000 ms shows as 10.
            udLineRefresh.Value = Math.Max(udLineRefresh.Minimum, Math.Min(udLineRefresh.Maximum, settings.lineRefreshMs / 1000));
        }

        public void SaveProperties()
        {
            settings.selectAll = checkSelectAll.Checked;
            settings.jumpSpeed = decimal.ToSingle(udSpeed.Value);
            settings.skipSpeed = decimal.ToSingle(udSkipSpeed.Value);
            settings.showCamNames = checkName.Checked;
            settings.showCamTimes = checkTime.Checked;
            settings.showCamModes = checkState.Checked;
            settings.showCamSpeeds = checkSpeed.Checked;
			settings.showCamKeys = checkShowkey.Checked;
            // The radios count only when keyframe playback is on; any state other than all cameras
            // is saved as selected cameras (2).
            if (!checkKeyframe.Checked)
                settings.keyFrameOnly = CamViewSettings.NONE;
            else
            {
                if (radioAllCams.Checked)
                    settings.keyFrameOnly = CamViewSettings.ALL;
                else
                    settings.keyFrameOnly = CamViewSettings.SELECTED;
            }
            settings.lineDocked = checkLineDock.Checked;
            // Seconds back to milliseconds: 2.5 gives 2500, and ToInt32 drops any fraction left
            // over.
            settings.ruleDelay = Decimal.ToInt32(udRuleDelay.Value * 1000);
            
            settings.lineRefreshMs = Decimal.ToInt32(udLineRefresh.Value) * 1000;

            if (showDefaults)
                settings.SaveToRegistry();
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }
        #endregion

        /// <summary>
        /// The radios can be used only with keyframe playback on. If neither is checked, selected
        /// cameras is picked so a choice is always shown.
        /// </summary>
        private void checkKeyframe_CheckedChanged(object sender, EventArgs e)
        {
            radioAllCams.Enabled = checkKeyframe.Checked;
            radioSelectCams.Enabled = checkKeyframe.Checked;
            if (!radioAllCams.Checked && !radioSelectCams.Checked)
                radioSelectCams.Checked = true;
        }

        private void checkLineDock_CheckedChanged(object sender, EventArgs e)
        {
            // The refresh interval applies only while lines are docked, so its label, unit and
            // value follow the checkbox.
            lblRefresh.Enabled = lblSec.Enabled = udLineRefresh.Enabled = checkLineDock.Checked;
        }
	}
}
