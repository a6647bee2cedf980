/*
 * Edits a cloned copy of the multi-state picture settings, which callers read back through
 * NewSettings. The constructor swaps the designer's text box for a channel tree combo.
 * LoadProperties fills the controls and the state list. SaveProperties writes the signal,
 * background and refresh time into the copy. Selecting a list entry sets selectedState, and every
 * other handler edits that state in place. The internalChange flag stops programmatic spinner,
 * list and selection updates from re-entering the handlers. LoadProperties must run before the
 * other handlers, because selectedState stays null until the first selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using qualelia.View.Utility;
using qualelia.Client.View.Plr.Properties;

namespace qualelia.Client.View.Plr.ViewObjects
{
    internal partial class NStatePictureControl : UserControl, IViewPropertyControl
    {
        public NStatePictureControl(NStatePicture.Settings settings, bool showPref, IViewHost host)
        {
            InitializeComponent();

            // Working on a clone leaves the caller's settings untouched while the user edits;
            // NewSettings hands out a further clone, so later edits never leak into an object
            // already returned.
            this.settings = settings.Clone();
            this.showPref = showPref;

            // The combo copies the text box's size, position, tab order and anchor and joins the
            // same parent; detaching the text box then leaves the combo alone in its place.
            comboSignal = new ChannelTreeCombobox(host as IViewHost2);
            comboSignal.Size = tbSourcePlace.Size;
            comboSignal.Location = tbSourcePlace.Location;
            comboSignal.TabIndex = tbSourcePlace.TabIndex;
            comboSignal.Anchor = tbSourcePlace.Anchor;
            comboSignal.Tree.Filter = ChannelTreeFilter.None | ChannelTreeFilter.Analog;
            tbSourcePlace.Parent.Controls.Add(comboSignal);
            tbSourcePlace.Parent = null;

            btnBackColor.ColorDialog = new ColorDialog();
            // Opening both spinners to the full decimal range means the only bounds between them
            // are the cross-limits set per state in lbStates_SelectedIndexChanged and the
            // ValueChanged handlers.
            udMin.Minimum = udMax.Minimum = decimal.MinValue;
            udMin.Maximum = udMax.Maximum = decimal.MaxValue;

            lbStates.SelectedIndexChanged += new EventHandler(lbStates_SelectedIndexChanged);
        }

        public NStatePicture.Settings NewSettings { get { return settings.Clone(); } }

        #region IViewPropertyControl implementation

        /// <summary>
        /// Static, so the folder last chosen in btnOpenImg_Click is shared by every instance for
        /// the life of the process; it starts at the user's pictures folder.
        /// </summary>
        static string initialDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

        public void LoadProperties()
        {
            comboSignal.ChannelId = settings.channelId;

            btnBackColor.SelectedColor = settings.back;
            pictureBox.BackColor = settings.back;
            // Clamps the stored time into the spinner's 50..10000 range before assigning, since
            // NumericUpDown rejects out-of-range values; for example 20 becomes 50 and 20000
            // becomes 10000.
            udUpdate.Value = Math.Max(Math.Min(udUpdate.Maximum, settings.updateTime), udUpdate.Minimum);

            // In preference mode the signal is fixed and no states can be added, but a stored
            // picture can be reset.
            if (showPref)
            {
                btnAdd.Enabled = false;
                comboSignal.Enabled = false;
                btnRemovePic.Visible = true;
            }

            UpdateListBox();
            // Index 0 is noState in preference mode and defState otherwise; selecting it fires
            // lbStates_SelectedIndexChanged, which sets selectedState.
            lbStates.SelectedIndex = 0;
        }

        private void UpdateListBox()
        {
            lbStates.Items.Clear();

            // User states are sorted by PictureState's own ordering, while the fixed entries
            // always stay at the top of the list.
            settings.states.Sort();

            if (showPref)
                lbStates.Items.Add(settings.noState);

            lbStates.Items.Add(settings.defState);

            foreach (NStatePicture.PictureState s in settings.states)
                lbStates.Items.Add(s);
        }

        public void SaveProperties()
        {
            settings.channelId = comboSignal.ChannelId;

            settings.back = btnBackColor.SelectedColor;
            settings.updateTime = (int)udUpdate.Value;

            // Only preference mode persists to the registry; otherwise the values remain in this
            // copy until NewSettings is read.
            if (showPref)
                settings.SaveToRegistry();
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        #endregion

        private NStatePicture.Settings settings;
        private bool internalChange;
        private NStatePicture.PictureState selectedState;
        private Image loadedImage;

        private void lbStates_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!internalChange)
            {
                selectedState = (NStatePicture.PictureState)lbStates.SelectedItem;

                comboMode.SelectedIndex = (int)selectedState.mode;

                // Only user states have an editable range and can be removed, so the fixed entries
                // can never leave the list empty.
                udMin.Enabled = udMax.Enabled = btnRemove.Enabled = selectedState.IsUserState;

                if (selectedState.IsUserState)
                {
                    // Limits go in before values, with the flag set so any ValueChanged raised
                    // while limits move is ignored. udMin cannot exceed the state's max, and udMax
                    // cannot go below its min.
                    internalChange = true;
                    udMin.Maximum = (decimal)selectedState.max;
                    udMax.Minimum = (decimal)selectedState.min;
                    internalChange = false;

                    // These run with the flag cleared, so a changed value goes through the
                    // ValueChanged handlers, which write it back and reselect the state.
                    udMin.Value = (decimal)selectedState.min;
                    udMax.Value = (decimal)selectedState.max;
                }

                Image newImage;
                Image oldImage = loadedImage;
                loadedImage = null;

                // A readable file at the state's path takes precedence; if loading fails for any
                // reason, the state's stored image is shown instead.
                try
                {
                    using (Image fileImage = Image.FromFile(selectedState.path))
                        newImage = loadedImage = new Bitmap(fileImage);
                }
                catch
                {
                    newImage = selectedState.image;
                }

                pictureBox.Image = newImage;
                if (oldImage != null)
                    oldImage.Dispose();
            }
        }

        private void udMin_ValueChanged(object sender, EventArgs e)
        {
            // Stores the new lower bound and raises udMax's floor to it. It then rebuilds the list
            // so the sort reflects the new range, and reselects the same state. The flag keeps
            // that reselection from reloading the controls.
            if (!internalChange)
            {
                internalChange = true;

                selectedState.min = (float)udMin.Value;
                udMax.Minimum = udMin.Value;

                UpdateListBox();
                lbStates.SelectedItem = selectedState;

                internalChange = false;
            }
        }

        private void udMax_ValueChanged(object sender, EventArgs e)
        {
            if (!internalChange)
            {
                internalChange = true;

                selectedState.max = (float)udMax.Value;
                udMin.Maximum = udMax.Value;

                UpdateListBox();
                lbStates.SelectedItem = selectedState;

                internalChange = false;
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Places the new state just above the highest existing lower bound: minima 3 and 7
            // give the range 8..9, and no states give 1..2. Single.MinValue as the seed lets
            // all-negative minima still win.
            float max = settings.states.Count > 0 ? Single.MinValue : 0;

            foreach (NStatePicture.PictureState s in settings.states)
                max = Math.Max(max, s.min);

            NStatePicture.PictureState newState = new NStatePicture.PictureState("", Resources.imgDefault, max + 1, max + 2, NStatePicture.SizeMode.Center);

            settings.states.Add(newState);
            // Appended unsorted; it moves into order at the next UpdateListBox.
            lbStates.Items.Add(newState);

            lbStates.SelectedItem = newState;
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // The flag keeps RemoveAt from triggering a selection change that reloads the
            // controls. The entry at the same index is then selected, or the previous one if the
            // last was removed; removing index 3 of 4 selects index 2.
            settings.states.Remove(selectedState);

            int i = lbStates.SelectedIndex;
            internalChange = true;
            lbStates.Items.RemoveAt(i);
            internalChange = false;

            lbStates.SelectedIndex = i < lbStates.Items.Count ? i : (i - 1);
        }

        private void btnOpenImg_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = Resources.ImageFileFilter;
            dlg.Multiselect = false;

            // The dialog opens on the current image when that file exists, otherwise in the last
            // folder used.
            if (File.Exists(selectedState.path))
                dlg.FileName = selectedState.path;
            else
                dlg.InitialDirectory = initialDir;

            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                initialDir = Path.GetDirectoryName(dlg.FileName);

                Image newImage;

                // An unreadable file leaves the state's path and image unchanged.
                try
                {
                    newImage = Image.FromFile(dlg.FileName);
                }
                catch
                {
                    newImage = null;
                }

                if (newImage != null)
                {
                    selectedState.path = dlg.FileName;
                    selectedState.image = newImage;
                    pictureBox.Image = newImage;
                }
            }
        }

        private void pictureBox_Resize(object sender, EventArgs e)
        {
            // Center shows the image unscaled when it fits and zooms it down when the box is
            // smaller in either dimension; a 200x100 image in a 150x150 box is zoomed. Fit always
            // zooms, and any other mode stretches.
            if (pictureBox.Image != null)
            {
                if (selectedState.mode == NStatePicture.SizeMode.Center)
                {
                    if (pictureBox.Width < pictureBox.Image.Width || pictureBox.Height < pictureBox.Image.Height)
                        pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
                    else
                        pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
                }
                else
                    if (selectedState.mode == NStatePicture.SizeMode.Fit)
                        pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
                    else
                        pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            }
        }

        private bool showPref;

        private void comboMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo index is cast straight to SizeMode, so the combo's item order must match
            // the enum; the sizing is then reapplied at once.
            selectedState.mode = (NStatePicture.SizeMode)(comboMode.SelectedIndex);
            pictureBox_Resize(pictureBox, new EventArgs());
        }

        private void btnBackColor_Click(object sender, EventArgs e)
        {
            // The preview follows the chosen colour immediately; settings.back is only written in
            // SaveProperties.
            pictureBox.BackColor = btnBackColor.SelectedColor;
        }

        private ChannelTreeCombobox comboSignal;

        private void btnRemovePic_Click(object sender, EventArgs e)
        {
            // Clearing the path makes the stored image the one that is shown. A state with a NaN
            // bound gets the no-channel image, and any other gets the default.
            selectedState.path = "";

            if (Single.IsNaN(selectedState.min) || Single.IsNaN(selectedState.max))
                pictureBox.Image = selectedState.image = Resources.imgNoChannel;
            else
                pictureBox.Image = selectedState.image = Resources.imgDefault;
        }
    }
}
