namespace qualelia.Client.View.Plr.ViewObjects
{
    partial class TextInputSettingsControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextInputSettingsControl));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ckHideButton = new System.Windows.Forms.CheckBox();
            this.btOpenImage = new System.Windows.Forms.Button();
            this.btClearImage = new System.Windows.Forms.Button();
            this.pbButtonImage = new System.Windows.Forms.PictureBox();
            this.tbButtonTextImageRel = new System.Windows.Forms.TextBox();
            this.tbButtonText = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.tbButtonImageAlign = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbButtonTextAlign = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbButtonFont = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbIoMode = new System.Windows.Forms.RadioButton();
            this.rbInputOnly = new System.Windows.Forms.RadioButton();
            this.label13 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.btTextColor = new qualelia.View.Utility.ButtonColorEdit();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.btTextBackColor = new qualelia.View.Utility.ButtonColorEdit();
            this.label10 = new System.Windows.Forms.Label();
            this.tbTextAlign = new System.Windows.Forms.TextBox();
            this.tbTextFont = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.numberFormatterControl = new qualelia.View.Utility.NumberFormatterControl();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cbTriggerSignalDummy = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cbDestSignalDummy = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.fdButtonImage = new System.Windows.Forms.OpenFileDialog();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbButtonImage)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.ckHideButton);
            this.groupBox1.Controls.Add(this.btOpenImage);
            this.groupBox1.Controls.Add(this.btClearImage);
            this.groupBox1.Controls.Add(this.pbButtonImage);
            this.groupBox1.Controls.Add(this.tbButtonTextImageRel);
            this.groupBox1.Controls.Add(this.tbButtonText);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.tbButtonImageAlign);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbButtonTextAlign);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.tbButtonFont);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // ckHideButton
            // 
            resources.ApplyResources(this.ckHideButton, "ckHideButton");
            this.ckHideButton.Name = "ckHideButton";
            this.ckHideButton.UseVisualStyleBackColor = true;
            // 
            // btOpenImage
            // 
            this.btOpenImage.Image = global::qualelia.Client.View.Plr.Properties.Resources.FileOpen;
            resources.ApplyResources(this.btOpenImage, "btOpenImage");
            this.btOpenImage.Name = "btOpenImage";
            this.btOpenImage.UseVisualStyleBackColor = true;
            this.btOpenImage.Click += new System.EventHandler(this.pbButtonImage_Click);
            // 
            // btClearImage
            // 
            this.btClearImage.Image = global::qualelia.Client.View.Plr.Properties.Resources.Delete;
            resources.ApplyResources(this.btClearImage, "btClearImage");
            this.btClearImage.Name = "btClearImage";
            this.btClearImage.UseVisualStyleBackColor = true;
            this.btClearImage.Click += new System.EventHandler(this.btClearImage_Click);
            // 
            // pbButtonImage
            // 
            this.pbButtonImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pbButtonImage, "pbButtonImage");
            this.pbButtonImage.Name = "pbButtonImage";
            this.pbButtonImage.TabStop = false;
            this.pbButtonImage.Click += new System.EventHandler(this.pbButtonImage_Click);
            // 
            // tbButtonTextImageRel
            // 
            resources.ApplyResources(this.tbButtonTextImageRel, "tbButtonTextImageRel");
            this.tbButtonTextImageRel.Name = "tbButtonTextImageRel";
            // 
            // tbButtonText
            // 
            resources.ApplyResources(this.tbButtonText, "tbButtonText");
            this.tbButtonText.Name = "tbButtonText";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // tbButtonImageAlign
            // 
            resources.ApplyResources(this.tbButtonImageAlign, "tbButtonImageAlign");
            this.tbButtonImageAlign.Name = "tbButtonImageAlign";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbButtonTextAlign
            // 
            resources.ApplyResources(this.tbButtonTextAlign, "tbButtonTextAlign");
            this.tbButtonTextAlign.Name = "tbButtonTextAlign";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // tbButtonFont
            // 
            resources.ApplyResources(this.tbButtonFont, "tbButtonFont");
            this.tbButtonFont.Name = "tbButtonFont";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.rbIoMode);
            this.groupBox2.Controls.Add(this.rbInputOnly);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.btTextColor);
            this.groupBox2.Controls.Add(this.btTextBackColor);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.tbTextAlign);
            this.groupBox2.Controls.Add(this.tbTextFont);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.numberFormatterControl);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // rbIoMode
            // 
            resources.ApplyResources(this.rbIoMode, "rbIoMode");
            this.rbIoMode.Name = "rbIoMode";
            this.rbIoMode.TabStop = true;
            this.rbIoMode.UseVisualStyleBackColor = true;
            this.rbIoMode.CheckedChanged += new System.EventHandler(this.rbIoMode_CheckedChanged);
            // 
            // rbInputOnly
            // 
            resources.ApplyResources(this.rbInputOnly, "rbInputOnly");
            this.rbInputOnly.Name = "rbInputOnly";
            this.rbInputOnly.TabStop = true;
            this.rbInputOnly.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // btTextColor
            // 
            this.btTextColor.AllowTransparant = false;
            this.btTextColor.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btTextColor, "btTextColor");
            this.btTextColor.Name = "btTextColor";
            this.btTextColor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btTextColor.UseVisualStyleBackColor = true;
            // 
            // colorDialog1
            // 
            this.colorDialog1.FullOpen = true;
            // 
            // btTextBackColor
            // 
            this.btTextBackColor.AllowTransparant = false;
            this.btTextBackColor.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btTextBackColor, "btTextBackColor");
            this.btTextBackColor.Name = "btTextBackColor";
            this.btTextBackColor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btTextBackColor.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // tbTextAlign
            // 
            resources.ApplyResources(this.tbTextAlign, "tbTextAlign");
            this.tbTextAlign.Name = "tbTextAlign";
            // 
            // tbTextFont
            // 
            resources.ApplyResources(this.tbTextFont, "tbTextFont");
            this.tbTextFont.Name = "tbTextFont";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // numberFormatterControl
            // 
            resources.ApplyResources(this.numberFormatterControl, "numberFormatterControl");
            this.numberFormatterControl.Formatter = null;
            this.numberFormatterControl.Name = "numberFormatterControl";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.cbTriggerSignalDummy);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Controls.Add(this.cbDestSignalDummy);
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // cbTriggerSignalDummy
            // 
            this.cbTriggerSignalDummy.FormattingEnabled = true;
            resources.ApplyResources(this.cbTriggerSignalDummy, "cbTriggerSignalDummy");
            this.cbTriggerSignalDummy.Name = "cbTriggerSignalDummy";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // cbDestSignalDummy
            // 
            this.cbDestSignalDummy.FormattingEnabled = true;
            resources.ApplyResources(this.cbDestSignalDummy, "cbDestSignalDummy");
            this.cbDestSignalDummy.Name = "cbDestSignalDummy";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // TextInputSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "TextInputSettingsControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbButtonImage)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox ckHideButton;
        private System.Windows.Forms.Button btOpenImage;
        private System.Windows.Forms.Button btClearImage;
        private System.Windows.Forms.PictureBox pbButtonImage;
        private System.Windows.Forms.TextBox tbButtonTextImageRel;
        private System.Windows.Forms.TextBox tbButtonText;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tbButtonImageAlign;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbButtonTextAlign;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbButtonFont;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox tbTextAlign;
        private System.Windows.Forms.TextBox tbTextFont;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private qualelia.View.Utility.ButtonColorEdit btTextColor;
        private qualelia.View.Utility.ButtonColorEdit btTextBackColor;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox cbDestSignalDummy;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox cbTriggerSignalDummy;
        private System.Windows.Forms.OpenFileDialog fdButtonImage;
		private System.Windows.Forms.RadioButton rbIoMode;
		private System.Windows.Forms.RadioButton rbInputOnly;
        private System.Windows.Forms.Label label13;
        private qualelia.View.Utility.NumberFormatterControl numberFormatterControl;
        private System.Windows.Forms.ColorDialog colorDialog1;
    }
}
