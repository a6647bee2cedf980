/*
 * Edits the settings of one spectrum curve and shows the frequency figures that follow from them.
 * The constructor swaps two placeholder text boxes for channel tree combo boxes, adds a window
 * preview and fills the colour list. LoadProperties then copies curveSettings into the controls
 * each time the tab control becomes visible. While the page is open, most handlers write their
 * control's value straight into curveSettings. The handlers for channels, bin count, overlap and
 * length resolution also call Calc to refresh the derived labels. SaveProperties writes every
 * control into curveSettings again and, on the defaults page, then calls SaveToRegistry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using qualelia.FFT.Managed;

using qualelia.View.Utility;

namespace qualelia.View.FFT.Dialogs
{
    /// <summary>
    /// Hidden from the designer toolbox because it can only be built with settings, a curve index
    /// and a host.
    /// </summary>
    [ToolboxItem(false)]
    internal class ControlCurve : UserControl, qualelia.View.Utility.IViewPropertyControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox gbSignals;
        private System.Windows.Forms.TextBox tbAdvance;
        private System.Windows.Forms.Label lblAdvanceSource;
        private System.Windows.Forms.TextBox tbData;
        private System.Windows.Forms.Label lblDataSource;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblAdvanceUnit;
        private qualelia.View.Utility.FormattedNumericUpDown udLengthRes;
        private System.Windows.Forms.GroupBox gbAcquisition;
        private System.Windows.Forms.Label lblDeltaFreq;
        private System.Windows.Forms.Label lblMaxFreq;
        private System.Windows.Forms.Label lblDataRateValue;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox comboBinCount;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label lblDataRate;
        private System.Windows.Forms.Label lblSpeedRateValue;
        private System.Windows.Forms.Label lblSpeedRate;
        private System.Windows.Forms.Label lblOverlap;
        private System.Windows.Forms.Label trackbarMax;
        private System.Windows.Forms.Label trackbarMin;
        private System.Windows.Forms.TrackBar trackBar;
        private System.Windows.Forms.GroupBox gbInfo;
        private System.Windows.Forms.PictureBox picArrow;
        private System.Windows.Forms.Label lblVisualUpdate;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label lblLengthUnit;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabInput;
        private System.Windows.Forms.TabPage tabCalc;
        private System.Windows.Forms.GroupBox gbWindow;
        private System.Windows.Forms.RadioButton radioHan;
        private System.Windows.Forms.RadioButton radioHam;
        private System.Windows.Forms.RadioButton radioBlack;
        private System.Windows.Forms.RadioButton radioBart;
        private System.Windows.Forms.RadioButton radioRect;
        private System.Windows.Forms.GroupBox gbAveraging;
        private System.Windows.Forms.ComboBox comboAverageType;
        private System.Windows.Forms.Label lblAverageType;
        private System.Windows.Forms.NumericUpDown udAverageCount;
        private System.Windows.Forms.Label lblAverageCount;
        private System.Windows.Forms.GroupBox gbCalculation;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radioNorm;
        private System.Windows.Forms.RadioButton radioAbs;
        private System.Windows.Forms.Panel pnlMode1;
        private System.Windows.Forms.RadioButton radioAmplitude;
        private System.Windows.Forms.RadioButton radioPower;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox checkSuppressDC;
        private System.Windows.Forms.GroupBox gbVisuals;
        private System.Windows.Forms.ComboBox comboFill;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox comboColor;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox comboStyle;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Panel pnlWindow;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkAverage;
        private System.Windows.Forms.RadioButton radioDecibel;

        /// <summary>
        /// Used in Calc to look up channel timebases; it also supplies the channel trees of both
        /// combo boxes.
        /// </summary>
        private Client.View.IViewHost host;
        /// <summary>
        /// Set only while LoadProperties fills the averaging controls, so that Average_Change
        /// ignores the change events those assignments raise.
        /// </summary>
        private bool ignoreChange;
        /// <summary>
        /// True when the page edits default curve settings and not a live curve; it hides rate
        /// information and makes SaveProperties call SaveToRegistry.
        /// </summary>
        private bool showingDefaults;
        private ManagerSettings settings;
        /// <summary>
        /// The entry of settings.acSettings.curveSettingsList chosen by curveIndex; every handler
        /// and SaveProperties write into it.
        /// </summary>
        private CurveSettings curveSettings;
        /// <summary>
        /// Preview of the selected window function, kept in step by radioWindow_CheckedChanged.
        /// </summary>
        private ControlWindow windowControl;
        private ChannelTreeCombobox comboData;
        private ChannelTreeCombobox comboAdvance;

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
        /// Builds the controls and wires their events; texts, positions and list items come from
        /// the control's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlCurve));
            this.gbSignals = new System.Windows.Forms.GroupBox();
            this.lblLengthUnit = new System.Windows.Forms.Label();
            this.lblSpeedRateValue = new System.Windows.Forms.Label();
            this.lblSpeedRate = new System.Windows.Forms.Label();
            this.udLengthRes = new qualelia.View.Utility.FormattedNumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.lblDataRateValue = new System.Windows.Forms.Label();
            this.lblAdvanceUnit = new System.Windows.Forms.Label();
            this.tbAdvance = new System.Windows.Forms.TextBox();
            this.lblAdvanceSource = new System.Windows.Forms.Label();
            this.lblDataRate = new System.Windows.Forms.Label();
            this.tbData = new System.Windows.Forms.TextBox();
            this.lblDataSource = new System.Windows.Forms.Label();
            this.gbAcquisition = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblOverlap = new System.Windows.Forms.Label();
            this.trackbarMax = new System.Windows.Forms.Label();
            this.trackbarMin = new System.Windows.Forms.Label();
            this.trackBar = new System.Windows.Forms.TrackBar();
            this.comboBinCount = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.lblDeltaFreq = new System.Windows.Forms.Label();
            this.lblMaxFreq = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.gbInfo = new System.Windows.Forms.GroupBox();
            this.picArrow = new System.Windows.Forms.PictureBox();
            this.lblVisualUpdate = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabInput = new System.Windows.Forms.TabPage();
            this.gbVisuals = new System.Windows.Forms.GroupBox();
            this.comboFill = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.comboColor = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.comboStyle = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.tabCalc = new System.Windows.Forms.TabPage();
            this.gbWindow = new System.Windows.Forms.GroupBox();
            this.radioBart = new System.Windows.Forms.RadioButton();
            this.pnlWindow = new System.Windows.Forms.Panel();
            this.radioHan = new System.Windows.Forms.RadioButton();
            this.radioHam = new System.Windows.Forms.RadioButton();
            this.radioBlack = new System.Windows.Forms.RadioButton();
            this.radioRect = new System.Windows.Forms.RadioButton();
            this.gbAveraging = new System.Windows.Forms.GroupBox();
            this.comboAverageType = new System.Windows.Forms.ComboBox();
            this.lblAverageType = new System.Windows.Forms.Label();
            this.udAverageCount = new System.Windows.Forms.NumericUpDown();
            this.lblAverageCount = new System.Windows.Forms.Label();
            this.checkAverage = new System.Windows.Forms.CheckBox();
            this.gbCalculation = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioNorm = new System.Windows.Forms.RadioButton();
            this.radioAbs = new System.Windows.Forms.RadioButton();
            this.pnlMode1 = new System.Windows.Forms.Panel();
            this.radioDecibel = new System.Windows.Forms.RadioButton();
            this.radioAmplitude = new System.Windows.Forms.RadioButton();
            this.radioPower = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.checkSuppressDC = new System.Windows.Forms.CheckBox();
            this.gbSignals.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udLengthRes)).BeginInit();
            this.gbAcquisition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).BeginInit();
            this.gbInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picArrow)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tabInput.SuspendLayout();
            this.gbVisuals.SuspendLayout();
            this.tabCalc.SuspendLayout();
            this.gbWindow.SuspendLayout();
            this.gbAveraging.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udAverageCount)).BeginInit();
            this.gbCalculation.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pnlMode1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbSignals
            // 
            resources.ApplyResources(this.gbSignals, "gbSignals");
            this.gbSignals.Controls.Add(this.lblLengthUnit);
            this.gbSignals.Controls.Add(this.lblSpeedRateValue);
            this.gbSignals.Controls.Add(this.lblSpeedRate);
            this.gbSignals.Controls.Add(this.udLengthRes);
            this.gbSignals.Controls.Add(this.label2);
            this.gbSignals.Controls.Add(this.lblDataRateValue);
            this.gbSignals.Controls.Add(this.lblAdvanceUnit);
            this.gbSignals.Controls.Add(this.tbAdvance);
            this.gbSignals.Controls.Add(this.lblAdvanceSource);
            this.gbSignals.Controls.Add(this.lblDataRate);
            this.gbSignals.Controls.Add(this.tbData);
            this.gbSignals.Controls.Add(this.lblDataSource);
            this.gbSignals.Name = "gbSignals";
            this.gbSignals.TabStop = false;
            // 
            // lblLengthUnit
            // 
            resources.ApplyResources(this.lblLengthUnit, "lblLengthUnit");
            this.lblLengthUnit.Name = "lblLengthUnit";
            // 
            // lblSpeedRateValue
            // 
            resources.ApplyResources(this.lblSpeedRateValue, "lblSpeedRateValue");
            this.lblSpeedRateValue.Name = "lblSpeedRateValue";
            // 
            // lblSpeedRate
            // 
            resources.ApplyResources(this.lblSpeedRate, "lblSpeedRate");
            this.lblSpeedRate.Name = "lblSpeedRate";
            // 
            // udLengthRes
            // 
            resources.ApplyResources(this.udLengthRes, "udLengthRes");
            this.udLengthRes.Maximum = new decimal(new int[] {
            -402653184,
            -1613725636,
            54210108,
            0});
            this.udLengthRes.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            983040});
            this.udLengthRes.Name = "udLengthRes";
            this.udLengthRes.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.Engineering;
            this.udLengthRes.Value = new decimal(new int[] {
            1,
            0,
            0,
            983040});
            this.udLengthRes.ValueChanged += new System.EventHandler(this.udLengthRes_ValueChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lblDataRateValue
            // 
            resources.ApplyResources(this.lblDataRateValue, "lblDataRateValue");
            this.lblDataRateValue.Name = "lblDataRateValue";
            // 
            // lblAdvanceUnit
            // 
            resources.ApplyResources(this.lblAdvanceUnit, "lblAdvanceUnit");
            this.lblAdvanceUnit.Name = "lblAdvanceUnit";
            // 
            // tbAdvance
            // 
            resources.ApplyResources(this.tbAdvance, "tbAdvance");
            this.tbAdvance.Name = "tbAdvance";
            // 
            // lblAdvanceSource
            // 
            resources.ApplyResources(this.lblAdvanceSource, "lblAdvanceSource");
            this.lblAdvanceSource.Name = "lblAdvanceSource";
            // 
            // lblDataRate
            // 
            resources.ApplyResources(this.lblDataRate, "lblDataRate");
            this.lblDataRate.Name = "lblDataRate";
            // 
            // tbData
            // 
            resources.ApplyResources(this.tbData, "tbData");
            this.tbData.Name = "tbData";
            // 
            // lblDataSource
            // 
            resources.ApplyResources(this.lblDataSource, "lblDataSource");
            this.lblDataSource.Name = "lblDataSource";
            // 
            // gbAcquisition
            // 
            resources.ApplyResources(this.gbAcquisition, "gbAcquisition");
            this.gbAcquisition.Controls.Add(this.label1);
            this.gbAcquisition.Controls.Add(this.lblOverlap);
            this.gbAcquisition.Controls.Add(this.trackbarMax);
            this.gbAcquisition.Controls.Add(this.trackbarMin);
            this.gbAcquisition.Controls.Add(this.trackBar);
            this.gbAcquisition.Controls.Add(this.comboBinCount);
            this.gbAcquisition.Controls.Add(this.label8);
            this.gbAcquisition.Name = "gbAcquisition";
            this.gbAcquisition.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lblOverlap
            // 
            resources.ApplyResources(this.lblOverlap, "lblOverlap");
            this.lblOverlap.Name = "lblOverlap";
            // 
            // trackbarMax
            // 
            resources.ApplyResources(this.trackbarMax, "trackbarMax");
            this.trackbarMax.Name = "trackbarMax";
            // 
            // trackbarMin
            // 
            resources.ApplyResources(this.trackbarMin, "trackbarMin");
            this.trackbarMin.Name = "trackbarMin";
            // 
            // trackBar
            // 
            resources.ApplyResources(this.trackBar, "trackBar");
            this.trackBar.LargeChange = 10;
            this.trackBar.Maximum = 95;
            this.trackBar.Name = "trackBar";
            this.trackBar.TickFrequency = 5;
            this.trackBar.Value = 50;
            this.trackBar.Scroll += new System.EventHandler(this.trackBar_Scroll);
            // 
            // comboBinCount
            // 
            this.comboBinCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBinCount.FormattingEnabled = true;
            resources.ApplyResources(this.comboBinCount, "comboBinCount");
            this.comboBinCount.Name = "comboBinCount";
            this.comboBinCount.SelectedIndexChanged += new System.EventHandler(this.comboBinCount_SelectedIndexChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // lblDeltaFreq
            // 
            resources.ApplyResources(this.lblDeltaFreq, "lblDeltaFreq");
            this.lblDeltaFreq.Name = "lblDeltaFreq";
            // 
            // lblMaxFreq
            // 
            resources.ApplyResources(this.lblMaxFreq, "lblMaxFreq");
            this.lblMaxFreq.Name = "lblMaxFreq";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // gbInfo
            // 
            resources.ApplyResources(this.gbInfo, "gbInfo");
            this.gbInfo.Controls.Add(this.picArrow);
            this.gbInfo.Controls.Add(this.lblVisualUpdate);
            this.gbInfo.Controls.Add(this.label15);
            this.gbInfo.Controls.Add(this.lblDeltaFreq);
            this.gbInfo.Controls.Add(this.label6);
            this.gbInfo.Controls.Add(this.label7);
            this.gbInfo.Controls.Add(this.lblMaxFreq);
            this.gbInfo.Name = "gbInfo";
            this.gbInfo.TabStop = false;
            // 
            // picArrow
            // 
            resources.ApplyResources(this.picArrow, "picArrow");
            this.picArrow.Name = "picArrow";
            this.picArrow.TabStop = false;
            // 
            // lblVisualUpdate
            // 
            resources.ApplyResources(this.lblVisualUpdate, "lblVisualUpdate");
            this.lblVisualUpdate.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblVisualUpdate.Name = "lblVisualUpdate";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabInput);
            this.tabControl.Controls.Add(this.tabCalc);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // tabInput
            // 
            this.tabInput.BackColor = System.Drawing.SystemColors.Control;
            this.tabInput.Controls.Add(this.gbSignals);
            this.tabInput.Controls.Add(this.gbVisuals);
            this.tabInput.Controls.Add(this.gbInfo);
            this.tabInput.Controls.Add(this.gbAcquisition);
            resources.ApplyResources(this.tabInput, "tabInput");
            this.tabInput.Name = "tabInput";
            // 
            // gbVisuals
            // 
            this.gbVisuals.Controls.Add(this.comboFill);
            this.gbVisuals.Controls.Add(this.label10);
            this.gbVisuals.Controls.Add(this.comboColor);
            this.gbVisuals.Controls.Add(this.label12);
            this.gbVisuals.Controls.Add(this.comboStyle);
            this.gbVisuals.Controls.Add(this.label13);
            resources.ApplyResources(this.gbVisuals, "gbVisuals");
            this.gbVisuals.Name = "gbVisuals";
            this.gbVisuals.TabStop = false;
            // 
            // comboFill
            // 
            this.comboFill.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboFill.FormattingEnabled = true;
            this.comboFill.Items.AddRange(new object[] {
            resources.GetString("comboFill.Items"),
            resources.GetString("comboFill.Items1"),
            resources.GetString("comboFill.Items2")});
            resources.ApplyResources(this.comboFill, "comboFill");
            this.comboFill.Name = "comboFill";
            this.comboFill.SelectedIndexChanged += new System.EventHandler(this.comboFill_SelectedIndexChanged);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // comboColor
            // 
            this.comboColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboColor.FormattingEnabled = true;
            resources.ApplyResources(this.comboColor, "comboColor");
            this.comboColor.Name = "comboColor";
            this.comboColor.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboColor_DrawItem);
            this.comboColor.SelectedIndexChanged += new System.EventHandler(this.comboColor_SelectedIndexChanged);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // comboStyle
            // 
            this.comboStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboStyle.FormattingEnabled = true;
            this.comboStyle.Items.AddRange(new object[] {
            resources.GetString("comboStyle.Items"),
            resources.GetString("comboStyle.Items1"),
            resources.GetString("comboStyle.Items2"),
            resources.GetString("comboStyle.Items3")});
            resources.ApplyResources(this.comboStyle, "comboStyle");
            this.comboStyle.Name = "comboStyle";
            this.comboStyle.SelectedIndexChanged += new System.EventHandler(this.comboStyle_SelectedIndexChanged);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // tabCalc
            // 
            this.tabCalc.BackColor = System.Drawing.SystemColors.Control;
            this.tabCalc.Controls.Add(this.gbWindow);
            this.tabCalc.Controls.Add(this.gbAveraging);
            this.tabCalc.Controls.Add(this.gbCalculation);
            resources.ApplyResources(this.tabCalc, "tabCalc");
            this.tabCalc.Name = "tabCalc";
            // 
            // gbWindow
            // 
            resources.ApplyResources(this.gbWindow, "gbWindow");
            this.gbWindow.Controls.Add(this.radioBart);
            this.gbWindow.Controls.Add(this.pnlWindow);
            this.gbWindow.Controls.Add(this.radioHan);
            this.gbWindow.Controls.Add(this.radioHam);
            this.gbWindow.Controls.Add(this.radioBlack);
            this.gbWindow.Controls.Add(this.radioRect);
            this.gbWindow.Name = "gbWindow";
            this.gbWindow.TabStop = false;
            // 
            // radioBart
            // 
            resources.ApplyResources(this.radioBart, "radioBart");
            this.radioBart.Name = "radioBart";
            this.radioBart.TabStop = true;
            this.radioBart.Tag = "";
            this.radioBart.UseVisualStyleBackColor = true;
            this.radioBart.CheckedChanged += new System.EventHandler(this.radioWindow_CheckedChanged);
            // 
            // pnlWindow
            // 
            resources.ApplyResources(this.pnlWindow, "pnlWindow");
            this.pnlWindow.Name = "pnlWindow";
            // 
            // radioHan
            // 
            resources.ApplyResources(this.radioHan, "radioHan");
            this.radioHan.Name = "radioHan";
            this.radioHan.TabStop = true;
            this.radioHan.Tag = "";
            this.radioHan.UseVisualStyleBackColor = true;
            this.radioHan.CheckedChanged += new System.EventHandler(this.radioWindow_CheckedChanged);
            // 
            // radioHam
            // 
            resources.ApplyResources(this.radioHam, "radioHam");
            this.radioHam.Name = "radioHam";
            this.radioHam.TabStop = true;
            this.radioHam.Tag = "";
            this.radioHam.UseVisualStyleBackColor = true;
            this.radioHam.CheckedChanged += new System.EventHandler(this.radioWindow_CheckedChanged);
            // 
            // radioBlack
            // 
            resources.ApplyResources(this.radioBlack, "radioBlack");
            this.radioBlack.Name = "radioBlack";
            this.radioBlack.TabStop = true;
            this.radioBlack.Tag = "";
            this.radioBlack.UseVisualStyleBackColor = true;
            this.radioBlack.CheckedChanged += new System.EventHandler(this.radioWindow_CheckedChanged);
            // 
            // radioRect
            // 
            resources.ApplyResources(this.radioRect, "radioRect");
            this.radioRect.Name = "radioRect";
            this.radioRect.TabStop = true;
            this.radioRect.Tag = "";
            this.radioRect.UseVisualStyleBackColor = true;
            this.radioRect.CheckedChanged += new System.EventHandler(this.radioWindow_CheckedChanged);
            // 
            // gbAveraging
            // 
            resources.ApplyResources(this.gbAveraging, "gbAveraging");
            this.gbAveraging.Controls.Add(this.comboAverageType);
            this.gbAveraging.Controls.Add(this.lblAverageType);
            this.gbAveraging.Controls.Add(this.udAverageCount);
            this.gbAveraging.Controls.Add(this.lblAverageCount);
            this.gbAveraging.Controls.Add(this.checkAverage);
            this.gbAveraging.Name = "gbAveraging";
            this.gbAveraging.TabStop = false;
            // 
            // comboAverageType
            // 
            resources.ApplyResources(this.comboAverageType, "comboAverageType");
            this.comboAverageType.FormattingEnabled = true;
            this.comboAverageType.Items.AddRange(new object[] {
            resources.GetString("comboAverageType.Items"),
            resources.GetString("comboAverageType.Items1"),
            resources.GetString("comboAverageType.Items2")});
            this.comboAverageType.Name = "comboAverageType";
            this.comboAverageType.SelectedIndexChanged += new System.EventHandler(this.Average_Change);
            // 
            // lblAverageType
            // 
            resources.ApplyResources(this.lblAverageType, "lblAverageType");
            this.lblAverageType.Name = "lblAverageType";
            // 
            // udAverageCount
            // 
            resources.ApplyResources(this.udAverageCount, "udAverageCount");
            this.udAverageCount.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.udAverageCount.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.udAverageCount.Name = "udAverageCount";
            this.udAverageCount.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.udAverageCount.ValueChanged += new System.EventHandler(this.Average_Change);
            // 
            // lblAverageCount
            // 
            resources.ApplyResources(this.lblAverageCount, "lblAverageCount");
            this.lblAverageCount.Name = "lblAverageCount";
            // 
            // checkAverage
            // 
            resources.ApplyResources(this.checkAverage, "checkAverage");
            this.checkAverage.Name = "checkAverage";
            this.checkAverage.UseVisualStyleBackColor = true;
            this.checkAverage.CheckedChanged += new System.EventHandler(this.Average_Change);
            // 
            // gbCalculation
            // 
            this.gbCalculation.Controls.Add(this.panel1);
            this.gbCalculation.Controls.Add(this.pnlMode1);
            this.gbCalculation.Controls.Add(this.label3);
            this.gbCalculation.Controls.Add(this.checkSuppressDC);
            resources.ApplyResources(this.gbCalculation, "gbCalculation");
            this.gbCalculation.Name = "gbCalculation";
            this.gbCalculation.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioNorm);
            this.panel1.Controls.Add(this.radioAbs);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // radioNorm
            // 
            resources.ApplyResources(this.radioNorm, "radioNorm");
            this.radioNorm.Name = "radioNorm";
            this.radioNorm.TabStop = true;
            this.radioNorm.UseVisualStyleBackColor = true;
            this.radioNorm.CheckedChanged += new System.EventHandler(this.Calc_CheckedChanged);
            // 
            // radioAbs
            // 
            resources.ApplyResources(this.radioAbs, "radioAbs");
            this.radioAbs.Name = "radioAbs";
            this.radioAbs.TabStop = true;
            this.radioAbs.UseVisualStyleBackColor = true;
            this.radioAbs.CheckedChanged += new System.EventHandler(this.Calc_CheckedChanged);
            // 
            // pnlMode1
            // 
            this.pnlMode1.Controls.Add(this.radioDecibel);
            this.pnlMode1.Controls.Add(this.radioAmplitude);
            this.pnlMode1.Controls.Add(this.radioPower);
            resources.ApplyResources(this.pnlMode1, "pnlMode1");
            this.pnlMode1.Name = "pnlMode1";
            // 
            // radioDecibel
            // 
            resources.ApplyResources(this.radioDecibel, "radioDecibel");
            this.radioDecibel.Name = "radioDecibel";
            this.radioDecibel.TabStop = true;
            this.radioDecibel.UseVisualStyleBackColor = true;
            this.radioDecibel.CheckedChanged += new System.EventHandler(this.Calc_CheckedChanged);
            // 
            // radioAmplitude
            // 
            resources.ApplyResources(this.radioAmplitude, "radioAmplitude");
            this.radioAmplitude.Name = "radioAmplitude";
            this.radioAmplitude.TabStop = true;
            this.radioAmplitude.UseVisualStyleBackColor = true;
            this.radioAmplitude.CheckedChanged += new System.EventHandler(this.Calc_CheckedChanged);
            // 
            // radioPower
            // 
            resources.ApplyResources(this.radioPower, "radioPower");
            this.radioPower.Name = "radioPower";
            this.radioPower.TabStop = true;
            this.radioPower.UseVisualStyleBackColor = true;
            this.radioPower.CheckedChanged += new System.EventHandler(this.Calc_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // checkSuppressDC
            // 
            resources.ApplyResources(this.checkSuppressDC, "checkSuppressDC");
            this.checkSuppressDC.Name = "checkSuppressDC";
            this.checkSuppressDC.UseVisualStyleBackColor = true;
            this.checkSuppressDC.CheckedChanged += new System.EventHandler(this.Calc_CheckedChanged);
            // 
            // ControlCurve
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Name = "ControlCurve";
            this.gbSignals.ResumeLayout(false);
            this.gbSignals.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udLengthRes)).EndInit();
            this.gbAcquisition.ResumeLayout(false);
            this.gbAcquisition.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).EndInit();
            this.gbInfo.ResumeLayout(false);
            this.gbInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picArrow)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tabInput.ResumeLayout(false);
            this.gbVisuals.ResumeLayout(false);
            this.gbVisuals.PerformLayout();
            this.tabCalc.ResumeLayout(false);
            this.gbWindow.ResumeLayout(false);
            this.gbWindow.PerformLayout();
            this.gbAveraging.ResumeLayout(false);
            this.gbAveraging.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udAverageCount)).EndInit();
            this.gbCalculation.ResumeLayout(false);
            this.gbCalculation.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.pnlMode1.ResumeLayout(false);
            this.pnlMode1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        public ControlCurve(bool showingDefaults, ManagerSettings settings, int curveIndex, Client.View.IViewHost host)
        {
            InitializeComponent();
            // The rate labels stay blank until Calc has a timebase to show.
            lblSpeedRateValue.Text = lblDataRateValue.Text = "";

            tabControl.VisibleChanged += new EventHandler(tabControl_VisibleChanged);
            // Each channel combo box takes the place, anchor and tab order of its text box, which
            // is then taken out of gbSignals. Only numeric channels are offered.
            this.comboData= new ChannelTreeCombobox(host as Client.View.IViewHost2);
            comboData.Tree.Filter = Client.View.ChannelTreeFilter.NumericOnly;
            comboData.Bounds = tbData.Bounds;
            comboData.Anchor = tbData.Anchor;
            comboData.TabIndex = tbData.TabIndex;
            this.gbSignals.Controls.Remove(tbData);
            this.gbSignals.Controls.Add(comboData);
            comboData.Tree.AfterSelectionChanged += new EventHandler(ComboChannel_SelectionChanged);
            this.comboAdvance = new ChannelTreeCombobox(host as Client.View.IViewHost2);
            comboAdvance.Tree.Filter = Client.View.ChannelTreeFilter.NumericOnly;
            comboAdvance.Bounds = tbAdvance.Bounds;
            comboAdvance.Anchor = tbAdvance.Anchor;
            comboAdvance.TabIndex = tbAdvance.TabIndex;
            this.gbSignals.Controls.Remove(tbAdvance);
            this.gbSignals.Controls.Add(comboAdvance);
            comboAdvance.Tree.AfterSelectionChanged += new EventHandler(ComboChannel_SelectionChanged);
            windowControl = new ControlWindow();
            this.pnlWindow.Controls.Add(windowControl);
            windowControl.Dock = DockStyle.Fill;

            comboColor.DrawItem += new DrawItemEventHandler(comboColor_DrawItem);
            comboColor.SelectedIndexChanged += new EventHandler(comboColor_SelectedIndexChanged);
            // One empty item per pool colour, so that item index equals colour pool index and
            // comboColor_DrawItem can paint each entry as a swatch.
            for (int i = 0; i < settings.resourceSettings.colorPool.Length; i++)
                comboColor.Items.Add("");
            this.host = host;
            this.settings = settings;
            this.showingDefaults = showingDefaults;
            // curveIndex must be a valid index into curveSettingsList.
            this.curveSettings = settings.acSettings.curveSettingsList[curveIndex];

            // Defaults are not tied to real channels, so the channel choice, the rates and the
            // derived frequency box are hidden or disabled.
            if (showingDefaults)
            {
                gbInfo.Visible = false;
                comboData.Enabled = comboAdvance.Enabled = false;
                lblDataRate.Visible = lblDataRateValue.Visible = false;
                lblSpeedRate.Visible = lblSpeedRateValue.Visible = false;
            }
        }

        /// <summary>
        /// Recomputes the rate labels and the info box from the two channel timebases and the
        /// current curveSettings. A timebase stays -1 when the host is not an IViewHost3, has no
        /// channel properties provider, or the channel id is not found.
        /// </summary>
        void Calc()
        {
            int resDelay = -1;
            int resAdvance = -1;
            Client.View.IViewHost3 h = host as Client.View.IViewHost3;
            if (h != null)
            {
                Client.Data.IChannelPropertiesProvider pp = (Client.Data.IChannelPropertiesProvider)h.GetService(typeof(Client.Data.IChannelPropertiesProvider));
                if (pp != null)
                {
                    Client.Data.IChannel chnfft = pp.GetChannel(comboData.ChannelId);
                    if (chnfft != null)
                        resDelay = chnfft.Timebase;
                    chnfft = pp.GetChannel(comboAdvance.ChannelId);
                    if (chnfft != null)
                        resAdvance = chnfft.Timebase;
                }
            }
            // data rate
            lblDataRateValue.Visible = !showingDefaults && resDelay != -1;
            // The rate is 10000000 divided by the timebase; a timebase of 10000 gives 1000 Hz.
            // With -1 the text still gets a negative value, but the label is hidden.
            lblDataRateValue.Text = (10000000.0d / resDelay).ToString() + " " + Properties.Resources.Hz;
            // advance rate
            lblSpeedRateValue.Visible = !showingDefaults && resAdvance != -1;
            lblSpeedRateValue.Text = (10000000.0d / resAdvance).ToString() + " " + Properties.Resources.Hz;

            // In time mode, the figures come from the data channel rate. In speed or length mode,
            // they come from the length resolution and are per length unit.
            if (settings.generalSettings.inputMode == FFTInputMode.Time)
            {
                double speedrate = 10000000.0d / resDelay;
                // Half the rate, or the rate divided by 2.56 in mechanical mode. At 1000 Hz this
                // gives 500 Hz, or 390.625 Hz.
                lblMaxFreq.Text = ((speedrate) / (settings.generalSettings.mechanical ? 2.56d : 2)).ToString("g6") + " " + Properties.Resources.Hz;
                lblDeltaFreq.Text = ((speedrate) / curveSettings.CalcSettings.ResData).ToString("g6") + " " + Properties.Resources.Hz;
                // Time to collect the new samples of one block: (1 - overlap) × timebase / 10000 ×
                // ResData ms. With a timebase of 10000, an overlap of 0.5 and ResData 1024, that
                // is 0.5 × 1 × 1024 = 512 ms.
                lblVisualUpdate.Text = ((1.0d - curveSettings.CalcSettings.Overlap) * resDelay / 10000d * curveSettings.CalcSettings.ResData).ToString("g6") + " ms";
                if (resDelay == -1)
                    lblMaxFreq.Text = lblDeltaFreq.Text = lblVisualUpdate.Text = "";
            }
            else
            {
                // Resolution 0.001 gives 1000 samples per length unit, so the maximum is 500 per
                // unit and the step with ResData 1024 is 0.976563 per unit.
                double maxlen = 1.0d / curveSettings.CalcSettings.ResLength;
                lblMaxFreq.Text = ((maxlen) / (settings.generalSettings.mechanical ? 2.56d : 2)).ToString("g6") + " 1/" + lblLengthUnit.Text;
                lblDeltaFreq.Text = ((maxlen) / curveSettings.CalcSettings.ResData).ToString("g6") + " 1/" + lblLengthUnit.Text;
                // Outside time mode the update interval depends on how fast the material moves, so
                // only a text is shown.
                if (settings.generalSettings.inputMode == FFTInputMode.Speed)
                    lblVisualUpdate.Text = Properties.Resources.SpeedDependant;
                else
                    lblVisualUpdate.Text = Properties.Resources.LengthDependant;
            }
        }

        #region IViewPropertyControl Members

        /// <summary>
        /// Copies curveSettings into every control and then calls Calc. Many assignments raise
        /// change events whose handlers write the same value back into curveSettings.
        /// </summary>
        public void LoadProperties()
        {
            // signals
            comboData.ChannelId = curveSettings.DataId;
            comboAdvance.ChannelId = curveSettings.AdvanceId;
            lblAdvanceSource.Text = Properties.Resources.LengthSource+":";
            // In speed mode the advance signal is a speed, so its unit gets "/s" and its label
            // names a speed source.
            lblLengthUnit.Text = lblAdvanceUnit.Text = settings.generalSettings.lengthUnit;
            if (settings.generalSettings.inputMode == FFTInputMode.Speed)
            {
                lblAdvanceSource.Text = Properties.Resources.SpeedSource + ":";
                lblAdvanceUnit.Text += "/s";
            }
            // Time mode uses no advance signal or length resolution.
            udLengthRes.Enabled = settings.generalSettings.inputMode != FFTInputMode.Time;
            comboAdvance.Enabled = udLengthRes.Enabled && !showingDefaults;
            // Clamped so that a stored value outside the control's range cannot throw on
            // assignment.
            udLengthRes.Value = Math.Max(udLengthRes.Minimum, Math.Min(udLengthRes.Maximum, (decimal)curveSettings.CalcSettings.ResLength));

            // visuals
            comboStyle.SelectedIndex = (int)curveSettings.CurveStyle;
            comboFill.SelectedIndex = (int)curveSettings.FillStyle;
            comboColor.SelectedIndex = curveSettings.ColorIndex;

            // acquisition
            comboBinCount.Items.Clear();
            // Eleven entries for i = 6 to 16: 2^i, or 2^i / 1.28 rounded in mechanical mode. Entry
            // k therefore shows half of ResData = 2^(k+7), or ResData / 2.56 in mechanical mode.
            for (int i = 6; i < 17; i++)
                comboBinCount.Items.Add((int)Math.Round(settings.generalSettings.mechanical ? Math.Pow(2, i) / 1.28d : Math.Pow(2, i)));
            // Maps ResData back to its entry. For example, 1024 gives index 10 - 7 = 3, shown as
            // 512, or as 400 in mechanical mode. Only powers of two from 128 to 131072 fall inside
            // the list.
            comboBinCount.SelectedIndex = (int)Math.Log(curveSettings.CalcSettings.ResData, 2) - 7;
            // The trackbar runs from 0 to 95 percent, so an overlap of 0.5 shows 50 and anything
            // above 0.95 is clamped.
            trackBar.Value = Math.Max(trackBar.Minimum, Math.Min(trackBar.Maximum, (int)(curveSettings.CalcSettings.Overlap * 100f)));
            lblOverlap.Text = trackBar.Value.ToString() + "%";

            // calculation
            checkSuppressDC.Checked = curveSettings.CalcSettings.SurpressDc;
            // Setting Checked to true on a radio button unchecks its siblings in the same panel.
            // Calc_CheckedChanged skips those uncheck events.
            radioPower.Checked = curveSettings.CalcSettings.Component == FFTComponent.Power;
            radioAmplitude.Checked = curveSettings.CalcSettings.Component == FFTComponent.Amplitude;
            radioDecibel.Checked = curveSettings.CalcSettings.Component == FFTComponent.Decibel;
            radioAbs.Checked = curveSettings.CalcSettings.ValueMode == FFTValueMode.Absolute;
            radioNorm.Checked = curveSettings.CalcSettings.ValueMode == FFTValueMode.Normalized;

            // Setting udAverageCount first would let Average_Change copy the not-yet-loaded
            // checkbox and type back into curveSettings, so its events are muted until all three
            // are set.
            ignoreChange = true;
            udAverageCount.Value = curveSettings.AverageCount;
            checkAverage.Checked = curveSettings.EnableAveraging;
            comboAverageType.SelectedIndex = (int)curveSettings.CalcSettings.AveragingType;
            udAverageCount.Enabled = comboAverageType.Enabled = curveSettings.EnableAveraging;
            ignoreChange = false;

            // window
            radioRect.Checked = curveSettings.CalcSettings.Window == FFTWindow.Rectangular;
            radioBart.Checked = curveSettings.CalcSettings.Window == FFTWindow.Bartlett;
            radioBlack.Checked = curveSettings.CalcSettings.Window == FFTWindow.Blackman;
            radioHam.Checked = curveSettings.CalcSettings.Window == FFTWindow.Hamming;
            radioHan.Checked = curveSettings.CalcSettings.Window == FFTWindow.Hanning;

            // Refreshes the rate and frequency labels for the values just loaded.
            Calc();
        }

        /// <summary>
        /// Writes every control back into curveSettings, including values the handlers already
        /// stored, so it holds even if some change event did not fire.
        /// </summary>
        public void SaveProperties()
        {
            this.curveSettings.DataId = this.comboData.ChannelId;
            this.curveSettings.AdvanceId = this.comboAdvance.ChannelId;
            this.curveSettings.CalcSettings.ResLength = (double)this.udLengthRes.Value;
            this.curveSettings.CurveStyle = (CurveStyle)this.comboStyle.SelectedIndex;
            this.curveSettings.FillStyle = (FillStyle)this.comboFill.SelectedIndex;
            this.curveSettings.ColorIndex = this.comboColor.SelectedIndex;
            // Same mapping as in LoadProperties: entry 3 stores 2^10 = 1024.
            this.curveSettings.CalcSettings.ResData = (int)Math.Pow(2, comboBinCount.SelectedIndex + 7);
            this.curveSettings.CalcSettings.Overlap = trackBar.Value * 0.01f;
            this.curveSettings.CalcSettings.SurpressDc = checkSuppressDC.Checked;
            // If neither power nor amplitude is checked, decibel is stored; the value mode and the
            // window choice below likewise fall back to normated and Hann.
            if (radioPower.Checked)
                this.curveSettings.CalcSettings.Component = FFTComponent.Power;
            else if (radioAmplitude.Checked)
                this.curveSettings.CalcSettings.Component = FFTComponent.Amplitude;
            else
                this.curveSettings.CalcSettings.Component = FFTComponent.Decibel;
            if (radioAbs.Checked)
                this.curveSettings.CalcSettings.ValueMode = FFTValueMode.Absolute;
            else
                this.curveSettings.CalcSettings.ValueMode = FFTValueMode.Normalized;

            this.curveSettings.CalcSettings.AveragingType = (AveragingType)comboAverageType.SelectedIndex;
            this.curveSettings.AverageCount = (int)udAverageCount.Value;
            this.curveSettings.EnableAveraging = checkAverage.Checked;

            if(radioRect.Checked)
                this.curveSettings.CalcSettings.Window = FFTWindow.Rectangular;
            else if(radioBart.Checked)
                this.curveSettings.CalcSettings.Window = FFTWindow.Bartlett;
            else if(radioBlack.Checked)
                this.curveSettings.CalcSettings.Window = FFTWindow.Blackman;
            else if(radioHam.Checked)
                this.curveSettings.CalcSettings.Window = FFTWindow.Hamming;
            else
                this.curveSettings.CalcSettings.Window = FFTWindow.Hanning;

            // Only default settings are persisted here.
            if (showingDefaults)
                curveSettings.SaveToRegistry();
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        #endregion

        /// <summary>
        /// Reloads on every show, so the controls always reflect curveSettings, including changes
        /// made elsewhere while the page was hidden.
        /// </summary>
        void tabControl_VisibleChanged(object sender, EventArgs e)
        {
            if (tabControl.Visible)
            {
                LoadProperties();
            }
        }
        
        /// <summary>
        /// Shared by both channel trees; it stores both ids and recomputes, because the rates
        /// depend on either channel.
        /// </summary>
        void ComboChannel_SelectionChanged(object sender, EventArgs e)
        {
            this.curveSettings.AdvanceId = this.comboAdvance.ChannelId;
            this.curveSettings.DataId = this.comboData.ChannelId;
            Calc();
        }

        /// <summary>
        /// The length resolution drives the frequency figures outside time mode.
        /// </summary>
        private void udLengthRes_ValueChanged(object sender, EventArgs e)
        {
            curveSettings.CalcSettings.ResLength = (double)udLengthRes.Value;
            Calc();
        }

        /// <summary>
        /// Index order of comboStyle matches the CurveStyle values, as in LoadProperties.
        /// </summary>
        private void comboStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            curveSettings.CurveStyle = (CurveStyle)comboStyle.SelectedIndex;
        }

        private void comboFill_SelectedIndexChanged(object sender, EventArgs e)
        {
            curveSettings.FillStyle = (FillStyle)comboFill.SelectedIndex;
        }

        private void comboColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            curveSettings.ColorIndex = comboColor.SelectedIndex;
        }

        /// <summary>
        /// Paints the pool colour for the item's index, inset by 2 pixels on every side; the items'
        /// text is empty, so only the swatch shows.
        /// </summary>
        void comboColor_DrawItem(object sender, DrawItemEventArgs e)
        {
            using (Brush b = new SolidBrush(settings.resourceSettings.colorPool[e.Index]))
            {
                e.Graphics.FillRectangle(b, Rectangle.Inflate(e.Bounds, -2, -2));
            }
        }

        /// <summary>
        /// Entry k stores ResData = 2^(k+7), for example entry 0 stores 128, and refreshes the
        /// frequency step and update interval.
        /// </summary>
        private void comboBinCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            curveSettings.CalcSettings.ResData = (int)Math.Pow(2, comboBinCount.SelectedIndex+7);
            Calc();
        }

        /// <summary>
        /// The trackbar value is a percentage; 50 stores an overlap of 0.5 and shortens the update
        /// interval by half compared with 0.
        /// </summary>
        private void trackBar_Scroll(object sender, EventArgs e)
        {
            curveSettings.CalcSettings.Overlap = 0.01f*trackBar.Value;
            lblOverlap.Text = trackBar.Value.ToString() + "%";
            Calc();
        }

        /// <summary>
        /// Shared by the component, value mode and DC radio buttons and the DC checkbox. Each radio
        /// button writes only when it becomes checked, so the uncheck event of its sibling changes
        /// nothing. Calc is not called, because none of these choices enter its figures.
        /// </summary>
        private void Calc_CheckedChanged(object sender, EventArgs e)
        {
            if (sender == radioAmplitude && radioAmplitude.Checked)
                curveSettings.CalcSettings.Component = FFTComponent.Amplitude;
            else if (sender == radioPower && radioPower.Checked)
                curveSettings.CalcSettings.Component = FFTComponent.Power;
            else if (sender == radioDecibel && radioDecibel.Checked)
                curveSettings.CalcSettings.Component = FFTComponent.Decibel;
            else if (sender == radioAbs && radioAbs.Checked)
                curveSettings.CalcSettings.ValueMode = FFTValueMode.Absolute;
            else if (sender == radioNorm && radioNorm.Checked)
                curveSettings.CalcSettings.ValueMode = FFTValueMode.Normalized;
            else if (sender == checkSuppressDC)
                curveSettings.CalcSettings.SurpressDc = checkSuppressDC.Checked;
        }

        /// <summary>
        /// Shared by the checkbox, the count and the type; it writes all three together, so each
        /// single change leaves them consistent. The count and type are editable only while
        /// averaging is on.
        /// </summary>
        private void Average_Change(object sender, EventArgs e)
        {
            if (ignoreChange)
                return;
            curveSettings.EnableAveraging = checkAverage.Checked;
            udAverageCount.Enabled = comboAverageType.Enabled = checkAverage.Checked;

            curveSettings.AverageCount = (int)udAverageCount.Value;
            curveSettings.CalcSettings.AveragingType = (AveragingType)comboAverageType.SelectedIndex;
        }

        /// <summary>
        /// Raised for both the unchecked and the newly checked button; only the checked one writes
        /// the window.
        /// </summary>
        private void radioWindow_CheckedChanged(object sender, EventArgs e)
        {
            if (sender == radioRect && radioRect.Checked)
                curveSettings.CalcSettings.Window = FFTWindow.Rectangular;
            else if (sender == radioBart && radioBart.Checked)
                curveSettings.CalcSettings.Window = FFTWindow.Bartlett;
            else if (sender == radioBlack && radioBlack.Checked)
                curveSettings.CalcSettings.Window = FFTWindow.Blackman;
            else if (sender == radioHam && radioHam.Checked)
                curveSettings.CalcSettings.Window = FFTWindow.Hamming;
            else if (sender == radioHan && radioHan.Checked)
                curveSettings.CalcSettings.Window = FFTWindow.Hanning;
            // Runs on every event, so the preview always shows the stored window after a switch.
            windowControl.Window = curveSettings.CalcSettings.Window;
        }
    }
}
