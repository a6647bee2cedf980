/*
 * Main page of the flatness rotor view properties: title, font, rotor count, bar alignment and
 * style, update interval, axis placement and the chart colours, edited on the shared Settings.
 * With defaults set (program preferences) SaveProperties also stores them in the registry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    [System.ComponentModel.ToolboxItem(false)]
    internal class ControlMain : UserControl, IViewPropertyControl
    {
        /// <summary>
        /// Shared settings object: LoadProperties fills the editors from its general and color
        /// parts and SaveProperties writes back into the same objects.
        /// </summary>
        Settings settings;
        /// <summary>
        /// True when the page edits program preferences; only then does SaveProperties also write
        /// both settings parts to the registry.
        /// </summary>
        bool defaults;

        TableLayoutPanel table;
        TextBox tbTitle;
        CheckBox checkShowTitle;
        Button btnFont;
        NumericUpDown numRotorCount;
        ComboBox comboAlignment;
        ComboBox comboStyle;
        NumericUpDown numUpdate;
        ComboBox comboAxisX;
        ComboBox comboAxisY;
        Button btnFore, btnBack, btnNoChannel, btnProfile, btnStrip, btnGrid;
        /// <summary>
        /// Font last chosen, set only through SetFont so the button caption always matches it; it
        /// is null until LoadProperties runs, and SaveProperties writes it back as it stands.
        /// </summary>
        Font font;

        public ControlMain(Settings settings, bool defaults)
        {
            this.settings = settings;
            this.defaults = defaults;

            table = new TableLayoutPanel();
            // Two columns, so each AddRow call, which adds a label and then its editor, fills
            // exactly one row.
            table.ColumnCount = 2;
            table.Dock = DockStyle.Fill;
            // Lets the rows scroll when the page is shorter than the table.
            table.AutoScroll = true;
            Controls.Add(table);

            tbTitle = new TextBox();
            AddRow("Title", tbTitle);
            checkShowTitle = new CheckBox();
            checkShowTitle.Text = "Show title";
            AddRow("", checkShowTitle);
            btnFont = new Button();
            btnFont.Click += new EventHandler(btnFont_Click);
            AddRow("Font", btnFont);
            numRotorCount = new NumericUpDown();
            numRotorCount.Minimum = 1;
            numRotorCount.Maximum = 1000;
            AddRow("Rotor count", numRotorCount);
            // LoadProperties and SaveProperties cast the selected index straight to and from
            // Alignment, so item i stands for the enum value i when the values run 0, 1, 2 in
            // order.
            comboAlignment = NewCombo(Enum.GetNames(typeof(Alignment)));
            AddRow("Alignment", comboAlignment);
            comboStyle = NewCombo(Enum.GetNames(typeof(Style)));
            AddRow("Style", comboStyle);
            numUpdate = new NumericUpDown();
            numUpdate.Minimum = 50;
            numUpdate.Maximum = 60000;
            AddRow("Update (ms)", numUpdate);
            // Item 0 is Bottom and item 1 is Top; the Top test in LoadProperties and the rebuild
            // in SaveProperties depend on this order.
            comboAxisX = NewCombo(new string[] { AnchorStyles.Bottom.ToString(), AnchorStyles.Top.ToString() });
            AddRow("X axis", comboAxisX);
            // Item 0 is Left and item 1 is Right, matched by the Right test on load and save.
            comboAxisY = NewCombo(new string[] { AnchorStyles.Left.ToString(), AnchorStyles.Right.ToString() });
            AddRow("Y axis", comboAxisY);
            // Each colour row is a button whose BackColor holds the colour itself, read back
            // directly on save.
            btnFore = AddColorRow(Properties.Resources.Foreground);
            btnBack = AddColorRow(Properties.Resources.Background);
            btnNoChannel = AddColorRow(Properties.Resources.NoChannel);
            btnProfile = AddColorRow("Profile");
            btnStrip = AddColorRow(Properties.Resources.Strip);
            btnGrid = AddColorRow("Grid");
        }

        private ComboBox NewCombo(string[] items)
        {
            ComboBox combo = new ComboBox();
            // DropDownList allows no typed text, so SelectedIndex is the only value read back.
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.Items.AddRange(items);
            return combo;
        }

        private void AddRow(string text, Control editor)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left;
            // Every editor gets the same 160-pixel width so the second column lines up.
            editor.Width = 160;
            table.Controls.Add(label);
            table.Controls.Add(editor);
        }

        private Button AddColorRow(string text)
        {
            Button btn = new Button();
            btn.Click += new EventHandler(btnColor_Click);
            AddRow(text, btn);
            return btn;
        }

        private void btnColor_Click(object sender, EventArgs e)
        {
            // One handler serves all six colour buttons; the sender tells which button's colour to
            // change.
            Button btn = (Button)sender;
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = btn.BackColor;
                // A cancelled dialog leaves the colour unchanged.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    btn.BackColor = dlg.Color;
            }
        }

        private void btnFont_Click(object sender, EventArgs e)
        {
            using (FontDialog dlg = new FontDialog())
            {
                // The dialog opens on the current font; cancelling keeps both font and caption.
                dlg.Font = font;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    SetFont(dlg.Font);
            }
        }

        private void SetFont(Font f)
        {
            font = f;
            // A font named Arial at size 9 gives the caption "Arial - 9" followed by the pt
            // resource text.
            btnFont.Text = f.Name + " - " + f.Size + Properties.Resources.pt;
        }

        #region IViewPropertyControl Members

        public void LoadProperties()
        {
            SettingsGeneral general = settings.general;
            tbTitle.Text = general.title;
            checkShowTitle.Checked = general.showTitle;
            SetFont(general.font);
            // NumericUpDown.Value throws for values outside Minimum..Maximum, so the stored count
            // is clamped first: 0 shows as 1 and 5000 as 1000.
            numRotorCount.Value = Math.Max(numRotorCount.Minimum, Math.Min(numRotorCount.Maximum, general.rotorCount));
            comboAlignment.SelectedIndex = (int)general.alignment;
            comboStyle.SelectedIndex = (int)general.style;
            // Same clamp for the interval: a stored 20 shows as 50 and 100000 as 60000.
            numUpdate.Value = Math.Max(numUpdate.Minimum, Math.Min(numUpdate.Maximum, general.updateMilis));
            // Only the Top flag is tested, so any placement without Top shows as Bottom.
            comboAxisX.SelectedIndex = (general.axisPlacement & AnchorStyles.Top) != 0 ? 1 : 0;
            comboAxisY.SelectedIndex = (general.axisPlacement & AnchorStyles.Right) != 0 ? 1 : 0;

            SettingsColor color = settings.color;
            btnFore.BackColor = color.colorFore;
            btnBack.BackColor = color.colorBack;
            btnNoChannel.BackColor = color.colorNoChannel;
            btnProfile.BackColor = color.colorProfile;
            btnStrip.BackColor = color.colorStrip;
            btnGrid.BackColor = color.colorGrid;
        }

        public void SaveProperties()
        {
            SettingsGeneral general = settings.general;
            general.title = tbTitle.Text;
            general.showTitle = checkShowTitle.Checked;
            general.font = font;
            general.rotorCount = decimal.ToInt32(numRotorCount.Value);
            general.alignment = (Alignment)comboAlignment.SelectedIndex;
            general.style = (Style)comboStyle.SelectedIndex;
            general.updateMilis = decimal.ToInt32(numUpdate.Value);
            // Rebuilds the placement from the two combos, giving exactly one vertical and one
            // horizontal flag, e.g. Top and Left gives Top | Left; any other flags in the old
            // value are dropped.
            general.axisPlacement = (comboAxisX.SelectedIndex == 1 ? AnchorStyles.Top : AnchorStyles.Bottom)
                | (comboAxisY.SelectedIndex == 1 ? AnchorStyles.Right : AnchorStyles.Left);

            SettingsColor color = settings.color;
            color.colorFore = btnFore.BackColor;
            color.colorBack = btnBack.BackColor;
            color.colorNoChannel = btnNoChannel.BackColor;
            color.colorProfile = btnProfile.BackColor;
            color.colorStrip = btnStrip.BackColor;
            color.colorGrid = btnGrid.BackColor;

            // Without defaults the edits live only in the shared settings object.
            if (defaults)
            {
                general.SaveToRegistry();
                color.SaveToRegistry();
            }
        }

        /// <summary>
        /// Nothing to undo: editor values reach the settings only in SaveProperties.
        /// </summary>
        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        #endregion
    }
}
