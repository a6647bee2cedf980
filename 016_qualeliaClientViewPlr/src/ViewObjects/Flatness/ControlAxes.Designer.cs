namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    partial class ControlAxes
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlAxes));
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkXGrid = new System.Windows.Forms.CheckBox();
            this.radioRelative = new System.Windows.Forms.RadioButton();
            this.radioAbsolute = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.lbXTickDec = new System.Windows.Forms.Label();
            this.numXMajDec = new System.Windows.Forms.NumericUpDown();
            this.numXMinTick = new qualelia.View.Utility.FormattedNumericUpDown();
            this.numXMajTick = new qualelia.View.Utility.FormattedNumericUpDown();
            this.numBandWidth = new qualelia.View.Utility.FormattedNumericUpDown();
            this.checkXMinTick = new System.Windows.Forms.CheckBox();
            this.checkXZeroCenter = new System.Windows.Forms.CheckBox();
            this.checkXFlip = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.tbXName = new System.Windows.Forms.TextBox();
            this.lbUnit4 = new System.Windows.Forms.Label();
            this.lbUnit3 = new System.Windows.Forms.Label();
            this.lbXMajStep = new System.Windows.Forms.Label();
            this.lbUnit1 = new System.Windows.Forms.Label();
            this.lbMill = new System.Windows.Forms.Label();
            this.lblUnitX = new System.Windows.Forms.Label();
            this.tbXUnit = new System.Windows.Forms.TextBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.numYMax = new System.Windows.Forms.NumericUpDown();
            this.numYMin = new System.Windows.Forms.NumericUpDown();
            this.checkYGrid = new System.Windows.Forms.CheckBox();
            this.lbYTickDec = new System.Windows.Forms.Label();
            this.numYMinTick = new qualelia.View.Utility.FormattedNumericUpDown();
            this.numYMajDec = new System.Windows.Forms.NumericUpDown();
            this.numYMajTick = new qualelia.View.Utility.FormattedNumericUpDown();
            this.checkYMinTick = new System.Windows.Forms.CheckBox();
            this.checkYFlip = new System.Windows.Forms.CheckBox();
            this.label17 = new System.Windows.Forms.Label();
            this.tbYName = new System.Windows.Forms.TextBox();
            this.lbYUnit4 = new System.Windows.Forms.Label();
            this.lbYUnit3 = new System.Windows.Forms.Label();
            this.lbYMajStep = new System.Windows.Forms.Label();
            this.lbYUnit1 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.lbYUnit2 = new System.Windows.Forms.Label();
            this.tbYUnit = new System.Windows.Forms.TextBox();
            this.label26 = new System.Windows.Forms.Label();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numXMajDec)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numXMinTick)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numXMajTick)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBandWidth)).BeginInit();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numYMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYMinTick)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYMajDec)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYMajTick)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.checkXGrid);
            this.groupBox3.Controls.Add(this.radioRelative);
            this.groupBox3.Controls.Add(this.radioAbsolute);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.lbXTickDec);
            this.groupBox3.Controls.Add(this.numXMajDec);
            this.groupBox3.Controls.Add(this.numXMinTick);
            this.groupBox3.Controls.Add(this.numXMajTick);
            this.groupBox3.Controls.Add(this.numBandWidth);
            this.groupBox3.Controls.Add(this.checkXMinTick);
            this.groupBox3.Controls.Add(this.checkXZeroCenter);
            this.groupBox3.Controls.Add(this.checkXFlip);
            this.groupBox3.Controls.Add(this.label14);
            this.groupBox3.Controls.Add(this.tbXName);
            this.groupBox3.Controls.Add(this.lbUnit4);
            this.groupBox3.Controls.Add(this.lbUnit3);
            this.groupBox3.Controls.Add(this.lbXMajStep);
            this.groupBox3.Controls.Add(this.lbUnit1);
            this.groupBox3.Controls.Add(this.lbMill);
            this.groupBox3.Controls.Add(this.lblUnitX);
            this.groupBox3.Controls.Add(this.tbXUnit);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkXGrid
            // 
            resources.ApplyResources(this.checkXGrid, "checkXGrid");
            this.checkXGrid.Name = "checkXGrid";
            this.checkXGrid.UseVisualStyleBackColor = true;
            // 
            // radioRelative
            // 
            resources.ApplyResources(this.radioRelative, "radioRelative");
            this.radioRelative.Name = "radioRelative";
            this.radioRelative.TabStop = true;
            this.radioRelative.UseVisualStyleBackColor = true;
            this.radioRelative.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // radioAbsolute
            // 
            resources.ApplyResources(this.radioAbsolute, "radioAbsolute");
            this.radioAbsolute.Name = "radioAbsolute";
            this.radioAbsolute.TabStop = true;
            this.radioAbsolute.UseVisualStyleBackColor = true;
            this.radioAbsolute.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbXTickDec
            // 
            resources.ApplyResources(this.lbXTickDec, "lbXTickDec");
            this.lbXTickDec.Name = "lbXTickDec";
            // 
            // numXMajDec
            // 
            resources.ApplyResources(this.numXMajDec, "numXMajDec");
            this.numXMajDec.Maximum = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.numXMajDec.Name = "numXMajDec";
            // 
            // numXMinTick
            // 
            resources.ApplyResources(this.numXMinTick, "numXMinTick");
            this.numXMinTick.Maximum = new decimal(new int[] {
            -402653184,
            -1613725636,
            54210108,
            0});
            this.numXMinTick.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            983040});
            this.numXMinTick.Name = "numXMinTick";
            this.numXMinTick.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.CSharp;
            this.numXMinTick.Value = new decimal(new int[] {
            1,
            0,
            0,
            983040});
            // 
            // numXMajTick
            // 
            resources.ApplyResources(this.numXMajTick, "numXMajTick");
            this.numXMajTick.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.numXMajTick.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            458752});
            this.numXMajTick.Name = "numXMajTick";
            this.numXMajTick.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.CSharp;
            this.numXMajTick.Value = new decimal(new int[] {
            1,
            0,
            0,
            458752});
            // 
            // numBandWidth
            // 
            resources.ApplyResources(this.numBandWidth, "numBandWidth");
            this.numBandWidth.Maximum = new decimal(new int[] {
            -402653184,
            -1613725636,
            54210108,
            0});
            this.numBandWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            983040});
            this.numBandWidth.Name = "numBandWidth";
            this.numBandWidth.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.CSharp;
            this.numBandWidth.Value = new decimal(new int[] {
            1,
            0,
            0,
            983040});
            this.numBandWidth.ValueChanged += new System.EventHandler(this.numBandWidth_ValueChanged);
            // 
            // checkXMinTick
            // 
            resources.ApplyResources(this.checkXMinTick, "checkXMinTick");
            this.checkXMinTick.Name = "checkXMinTick";
            this.checkXMinTick.UseVisualStyleBackColor = true;
            this.checkXMinTick.CheckedChanged += new System.EventHandler(this.checkMinTick_CheckedChanged);
            // 
            // checkXZeroCenter
            // 
            resources.ApplyResources(this.checkXZeroCenter, "checkXZeroCenter");
            this.checkXZeroCenter.Name = "checkXZeroCenter";
            this.checkXZeroCenter.UseVisualStyleBackColor = true;
            this.checkXZeroCenter.CheckedChanged += new System.EventHandler(this.checkXZeroCenter_CheckedChanged);
            // 
            // checkXFlip
            // 
            resources.ApplyResources(this.checkXFlip, "checkXFlip");
            this.checkXFlip.Name = "checkXFlip";
            this.checkXFlip.UseVisualStyleBackColor = true;
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // tbXName
            // 
            resources.ApplyResources(this.tbXName, "tbXName");
            this.tbXName.Name = "tbXName";
            // 
            // lbUnit4
            // 
            resources.ApplyResources(this.lbUnit4, "lbUnit4");
            this.lbUnit4.Name = "lbUnit4";
            // 
            // lbUnit3
            // 
            resources.ApplyResources(this.lbUnit3, "lbUnit3");
            this.lbUnit3.Name = "lbUnit3";
            // 
            // lbXMajStep
            // 
            resources.ApplyResources(this.lbXMajStep, "lbXMajStep");
            this.lbXMajStep.Name = "lbXMajStep";
            // 
            // lbUnit1
            // 
            resources.ApplyResources(this.lbUnit1, "lbUnit1");
            this.lbUnit1.Name = "lbUnit1";
            // 
            // lbMill
            // 
            resources.ApplyResources(this.lbMill, "lbMill");
            this.lbMill.Name = "lbMill";
            // 
            // lblUnitX
            // 
            resources.ApplyResources(this.lblUnitX, "lblUnitX");
            this.lblUnitX.Name = "lblUnitX";
            // 
            // tbXUnit
            // 
            resources.ApplyResources(this.tbXUnit, "tbXUnit");
            this.tbXUnit.Name = "tbXUnit";
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.numYMax);
            this.groupBox4.Controls.Add(this.numYMin);
            this.groupBox4.Controls.Add(this.checkYGrid);
            this.groupBox4.Controls.Add(this.lbYTickDec);
            this.groupBox4.Controls.Add(this.numYMinTick);
            this.groupBox4.Controls.Add(this.numYMajDec);
            this.groupBox4.Controls.Add(this.numYMajTick);
            this.groupBox4.Controls.Add(this.checkYMinTick);
            this.groupBox4.Controls.Add(this.checkYFlip);
            this.groupBox4.Controls.Add(this.label17);
            this.groupBox4.Controls.Add(this.tbYName);
            this.groupBox4.Controls.Add(this.lbYUnit4);
            this.groupBox4.Controls.Add(this.lbYUnit3);
            this.groupBox4.Controls.Add(this.lbYMajStep);
            this.groupBox4.Controls.Add(this.lbYUnit1);
            this.groupBox4.Controls.Add(this.label23);
            this.groupBox4.Controls.Add(this.label24);
            this.groupBox4.Controls.Add(this.lbYUnit2);
            this.groupBox4.Controls.Add(this.tbYUnit);
            this.groupBox4.Controls.Add(this.label26);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // numYMax
            // 
            resources.ApplyResources(this.numYMax, "numYMax");
            this.numYMax.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
            this.numYMax.Minimum = new decimal(new int[] {
            1410065408,
            2,
            0,
            -2147483648});
            this.numYMax.Name = "numYMax";
            // 
            // numYMin
            // 
            resources.ApplyResources(this.numYMin, "numYMin");
            this.numYMin.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
            this.numYMin.Minimum = new decimal(new int[] {
            1410065408,
            2,
            0,
            -2147483648});
            this.numYMin.Name = "numYMin";
            // 
            // checkYGrid
            // 
            resources.ApplyResources(this.checkYGrid, "checkYGrid");
            this.checkYGrid.Name = "checkYGrid";
            this.checkYGrid.UseVisualStyleBackColor = true;
            // 
            // lbYTickDec
            // 
            resources.ApplyResources(this.lbYTickDec, "lbYTickDec");
            this.lbYTickDec.Name = "lbYTickDec";
            // 
            // numYMinTick
            // 
            resources.ApplyResources(this.numYMinTick, "numYMinTick");
            this.numYMinTick.Maximum = new decimal(new int[] {
            -402653184,
            -1613725636,
            54210108,
            0});
            this.numYMinTick.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            983040});
            this.numYMinTick.Name = "numYMinTick";
            this.numYMinTick.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.CSharp;
            this.numYMinTick.Value = new decimal(new int[] {
            1,
            0,
            0,
            983040});
            // 
            // numYMajDec
            // 
            resources.ApplyResources(this.numYMajDec, "numYMajDec");
            this.numYMajDec.Maximum = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.numYMajDec.Name = "numYMajDec";
            // 
            // numYMajTick
            // 
            resources.ApplyResources(this.numYMajTick, "numYMajTick");
            this.numYMajTick.Maximum = new decimal(new int[] {
            -402653184,
            -1613725636,
            54210108,
            0});
            this.numYMajTick.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            983040});
            this.numYMajTick.Name = "numYMajTick";
            this.numYMajTick.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.CSharp;
            this.numYMajTick.Value = new decimal(new int[] {
            1,
            0,
            0,
            983040});
            // 
            // checkYMinTick
            // 
            resources.ApplyResources(this.checkYMinTick, "checkYMinTick");
            this.checkYMinTick.Name = "checkYMinTick";
            this.checkYMinTick.UseVisualStyleBackColor = true;
            this.checkYMinTick.CheckedChanged += new System.EventHandler(this.checkMinTick_CheckedChanged);
            // 
            // checkYFlip
            // 
            resources.ApplyResources(this.checkYFlip, "checkYFlip");
            this.checkYFlip.Name = "checkYFlip";
            this.checkYFlip.UseVisualStyleBackColor = true;
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // tbYName
            // 
            resources.ApplyResources(this.tbYName, "tbYName");
            this.tbYName.Name = "tbYName";
            // 
            // lbYUnit4
            // 
            resources.ApplyResources(this.lbYUnit4, "lbYUnit4");
            this.lbYUnit4.Name = "lbYUnit4";
            // 
            // lbYUnit3
            // 
            resources.ApplyResources(this.lbYUnit3, "lbYUnit3");
            this.lbYUnit3.Name = "lbYUnit3";
            // 
            // lbYMajStep
            // 
            resources.ApplyResources(this.lbYMajStep, "lbYMajStep");
            this.lbYMajStep.Name = "lbYMajStep";
            // 
            // lbYUnit1
            // 
            resources.ApplyResources(this.lbYUnit1, "lbYUnit1");
            this.lbYUnit1.Name = "lbYUnit1";
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // lbYUnit2
            // 
            resources.ApplyResources(this.lbYUnit2, "lbYUnit2");
            this.lbYUnit2.Name = "lbYUnit2";
            // 
            // tbYUnit
            // 
            resources.ApplyResources(this.tbYUnit, "tbYUnit");
            this.tbYUnit.Name = "tbYUnit";
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // ControlAxes
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Name = "ControlAxes";
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numXMajDec)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numXMinTick)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numXMajTick)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBandWidth)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numYMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYMinTick)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYMajDec)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numYMajTick)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox checkXMinTick;
        private System.Windows.Forms.CheckBox checkXZeroCenter;
        private System.Windows.Forms.CheckBox checkXFlip;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox tbXName;
        private System.Windows.Forms.Label lbUnit4;
        private System.Windows.Forms.Label lbUnit3;
        private System.Windows.Forms.Label lbXMajStep;
        private System.Windows.Forms.Label lbUnit1;
        private System.Windows.Forms.Label lbMill;
        private System.Windows.Forms.Label lblUnitX;
        private System.Windows.Forms.TextBox tbXUnit;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox checkYMinTick;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox tbYName;
        private System.Windows.Forms.Label lbYUnit4;
        private System.Windows.Forms.Label lbYUnit3;
        private System.Windows.Forms.Label lbYMajStep;
        private System.Windows.Forms.Label lbYUnit1;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label lbYUnit2;
        private System.Windows.Forms.TextBox tbYUnit;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.CheckBox checkYFlip;
        private qualelia.View.Utility.FormattedNumericUpDown numXMinTick;
        private qualelia.View.Utility.FormattedNumericUpDown numXMajTick;
        private qualelia.View.Utility.FormattedNumericUpDown numBandWidth;
        private qualelia.View.Utility.FormattedNumericUpDown numYMinTick;
        private qualelia.View.Utility.FormattedNumericUpDown numYMajTick;
        private System.Windows.Forms.Label lbXTickDec;
        private System.Windows.Forms.NumericUpDown numXMajDec;
        private System.Windows.Forms.Label lbYTickDec;
        private System.Windows.Forms.NumericUpDown numYMajDec;
        private System.Windows.Forms.RadioButton radioRelative;
        private System.Windows.Forms.RadioButton radioAbsolute;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkXGrid;
        private System.Windows.Forms.CheckBox checkYGrid;
        private System.Windows.Forms.NumericUpDown numYMax;
        private System.Windows.Forms.NumericUpDown numYMin;
    }
}
