/*
 * Page of the time (X) axis: range in seconds (static or from a channel) and scrolling or fixed
 * mode. The datasource is a TimeAxis of an open view or, for the preferences, a PrefTimeAxis.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.View.Common;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Works on either timeAxis (an open view) or prefAxis (preferences or a copy of them), picked
    /// in LoadDatasource by the datasource's type.
    /// </summary>
    public class XAxisPropertiesTab : UserControl, IViewPropertiesNode, IViewPreferencesNode
    {
        private RadioButton rbScrolling;
        private RadioButton rbFixed;
        private Label lbRange;
        private DynamicValueEditor tbRange;
        /// <summary>
        /// Stays empty, so the page has no child nodes.
        /// </summary>
        private List<IViewPreferencesNode> nodes = new List<IViewPreferencesNode>();

        private bool bPreferences;
        private TimeAxis timeAxis;
        private PrefTimeAxis prefAxis;
        private PrefDynamicValue range;

        public XAxisPropertiesTab(IViewHost host)
        {
            lbRange = new Label();
            lbRange.Text = "Time range (s)";
            lbRange.Location = new Point(8, 11);
            lbRange.AutoSize = true;
            tbRange = new DynamicValueEditor(host as IViewHost2);
            tbRange.Location = new Point(120, 8);
            tbRange.Size = new Size(180, 21);
            // The range editor offers only analog input channels as the source of a channel-driven
            // range.
            tbRange.Tree.Filter = qualelia.Client.View.ChannelTreeFilter.AnalogInputs;
            rbScrolling = new RadioButton();
            rbScrolling.Text = qualelia.View.Properties.Resources.Recorder_StartScrolling;
            rbScrolling.Location = new Point(8, 40);
            rbScrolling.AutoSize = true;
            rbFixed = new RadioButton();
            rbFixed.Text = qualelia.View.Properties.Resources.Recorder_FixedAxis;
            rbFixed.Location = new Point(8, 64);
            rbFixed.AutoSize = true;
            Controls.AddRange(new Control[] { lbRange, tbRange, rbScrolling, rbFixed });
            Size = new Size(320, 100);
        }

        public void LoadDatasource(object datasource, bool bPreferences)
        {
            this.bPreferences = bPreferences;
            timeAxis = datasource as TimeAxis;
            if (timeAxis != null)
            {
                // Edits a clone, so the axis keeps its range until SaveDatasource assigns it back.
                range = timeAxis.RangeConfig.Clone();
                // The mode is read from the axis type: a FixedTimeAxis means fixed, every other
                // type means scrolling.
                rbScrolling.Checked = !(timeAxis is FixedTimeAxis);
            }
            else
            {
                // Without a TimeAxis, the datasource is the edited preferences object itself, or
                // else a copy of the global one so the globals stay untouched.
                prefAxis = bPreferences ? (PrefTimeAxis)datasource : Preferences.TimeAxis.Clone();
                range = new PrefDynamicValue(prefAxis.Range.TotalSeconds);
                rbScrolling.Checked = prefAxis.Scrolling;
            }
            rbFixed.Checked = !rbScrolling.Checked;
            tbRange.DynamicValue = range;
        }

        public void SaveDatasource(bool bApplyToPreferences)
        {
            range = tbRange.DynamicValue;
            // Clamps the default range to 0.001 s to 86400 s, so 0 becomes 0.001 and 100000
            // becomes 86400.
            range.DefaultValue = Math.Max(0.001, Math.Min(86400, range.DefaultValue));
            if (timeAxis != null)
            {
                timeAxis.RangeConfig = range;
                // SetScrollingMode returns the axis to keep using, so the field is reassigned for
                // later saves.
                timeAxis = TimeAxis.SetScrollingMode(timeAxis, rbScrolling.Checked);
            }
            if (prefAxis != null || bApplyToPreferences)
            {
                // Without prefAxis, the global preferences object is changed in place.
                PrefTimeAxis pref = prefAxis != null ? prefAxis : Preferences.TimeAxis;
                pref.Range = TimeSpan.FromSeconds(range.DefaultValue);
                pref.Scrolling = rbScrolling.Checked;
                // The globals are replaced by a clone only for the preferences page or when asked
                // to apply, so edits to a private copy otherwise stay local.
                if (bPreferences || bApplyToPreferences)
                    Preferences.TimeAxis = pref.Clone();
            }
        }

        public string NodeName { get { return DisplayName; } }

        public Image NodeImage { get { return Image; } }

        public Control PreferencesControl { get { return this; } }

        public List<IViewPreferencesNode> Nodes { get { return nodes; } }

        internal static string DisplayName
        {
            get { return qualelia.View.Properties.Resources.Recorder_XAxis; }
        }

        internal static Image Image
        {
            // Index 4 of the shared image list.
            get { return Preferences.ImageList.Images[4]; }
        }

        internal static string HelpTopic
        {
            get { return "631.htm"; }
        }
    }
}
