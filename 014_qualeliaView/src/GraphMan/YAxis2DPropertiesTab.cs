/*
 * Edits the Y axis settings of a 2D graph, either as default preferences or for one live axis.
 * LoadDatasource picks the target from the bPreferences flag and copies its PrefYAxis2D values
 * into the controls, clamping numbers to each spinner's range. SaveDatasource writes them back
 * and, for a live axis, reapplies auto or manual scaling. The min and max fields are
 * DynamicValueEditor controls swapped in for designer placeholders. Editing either one switches
 * the page to manual scaling, except while LoadDatasource fills them. Manual tick settings are
 * enabled only while manual scaling is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.Client;
using qualelia.View.Common;
using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    internal class YAxis2DPropertiesTab : UserControl, IViewPropertiesNode
    {
        private Label label1;
        private ComboBox cbDisplayMode;
        private Label label2;
        private RadioButton rbAutoscale;
        private RadioButton rbManualscale;
        private TextBox tbMinTemp;
        private TextBox tbMaxTemp;
        private Label lbMin;
        private Label lbMax;
        private DynamicValueEditor tbMin;
        private DynamicValueEditor tbMax;
        private CheckBox ckUseManual;
        private Label label3;
        private TextBox tbManualRef;
        private NumericUpDown spManualMinor;
        private TextBox tbManualMajor;
        private Label label4;
        private Label label5;
        private Panel pnlManualGrid;
        private Label label6;
        private Label label7;
        private FormattedNumericUpDown spFirstZone;
        private FormattedNumericUpDown spZoneWidth;
        private Label label8;
        private Container components = null;

        /// <summary>
        /// True when the datasource is a PrefYAxis2D. In that case yAxis stays null and no live
        /// axis is rescaled on save.
        /// </summary>
        private bool bPreferences;
        private YAxis yAxis;
        /// <summary>
        /// For a live axis this is the axis's own Config object, so SaveDatasource writes straight
        /// into it.
        /// </summary>
        private PrefYAxis2D prefAxis;
        private bool bIgnoreChanges;

        public YAxis2DPropertiesTab(IViewHost host)
        {
            InitializeComponent();
        
            // The item order must match the ScientificMode values, because SelectedIndex is cast
            // to and from that enum.
            cbDisplayMode.Items[0] = Properties.Resources.strAuto;
            cbDisplayMode.Items[1] = Properties.Resources.strAlways;
            cbDisplayMode.Items[2] = Properties.Resources.strNever;

            // This must run after InitializeComponent, because the placeholders need a parent to
            // be swapped out of.
            tbMin = ReplaceWithDynamicValueEditor(tbMinTemp, ChannelTreeFilter.RealTime, host);
			tbMin.ValueChanged += new qualelia.View.Utility.CustomCombo.ValueChangedHandler(OnMinMaxValueChanged);
            tbMax = ReplaceWithDynamicValueEditor(tbMaxTemp, ChannelTreeFilter.RealTime, host);
			tbMax.ValueChanged += new qualelia.View.Utility.CustomCombo.ValueChangedHandler(OnMinMaxValueChanged);

            // Syncs the panel with the radio button's starting state, since CheckedChanged has not
            // fired yet.
            pnlManualGrid.Enabled = rbManualscale.Checked;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// The editor takes over the placeholder's position, size and tab order. The placeholder is
        /// then removed from its parent and disposed, so tbMinTemp and tbMaxTemp must not be used
        /// afterwards.
        /// </summary>
        private DynamicValueEditor ReplaceWithDynamicValueEditor(Control ctrl, ChannelTreeFilter filter, IViewHost host)
        {
            DynamicValueEditor dvEdit = new DynamicValueEditor(host as IViewHost2);
            dvEdit.Location = ctrl.Location;
            dvEdit.Size = ctrl.Size;
            dvEdit.TabIndex = ctrl.TabIndex;
            dvEdit.Tree.Filter = filter;
            Control container = ctrl.Parent;
            container.Controls.Remove(ctrl);
            container.Controls.Add(dvEdit);
            ctrl.Dispose();
			return dvEdit;
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YAxis2DPropertiesTab));
            this.label1 = new System.Windows.Forms.Label();
            this.cbDisplayMode = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.rbAutoscale = new System.Windows.Forms.RadioButton();
            this.rbManualscale = new System.Windows.Forms.RadioButton();
            this.lbMin = new System.Windows.Forms.Label();
            this.lbMax = new System.Windows.Forms.Label();
            this.tbMinTemp = new System.Windows.Forms.TextBox();
            this.tbMaxTemp = new System.Windows.Forms.TextBox();
            this.ckUseManual = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbManualRef = new System.Windows.Forms.TextBox();
            this.spManualMinor = new System.Windows.Forms.NumericUpDown();
            this.tbManualMajor = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.pnlManualGrid = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.spFirstZone = new qualelia.View.Utility.FormattedNumericUpDown();
            this.spZoneWidth = new qualelia.View.Utility.FormattedNumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.spManualMinor)).BeginInit();
            this.pnlManualGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spFirstZone)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spZoneWidth)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbDisplayMode
            // 
            resources.ApplyResources(this.cbDisplayMode, "cbDisplayMode");
            this.cbDisplayMode.Items.AddRange(new object[] {
            resources.GetString("cbDisplayMode.Items"),
            resources.GetString("cbDisplayMode.Items1"),
            resources.GetString("cbDisplayMode.Items2")});
            this.cbDisplayMode.Name = "cbDisplayMode";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // rbAutoscale
            // 
            resources.ApplyResources(this.rbAutoscale, "rbAutoscale");
            this.rbAutoscale.Name = "rbAutoscale";
            // 
            // rbManualscale
            // 
            resources.ApplyResources(this.rbManualscale, "rbManualscale");
            this.rbManualscale.Name = "rbManualscale";
            this.rbManualscale.CheckedChanged += new System.EventHandler(this.rbManualscale_CheckedChanged);
            // 
            // lbMin
            // 
            resources.ApplyResources(this.lbMin, "lbMin");
            this.lbMin.Name = "lbMin";
            // 
            // lbMax
            // 
            resources.ApplyResources(this.lbMax, "lbMax");
            this.lbMax.Name = "lbMax";
            // 
            // tbMinTemp
            // 
            resources.ApplyResources(this.tbMinTemp, "tbMinTemp");
            this.tbMinTemp.Name = "tbMinTemp";
            // 
            // tbMaxTemp
            // 
            resources.ApplyResources(this.tbMaxTemp, "tbMaxTemp");
            this.tbMaxTemp.Name = "tbMaxTemp";
            // 
            // ckUseManual
            // 
            resources.ApplyResources(this.ckUseManual, "ckUseManual");
            this.ckUseManual.Name = "ckUseManual";
            this.ckUseManual.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tbManualRef
            // 
            resources.ApplyResources(this.tbManualRef, "tbManualRef");
            this.tbManualRef.Name = "tbManualRef";
            // 
            // spManualMinor
            // 
            resources.ApplyResources(this.spManualMinor, "spManualMinor");
            this.spManualMinor.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.spManualMinor.Name = "spManualMinor";
            // 
            // tbManualMajor
            // 
            resources.ApplyResources(this.tbManualMajor, "tbManualMajor");
            this.tbManualMajor.Name = "tbManualMajor";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // pnlManualGrid
            // 
            this.pnlManualGrid.Controls.Add(this.label5);
            this.pnlManualGrid.Controls.Add(this.ckUseManual);
            this.pnlManualGrid.Controls.Add(this.label4);
            this.pnlManualGrid.Controls.Add(this.label3);
            this.pnlManualGrid.Controls.Add(this.tbManualMajor);
            this.pnlManualGrid.Controls.Add(this.tbManualRef);
            this.pnlManualGrid.Controls.Add(this.spManualMinor);
            resources.ApplyResources(this.pnlManualGrid, "pnlManualGrid");
            this.pnlManualGrid.Name = "pnlManualGrid";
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
            // spFirstZone
            // 
            resources.ApplyResources(this.spFirstZone, "spFirstZone");
            this.spFirstZone.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.spFirstZone.Minimum = new decimal(new int[] {
            1000000000,
            0,
            0,
            -2147483648});
            this.spFirstZone.Name = "spFirstZone";
            this.spFirstZone.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.ciDouble;
            // 
            // spZoneWidth
            // 
            resources.ApplyResources(this.spZoneWidth, "spZoneWidth");
            this.spZoneWidth.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.spZoneWidth.Minimum = new decimal(new int[] {
            1000000,
            0,
            0,
            -2147483648});
            this.spZoneWidth.Name = "spZoneWidth";
            this.spZoneWidth.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.ciDouble;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // YAxis2DPropertiesTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.spZoneWidth);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.spFirstZone);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.tbMinTemp);
            this.Controls.Add(this.tbMaxTemp);
            this.Controls.Add(this.lbMax);
            this.Controls.Add(this.lbMin);
            this.Controls.Add(this.rbManualscale);
            this.Controls.Add(this.rbAutoscale);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbDisplayMode);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pnlManualGrid);
            this.Name = "YAxis2DPropertiesTab";
            ((System.ComponentModel.ISupportInitialize)(this.spManualMinor)).EndInit();
            this.pnlManualGrid.ResumeLayout(false);
            this.pnlManualGrid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spFirstZone)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spZoneWidth)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        #region IViewPropertiesNode Members

        public void LoadDatasource(object datasource, bool bPreferences)
        {
            // Set first so that assigning tbMin and tbMax below does not reach
            // OnMinMaxValueChanged and force manual scaling.
            bIgnoreChanges = true;
            this.bPreferences = bPreferences;
            if (bPreferences)
            {
                yAxis = null;
                prefAxis = datasource as PrefYAxis2D;
            }
            else
            {
                yAxis = datasource as YAxis;
                // In live mode the datasource must be a YAxis, otherwise yAxis is null and this
                // line throws.
                prefAxis = yAxis.Config as PrefYAxis2D;
            }

            cbDisplayMode.SelectedIndex = (int)prefAxis.DisplayMode;
            // Values are clamped because NumericUpDown throws on an out-of-range Value. For
            // example, a FirstZone of 2e9 loads as 1e9, since the range is ±1e9; ZoneWidth is
            // limited to ±1e6.
            spFirstZone.Value = new decimal(Math.Min((double)spFirstZone.Maximum, Math.Max((double)spFirstZone.Minimum, prefAxis.FirstZone)));
            spZoneWidth.Value = new decimal(Math.Min((double)spZoneWidth.Maximum, Math.Max((double)spZoneWidth.Minimum, prefAxis.ZoneWidth)));
            rbAutoscale.Checked = prefAxis.ScaleMode == ScaleModeEnum.Auto;
            rbManualscale.Checked = prefAxis.ScaleMode == ScaleModeEnum.Manual;
            ckUseManual.Checked = prefAxis.UseManualTicks;
            tbManualRef.Text = prefAxis.ManualTickReference.ToString();
            tbManualMajor.Text = prefAxis.ManualTickMajorStep.ToString();
            // The minor tick count is clamped to 0..20, so 25 loads as 20.
            spManualMinor.Value = Math.Min(spManualMinor.Maximum, Math.Max(spManualMinor.Minimum, prefAxis.ManualTickNrMinor));

            if (bPreferences)
            {
                tbMin.DynamicValue = prefAxis.ManualScaleMin;
                tbMax.DynamicValue = prefAxis.ManualScaleMax;
            }
            else
            {
                if (yAxis.ScaleMode == ScaleModeEnum.Manual)
                {
                    tbMin.DynamicValue = yAxis.DynamicMinConfig.Clone();
                    tbMax.DynamicValue = yAxis.DynamicMaxConfig.Clone();
                }
                else
                {
                    // In auto mode the editors are seeded with the axis's current manual scale, X
                    // as the minimum and Y as the maximum, set as the default values of the
                    // dynamic configs.
                    ScaleDouble sc = (ScaleDouble)yAxis.ManualScale;
                    PrefDynamicValue pMin = yAxis.DynamicMinConfig.Clone();
                    pMin.DefaultValue = sc.X;
                    tbMin.DynamicValue = pMin;
                    PrefDynamicValue pMax = yAxis.DynamicMaxConfig.Clone();
                    pMax.DefaultValue = sc.Y;
                    tbMax.DynamicValue = pMax;
                }
            }
            bIgnoreChanges = false;
        }

        public void SaveDatasource(bool bApplyToPreferences)
        {
            prefAxis.DisplayMode = (ScientificMode)cbDisplayMode.SelectedIndex;
            prefAxis.FirstZone = Convert.ToDouble(spFirstZone.Value);
            prefAxis.ZoneWidth = Convert.ToDouble(spZoneWidth.Value);
            // Min and max are stored whichever scale mode is selected.
            prefAxis.ManualScaleMin = tbMin.DynamicValue;
            prefAxis.ManualScaleMax = tbMax.DynamicValue;
            if (rbAutoscale.Checked)
                prefAxis.ScaleMode = ScaleModeEnum.Auto;
            else
                prefAxis.ScaleMode = ScaleModeEnum.Manual;
            prefAxis.UseManualTicks = ckUseManual.Checked;
            double val;
            // Text that does not parse leaves the stored value unchanged.
            if (double.TryParse(tbManualRef.Text, out val))
                prefAxis.ManualTickReference = val;
            if (double.TryParse(tbManualMajor.Text, out val))
            {
                // A zero or negative major step is stored as 1, so "-5" saves as 1.
                if (val <= 0)  //minor tick 0 is allowed
                    val = 1;
                prefAxis.ManualTickMajorStep = val;
            }
            prefAxis.ManualTickNrMinor = Convert.ToInt32(spManualMinor.Value);

            // A clone goes to Preferences.YAxis2D only when a live axis is being edited.
            if (bApplyToPreferences && !bPreferences)
                Preferences.YAxis2D = prefAxis.Clone() as PrefYAxis2D;

            // Runs after every field has been written, so the axis rescales with the saved mode.
            if (yAxis != null)
            {
                if (prefAxis.ScaleMode == ScaleModeEnum.Auto)
                    yAxis.AutoScale();
                else if (prefAxis.ScaleMode == ScaleModeEnum.Manual)
                    yAxis.EnableManualScale();
            }
        }



		#endregion

		#region IViewPreferencesNode Members

		public string NodeName
		{
			get { return DisplayName; }
		}

		public Image NodeImage
		{
			get { return Image; }
		}

		public Control PreferencesControl
		{
			get { return this; }
		}

		/// <summary>
		/// This page has no child nodes, so the list stays empty.
		/// </summary>
		private List<IViewPreferencesNode> nodes = new List<IViewPreferencesNode>();

		public List<IViewPreferencesNode> Nodes
		{
			get { return nodes; }
		}
		#endregion


        #region static
        /// <summary>
        /// These supply NodeName and NodeImage.
        /// </summary>
        internal static string DisplayName { get { return Properties.Resources.Recorder_YAxis; } }
        internal static System.Drawing.Image Image { get { return Preferences.ImageList.Images[1]; } }
        internal static string HelpTopic
        {
            get { return "632.htm"; }
        }
        #endregion

		private void OnMinMaxValueChanged(object sender, qualelia.View.Utility.CustomCombo.EventArgsValueChanged e)
		{
			if (bIgnoreChanges)
				return;
			// Editing min or max implies manual scaling. Checking this button also enables the
			// manual grid panel through rbManualscale_CheckedChanged.
			rbManualscale.Checked = true;
		}

		private void rbManualscale_CheckedChanged(object sender, EventArgs e)
		{
			// Fires on both check and uncheck, because selecting rbAutoscale unchecks this button.
			this.pnlManualGrid.Enabled = rbManualscale.Checked;
		}

	}
}
