/*
 * Shows a text box beside a button and writes the typed text to a destination channel when the
 * button is clicked, Enter is pressed, or a trigger channel rises from 0 to 1. The host drives it
 * through AdvanceTime, which scans the trigger channel for rising edges and, in IO mode, copies
 * the destination channel's current value into the text box. TextInputViewSettings holds the
 * appearance, channel and number-format values: it starts from the user profile, is overlaid from
 * XML on load, and ApplySettings pushes it into the inner control and re-binds the channel
 * references. TextInputPrintSettings supplies the background and foreground colors used only while
 * printing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View.Plr.Properties;
using qualelia.View.Utility;

namespace qualelia.Client.View.Plr.ViewObjects
{
    /// <summary>
    /// Owns the inner control and the two channel references. Every settings change flows through
    /// ApplySettings, which updates the control first and then swaps channel references, so only
    /// ids that changed are released and added again.
    /// </summary>
    internal class TextInputViewObject : IView, IDisposable, IViewWithProperties
    {
        public const string PluginViewType = "TextInput";

        /// <summary>
        /// A text box that stretches with the control's width and a button pinned to its right
        /// edge, both sharing one context menu whose only item opens the owning view's properties.
        /// It raises ButtonClick for both a button click and the Enter key.
        /// </summary>
        private class TextInputControl : UserControl, IPrintable
        {
            private PrintableButton button;
            private PrintableTextbox textBox;
            private ContextMenuStrip contextMenu;
            /// <summary>
            /// Kept from the last ApplySettings so Print can switch to print colors and restore the
            /// screen colors afterwards. The owning view calls ApplySettings in its constructor, so
            /// this is set before any print.
            /// </summary>
            private TextInputViewSettings settings;

            public TextInputControl(TextInputViewObject inputView)
            {
                textBox = new PrintableTextbox();
                // The text box sits 2 pixels lower than the button, and the button starts 6 pixels
                // to the right of the text box.
                textBox.Location = new Point(0, 2);
                button = new PrintableButton();
                button.Location = new Point(textBox.Width + 6, 0);
                
                Controls.Add(textBox);
                Controls.Add(button);

                // Size is fixed before the anchors are assigned because WinForms records each
                // anchored child's distances to the parent edges when Anchor is set. Later width
                // changes then keep the button on the right and stretch the text box.
                Size = new Size(button.Right, Math.Max(textBox.Height + textBox.Top, button.Height + button.Top));

                //Automatic size change
                button.AutoSize = true;
                button.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                //textbox resizes width, button aligns right
                textBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                button.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;

                contextMenu = new ContextMenuStrip();
                // The handler belongs to the owning view, so the menu item can open the settings
                // dialog without the inner control knowing about it.
                contextMenu.Items.Add(Resources.Properties + "...", Resources.ShowProperties, inputView.OnShowProperties);
                ContextMenuStrip = contextMenu;
                // Both children get the same menu, so right-clicking either one shows it instead
                // of the text box's own edit menu.
                button.ContextMenuStrip = contextMenu;
                textBox.ContextMenuStrip = contextMenu;
                
                button.Click += new EventHandler(button_Click); 
            }

            public PrintableTextbox TextBox
            {
                get { return textBox; }
            }

            /// <summary>
            /// Copies the appearance into the children and lays them out again. The button moves
            /// flush right, and the text box fills the space to its left minus a 6 pixel gap, or
            /// the whole width when the button is hidden. The height becomes the taller of the two
            /// child bottoms. Example: a text box at top 2 with height 20 and a button at top 0
            /// with height 23 give Height = max(22, 23) = 23.
            /// </summary>
            public void ApplySettings(TextInputViewSettings settings)
            {
                this.settings = settings;

                button.Font = settings.ButtonFont;
                button.Text = settings.ButtonText;
                button.TextAlign = settings.ButtonTextAlign;
                button.Image = settings.ButtonImage;
                button.ImageAlign = settings.ButtonImageAlign;
                button.TextImageRelation = settings.ButtonTextImageRelation;
                button.ShowButton = settings.ButtonVisible;

                textBox.Font = settings.TextFont;
                textBox.TextAlign = settings.TextAlign;
                textBox.ForeColor = settings.TextColor;
                textBox.BackColor = settings.TextBackColor;

                button.Left = Width - button.Width;
                if (button.ShowButton)
                    textBox.Width = button.Left - 6;
                else
                    textBox.Width = Width;

                Height = Math.Max(textBox.Height + textBox.Top, button.Height + button.Top);
            }

            /// <summary>
            /// Both size limits replace the height with the content height, computed as in
            /// ApplySettings, so layout can only change the width. The null check covers calls made
            /// before the constructor has created both children.
            /// </summary>
            public override Size MaximumSize
            {
                get { if (button != null && textBox != null) return new Size(base.MaximumSize.Width, Math.Max(textBox.Height + textBox.Top, button.Height + button.Top)); else return base.MaximumSize; }
                set { base.MaximumSize = value; }
            }
            public override Size MinimumSize
            {
                get { if (button != null && textBox != null) return new Size(base.MinimumSize.Width, Math.Max(textBox.Height + textBox.Top, button.Height + button.Top)); else return base.MinimumSize; }
                set { base.MinimumSize = value; }
            }

            /// <summary>
            /// Enter anywhere in the control acts as a button click, with this control as the
            /// sender. Returning true ends processing of the key, so the text box never receives
            /// it.
            /// </summary>
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                if (keyData == Keys.Enter)
                {
                    OnButtonClick(this, EventArgs.Empty);
                    return true; //consume
                }
                return base.ProcessCmdKey(ref msg, keyData);
            }
            private void button_Click(object sender, EventArgs e)
            {
                OnButtonClick(sender, e);
            }
            public event EventHandler ButtonClick;
            /// <summary>
            /// Does nothing when there is no subscriber. The owning view subscribes in its
            /// constructor.
            /// </summary>
            protected void OnButtonClick(object sender, EventArgs e)
            {
                if (ButtonClick != null)
                    ButtonClick(sender, e);
            }

            #region IPrintable Members

            /// <summary>
            /// The client area is the size that the print layout maps onto the target rectangle.
            /// </summary>
            public Size PixelSize
            {
                get { return ClientSize; }
            }

            /// <summary>
            /// Switches to the print colors, then prints each child into its bounds as mapped from
            /// the client rectangle onto printRect, clipped to that area. Finally it restores the
            /// screen colors from settings.
            /// </summary>
            public void Print(Graphics printGfx, Rectangle printRect)
            {
                ProportionalPrintLayout layout = new ProportionalPrintLayout(ClientRectangle, printRect);

                BackColor = settings.PrintSettings.BackColor;
                textBox.BackColor = settings.PrintSettings.BackColor;
                textBox.ForeColor = settings.PrintSettings.ForeColor;

                Rectangle rect = layout.GetRectangle(textBox.Bounds);

                printGfx.SetClip(rect);
                textBox.Print(printGfx, rect);

                rect = layout.GetRectangle(button.Bounds);

                printGfx.SetClip(rect);
                button.Print(printGfx, rect);

                // The control's own background goes back to Transparent rather than to a stored
                // value.
                BackColor = Color.Transparent;
                textBox.BackColor = settings.TextBackColor;
                textBox.ForeColor = settings.TextColor;
             }

             #endregion
        }

        #region IView Members

        private IViewHost host;
        private TextInputControl inputCtrl;
        private TextInputViewSettings settings;
        private IChannelInfo triggerChannel;
        /// <summary>
        /// State for the trigger scan. currentX is the last position read from triggerChannel and
        /// currentVal is the last non-NaN value seen. A currentX of -1 means there is no position
        /// yet, so the next AdvanceTime only samples.
        /// </summary>
        private long currentX;
        private float currentVal;
        /// <summary>
        /// This channel receives the text on a click and, in IO mode, is mirrored into the text
        /// box. destCurrentVal is the last text pushed from it, so the box is updated only when
        /// that text changes.
        /// </summary>
        private IChannelInfo destChannel;
        private string destCurrentVal;
        
        /// <summary>
        /// Settings start from the profile defaults. ApplySettings then lays out the control and
        /// resolves the channel ids, which stay empty until LoadFromXml supplies them.
        /// </summary>
        public TextInputViewObject(IViewHost host)
        {
            this.host = host;
            settings = new TextInputViewSettings();
            inputCtrl = new TextInputControl(this);
            inputCtrl.ButtonClick += inputCtrl_ButtonClick;
            triggerChannel = null;
            currentVal = -1;
            currentX = -1;

            destChannel = null;
            destCurrentVal = "";

            // Set default values.
            ApplySettings();
        }

        public System.Windows.Forms.Control MainControl
        {
            get { return inputCtrl; }
        }

        public string ViewType
        {
            get { return PluginViewType; }
        }

        public string ViewName
        {
            get { return "Text input control"; }
            set { }
        }

        /// <summary>
        /// While set, ShowProperties returns without opening the dialog.
        /// </summary>
        private bool bLocked;
        public bool Locked
        {
            get { return bLocked; }
            set { bLocked = value; }
        }

        public bool Hidden
        {
            get { return false; }
            set { }
        }

        private bool bRealtime = true;
        public bool Realtime
        {
            get { return bRealtime; }
            set { bRealtime = value; }
        }

        public TimeSpan UpdateTime
        {
            // A fixed half-second interval is reported to the host.
            get { return TimeSpan.FromMilliseconds(500); }
        }

        /// <summary>
        /// Scans the trigger channel from the last position up to timeRef and calls the button
        /// handler on the first 0-to-1 transition in that span. Then, in IO mode, it refreshes the
        /// text box from the destination channel.
        /// </summary>
        public void AdvanceTime(long timeRef, bool bTimeResync)
        {
            if (triggerChannel != null && triggerChannel.Data != null)
            {
                // The first call after creation or after a channel update only records the
                // position and value, so a trigger that is already 1 does not fire.
                if (currentX < 0)
                {
                    currentX = timeRef - triggerChannel.Data.Timebase;
                    currentVal = triggerChannel.Data.GetValue(currentX);
                }
                else
                {
                    bool bHadEdge = false;
                    // Read takes the range by reference, and currentX later advances to range.End
                    // as Read leaves it, not to timeRef.
                    TimeRange range = new TimeRange(currentX, timeRef);
                    IChannelDataIterator it = triggerChannel.Data.Read(ref range);
                    if (!range.IsEmpty && it != null)
                    {
                        while (!it.IsEob())
                        {
                            float fNewVal = it.CurrentValue;
                            // NaN samples are skipped and leave currentVal alone, so a gap between
                            // 0 and 1 still counts as an edge. Example: samples 0, 1, 0, 1 fire
                            // once, because bHadEdge blocks the second edge, and leave currentVal
                            // at 1. A 0.5 between the 0 and the 1 prevents the edge, since it
                            // replaces currentVal.
                            if (!float.IsNaN(fNewVal) && fNewVal != currentVal)
                            {
                                if (fNewVal == 1 && currentVal == 0 && !bHadEdge)
                                {
                                    //rising edge
                                    inputCtrl_ButtonClick(this, EventArgs.Empty);
                                    bHadEdge = true;
                                }
                                currentVal = fNewVal;
                            }
                            it.Next();
                        }

                        // currentX advances only when Read returned data. An empty range keeps
                        // currentX, so the same span is read again next time.
                        currentX = range.End;
                    }
                }
            }

            if (settings.IoMode && destChannel != null)
            {
                string newVal = GetDestChannelValue(timeRef);
                // The comparison is against the last pushed value, not the box text, so the user's
                // typing stays untouched until the channel value itself changes.
                if (newVal != destCurrentVal)
                {
                    destCurrentVal = newVal;
                    inputCtrl.TextBox.Text = destCurrentVal;
                }
            }
        }

        /// <summary>
        /// Text channels are queried at x as given. Numeric channels are queried at x minus their
        /// timebase and formatted with the settings' NumberFormatter. A missing channel or missing
        /// data yields an empty string.
        /// </summary>
        private string GetDestChannelValue(long x)
        {
            ITextChannelInfo textChannel = destChannel as ITextChannelInfo;
            if (textChannel != null)
            {
                ITextChannelData textData = textChannel.GetTextData();
                if (textData != null)
                    return textData.GetValue(x);
            }
            else if (destChannel != null)
            {
                IChannelData data = destChannel.Data;
                if (data != null)
                    return settings.NumberFormatter.Format(data.GetValue(x - data.Timebase));
            }
            return "";
        }

        public void HandleBeginDrag()
        {
        }
        public void HandleEndDrag()
        {
        }

        public event EventHandler BeginDrag;
        public event EventHandler EndDrag;

        /// <summary>
        /// Resets the scan and the mirrored value, so the next AdvanceTime samples the trigger
        /// afresh and rewrites the text box unless the channel's text is empty.
        /// </summary>
        public void OnChannelsUpdated()
        {
            currentX = -1;
            currentVal = -1;

            destCurrentVal = "";
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            settings.SaveToXml(xmlOut);
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            // ApplySettings after loading binds the channel ids read from XML. This is where the
            // view first gets its channels, since AddChannel ignores its input.
            settings.LoadFromXml(xmlIn);
            ApplySettings();
        }
        public void AddChannel(string id)
        {
            // ignore, just wait until LoadFromXml
        }

        public void GetChannels(List<string> channels)
        {
            // The trigger id is added before the destination id and empty ids are skipped, so an
            // unbound view reports none.
            if (!string.IsNullOrEmpty(settings.TriggerChannelID))
                channels.Add(settings.TriggerChannelID);
            if (!string.IsNullOrEmpty(settings.DestChannelID))
                channels.Add(settings.DestChannelID);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The context menu is disposed explicitly before the control, and the control is disposed
        /// only if it is not already being torn down. Passing an empty id makes UpdateChannel
        /// release each held reference whose id is not already empty.
        /// </summary>
        public void Dispose()
        {
            if (inputCtrl.ContextMenuStrip != null)
                inputCtrl.ContextMenuStrip.Dispose();
            if (!inputCtrl.IsDisposed && !inputCtrl.Disposing)
                inputCtrl.Dispose();

            //get rid of channels
            UpdateChannel("", ref destChannel);
            UpdateChannel("", ref triggerChannel);
        }
        #endregion

        private void OnShowProperties(object sender, EventArgs e)
        {
            // Opens the dialog owned by the form that contains the control.
            ShowProperties(FormHelper.FindForm(inputCtrl));
        }

        public void ShowProperties(IWin32Window parent)
        {
            // The settings page receives the live settings object and the host. A Save from the
            // dialog runs ApplySettings, and the handler is removed once the modal dialog closes,
            // so prefs no longer refers to this view.
            if (bLocked) return;

            GenericViewProperties prefs = new GenericViewProperties();
            IViewPreferencesNode node = prefs.AddNode(Resources.TextInputObject,
                                           Resources.textinput_small,
                                           new TextInputSettingsControl(settings, host), null);
            node.Nodes.Add(new PrintPropertiesNode(settings.PrintSettings));

            prefs.Save += OnApplyProperties;
            ViewPropertiesForm dg = new ViewPropertiesForm(prefs);
            dg.ShowDialog(parent);
            dg.Dispose();
            prefs.Save -= OnApplyProperties;
        }

        private void OnApplyProperties(object sender, EventArgs e)
        {
            ApplySettings();
        }

        // Create prefrences node, call from plugin
        public static IViewPreferencesNode CreatePreferencesNode(IViewHost host)
        {
            // Takes the settings control's type instead of an instance, unlike ShowProperties.
            return new DynamicViewPropertiesNode(Resources.TextInputObject, Resources.textinput_small, typeof(TextInputSettingsControl), null, host);
        }

        private void ApplySettings()
        {
            // The control gets the new appearance first, then the destination and trigger
            // references are bound again. UpdateChannel keeps any reference whose id has not
            // changed.
            inputCtrl.ApplySettings(settings);
            UpdateChannel(settings.DestChannelID, ref destChannel);
            UpdateChannel(settings.TriggerChannelID, ref triggerChannel);
        }

        /// <summary>
        /// Keeps the current reference when its id equals the requested one. Otherwise it releases
        /// the old reference through the data provider, asks for a reference to the new id, and
        /// takes the first channel returned, or null when none comes back. The channel is passed by
        /// ref so one method serves both fields.
        /// </summary>
        public void UpdateChannel(string id, ref IChannelInfo channel)
        {
            //check if changed
            if (channel != null && channel.Id == id)
                return;

            //check current channel
            if (channel != null)
                RemoveChannel(channel);

            IChannelInfo[] channels = host.DataProvider.AddReferences(new [] { id });
            if (channels != null && channels.Length > 0)
                channel = channels[0];
            else
                channel = null;
        }

        private void RemoveChannel(IChannelInfo channel)
        {
            if (channel == null) return;

            host.DataProvider.RemoveReferences(new [] { channel.Id });
        }

        /// <summary>
        /// Writes the text box content to the destination channel through the host's
        /// IChannelDataWriter service. It returns without writing when there is no destination, the
        /// host is not an IViewHost3, or no writer is offered. An exception from the writer is
        /// shown in a message box rather than passed on.
        /// </summary>
        private void inputCtrl_ButtonClick(object sender, EventArgs e)
        {
            if (destChannel == null) return;
            IViewHost3 host3 = host as IViewHost3;
            if (host3 == null) return;
            IChannelDataWriter writer = host3.GetService(typeof(IChannelDataWriter)) as IChannelDataWriter;
            if (writer == null) return;
            try
            {
                if (destChannel is ITextChannelInfo)
                {
                    writer.WriteTextChannelValue(destChannel.Id, inputCtrl.TextBox.Text);
                }
                else // number channel; numbers can contain some local formatting, so try to parse them as floats.
                {
                    float result;
                    // TryParse uses the current culture, so "1,5" parses as 1.5 where a comma is
                    // the decimal separator. Text that fails to parse writes nothing and shows no
                    // message.
                    if (Single.TryParse(inputCtrl.TextBox.Text, out result)) writer.WriteChannelValue(destChannel.Id, result);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }

    /// <summary>
    /// Holds two print colors in a fixed order, background at index 0 and foreground at index 1,
    /// which BackColor and ForeColor read by position. The constructor fills them from the profile.
    /// </summary>
    internal class TextInputPrintSettings : PrintColorSettings
    {
        private const string section = @"TextInputViewSettings\Printing";

        public TextInputPrintSettings()
        {
            LoadFromRegistry();
        }

        public Color BackColor
        {
            get { return printColors[0].Color; }
        }
        public Color ForeColor
        {
            get { return printColors[1].Color; }
        }

        public void LoadFromRegistry()
        {
            // Rebuilds the list from the profile, falling back to a white background and a black
            // foreground, and marks the values as defaults.
            defaults = true;
            printColors = new List<PrintColor>(2);
            qualelia.View.Utility.Profiler pro = PlrViewPlugin.Profiler;
            printColors.Add(new PrintColor(Resources.Background, ColorPurpose.Background, pro.ReadProfileColor(section, ColorPurpose.Background.ToString(), Color.White)));
            printColors.Add(new PrintColor(Resources.Foreground, ColorPurpose.Foreground, pro.ReadProfileColor(section, ColorPurpose.Foreground.ToString(), Color.Black)));
        }

        public override void SaveToRegistry()
        {
            foreach (PrintColor printColor in printColors)
            {
                PlrViewPlugin.Profiler.WriteProfileColor(section, printColor.Purpose.ToString(), printColor.Color);
            }
        }
        /// <summary>
        /// Reads the Printing child of the given node into the existing list entries, so
        /// LoadFromRegistry must have filled them first, as the constructor does. Missing colors
        /// fall back to white and black. defaults is cleared even when reading fails.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            defaults = false;
            try
            {
                xmlIn = xmlIn["Printing"];
                printColors[0].Color = XmlHelper.LoadElementColor(xmlIn, ColorPurpose.Background.ToString(), Color.White);
                printColors[1].Color = XmlHelper.LoadElementColor(xmlIn, ColorPurpose.Foreground.ToString(), Color.Black);
            }
            catch (NullReferenceException) { }//probably because of missing printing node
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            // The element names written here are the ones LoadFromXml looks up.
            xmlOut.WriteStartElement("Printing");
            XmlHelper.AddElement(xmlOut, ColorPurpose.Background.ToString(), BackColor);
            XmlHelper.AddElement(xmlOut, ColorPurpose.Foreground.ToString(), ForeColor);
            xmlOut.WriteEndElement();
        }
    }

    /// <summary>
    /// Holds the fields for one view. Construction loads the user profile defaults, LoadFromXml
    /// overlays a saved layout on them, and the owning view applies the result through
    /// ApplySettings.
    /// </summary>
    internal class TextInputViewSettings
    {
        public bool ButtonVisible;
        public string ButtonText;
        public Font ButtonFont;
        public ContentAlignment ButtonTextAlign;
        public Image ButtonImage;
        public ContentAlignment ButtonImageAlign;
        public TextImageRelation ButtonTextImageRelation;
        public Font TextFont;
        public HorizontalAlignment TextAlign;
        public Color TextColor;
        public Color TextBackColor;
        public NumberFormatter NumberFormatter;
        public string TriggerChannelID;
        public string DestChannelID;
        public bool IoMode;
        public TextInputPrintSettings PrintSettings;

        public TextInputViewSettings()
        {
            LoadFromRegistry();
        }

        /// <summary>
        /// Loads the profile defaults. The channel ids and the button image are not read from the
        /// profile, so they start empty or null. The number format defaults to 1 digit before the
        /// point and 2 after, with no positive sign. Each call creates a new print settings object.
        /// </summary>
        public void LoadFromRegistry()
        {
            Profiler pro = PlrViewPlugin.Profiler;
            ButtonText = pro.ReadProfileString("TextInputViewSettings", "ButtonText", Resources.Apply);
            ButtonFont = pro.ReadProfileFont("TextInputViewSettings", "ButtonFont", Control.DefaultFont);
            ButtonTextAlign = (ContentAlignment)pro.ReadProfileInt("TextInputViewSettings", "ButtonTextAlign", (int)ContentAlignment.MiddleCenter);
            ButtonVisible = pro.ReadProfileBool("TextInputViewSettings", "ButtonVisible", true);
            ButtonImage = null;
            ButtonImageAlign = (ContentAlignment)pro.ReadProfileInt("TextInputViewSettings", "ButtonImageAlign", (int)ContentAlignment.MiddleCenter);
            ButtonTextImageRelation = (TextImageRelation)pro.ReadProfileInt("TextInputViewSettings", "ButtonTextImageRelation", (int)TextImageRelation.Overlay);
            TextFont = pro.ReadProfileFont("TextInputViewSettings", "TextFont", Control.DefaultFont);
            TextAlign = (HorizontalAlignment)pro.ReadProfileInt("TextInputViewSettings", "TextAlign", (int)HorizontalAlignment.Left);
            TextColor = pro.ReadProfileColor("TextInputViewSettings", "TextColor", SystemColors.WindowText);
            TextBackColor = pro.ReadProfileColor("TextInputViewSettings", "TextBackColor", SystemColors.Window);
            IoMode = pro.ReadProfileBool("TextInputViewSettings", "IoMode", false);
            TriggerChannelID = "";
            DestChannelID = "";
            NumberFormatter = new NumberFormatter(pro.ReadProfileInt("TextInputViewSettings", "nrBeforePoint", 1),
                                                     pro.ReadProfileInt("TextInputViewSettings", "nrAfterPoint", 2),
                                                     pro.ReadProfileString("TextInputViewSettings", "positiveSign", ""));
            PrintSettings = new TextInputPrintSettings();
        }

        /// <summary>
        /// Writes the same keys that LoadFromRegistry reads, leaving out the channel ids and the
        /// image.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler pro = PlrViewPlugin.Profiler;
            pro.WriteProfileString("TextInputViewSettings", "ButtonText", ButtonText);
            pro.WriteProfileFont("TextInputViewSettings", "ButtonFont", ButtonFont);
            pro.WriteProfileInt("TextInputViewSettings", "ButtonTextAlign", (int)ButtonTextAlign);
            pro.WriteProfileBool("TextInputViewSettings", "ButtonVisible", ButtonVisible);
            ButtonImage = null;
            pro.WriteProfileInt("TextInputViewSettings", "ButtonImageAlign", (int)ButtonImageAlign);
            pro.WriteProfileInt("TextInputViewSettings", "ButtonTextImageRelation", (int)ButtonTextImageRelation);
            pro.WriteProfileFont("TextInputViewSettings", "TextFont", TextFont);
            pro.WriteProfileInt("TextInputViewSettings", "TextAlign", (int)TextAlign);
            pro.WriteProfileColor("TextInputViewSettings", "TextColor", TextColor);
            pro.WriteProfileColor("TextInputViewSettings", "TextBackColor", TextBackColor);
            pro.WriteProfileBool("TextInputViewSettings", "IoMode", IoMode);
            pro.WriteProfileInt("TextInputViewSettings", "nrBeforePoint", NumberFormatter.NrBeforePoint);
            pro.WriteProfileInt("TextInputViewSettings", "nrAfterPoint", NumberFormatter.NrAfterPoint);
            pro.WriteProfileString("TextInputViewSettings", "positiveSign", NumberFormatter.PositiveSign);
            PrintSettings.SaveToRegistry();
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            // Each value falls back to its current one, so elements missing from the XML keep the
            // profile defaults. The number formatter is updated in place, not replaced. Print
            // colors are read from the Printing element nested inside this element, where
            // SaveToXml writes them.
            XmlNode node = xmlIn["TextInputViewSettings"];
            //all the info we can find
            ButtonText = XmlHelper.LoadElementString(node, "ButtonText", ButtonText);
            ButtonFont = XmlHelper.LoadElementFont(node, "ButtonFont", ButtonFont);
            ButtonTextAlign = (ContentAlignment)XmlHelper.LoadElementInt(node, "ButtonTextAlign", (int)ButtonTextAlign);
            ButtonVisible = XmlHelper.LoadElementBool(node, "ButtonVisible", ButtonVisible);
            ButtonImage = XmlHelper.LoadElementImage(node, "ButtonImage", ButtonImage);
            ButtonImageAlign = (ContentAlignment)XmlHelper.LoadElementInt(node, "ButtonImageAlign", (int)ButtonImageAlign);
            ButtonTextImageRelation = (TextImageRelation)XmlHelper.LoadElementInt(node, "ButtonTextImageRelation", (int)ButtonTextImageRelation);
            TextFont = XmlHelper.LoadElementFont(node, "TextFont", TextFont);
            TextAlign = (HorizontalAlignment)XmlHelper.LoadElementInt(node, "TextAlign", (int)TextAlign);
            TextColor = XmlHelper.LoadElementColor(node, "TextColor", TextColor);
            TextBackColor = XmlHelper.LoadElementColor(node, "TextBackColor", TextBackColor);
            IoMode = XmlHelper.LoadElementBool(node, "IoMode", IoMode);
            NumberFormatter.NrBeforePoint = XmlHelper.LoadElementInt(node, "nrBeforePoint", NumberFormatter.NrBeforePoint);
            NumberFormatter.NrAfterPoint = XmlHelper.LoadElementInt(node, "nrAfterPoint", NumberFormatter.NrAfterPoint);
            NumberFormatter.PositiveSign = XmlHelper.LoadElementString(node, "positiveSign", NumberFormatter.PositiveSign);
            PrintSettings.LoadFromXml(node);

            // Each channel id sits in a wrapper element with a ChannelID child. A missing wrapper
            // keeps the current id.
            XmlNode channelNode = node["TriggerChannelID"];
            if (channelNode != null)
                TriggerChannelID = XmlHelper.LoadElementString(channelNode, "ChannelID", TriggerChannelID);
            channelNode = node["DestChannelID"];
            if (channelNode != null)
                DestChannelID = XmlHelper.LoadElementString(channelNode, "ChannelID", DestChannelID);
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            // Writes one TextInputViewSettings element holding every field, the nested Printing
            // element and the two channel wrappers. The final WriteEndElement closes the outer
            // element, and the element names must stay in step with LoadFromXml.
            xmlOut.WriteStartElement("TextInputViewSettings");
            XmlHelper.AddElement(xmlOut, "ButtonText", ButtonText);
            XmlHelper.AddElement(xmlOut, "ButtonFont", ButtonFont);
            XmlHelper.AddElement(xmlOut, "ButtonTextAlign", (int)ButtonTextAlign);
            XmlHelper.AddElement(xmlOut, "ButtonVisible", ButtonVisible);
            XmlHelper.AddElement(xmlOut, "ButtonImage", ButtonImage);
            XmlHelper.AddElement(xmlOut, "ButtonImageAlign", (int)ButtonImageAlign);
            XmlHelper.AddElement(xmlOut, "ButtonTextImageRelation", (int)ButtonTextImageRelation);
            XmlHelper.AddElement(xmlOut, "TextFont", TextFont);
            XmlHelper.AddElement(xmlOut, "TextAlign", (int)TextAlign);
            XmlHelper.AddElement(xmlOut, "TextColor", TextColor);
            XmlHelper.AddElement(xmlOut, "TextBackColor", TextBackColor);
            XmlHelper.AddElement(xmlOut, "IoMode", IoMode);
            XmlHelper.AddElement(xmlOut, "nrBeforePoint", NumberFormatter.NrBeforePoint);
            XmlHelper.AddElement(xmlOut, "nrAfterPoint", NumberFormatter.NrAfterPoint);
            XmlHelper.AddElement(xmlOut, "positiveSign", NumberFormatter.PositiveSign);
            PrintSettings.SaveToXml(xmlOut);
            xmlOut.WriteStartElement("TriggerChannelID");
            XmlHelper.AddElement(xmlOut, "ChannelID", TriggerChannelID);
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("DestChannelID");
            XmlHelper.AddElement(xmlOut, "ChannelID", DestChannelID);
            xmlOut.WriteEndElement();

            xmlOut.WriteEndElement();
        }
    }
}
