using System;
using System.Collections.Generic;
using System.Text;

namespace qualelia.Views.Gauges
{
    partial class PanelControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelControl));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPanel = new System.Windows.Forms.TabPage();
            this.gbOptions = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.udUpdateTime = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.comboStyle = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.gbBackground = new System.Windows.Forms.GroupBox();
            this.btnPrintColor = new qualelia.View.Utility.ButtonColorEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.btnColor = new qualelia.View.Utility.ButtonColorEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tabPanel.SuspendLayout();
            this.gbOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udUpdateTime)).BeginInit();
            this.gbBackground.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPanel);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.MinimumSize = new System.Drawing.Size(500, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPanel
            // 
            resources.ApplyResources(this.tabPanel, "tabPanel");
            this.tabPanel.Controls.Add(this.gbOptions);
            this.tabPanel.Controls.Add(this.gbBackground);
            this.tabPanel.Name = "tabPanel";
            this.tabPanel.UseVisualStyleBackColor = true;
            // 
            // gbOptions
            // 
            resources.ApplyResources(this.gbOptions, "gbOptions");
            this.gbOptions.Controls.Add(this.label5);
            this.gbOptions.Controls.Add(this.udUpdateTime);
            this.gbOptions.Controls.Add(this.label4);
            this.gbOptions.Controls.Add(this.comboStyle);
            this.gbOptions.Controls.Add(this.label3);
            this.gbOptions.Name = "gbOptions";
            this.gbOptions.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // udUpdateTime
            // 
            resources.ApplyResources(this.udUpdateTime, "udUpdateTime");
            this.udUpdateTime.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.udUpdateTime.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.udUpdateTime.Name = "udUpdateTime";
            this.udUpdateTime.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.udUpdateTime.ValueChanged += new System.EventHandler(this.udUpdateTime_ValueChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboStyle
            // 
            this.comboStyle.FormattingEnabled = true;
            this.comboStyle.Items.AddRange(new object[] {
            resources.GetString("comboStyle.Items"),
            resources.GetString("comboStyle.Items1"),
            resources.GetString("comboStyle.Items2"),
            resources.GetString("comboStyle.Items3"),
            resources.GetString("comboStyle.Items4"),
            resources.GetString("comboStyle.Items5"),
            resources.GetString("comboStyle.Items6"),
            resources.GetString("comboStyle.Items7"),
            resources.GetString("comboStyle.Items8"),
            resources.GetString("comboStyle.Items9")});
            resources.ApplyResources(this.comboStyle, "comboStyle");
            this.comboStyle.Name = "comboStyle";
            this.comboStyle.SelectedIndexChanged += new System.EventHandler(this.comboStyle_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // gbBackground
            // 
            resources.ApplyResources(this.gbBackground, "gbBackground");
            this.gbBackground.Controls.Add(this.btnPrintColor);
            this.gbBackground.Controls.Add(this.label2);
            this.gbBackground.Controls.Add(this.btnColor);
            this.gbBackground.Controls.Add(this.label1);
            this.gbBackground.Name = "gbBackground";
            this.gbBackground.TabStop = false;
            // 
            // btnPrintColor
            // 
            this.btnPrintColor.AllowTransparant = false;
            this.btnPrintColor.ColorDialog = null;
            resources.ApplyResources(this.btnPrintColor, "btnPrintColor");
            this.btnPrintColor.Name = "btnPrintColor";
            this.btnPrintColor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnPrintColor.UseVisualStyleBackColor = true;
            this.btnPrintColor.Click += new System.EventHandler(this.btnPrintColor_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btnColor
            // 
            this.btnColor.AllowTransparant = false;
            this.btnColor.ColorDialog = null;
            resources.ApplyResources(this.btnColor, "btnColor");
            this.btnColor.Name = "btnColor";
            this.btnColor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnColor.UseVisualStyleBackColor = true;
            this.btnColor.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // PanelControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "PanelControl";
            this.tabControl1.ResumeLayout(false);
            this.tabPanel.ResumeLayout(false);
            this.gbOptions.ResumeLayout(false);
            this.gbOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udUpdateTime)).EndInit();
            this.gbBackground.ResumeLayout(false);
            this.gbBackground.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPanel;
        private System.Windows.Forms.GroupBox gbBackground;
        private System.Windows.Forms.Label label1;
        private View.Utility.ButtonColorEdit btnPrintColor;
        private System.Windows.Forms.Label label2;
        private View.Utility.ButtonColorEdit btnColor;
        private System.Windows.Forms.GroupBox gbOptions;
        private System.Windows.Forms.ComboBox comboStyle;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown udUpdateTime;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
    }
}
