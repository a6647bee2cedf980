using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace qualelia.Views.Gauges
{
    partial class PointersControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.GroupBox gbType;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.Label lblWidth;
        private System.Windows.Forms.Label lblStyle;
        private System.Windows.Forms.NumericUpDown udWidth;
        private System.Windows.Forms.ComboBox comboType;
        private System.Windows.Forms.NumericUpDown udMarkerLength;
        private System.Windows.Forms.Label lblMarkerLength;
        private System.Windows.Forms.GroupBox gbScale;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox comboPlacement;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboScale;
        private System.Windows.Forms.ComboBox comboStyle;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.NumericUpDown udOffset;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.NumericUpDown udBorderWidth;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label11;
        private qualelia.View.Utility.ButtonColorEdit btnBorder;
        private System.Windows.Forms.Label label12;
        private qualelia.View.Utility.ButtonColorEdit btnStop;
        private qualelia.View.Utility.ButtonColorEdit btnStart;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.NumericUpDown udShadow;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.GroupBox gbCap;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox checkOnTop;
        private System.Windows.Forms.NumericUpDown udCapSize;
        private System.Windows.Forms.CheckBox checkReflection;
        private System.Windows.Forms.CheckBox checkVisible;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.TextBox tbSignal;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.ComboBox comboBarStart;
        private System.Windows.Forms.Label lblBarStart;
        private System.Windows.Forms.Label lblBulbOffset;
        private System.Windows.Forms.NumericUpDown udBulbOffset;
        private System.Windows.Forms.Label lblBulbSize;
        private System.Windows.Forms.NumericUpDown udBulbSize;
        private System.Windows.Forms.ComboBox comboGradient;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PointersControl));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.tbSignal = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.gbScale = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.udOffset = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.comboPlacement = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.comboScale = new System.Windows.Forms.ComboBox();
            this.gbType = new System.Windows.Forms.GroupBox();
            this.lblBulbSize = new System.Windows.Forms.Label();
            this.lblBulbOffset = new System.Windows.Forms.Label();
            this.udBulbOffset = new System.Windows.Forms.NumericUpDown();
            this.udBulbSize = new System.Windows.Forms.NumericUpDown();
            this.comboBarStart = new System.Windows.Forms.ComboBox();
            this.lblBarStart = new System.Windows.Forms.Label();
            this.comboStyle = new System.Windows.Forms.ComboBox();
            this.udMarkerLength = new System.Windows.Forms.NumericUpDown();
            this.lblMarkerLength = new System.Windows.Forms.Label();
            this.lblWidth = new System.Windows.Forms.Label();
            this.lblStyle = new System.Windows.Forms.Label();
            this.udWidth = new System.Windows.Forms.NumericUpDown();
            this.comboType = new System.Windows.Forms.ComboBox();
            this.lblType = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.gbCap = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.checkOnTop = new System.Windows.Forms.CheckBox();
            this.udCapSize = new System.Windows.Forms.NumericUpDown();
            this.checkReflection = new System.Windows.Forms.CheckBox();
            this.checkVisible = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.comboGradient = new System.Windows.Forms.ComboBox();
            this.udShadow = new System.Windows.Forms.NumericUpDown();
            this.label14 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.btnStop = new qualelia.View.Utility.ButtonColorEdit();
            this.btnStart = new qualelia.View.Utility.ButtonColorEdit();
            this.label13 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label11 = new System.Windows.Forms.Label();
            this.btnBorder = new qualelia.View.Utility.ButtonColorEdit();
            this.label10 = new System.Windows.Forms.Label();
            this.udBorderWidth = new System.Windows.Forms.NumericUpDown();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.gbScale.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udOffset)).BeginInit();
            this.gbType.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udBulbOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udBulbSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udMarkerLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udWidth)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.gbCap.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udCapSize)).BeginInit();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udShadow)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udBorderWidth)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.groupBox5);
            this.tabPage1.Controls.Add(this.gbScale);
            this.tabPage1.Controls.Add(this.gbType);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.tbSignal);
            this.groupBox5.Controls.Add(this.label15);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // tbSignal
            // 
            resources.ApplyResources(this.tbSignal, "tbSignal");
            this.tbSignal.Name = "tbSignal";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // gbScale
            // 
            resources.ApplyResources(this.gbScale, "gbScale");
            this.gbScale.Controls.Add(this.label8);
            this.gbScale.Controls.Add(this.udOffset);
            this.gbScale.Controls.Add(this.label7);
            this.gbScale.Controls.Add(this.comboPlacement);
            this.gbScale.Controls.Add(this.label6);
            this.gbScale.Controls.Add(this.comboScale);
            this.gbScale.Name = "gbScale";
            this.gbScale.TabStop = false;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // udOffset
            // 
            resources.ApplyResources(this.udOffset, "udOffset");

            this.udOffset.Minimum = new Decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.udOffset.Name = "udOffset";
            this.udOffset.ValueChanged += new System.EventHandler(this.udOffset_ValueChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // comboPlacement
            // 
            this.comboPlacement.FormattingEnabled = true;
            this.comboPlacement.Items.AddRange(new object[] {
            resources.GetString("comboPlacement.Items"),
            resources.GetString("comboPlacement.Items1"),
            resources.GetString("comboPlacement.Items2")});
            resources.ApplyResources(this.comboPlacement, "comboPlacement");
            this.comboPlacement.Name = "comboPlacement";
            this.comboPlacement.SelectedIndexChanged += new System.EventHandler(this.comboPlacement_SelectedIndexChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // comboScale
            // 
            this.comboScale.FormattingEnabled = true;
            resources.ApplyResources(this.comboScale, "comboScale");
            this.comboScale.Name = "comboScale";
            this.comboScale.SelectedIndexChanged += new System.EventHandler(this.comboScale_SelectedIndexChanged);
            // 
            // gbType
            // 
            resources.ApplyResources(this.gbType, "gbType");
            this.gbType.Controls.Add(this.lblBulbSize);
            this.gbType.Controls.Add(this.lblBulbOffset);
            this.gbType.Controls.Add(this.udBulbOffset);
            this.gbType.Controls.Add(this.udBulbSize);
            this.gbType.Controls.Add(this.comboBarStart);
            this.gbType.Controls.Add(this.lblBarStart);
            this.gbType.Controls.Add(this.comboStyle);
            this.gbType.Controls.Add(this.udMarkerLength);
            this.gbType.Controls.Add(this.lblMarkerLength);
            this.gbType.Controls.Add(this.lblWidth);
            this.gbType.Controls.Add(this.lblStyle);
            this.gbType.Controls.Add(this.udWidth);
            this.gbType.Controls.Add(this.comboType);
            this.gbType.Controls.Add(this.lblType);
            this.gbType.Name = "gbType";
            this.gbType.TabStop = false;
            // 
            // lblBulbSize
            // 
            resources.ApplyResources(this.lblBulbSize, "lblBulbSize");
            this.lblBulbSize.Name = "lblBulbSize";
            // 
            // lblBulbOffset
            // 
            resources.ApplyResources(this.lblBulbOffset, "lblBulbOffset");
            this.lblBulbOffset.Name = "lblBulbOffset";
            // 
            // udBulbOffset
            // 
            resources.ApplyResources(this.udBulbOffset, "udBulbOffset");

            this.udBulbOffset.Name = "udBulbOffset";
            this.udBulbOffset.ValueChanged += new System.EventHandler(this.Bulb_ValueChanged);
            // 
            // udBulbSize
            // 
            resources.ApplyResources(this.udBulbSize, "udBulbSize");

            this.udBulbSize.Name = "udBulbSize";
            this.udBulbSize.ValueChanged += new System.EventHandler(this.Bulb_ValueChanged);
            // 
            // comboBarStart
            // 
            resources.ApplyResources(this.comboBarStart, "comboBarStart");
            this.comboBarStart.FormattingEnabled = true;
            this.comboBarStart.Items.AddRange(new object[] {
            resources.GetString("comboBarStart.Items"),
            resources.GetString("comboBarStart.Items1")});
            this.comboBarStart.Name = "comboBarStart";
            this.comboBarStart.SelectedIndexChanged += new System.EventHandler(this.comboBarStart_SelectedIndexChanged);
            // 
            // lblBarStart
            // 
            resources.ApplyResources(this.lblBarStart, "lblBarStart");
            this.lblBarStart.Name = "lblBarStart";
            // 
            // comboStyle
            // 
            this.comboStyle.FormattingEnabled = true;
            resources.ApplyResources(this.comboStyle, "comboStyle");
            this.comboStyle.Name = "comboStyle";
            this.comboStyle.SelectedIndexChanged += new System.EventHandler(this.comboStyle_SelectedIndexChanged);
            // 
            // udMarkerLength
            // 
            resources.ApplyResources(this.udMarkerLength, "udMarkerLength");

            this.udMarkerLength.Name = "udMarkerLength";
            this.udMarkerLength.ValueChanged += new System.EventHandler(this.udMarkerLength_ValueChanged);
            // 
            // lblMarkerLength
            // 
            resources.ApplyResources(this.lblMarkerLength, "lblMarkerLength");
            this.lblMarkerLength.Name = "lblMarkerLength";
            // 
            // lblWidth
            // 
            resources.ApplyResources(this.lblWidth, "lblWidth");
            this.lblWidth.Name = "lblWidth";
            // 
            // lblStyle
            // 
            resources.ApplyResources(this.lblStyle, "lblStyle");
            this.lblStyle.Name = "lblStyle";
            // 
            // udWidth
            // 
            resources.ApplyResources(this.udWidth, "udWidth");
            this.udWidth.Name = "udWidth";
            this.udWidth.ValueChanged += new System.EventHandler(this.udWidth_ValueChanged);
            // 
            // comboType
            // 
            this.comboType.FormattingEnabled = true;
            resources.ApplyResources(this.comboType, "comboType");
            this.comboType.Name = "comboType";
            this.comboType.SelectedIndexChanged += new System.EventHandler(this.comboType_SelectedIndexChanged);
            // 
            // lblType
            // 
            resources.ApplyResources(this.lblType, "lblType");
            this.lblType.Name = "lblType";
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.gbCap);
            this.tabPage2.Controls.Add(this.groupBox4);
            this.tabPage2.Controls.Add(this.groupBox3);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // gbCap
            // 
            resources.ApplyResources(this.gbCap, "gbCap");
            this.gbCap.Controls.Add(this.label4);
            this.gbCap.Controls.Add(this.checkOnTop);
            this.gbCap.Controls.Add(this.udCapSize);
            this.gbCap.Controls.Add(this.checkReflection);
            this.gbCap.Controls.Add(this.checkVisible);
            this.gbCap.Name = "gbCap";
            this.gbCap.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // checkOnTop
            // 
            resources.ApplyResources(this.checkOnTop, "checkOnTop");
            this.checkOnTop.Name = "checkOnTop";
            this.checkOnTop.UseVisualStyleBackColor = true;
            this.checkOnTop.CheckedChanged += new System.EventHandler(this.capCheck_Changed);
            // 
            // udCapSize
            // 
            resources.ApplyResources(this.udCapSize, "udCapSize");

            this.udCapSize.Name = "udCapSize";
            this.udCapSize.ValueChanged += new System.EventHandler(this.udAppearance_ValueChanged);
            // 
            // checkReflection
            // 
            resources.ApplyResources(this.checkReflection, "checkReflection");
            this.checkReflection.Name = "checkReflection";
            this.checkReflection.UseVisualStyleBackColor = true;
            this.checkReflection.CheckedChanged += new System.EventHandler(this.capCheck_Changed);
            // 
            // checkVisible
            // 
            resources.ApplyResources(this.checkVisible, "checkVisible");
            this.checkVisible.Name = "checkVisible";
            this.checkVisible.UseVisualStyleBackColor = true;
            this.checkVisible.CheckedChanged += new System.EventHandler(this.capCheck_Changed);
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.comboGradient);
            this.groupBox4.Controls.Add(this.udShadow);
            this.groupBox4.Controls.Add(this.label14);
            this.groupBox4.Controls.Add(this.label9);
            this.groupBox4.Controls.Add(this.label12);
            this.groupBox4.Controls.Add(this.btnStop);
            this.groupBox4.Controls.Add(this.btnStart);
            this.groupBox4.Controls.Add(this.label13);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // comboGradient
            // 
            this.comboGradient.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboGradient.FormattingEnabled = true;
            this.comboGradient.Items.AddRange(new object[] {
            resources.GetString("comboGradient.Items"),
            resources.GetString("comboGradient.Items1"),
            resources.GetString("comboGradient.Items2"),
            resources.GetString("comboGradient.Items3"),
            resources.GetString("comboGradient.Items4"),
            resources.GetString("comboGradient.Items5"),
            resources.GetString("comboGradient.Items6"),
            resources.GetString("comboGradient.Items7")});
            resources.ApplyResources(this.comboGradient, "comboGradient");
            this.comboGradient.Name = "comboGradient";
            this.comboGradient.SelectedIndexChanged += new System.EventHandler(this.comboGradient_SelectedIndexChanged);
            // 
            // udShadow
            // 
            resources.ApplyResources(this.udShadow, "udShadow");
            this.udShadow.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.udShadow.Minimum = new decimal(new int[] {
            20,
            0,
            0,
            -2147483648});
            this.udShadow.Name = "udShadow";
            this.udShadow.ValueChanged += new System.EventHandler(this.udAppearance_ValueChanged);
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // btnStop
            // 
            this.btnStop.AllowTransparant = false;
            this.btnStop.ColorDialog = null;
            resources.ApplyResources(this.btnStop, "btnStop");
            this.btnStop.Name = "btnStop";
            this.btnStop.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnAppearance_Click);
            // 
            // btnStart
            // 
            this.btnStart.AllowTransparant = false;
            this.btnStart.ColorDialog = null;
            resources.ApplyResources(this.btnStart, "btnStart");
            this.btnStart.Name = "btnStart";
            this.btnStart.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnAppearance_Click);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Controls.Add(this.btnBorder);
            this.groupBox3.Controls.Add(this.label10);
            this.groupBox3.Controls.Add(this.udBorderWidth);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // btnBorder
            // 
            this.btnBorder.AllowTransparant = false;
            this.btnBorder.ColorDialog = null;
            resources.ApplyResources(this.btnBorder, "btnBorder");
            this.btnBorder.Name = "btnBorder";
            this.btnBorder.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btnBorder.UseVisualStyleBackColor = true;
            this.btnBorder.Click += new System.EventHandler(this.btnAppearance_Click);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // udBorderWidth
            // 
            resources.ApplyResources(this.udBorderWidth, "udBorderWidth");
            this.udBorderWidth.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.udBorderWidth.Name = "udBorderWidth";
            this.udBorderWidth.ValueChanged += new System.EventHandler(this.udAppearance_ValueChanged);
            // 
            // PointersControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.MinimumSize = new System.Drawing.Size(500, 0);
            this.Name = "PointersControl";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.gbScale.ResumeLayout(false);
            this.gbScale.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udOffset)).EndInit();
            this.gbType.ResumeLayout(false);
            this.gbType.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udBulbOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udBulbSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udMarkerLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udWidth)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.gbCap.ResumeLayout(false);
            this.gbCap.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udCapSize)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udShadow)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udBorderWidth)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
