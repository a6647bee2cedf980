/*
 * Settings page of the Print command of a command button: the title printed on the page (empty
 * prints the panel's name) and whether the print setup dialog is shown first.
 */
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.Client.View.Plr.ViewObjects
{
    /// <summary>
    /// Edits two fields of the CommandButtonSettings passed to each call and keeps no copy of its
    /// own, so the boxes show a button's values only after LoadSettings has run for it.
    /// </summary>
    internal class CommandButtonPrint : UserControl, ICommandButtonSettingsControl
    {
        private Label lbTitle;
        private TextBox tbTitle;
        private CheckBox ckShowPrintSetup;

        public CommandButtonPrint()
        {
            lbTitle = new Label();
            lbTitle.AutoSize = true;
            lbTitle.Location = new Point(3, 6);
            lbTitle.Text = "Title:";

            tbTitle = new TextBox();
            tbTitle.Location = new Point(80, 3);
            tbTitle.Size = new Size(200, 20);
            // Anchored left and right, the text box keeps its right margin and widens with the
            // page when the host makes the control wider than its 290-pixel start size.
            tbTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            ckShowPrintSetup = new CheckBox();
            ckShowPrintSetup.AutoSize = true;
            ckShowPrintSetup.Location = new Point(6, 32);
            ckShowPrintSetup.Text = "Show print setup";

            Controls.Add(lbTitle);
            Controls.Add(tbTitle);
            Controls.Add(ckShowPrintSetup);
            Size = new Size(290, 60);
        }

        #region ICommandButtonSettingsControl Members

        public void LoadSettings(CommandButtonSettings settings)
        {
            tbTitle.Text = settings.PrintTitle;
            ckShowPrintSetup.Checked = settings.ShowPrintSetup;
        }

        public void SaveSettings(CommandButtonSettings settings)
        {
            // The text is stored exactly as typed; an empty box stays empty here.
            settings.PrintTitle = tbTitle.Text;
            settings.ShowPrintSetup = ckShowPrintSetup.Checked;
        }

        public Control SettingsControl
        {
            // The page is its own editor, so the control returned is this UserControl with its
            // three child controls.
            get { return this; }
        }

        #endregion
    }
}
