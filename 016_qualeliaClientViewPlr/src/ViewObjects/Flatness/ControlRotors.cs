/*
 * Edits the rotor list of a flatness display through a grid hosted in ControlSignals, working on
 * the caller's settings object directly. LoadProperties copies cloned entries into a BindingList,
 * expanding an array channel in the first entry across the rows. OnParentChanged trims or pads
 * that list to the configured rotor count each time the control is shown. SaveProperties writes
 * id, width and grid back into settings.rotor.entries by position.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using qualelia.View.Utility;
using qualelia.Client.Data;

using qualelia.Client.View.Plr.Properties;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    internal partial class ControlRotors : UserControl, IViewPropertyControl
    {
        Settings settings;
        IChannelIdParser idParser;
        ControlSignals ctrlSignals;

        public ControlRotors(Settings settings, IViewHost host)
        {
            InitializeComponent();

            this.settings = settings;
            // The host must implement IViewHost3 and supply an IChannelIdParser, which is used for
            // channel type and dimension checks.
            idParser = (host as IViewHost3).GetService(typeof(IChannelIdParser)) as IChannelIdParser;
            
            ctrlSignals = new ControlSignals(settings, host);
            ctrlSignals.ShowWidthColumn = true;
            ctrlSignals.Dock = DockStyle.Fill;
            panel.Controls.Add(ctrlSignals);            
        }

        BindingList<SettingsRotor.Entry> data;
        #region IViewPropertyControl implementation

        public void LoadProperties()
        {
            ctrlSignals.GridControl.DataSource = data = new BindingList<SettingsRotor.Entry>();

            foreach (SettingsRotor.Entry e in settings.rotor.entries)
            {
                data.Add(e.Clone());
            }

            // When the first entry is an array channel, each row inside its dimension shows the
            // same id and the rest are blank; dimension 3 with 5 rows gives the id on rows 0 to 2.
            if (data.Count > 0 && idParser.GetChannelType(data[0].IdValue) == ChannelType.Array)
            {
                int c = idParser.GetChannelDimension(data[0].IdValue);

                for (int i = 0; i < data.Count; i++)
                {
                    data[i].IdValue = i < c ? data[0].IdValue : "";
                }                
            }

            checkGridLabels.Checked = settings.axes.scaleXRelGrid;
        }

        public void SaveProperties()
        {
            UpdateRotorCount();
            UpdateRotorMode();

            if (data.Count > 0)
            {
				// This reverses the expansion: with an array channel only entry 0 keeps an id.
				// settings.rotor.entries is indexed by position and must hold at least data.Count
				// entries.
				bool array = idParser.GetChannelType(data[0].IdValue) == ChannelType.Array;

				for (int i = 0; i < data.Count; i++)
                {
					settings.rotor.entries[i].IdValue = (array && i > 0) ? "" : data[i].IdValue;
                    settings.rotor.entries[i].Width = data[i].Width;
                    settings.rotor.entries[i].Grid = data[i].Grid;
                }
            }            

            settings.axes.scaleXRelGrid = checkGridLabels.Checked;
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        #endregion

        private void UpdateRotorCount()
        {
            // Drops the tail or appends blank entries: 6 rows with a count of 4 removes index 4
            // twice, and 2 rows with a count of 4 adds two entries.
            int diff = data.Count - settings.general.rotorCount;

            if (diff > 0)
            {
                for (int i = 0; i < diff; i ++)
                    data.RemoveAt(settings.general.rotorCount);
            }
            else
                if (diff < 0)
                {
                    for (int i = 0; i > diff; i--)
                        data.Add(new SettingsRotor.Entry());
                }
        }

        private void UpdateRotorMode()
        {
            // Applied to every row, including those just added by UpdateRotorCount.
            foreach(SettingsRotor.Entry e in data)
            {
                e.IdMode = 0;
                e.IdParser = idParser;
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            // Reapplied whenever the control is attached, so rotor count and axis mode changed
            // elsewhere take effect; the grid column and label checkbox appear only for a relative
            // base.
            base.OnParentChanged(e);

            if (Parent != null)
            {
                UpdateRotorCount();
                UpdateRotorMode();

                ctrlSignals.GridView.RefreshData();

                checkGridLabels.Visible = settings.axes.baseRelative;
                ctrlSignals.ShowGridColumn = settings.axes.baseRelative;
            }
        }

        private void btnEqualWidth_Click(object sender, EventArgs e)
        {
            // A relative base gives every rotor a width of 1.0; otherwise bandWidth is split
            // evenly, so 1200 over 4 rotors gives 300 each. The Begin/End pair refreshes the grid
            // once.
            double width = settings.axes.baseRelative ? 1.0 : (settings.axes.bandWidth / data.Count);

            ctrlSignals.GridView.BeginDataUpdate();

            foreach (SettingsRotor.Entry entry in data)
            {
                entry.Width = width;
            }

            ctrlSignals.GridView.EndDataUpdate();
        }
    }
}
