/*
 * Property page of the DigiMeter: channels, title, display style and digits, colours, font, update
 * time and the min/max and range bar options. Edits a DigiSettings; with showingDefaults the
 * channel choices are hidden and saving writes the registry defaults.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dundas.Gauges.WinControl;
using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.View.Standard
{
    internal class DigiPropControl : UserControl, IViewPropertyControl
    {
        private DigiSettings settings;
        private bool showingDefaults;

        /// <summary>
        /// Both combos are created together, only for an open view on an IViewHost2 host. Otherwise
        /// both stay null, and LoadProperties and SaveProperties check comboChannel alone for the
        /// pair.
        /// </summary>
        private ChannelTreeCombobox comboChannel, comboReset;
        private CheckBox checkTitle, checkZeros, checkProgress, checkMinMax;
        private TextBox tbTitle;
        private ComboBox comboStyle, comboSign;
        private NumericUpDown udUpdate, udDigits, udDecimals;
        private GenericValueEditor editFont;
        private ButtonColorEdit btnBack, btnFore, btnProgStart, btnProgStop, btnLedBack, btnLedDigit, btnLedDecimal;
        /// <summary>
        /// The top of the next row. Row advances it, and the constructor uses the final value for
        /// the control's height.
        /// </summary>
        private int y = 8;

        public DigiPropControl(DigiSettings settings, bool showingDefaults, IViewHost host)
        {
            this.settings = settings;
            this.showingDefaults = showingDefaults;
            // Layout is suspended while controls are added. ResumeLayout(false) skips an immediate
            // layout pass, since every control gets an absolute location.
            SuspendLayout();
            IViewHost2 host2 = host as IViewHost2;
            if (!showingDefaults && host2 != null)
            {
                // Row returns the control it was given, so the cast only restores its type.
                comboChannel = (ChannelTreeCombobox)Row("Channel:", new ChannelTreeCombobox(host2));
                comboReset = (ChannelTreeCombobox)Row("Reset channel:", new ChannelTreeCombobox(host2));
            }
            // A null text makes Row add no label, and the check box starts at x 8 with its own
            // caption.
            checkTitle = (CheckBox)Row(null, new CheckBox { Text = "Custom title:", AutoSize = true });
            tbTitle = (TextBox)Row("Title:", new TextBox());
            comboStyle = (ComboBox)Row("Style:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            comboStyle.Items.AddRange(Enum.GetNames(typeof(NumericIndicatorStyle)));
            udDigits = (NumericUpDown)Row("Digits:", new NumericUpDown { Minimum = 1, Maximum = 20 });
            udDecimals = (NumericUpDown)Row("Decimals:", new NumericUpDown { Minimum = 0, Maximum = 10 });
            comboSign = (ComboBox)Row("Sign:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            comboSign.Items.AddRange(Enum.GetNames(typeof(ShowSign)));
            checkZeros = (CheckBox)Row(null, new CheckBox { Text = "Leading zeros", AutoSize = true });
            // Update time is limited to 10..10000 ms, stepping by 50 with the arrows.
            udUpdate = (NumericUpDown)Row("Update time (ms):", new NumericUpDown { Minimum = 10, Maximum = 10000, Increment = 50 });
            editFont = (GenericValueEditor)Row("Font:", new GenericValueEditor(typeof(Font)));
            btnBack = ColorRow("Background:");
            btnFore = ColorRow("Foreground:");
            btnLedBack = ColorRow("Display background:");
            btnLedDigit = ColorRow("Digits:");
            btnLedDecimal = ColorRow("Decimals:");
            btnProgStart = ColorRow("Range bar start:");
            btnProgStop = ColorRow("Range bar end:");
            checkMinMax = (CheckBox)Row(null, new CheckBox { Text = "Show min/max", AutoSize = true });
            checkProgress = (CheckBox)Row(null, new CheckBox { Text = "Show range bar", AutoSize = true });
            // Height is the last row's bottom plus an 8-pixel margin. The width covers the
            // 130-pixel label column plus a 180-pixel editor.
            Size = new Size(330, y + 8);
            ResumeLayout(false);
        }

        /// <summary>
        /// Returns the same DigiSettings instance the page edits, not a copy.
        /// </summary>
        public DigiSettings Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// For a labelled row, the label is placed 3 pixels lower to line up with the editor text,
        /// and the editor goes at x 130, 180 wide. y then grows by the larger of the editor height
        /// and 21, plus 6; for example, a 23-high colour button advances y by 29.
        /// </summary>
        private Control Row(string text, Control c)
        {
            if (text != null)
                Controls.Add(new Label { Text = text, Location = new Point(8, y + 3), AutoSize = true });
            c.Location = new Point(text != null ? 130 : 8, y);
            if (text != null)
                c.Width = 180;
            Controls.Add(c);
            y += Math.Max(c.Height, 21) + 6;
            return c;
        }

        /// <summary>
        /// The height is set before Row so the row step uses 23 rather than the button's default
        /// height.
        /// </summary>
        private ButtonColorEdit ColorRow(string text)
        {
            ButtonColorEdit b = new ButtonColorEdit();
            b.Height = 23;
            Row(text, b);
            return b;
        }

        #region IViewPropertyControl Members

        public void LoadProperties()
        {
            if (comboChannel != null)
            {
                comboChannel.ChannelId = settings.channelId;
                comboReset.ChannelId = settings.resetId;
            }
            checkTitle.Checked = settings.useCustomTitle;
            tbTitle.Text = settings.customTitle;
            // SelectedIndex is taken as the enum value, which holds while the values of
            // NumericIndicatorStyle and ShowSign run from 0 in the order Enum.GetNames lists them.
            comboStyle.SelectedIndex = (int)settings.style;
            // Value throws outside the box's range, so stored counts are clamped first. For
            // example, ledDigitCount 0 shows as 1.
            udDigits.Value = Math.Max(udDigits.Minimum, Math.Min(udDigits.Maximum, settings.ledDigitCount));
            udDecimals.Value = Math.Max(udDecimals.Minimum, Math.Min(udDecimals.Maximum, settings.ledDecimalCount));
            comboSign.SelectedIndex = (int)settings.sign;
            checkZeros.Checked = settings.leadingZeros;
            udUpdate.Value = Math.Max(udUpdate.Minimum, Math.Min(udUpdate.Maximum, settings.updateTime));
            editFont.Value = settings.font;
            btnBack.SelectedColor = settings.back;
            btnFore.SelectedColor = settings.fore;
            btnLedBack.SelectedColor = settings.ledBack;
            btnLedDigit.SelectedColor = settings.ledDigit;
            btnLedDecimal.SelectedColor = settings.ledDecimal;
            btnProgStart.SelectedColor = settings.progStart;
            btnProgStop.SelectedColor = settings.progStop;
            checkMinMax.Checked = settings.showMinMax;
            checkProgress.Checked = settings.showProgress;
        }

        public void SaveProperties()
        {
            if (comboChannel != null)
            {
                // A channel combo with no selection stores an empty string rather than null.
                settings.channelId = comboChannel.ChannelId ?? "";
                settings.resetId = comboReset.ChannelId ?? "";
            }
            settings.useCustomTitle = checkTitle.Checked;
            settings.customTitle = tbTitle.Text;
            settings.style = (NumericIndicatorStyle)comboStyle.SelectedIndex;
            settings.ledDigitCount = (int)udDigits.Value;
            settings.ledDecimalCount = (int)udDecimals.Value;
            settings.sign = (ShowSign)comboSign.SelectedIndex;
            settings.leadingZeros = checkZeros.Checked;
            settings.updateTime = (int)udUpdate.Value;
            // Only a Font replaces the stored font. Any other editor value keeps the previous one.
            if (editFont.Value is Font)
                settings.font = (Font)editFont.Value;
            settings.back = btnBack.SelectedColor;
            settings.fore = btnFore.SelectedColor;
            settings.ledBack = btnLedBack.SelectedColor;
            settings.ledDigit = btnLedDigit.SelectedColor;
            settings.ledDecimal = btnLedDecimal.SelectedColor;
            settings.progStart = btnProgStart.SelectedColor;
            settings.progStop = btnProgStop.SelectedColor;
            settings.showMinMax = checkMinMax.Checked;
            settings.showProgress = checkProgress.Checked;
            // Only the program preferences go to the registry; an open view keeps its settings in
            // memory.
            if (showingDefaults)
                settings.SaveToRegistry();
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        #endregion
    }
}
