/*
 * Edits a LabelViewObjectSettings object from a property page. The constructor replaces three
 * designer placeholder controls with a font editor, an alignment editor and a channel picker.
 * LoadProperties copies the settings into the controls, and SaveProperties copies them back. When
 * no settings are passed in, a fresh object is edited instead: the data source group is hidden,
 * and saving writes to the registry rather than to the source fields. The radio buttons, static
 * text box and channel picker set each other's enabled state, and bIgnoreChanges suppresses this
 * while values are being loaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.Client.View.Plr.ViewObjects
{
    internal partial class LabelSettingsControl : UserControl, IViewPropertyControl
    {

        /// <summary>
        /// True only when the constructor created the settings itself; it switches LoadProperties
        /// and SaveProperties to their registry-default path.
        /// </summary>
        private bool bDefault;
        /// <summary>
        /// Raised during LoadProperties so that filling the text box and channel picker does not
        /// force a radio button selection.
        /// </summary>
        private bool bIgnoreChanges;
        private LabelViewObjectSettings settings;
        private GenericValueEditor edFont;
        private GenericValueEditor edTextAlign;
        private ChannelTreeCombobox cbDynamic;

        public LabelSettingsControl(IViewHost host)
            : this(null, host)
        {
        }

        public LabelSettingsControl(LabelViewObjectSettings settings, IViewHost host)
        {
            InitializeComponent();
            if (settings == null)
            {
                settings = new LabelViewObjectSettings();
                bDefault = true;
            }
            // Each placeholder is swapped the same way: the new editor takes its location, size,
            // anchor and tab order, joins the same parent, and the placeholder is detached by
            // setting its Parent to null.
            this.edFont = new GenericValueEditor(typeof(Font));
            edFont.Location = tbFont.Location;
            edFont.Size = tbFont.Size;
            edFont.Anchor = tbFont.Anchor;
            edFont.TabIndex = tbFont.TabIndex;
            tbFont.Parent.Controls.Add(edFont);
            edFont.ValueChanged += new EventHandler(edFont_ValueChanged);
            tbFont.Parent = null;

            this.edTextAlign = new GenericValueEditor(typeof(ContentAlignment));
            edTextAlign.Location = tbTextAlign.Location;
            edTextAlign.Size = tbTextAlign.Size;
            edTextAlign.Anchor = tbTextAlign.Anchor;
            edTextAlign.TabIndex = tbTextAlign.TabIndex;
            tbTextAlign.Parent.Controls.Add(edTextAlign);
            tbTextAlign.Parent = null;

            // If host does not implement IViewHost2, null is passed. The filter ORs NumericOnly
            // into the existing flags instead of replacing them.
            cbDynamic = new ChannelTreeCombobox(host as IViewHost2);
            cbDynamic.Tree.Filter |= ChannelTreeFilter.NumericOnly;//only numeric channels;
            cbDynamic.Location = tbDynamic.Location;
            cbDynamic.Size = tbDynamic.Size;
            cbDynamic.Anchor = tbDynamic.Anchor;
            tbDynamic.Parent.Controls.Add(cbDynamic);
            tbDynamic.Parent = null;

            // Handlers are attached only after the swaps, so cbDynamic exists when its
            // ValueChanged is hooked.
            this.settings = settings;
            this.tbStaticText.TextChanged += new EventHandler(tbStaticText_TextChanged);
            this.cbDynamic.ValueChanged += new CustomCombo.ValueChangedHandler(cbDynamic_ValueChanged);
            this.rbStatic.CheckedChanged += new EventHandler(rbStatic_CheckedChanged);
            this.rbDynamic.CheckedChanged += new EventHandler(rbDynamic_CheckedChanged);
        }

        #region IViewPropertyControl Members

        public void LoadProperties()
        {
            // spUpdateTime only accepts 50 to 10000 in steps of 50, and NumericUpDown throws
            // ArgumentOutOfRangeException for a stored value outside that range.
            this.spUpdateTime.Value = (int)settings.UpdateTime.TotalMilliseconds;
            this.btForeground.SelectedColor = settings.ForeColor;
            this.btBackground.SelectedColor = settings.BackColor;
            edFont.Value = settings.Font;
            edTextAlign.Value = settings.TextAlign;
            this.numberFormatterControl.Formatter = new NumberFormatter(settings.numberFormatter);
            if (!bDefault)
            {
                bIgnoreChanges = true;
                rbStatic.Checked = settings.UseStaticText;
                // Exactly one radio button ends up checked, and its CheckedChanged handler then
                // sets which inputs are enabled.
                rbDynamic.Checked = !rbStatic.Checked;
                this.tbStaticText.Text = settings.StaticText;
                this.cbDynamic.ChannelId = settings.DynamicTextId;
                bIgnoreChanges = false;

            }
            else
            {
                //hide radio buttons and datasource settings
                this.gbDatasource.Visible = false;
            }
        }

        public void SaveProperties()
        {
            // Converts the decimal spinner value back to a TimeSpan; for example, 250 becomes 0.25
            // seconds.
            settings.UpdateTime = TimeSpan.FromMilliseconds(Convert.ToDouble(spUpdateTime.Value));
            settings.ForeColor = btForeground.SelectedColor;
            settings.BackColor = btBackground.SelectedColor;
            settings.Font = (Font)edFont.Value;
            settings.TextAlign = (ContentAlignment)edTextAlign.Value;
            settings.numberFormatter = new NumberFormatter(this.numberFormatterControl.Formatter);
            // In default mode the data source fields are not shown, so they are skipped and the
            // settings are persisted with SaveToRegistry.
            if (!bDefault)
            {
                settings.UseStaticText = rbStatic.Checked;
                settings.StaticText = tbStaticText.Text;
                settings.DynamicTextId = cbDynamic.ChannelId;
            }
            else
            {
                //save to registry
                settings.SaveToRegistry();
            }
        }

        /// <summary>
        /// Nothing is written to settings before SaveProperties, so cancelling needs no rollback
        /// here.
        /// </summary>
        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        #endregion

        private void tbStaticText_TextChanged(object sender, EventArgs e)
        {
            // Typing static text selects the static source automatically.
            if (!bIgnoreChanges) rbStatic.Checked = true;
        }

        private void cbDynamic_ValueChanged(object sender, CustomCombo.EventArgsValueChanged e)
        {
            if (!bIgnoreChanges) this.rbDynamic.Checked = true;
            // Channel ids of the form "{t:...}" disable the format group; for example, "{t:x}"
            // disables it and "x" enables it.
            if (cbDynamic.ChannelId.StartsWith("{t:") && cbDynamic.ChannelId.EndsWith("}"))
            {
                gbFormat.Enabled = false;
            }
            else
            {
                gbFormat.Enabled = true;
            }
        }

        private void edFont_ValueChanged(object sender, EventArgs e)
        {
            numberFormatterControl.SetExampleFont((Font)edFont.Value);
        }
        
        /// <summary>
        /// Acts only when the button becomes checked; the opposite state is handled by
        /// rbDynamic_CheckedChanged.
        /// </summary>
        private void rbStatic_CheckedChanged(object sender, EventArgs e)
        {
            if (rbStatic.Checked == true)//static radio button is checked
            {
                this.cbDynamic.Enabled = false;
                gbFormat.Enabled = false;
                this.tbStaticText.Enabled = true;
            }

        }

        private void rbDynamic_CheckedChanged(object sender, EventArgs e)
        {
            if (rbDynamic.Checked == true)//dynamic radio button is checked
            {
                this.cbDynamic.Enabled = true;
                // Uses the same "{t:...}" test as cbDynamic_ValueChanged, so the format group
                // matches whichever handler ran last.
                if (cbDynamic.ChannelId.StartsWith("{t:") && cbDynamic.ChannelId.EndsWith("}"))
                {
                    gbFormat.Enabled = false;
                }
                else
                {
                    gbFormat.Enabled = true;
                }
                this.tbStaticText.Enabled = false;
            }
        }

    }
}
