/*
 * Two modal dialogs and a grid cell editor for scenario commands. FormTrigger edits a
 * TriggerSettings through a channel picker, a flank choice and a numeric level. FormAction edits
 * an ActionSettings: the mode is live, an offset in seconds or a trigger, plus a play speed, and
 * it opens its own FormTrigger to edit the trigger. Callers fill each dialog through its Settings
 * setter before showing it and read the result through the getter after OK; values are cloned on
 * the way in and out, so the dialog keeps no reference to the caller's objects. AddButtons gives
 * both forms the same OK and Cancel buttons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    /// <summary>Edits a trigger: signal, flank and level.</summary>
    internal class FormTrigger : Form
    {
        private IViewHost3 host;
        private ChannelTreeCombobox combo;
        private ComboBox comboFlank;
        private NumericUpDown udLevel;
        /// <summary>
        /// Holds the last assigned settings; the getter clones it and overwrites Id, Name, Flank
        /// and Level, so any other fields pass through unchanged.
        /// </summary>
        private TriggerSettings settings;

        public FormTrigger(IViewHost3 host)
        {
            this.host = host;
            Text = Properties.Resources.Rules;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 150);

            Panel panel = new Panel();
            panel.Bounds = new Rectangle(0, 0, 300, 110);
            Controls.Add(panel);
            AddRows(panel);

            combo = new ChannelTreeCombobox(host);
            combo.Tree.Filter = ChannelTreeFilter.Default;
            combo.Bounds = new Rectangle(100, 10, 190, 21);
            panel.Controls.Add(combo);

            comboFlank = new ComboBox();
            comboFlank.DropDownStyle = ComboBoxStyle.DropDownList;
            // The Flank values themselves are the items, so SelectedItem casts straight back to
            // Flank, and the list shows their ToString text.
            comboFlank.Items.AddRange(new object[] { Flank.Up, Flank.Down, Flank.Either });
            comboFlank.Bounds = new Rectangle(100, 40, 190, 21);
            panel.Controls.Add(comboFlank);

            udLevel = new NumericUpDown();
            udLevel.DecimalPlaces = 3;
            // Levels range over plus or minus 1e9 with three decimals; the setter clamps values
            // that fall outside.
            udLevel.Minimum = -1000000000m;
            udLevel.Maximum = 1000000000m;
            udLevel.Bounds = new Rectangle(100, 70, 190, 21);
            panel.Controls.Add(udLevel);

            AddButtons(this);
            // Starts with an empty TriggerSettings so the getter works even if the setter was
            // never called.
            settings = new TriggerSettings();
        }

        private static void AddRows(Panel panel)
        {
            string[] names = { "Signal", "Flank", "Level" };
            for (int i = 0; i < names.Length; i++)
            {
                Label l = new Label();
                l.Text = names[i];
                // Labels sit 30 pixels apart from y 13, three pixels below the editor rows at 10,
                // 40 and 70.
                l.Bounds = new Rectangle(10, 13 + 30 * i, 85, 18);
                panel.Controls.Add(l);
            }
        }

        internal static void AddButtons(Form form)
        {
            Button ok = new Button();
            ok.Text = Properties.Resources.Ok;
            ok.DialogResult = DialogResult.OK;
            // Positions come from the current ClientSize: 32 pixels above the bottom and 170 and
            // 85 pixels from the right. The form's size must therefore be set before this call,
            // and the anchors keep the buttons in the corner afterwards.
            ok.Location = new Point(form.ClientSize.Width - 170, form.ClientSize.Height - 32);
            ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Button cancel = new Button();
            cancel.Text = Properties.Resources.Cancel;
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(form.ClientSize.Width - 85, form.ClientSize.Height - 32);
            cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            form.Controls.Add(ok);
            form.Controls.Add(cancel);
            // Enter and Escape close the dialog with OK and Cancel through these two buttons.
            form.AcceptButton = ok;
            form.CancelButton = cancel;
        }

        public TriggerSettings Settings
        {
            get
            {
                TriggerSettings ts = settings.Clone();
                // When no channel is selected, Id is an empty string.
                ts.Id = combo.ChannelId ?? "";
                IChannelIdParser parser = host.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
                // The display name comes from the host's IChannelIdParser when one is available
                // and Id is not empty; otherwise Name is just the Id.
                ts.Name = parser != null && ts.Id.Length > 0 ? parser.GetDisplayName(ts.Id) : ts.Id;
                // With no flank selected the result defaults to Up.
                ts.Flank = comboFlank.SelectedItem == null ? Flank.Up : (Flank)comboFlank.SelectedItem;
                ts.Level = (double)udLevel.Value;
                return ts;
            }
            set
            {
                settings = value.Clone();
                combo.ChannelId = settings.Id;
                comboFlank.SelectedItem = settings.Flank;
                // Clamped first, because NumericUpDown.Value throws outside Minimum..Maximum; a
                // level of 2e9 becomes 1e9.
                udLevel.Value = Math.Max(udLevel.Minimum, Math.Min(udLevel.Maximum, (decimal)settings.Level));
            }
        }
    }

    /// <summary>Edits a command's action: live, live with a time offset, or replay from a trigger.</summary>
    internal class FormAction : Form
    {
        private RadioButton radioLive, radioOffset, radioTrigger;
        private NumericUpDown udOffset, udSpeed;
        /// <summary>
        /// One FormTrigger is created with the form and reused for every trigger edit.
        /// </summary>
        private FormTrigger triggerForm;
        private Button btnTrigger;
        /// <summary>
        /// Kept even when another mode is chosen, so switching modes doesn't lose the trigger.
        /// </summary>
        private TriggerSettings trigger;

        public FormAction(IViewHost3 host)
        {
            Text = Properties.Resources.Rules;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 190);
            triggerForm = new FormTrigger(host);
            trigger = new TriggerSettings();

            // The radio texts are the ActionMode names. All three share the form as parent, so
            // checking one clears the others.
            radioLive = new RadioButton() { Text = ActionMode.Live.ToString(), Bounds = new Rectangle(10, 10, 120, 20) };
            radioOffset = new RadioButton() { Text = ActionMode.Offset.ToString() + " (s)", Bounds = new Rectangle(10, 40, 120, 20) };
            radioTrigger = new RadioButton() { Text = ActionMode.Trigger.ToString(), Bounds = new Rectangle(10, 70, 120, 20) };
            udOffset = new NumericUpDown() { Minimum = 0, Maximum = 864000, Bounds = new Rectangle(140, 40, 150, 21) };
            btnTrigger = new Button() { Text = "...", Bounds = new Rectangle(140, 68, 150, 23) };
            btnTrigger.Click += new EventHandler(btnTrigger_Click);
            Label lblSpeed = new Label() { Text = Properties.Resources.PlaySpeed, Bounds = new Rectangle(10, 103, 120, 18) };
            // Speed runs from -2.5 to 2.5 in steps of 0.1.
            udSpeed = new NumericUpDown() { DecimalPlaces = 1, Increment = 0.1m, Minimum = -2.5m, Maximum = 2.5m, Bounds = new Rectangle(140, 100, 150, 21) };
            Controls.AddRange(new Control[] { radioLive, radioOffset, radioTrigger, udOffset, btnTrigger, lblSpeed, udSpeed });
            FormTrigger.AddButtons(this);
        }

        private void btnTrigger_Click(object sender, EventArgs e)
        {
            // Loads the current trigger into the dialog. On OK the trigger is replaced, the button
            // shows its text and Trigger mode is checked; Cancel leaves everything as it was.
            triggerForm.Settings = trigger;
            if (triggerForm.ShowDialog(this) == DialogResult.OK)
            {
                trigger = triggerForm.Settings;
                btnTrigger.Text = trigger.ToString();
                radioTrigger.Checked = true;
            }
        }

        public ActionSettings Settings
        {
            get
            {
                ActionSettings s = new ActionSettings();
                // Trigger takes precedence over Offset, and Live is the result when neither of
                // those is checked.
                s.Mode = radioTrigger.Checked ? ActionMode.Trigger : radioOffset.Checked ? ActionMode.Offset : ActionMode.Live;
                // Offset, speed and trigger are returned for every mode, not just the chosen one.
                s.Offset = TimeSpan.FromSeconds((double)udOffset.Value);
                s.Speed = (double)udSpeed.Value;
                s.Trigger = trigger.Clone();
                return s;
            }
            set
            {
                radioLive.Checked = value.Mode == ActionMode.Live;
                radioOffset.Checked = value.Mode == ActionMode.Offset;
                radioTrigger.Checked = value.Mode == ActionMode.Trigger;
                // Clamped into the up-down ranges first: an offset of -5 s becomes 0, and a speed
                // of 4 becomes 2.5.
                udOffset.Value = Math.Max(udOffset.Minimum, Math.Min(udOffset.Maximum, (decimal)value.Offset.TotalSeconds));
                udSpeed.Value = Math.Max(udSpeed.Minimum, Math.Min(udSpeed.Maximum, (decimal)value.Speed));
                trigger = value.Trigger.Clone();
                btnTrigger.Text = trigger.ToString();
            }
        }
    }

    /// <summary>Grid cell editor of a command's action: shows the action as text, the button opens FormAction.</summary>
    internal class RepositoryItemActionEdit : RepositoryItemButtonEdit
    {
        /// <summary>
        /// Adds a single ellipsis button; this class does not handle its click itself.
        /// </summary>
        public RepositoryItemActionEdit()
        {
            Buttons.Add(new EditorButton(ButtonPredefines.Ellipsis));
        }

        public override string GetDisplayText(object value)
        {
            // Null cells show empty text; any other value shows its ToString.
            return value == null ? "" : value.ToString();
        }
    }
}
