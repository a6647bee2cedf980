namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
	using System;
	using System.Windows.Forms;
	using System.ComponentModel;

	internal partial class ControlFeatures : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;

		// UserControl overrides dispose to clean up the component list.

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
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

		#region Windows Form Designer generated code

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlFeatures));
            this.udWidth = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.gbProfile = new System.Windows.Forms.GroupBox();
            this.checkRestrain = new System.Windows.Forms.CheckBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioRange = new System.Windows.Forms.RadioButton();
            this.radioStrip = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioPoly = new System.Windows.Forms.RadioButton();
            this.radioValues = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.panel = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.trackBar = new System.Windows.Forms.TrackBar();
            this.tbMax = new System.Windows.Forms.TextBox();
            this.tbMin = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.gbDynVal = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbStrip = new System.Windows.Forms.TextBox();
            this.tbUpLim = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tbLowLim = new System.Windows.Forms.TextBox();
            this.checkLimits = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.udWidth)).BeginInit();
            this.gbProfile.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).BeginInit();
            this.gbDynVal.SuspendLayout();
            this.SuspendLayout();
            // 
            // udWidth
            // 
            resources.ApplyResources(this.udWidth, "udWidth");
            this.udWidth.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.udWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.udWidth.Name = "udWidth";
            this.udWidth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // gbProfile
            // 
            resources.ApplyResources(this.gbProfile, "gbProfile");
            this.gbProfile.Controls.Add(this.udWidth);
            this.gbProfile.Controls.Add(this.checkRestrain);
            this.gbProfile.Controls.Add(this.panel2);
            this.gbProfile.Controls.Add(this.panel1);
            this.gbProfile.Controls.Add(this.label5);
            this.gbProfile.Controls.Add(this.panel);
            this.gbProfile.Controls.Add(this.label4);
            this.gbProfile.Controls.Add(this.label12);
            this.gbProfile.Controls.Add(this.trackBar);
            this.gbProfile.Name = "gbProfile";
            this.gbProfile.TabStop = false;
            // 
            // checkRestrain
            // 
            resources.ApplyResources(this.checkRestrain, "checkRestrain");
            this.checkRestrain.Checked = true;
            this.checkRestrain.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkRestrain.Name = "checkRestrain";
            this.checkRestrain.UseVisualStyleBackColor = true;
            this.checkRestrain.CheckedChanged += new System.EventHandler(this.checkRestrain_CheckedChanged);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.radioRange);
            this.panel2.Controls.Add(this.radioStrip);
            this.panel2.Name = "panel2";
            // 
            // radioRange
            // 
            resources.ApplyResources(this.radioRange, "radioRange");
            this.radioRange.Name = "radioRange";
            this.radioRange.UseVisualStyleBackColor = true;
            // 
            // radioStrip
            // 
            resources.ApplyResources(this.radioStrip, "radioStrip");
            this.radioStrip.Name = "radioStrip";
            this.radioStrip.TabStop = true;
            this.radioStrip.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioPoly);
            this.panel1.Controls.Add(this.radioValues);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // radioPoly
            // 
            resources.ApplyResources(this.radioPoly, "radioPoly");
            this.radioPoly.Name = "radioPoly";
            this.radioPoly.TabStop = true;
            this.radioPoly.UseVisualStyleBackColor = true;
            this.radioPoly.CheckedChanged += new System.EventHandler(this.radioMode_CheckedChanged);
            // 
            // radioValues
            // 
            resources.ApplyResources(this.radioValues, "radioValues");
            this.radioValues.Name = "radioValues";
            this.radioValues.TabStop = true;
            this.radioValues.UseVisualStyleBackColor = true;
            this.radioValues.CheckedChanged += new System.EventHandler(this.radioMode_CheckedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // panel
            // 
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // trackBar
            // 
            resources.ApplyResources(this.trackBar, "trackBar");
            this.trackBar.LargeChange = 2;
            this.trackBar.Name = "trackBar";
            this.trackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar.Value = 5;
            // 
            // tbMax
            // 
            resources.ApplyResources(this.tbMax, "tbMax");
            this.tbMax.Name = "tbMax";
            // 
            // tbMin
            // 
            resources.ApplyResources(this.tbMin, "tbMin");
            this.tbMin.Name = "tbMin";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // gbDynVal
            // 
            resources.ApplyResources(this.gbDynVal, "gbDynVal");
            this.gbDynVal.Controls.Add(this.label3);
            this.gbDynVal.Controls.Add(this.tbMax);
            this.gbDynVal.Controls.Add(this.label2);
            this.gbDynVal.Controls.Add(this.tbMin);
            this.gbDynVal.Controls.Add(this.label7);
            this.gbDynVal.Controls.Add(this.tbStrip);
            this.gbDynVal.Controls.Add(this.label6);
            this.gbDynVal.Controls.Add(this.tbUpLim);
            this.gbDynVal.Controls.Add(this.label1);
            this.gbDynVal.Controls.Add(this.tbLowLim);
            this.gbDynVal.Controls.Add(this.checkLimits);
            this.gbDynVal.Name = "gbDynVal";
            this.gbDynVal.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbStrip
            // 
            resources.ApplyResources(this.tbStrip, "tbStrip");
            this.tbStrip.Name = "tbStrip";
            // 
            // tbUpLim
            // 
            resources.ApplyResources(this.tbUpLim, "tbUpLim");
            this.tbUpLim.Name = "tbUpLim";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbLowLim
            // 
            resources.ApplyResources(this.tbLowLim, "tbLowLim");
            this.tbLowLim.Name = "tbLowLim";
            // 
            // checkLimits
            // 
            resources.ApplyResources(this.checkLimits, "checkLimits");
            this.checkLimits.Name = "checkLimits";
            this.checkLimits.UseVisualStyleBackColor = true;
            // 
            // ControlFeatures
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbDynVal);
            this.Controls.Add(this.gbProfile);
            this.Name = "ControlFeatures";
            ((System.ComponentModel.ISupportInitialize)(this.udWidth)).EndInit();
            this.gbProfile.ResumeLayout(false);
            this.gbProfile.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).EndInit();
            this.gbDynVal.ResumeLayout(false);
            this.gbDynVal.PerformLayout();
            this.ResumeLayout(false);

		}

		#endregion

        private NumericUpDown udWidth;
        private Label label12;
        private GroupBox gbProfile;
        private GroupBox gbDynVal;
        private CheckBox checkLimits;
        private Label label1;
        private TextBox tbLowLim;
        private Label label2;
        private TextBox tbUpLim;
        private RadioButton radioValues;
        private RadioButton radioPoly;
        private Label label4;
        private TrackBar trackBar;
        private Panel panel;
        private Label label5;
        private Panel panel2;
        private Panel panel1;
        private Label label3;
        private TextBox tbStrip;
        private CheckBox checkRestrain;
        private RadioButton radioRange;
        private RadioButton radioStrip;
        private Label label6;
        private TextBox tbMax;
        private TextBox tbMin;
        private Label label7;
	}
}
