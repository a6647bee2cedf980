/*
 * Property page for flatness feature settings that copies values from a Settings object into its
 * controls and back. The constructor swaps five designer text boxes for dynamic-value editors and
 * puts a signals grid into the panel; in defaults mode those editors and the range option are
 * disabled and the grid panel is hidden. LoadProperties fills the controls and builds two working
 * lists, coefficient entries and rotor entries, cloned from the settings. The poly/values radio
 * buttons choose which list the grid shows. SaveProperties writes the controls back, fits the
 * rotor list to the rotor count and copies channel ids into the settings by index.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using qualelia.Client.Data;
using qualelia.View.Utility;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using System.Collections.Generic;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
	internal partial class ControlFeatures : System.Windows.Forms.UserControl, IViewPropertyControl
    {
        /// <summary>
        /// True when the page edits default settings: it disables the editors and range option,
        /// hides the grid panel and makes SaveProperties call SaveToRegistry.
        /// </summary>
        bool defaults;
        private Settings settings;
        private IChannelIdParser idParser;

        private DynValueEditor comboLimLow;
        private DynValueEditor comboLimUp;
        private DynValueEditor comboStrip;
        private DynValueEditor comboMin;
        private DynValueEditor comboMax;
        private ControlSignals ctrlSignals;
        /// <summary>
        /// Grid data sources, created in LoadProperties and read by the radio handler,
        /// SaveProperties and OnParentChanged.
        /// </summary>
        private BindingList<IControlSignalsEntry> dataRotors;
        private BindingList<IControlSignalsEntry> dataCoefs;

        /// <summary>
        /// Places the editor exactly where c was (bounds, anchor, tab order) and replaces c in its
        /// parent's control list; the editor's tree shows only dynamic channels. c must already
        /// have a parent.
        /// </summary>
        private void Switch(ChannelTreeCombobox combo, Control c)
        {
            combo.Tree.Filter = ChannelTreeFilter.Dynamic;
            combo.Bounds = c.Bounds;
            combo.Anchor = c.Anchor;
            combo.TabIndex = c.TabIndex;
            c.Parent.Controls.Add(combo);
            c.Parent.Controls.Remove(c);
        }
        public ControlFeatures(Settings settings, bool defaults, IViewHost host)
		{
			InitializeComponent();
            this.defaults = defaults;
            this.settings = settings;
            comboLimLow = new DynValueEditor(host, true);
            comboLimUp = new DynValueEditor(host, true);
            comboStrip = new DynValueEditor(host, true);
            comboMin = new DynValueEditor(host, true);
            comboMax = new DynValueEditor(host, true);
            Switch(comboLimLow,tbLowLim);
            Switch(comboLimUp, tbUpLim);
            Switch(comboStrip, tbStrip);
            Switch(comboMin, tbMin);
            Switch(comboMax, tbMax);
            // The host must also implement IViewHost3; the parser tells whether a channel id is an
            // array and gives its dimension.
            idParser = (IChannelIdParser)(host as IViewHost3).GetService(typeof(IChannelIdParser));
            ctrlSignals = new ControlSignals(settings, host);
            ctrlSignals.Dock = DockStyle.Fill;
            panel.Controls.Add(ctrlSignals);
            trackBar.SendToBack();

            if (defaults)
            {
                comboLimLow.Enabled = false;
                comboLimUp.Enabled = false;
                comboStrip.Enabled = false;
                comboMin.Enabled = false;
                comboMax.Enabled = false;
                radioRange.Enabled = false;
                panel.Visible = false;
            }
		}

        #region IViewPropertyControl Members

        public void LoadProperties()
        {
            checkLimits.Checked = settings.features.showLimits;
            checkRestrain.Checked = settings.features.restrainProfile;
            radioStrip.Checked = settings.features.restrainToStrip;
            radioRange.Checked = !settings.features.restrainToStrip;
            comboMin.DynamicValue = settings.features.rangeMin;
            comboMax.DynamicValue = settings.features.rangeMax;
            // Clamps the stored width to the up-down's 1..5 range, because NumericUpDown rejects
            // an out-of-range Value; for example, 8 becomes 5 and 0 becomes 1.
            udWidth.Value = Math.Max(udWidth.Minimum, Math.Min(udWidth.Maximum, settings.features.profileWidth));
            // Smoothness is stored as a fraction and shown in tenths: 0.5 gives track position 5,
            // and SaveProperties divides by 10 again.
            trackBar.Value = (int)(settings.features.smoothness * 10);
            comboLimLow.DynamicValue = settings.features.limitLow;
            comboLimUp.DynamicValue = settings.features.limitUp;
            comboStrip.DynamicValue = settings.features.strip;

            dataCoefs = new BindingList<IControlSignalsEntry>();
            foreach (SettingsFeatures.Coef fcoef in settings.features.coefs)
            {
                fcoef.IdParser = idParser;
                dataCoefs.Add(fcoef.Clone());
            }

            // When the first coefficient is an array channel, the first dim entries show that
            // array id and the rest are blank; with dim 3 and five entries, entries 0 to 2 get the
            // id and 3 and 4 get "".
            if (dataCoefs.Count > 0 && idParser.GetChannelType(dataCoefs[0].ChannelId) == ChannelType.Array)
            {
                int dim = idParser.GetChannelDimension(dataCoefs[0].ChannelId);
                for (int i=0; i<dataCoefs.Count; i++)
                {
                    dataCoefs[i].ChannelId = i < dim ? dataCoefs[0].ChannelId: "";
                }
            }

            dataRotors = new BindingList<IControlSignalsEntry>();
            foreach (var fcoef in settings.rotor.entries)
            {
                dataRotors.Add(fcoef.Clone());
            }

            if (dataRotors.Count > 0)
            {
                string id = (dataRotors[0] as SettingsRotor.Entry).IdProfile;
                if (idParser.GetChannelType(id) == ChannelType.Array)
                {
                    int dim = idParser.GetChannelDimension(id);
                    for (int i = 0; i < dataRotors.Count; i++)
                    {
                        (dataRotors[i] as SettingsRotor.Entry).IdProfile = i < dim ? id : "";
                    }
                }
            }

			// Set only after both lists exist, because radioMode_CheckedChanged binds the grid to
			// one of them.
			radioPoly.Checked = settings.features.isPolynomial;
			radioValues.Checked = !settings.features.isPolynomial;
        }

        public void SaveProperties()
        {
            settings.features.isPolynomial = radioPoly.Checked;
            settings.features.showLimits = checkLimits.Checked; 
            settings.features.restrainProfile = checkRestrain.Checked;
            settings.features.restrainToStrip = radioStrip.Checked;
            settings.features.rangeMin = comboMin.DynamicValue;
            settings.features.rangeMax = comboMax.DynamicValue; 
            settings.features.profileWidth = Decimal.ToInt32(udWidth.Value);
            settings.features.smoothness = trackBar.Value / 10f;
            settings.features.limitLow = comboLimLow.DynamicValue;
            settings.features.limitUp = comboLimUp.DynamicValue;
            settings.features.strip = comboStrip.DynamicValue;

            // Undoes the load-time expansion: for an array channel only index 0 keeps the id and
            // every later coefficient is cleared. The copy goes by index into
            // settings.features.coefs.
            if (dataCoefs.Count > 0)
            {
                bool isArray = idParser.GetChannelType(dataCoefs[0].ChannelId) == ChannelType.Array;
                for (int i = 0; i < dataCoefs.Count; i++)
                {
                    settings.features.coefs[i].ChannelId = isArray && i > 0 ? "" : dataCoefs[i].ChannelId;
                }
            }

            // Trims or pads the rotor list to the configured rotor count and stamps each entry
            // before ids are copied back.
            UpdateRotorCount();
            UpdateRotorMode();

            if (dataRotors.Count > 0)
            {
                // Uses the same array rule as the coefficients, writing each entry's id into
                // IdProfile.
                bool isArray = idParser.GetChannelType(dataRotors[0].ChannelId) == ChannelType.Array;
                for (int i = 0; i < dataRotors.Count; i++)
                {
                    settings.rotor.entries[i].IdProfile = isArray && i > 0 ? "" : dataRotors[i].ChannelId;
                }
            }


            if (defaults)
                settings.features.SaveToRegistry();
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        #endregion

        /// <summary>
        /// Both mode radios share this handler; only the button that became checked acts, so each
        /// switch runs once. Polynomial mode disables the track bar and shows the coefficients;
        /// values mode enables it and shows the rotor entries.
        /// </summary>
        private void radioMode_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton btn = sender as RadioButton;
            if (btn.Checked)
            {
                if (btn == radioPoly)
                {
                    trackBar.Enabled = false;
                    ctrlSignals.PolyIds = true;
                    ctrlSignals.GridControl.DataSource = dataCoefs;
                }
                else
                {
                    trackBar.Enabled = true;
                    ctrlSignals.PolyIds = false;
                    ctrlSignals.GridControl.DataSource = dataRotors;
                }
                ctrlSignals.GridView.RefreshData();
            }
 
        }

        /// <summary>
        /// In defaults mode the range option stays disabled even when restraining is on.
        /// </summary>
        private void checkRestrain_CheckedChanged(object sender, EventArgs e)
        {
            bool state = checkRestrain.Checked;
            radioStrip.Enabled = state;
            radioRange.Enabled = state && !defaults;
        }

        /// <summary>
        /// Removes at index rotorCount each time because later items shift down; with 4 entries and
        /// rotorCount 2, diff is 2 and two removals leave indices 0 and 1. With 1 entry and
        /// rotorCount 3, diff is -2 and two new entries are appended.
        /// </summary>
        private void UpdateRotorCount()
        {
            int diff = dataRotors.Count - settings.general.rotorCount;
            if (diff > 0)
            {
                for (int i=0; i<diff; i++)
                    dataRotors.RemoveAt(settings.general.rotorCount);
                return;
            }

            if (diff < 0)
            {
                for (int i = 0; i > diff; i--)
                    dataRotors.Add(new SettingsRotor.Entry());                
                return;
            }
        }

        /// <summary>
        /// Every rotor entry gets mode 2 and the parser; the cast expects each entry to be a
        /// SettingsRotor.Entry.
        /// </summary>
        private void UpdateRotorMode()
        {
            foreach (IControlSignalsEntry entry in dataRotors)
            {
                (entry as SettingsRotor.Entry).IdMode = 2;
                (entry as SettingsRotor.Entry).IdParser = idParser;
            }
        }

        /// <summary>
        /// Each time the page is attached to a parent, the rotor list is refitted to
        /// settings.general.rotorCount and the grid refreshed, so it matches the current count.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (this.Parent != null)
            {
                UpdateRotorCount();
                UpdateRotorMode();
                ctrlSignals.GridView.RefreshData();
            }
        }
    }
}
