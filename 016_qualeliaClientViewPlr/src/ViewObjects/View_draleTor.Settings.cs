/*
 * A settings page that edits a CommandButtonSettings object. LoadProperties copies the settings
 * into the controls, and SaveProperties copies them back. The command combo box picks an entry
 * from data, and that entry's own settings control is shown in pnlCommandSettings. Some designer
 * placeholders are swapped at construction for richer editors. Every command type's settings
 * control exists from the start, and all of them load and save on each call, not just the selected
 * one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using qualelia.View.Utility;
using qualelia.Client.View.Plr.Properties;

namespace qualelia.Client.View.Plr.ViewObjects
{
    internal class CommandButtonSettingsControl : UserControl, IViewPropertyControl
    {
        /// <summary>
        /// This sentinel id marks the signal tree's "unassigned" node; it stands for an empty
        /// ChannelID in the settings.
        /// </summary>
        private static readonly string InvalidId = "unassigned";

        class CommandTypeData
        {
            public string Name;
            public CommandButtonType Type;
            public ICommandButtonSettingsControl Control;

            public CommandTypeData(string name, CommandButtonType type, ICommandButtonSettingsControl ctrl)
            {
                Name = name;
                Type = type;
                Control = ctrl;
            }

            /// <summary>
            /// The command combo box shows this Name as the item text.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        #region Designer controls

        private IContainer components = null;
        private TextBox tbText;
        private Label label1;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private TextBox tbTextImageRel;
        private Label label6;
        private TextBox tbImageAlign;
        private Label label5;
        private Label label4;
        private TextBox tbFont;
        private Label label3;
        private TextBox tbTextAlign;
        private Label label2;
        private PictureBox pbImage;
        private OpenFileDialog fdImage;
        private Button btClearImage;
        private Button btOpenImage;
        private Label label7;
        private ComboBox cbCommand;
        private Panel pnlCommandSettings;
        private Label label8;
        private ComboBox cbSignalDummy;
        private CheckBox ckHideButton;

        #endregion

        #region Control data

        /// <summary>
        /// A null argument to the constructor yields a fresh instance, so this is never null.
        /// </summary>
        CommandButtonSettings settings;

        GenericValueEditor edTextAlign;
        GenericValueEditor edFont;
        GenericValueEditor edImageAlign;
        GenericValueEditor edTextImageRel;

        ChannelTreeCombobox cbSignal;

        /// <summary>
        /// The array index must equal the numeric value of CommandButtonType, because
        /// LoadProperties uses (int)CommandType as the combo index and SaveProperties reads
        /// data[index].Type back.
        /// </summary>
        CommandTypeData[] data;

        #endregion

        #region Constructor

        public CommandButtonSettingsControl(IViewHost host)
            : this(null, host)
        { }

        public CommandButtonSettingsControl(CommandButtonSettings settings, IViewHost host)
        {

            InitializeComponent();

            if (settings == null)
                settings = new CommandButtonSettings();
            this.settings = settings;

            // The designer text boxes are placeholders; from here on only the returned editors
            // hold these values.
            edTextAlign = ReplaceWithGenericEditor(tbTextAlign, typeof(ContentAlignment));
            edFont = ReplaceWithGenericEditor(tbFont, typeof(Font));
            edImageAlign = ReplaceWithGenericEditor(tbImageAlign, typeof(ContentAlignment));
            edTextImageRel = ReplaceWithGenericEditor(tbTextImageRel, typeof(TextImageRelation));

            cbSignal = new ChannelTreeCombobox(host as IViewHost2);
            cbSignal.Tree.Filter = ChannelTreeFilter.OutputSignal;
            // The special node lets the user clear the signal; it maps to InvalidId, which
            // LoadProperties and SaveProperties convert to and from an empty ChannelID.
            cbSignal.AddSpecialNode(InvalidId, Resources.Unassigned, Resources.Delete);
            cbSignal.Location = cbSignalDummy.Location;
            cbSignal.Size = cbSignalDummy.Size;
            cbSignal.Anchor = cbSignalDummy.Anchor;
            cbSignalDummy.Parent.Controls.Add(cbSignal);
            cbSignalDummy.Parent = null;
            cbSignalDummy.Dispose();

            fdImage.Multiselect = false;
            fdImage.Filter = Resources.ImageFileFilter;

            // Close has no extra settings, so its control is null and the panel stays empty for
            // it. The order here must follow CommandButtonType.
            data = new CommandTypeData[]
            {
                new CommandTypeData(Resources.CB_Close, CommandButtonType.Close, null),
                new CommandTypeData(Resources.CB_SwitchLayout, CommandButtonType.SwitchLayout, new CommandButtonLayout(host)),
                new CommandTypeData(Resources.CB_ExecuteCmd, CommandButtonType.CmdLine, new CommandButtonCmdLine()),
                new CommandTypeData(Resources.CB_ActivateApp, CommandButtonType.ActivateApp, new CommandButtonActivate()),
                new CommandTypeData(Resources.CB_Print, CommandButtonType.Print, new CommandButtonPrint()),
                new CommandTypeData(Resources.CB_SetDigChannel, CommandButtonType.PulseDigChannel, new CommandButtcalraZoDigChannel(host))
            };

            cbCommand.Items.AddRange(data);
        }

        protected override void Dispose(bool disposing)
        {
            //cleanup of the command types
            if (disposing)
            {
                // The shown settings control is detached first; then every command's control is
                // disposed explicitly, because the ones never shown are not children and
                // base.Dispose would not reach them.
                pnlCommandSettings.Controls.Clear();
                foreach (CommandTypeData d in data)
                    if (d.Control != null && d.Control.SettingsControl != null)
                        d.Control.SettingsControl.Dispose();
            }
            //do the base dispose stuff
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The new editor takes the placeholder's position, size, anchor, tab order and parent; the
        /// placeholder is then removed and disposed.
        /// </summary>
        GenericValueEditor ReplaceWithGenericEditor(Control ctrl, Type editType)
        {
            GenericValueEditor newCtrl = new GenericValueEditor(editType);
            newCtrl.Location = ctrl.Location;
            newCtrl.Size = ctrl.Size;
            newCtrl.Anchor = ctrl.Anchor;
            newCtrl.TabIndex = ctrl.TabIndex;
            ctrl.Parent.Controls.Add(newCtrl);
            ctrl.Parent = null;
            ctrl.Dispose();
            return newCtrl;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Layout and texts come from the resources; btOpenImage and pbImage share the same click
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CommandButtonSettingsControl));
            this.tbText = new TextBox();
            this.label1 = new Label();
            this.groupBox1 = new GroupBox();
            this.ckHideButton = new CheckBox();
            this.btOpenImage = new Button();
            this.btClearImage = new Button();
            this.pbImage = new PictureBox();
            this.tbTextImageRel = new TextBox();
            this.label6 = new Label();
            this.label5 = new Label();
            this.tbImageAlign = new TextBox();
            this.label2 = new Label();
            this.tbTextAlign = new TextBox();
            this.label4 = new Label();
            this.tbFont = new TextBox();
            this.label3 = new Label();
            this.groupBox2 = new GroupBox();
            this.label8 = new Label();
            this.cbSignalDummy = new ComboBox();
            this.label7 = new Label();
            this.cbCommand = new ComboBox();
            this.pnlCommandSettings = new Panel();
            this.fdImage = new OpenFileDialog();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)(this.pbImage)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbText
            // 
            resources.ApplyResources(this.tbText, "tbText");
            this.tbText.Name = "tbText";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.ckHideButton);
            this.groupBox1.Controls.Add(this.btOpenImage);
            this.groupBox1.Controls.Add(this.btClearImage);
            this.groupBox1.Controls.Add(this.pbImage);
            this.groupBox1.Controls.Add(this.tbTextImageRel);
            this.groupBox1.Controls.Add(this.tbText);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.tbImageAlign);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbTextAlign);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.tbFont);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // ckHideButton
            // 
            resources.ApplyResources(this.ckHideButton, "ckHideButton");
            this.ckHideButton.Name = "ckHideButton";
            this.ckHideButton.UseVisualStyleBackColor = true;
            // 
            // btOpenImage
            // 
            this.btOpenImage.Image = Resources.FileOpen;
            resources.ApplyResources(this.btOpenImage, "btOpenImage");
            this.btOpenImage.Name = "btOpenImage";
            this.btOpenImage.UseVisualStyleBackColor = true;
            this.btOpenImage.Click += new EventHandler(this.pbImage_Click);
            // 
            // btClearImage
            // 
            this.btClearImage.Image = Resources.Delete;
            resources.ApplyResources(this.btClearImage, "btClearImage");
            this.btClearImage.Name = "btClearImage";
            this.btClearImage.UseVisualStyleBackColor = true;
            this.btClearImage.Click += new EventHandler(this.btClearImage_Click);
            // 
            // pbImage
            // 
            this.pbImage.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.pbImage, "pbImage");
            this.pbImage.Name = "pbImage";
            this.pbImage.TabStop = false;
            this.pbImage.Click += new EventHandler(this.pbImage_Click);
            // 
            // tbTextImageRel
            // 
            resources.ApplyResources(this.tbTextImageRel, "tbTextImageRel");
            this.tbTextImageRel.Name = "tbTextImageRel";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // tbImageAlign
            // 
            resources.ApplyResources(this.tbImageAlign, "tbImageAlign");
            this.tbImageAlign.Name = "tbImageAlign";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbTextAlign
            // 
            resources.ApplyResources(this.tbTextAlign, "tbTextAlign");
            this.tbTextAlign.Name = "tbTextAlign";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // tbFont
            // 
            resources.ApplyResources(this.tbFont, "tbFont");
            this.tbFont.Name = "tbFont";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.cbSignalDummy);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.cbCommand);
            this.groupBox2.Controls.Add(this.pnlCommandSettings);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // cbSignalDummy
            // 
            this.cbSignalDummy.FormattingEnabled = true;
            resources.ApplyResources(this.cbSignalDummy, "cbSignalDummy");
            this.cbSignalDummy.Name = "cbSignalDummy";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // cbCommand
            // 
            this.cbCommand.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbCommand.FormattingEnabled = true;
            resources.ApplyResources(this.cbCommand, "cbCommand");
            this.cbCommand.Name = "cbCommand";
            this.cbCommand.SelectedIndexChanged += new EventHandler(this.cbCommand_SelectedIndexChanged);
            // 
            // pnlCommandSettings
            // 
            resources.ApplyResources(this.pnlCommandSettings, "pnlCommandSettings");
            this.pnlCommandSettings.Name = "pnlCommandSettings";
            // 
            // CommandButtonSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "CommandButtonSettingsControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize)(this.pbImage)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region IViewPropertyControl Members

        public void LoadProperties()
        {
            tbText.Text = settings.Text;
            edTextAlign.Value = settings.TextAlign;
            edFont.Value = settings.Font;
            pbImage.Image = settings.Image;
            edImageAlign.Value = settings.ImageAlign;
            edTextImageRel.Value = settings.TextImageRelation;
            ckHideButton.Checked = !settings.Visible;
            // An empty or null ChannelID selects the unassigned node.
            cbSignal.ChannelId = string.IsNullOrEmpty(settings.ChannelID) ? InvalidId : settings.ChannelID;
            int index = (int)settings.CommandType;
            // An out-of-range command type falls back to index 0, which is Close. Setting
            // SelectedIndex raises the change handler, which shows the matching settings panel.
            if (index < 0 || index >= cbCommand.Items.Count) index = 0;
            cbCommand.SelectedIndex = index;

            // Every command control loads its settings, so switching commands later shows values
            // that are already filled in.
            foreach (CommandTypeData d in data)
                if (d.Control != null)
                    d.Control.LoadSettings(settings);
        }

        public void SaveProperties()
        {
            settings.Text = tbText.Text;
            settings.TextAlign = (System.Drawing.ContentAlignment)edTextAlign.Value;
            settings.Font = (Font)edFont.Value;
            settings.Image = pbImage.Image;
            settings.ImageAlign = (System.Drawing.ContentAlignment)edImageAlign.Value;
            settings.TextImageRelation = (TextImageRelation)edTextImageRel.Value;
            settings.Visible = !ckHideButton.Checked;
            // The unassigned node is saved as an empty string, not as the sentinel text.
            settings.ChannelID = cbSignal.ChannelId == InvalidId ? "" : cbSignal.ChannelId;
            // A command must be selected here; LoadProperties always sets one.
            settings.CommandType = data[cbCommand.SelectedIndex].Type;

            foreach (CommandTypeData d in data)
                if (d.Control != null)
                    d.Control.SaveSettings(settings);
        }

        /// <summary>
        /// This control writes to settings only in SaveProperties, so cancelling or closing leaves
        /// nothing to undo.
        /// </summary>
        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        #endregion

        private void pbImage_Click(object sender, EventArgs e)
        {
            // The dialog opens on the last chosen path. Clearing the image does not reset
            // ImageLocation, so that path is still offered afterwards.
            if (pbImage.ImageLocation != null)
                fdImage.FileName = pbImage.ImageLocation;
            if (fdImage.ShowDialog() == DialogResult.OK)
                pbImage.ImageLocation = fdImage.FileName;
        }

        private void btClearImage_Click(object sender, EventArgs e)
        {
            pbImage.Image = null;
        }

        private void cbCommand_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbCommand.SelectedIndex < 0) return;
            // Controls.Clear only detaches the previous command control; it stays in data and is
            // reused when that command is chosen again.
            pnlCommandSettings.Controls.Clear();
            ICommandButtonSettingsControl ctrlData = data[cbCommand.SelectedIndex].Control;
            // This covers Close, which has no settings control, so the panel is left empty.
            if (ctrlData == null) return; //no settings
            ctrlData.SettingsControl.Dock = DockStyle.Fill;
            pnlCommandSettings.Controls.Add(ctrlData.SettingsControl);
        }
    }
}
