/*
 * Signals page of the scope view properties: the curves in view order with colour, line width
 * and fill, edited on the curve settings of the shared ScopeManagerSettings. As program
 * preferences the list holds the analog and the digital defaults (width and fill only), which
 * SaveProperties stores in the registry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.View.selleTro.Settings
{
	[System.ComponentModel.ToolboxItem(false)]
	internal class ControlSignals : UserControl, IViewPropertyControl
	{
		private bool showingDefaults;
		private ScopeManagerSettings settings;
		/// <summary>
		/// Set only when the host implements IViewHost3 and offers the service. When it is null,
		/// raw SignalId values are listed.
		/// </summary>
		private IChannelIdParser parser;

		private ListBox listSignals;
		private ComboBox comboColor;
		private NumericUpDown numWidth;
		private CheckBox checkFilled;
		/// <summary>
		/// True while listSignals_SelectedIndexChanged fills the editors, so the change events
		/// those assignments raise do not write half-loaded values back into the curve through
		/// OnEdit.
		/// </summary>
		private bool loading;

		public ControlSignals(bool showingDefaults, ScopeManagerSettings settings, IViewHost host)
		{
			this.showingDefaults = showingDefaults;
			this.settings = settings;
			IViewHost3 host3 = host as IViewHost3;
			if (host3 != null)
				parser = host3.GetService(typeof(IChannelIdParser)) as IChannelIdParser;

			listSignals = new ListBox();
			listSignals.Dock = DockStyle.Fill;
			listSignals.SelectedIndexChanged += new EventHandler(listSignals_SelectedIndexChanged);

			TableLayoutPanel table = new TableLayoutPanel();
			table.ColumnCount = 2;
			table.Dock = DockStyle.Bottom;
			table.AutoSize = true;

			comboColor = new ComboBox();
			comboColor.DropDownStyle = ComboBoxStyle.DropDownList;
			comboColor.DrawMode = DrawMode.OwnerDrawFixed;
			comboColor.DrawItem += new DrawItemEventHandler(comboColor_DrawItem);
			// The items are the indexes 0..N-1 themselves, so the selected index is the curve
			// colour index. comboColor_DrawItem paints the colour found at that index.
			for (int i = 0; i < ResourcesSettings.NrSupportedColors; i++)
				comboColor.Items.Add(i);
			comboColor.Enabled = !showingDefaults;
			comboColor.SelectedIndexChanged += new EventHandler(OnEdit);
			AddRow(table, "Color", comboColor);

			numWidth = new NumericUpDown();
			numWidth.Minimum = 1;
			numWidth.Maximum = 10;
			numWidth.ValueChanged += new EventHandler(OnEdit);
			AddRow(table, "Width", numWidth);

			checkFilled = new CheckBox();
			checkFilled.Text = "Filled";
			checkFilled.CheckedChanged += new EventHandler(OnEdit);
			AddRow(table, "", checkFilled);

			// Order matters for docking: the later-added bottom table is docked first, so the list
			// fills only the space left above it.
			Controls.Add(listSignals);
			Controls.Add(table);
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
		/// e.Index is -1 when there is no item to draw. The swatch is inset 2 pixels on each side
		/// and takes its colour straight from curveColors.
		/// </summary>
		private void comboColor_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
			{
				using (Brush b = new SolidBrush(settings.resourcesSettings.curveColors[e.Index]))
					e.Graphics.FillRectangle(b, e.Bounds.X + 2, e.Bounds.Y + 2, e.Bounds.Width - 4, e.Bounds.Height - 4);
			}
		}

		/// <summary>
		/// List positions match curveSettingsList because LoadProperties adds the items in list
		/// order. Returns null when nothing is selected or the index is out of range.
		/// </summary>
		private CurveSettings Selected
		{
			get
			{
				int i = listSignals.SelectedIndex;
				return (i >= 0 && i < settings.curveSettingsList.Count) ? settings.curveSettingsList[i] : null;
			}
		}

		private void listSignals_SelectedIndexChanged(object sender, EventArgs e)
		{
			CurveSettings s = Selected;
			if (s == null)
				return;
			loading = true;
			// Both values are capped to what the editors accept, since Value throws out of range.
			// For example, a stored width of 15 shows as 10, and any later edit writes 10 back.
			comboColor.SelectedIndex = Math.Min(s.ColorIndex, comboColor.Items.Count - 1);
			numWidth.Value = Math.Max(numWidth.Minimum, Math.Min(numWidth.Maximum, s.Width));
			checkFilled.Checked = s.Filled;
			loading = false;
		}

		/// <summary>
		/// Applies all three editors to the selected curve at once, right away rather than in
		/// SaveProperties. The colour is skipped for program preferences, where it is disabled.
		/// </summary>
		private void OnEdit(object sender, EventArgs e)
		{
			CurveSettings s = Selected;
			if (loading || s == null)
				return;
			if (!showingDefaults && comboColor.SelectedIndex >= 0)
				s.ColorIndex = comboColor.SelectedIndex;
			s.Width = decimal.ToInt32(numWidth.Value);
			s.Filled = checkFilled.Checked;
		}

		public void LoadProperties()
		{
			listSignals.Items.Clear();
			foreach (CurveSettings s in settings.curveSettingsList)
				listSignals.Items.Add(parser != null ? parser.GetDisplayName(s.SignalId) : s.SignalId);
			// Selecting the first item raises SelectedIndexChanged, which fills the editors for
			// it.
			if (listSignals.Items.Count > 0)
				listSignals.SelectedIndex = 0;
		}

		public void SaveProperties()
		{
			// By position, entry 0 is stored as the analog default and entry 1 as the digital one.
			// With fewer than two entries nothing is stored.
			if (showingDefaults && settings.curveSettingsList.Count >= 2)
			{
				CurveSettings.SaveAnalogPref(settings.curveSettingsList[0]);
				CurveSettings.SaveDigitalPref(settings.curveSettingsList[1]);
			}
		}

		/// <summary>
		/// Edits already written by OnEdit stay in the curve settings; nothing here restores them.
		/// </summary>
		public void CancelProperties()
		{
		}

		public void CloseProperties()
		{
		}
	}
}
