/*
 * Shows one text value in a WinForms label, and can print it: either fixed text or the current
 * value of a data channel referenced through the host's data provider. LabelViewObject owns the
 * label, its context menu and a single settings object. ApplySettings pushes those settings onto
 * the control, takes or releases the channel reference and refreshes the text; it runs after
 * construction, after XML loading and on each properties save. AdvanceTime drives live updates,
 * while OnChannelsUpdated and ApplySettings refresh from the newest available data.
 * LabelViewObjectSettings starts from profile-store defaults and round-trips through XML, with a
 * nested pair of print colors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using qualelia.View.Utility;
using qualelia.Client.View.Plr.Properties;
using System.Drawing.Printing;

namespace qualelia.Client.View.Plr.ViewObjects
{
    /// <summary>
    /// View plugin object whose visible control is a PrintableLabel; the settings instance is the
    /// single source of truth and the label is only a projection of it.
    /// </summary>
    internal class LabelViewObject : IView, IDisposable, IViewWithProperties
    {
        /// <summary>
        /// Label subclass that reaches back into its owning view so printing uses the print color
        /// settings instead of the on-screen colors.
        /// </summary>
        private class PrintableLabel : Label, IPrintable
        {
            private LabelViewObject labelView;

            public PrintableLabel(LabelViewObject labelView)
            {
                this.labelView = labelView;
            }

            #region IPrintable Members

            /// <summary>
            /// Reports the client area as the native size, which printing code can use to scale the
            /// label into the target rectangle.
            /// </summary>
            public Size PixelSize
            {
                get { return ClientSize; }
            }

            /// <summary>
            /// Fills the whole print rectangle with the print background, then draws the current
            /// text with the label's font and alignment; ClientRectangle is passed as the source
            /// area the text layout is mapped from.
            /// </summary>
            public void Print(Graphics printGfx, Rectangle printRect)
            {
                Brush backBrush = new SolidBrush(labelView.settings.printSettings.BackColor);
                Brush foreBrush = new SolidBrush(labelView.settings.printSettings.ForeColor);

                printGfx.FillRectangle(backBrush, printRect);
                PrintHelper.PrintText(printGfx, this.Text, this.Font, foreBrush, this.TextAlign, printRect, this.ClientRectangle);

                backBrush.Dispose();
                foreBrush.Dispose();
            }

            #endregion

            /// <summary>
            /// Hides Text from property grids while leaving get and set behavior unchanged.
            /// </summary>
            [Browsable(false)]
            public override string Text
            {
                get
                {
                    return base.Text;
                }
                set
                {
                    base.Text = value;
                }
            }
        }

        public static readonly string PluginViewType = "Label";
        private string viewName = Resources.Label_DisplayName;
        /// <summary>
        /// Starts true, so a new label follows AdvanceTime until Realtime is turned off.
        /// </summary>
        private bool bRealTime = true;
        private ToolStripItem propMenu;
        private PrintableLabel label;
        private IViewHost host;
        private bool bLocked;
        /// <summary>
        /// Set between HandleBeginDrag and HandleEndDrag; while set, AdvanceTime leaves the text
        /// untouched.
        /// </summary>
        private bool bDragging;
        public Control MainControl { get { return label; } }

        public string ViewType { get { return PluginViewType; } }
        public string ViewName { get { return viewName; } set { viewName = value; } }
        /// <summary>
        /// Locking also disables the properties menu item, and label_DragOver rejects drops while
        /// locked; propMenu exists from the constructor on, so the setter can run at any time
        /// afterwards.
        /// </summary>
        public bool Locked { get { return bLocked; } set { bLocked = value; propMenu.Enabled = !bLocked; } }
        public bool Hidden { get { return false; } set { ; } }
        public bool Realtime { get { return bRealTime; } set { bRealTime = value; } }
        public TimeSpan UpdateTime { get { return settings.UpdateTime; } }

        private ContextMenuStrip contextMenu;
        private LabelViewObjectSettings settings;

        private qualelia.Client.Data.IChannelInfo channel;

        public LabelViewObject(IViewHost host)
        {
            this.host = host;
            
            label = new PrintableLabel(this);

            label.AllowDrop = true;
            label.DragOver += new DragEventHandler(label_DragOver);
            label.DragDrop += new DragEventHandler(label_DragDrop);

            contextMenu = new ContextMenuStrip();
            // The menu item opens the same properties dialog as ShowProperties, parented to the
            // label.
            propMenu = contextMenu.Items.Add(Resources.Properties + "...", Resources.ShowProperties, OnShowProperties);

            label.ContextMenuStrip = contextMenu;

            settings = new LabelViewObjectSettings();
            // Settings exist before this call because the Locked setter and every refresh path
            // read them; this first apply shows the default static text from the settings
            // constructor.
            ApplySettings();
        }

		/// <summary>
		/// In realtime mode each tick re-reads the channel at timeRef; bTimeResync does not affect
		/// the result here.
		/// </summary>
		public void AdvanceTime(long timeRef, bool bTimeResync)
		{
			if(!bRealTime || bDragging)
				return;

            UpdateText(timeRef);
		}		

		public void HandleBeginDrag()
		{
			bDragging = true;			
		}

		public void HandleEndDrag()
		{
			bDragging = false;
		}

        public event EventHandler BeginDrag;
        public event EventHandler EndDrag;

        /// <summary>
        /// long.MaxValue makes UpdateText read the newest available sample instead of a given time.
        /// </summary>
        public void OnChannelsUpdated()
		{
            UpdateText(long.MaxValue);
		}

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            settings.SaveToXml(xmlOut);
        }

        /// <summary>
        /// The loaded settings only become visible after ApplySettings, which also takes the
        /// channel named in the XML if dynamic text is selected.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            settings.LoadFromXml(xmlIn);

            ApplySettings();
        }

        /// <summary>
        /// Re-adding the current id does nothing, so ApplySettings can call this repeatedly without
        /// churning host references.
        /// </summary>
        public void AddChannel(string id)
        {
            if (channel != null && channel.Id == id)
                return;

            // Switching channels first releases the old reference and flips settings to static
            // text; if the host then returns no channel, the label stays static.
            if (channel != null)
                RemoveChannel();

            // Only the first returned channel info is kept; settings switch to dynamic text only
            // when a channel was actually obtained.
            qualelia.Client.Data.IChannelInfo[] channels = host.DataProvider.AddReferences(new string[] { id });
            if (channels != null && channels.Length > 0)
            {
                channel = channels[0];

                settings.DynamicTextId = id;
                settings.UseStaticText = false;
            }
        }

        /// <summary>
        /// Unlike RemoveChannelReference, this also resets the settings to static text so later
        /// saves no longer name the channel.
        /// </summary>
        private void RemoveChannel()
        {
            if (channel == null)
                return;

            RemoveChannelReference();

            settings.UseStaticText = true;
            settings.DynamicTextId = "";
        }

        /// <summary>
        /// Appends the channel id only in dynamic mode; a static label contributes nothing to the
        /// list.
        /// </summary>
        public void GetChannels(System.Collections.Generic.List<string> channels)
        {
            if (!settings.UseStaticText)
                channels.Add(settings.DynamicTextId);
        }

        #region IDisposable Members

        /// <summary>
        /// Releasing the channel here gives the host reference taken in AddChannel back to the data
        /// provider.
        /// </summary>
        public void Dispose()
        {
            RemoveChannel();
            contextMenu.Dispose();
        }

        #endregion

        #region implementation

        private void ApplySettings()
        {
            label.ForeColor = settings.ForeColor;
            label.BackColor = settings.BackColor;
            label.TextAlign = settings.TextAlign;
            label.Font = settings.Font;

            // Only the reference is dropped for static text, so DynamicTextId survives in the
            // settings and a later switch back to dynamic can reattach it.
            if (settings.UseStaticText)
                RemoveChannelReference();
            else
                AddChannel(settings.DynamicTextId);

            UpdateText(long.MaxValue);
        }

        /// <summary>
        /// No-op without a channel; otherwise the id is released through the same provider that
        /// handed it out, and the field is cleared.
        /// </summary>
        private void RemoveChannelReference()
        {
            if (this.channel == null)
                return;

            host.DataProvider.RemoveReferences(new string[]{channel.Id});
            this.channel = null;
        }

        /// <summary>
        /// Chooses static text, text-channel data or a formatted numeric sample; an invalid or
        /// missing channel, absent data or a NaN sample all yield an empty label.
        /// </summary>
        private void UpdateText(long timestamp)
        {
            string text = "";
            if (settings.UseStaticText)
                text = settings.StaticText;
            else if (channel != null && channel.Valid)
            {
                // prefer to use text data if supported
                qualelia.Client.Data.ITextChannelInfo textChannel = channel as qualelia.Client.Data.ITextChannelInfo;
                // Text channels receive the timestamp unchanged, including long.MaxValue, so they
                // interpret "latest" themselves.
                if (textChannel != null)
                {
                    qualelia.Client.Data.ITextChannelData textData = textChannel.GetTextData();
                    if (textData != null)
                    {
                        text = textData.GetValue(timestamp);
                    }
                }
                else
                {
                    qualelia.Client.Data.IChannelData data = channel.Data;
                    if (data != null)
                    {
                        // For numeric data, "latest" becomes the end of the available range, e.g.
                        // End 10000 and Timebase 200 read the sample at 9800; a realtime timeRef
                        // of 5000 reads at 4800.
                        if (timestamp == long.MaxValue)
                            timestamp = data.AvailableTimeRange.End;

                        timestamp -= data.Timebase;

                        float value = data.GetValue(timestamp);
                        if (!float.IsNaN(value))
                        {

                            text = settings.numberFormatter.Format(value);
                            // The unit is appended after one space only when the channel defines a
                            // non-empty unit.
                            if (!string.IsNullOrEmpty(channel.Channel.Unit))
                                text += " " + channel.Channel.Unit;
                        }
                    }
                }
            }

            // Comparing first means an unchanged value does not reassign Text on every tick.
            if (text != label.Text)
            {
                label.Text = text;
            }
        }

        private void OnShowProperties(object sender, EventArgs e)
        {
            ShowProperties(label);
        }
        #endregion
        #region drag and drop handling

        /// <summary>
        /// Offers the drag source's own allowed effect only for unlocked labels and payloads the
        /// helper recognizes for this host.
        /// </summary>
        private void label_DragOver(object sender, DragEventArgs e)
        {
            if (!Locked && DragDropHelper.IsDragObjectSupported(e.Data, this.host))
                e.Effect = e.AllowedEffect;
            else
                e.Effect = DragDropEffects.None;
        }

        private void label_DragDrop(object sender, DragEventArgs e)
        {
            string[] ids = DragDropHelper.GetIds(e.Data, host);

            if (ids.Length == 0)
                return;

            // Only the first dragged id is used; any further ids are ignored.
            AddChannel(ids[0]);
        }
        #endregion
        #region IViewWithProperties Members

        /// <summary>
        /// The settings control edits this view's settings instance directly, and the print node
        /// edits its printSettings.
        /// </summary>
        public void ShowProperties(IWin32Window parent)
        {
            GenericViewProperties props = new GenericViewProperties();
            IViewPreferencesNode root = props.AddNode(Resources.Label_DisplayName, Resources.label_small, new LabelSettingsControl(settings, host), null);
            root.Nodes.Add(new PrintPropertiesNode(settings.printSettings));
            // Each Save from the dialog reapplies settings to the label while it is open; the
            // handler is detached afterwards so props holds no reference to this view.
            props.Save += this.OnApplyProperties;

            ViewPropertiesForm form = new ViewPropertiesForm(props);

            form.ShowDialog(parent);
            form.Dispose();

            props.Save -= this.OnApplyProperties;
        }

        private void OnApplyProperties(object sender, EventArgs e)
        {
            ApplySettings();
        }

        /// <summary>
        /// Creates a global preferences node for label views; the node is given the settings
        /// control type and an argument array holding the host, instead of a bound view.
        /// </summary>
        public static IViewPreferencesNode CreatePreferencesNode(IViewHost host)
        {
            return new DynamicViewPropertiesNode(Resources.Label_DisplayName, Resources.label_small, typeof(LabelSettingsControl), new object[] { host });
        }

        #endregion
    }

    /// <summary>
    /// Plain field bag shared by the view, its properties control and the print code;
    /// numberFormatter formats numeric samples and printSettings holds print colors.
    /// </summary>
    internal class LabelViewObjectSettings
    {
        public TimeSpan UpdateTime;
        public Color ForeColor;
        public Color BackColor;
        public Font Font;
        public ContentAlignment TextAlign;
        public bool UseStaticText;
        public string StaticText;
        public string DynamicTextId;
        public qualelia.View.Utility.NumberFormatter numberFormatter;
        public PrintSettings printSettings;
        /// <summary>
        /// Static text is the display name by default; printSettings is created before
        /// LoadFromRegistry because that method also reloads the print colors.
        /// </summary>
        public LabelViewObjectSettings()
        {
            UseStaticText = true;
            StaticText = Resources.Label_DisplayName;
            DynamicTextId = "";
            printSettings = new PrintSettings();
            LoadFromRegistry();
        }

        /// <summary>
        /// Profile defaults under section LabelView: 500 ms update, white on black, top-left,
        /// formatter 1 digit before and 2 after the point with " " as positive sign.
        /// </summary>
        public void LoadFromRegistry()
        {
            Profiler profiler = PlrViewPlugin.Profiler;

            UpdateTime = TimeSpan.FromMilliseconds(profiler.ReadProfileInt("LabelView", "UpdateTime", 500));

            ForeColor = profiler.ReadProfileColor("LabelView", "ForeColor", Color.White);
            BackColor = profiler.ReadProfileColor("LabelView", "BackColor", Color.Black);
            Font = profiler.ReadProfileFont("LabelView", "Font", Control.DefaultFont);
            TextAlign = (ContentAlignment)profiler.ReadProfileInt("LabelView", "TextAlign", (int)ContentAlignment.TopLeft);

            numberFormatter = new NumberFormatter(profiler.ReadProfileInt("LabelView", "nrBeforePoint", 1),
                                                  profiler.ReadProfileInt("LabelView", "nrAfterPoint", 2),
                                                  profiler.ReadProfileString("LabelView", "positiveSign", " "));
            printSettings.LoadFromRegistry();
        }

        /// <summary>
        /// UpdateTime is stored as whole milliseconds, so 500.7 ms is written as 500.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler profiler = PlrViewPlugin.Profiler;

            profiler.WriteProfileInt("LabelView", "UpdateTime", (int)UpdateTime.TotalMilliseconds);

            profiler.WriteProfileColor("LabelView", "ForeColor", ForeColor);
            profiler.WriteProfileColor("LabelView", "BackColor", BackColor);
            profiler.WriteProfileFont("LabelView", "Font", Font);
            profiler.WriteProfileInt("LabelView", "TextAlign", (int)TextAlign);

            profiler.WriteProfileInt("LabelView", "nrBeforePoint", numberFormatter.NrBeforePoint);
            profiler.WriteProfileInt("LabelView", "nrAfterPoint", numberFormatter.NrAfterPoint);
            profiler.WriteProfileString("LabelView", "positiveSign", numberFormatter.PositiveSign);

            printSettings.SaveToRegistry();
        }

        /// <summary>
        /// Reads the LabelViewObject child of xmlIn; missing elements fall back to the current
        /// field values, so profile defaults persist, while the three formatter values fall back to
        /// fixed 1, 2 and " ".
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            XmlNode node = xmlIn["LabelViewObject"];

            UpdateTime = TimeSpan.FromMilliseconds(XmlHelper.LoadElementInt(node, "UpdateTime", (int)UpdateTime.TotalMilliseconds));

            ForeColor = XmlHelper.LoadElementColor(node, "ForeColor", this.ForeColor);
            BackColor = XmlHelper.LoadElementColor(node, "BackColor", this.BackColor);
            Font = XmlHelper.LoadElementFont(node, "Font", Font);
            TextAlign = (ContentAlignment)XmlHelper.LoadElementInt(node, "TextAlign", (int)TextAlign);
            
            UseStaticText = XmlHelper.LoadElementBool(node, "UseStaticText", UseStaticText);
            StaticText = XmlHelper.LoadElementString(node, "StaticText", StaticText);

            // The channel id is stored under ChannelID and is only attached later by ApplySettings
            // when UseStaticText is false.
            DynamicTextId = XmlHelper.LoadElementString(node, "ChannelID", DynamicTextId);

            numberFormatter.NrBeforePoint = XmlHelper.LoadElementInt(node, "nrBeforePoint", 1);
            numberFormatter.NrAfterPoint = XmlHelper.LoadElementInt(node, "nrAfterPoint", 2);
            numberFormatter.PositiveSign = XmlHelper.LoadElementString(node, "positiveSign", " ");

            printSettings.LoadFromXml(node);
        }


        /// <summary>
        /// Element names match LoadFromXml exactly, and the Printing element is written inside
        /// LabelViewObject, which is where PrintSettings.LoadFromXml looks for it.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("LabelViewObject");

            XmlHelper.AddElement(xmlOut, "UpdateTime", (int)UpdateTime.TotalMilliseconds);

            XmlHelper.AddElement(xmlOut, "ForeColor", ForeColor);
            XmlHelper.AddElement(xmlOut, "BackColor", BackColor);
            XmlHelper.AddElement(xmlOut, "Font", Font);
            XmlHelper.AddElement(xmlOut, "TextAlign", (int)TextAlign);

            XmlHelper.AddElement(xmlOut, "UseStaticText", UseStaticText );
            XmlHelper.AddElement(xmlOut, "StaticText", StaticText);

            XmlHelper.AddElement(xmlOut, "ChannelID", DynamicTextId);

            XmlHelper.AddElement(xmlOut, "nrBeforePoint", numberFormatter.NrBeforePoint);
            XmlHelper.AddElement(xmlOut, "nrAfterPoint", numberFormatter.NrAfterPoint);
            XmlHelper.AddElement(xmlOut, "positiveSign", numberFormatter.PositiveSign);
            
            printSettings.SaveToXml(xmlOut);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Two print colors with a fixed order: index 0 is background and index 1 is foreground, as
        /// built in LoadFromRegistry and assumed by the getters and XML loading.
        /// </summary>
        internal class PrintSettings : PrintColorSettings
        {
            private const string section = @"LabelView\Printing";

            public PrintSettings()
            {
                LoadFromRegistry();
            }

            public Color BackColor { get { return printColors[0].Color; } }
            public Color ForeColor { get { return printColors[1].Color; } }

            /// <summary>
            /// Rebuilds the list from the profile section LabelView\Printing, defaulting to white
            /// background and black foreground, and marks the colors as defaults.
            /// </summary>
            public void LoadFromRegistry()
            {
                defaults = true;

                printColors = new List<PrintColor>(2);

                Profiler profiler = PlrViewPlugin.Profiler;

                printColors.Add(new PrintColor(Resources.Background, ColorPurpose.Background, profiler.ReadProfileColor(section, ColorPurpose.Background.ToString(), Color.White)));
                printColors.Add(new PrintColor(Resources.Foreground, ColorPurpose.Foreground, profiler.ReadProfileColor(section, ColorPurpose.Foreground.ToString(), Color.Black)));
            }

            /// <summary>
            /// Each color is keyed by its purpose name, the same key LoadFromRegistry reads.
            /// </summary>
            public override void SaveToRegistry()
            {
                foreach (PrintColor printColor in printColors)
                    PlrViewPlugin.Profiler.WriteProfileColor(section, printColor.Purpose.ToString(), printColor.Color);
            }

            /// <summary>
            /// Without a Printing element the profile colors and defaults flag stay as they are;
            /// otherwise both colors are replaced, with white and black passed as fallbacks.
            /// </summary>
            public void LoadFromXml(XmlNode xmlIn)
            {
                try
                {
					xmlIn = xmlIn["Printing"];

					if(xmlIn == null)
						return;

                    // Cleared only once a Printing element exists, marking the colors as coming
                    // from the view's XML rather than the profile.
                    defaults = false;

                    printColors[0].Color = XmlHelper.LoadElementColor(xmlIn, ColorPurpose.Background.ToString(), Color.White);
                    printColors[1].Color = XmlHelper.LoadElementColor(xmlIn, ColorPurpose.Foreground.ToString(), Color.Black);
                }
                catch (NullReferenceException){}
            }

            /// <summary>
            /// Writes both colors under their purpose names inside a Printing element, the form
            /// LoadFromXml expects.
            /// </summary>
            public void SaveToXml(XmlTextWriter xmlOut)
            {
                xmlOut.WriteStartElement("Printing");

                XmlHelper.AddElement(xmlOut, ColorPurpose.Background.ToString(), BackColor);
                XmlHelper.AddElement(xmlOut, ColorPurpose.Foreground.ToString(), ForeColor);

                xmlOut.WriteEndElement();
            }
        }
    }
}
