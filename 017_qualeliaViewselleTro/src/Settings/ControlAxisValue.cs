/*
 * Value axes page of the scope view properties: range mode (manual, dynamic auto, dynamic
 * auto-increase), manual range, number notation and side, edited on one entry of the value axis
 * settings list of the shared ScopeManagerSettings; the combo at the top chooses the axis and
 * starts on the one given. As program preferences SaveProperties stores the single entry in the
 * registry.
 */
using System;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.View.selleTro.Settings
{
	[System.ComponentModel.ToolboxItem(false)]
	internal class ControlAxisValue : UserControl, IViewPropertyControl
	{
		private bool showingDefaults;
		private ScopeManagerSettings settings;
		/// <summary>
		/// Index into axisValueSettingsList of the entry shown; an index past the end makes
		/// LoadProperties and Store do nothing.
		/// </summary>
		private int axisIndex;

		private ComboBox comboAxis, comboMode, comboNotation, comboPosition;
		private FormattedNumericUpDown udMin, udMax;

		public ControlAxisValue(bool showingDefaults, ScopeManagerSettings settings, int axisIndex)
		{
			this.showingDefaults = showingDefaults;
			this.settings = settings;
			// A negative index such as -1 becomes 0.
			this.axisIndex = Math.Max(0, axisIndex);

			TableLayoutPanel table = new TableLayoutPanel();
			table.ColumnCount = 2;
			table.Dock = DockStyle.Top;
			table.AutoSize = true;
			AutoScroll = true;
			Controls.Add(table);

			comboAxis = NewCombo();
			for (int i = 0; i < settings.axisValueSettingsList.Count; i++)
				comboAxis.Items.Add(Properties.Resources.ValueAxis + " " + (i + 1));
			// In preferences mode the axis cannot be switched, so only the entry given at
			// construction is edited.
			comboAxis.Enabled = !showingDefaults;
			AddRow(table, Properties.Resources.ValueAxis, comboAxis);
			comboMode = NewCombo();
			// ShowAxis and Store cast the selected index to and from AxisValueMode, so item order
			// must follow that enum's numbering.
			comboMode.Items.AddRange(new object[] { "Manual", "Dynamic auto", "Dynamic auto increase" });
			AddRow(table, "Range", comboMode);
			udMin = new FormattedNumericUpDown();
			udMin.Notation = FormattedNumericUpDown.NotationType.PowerNotation;
			// The widest decimal range, so the box itself limits nothing; ShowAxis clamps stored
			// values into it.
			udMin.Minimum = Decimal.MinValue;
			udMin.Maximum = Decimal.MaxValue;
			AddRow(table, "Min", udMin);
			udMax = new FormattedNumericUpDown();
			udMax.Notation = FormattedNumericUpDown.NotationType.PowerNotation;
			udMax.Minimum = Decimal.MinValue;
			udMax.Maximum = Decimal.MaxValue;
			AddRow(table, "Max", udMax);
			comboNotation = NewCombo();
			comboNotation.Items.AddRange(Enum.GetNames(typeof(AxisLayout.Notation)));
			AddRow(table, "Notation", comboNotation);
			comboPosition = NewCombo();
			comboPosition.Items.AddRange(Enum.GetNames(typeof(Position)));
			AddRow(table, "Position", comboPosition);

			// Attached last, so filling the combo raises nothing; the SelectedIndex set in
			// LoadProperties does raise it, but with the index already equal to axisIndex.
			comboAxis.SelectedIndexChanged += new EventHandler(comboAxis_SelectedIndexChanged);
		}

		private static ComboBox NewCombo()
		{
			ComboBox combo = new ComboBox();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			return combo;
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

		private void comboAxis_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The same index means the selection came from LoadProperties, so nothing is stored
			// over the entry just shown.
			if (comboAxis.SelectedIndex == axisIndex)
				return;
			// The shown values go into the previous entry before the switch, so edits made on each
			// axis are kept in the list.
			Store();
			axisIndex = comboAxis.SelectedIndex;
			ShowAxis(settings.axisValueSettingsList[axisIndex]);
		}

		private void ShowAxis(AxisValueSettings s)
		{
			comboMode.SelectedIndex = (int)s.mode;
			// Casting a double beyond the decimal range throws, so min is clamped first: 1e30
			// shows as decimal.MaxValue, about 7.9e28.
			udMin.Value = (decimal)Math.Max((double)decimal.MinValue, Math.Min((double)decimal.MaxValue, s.min));
			udMax.Value = (decimal)Math.Max((double)decimal.MinValue, Math.Min((double)decimal.MaxValue, s.max));
			comboNotation.SelectedIndex = (int)s.notation;
			comboPosition.SelectedIndex = (int)s.position;
		}

		private void Store()
		{
			// An index past the end, for example on an empty list, stores nothing.
			if (axisIndex >= settings.axisValueSettingsList.Count)
				return;
			AxisValueSettings s = settings.axisValueSettingsList[axisIndex];
			s.mode = (AxisValueMode)comboMode.SelectedIndex;
			s.min = (double)udMin.Value;
			s.max = (double)udMax.Value;
			s.notation = (AxisLayout.Notation)comboNotation.SelectedIndex;
			s.position = (Position)comboPosition.SelectedIndex;
		}

		public void LoadProperties()
		{
			if (axisIndex >= settings.axisValueSettingsList.Count)
				return;
			// Editors are filled before the combo is set, so the change handler sees the same
			// index and returns without storing.
			ShowAxis(settings.axisValueSettingsList[axisIndex]);
			comboAxis.SelectedIndex = axisIndex;
		}

		public void SaveProperties()
		{
			// Only the entry shown is stored here; entries left earlier were stored when the combo
			// switched away from them.
			Store();
			if (showingDefaults && settings.axisValueSettingsList.Count > 0)
				settings.axisValueSettingsList[0].SaveToRegistry();
		}

		public void CancelProperties()
		{
		}

		public void CloseProperties()
		{
		}
	}
}
