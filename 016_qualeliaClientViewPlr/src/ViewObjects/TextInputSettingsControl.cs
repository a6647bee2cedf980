/*
 * Edits a TextInputViewSettings object through a Windows Forms page. The constructor swaps the
 * designer's text boxes and combo boxes for typed value editors and channel pickers in the same
 * place and tab order. LoadProperties copies the settings into the controls, and SaveProperties
 * writes the controls back into the same settings instance. An empty channel id is shown as a
 * special unassigned node and saved back as an empty string. The number format editor is enabled
 * only while the IO mode radio button is checked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using qualelia.View;
using qualelia.View.Utility;


namespace qualelia.Client.View.Plr.ViewObjects
{
    /// <summary>
	/// Property page for the text input view object.
	/// </summary>
	internal partial class TextInputSettingsControl : System.Windows.Forms.UserControl, qualelia.View.Utility.IViewPropertyControl
	{
	    #region Constants
	    /// <summary>
	    /// Id of the special node added to both channel pickers. LoadProperties maps a null or
	    /// empty channel id to it, and SaveProperties maps it back to "".
	    /// </summary>
	    private const string InvalidId = "unassigned";
	    #endregion
	
		#region Data Members
        /// <summary>
        /// Edited in place by SaveProperties, so whoever holds this object sees the saved values.
        /// </summary>
        private TextInputViewSettings settings;
        private GenericValueEditor edTextAlign;
        private GenericValueEditor edFont;
        private GenericValueEditor edButtonTextAlign;
        private GenericValueEditor edButtonFont;
        private GenericValueEditor edButtonImageAlign;
        private GenericValueEditor edButtonTextImageRel;
        private ChannelTreeCombobox cbDestSignal;
        private ChannelTreeCombobox cbTriggerSignal;
        #endregion

		#region Constructor / Dispose

        public TextInputSettingsControl(TextInputViewSettings settings, IViewHost host)
        {
			InitializeComponent();
            // A null argument gets a fresh default object, so Load and Save never dereference
            // null. Saved values then go only to this new object.
            if (settings == null)
            {
                settings = new TextInputViewSettings();
            }
            this.settings = settings;
            // The Type tells each editor which kind of value it edits, and the casts in
            // SaveProperties must match these types.
            this.edTextAlign = ReplaceWithGenericEditor(tbTextAlign, typeof(HorizontalAlignment));
            this.edFont = ReplaceWithGenericEditor(tbTextFont, typeof(Font));
            this.edButtonTextAlign = ReplaceWithGenericEditor(tbButtonTextAlign, typeof(ContentAlignment));
            this.edButtonFont = ReplaceWithGenericEditor(tbButtonFont, typeof(Font));
            this.edButtonImageAlign = ReplaceWithGenericEditor(tbButtonImageAlign, typeof(ContentAlignment));
            this.edButtonTextImageRel = ReplaceWithGenericEditor(tbButtonTextImageRel, typeof(TextImageRelation));

            fdButtonImage.Multiselect = false;
            fdButtonImage.Filter = Properties.Resources.ImageFileFilter;

            // The flags are combined with bitwise OR into one filter for the destination tree. The
            // trigger picker below gets Writable and Binary instead.
            this.cbDestSignal = ReplaceWithChannelTreeCombobox(cbDestSignalDummy
                , ChannelTreeFilter.Writable | ChannelTreeFilter.Analog | ChannelTreeFilter.VoltageCurrent
                    | ChannelTreeFilter.Basic | ChannelTreeFilter.Secondary
                , host);
            this.cbTriggerSignal = ReplaceWithChannelTreeCombobox(cbTriggerSignalDummy
                , ChannelTreeFilter.Writable | ChannelTreeFilter.Binary, host);
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Copies location, size, anchor and tab index so the editor takes the text box's place,
        /// then detaches and disposes the text box.
        /// </summary>
        private GenericValueEditor ReplaceWithGenericEditor(Control ctrl, Type editType)
        {
            GenericValueEditor editor = new GenericValueEditor(editType);
            editor.Location  = ctrl.Location;
            editor.Size = ctrl.Size;
            editor.Anchor = ctrl.Anchor;
            editor.TabIndex = ctrl.TabIndex;
            // The editor must be added before ctrl.Parent is cleared, because after that the
            // parent can no longer be reached through ctrl.
            ctrl.Parent.Controls.Add(editor);
            ctrl.Parent = null;
            ctrl.Dispose();
            return editor;
        }

        /// <summary>
        /// The host is cast with as, so a host that does not implement IViewHost2 reaches the
        /// combobox as null. The parent is kept in a local because removing ctrl clears
        /// ctrl.Parent.
        /// </summary>
        private ChannelTreeCombobox ReplaceWithChannelTreeCombobox(Control ctrl, ChannelTreeFilter filter, IViewHost host)
        {
            ChannelTreeCombobox editor = new ChannelTreeCombobox(host as IViewHost2);
            // Makes InvalidId a selectable ChannelId, which LoadProperties relies on for empty
            // ids.
            editor.AddSpecialNode(InvalidId, Properties.Resources.Unassigned, Properties.Resources.Delete);
            editor.Location = ctrl.Location;
            editor.Size = ctrl.Size;
            editor.TabIndex = ctrl.TabIndex;
            editor.Tree.Filter = filter;
            Control parent = ctrl.Parent;
            parent.Controls.Remove(ctrl);
            parent.Controls.Add(editor);
            ctrl.Dispose();
            return editor;
        }

        #endregion
        
        #region Properties _Handling

        #region Load
        public void LoadProperties()
        {
            edFont.Value = settings.TextFont;
            edTextAlign.Value = settings.TextAlign;
            btTextColor.SelectedColor = settings.TextColor;
            btTextBackColor.SelectedColor = settings.TextBackColor;
            numberFormatterControl.Formatter = new NumberFormatter(settings.NumberFormatter);
            rbInputOnly.Checked = !settings.IoMode;
            rbIoMode.Checked = settings.IoMode;
            // Set directly because CheckedChanged fires only when rbIoMode's state actually
            // changes.
            this.numberFormatterControl.Enabled = this.rbIoMode.Checked;

            tbButtonText.Text = settings.ButtonText;
            edButtonTextAlign.Value = settings.ButtonTextAlign;
            edButtonFont.Value = settings.ButtonFont;
            pbButtonImage.Image = settings.ButtonImage;
            edButtonImageAlign.Value = settings.ButtonImageAlign;
            edButtonTextImageRel.Value = settings.ButtonTextImageRelation;
            // The checkbox means hidden, so it is the inverse of ButtonVisible. SaveProperties
            // inverts it again.
            ckHideButton.Checked = !settings.ButtonVisible;

            // For example, a DestChannelID of "" shows the unassigned node, and saving without a
            // change writes "" again.
            this.cbDestSignal.ChannelId = String.IsNullOrEmpty(settings.DestChannelID)
                ? InvalidId : settings.DestChannelID;
            this.cbTriggerSignal.ChannelId = String.IsNullOrEmpty(settings.TriggerChannelID)
                ? InvalidId : settings.TriggerChannelID;
        }
        #endregion

        #region Save
        public void SaveProperties()
        {
            // The casts expect each editor to hold a value of the type given in the constructor,
            // which LoadProperties puts there.
            settings.TextFont = (Font) edFont.Value;
            settings.TextAlign = (HorizontalAlignment) edTextAlign.Value;
            settings.TextColor = btTextColor.SelectedColor;
            settings.TextBackColor = btTextBackColor.SelectedColor;
            settings.NumberFormatter = new NumberFormatter(numberFormatterControl.Formatter);
            settings.IoMode = this.rbIoMode.Checked;

            settings.ButtonText = tbButtonText.Text;
            settings.ButtonTextAlign = (ContentAlignment) edButtonTextAlign.Value;
            settings.ButtonFont = (Font) edButtonFont.Value;
            // Saves whatever the picture box holds, whether it was loaded from settings, picked
            // from a file or cleared to null.
            settings.ButtonImage = pbButtonImage.Image;
            settings.ButtonImageAlign = (ContentAlignment) edButtonImageAlign.Value;
            settings.ButtonTextImageRelation = (TextImageRelation) edButtonTextImageRel.Value;
            settings.ButtonVisible = !ckHideButton.Checked;
            settings.DestChannelID = this.cbDestSignal.ChannelId == InvalidId ? "" : this.cbDestSignal.ChannelId;
            settings.TriggerChannelID = this.cbTriggerSignal.ChannelId == InvalidId ? "" : this.cbTriggerSignal.ChannelId;
        }
        #endregion

        /// <summary>
        /// Settings change only in SaveProperties, so cancel and close have nothing to undo.
        /// </summary>
        public void CancelProperties()
		{
		}

        public void CloseProperties()
        {
        }

        #endregion

        #region Events
        /// <summary>
        /// Also wired to btOpenImage. The dialog starts at the last chosen path, and on OK the path
        /// goes into ImageLocation so the PictureBox loads the image from that file.
        /// </summary>
        private void pbButtonImage_Click(object sender, EventArgs e)
        {
            if (pbButtonImage.ImageLocation != null)
                fdButtonImage.FileName = pbButtonImage.ImageLocation;
            if (fdButtonImage.ShowDialog() == DialogResult.OK)
            {
                this.pbButtonImage.ImageLocation = fdButtonImage.FileName;
            }
        }

        private void btClearImage_Click(object sender, EventArgs e)
        {
            // SaveProperties then stores a null ButtonImage.
            pbButtonImage.Image = null;
        }
        #endregion

        /// <summary>
        /// Both radio buttons sit in groupBox2, so picking input only unchecks rbIoMode and fires
        /// this handler too.
        /// </summary>
        private void rbIoMode_CheckedChanged(object sender, EventArgs e)
        {
            this.numberFormatterControl.Enabled = this.rbIoMode.Checked;
        }
    }
}
