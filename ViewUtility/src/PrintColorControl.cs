/*
 * A properties page that builds one label and colour button per entry of the settings'
 * PrintColors, stacked 30 pixels apart. A transparency check box follows and is shown only when
 * the settings support transparency. LoadProperties copies the colours into the buttons by
 * position. SaveProperties copies them back and, for default settings, calls SaveToRegistry.
 * Cancel and close need no work.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Page editing the print colours of a <see cref="PrintColorSettings"/>: one colour button
    /// per colour and, where supported, the transparency option. Saving default settings writes
    /// them to the registry.
    /// </summary>
    public class PrintColorControl : UserControl, IViewPropertyControl
    {
        private readonly PrintColorSettings settings;
        private readonly List<ButtonColorEdit> buttons = new List<ButtonColorEdit>();
        private readonly CheckBox chkTransparent;
        /// <summary>
        /// Set by LoadProperties. Before it is set, SaveProperties does nothing, so a page that was
        /// never loaded cannot overwrite the settings with the buttons' initial colours.
        /// </summary>
        private bool loaded;

        public PrintColorControl(PrintColorSettings settings)
        {
            this.settings = settings;
            int y = 10;
            foreach (PrintColor pc in settings.PrintColors)
            {
                Label label = new Label();
                label.Text = pc.Description;
                label.AutoSize = false;
                label.Bounds = new Rectangle(10, y + 4, 160, 20);
                ButtonColorEdit button = new ButtonColorEdit();
                button.Bounds = new Rectangle(175, y, 100, 24);
                button.AllowTransparant = settings.SupportTransparency;
                Controls.Add(label);
                Controls.Add(button);
                buttons.Add(button);
                y += 30;
            }
            chkTransparent = new CheckBox();
            chkTransparent.Text = "Transparent background";
            chkTransparent.AutoSize = true;
            chkTransparent.Location = new Point(10, y + 5);
            chkTransparent.Visible = settings.SupportTransparency;
            Controls.Add(chkTransparent);
            // The height fits the rows plus the check box: with three colours y ends at 100, and
            // the page is 140 high.
            Size = new Size(300, y + 40);
        }

        public void LoadProperties()
        {
            // Buttons and colours are matched by index. The bound guards against the list having
            // changed size since the buttons were built.
            for (int i = 0; i < buttons.Count && i < settings.PrintColors.Count; i++)
                buttons[i].SelectedColor = settings.PrintColors[i].Color;
            chkTransparent.Checked = settings.AllowTransparent;
            loaded = true;
        }

        public void SaveProperties()
        {
            if (!loaded)
                return;
            for (int i = 0; i < buttons.Count && i < settings.PrintColors.Count; i++)
                settings.PrintColors[i].Color = buttons[i].SelectedColor;
            if (settings.SupportTransparency)
                settings.AllowTransparent = chkTransparent.Checked;
            if (settings.Defaults)
                settings.SaveToRegistry();
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }
    }
}
