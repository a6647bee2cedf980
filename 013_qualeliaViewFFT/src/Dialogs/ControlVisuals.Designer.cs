namespace qualelia.View.FFT.Dialogs {
    partial class ControlVisuals {

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(ControlVisuals));
            this.gbLayout = new System.Windows.Forms.GroupBox();
            this.checkFlipBase = new System.Windows.Forms.CheckBox();
            this.checkFlipValue = new System.Windows.Forms.CheckBox();
            this.comboAlign = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkLegend = new System.Windows.Forms.CheckBox();
            this.checkGridlines = new System.Windows.Forms.CheckBox();
            this.checkToolbar = new System.Windows.Forms.CheckBox();
            this.gbAppearance = new System.Windows.Forms.GroupBox();
            this.btnColorMarkers = new qualelia.View.Utility.ButtonColorEdit();
            this.label6 = new System.Windows.Forms.Label();
            this.tbFontLabel = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tbFontLegend = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tbFontAxes = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.lblSignalColors = new System.Windows.Forms.Label();
            this.btnColorFore = new qualelia.View.Utility.ButtonColorEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.btnColorGrid = new qualelia.View.Utility.ButtonColorEdit();
            this.label4 = new System.Windows.Forms.Label();
            this.btnColorChart = new qualelia.View.Utility.ButtonColorEdit();
            this.label3 = new System.Windows.Forms.Label();
            this.btnColorBack = new qualelia.View.Utility.ButtonColorEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.gbMisc = new System.Windows.Forms.GroupBox();
            this.gbLayout.SuspendLayout();
            this.gbAppearance.SuspendLayout();
            this.gbMisc.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbLayout
            // 
            resources.ApplyResources(this.gbLayout, "gbLayout");
            this.gbLayout.Controls.Add(this.checkFlipBase);
            this.gbLayout.Controls.Add(this.checkFlipValue);
            this.gbLayout.Controls.Add(this.comboAlign);
            this.gbLayout.Controls.Add(this.label1);
            this.gbLayout.Name = "gbLayout";
            this.gbLayout.TabStop = false;
            // 
            // checkFlipBase
            // 
            resources.ApplyResources(this.checkFlipBase, "checkFlipBase");
            this.checkFlipBase.Name = "checkFlipBase";
            this.checkFlipBase.UseVisualStyleBackColor = true;
            // 
            // checkFlipValue
            // 
            resources.ApplyResources(this.checkFlipValue, "checkFlipValue");
            this.checkFlipValue.Name = "checkFlipValue";
            this.checkFlipValue.UseVisualStyleBackColor = true;
            // 
            // comboAlign
            // 
            this.comboAlign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboAlign.FormattingEnabled = true;
            this.comboAlign.Items.AddRange(new object[] {
            resources.GetString("comboAlign.Items"),
            resources.GetString("comboAlign.Items1")});
            resources.ApplyResources(this.comboAlign, "comboAlign");
            this.comboAlign.Name = "comboAlign";
            this.comboAlign.SelectedIndexChanged += new System.EventHandler(this.comboAlign_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkLegend
            // 
            resources.ApplyResources(this.checkLegend, "checkLegend");
            this.checkLegend.Name = "checkLegend";
            this.checkLegend.UseVisualStyleBackColor = true;
            // 
            // checkGridlines
            // 
            resources.ApplyResources(this.checkGridlines, "checkGridlines");
            this.checkGridlines.Name = "checkGridlines";
            this.checkGridlines.UseVisualStyleBackColor = true;
            // 
            // checkToolbar
            // 
            resources.ApplyResources(this.checkToolbar, "checkToolbar");
            this.checkToolbar.Name = "checkToolbar";
            this.checkToolbar.UseVisualStyleBackColor = true;
            // 
            // gbAppearance
            // 
            resources.ApplyResources(this.gbAppearance, "gbAppearance");
            this.gbAppearance.Controls.Add(this.btnColorMarkers);
            this.gbAppearance.Controls.Add(this.label6);
            this.gbAppearance.Controls.Add(this.tbFontLabel);
            this.gbAppearance.Controls.Add(this.label9);
            this.gbAppearance.Controls.Add(this.tbFontLegend);
            this.gbAppearance.Controls.Add(this.label8);
            this.gbAppearance.Controls.Add(this.tbFontAxes);
            this.gbAppearance.Controls.Add(this.label7);
            this.gbAppearance.Controls.Add(this.lblSignalColors);
            this.gbAppearance.Controls.Add(this.btnColorFore);
            this.gbAppearance.Controls.Add(this.label5);
            this.gbAppearance.Controls.Add(this.btnColorGrid);
            this.gbAppearance.Controls.Add(this.label4);
            this.gbAppearance.Controls.Add(this.btnColorChart);
            this.gbAppearance.Controls.Add(this.label3);
            this.gbAppearance.Controls.Add(this.btnColorBack);
            this.gbAppearance.Controls.Add(this.label2);
            this.gbAppearance.Name = "gbAppearance";
            this.gbAppearance.TabStop = false;
            // 
            // btnColorMarkers
            // 
            this.btnColorMarkers.AllowTransparant = false;
            this.btnColorMarkers.ColorDialog = null;
            resources.ApplyResources(this.btnColorMarkers, "btnColorMarkers");
            this.btnColorMarkers.Name = "btnColorMarkers";
            this.btnColorMarkers.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnColorMarkers.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // tbFontLabel
            // 
            resources.ApplyResources(this.tbFontLabel, "tbFontLabel");
            this.tbFontLabel.Name = "tbFontLabel";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // tbFontLegend
            // 
            resources.ApplyResources(this.tbFontLegend, "tbFontLegend");
            this.tbFontLegend.Name = "tbFontLegend";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // tbFontAxes
            // 
            resources.ApplyResources(this.tbFontAxes, "tbFontAxes");
            this.tbFontAxes.Name = "tbFontAxes";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // lblSignalColors
            // 
            resources.ApplyResources(this.lblSignalColors, "lblSignalColors");
            this.lblSignalColors.Name = "lblSignalColors";
            // 
            // btnColorFore
            // 
            this.btnColorFore.AllowTransparant = false;
            this.btnColorFore.ColorDialog = null;
            resources.ApplyResources(this.btnColorFore, "btnColorFore");
            this.btnColorFore.Name = "btnColorFore";
            this.btnColorFore.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnColorFore.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // btnColorGrid
            // 
            this.btnColorGrid.AllowTransparant = false;
            this.btnColorGrid.ColorDialog = null;
            resources.ApplyResources(this.btnColorGrid, "btnColorGrid");
            this.btnColorGrid.Name = "btnColorGrid";
            this.btnColorGrid.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnColorGrid.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // btnColorChart
            // 
            this.btnColorChart.AllowTransparant = false;
            this.btnColorChart.ColorDialog = null;
            resources.ApplyResources(this.btnColorChart, "btnColorChart");
            this.btnColorChart.Name = "btnColorChart";
            this.btnColorChart.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnColorChart.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // btnColorBack
            // 
            this.btnColorBack.AllowTransparant = false;
            this.btnColorBack.ColorDialog = null;
            resources.ApplyResources(this.btnColorBack, "btnColorBack");
            this.btnColorBack.Name = "btnColorBack";
            this.btnColorBack.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnColorBack.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // gbMisc
            // 
            resources.ApplyResources(this.gbMisc, "gbMisc");
            this.gbMisc.Controls.Add(this.checkLegend);
            this.gbMisc.Controls.Add(this.checkToolbar);
            this.gbMisc.Controls.Add(this.checkGridlines);
            this.gbMisc.Name = "gbMisc";
            this.gbMisc.TabStop = false;
            // 
            // ControlVisuals
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbMisc);
            this.Controls.Add(this.gbLayout);
            this.Controls.Add(this.gbAppearance);
            this.Name = "ControlVisuals";
            this.gbLayout.ResumeLayout(false);
            this.gbLayout.PerformLayout();
            this.gbAppearance.ResumeLayout(false);
            this.gbAppearance.PerformLayout();
            this.gbMisc.ResumeLayout(false);
            this.gbMisc.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbLayout;
        private System.Windows.Forms.CheckBox checkLegend;
        private System.Windows.Forms.CheckBox checkGridlines;
        private System.Windows.Forms.CheckBox checkToolbar;
        private System.Windows.Forms.CheckBox checkFlipBase;
        private System.Windows.Forms.CheckBox checkFlipValue;
        private System.Windows.Forms.ComboBox comboAlign;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox gbAppearance;
        private qualelia.View.Utility.ButtonColorEdit btnColorMarkers;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbFontLabel;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox tbFontLegend;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox tbFontAxes;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label lblSignalColors;
        private qualelia.View.Utility.ButtonColorEdit btnColorFore;
        private System.Windows.Forms.Label label5;
        private qualelia.View.Utility.ButtonColorEdit btnColorGrid;
        private System.Windows.Forms.Label label4;
        private qualelia.View.Utility.ButtonColorEdit btnColorChart;
        private System.Windows.Forms.Label label3;
        private qualelia.View.Utility.ButtonColorEdit btnColorBack;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox gbMisc;

    }
}
