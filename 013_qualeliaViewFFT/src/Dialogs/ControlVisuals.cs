/*
 * Loads the chart settings from a shared ManagerSettings object into a set of colour buttons,
 * checkboxes, an alignment combo and three font editors, then writes them back on save. The
 * constructor swaps the designer's font text boxes for Font editors and adds one colour button per
 * entry in the colour pool, tagging each with its pool index. LoadProperties and SaveProperties
 * use those tags to match buttons to pool slots. Saving also writes all three settings groups to
 * the registry, but only when the panel edits defaults.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.View.Utility;
using System.Drawing;

namespace qualelia.View.FFT.Dialogs
{
    internal partial class ControlVisuals : UserControl, IViewPropertyControl
    {
        /// <summary>
        /// Set once in the constructor; it decides whether SaveProperties also writes to the
        /// registry.
        /// </summary>
        bool showingDefaults;
        /// <summary>
        /// One dialog is shared by all colour buttons, so custom colours picked on one button stay
        /// offered on the others.
        /// </summary>
        ColorDialog colorDiag;
        ManagerSettings settings;
        /// <summary>
        /// Each button's Tag holds its colour-pool index, which Load, Save and btnColor_Click cast
        /// back to int.
        /// </summary>
        List<ButtonColorEdit> btnColorEdits;
        GenericValueEditor edFontAxes;
        GenericValueEditor edFontLegend;
        GenericValueEditor edFontLabel;

        /// <summary>
        /// Puts a Font editor at the text box's position, anchor and size in the same parent, then
        /// detaches the text box so only the editor shows. The parent must be read before it is
        /// cleared. The text box keeps its Location, which the constructor still reads.
        /// </summary>
        GenericValueEditor CreateGenericEdit(TextBox tb)
        {
            GenericValueEditor gve = new GenericValueEditor(typeof(Font));
            gve.Location = tb.Location;
            gve.Anchor = tb.Anchor;
            gve.Size = tb.Size;
            tb.Parent.Controls.Add(gve);
            tb.Parent = null;
            return gve;
        }

        public ControlVisuals(bool showingDefaults, ManagerSettings settings)
            : base()
        {
            InitializeComponent();

            colorDiag = new ColorDialog();

            edFontAxes = CreateGenericEdit(tbFontAxes);
            edFontLegend = CreateGenericEdit(tbFontLegend);
            edFontLabel = CreateGenericEdit(tbFontLabel);

            btnColorBack.ColorDialog = colorDiag;
            btnColorChart.ColorDialog = colorDiag;
            btnColorFore.ColorDialog = colorDiag;
            btnColorGrid.ColorDialog = colorDiag;
            btnColorMarkers.ColorDialog = colorDiag;

            btnColorEdits = new List<ButtonColorEdit>();
            ButtonColorEdit d;

            // The pool buttons line up with the left edge of the axes font field.
            int leftStart, topStart, i;

            {
                Point start = tbFontAxes.Location;
                leftStart = start.X;
                // Subtracting 12, about half the 25-pixel button height, centres the first row of
                // buttons on the label's vertical midline.
                topStart = lblSignalColors.Location.Y + lblSignalColors.Size.Height / 2 - 12;
            }
            // The number of buttons follows the pool length, so a pool of any size gets a matching
            // grid.
            for (i = 0; i < settings.resourceSettings.colorPool.Length; i++)
            {
                d = new ButtonColorEdit();
                d.Tag = i;
                // Tab order continues from index 5.
                d.TabIndex = 5 + i;
                d.ColorDialog = colorDiag;
                d.Size = new System.Drawing.Size(25, 25);
                // Places eight buttons per row, 50 pixels apart, with rows 30 pixels apart; for
                // example, i = 9 gives column 1, row 1, at leftStart + 50 and topStart + 30.
                d.Location = new System.Drawing.Point(leftStart + (i % 8) * 50, topStart + (i / 8) * 30);
                btnColorEdits.Add(d);
                gbAppearance.Controls.Add(d);
                d.Click += btnColor_Click;
            }
            this.showingDefaults = showingDefaults;
            this.settings = settings;
        }

        #region IViewPropertyControl Members

        public void LoadProperties()
        {
            checkGridlines.Checked = settings.generalSettings.showGrid;
            checkToolbar.Checked = settings.generalSettings.showToolbar;
            checkLegend.Checked = settings.generalSettings.showLegend;
            checkFlipBase.Checked = settings.layoutSettings.baseFlipped;
            checkFlipValue.Checked = settings.layoutSettings.valueFlipped;
            // The combo index and the Alignment value are used as the same number.
            comboAlign.SelectedIndex = (int)settings.layoutSettings.baseAlign;
            btnColorBack.SelectedColor = settings.resourceSettings.backColor;
            btnColorChart.SelectedColor = settings.resourceSettings.chartColor;
            btnColorGrid.SelectedColor = settings.resourceSettings.gridColor;
            btnColorFore.SelectedColor = settings.resourceSettings.foreColor;
            btnColorMarkers.SelectedColor = settings.resourceSettings.markerColor;
            edFontAxes.Value = settings.resourceSettings.fontAxis;
            edFontLegend.Value = settings.resourceSettings.fontLegend;
            edFontLabel.Value = settings.resourceSettings.fontLabel;
            foreach (ButtonColorEdit b in btnColorEdits)
                b.SelectedColor = settings.resourceSettings.colorPool[(int)b.Tag];
        }

        /// <summary>
        /// Font values are cast back from the editors, and each pool colour is written to the slot
        /// named by its button's Tag.
        /// </summary>
        public void SaveProperties()
        {
            settings.generalSettings.showGrid = checkGridlines.Checked;
            settings.generalSettings.showToolbar = checkToolbar.Checked;
            settings.generalSettings.showLegend = checkLegend.Checked;
            settings.layoutSettings.baseFlipped = checkFlipBase.Checked;
            settings.layoutSettings.valueFlipped = checkFlipValue.Checked;
            settings.layoutSettings.baseAlign = (Alignment)comboAlign.SelectedIndex;
            settings.resourceSettings.backColor = btnColorBack.SelectedColor;
            settings.resourceSettings.chartColor = btnColorChart.SelectedColor;
            settings.resourceSettings.gridColor = btnColorGrid.SelectedColor;
            settings.resourceSettings.foreColor = btnColorFore.SelectedColor;
            settings.resourceSettings.markerColor = btnColorMarkers.SelectedColor;
            settings.resourceSettings.fontAxis = (Font)edFontAxes.Value;
            settings.resourceSettings.fontLegend = (Font)edFontLegend.Value;
            settings.resourceSettings.fontLabel = (Font)edFontLabel.Value;
            foreach (ButtonColorEdit b in btnColorEdits)
                settings.resourceSettings.colorPool[(int)b.Tag] = b.SelectedColor;
            // Outside defaults mode, the changes stay only in the in-memory settings object.
            if (showingDefaults)
            {
                settings.generalSettings.SaveToRegistry();
                settings.layoutSettings.SaveToRegistry();
                settings.resourceSettings.SaveToRegistry();
            }
        }

        public void CancelProperties()
        {

        }

        public void CloseProperties()
        {
            
        }
        #endregion

        /// <summary>
        /// Writes the alignment into the settings at once, without waiting for SaveProperties.
        /// </summary>
        private void comboAlign_SelectedIndexChanged(object sender, EventArgs e)
        {
            settings.layoutSettings.baseAlign = (Alignment)comboAlign.SelectedIndex;
        }

        /// <summary>
        /// Copies the clicked pool button's current colour into the pool slot given by its Tag.
        /// </summary>
        private void btnColor_Click(object sender, EventArgs e)
        {
            ButtonColorEdit b = sender as ButtonColorEdit;
            if (b != null)
                settings.resourceSettings.colorPool[(int)b.Tag] = b.SelectedColor;
        }
    }
}
