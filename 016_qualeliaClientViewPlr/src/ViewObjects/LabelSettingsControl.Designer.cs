namespace qualelia.Client.View.Plr.ViewObjects
{
    partial class LabelSettingsControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelSettingsControl));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbTextAlign = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.spUpdateTime = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.tbFont = new System.Windows.Forms.TextBox();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.label6 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.gbDatasource = new System.Windows.Forms.GroupBox();
            this.tbDynamic = new System.Windows.Forms.TextBox();
            this.tbStaticText = new System.Windows.Forms.TextBox();
            this.rbDynamic = new System.Windows.Forms.RadioButton();
            this.rbStatic = new System.Windows.Forms.RadioButton();
            this.gbFormat = new System.Windows.Forms.GroupBox();
            this.numberFormatterControl = new qualelia.View.Utility.NumberFormatterControl();
            this.btBackground = new qualelia.View.Utility.ButtonColorEdit();
            this.btForeground = new qualelia.View.Utility.ButtonColorEdit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spUpdateTime)).BeginInit();
            this.gbDatasource.SuspendLayout();
            this.gbFormat.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbTextAlign);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.spUpdateTime);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.tbFont);
            this.groupBox1.Controls.Add(this.btBackground);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.btForeground);
            this.groupBox1.Controls.Add(this.label22);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbTextAlign
            // 
            resources.ApplyResources(this.tbTextAlign, "tbTextAlign");
            this.tbTextAlign.Name = "tbTextAlign";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // spUpdateTime
            // 
            this.spUpdateTime.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            resources.ApplyResources(this.spUpdateTime, "spUpdateTime");
            this.spUpdateTime.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.spUpdateTime.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.spUpdateTime.Name = "spUpdateTime";
            this.spUpdateTime.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tbFont
            // 
            resources.ApplyResources(this.tbFont, "tbFont");
            this.tbFont.Name = "tbFont";
            // 
            // colorDialog1
            // 
            this.colorDialog1.FullOpen = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // gbDatasource
            // 
            this.gbDatasource.Controls.Add(this.tbDynamic);
            this.gbDatasource.Controls.Add(this.tbStaticText);
            this.gbDatasource.Controls.Add(this.rbDynamic);
            this.gbDatasource.Controls.Add(this.rbStatic);
            resources.ApplyResources(this.gbDatasource, "gbDatasource");
            this.gbDatasource.Name = "gbDatasource";
            this.gbDatasource.TabStop = false;
            // 
            // tbDynamic
            // 
            resources.ApplyResources(this.tbDynamic, "tbDynamic");
            this.tbDynamic.Name = "tbDynamic";
            // 
            // tbStaticText
            // 
            resources.ApplyResources(this.tbStaticText, "tbStaticText");
            this.tbStaticText.Name = "tbStaticText";
            // 
            // rbDynamic
            // 
            resources.ApplyResources(this.rbDynamic, "rbDynamic");
            this.rbDynamic.Name = "rbDynamic";
            this.rbDynamic.TabStop = true;
            this.rbDynamic.UseVisualStyleBackColor = true;
            // 
            // rbStatic
            // 
            resources.ApplyResources(this.rbStatic, "rbStatic");
            this.rbStatic.Name = "rbStatic";
            this.rbStatic.TabStop = true;
            this.rbStatic.UseVisualStyleBackColor = true;
            // 
            // gbFormat
            // 
            this.gbFormat.Controls.Add(this.numberFormatterControl);
            resources.ApplyResources(this.gbFormat, "gbFormat");
            this.gbFormat.Name = "gbFormat";
            this.gbFormat.TabStop = false;
            // 
            // numberFormatterControl
            // 
            resources.ApplyResources(this.numberFormatterControl, "numberFormatterControl");
            this.numberFormatterControl.Formatter = null;
            this.numberFormatterControl.Name = "numberFormatterControl";
            // 
            // btBackground
            // 
            this.btBackground.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btBackground, "btBackground");
            this.btBackground.Name = "btBackground";
            this.btBackground.SelectedColor = System.Drawing.Color.White;
            this.btBackground.UseVisualStyleBackColor = true;
            // 
            // btForeground
            // 
            this.btForeground.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btForeground, "btForeground");
            this.btForeground.Name = "btForeground";
            this.btForeground.SelectedColor = System.Drawing.Color.White;
            this.btForeground.UseVisualStyleBackColor = true;
            // 
            // LabelSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbFormat);
            this.Controls.Add(this.gbDatasource);
            this.Controls.Add(this.groupBox1);
            this.Name = "LabelSettingsControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spUpdateTime)).EndInit();
            this.gbDatasource.ResumeLayout(false);
            this.gbDatasource.PerformLayout();
            this.gbFormat.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox gbDatasource;
        private System.Windows.Forms.RadioButton rbDynamic;
        private System.Windows.Forms.RadioButton rbStatic;
        private System.Windows.Forms.TextBox tbDynamic;
        private System.Windows.Forms.TextBox tbStaticText;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown spUpdateTime;
        private qualelia.View.Utility.ButtonColorEdit btBackground;
        private System.Windows.Forms.Label label6;
        private qualelia.View.Utility.ButtonColorEdit btForeground;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox tbFont;
        private System.Windows.Forms.TextBox tbTextAlign;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.GroupBox gbFormat;
        private qualelia.View.Utility.NumberFormatterControl numberFormatterControl;
    }
}
