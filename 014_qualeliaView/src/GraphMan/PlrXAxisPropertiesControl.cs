/*
 * Edits the horizontal-axis settings of one chart or of the stored defaults. The constructor swaps
 * designer placeholders for channel pickers and value editors and binds the unit labels.
 * LoadDatasource fills a private working copy, prefAxis, and sets every control from it.
 * SaveDatasource reads the controls back into that copy, clamps the ranges, and writes the result
 * to the preferences, the chart or both. LoadDatasource must run first, because prefAxis stays
 * null until it does.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View;
using qualelia.Client.View;
using qualelia.View.Common;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Summary description for PlrXAxisPropertiesControl.
    /// </summary>
    public partial class PlrXAxisPropertiesControl : System.Windows.Forms.UserControl, IViewPropertiesNode, IViewPreferencesNode
    {
        public PlrXAxisPropertiesControl(IViewHost host)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The four picker fields exist only after these calls, so nothing may touch them
            // before the constructor finishes. The pause picker's filter also admits expressions,
            // while the length picker and both range editors are limited to analog inputs.
            this.cbPause = ReplaceWithChannelTreeCombobox(this.cbPauseSignalTemp, ChannelTreeFilter.AnalogInputsAndExpressions, host);
            this.cbLength = ReplaceWithChannelTreeCombobox(this.cbLengthSignalTemp, ChannelTreeFilter.AnalogInputs, host);
            this.tbTimeRange = ReplaceWithDynamicValueEditor(this.tbTimeRangeTemp, ChannelTreeFilter.AnalogInputs, host);
            this.tbLengthRange = ReplaceWithDynamicValueEditor(this.tbLengthRangeTemp, ChannelTreeFilter.AnalogInputs, host);
            // All three labels follow the unit box's Text, so they show the unit while the user
            // types it.
            this.lbLength.DataBindings.Add("Text", this.tbLengthUnit, "Text");
            this.lbLength2.DataBindings.Add("Text", this.tbLengthUnit, "Text");
            this.lbLength3.DataBindings.Add("Text", this.tbLengthUnit, "Text");
        }

        /// <summary>
        /// Puts a channel picker in the placeholder's place, copying its location, size and tab
        /// index. The placeholder must already have a parent; the designer put each one inside a
        /// panel.
        /// </summary>
        private ChannelTreeCombobox ReplaceWithChannelTreeCombobox(Control ctrl, ChannelTreeFilter filter, IViewHost host)
        {
            ChannelTreeCombobox ctc = new ChannelTreeCombobox(host as IViewHost2);
            // Adds an entry under Util.InvalidId, shown with the undefined text and the error
            // image, so a picker can also hold "no channel".
            ctc.AddSpecialNode(Util.InvalidId, qualelia.View.Properties.Resources.undefined, qualelia.View.Properties.Resources.error_transparent);
            ctc.Location = ctrl.Location;
            ctc.Size = ctrl.Size;
            ctc.TabIndex = ctrl.TabIndex;
            ctc.Tree.Filter = filter;
            Control parent = ctrl.Parent;
            // The placeholder is removed before it is disposed, so the parent never holds a
            // disposed child.
            parent.Controls.Remove(ctrl);
            parent.Controls.Add(ctc);
            ctrl.Dispose();
            return ctc;
        }

        /// <summary>
        /// Works like ReplaceWithChannelTreeCombobox but adds no Util.InvalidId entry, so these
        /// editors have no undefined choice.
        /// </summary>
        private DynamicValueEditor ReplaceWithDynamicValueEditor(Control ctrl, ChannelTreeFilter filter, IViewHost host)
        {
            DynamicValueEditor dve = new DynamicValueEditor(host as IViewHost2);
            dve.Location = ctrl.Location;
            dve.Size = ctrl.Size;
            dve.TabIndex = ctrl.TabIndex;
            dve.Tree.Filter = filter;
            Control parent = ctrl.Parent;
            parent.Controls.Remove(ctrl);
            parent.Controls.Add(dve);
            ctrl.Dispose();
            return dve;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Data exchange

        /// <summary>
        /// True when the defaults are being edited; SaveDatasource then always writes to
        /// Preferences.
        /// </summary>
        private bool bPreferences;

        public void LoadDatasource(object datasource, bool bPreferences)
        {
            this.bPreferences = bPreferences;
            // For a chart, UpdateConfiguration runs first so that Config holds the chart's current
            // state. Edits go to a clone, so the chart changes only on save. Resolution is locked
            // here and is saved back unchanged.
            if (datasource is PlrXAxis)
            {
                xAxis = datasource as PlrXAxis;
                xAxis.UpdateConfiguration();
                prefAxis = xAxis.Config.Clone();
                spLengthRes.Enabled = false;
            }
            else
            {
                // Any other datasource, null included, edits a clone of the stored defaults.
                xAxis = null;
                prefAxis = Preferences.PlrXAxis.Clone();
                spLengthRes.Enabled = true;
            }

            // If Mode is neither value, both buttons stay clear, and a later save stores Time.
            rbTimeAxis.Checked = prefAxis.Mode == PlrXAxisMode.Time;
            rbLengthAxis.Checked = prefAxis.Mode == PlrXAxisMode.Length;
            rbTimeScrolling.Checked = prefAxis.Scrolling;
            rbTimeFixed.Checked = !prefAxis.Scrolling;
            this.tbTimeRange.DynamicValue = prefAxis.TimeRange;
            ckPauseSignal.Checked = prefAxis.UsePauseChannel;
            this.cbPause.ChannelId = prefAxis.PauseChannelId;

            this.tbLengthRange.DynamicValue = prefAxis.LengthRange;
            tbLengthUnit.Text = prefAxis.LengthUnit;
            cbLength.ChannelId = prefAxis.LengthChannelId;

            // NumericUpDown throws ArgumentOutOfRangeException when a stored value lies outside
            // the limits set in the designer, which are 1 to 1000 for spLengthDiff.
            spLengthDiff.Value = Convert.ToDecimal(prefAxis.DiffLengthReset);
            spLengthRes.Value = Convert.ToDecimal(prefAxis.LengthResolution);
            // Exactly one button ends up checked only when LengthScrollMode is one of these four
            // values.
            rbLengthScrolling.Checked = prefAxis.LengthScrollMode == PlrLengthScrollMode.Scroll;
            rbLengthFixedClear.Checked = prefAxis.LengthScrollMode == PlrLengthScrollMode.FixedClear;
            rbLengthFixedIncrease.Checked = prefAxis.LengthScrollMode == PlrLengthScrollMode.FixedIncrease;
            rbLengthFixedScroll.Checked = prefAxis.LengthScrollMode == PlrLengthScrollMode.FixedScroll;

        }
        private ChannelTreeCombobox cbPause;
        private ChannelTreeCombobox cbLength;
        private DynamicValueEditor tbTimeRange;
        private DynamicValueEditor tbLengthRange;

        public void SaveDatasource(bool bApplyToPreferences)
        {
            // Any state other than length checked, including neither button checked, is saved as
            // Time.
            if (rbLengthAxis.Checked)
            {
                prefAxis.Mode = PlrXAxisMode.Length;
            }
            else
            {
                prefAxis.Mode = PlrXAxisMode.Time;
            }

            prefAxis.Scrolling = rbTimeScrolling.Checked;
            prefAxis.TimeRange = tbTimeRange.DynamicValue;
            // Keeps the default time range between 0.001 and 86400. For example, 0 becomes 0.001
            // and 100000 becomes 86400.
            prefAxis.TimeRange.DefaultValue = Math.Max(0.001, Math.Min(86400, prefAxis.TimeRange.DefaultValue));
            prefAxis.UsePauseChannel = ckPauseSignal.Checked;
            prefAxis.PauseChannelId = cbPause.ChannelId;

            prefAxis.LengthRange = tbLengthRange.DynamicValue;
            // Keeps the default length range between 0.001 and 100000. For example, 250000 becomes
            // 100000.
            prefAxis.LengthRange.DefaultValue = Math.Max(0.001, Math.Min(100000, prefAxis.LengthRange.DefaultValue));
            prefAxis.LengthUnit = tbLengthUnit.Text;
            prefAxis.LengthChannelId = cbLength.ChannelId;

            prefAxis.DiffLengthReset = Convert.ToSingle(spLengthDiff.Value);
            // If no length button is checked, the mode loaded earlier is kept.
            if (rbLengthScrolling.Checked)
            {
                prefAxis.LengthScrollMode = PlrLengthScrollMode.Scroll;
            }
            else if (rbLengthFixedClear.Checked)
            {
                prefAxis.LengthScrollMode = PlrLengthScrollMode.FixedClear;
            }
            else if (rbLengthFixedIncrease.Checked)
            {
                prefAxis.LengthScrollMode = PlrLengthScrollMode.FixedIncrease;
            }
            else if (rbLengthFixedScroll.Checked)
            {
                prefAxis.LengthScrollMode = PlrLengthScrollMode.FixedScroll;
            }
            prefAxis.LengthResolution = Convert.ToSingle(spLengthRes.Value);

            // A clone is stored, so later edits to prefAxis do not change the saved defaults.
            if (bPreferences || bApplyToPreferences)
            {
                Preferences.PlrXAxis = prefAxis.Clone();
            }

            // SetConfiguration returns the axis object, and keeping it makes the next save target
            // that object.
            if (xAxis != null)
            {
                xAxis = PlrXAxis.SetConfiguration(xAxis, prefAxis);
            }
        }
        #endregion
        /// <summary>
        /// xAxis is null when the defaults are edited. prefAxis is the working copy that
        /// LoadDatasource replaces on every load.
        /// </summary>
        PlrXAxis xAxis;
        PrefPlrXAxis prefAxis;


        #region IViewPropertiesNode Members

        /// <summary>
        /// Contains the node name that can be shown in the left tree view
        /// </summary>
        public string NodeName
        {
            get { return DisplayName; }
        }

        /// <summary>
        /// Contains the node image that will be shown in the left tree view next to the NodeName
        /// </summary>
        public Image NodeImage
        {
            get { return Image; }
        }

        /// <summary>
        /// Due to the more and more advance layout of the properties browser, the preference form created now also has a tree view
        /// This needs to be filled with nodes (optional).
        /// E.g. when the PreferencesControl has a tab layout: every tab must return an IViewPreferencesNode
        /// </summary>
        public Control PreferencesControl
        {
            get { return this; }
        }

        /// <summary>
        /// No child nodes are ever added, so the tree shows this control as a single entry.
        /// </summary>
        List<IViewPreferencesNode> nodes = new List<IViewPreferencesNode>();
        /// <summary>
        /// The preferences control possibly has child nodes in the tree view. These have to be returned here.
        /// </summary>
        public List<IViewPreferencesNode> Nodes
        {
            get { return nodes; }
        }
        #endregion

        internal static string DisplayName
        {
            get { return qualelia.View.Properties.Resources.Recorder_PlrAxis; }
        }

        internal static Image Image
        {
            get { return Preferences.ImageList.Images[2]; }
        }

        internal static string HelpTopic
        {
            get { return "631.htm"; }
        }
    }
}
