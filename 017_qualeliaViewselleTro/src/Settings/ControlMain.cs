/*
 * Main page of the scope view properties: overview, toolbar, gridlines, marker visibility,
 * memory length, base axis alignment, colours and font, edited on the shared
 * ScopeManagerSettings. On a panel (PLR) host's defaults only the colours and the font are shown.
 * With defaults set (program preferences) SaveProperties also stores them in the registry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.View.selleTro.Settings
{
	/// <summary>
	/// Building the page fixes the rows for the life of the control. With plrHost set, the check
	/// boxes, memory box and alignment combo are never created and stay null, so LoadProperties and
	/// SaveProperties test the same flag before touching them.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	internal class ControlMain : UserControl, IViewPropertyControl
	{
		private bool showingDefaults;
		private bool plrHost;
		private ScopeManagerSettings settings;

		/// <summary>
		/// The table has two columns and each AddRow adds a label and then an editor, so every row
		/// is one label/editor pair and the order of AddRow calls is the order of the rows.
		/// </summary>
		private TableLayoutPanel table;
		private CheckBox checkOverview, checkToolbar, checkGridlines, checkBaseMarkers, checkValueMarkers;
		private NumericUpDown numMemory;
		private ComboBox comboBaseAlign;
		private Button btnBack, btnFore, btnChart, btnGrid, btnFont;
		private Button[] btnCurves;
		/// <summary>
		/// Holds the chosen font from SetFont until SaveProperties copies it into the settings. It
		/// stays null until LoadProperties runs, so the font dialog opened before a load starts
		/// with no font.
		/// </summary>
		private Font font;

		public ControlMain(bool showingDefaults, bool plrHost, ScopeManagerSettings settings)
		{
			this.showingDefaults = showingDefaults;
			this.plrHost = plrHost;
			this.settings = settings;

			table = new TableLayoutPanel();
			table.ColumnCount = 2;
			table.Dock = DockStyle.Top;
			table.AutoSize = true;
			// The table is docked to the top and sizes itself to its rows, and the page scrolls
			// once the rows are taller than the page.
			AutoScroll = true;
			Controls.Add(table);

			if (!plrHost)
			{
				checkOverview = AddCheck("Show overview");
				checkToolbar = AddCheck("Show toolbar");
				checkGridlines = AddCheck("Show gridlines");
				checkBaseMarkers = AddCheck(Properties.Resources.ShowMarkersBase);
				checkValueMarkers = AddCheck(Properties.Resources.ShowMarkersValue);
				numMemory = new NumericUpDown();
				AddRow("Memory (ms)", numMemory);
				comboBaseAlign = new ComboBox();
				comboBaseAlign.DropDownStyle = ComboBoxStyle.DropDownList;
				comboBaseAlign.Items.AddRange(Enum.GetNames(typeof(Alignment)));
				AddRow(Properties.Resources.BaseAxis, comboBaseAlign);
			}
			btnBack = AddColorRow(Properties.Resources.Background);
			btnFore = AddColorRow(Properties.Resources.Foreground);
			btnChart = AddColorRow(Properties.Resources.Chart);
			btnGrid = AddColorRow(Properties.Resources.Grid);
			btnFont = new Button();
			btnFont.Click += new EventHandler(btnFont_Click);
			AddRow("Font", btnFont);
			// There is one button per supported curve colour, captioned from 1 upwards, so index 0
			// is shown as "Signal 1".
			btnCurves = new Button[ResourcesSettings.NrSupportedColors];
			for (int i = 0; i < btnCurves.Length; i++)
				btnCurves[i] = AddColorRow(Properties.Resources.Signal + " " + (i + 1));
		}

		/// <summary>
		/// Always adds exactly two controls. Adding a single control would shift every later label
		/// into the editor column.
		/// </summary>
		private void AddRow(string text, Control editor)
		{
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			editor.Width = 160;
			table.Controls.Add(label);
			table.Controls.Add(editor);
		}

		private CheckBox AddCheck(string text)
		{
			CheckBox check = new CheckBox();
			check.Text = text;
			// The label is empty, so the check box's own text sits in the editor column.
			AddRow("", check);
			return check;
		}

		private Button AddColorRow(string text)
		{
			Button btn = new Button();
			btn.Click += new EventHandler(btnColor_Click);
			AddRow(text, btn);
			return btn;
		}

		/// <summary>
		/// The picked colour lives only in the button's BackColor until SaveProperties reads it
		/// back. Cancelling the dialog leaves the colour unchanged.
		/// </summary>
		private void btnColor_Click(object sender, EventArgs e)
		{
			Button btn = (Button)sender;
			using (ColorDialog dlg = new ColorDialog())
			{
				dlg.Color = btn.BackColor;
				if (dlg.ShowDialog(this) == DialogResult.OK)
					btn.BackColor = dlg.Color;
			}
		}

		private void btnFont_Click(object sender, EventArgs e)
		{
			using (FontDialog dlg = new FontDialog())
			{
				dlg.Font = font;
				if (dlg.ShowDialog(this) == DialogResult.OK)
					SetFont(dlg.Font);
			}
		}

		/// <summary>
		/// The caption joins the name and the point size, for example "Arial - 8.25pt". The size is
		/// formatted with the current culture's decimal separator.
		/// </summary>
		private void SetFont(Font f)
		{
			font = f;
			btnFont.Text = f.Name + " - " + f.Size + "pt";
		}

		public void LoadProperties()
		{
			if (!plrHost)
			{
				checkOverview.Checked = settings.generalSettings.showOverview;
				checkToolbar.Checked = settings.generalSettings.showToolbar;
				checkGridlines.Checked = settings.generalSettings.showGridlines;
				checkBaseMarkers.Checked = settings.markerSettings.showBaseMarkers;
				checkValueMarkers.Checked = settings.markerSettings.showValueMarkers;
				AxisBaseSettings axisBase = settings.axisBaseSettings;
				// NumericUpDown.Value throws when it is outside Minimum..Maximum, so the bounds
				// are widened to include the stored range. For example, memoryMin 100, memoryMax
				// 10000 and memoryRange 50 give a Minimum of 50.
				numMemory.Minimum = Math.Min(axisBase.memoryMin, axisBase.memoryRange);
				numMemory.Maximum = Math.Max(axisBase.memoryMax, axisBase.memoryRange);
				numMemory.Value = axisBase.memoryRange;
				// The selected index is taken as the enum value, which holds only while the
				// Alignment values run 0, 1, 2… in the order Enum.GetNames lists them.
				comboBaseAlign.SelectedIndex = (int)settings.layoutSettings.baseAxisAlign;
				// the alignment of an open view is set by its layout only
				comboBaseAlign.Enabled = showingDefaults;
			}
			ResourcesSettings res = settings.resourcesSettings;
			btnBack.BackColor = res.backColor;
			btnFore.BackColor = res.foreColor;
			btnChart.BackColor = res.chartColor;
			btnGrid.BackColor = res.gridColor;
			SetFont(res.font);
			// The loop stops at the shorter of the two arrays, so any buttons beyond curveColors
			// keep their default colour.
			for (int i = 0; i < btnCurves.Length && i < res.curveColors.Length; i++)
				btnCurves[i].BackColor = res.curveColors[i];
		}

		/// <summary>
		/// Writes into the shared settings objects in place, so other pages and the open view see
		/// the new values without a copy.
		/// </summary>
		public void SaveProperties()
		{
			if (!plrHost)
			{
				settings.generalSettings.showOverview = checkOverview.Checked;
				settings.generalSettings.showToolbar = checkToolbar.Checked;
				settings.generalSettings.showGridlines = checkGridlines.Checked;
				settings.markerSettings.showBaseMarkers = checkBaseMarkers.Checked;
				settings.markerSettings.showValueMarkers = checkValueMarkers.Checked;
				// decimal.ToInt32 truncates, but the box has no decimal places, so the value is
				// already whole.
				settings.axisBaseSettings.memoryRange = decimal.ToInt32(numMemory.Value);
				settings.layoutSettings.baseAxisAlign = (Alignment)comboBaseAlign.SelectedIndex;
			}
			ResourcesSettings res = settings.resourcesSettings;
			res.backColor = btnBack.BackColor;
			res.foreColor = btnFore.BackColor;
			res.chartColor = btnChart.BackColor;
			res.gridColor = btnGrid.BackColor;
			res.font = font;
			for (int i = 0; i < btnCurves.Length && i < res.curveColors.Length; i++)
				res.curveColors[i] = btnCurves[i].BackColor;

			// Only the program preferences are persisted. For an open view the settings change in
			// memory only.
			if (showingDefaults)
			{
				if (!plrHost)
				{
					settings.generalSettings.SaveToRegistry();
					settings.markerSettings.SaveToRegistry();
					settings.layoutSettings.SaveToRegistry();
					settings.axisBaseSettings.SaveToRegistry();
				}
				// Colours and font are stored for both host kinds, since the panel host also shows
				// them.
				res.SaveToRegistry();
			}
		}

		/// <summary>
		/// Nothing needs undoing, because no editor writes to the settings before SaveProperties.
		/// </summary>
		public void CancelProperties()
		{
		}

		public void CloseProperties()
		{
		}
	}
}
