/*
 * Trigger page of the scope view properties: trigger type, mode, slope, trigger signal, level,
 * trigger position in the memory, holdoff and auto interval, edited on the trigger settings of
 * the shared ScopeManagerSettings. As program preferences there is no signal to choose and
 * SaveProperties stores the settings in the registry.
 */
using System;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.View.Utility;

namespace qualelia.View.selleTro.Settings
{
	[System.ComponentModel.ToolboxItem(false)]
	internal class ControlTrigger : UserControl, IViewPropertyControl
	{
		private bool showingDefaults;
		private ScopeManagerSettings settings;

		private ComboBox comboType, comboMode, comboSlope, comboSignal;
		private NumericUpDown numLevel, numPosition, numHoldoff, numAuto;

		public ControlTrigger(bool showingDefaults, ScopeManagerSettings settings, IChannelIdParser parser)
		{
			this.showingDefaults = showingDefaults;
			this.settings = settings;

			TableLayoutPanel table = new TableLayoutPanel();
			table.ColumnCount = 2;
			table.Dock = DockStyle.Top;
			table.AutoSize = true;
			AutoScroll = true;
			Controls.Add(table);

			comboType = NewCombo();
			// Items are the names of TriggerType values 0..TriggerTypeCount-1, so the item index
			// equals the enum value used in LoadProperties and SaveProperties.
			for (int i = 0; i < TriggerSettings.TriggerTypeCount; i++)
				comboType.Items.Add(((TriggerType)i).ToString());
			AddRow(table, "Type", comboType);
			comboMode = NewCombo();
			// The index is cast to FixedTriggerMode, so this item order must follow the enum's
			// values from 0.
			comboMode.Items.AddRange(new object[] { Properties.Resources.FixedModeNormal, Properties.Resources.FixedModeSingle,
				Properties.Resources.FixedModeAuto, Properties.Resources.FixedModeAutoLevel });
			AddRow(table, Properties.Resources.FixedModeText, comboMode);
			comboSlope = NewCombo();
			// Likewise cast to TriggerSlope, so the order must match that enum.
			comboSlope.Items.AddRange(new object[] { Properties.Resources.Rising, Properties.Resources.Falling,
				Properties.Resources.Alternating, Properties.Resources.Either });
			AddRow(table, Properties.Resources.FixedSlopeText, comboSlope);
			comboSignal = NewCombo();
			// Item 0 means no signal. Curve i of curveSettingsList is item i + 1, and the list is
			// read once here.
			comboSignal.Items.Add(Properties.Resources.None);
			foreach (CurveSettings cs in settings.curveSettingsList)
				comboSignal.Items.Add(parser != null ? parser.GetDisplayName(cs.SignalId) : cs.SignalId);
			comboSignal.Enabled = !showingDefaults;
			AddRow(table, Properties.Resources.Signal, comboSignal);
			numLevel = NewNumber(-1e9m, 1e9m);
			numLevel.DecimalPlaces = 3;
			AddRow(table, "Level", numLevel);
			// The trigger position is a percentage of the memory, limited to 10..90.
			numPosition = NewNumber(10, 90);
			AddRow(table, "Position (%)", numPosition);
			numHoldoff = NewNumber(0, 3600000);
			AddRow(table, "Holdoff (ms)", numHoldoff);
			numAuto = NewNumber(1, 3600000);
			AddRow(table, "Auto interval (ms)", numAuto);
		}

		private static ComboBox NewCombo()
		{
			ComboBox combo = new ComboBox();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			return combo;
		}

		private static NumericUpDown NewNumber(decimal min, decimal max)
		{
			NumericUpDown num = new NumericUpDown();
			num.Minimum = min;
			num.Maximum = max;
			return num;
		}

		private static void AddRow(TableLayoutPanel table, string text, Control editor)
		{
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			editor.Width = 160;
			table.Controls.Add(label);
			table.Controls.Add(editor);
		}

		/// <summary>
		/// Clamps in double and converts back, so stored values outside the box never reach Value,
		/// which would throw. For example, a holdoff of 5000000 shows as 3600000.
		/// </summary>
		private static decimal Clamp(NumericUpDown num, double value)
		{
			return (decimal)Math.Max((double)num.Minimum, Math.Min((double)num.Maximum, value));
		}

		public void LoadProperties()
		{
			TriggerSettings ts = settings.triggerSettings;
			FixedTriggerSettings fs = ts.fixedTriggerSettings;
			comboType.SelectedIndex = Math.Min((int)ts.activeType, comboType.Items.Count - 1);
			comboMode.SelectedIndex = (int)fs.mode;
			comboSlope.SelectedIndex = (int)fs.slope;
			// Maps curve index to item. With 3 curves there are 4 items, so curveIndex 2 selects
			// item 3, while -1 or 3 both select None.
			comboSignal.SelectedIndex = (fs.curveIndex >= 0 && fs.curveIndex < comboSignal.Items.Count - 1) ? fs.curveIndex + 1 : 0;
			numLevel.Value = Clamp(numLevel, fs.value);
			// fctBase is a fraction: 0.25 shows as 25. A stored 0.05 becomes 5 and is raised to
			// the minimum of 10.
			numPosition.Value = Clamp(numPosition, Math.Round(fs.fctBase * 100.0));
			numHoldoff.Value = Clamp(numHoldoff, fs.HoldoffMs);
			numAuto.Value = Clamp(numAuto, fs.AutoIntervalMs);
		}

		public void SaveProperties()
		{
			TriggerSettings ts = settings.triggerSettings;
			FixedTriggerSettings fs = ts.fixedTriggerSettings;
			ts.activeType = (TriggerType)comboType.SelectedIndex;
			fs.mode = (FixedTriggerMode)comboMode.SelectedIndex;
			fs.slope = (TriggerSlope)comboSlope.SelectedIndex;
			// For program preferences the signal is left as it was, since the combo is disabled
			// and lists no real choice.
			if (!showingDefaults)
				fs.curveIndex = comboSignal.SelectedIndex - 1;
			// The decimal level is narrowed to float, so digits beyond float precision are lost.
			fs.value = (float)numLevel.Value;
			// Inverse of the load mapping: 25 becomes 0.25.
			fs.fctBase = (float)((double)numPosition.Value / 100.0);
			fs.HoldoffMs = decimal.ToInt32(numHoldoff.Value);
			fs.AutoIntervalMs = decimal.ToInt32(numAuto.Value);
			if (showingDefaults)
				ts.SaveToRegistry();
		}

		public void CancelProperties()
		{
		}

		public void CloseProperties()
		{
		}
	}
}
