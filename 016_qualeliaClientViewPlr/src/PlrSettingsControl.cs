/*
 * Copies a PlrSettings object's size, colour and background mode into the controls in
 * LoadProperties and writes them back in SaveProperties. While loading, bIgnoreChanges keeps the
 * text handler from changing the mode. After that, a non-empty image path selects image mode, and
 * clicking the colour button selects solid mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;


namespace qualelia.Client.View.Plr
{
    partial class PlrSettingsControl : UserControl, qualelia.View.Utility.IViewPropertyControl
    {   
        /// <summary>
        /// True only inside LoadProperties, so loading the image path keeps the radio buttons as
        /// read from settings.
        /// </summary>
        private bool bIgnoreChanges;
        private PlrSettings settings;

        public PlrSettingsControl(PlrSettings settings)
        {
            InitializeComponent();

            // Must come after InitializeComponent, which sets ColorDialog to null.
            btBackground.ColorDialog = new ColorDialog();

            // After this, settings is never null.
            if (settings == null)
                settings = new PlrSettings();

            this.settings = settings;
        }
        #region IViewPropertyControl Members

        public void LoadProperties()
        {
            bIgnoreChanges = true;
            
            // Clamps to the spinner range of 1 to 10000, because assigning a Value outside it
            // throws; a stored width of 20000 loads as 10000.
            spWidth.Value = Math.Max(spWidth.Minimum,Math.Min(spWidth.Maximum, settings.Size.Width));            
            spHeight.Value = Math.Max(spHeight.Minimum,Math.Min(spHeight.Maximum, settings.Size.Height));            

            btBackground.SelectedColor = settings.BackColor;

            rbImage.Checked = settings.UseBackgroundImage;
            rbSolid.Checked = ! settings.UseBackgroundImage;

            tbImage.Text = settings.BackgroundImageFile;
                       
            bIgnoreChanges = false;
        }

        public void SaveProperties()
        {
            settings.Size = new Size(Convert.ToInt32(spWidth.Value), Convert.ToInt32(spHeight.Value));
            settings.BackColor = btBackground.SelectedColor;
            settings.UseBackgroundImage = rbImage.Checked;
            settings.UpdateBackgroundImage(tbImage.Text);
        }

        public void CancelProperties()
        {
            
        }

        public void CloseProperties()
        {
           
        }

        #endregion

        private void btImageBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = false;
            ofd.FileName = tbImage.Text;
            if (ofd.ShowDialog(this) == DialogResult.OK)
            {
                // This raises tbImage_TextChanged, which selects image mode.
                tbImage.Text = ofd.FileName;
            }
            ofd.Dispose();
        }

        private void tbImage_TextChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges)
                return;
            
            rbImage.Checked = tbImage.Text.Length > 0;
        }

        private void btBackground_Click(object sender, EventArgs e)
        {
            rbSolid.Checked = true;
        }

    }
}
