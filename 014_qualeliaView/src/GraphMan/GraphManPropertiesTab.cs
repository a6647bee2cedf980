/*
 * Edits a single PrefGraphMan object. LoadDatasource takes that object either directly, when
 * editing the defaults, or from a GraphManager's Config, and copies each option into a control.
 * SaveDatasource later writes the controls back into the same object, so LoadDatasource must run
 * first. The constructor builds the gradient and font editors at run time over placeholder labels.
 * It also fills the combo boxes in an order that has to match the integer values of the enums cast
 * to and from SelectedIndex. The bPreferences flag, saved at load time, decides whether a save may
 * also store a clone as the new defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using qualelia.View.Common;
using System.Drawing.Design;

namespace qualelia.View.GraphMan
{
    internal class GraphManPropertiesTab : UserControl, qualelia.View.Common.IViewPropertiesNode, qualelia.Client.View.IViewPreferencesNode
    {
        private Label label3;
        private Label lblGradEdit;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private RadioButton rbGraphGrad;
        private RadioButton rbGraphSingle;
        private CheckBox ckSmooth;
        private qualelia.View.Utility.ImageCombo cbOrientation;
        private Label label2;
        private Label label4;
        private Label label5;
        private ColorDialog colorDialog1;
        private Label label6;
        private qualelia.View.Utility.ButtonColorEdit btSignal0;
        private qualelia.View.Utility.ButtonColorEdit btSignal1;
        private qualelia.View.Utility.ButtonColorEdit btSignal2;
        private qualelia.View.Utility.ButtonColorEdit btSignal3;
        private qualelia.View.Utility.ButtonColorEdit btSignal4;
        private qualelia.View.Utility.ButtonColorEdit btSignal5;
        private qualelia.View.Utility.ButtonColorEdit btSignal6;
        private qualelia.View.Utility.ButtonColorEdit btSignal7;
        private qualelia.View.Utility.ButtonColorEdit btSignal8;
        private qualelia.View.Utility.ButtonColorEdit btSignal9;
        private qualelia.View.Utility.ButtonColorEdit btSignal10;
        private qualelia.View.Utility.ButtonColorEdit btSignal11;
        private qualelia.View.Utility.ButtonColorEdit btSignal12;
        private qualelia.View.Utility.ButtonColorEdit btSignal13;
        private qualelia.View.Utility.ButtonColorEdit btSignal14;
        private qualelia.View.Utility.ButtonColorEdit btSignal15;
        private GroupBox groupBox3;
        private Label label7;
        private Label label8;
        private ImageList imageList1;
        private IContainer components;
        private qualelia.View.Utility.GradientEditControl gradEdit;
        private qualelia.View.Utility.GenericValueEditor edFontAxis;
        private qualelia.View.Utility.GenericValueEditor edFontLegend;
        private qualelia.View.Utility.GenericValueEditor edFontText;
        private System.Windows.Forms.Label lblFontAxis;
        private System.Windows.Forms.Label lblFontLegend;
        private qualelia.View.Utility.ButtonColorEdit clGrid;
        private qualelia.View.Utility.ButtonColorEdit clAxis;
        private qualelia.View.Utility.ButtonColorEdit clBack;
        private qualelia.View.Utility.ButtonColorEdit clGraphSingle;
        private Label label1;
        private CheckBox ckShowToolbar;
        private CheckBox ckShowValuesInLegend;
        private Label label9;
        private Label label10;
        private CheckBox ckShowSignalBars;
        private NumericUpDown spMaxIdleTime;
        private Label label11;
        private Label label12;
        private NumericUpDown spTimerInterval;
        /// <summary>
        /// Maps signal index to button, so SignalColors[i] pairs with clSignals[i]. The load and
        /// save loops run to config.SignalColors.Length, which assumes there are at most 16 signal
        /// colours.
        /// </summary>
        private qualelia.View.Utility.ButtonColorEdit[] clSignals;
        private ComboBox cbLegendStyle;
        private Label label13;
        private CheckBox ckShowClose;
        private CheckBox ckShowGridlines;
        private CheckBox ckShowYAxes;
        private System.Windows.Forms.Label lbFontTextDescr;
        private System.Windows.Forms.Label lblFontText;
        private ComboBox cbMarkerGridVisibility;
        private Label label14;
        private CheckBox ckDigitalOnTop;
        /// <summary>
        /// The options object being edited. It is null until LoadDatasource assigns it.
        /// </summary>
        PrefGraphMan config;
        /// <summary>
        /// True when config is the defaults object itself rather than a chart's configuration.
        /// </summary>
        bool bPreferences;
        /// <summary>
        /// Child preference nodes, returned by Nodes. The shown code never adds to this list.
        /// </summary>
        List<qualelia.Client.View.IViewPreferencesNode> nodes;

        public GraphManPropertiesTab()
        {
            InitializeComponent();
            nodes = new List<qualelia.Client.View.IViewPreferencesNode>();
            // The gradient editor takes over the placeholder label's size, location and tab index,
            // and the label stays beneath it. Its ValueChanged handler switches the page into
            // gradient mode.
            gradEdit = new qualelia.View.Utility.GradientEditControl();
            gradEdit.Size = this.lblGradEdit.Size;
            gradEdit.Location = this.lblGradEdit.Location;
            gradEdit.ValueChanged += new EventHandler(gradEdit_ValueChanged);
            gradEdit.TabIndex = this.lblGradEdit.TabIndex;
            groupBox2.Controls.Add(gradEdit);

            // Each font editor follows the same placeholder pattern as the gradient editor, inside
            // groupBox3.
            edFontAxis = new qualelia.View.Utility.GenericValueEditor();
            edFontAxis.EditedType = typeof(Font);
            edFontAxis.Size = this.lblFontAxis.Size;
            edFontAxis.Location = this.lblFontAxis.Location;
            edFontAxis.TabIndex = this.lblFontAxis.TabIndex;
            groupBox3.Controls.Add(edFontAxis);

            edFontLegend = new qualelia.View.Utility.GenericValueEditor();
            edFontLegend.EditedType = typeof(Font);
            edFontLegend.Size = this.lblFontLegend.Size;
            edFontLegend.Location = this.lblFontLegend.Location;
            edFontLegend.TabIndex = this.lblFontLegend.TabIndex;
            groupBox3.Controls.Add(edFontLegend);

            edFontText = new qualelia.View.Utility.GenericValueEditor();
            edFontText.EditedType = typeof(Font);
            edFontText.Size = this.lblFontText.Size;
            edFontText.Location = this.lblFontText.Location;
            edFontText.TabIndex = this.lblFontText.TabIndex;
            groupBox3.Controls.Add(edFontText);

            // AddStrip cuts the bitmap into images as wide as the list's ImageSize, which is set
            // from resources in InitializeComponent.
            Bitmap iml = qualelia.View.Properties.Resources.SmallToolbar;
            imageList1.Images.AddStrip(iml);
            cbOrientation.ImageList = imageList1;
            // The items must stay in this order, because SelectedIndex is cast directly to and
            // from LayoutType.
            cbOrientation.Items.Add(new qualelia.View.Utility.ImageComboItem(qualelia.View.Properties.Resources.Recorder_LR, 0));//Left right
            cbOrientation.Items.Add(new qualelia.View.Utility.ImageComboItem(qualelia.View.Properties.Resources.Recorder_RL, 1));//Right left
            cbOrientation.Items.Add(new qualelia.View.Utility.ImageComboItem(qualelia.View.Properties.Resources.Recorder_TB, 2));//Top Bottom
            cbOrientation.Items.Add(new qualelia.View.Utility.ImageComboItem(qualelia.View.Properties.Resources.Recorder_BT, 3));//Bottom top            

            // Both combo boxes are indexed by enum value, so this order must match LegendStyle and
            // MarkerGridVisibility respectively.
            this.cbLegendStyle.Items.Add(qualelia.View.Properties.Resources.LegendTransparent);
            this.cbLegendStyle.Items.Add(qualelia.View.Properties.Resources.LegendOpaque);
            this.cbLegendStyle.Items.Add(qualelia.View.Properties.Resources.LegendInvisible);
            cbMarkerGridVisibility.Items.Add(qualelia.View.Properties.Resources.MarkerGridVisibleNever);
            cbMarkerGridVisibility.Items.Add(qualelia.View.Properties.Resources.MarkerGridVisibleWhenPaused);
            cbMarkerGridVisibility.Items.Add(qualelia.View.Properties.Resources.MarkerGridVisibleAlways);
            clSignals = new qualelia.View.Utility.ButtonColorEdit[]
            {
                btSignal0,btSignal1,btSignal2,btSignal3,btSignal4,btSignal5,btSignal6,btSignal7,btSignal8,btSignal9,
                btSignal10,btSignal11,btSignal12,btSignal13,btSignal14,btSignal15
            };
            // Every colour button shares colorDialog1, so these custom colours appear whichever
            // button opens the dialog.
            colorDialog1.AllowFullOpen = true;
            colorDialog1.CustomColors = new int[]
            {
                ToRGB(System.Drawing.SystemColors.Control),
                ToRGB(System.Drawing.SystemColors.ControlDark),
                ToRGB(System.Drawing.SystemColors.ControlLight),
                ToRGB(System.Drawing.SystemColors.Window),
                ToRGB(System.Drawing.SystemColors.ActiveCaption),
                ToRGB(System.Drawing.SystemColors.Highlight),
                ToRGB(System.Drawing.SystemColors.Desktop),
                ToRGB(System.Drawing.SystemColors.WindowText),
                ToRGB(System.Drawing.SystemColors.Menu),
                ToRGB(System.Drawing.SystemColors.HotTrack),
                ToRGB(System.Drawing.SystemColors.ControlDarkDark),
                ToRGB(System.Drawing.SystemColors.ControlLightLight),
                ToRGB(System.Drawing.Color.Lavender),
                ToRGB(System.Drawing.Color.Goldenrod),
                ToRGB(System.Drawing.Color.AliceBlue),
                ToRGB(System.Drawing.Color.PapayaWhip)
            };
        }

        /// <summary>
        /// Packs a colour the way ColorDialog.CustomColors expects: red in the low byte, then
        /// green, then blue, with alpha dropped. For example, R=0x12, G=0x34, B=0x56 gives
        /// 0x563412.
        /// </summary>
        protected int ToRGB(Color color)
        {
            return (color.B) << 16 | (color.G) << 8 | (color.R);
        }

        /// <summary>
        /// Disposes the designer's component container, which owns imageList1, before the base
        /// disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It also fixes the input ranges: spTimerInterval runs 50 to 10000 in
        /// steps of 50, and spMaxIdleTime runs 10 to 6000 with an initial value of 300.
        /// LoadDatasource must supply values inside these ranges.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphManPropertiesTab));
            this.label3 = new System.Windows.Forms.Label();
            this.lblGradEdit = new System.Windows.Forms.Label();
            this.rbGraphGrad = new System.Windows.Forms.RadioButton();
            this.rbGraphSingle = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbMarkerGridVisibility = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.ckShowYAxes = new System.Windows.Forms.CheckBox();
            this.ckShowClose = new System.Windows.Forms.CheckBox();
            this.ckShowGridlines = new System.Windows.Forms.CheckBox();
            this.cbLegendStyle = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.ckDigitalOnTop = new System.Windows.Forms.CheckBox();
            this.spTimerInterval = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.spMaxIdleTime = new System.Windows.Forms.NumericUpDown();
            this.ckShowSignalBars = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.ckShowValuesInLegend = new System.Windows.Forms.CheckBox();
            this.ckShowToolbar = new System.Windows.Forms.CheckBox();
            this.cbOrientation = new qualelia.View.Utility.ImageCombo();
            this.label2 = new System.Windows.Forms.Label();
            this.ckSmooth = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.clGraphSingle = new qualelia.View.Utility.ButtonColorEdit();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.clBack = new qualelia.View.Utility.ButtonColorEdit();
            this.clAxis = new qualelia.View.Utility.ButtonColorEdit();
            this.clGrid = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal15 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal14 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal13 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal12 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal7 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal6 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal5 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal4 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal11 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal10 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal9 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal8 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal3 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal2 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal1 = new qualelia.View.Utility.ButtonColorEdit();
            this.label6 = new System.Windows.Forms.Label();
            this.btSignal0 = new qualelia.View.Utility.ButtonColorEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lbFontTextDescr = new System.Windows.Forms.Label();
            this.lblFontText = new System.Windows.Forms.Label();
            this.lblFontLegend = new System.Windows.Forms.Label();
            this.lblFontAxis = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spTimerInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spMaxIdleTime)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lblGradEdit
            // 
            resources.ApplyResources(this.lblGradEdit, "lblGradEdit");
            this.lblGradEdit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblGradEdit.Name = "lblGradEdit";
            // 
            // rbGraphGrad
            // 
            resources.ApplyResources(this.rbGraphGrad, "rbGraphGrad");
            this.rbGraphGrad.Name = "rbGraphGrad";
            // 
            // rbGraphSingle
            // 
            resources.ApplyResources(this.rbGraphSingle, "rbGraphSingle");
            this.rbGraphSingle.Name = "rbGraphSingle";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.cbMarkerGridVisibility);
            this.groupBox1.Controls.Add(this.label14);
            this.groupBox1.Controls.Add(this.ckShowYAxes);
            this.groupBox1.Controls.Add(this.ckShowClose);
            this.groupBox1.Controls.Add(this.ckShowGridlines);
            this.groupBox1.Controls.Add(this.cbLegendStyle);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.ckDigitalOnTop);
            this.groupBox1.Controls.Add(this.spTimerInterval);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.spMaxIdleTime);
            this.groupBox1.Controls.Add(this.ckShowSignalBars);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.ckShowValuesInLegend);
            this.groupBox1.Controls.Add(this.ckShowToolbar);
            this.groupBox1.Controls.Add(this.cbOrientation);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.ckSmooth);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // cbMarkerGridVisibility
            // 
            this.cbMarkerGridVisibility.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMarkerGridVisibility.FormattingEnabled = true;
            resources.ApplyResources(this.cbMarkerGridVisibility, "cbMarkerGridVisibility");
            this.cbMarkerGridVisibility.Name = "cbMarkerGridVisibility";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // ckShowYAxes
            // 
            resources.ApplyResources(this.ckShowYAxes, "ckShowYAxes");
            this.ckShowYAxes.Name = "ckShowYAxes";
            // 
            // ckShowClose
            // 
            resources.ApplyResources(this.ckShowClose, "ckShowClose");
            this.ckShowClose.Name = "ckShowClose";
            // 
            // ckShowGridlines
            // 
            resources.ApplyResources(this.ckShowGridlines, "ckShowGridlines");
            this.ckShowGridlines.Name = "ckShowGridlines";
            // 
            // cbLegendStyle
            // 
            this.cbLegendStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLegendStyle.FormattingEnabled = true;
            resources.ApplyResources(this.cbLegendStyle, "cbLegendStyle");
            this.cbLegendStyle.Name = "cbLegendStyle";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // ckDigitalOnTop
            // 
            resources.ApplyResources(this.ckDigitalOnTop, "ckDigitalOnTop");
            this.ckDigitalOnTop.Name = "ckDigitalOnTop";
            // 
            // spTimerInterval
            // 
            this.spTimerInterval.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            resources.ApplyResources(this.spTimerInterval, "spTimerInterval");
            this.spTimerInterval.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.spTimerInterval.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.spTimerInterval.Name = "spTimerInterval";
            this.spTimerInterval.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // spMaxIdleTime
            // 
            resources.ApplyResources(this.spMaxIdleTime, "spMaxIdleTime");
            this.spMaxIdleTime.Maximum = new decimal(new int[] {
            6000,
            0,
            0,
            0});
            this.spMaxIdleTime.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.spMaxIdleTime.Name = "spMaxIdleTime";
            this.spMaxIdleTime.Value = new decimal(new int[] {
            300,
            0,
            0,
            0});
            // 
            // ckShowSignalBars
            // 
            resources.ApplyResources(this.ckShowSignalBars, "ckShowSignalBars");
            this.ckShowSignalBars.Name = "ckShowSignalBars";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // ckShowValuesInLegend
            // 
            resources.ApplyResources(this.ckShowValuesInLegend, "ckShowValuesInLegend");
            this.ckShowValuesInLegend.Name = "ckShowValuesInLegend";
            // 
            // ckShowToolbar
            // 
            resources.ApplyResources(this.ckShowToolbar, "ckShowToolbar");
            this.ckShowToolbar.Name = "ckShowToolbar";
            // 
            // cbOrientation
            // 
            this.cbOrientation.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbOrientation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbOrientation, "cbOrientation");
            this.cbOrientation.Name = "cbOrientation";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // ckSmooth
            // 
            resources.ApplyResources(this.ckSmooth, "ckSmooth");
            this.ckSmooth.Name = "ckSmooth";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.clGraphSingle);
            this.groupBox2.Controls.Add(this.clBack);
            this.groupBox2.Controls.Add(this.clAxis);
            this.groupBox2.Controls.Add(this.clGrid);
            this.groupBox2.Controls.Add(this.lblGradEdit);
            this.groupBox2.Controls.Add(this.btSignal15);
            this.groupBox2.Controls.Add(this.btSignal14);
            this.groupBox2.Controls.Add(this.btSignal13);
            this.groupBox2.Controls.Add(this.btSignal12);
            this.groupBox2.Controls.Add(this.btSignal7);
            this.groupBox2.Controls.Add(this.btSignal6);
            this.groupBox2.Controls.Add(this.btSignal5);
            this.groupBox2.Controls.Add(this.btSignal4);
            this.groupBox2.Controls.Add(this.btSignal11);
            this.groupBox2.Controls.Add(this.btSignal10);
            this.groupBox2.Controls.Add(this.btSignal9);
            this.groupBox2.Controls.Add(this.btSignal8);
            this.groupBox2.Controls.Add(this.btSignal3);
            this.groupBox2.Controls.Add(this.btSignal2);
            this.groupBox2.Controls.Add(this.btSignal1);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.btSignal0);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.rbGraphSingle);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.rbGraphGrad);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // clGraphSingle
            // 
            this.clGraphSingle.AllowTransparant = false;
            this.clGraphSingle.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.clGraphSingle, "clGraphSingle");
            this.clGraphSingle.Name = "clGraphSingle";
            this.clGraphSingle.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.clGraphSingle.Click += new System.EventHandler(this.clGraphSingle_Click);
            // 
            // colorDialog1
            // 
            this.colorDialog1.FullOpen = true;
            // 
            // clBack
            // 
            this.clBack.AllowTransparant = false;
            this.clBack.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.clBack, "clBack");
            this.clBack.Name = "clBack";
            this.clBack.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // clAxis
            // 
            this.clAxis.AllowTransparant = false;
            this.clAxis.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.clAxis, "clAxis");
            this.clAxis.Name = "clAxis";
            this.clAxis.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // clGrid
            // 
            this.clGrid.AllowTransparant = false;
            this.clGrid.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.clGrid, "clGrid");
            this.clGrid.Name = "clGrid";
            this.clGrid.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal15
            // 
            this.btSignal15.AllowTransparant = false;
            this.btSignal15.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal15, "btSignal15");
            this.btSignal15.Name = "btSignal15";
            this.btSignal15.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal14
            // 
            this.btSignal14.AllowTransparant = false;
            this.btSignal14.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal14, "btSignal14");
            this.btSignal14.Name = "btSignal14";
            this.btSignal14.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal13
            // 
            this.btSignal13.AllowTransparant = false;
            this.btSignal13.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal13, "btSignal13");
            this.btSignal13.Name = "btSignal13";
            this.btSignal13.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal12
            // 
            this.btSignal12.AllowTransparant = false;
            this.btSignal12.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal12, "btSignal12");
            this.btSignal12.Name = "btSignal12";
            this.btSignal12.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal7
            // 
            this.btSignal7.AllowTransparant = false;
            this.btSignal7.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal7, "btSignal7");
            this.btSignal7.Name = "btSignal7";
            this.btSignal7.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal6
            // 
            this.btSignal6.AllowTransparant = false;
            this.btSignal6.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal6, "btSignal6");
            this.btSignal6.Name = "btSignal6";
            this.btSignal6.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal5
            // 
            this.btSignal5.AllowTransparant = false;
            this.btSignal5.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal5, "btSignal5");
            this.btSignal5.Name = "btSignal5";
            this.btSignal5.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal4
            // 
            this.btSignal4.AllowTransparant = false;
            this.btSignal4.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal4, "btSignal4");
            this.btSignal4.Name = "btSignal4";
            this.btSignal4.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal11
            // 
            this.btSignal11.AllowTransparant = false;
            this.btSignal11.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal11, "btSignal11");
            this.btSignal11.Name = "btSignal11";
            this.btSignal11.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal10
            // 
            this.btSignal10.AllowTransparant = false;
            this.btSignal10.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal10, "btSignal10");
            this.btSignal10.Name = "btSignal10";
            this.btSignal10.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal9
            // 
            this.btSignal9.AllowTransparant = false;
            this.btSignal9.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal9, "btSignal9");
            this.btSignal9.Name = "btSignal9";
            this.btSignal9.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal8
            // 
            this.btSignal8.AllowTransparant = false;
            this.btSignal8.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal8, "btSignal8");
            this.btSignal8.Name = "btSignal8";
            this.btSignal8.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal3
            // 
            this.btSignal3.AllowTransparant = false;
            this.btSignal3.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal3, "btSignal3");
            this.btSignal3.Name = "btSignal3";
            this.btSignal3.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal2
            // 
            this.btSignal2.AllowTransparant = false;
            this.btSignal2.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal2, "btSignal2");
            this.btSignal2.Name = "btSignal2";
            this.btSignal2.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // btSignal1
            // 
            this.btSignal1.AllowTransparant = false;
            this.btSignal1.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal1, "btSignal1");
            this.btSignal1.Name = "btSignal1";
            this.btSignal1.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // btSignal0
            // 
            this.btSignal0.AllowTransparant = false;
            this.btSignal0.ColorDialog = this.colorDialog1;
            resources.ApplyResources(this.btSignal0, "btSignal0");
            this.btSignal0.Name = "btSignal0";
            this.btSignal0.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.lbFontTextDescr);
            this.groupBox3.Controls.Add(this.lblFontText);
            this.groupBox3.Controls.Add(this.lblFontLegend);
            this.groupBox3.Controls.Add(this.lblFontAxis);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // lbFontTextDescr
            // 
            resources.ApplyResources(this.lbFontTextDescr, "lbFontTextDescr");
            this.lbFontTextDescr.Name = "lbFontTextDescr";
            // 
            // lblFontText
            // 
            resources.ApplyResources(this.lblFontText, "lblFontText");
            this.lblFontText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblFontText.Name = "lblFontText";
            // 
            // lblFontLegend
            // 
            resources.ApplyResources(this.lblFontLegend, "lblFontLegend");
            this.lblFontLegend.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblFontLegend.Name = "lblFontLegend";
            // 
            // lblFontAxis
            // 
            resources.ApplyResources(this.lblFontAxis, "lblFontAxis");
            this.lblFontAxis.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblFontAxis.Name = "lblFontAxis";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            resources.ApplyResources(this.imageList1, "imageList1");
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Name = "GraphManPropertiesTab";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spTimerInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spMaxIdleTime)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Changing the gradient selects gradient mode, so SaveDatasource takes gradEdit.Blend.
        /// </summary>
        void gradEdit_ValueChanged(object sender, EventArgs e)
        {
            rbGraphGrad.Checked = true;
        }

        /// <summary>
        /// Clicking the single-colour button selects single mode, so SaveDatasource builds a flat
        /// blend from it.
        /// </summary>
        void clGraphSingle_Click(object sender, EventArgs e)
        {
            rbGraphSingle.Checked = true;
        }

        /// <summary>
        /// In preferences mode, a datasource that is not a PrefGraphMan throws
        /// InvalidCastException. Otherwise the "as" cast yields null for a wrong type, and reading
        /// Config then throws NullReferenceException.
        /// </summary>
        public void LoadDatasource(object datasource, bool bPreferences)
        {
            this.bPreferences = bPreferences;
            if (bPreferences)
                config = (PrefGraphMan)datasource;
            else
            {
                GraphManager recorder = datasource as GraphManager;
                config = recorder.Config;
            }
            ckSmooth.Checked = config.DrawMode == qualelia.View.Common.PaintMode.HighQuality;
            ckShowToolbar.Checked = config.ShowToolbar ;
            ckShowSignalBars.Checked = config.ShowSignalBars;
            ckShowClose.Checked = config.ShowGripper;
            ckShowGridlines.Checked = config.ShowGridLines;
            ckShowYAxes.Checked = config.ShowYAxis;
            // The enum value must be below the item count, or setting SelectedIndex throws
            // ArgumentOutOfRangeException.
            cbMarkerGridVisibility.SelectedIndex = (int)config.MarkerGridVisibility;
            ckShowValuesInLegend.Checked = config.ShowValuesInLegend;
            cbLegendStyle.SelectedIndex = (int)config.LegendStyle;
            ckDigitalOnTop.Checked = config.ShowDigitalOnTop;
            cbOrientation.SelectedIndex = (int)config.LayoutType;
            // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum.
            // UpdateTime must therefore be 50 to 10000 ms, and MaxIdleTime 10 to 6000 s.
            this.spTimerInterval.Minimum = 50;
            // The int cast truncates, so an idle time of 90.7 s shows as 90.
            this.spMaxIdleTime.Value = (int)config.MaxIdleTime.TotalSeconds;
            this.spTimerInterval.Value = (int)config.UpdateTime.TotalMilliseconds;
            // The background counts as single-coloured when every stop equals its predecessor. For
            // example, {Red, Red, Red} is single and {Red, Blue} is a gradient. A one-stop blend
            // is also single, because the loop never runs.
            bool bSingle = true;
            
            for (int i = 1; i < config.BackColor.Colors.Length; i++)
            {
                if (config.BackColor.Colors[i - 1] != config.BackColor.Colors[i])
                {
                    bSingle = false;
                    break;
                }
            }

            // Seeding the single-colour button from the first stop, even in gradient mode, lets
            // the user switch modes without starting from white. This read requires Colors to have
            // at least one entry.
            clGraphSingle.SelectedColor = config.BackColor.Colors[0];
            gradEdit.Blend = config.BackColor;
            // Both radio buttons are set explicitly, because they must reflect the loaded blend
            // rather than whatever a previous load or edit left checked.
            if (bSingle)
            {
                rbGraphSingle.Checked = true; 
                rbGraphGrad.Checked = false;                
            }
            else
            {
                rbGraphSingle.Checked = false;
                rbGraphGrad.Checked = true; 
            }

            clBack.SelectedColor = config.BackgroundColor;
            clGrid.SelectedColor = config.GridColor;
            clAxis.SelectedColor = config.AxisColor;
            for (int i = 0; i < config.SignalColors.Length; i++)
                clSignals[i].SelectedColor = config.SignalColors[i];
            edFontAxis.Value = config.AxisFont;
            edFontLegend.Value = config.LegendFont;
            edFontText.Value = config.TextFont;
            // The text font row is shown only in PlrMode. Setting the height to edFontText.Top,
            // which is measured inside groupBox3, crops the group box just above that row.
            if (!config.PlrMode)
            {
                edFontText.Visible = false;
                lbFontTextDescr.Visible = false;
                groupBox3.Height = edFontText.Top;
            }
        }

        /// <summary>
        /// Writes every control back into the object chosen by LoadDatasource, so it must not be
        /// called before a load.
        /// </summary>
        public void SaveDatasource(bool bApplyToPreferences)
        {
            config.DrawMode = ckSmooth.Checked ? qualelia.View.Common.PaintMode.HighQuality :
                        qualelia.View.Common.PaintMode.HighSpeed;
            config.ShowToolbar = ckShowToolbar.Checked;
            config.ShowValuesInLegend = ckShowValuesInLegend.Checked;
            config.LegendStyle = (LegendStyle)this.cbLegendStyle.SelectedIndex;
            config.ShowDigitalOnTop = ckDigitalOnTop.Checked;
            config.LayoutType = (LayoutType)(cbOrientation.SelectedIndex);
            // Convert.ToInt32 rounds the decimal; the spinners hold whole numbers, so nothing is
            // lost here.
            int t = Convert.ToInt32(spMaxIdleTime.Value);
            config.MaxIdleTime = TimeSpan.FromSeconds(t);
            config.ShowSignalBars = ckShowSignalBars.Checked;
            t = Convert.ToInt32(spTimerInterval.Value);
            config.UpdateTime = TimeSpan.FromMilliseconds(t);
			config.ShowGripper = ckShowClose.Checked;
            config.ShowGridLines = ckShowGridlines.Checked;
            config.ShowYAxis = ckShowYAxes.Checked;
            config.MarkerGridVisibility = (MarkerGridVisibility)cbMarkerGridVisibility.SelectedIndex;
            // Single mode stores a two-stop blend with the same colour at positions 0 and 1. On
            // the next load, the equal-stop check recognises this and restores single mode.
            if (rbGraphSingle.Checked)
            {
                ColorBlend cb = new ColorBlend(2);
                cb.Positions[0] = 0f;
                cb.Positions[1] = 1.0f;
                cb.Colors[0] = cb.Colors[1] = clGraphSingle.SelectedColor;
                config.BackColor = cb;
            }
            else
                config.BackColor = gradEdit.Blend;
            config.BackgroundColor = clBack.SelectedColor;
            config.GridColor = clGrid.SelectedColor;
            config.AxisColor = clAxis.SelectedColor;
            for (int i = 0; i < config.SignalColors.Length; i++)
                config.SignalColors[i] = clSignals[i].SelectedColor;
            config.AxisFont = (Font)edFontAxis.Value;
            config.LegendFont = (Font)edFontLegend.Value;
            // Outside PlrMode the text font editor is hidden, so config keeps its existing
            // TextFont instead of taking an unedited value.
            if (config.PlrMode)
            {
                config.TextFont = (Font)edFontText.Value;
            }
            // Copying to the defaults applies only when a chart's config was edited and the caller
            // asks for it. It stores config.Clone(), not config itself. In preferences mode config
            // already is the defaults object, so bApplyToPreferences is ignored.
            if (!bPreferences)
            {
                if (bApplyToPreferences)
                {
                    Preferences.GraphMan = config.Clone();
                }
            }
        }

        #region IViewPreferencesNode Members

        /// <summary>
        /// Every instance reports the same node name, taken from the static DisplayName.
        /// </summary>
        public string NodeName
        {
            get { return DisplayName; }
        }

        public Image NodeImage
        {
            get { return Image; }
        }

        /// <summary>
        /// The page itself is the control that the preferences tree shows.
        /// </summary>
        public Control PreferencesControl
        {
            get
            {
                return this;
            }
        }

        public List<qualelia.Client.View.IViewPreferencesNode> Nodes
        {
            get { return nodes; }
        }

        #endregion

        internal static string DisplayName
        {
            get { return qualelia.View.Properties.Resources.Recorder; }
        }

        /// <summary>
        /// Takes the entry at index 3 of Preferences.ImageList, which throws if that list holds
        /// fewer than four images.
        /// </summary>
        internal static System.Drawing.Image Image
        {
            get 
            {
                return Preferences.ImageList.Images[3];
            }
        }

        /// <summary>
        /// A fixed help page name, shared by all instances.
        /// </summary>
        internal static string HelpTopic
        {
            get { return @"629.htm"; }
        }
    }
}
