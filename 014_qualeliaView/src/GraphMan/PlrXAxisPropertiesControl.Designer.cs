#pragma warning disable 1591

namespace qualelia.View.GraphMan
{
    partial class PlrXAxisPropertiesControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(qualelia.View.GraphMan.PlrXAxisPropertiesControl));
            this.label2 = new System.Windows.Forms.Label();
            this.tbTimeRangeTemp = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.rbTimeAxis = new System.Windows.Forms.RadioButton();
            this.rbLengthAxis = new System.Windows.Forms.RadioButton();
            this.pnlTimeAxis = new System.Windows.Forms.Panel();
            this.rbTimeFixed = new System.Windows.Forms.RadioButton();
            this.rbTimeScrolling = new System.Windows.Forms.RadioButton();
            this.cbPauseSignalTemp = new System.Windows.Forms.ComboBox();
            this.ckPauseSignal = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.spLengthRes = new qualelia.View.Utility.FormattedNumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.spLengthDiff = new System.Windows.Forms.NumericUpDown();
            this.rbLengthFixedScroll = new System.Windows.Forms.RadioButton();
            this.rbLengthFixedIncrease = new System.Windows.Forms.RadioButton();
            this.rbLengthFixedClear = new System.Windows.Forms.RadioButton();
            this.rbLengthScrolling = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.lbLength2 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cbLengthSignalTemp = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tbLengthUnit = new System.Windows.Forms.TextBox();
            this.lbLength = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tbLengthRangeTemp = new System.Windows.Forms.TextBox();
            this.lbLength3 = new System.Windows.Forms.Label();
            this.pnlTimeAxis.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spLengthRes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spLengthDiff)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbTimeRangeTemp
            // 
            resources.ApplyResources(this.tbTimeRangeTemp, "tbTimeRangeTemp");
            this.tbTimeRangeTemp.Name = "tbTimeRangeTemp";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // rbTimeAxis
            // 
            resources.ApplyResources(this.rbTimeAxis, "rbTimeAxis");
            this.rbTimeAxis.Name = "rbTimeAxis";
            this.rbTimeAxis.TabStop = true;
            this.rbTimeAxis.UseVisualStyleBackColor = true;
            // 
            // rbLengthAxis
            // 
            resources.ApplyResources(this.rbLengthAxis, "rbLengthAxis");
            this.rbLengthAxis.Name = "rbLengthAxis";
            this.rbLengthAxis.TabStop = true;
            this.rbLengthAxis.UseVisualStyleBackColor = true;
            // 
            // pnlTimeAxis
            // 
            this.pnlTimeAxis.Controls.Add(this.rbTimeFixed);
            this.pnlTimeAxis.Controls.Add(this.rbTimeScrolling);
            this.pnlTimeAxis.Controls.Add(this.cbPauseSignalTemp);
            this.pnlTimeAxis.Controls.Add(this.ckPauseSignal);
            this.pnlTimeAxis.Controls.Add(this.label6);
            this.pnlTimeAxis.Controls.Add(this.label1);
            this.pnlTimeAxis.Controls.Add(this.tbTimeRangeTemp);
            this.pnlTimeAxis.Controls.Add(this.label2);
            resources.ApplyResources(this.pnlTimeAxis, "pnlTimeAxis");
            this.pnlTimeAxis.Name = "pnlTimeAxis";
            // 
            // rbTimeFixed
            // 
            resources.ApplyResources(this.rbTimeFixed, "rbTimeFixed");
            this.rbTimeFixed.Name = "rbTimeFixed";
            this.rbTimeFixed.TabStop = true;
            this.rbTimeFixed.UseVisualStyleBackColor = true;
            // 
            // rbTimeScrolling
            // 
            resources.ApplyResources(this.rbTimeScrolling, "rbTimeScrolling");
            this.rbTimeScrolling.Name = "rbTimeScrolling";
            this.rbTimeScrolling.TabStop = true;
            this.rbTimeScrolling.UseVisualStyleBackColor = true;
            // 
            // cbPauseSignalTemp
            // 
            this.cbPauseSignalTemp.FormattingEnabled = true;
            resources.ApplyResources(this.cbPauseSignalTemp, "cbPauseSignalTemp");
            this.cbPauseSignalTemp.Name = "cbPauseSignalTemp";
            // 
            // ckPauseSignal
            // 
            resources.ApplyResources(this.ckPauseSignal, "ckPauseSignal");
            this.ckPauseSignal.Name = "ckPauseSignal";
            this.ckPauseSignal.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lbLength3);
            this.panel1.Controls.Add(this.spLengthRes);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.spLengthDiff);
            this.panel1.Controls.Add(this.rbLengthFixedScroll);
            this.panel1.Controls.Add(this.rbLengthFixedIncrease);
            this.panel1.Controls.Add(this.rbLengthFixedClear);
            this.panel1.Controls.Add(this.rbLengthScrolling);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.lbLength2);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.cbLengthSignalTemp);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.tbLengthUnit);
            this.panel1.Controls.Add(this.lbLength);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.tbLengthRangeTemp);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // spLengthRes
            // 
            resources.ApplyResources(this.spLengthRes, "spLengthRes");
            this.spLengthRes.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.spLengthRes.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.spLengthRes.Name = "spLengthRes";
            this.spLengthRes.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.Engineering;
            this.spLengthRes.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // spLengthDiff
            // 
            resources.ApplyResources(this.spLengthDiff, "spLengthDiff");
            this.spLengthDiff.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.spLengthDiff.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spLengthDiff.Name = "spLengthDiff";
            this.spLengthDiff.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // rbLengthFixedScroll
            // 
            resources.ApplyResources(this.rbLengthFixedScroll, "rbLengthFixedScroll");
            this.rbLengthFixedScroll.Name = "rbLengthFixedScroll";
            this.rbLengthFixedScroll.TabStop = true;
            this.rbLengthFixedScroll.UseVisualStyleBackColor = true;
            // 
            // rbLengthFixedIncrease
            // 
            resources.ApplyResources(this.rbLengthFixedIncrease, "rbLengthFixedIncrease");
            this.rbLengthFixedIncrease.Name = "rbLengthFixedIncrease";
            this.rbLengthFixedIncrease.TabStop = true;
            this.rbLengthFixedIncrease.UseVisualStyleBackColor = true;
            // 
            // rbLengthFixedClear
            // 
            resources.ApplyResources(this.rbLengthFixedClear, "rbLengthFixedClear");
            this.rbLengthFixedClear.Name = "rbLengthFixedClear";
            this.rbLengthFixedClear.TabStop = true;
            this.rbLengthFixedClear.UseVisualStyleBackColor = true;
            // 
            // rbLengthScrolling
            // 
            resources.ApplyResources(this.rbLengthScrolling, "rbLengthScrolling");
            this.rbLengthScrolling.Name = "rbLengthScrolling";
            this.rbLengthScrolling.TabStop = true;
            this.rbLengthScrolling.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // lbLength2
            // 
            resources.ApplyResources(this.lbLength2, "lbLength2");
            this.lbLength2.Name = "lbLength2";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cbLengthSignalTemp
            // 
            this.cbLengthSignalTemp.FormattingEnabled = true;
            resources.ApplyResources(this.cbLengthSignalTemp, "cbLengthSignalTemp");
            this.cbLengthSignalTemp.Name = "cbLengthSignalTemp";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // tbLengthUnit
            // 
            resources.ApplyResources(this.tbLengthUnit, "tbLengthUnit");
            this.tbLengthUnit.Name = "tbLengthUnit";
            // 
            // lbLength
            // 
            resources.ApplyResources(this.lbLength, "lbLength");
            this.lbLength.Name = "lbLength";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tbLengthRangeTemp
            // 
            resources.ApplyResources(this.tbLengthRangeTemp, "tbLengthRangeTemp");
            this.tbLengthRangeTemp.Name = "tbLengthRangeTemp";
            // 
            // lbLength3
            // 
            resources.ApplyResources(this.lbLength3, "lbLength3");
            this.lbLength3.Name = "lbLength3";
            // 
            // PlrXAxisPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlTimeAxis);
            this.Controls.Add(this.rbLengthAxis);
            this.Controls.Add(this.rbTimeAxis);
            this.Name = "PlrXAxisPropertiesControl";
            this.pnlTimeAxis.ResumeLayout(false);
            this.pnlTimeAxis.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spLengthRes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spLengthDiff)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbTimeRangeTemp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rbTimeAxis;
        private System.Windows.Forms.RadioButton rbLengthAxis;
        private System.Windows.Forms.Panel pnlTimeAxis;
        private System.Windows.Forms.CheckBox ckPauseSignal;
        private System.Windows.Forms.ComboBox cbPauseSignalTemp;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbLengthRangeTemp;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tbLengthUnit;
        private System.Windows.Forms.Label lbLength;
        private System.Windows.Forms.ComboBox cbLengthSignalTemp;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton rbTimeFixed;
        private System.Windows.Forms.RadioButton rbTimeScrolling;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown spLengthDiff;
        private System.Windows.Forms.Label lbLength2;
        private System.Windows.Forms.RadioButton rbLengthFixedIncrease;
        private System.Windows.Forms.RadioButton rbLengthFixedClear;
        private System.Windows.Forms.RadioButton rbLengthScrolling;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.RadioButton rbLengthFixedScroll;
        private qualelia.View.Utility.FormattedNumericUpDown spLengthRes;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lbLength3;
    }
}

#pragma warning restore 1591
