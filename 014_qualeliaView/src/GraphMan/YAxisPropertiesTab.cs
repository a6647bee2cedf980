/*
 * Properties page that edits a y-axis's display mode, scale mode, manual min/max and manual tick
 * grid, either on a live YAxis (through its Config) or on a preferences PrefYAxis. LoadDatasource
 * fills the controls while bIgnoreChanges is set, so the min/max editors' change events do not
 * force manual mode. SaveDatasource writes back into the same PrefYAxis, can copy it to the global
 * preferences, and switches a live axis to manual scaling. Editing min or max selects Manual, and
 * the manual grid panel is enabled only while Manual is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using qualelia.View.Common;
using qualelia.Client.View;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Summary description for YAxisPropertiesTab.
    /// </summary>
    class YAxisPropertiesTab : UserControl, IViewPropertiesNode, IViewPreferencesNode
    {
        #region components
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbDisplayMode;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton rbAutoscale;
        private System.Windows.Forms.RadioButton rbManualscale;
        private System.Windows.Forms.TextBox tbMinTemp;
        private System.Windows.Forms.TextBox tbMaxTemp;
        private System.Windows.Forms.RadioButton rbDynAutoscale;
        private System.Windows.Forms.RadioButton rbDynAutoIncrOnly;
        private System.Windows.Forms.Label lbMin;
        private System.Windows.Forms.Label lbMax;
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
        private System.ComponentModel.Container components;
        #endregion

        #region fields
        bool bPreferences; //preferences or manager config
        YAxis yAxis;
        PrefYAxis prefAxis; //yAxis config or preferences
        /// <summary>
        /// Set during LoadDatasource so programmatic min/max changes do not check the Manual radio
        /// button.
        /// </summary>
        bool bIgnoreChanges;
        List<IViewPreferencesNode> nodes = new List<IViewPreferencesNode>();
        #endregion

        #region constructor

        public YAxisPropertiesTab(IViewHost host)
        {
            InitializeComponent();
            // Items are replaced by index, and the selected index is cast to and from DisplayMode,
            // so the item order must match that enum.
            cbDisplayMode.Items[0] = Properties.Resources.strAuto;
            cbDisplayMode.Items[1] = Properties.Resources.strAlways;
            cbDisplayMode.Items[2] = Properties.Resources.strNever;

            // The designer text boxes are placeholders, swapped at runtime for double-filtered
            // value editors.
            tbMin = ReplaceWithDynamicValueEditor(tbMinTemp, ChannelTreeFilter.DoubleFilter, host);
            tbMin.ValueChanged += new qualelia.View.Utility.CustomCombo.ValueChangedHandler(OnMinMaxValueChanged);
            tbMax = ReplaceWithDynamicValueEditor(tbMaxTemp, ChannelTreeFilter.DoubleFilter, host);
            tbMax.ValueChanged += new qualelia.View.Utility.CustomCombo.ValueChangedHandler(OnMinMaxValueChanged);

            // CheckedChanged only fires on a change, so the panel state is synced once here.
            pnlManualGrid.Enabled = rbManualscale.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    /// <summary>
    /// Puts the editor at the placeholder's location, size and tab index, then removes and disposes
    /// the placeholder. ctrl must already have a parent.
    /// </summary>
    private DynamicValueEditor ReplaceWithDynamicValueEditor(Control ctrl, ChannelTreeFilter filter, IViewHost host)
    {
      DynamicValueEditor tb = new DynamicValueEditor(host as IViewHost2);
      tb.Location = ctrl.Location;
      tb.Size = ctrl.Size;
      tb.TabIndex = ctrl.TabIndex;
      tb.Tree.Filter = filter;
      Control parent = ctrl.Parent;
      parent.Controls.Remove(ctrl);
      parent.Controls.Add(tb);
      ctrl.Dispose();
      return tb;
    }
        #endregion

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YAxisPropertiesTab));
            this.label1 = new System.Windows.Forms.Label();
            this.cbDisplayMode = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.rbAutoscale = new System.Windows.Forms.RadioButton();
            this.rbManualscale = new System.Windows.Forms.RadioButton();
            this.lbMin = new System.Windows.Forms.Label();
            this.lbMax = new System.Windows.Forms.Label();
            this.tbMinTemp = new System.Windows.Forms.TextBox();
            this.tbMaxTemp = new System.Windows.Forms.TextBox();
            this.rbDynAutoscale = new System.Windows.Forms.RadioButton();
            this.rbDynAutoIncrOnly = new System.Windows.Forms.RadioButton();
            this.ckUseManual = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbManualRef = new System.Windows.Forms.TextBox();
            this.spManualMinor = new System.Windows.Forms.NumericUpDown();
            this.tbManualMajor = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.pnlManualGrid = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.spManualMinor)).BeginInit();
            this.pnlManualGrid.SuspendLayout();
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
            // rbDynAutoscale
            // 
            resources.ApplyResources(this.rbDynAutoscale, "rbDynAutoscale");
            this.rbDynAutoscale.Name = "rbDynAutoscale";
            // 
            // rbDynAutoIncrOnly
            // 
            resources.ApplyResources(this.rbDynAutoIncrOnly, "rbDynAutoIncrOnly");
            this.rbDynAutoIncrOnly.Name = "rbDynAutoIncrOnly";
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
            // YAxisPropertiesTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tbMinTemp);
            this.Controls.Add(this.rbDynAutoIncrOnly);
            this.Controls.Add(this.rbDynAutoscale);
            this.Controls.Add(this.tbMaxTemp);
            this.Controls.Add(this.lbMax);
            this.Controls.Add(this.lbMin);
            this.Controls.Add(this.rbManualscale);
            this.Controls.Add(this.rbAutoscale);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbDisplayMode);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pnlManualGrid);
            this.Name = "YAxisPropertiesTab";
            ((System.ComponentModel.ISupportInitialize)(this.spManualMinor)).EndInit();
            this.pnlManualGrid.ResumeLayout(false);
            this.pnlManualGrid.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region implementation

        public void LoadDatasource(object datasource, bool bPreferences)
        {
            bIgnoreChanges = true;
            this.bPreferences = bPreferences;
            if (bPreferences)
            {
                yAxis = null;
                prefAxis = datasource as PrefYAxis;
            }
            else
            {
                // A live axis's Config is edited in place, so SaveDatasource changes the axis
                // directly.
                yAxis = datasource as YAxis;
                prefAxis = yAxis.Config;
            }

            cbDisplayMode.SelectedIndex = (int)prefAxis.DisplayMode;
            rbAutoscale.Checked = prefAxis.ScaleMode == ScaleModeEnum.Auto;
            rbManualscale.Checked = prefAxis.ScaleMode == ScaleModeEnum.Manual;
            rbDynAutoscale.Checked = prefAxis.ScaleMode == ScaleModeEnum.DynamicAuto;
            rbDynAutoIncrOnly.Checked = prefAxis.ScaleMode == ScaleModeEnum.DynamicAutoIncrOnly;

            ckUseManual.Checked = prefAxis.UseManualTicks;
            tbManualRef.Text = prefAxis.ManualTickReference.ToString();
            tbManualMajor.Text = prefAxis.ManualTickMajorStep.ToString();
            // The stored count is clamped to the spin box range, because NumericUpDown rejects
            // values outside Minimum..Maximum.
            spManualMinor.Value = Math.Min(spManualMinor.Maximum, Math.Max(spManualMinor.Minimum, prefAxis.ManualTickNrMinor));

            //set min/max
            if (bPreferences)
            {
                tbMin.DynamicValue = prefAxis.ManualScaleMin;
                tbMax.DynamicValue = prefAxis.ManualScaleMax;
            }
            else
            {
                // When not in manual mode, the editors show cloned dynamic configs whose defaults
                // are the current manual scale range, so the axis configs stay untouched until
                // saved.
                if (yAxis.ScaleMode != ScaleModeEnum.Manual)
                {
                    // Assumes ManualScale is a ScaleDouble.
                    ScaleDouble scale = (ScaleDouble)yAxis.ManualScale;
                    PrefDynamicValue newMin = yAxis.DynamicMinConfig.Clone();
                    newMin.DefaultValue = scale.X;
                    tbMin.DynamicValue = newMin;
                    PrefDynamicValue newMax = yAxis.DynamicMaxConfig.Clone();
                    newMax.DefaultValue = scale.Y;
                    tbMax.DynamicValue = newMax;
                }
                else
                {
                    tbMin.DynamicValue = yAxis.DynamicMinConfig.Clone();
                    tbMax.DynamicValue = yAxis.DynamicMaxConfig.Clone();
                }
            }

            bIgnoreChanges = false;
        }

        public void SaveDatasource(bool bApplyToPreferences)
        {
            prefAxis.DisplayMode = (Common.ScientificMode)cbDisplayMode.SelectedIndex;
            prefAxis.ManualScaleMin = tbMin.DynamicValue;
            prefAxis.ManualScaleMax = tbMax.DynamicValue;

            // If none of the first three buttons is checked, DynamicAutoIncrOnly is stored.
            if(rbAutoscale.Checked)
                prefAxis.ScaleMode = ScaleModeEnum.Auto;
            else if(rbManualscale.Checked)
                prefAxis.ScaleMode = ScaleModeEnum.Manual;
            else if(rbDynAutoscale.Checked)
                prefAxis.ScaleMode = ScaleModeEnum.DynamicAuto;
            else 
                prefAxis.ScaleMode = ScaleModeEnum.DynamicAutoIncrOnly;

            prefAxis.UseManualTicks = ckUseManual.Checked;
            double tempDouble = 0;
            // Text that does not parse leaves the stored reference unchanged.
            if(double.TryParse(tbManualRef.Text, out tempDouble))
                prefAxis.ManualTickReference = tempDouble;
            if(double.TryParse(tbManualMajor.Text, out tempDouble))
            {
                // Zero or negative steps become 1; for example, "-2" is saved as 1.
                if(tempDouble <= 0)
                    tempDouble = 1;
                prefAxis.ManualTickMajorStep = tempDouble;
            }
            prefAxis.ManualTickNrMinor = Convert.ToInt32(spManualMinor.Value);

            //save to preferences if not preferences and applyToPreferences
            if (bApplyToPreferences && !bPreferences)
            {
                if (yAxis.manager.PlrMode)
                    Preferences.PlrYAxis = prefAxis.Clone();
                else
                    Preferences.YAxis = prefAxis.Clone();
            }

            // Saving Manual scale mode also switches a live axis to manual scaling, without the
            // user clicking Manual.
            if (yAxis != null && prefAxis.ScaleMode == ScaleModeEnum.Manual)
                //switch to manual without clicking manual
                yAxis.EnableManualScale();
        }
        #endregion

        #region IViewPropertiesNode Members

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

        public List<IViewPreferencesNode> Nodes
        {
            get { return nodes; }
        }

        #endregion

        #region static

        internal static string DisplayName
        {
            get { return Properties.Resources.Recorder_YAxis; }
        }

        internal static Image Image
        {
            get { return Preferences.ImageList.Images[1]; }
        }

        internal static string HelpTopic
        {
            get { return @"632.htm"; }
        }

        #endregion

        private void OnMinMaxValueChanged(object sender, qualelia.View.Utility.CustomCombo.EventArgsValueChanged e)
        {
            // Any user edit to min or max selects manual scaling.
            if (bIgnoreChanges) return;
            //switch to manual
            rbManualscale.Checked = true;
        }

        private void rbManualscale_CheckedChanged(object sender, EventArgs e)
        {
            // The manual grid settings are editable only while manual scaling is selected.
            pnlManualGrid.Enabled = rbManualscale.Checked;
        }
    }
}
