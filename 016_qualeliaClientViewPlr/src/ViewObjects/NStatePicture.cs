/*
 * Shows one picture chosen by the current value of a single channel. Each PictureState pairs an
 * image and size mode with a closed value range; UpdatePicture takes the first user state whose
 * range holds the value, else the default state, and shows the no-channel state while no channel
 * reference is held. The host calls AdvanceTime, which reads a sample into Value, and Value
 * redraws only on change. Channel choice from drag and drop, AddChannel or the properties dialog
 * passes through the ChannelId setter, which swaps the data provider reference. Both settings
 * objects load profile defaults and round-trip through XML.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View.Plr.Properties;
using qualelia.View.Utility;

namespace qualelia.Client.View.Plr.ViewObjects
{
    /// <summary>
    /// <see cref="IView"/> implementation for displaying 
    /// different images within predefined value ranges
    /// </summary>
    class NStatePicture : IView, IDisposable, IViewWithProperties
    {
        /// <summary>
        /// Used both as the view type key and as the name of the XML element that wraps this view's
        /// saved state.
        /// </summary>
        public const string PluginViewType = "NStatePicture";

        /// <summary>
        /// Values edited by the properties dialog and shown by the view; the constructor fills the
        /// background, update period and the no-channel and default images from the profile store,
        /// while the channel id and user states start empty.
        /// </summary>
        public class Settings
        {    // Settings for NStatePicture

            /// <summary>
            /// Profile section shared with PrintSettings, which keeps its print background under
            /// its own key in the same section.
            /// </summary>
            const string section = @"Preferences\NStatePicture";


            public System.Drawing.Color back;
            /// <summary>
            /// Read from the profile with 200 as the fallback and exposed to the host through
            /// UpdateTime.
            /// </summary>
            public int updateTime;      // in ms

            public string channelId;        // Id of datasource channel
            /// <summary>
            /// Searched in list order by UpdatePicture, so when ranges overlap the earlier state
            /// wins; nothing here sorts the list.
            /// </summary>
            public List<PictureState> states;   // List with PictureStates
            /// <summary>
            /// Marked by NaN bounds; kept only in the profile store and never written to XML, so
            /// every view's no-channel image comes from the profile.
            /// </summary>
            public PictureState noState;            // Image to show when invalid channel
            /// <summary>
            /// Marked by infinite bounds; saved to XML as the first PictureState element, ahead of
            /// the user states.
            /// </summary>
            public PictureState defState;           // Image to show when no state matched

            public Settings()
            {
                channelId = "";
                states = new List<PictureState>(1);
                LoadFromRegistry();
            }

            /// <summary>
            /// Persists only the profile-backed values: background, update period and the path and
            /// mode of the no-channel and default states. The channel id, the user states and image
            /// data are not written here.
            /// </summary>
            public void SaveToRegistry()
            {
                Profiler profiler = PlrViewPlugin.Profiler;
                profiler.WriteProfileColor(section, "back", back);
                profiler.WriteProfileInt(section, "updateTime", updateTime);

                profiler.WriteProfileString(section, "no_path", noState.path);
                profiler.WriteProfileInt(section, "no_mode", (int)noState.mode);

                profiler.WriteProfileString(section, "def_path", defState.path);
                profiler.WriteProfileInt(section, "def_mode", (int)defState.mode);
            }

            public void LoadFromRegistry()
            {
                Profiler profiler = PlrViewPlugin.Profiler;

                // Color.Black and a 200 ms update period are the fallbacks when the profile has no
                // value.
                back = profiler.ReadProfileColor(section, "back", Color.Black);
                updateTime = profiler.ReadProfileInt(section, "updateTime", 200);

                Image image;
                string path = "";
                SizeMode mode = SizeMode.Center;

                // Any failure in this block, including a path that cannot be loaded as an image,
                // keeps the mode and path read so far and substitutes the built-in no-channel
                // image.
                try
                {
                    mode = (SizeMode)profiler.ReadProfileInt(section, "no_mode", 0);
                    path = profiler.ReadProfileString(section, "no_path", "");
                    image = Image.FromFile(path);
                }
                catch
                {
                    image = Resources.imgNoChannel;
                }
                // NaN bounds make this state fail IsUserState and give the no-channel label in
                // ToString.
                noState = new PictureState(path, image, float.NaN,
                                           float.NaN, mode);

                // mode and path still hold the no-channel values here, so a failure before they
                // are reassigned leaves the default state with those values.
                try
                {
                    mode = (SizeMode)profiler.ReadProfileInt(section, "def_mode", 0);
                    path = profiler.ReadProfileString(section, "def_path", "");
                    image = Image.FromFile(path);
                }
                catch
                {
                    image = Resources.imgDefault;
                }
                // Infinite bounds mark the default state: IsUserState is false and ToString gives
                // the default label.
                defState = new PictureState(path, image,
                                            float.NegativeInfinity,
                                            float.PositiveInfinity, mode);
            }    // LoadFromRegistry

            /// <summary>
            /// Writes the default state before the user states; LoadFromXml depends on this order
            /// and takes the first PictureState node as the default. The no-channel state is not
            /// written.
            /// </summary>
            public void SaveToXml(XmlTextWriter xmlOut)
            {
                XmlHelper.AddElement(xmlOut, "back", back);
                XmlHelper.AddElement(xmlOut, "channelID", channelId);
                XmlHelper.AddElement(xmlOut, "updateTime", updateTime);

                defState.SaveToXml(xmlOut);
                foreach (PictureState state in states)
                {
                    state.SaveToXml(xmlOut);
                }
            }

            public void LoadFromXml(XmlNode xmlIn)
            {
                back = XmlHelper.LoadElementColor(xmlIn, "back", back);
                channelId = XmlHelper.LoadElementString(xmlIn, "channelID", channelId);
                updateTime = XmlHelper.LoadElementInt(xmlIn, "updateTime", updateTime);

                // Only direct child elements named PictureState are selected, in document order.
                XmlNodeList nodes = xmlIn.SelectNodes("child::PictureState");

                defState = PictureState.LoadFromXml(nodes[0]);

                // The list is replaced, not merged, so user states from the previous settings do
                // not survive a load.
                states.Clear();
                for (int i = 1; i < nodes.Count; i++)
                {
                    states.Add(PictureState.LoadFromXml(nodes[i]));
                }
            }

            /// <summary>
            /// The new instance reads the profile in its constructor; background and update period
            /// are overwritten below, but its no-channel state is the one from the profile, not
            /// this instance's.
            /// </summary>
            public Settings Clone()
            {
                Settings clone = new Settings();
                clone.back = back;
                clone.channelId = channelId;
                clone.updateTime = updateTime;

                // The copy constructor clones each image, so the clone's states do not share Image
                // objects with this instance.
                clone.defState = new PictureState(defState);
                List<PictureState> myStates = new List<PictureState>(states.Count);
                foreach (PictureState state in states)
                {
                    myStates.Add(new PictureState(state));
                }
                clone.states = myStates;

                return clone;
            }
        }    // Settings


        /// <summary>
        /// Holds a single print colour, the background, at index 0, which BackColor reads.
        /// </summary>
        internal class PrintSettings : PrintColorSettings
        {
            const string section = @"Preferences\NStatePicture";

            public PrintSettings()
            {
                LoadFromRegistry();
            }

            public Color BackColor { get { return printColors[0].Color; } }

            public void LoadFromRegistry()
            {
                // Marks the values as coming from the profile; LoadFromXml clears the flag.
                this.defaults = true;
                // Rebuilds the colour list, replacing any colour loaded earlier, with White as the
                // profile fallback.
                printColors = new List<PrintColor>(1);
                printColors.Add(new PrintColor(Resources.Background, ColorPurpose.StandardBackground,
                    PlrViewPlugin.Profiler.ReadProfileColor(section, "backPrint", Color.White)));
            }

            public override void SaveToRegistry()
            {
                PlrViewPlugin.Profiler.WriteProfileColor(section, "backPrint", this.BackColor);
            }

            public void LoadFromXml(XmlNode xmlIn)
            {
                this.defaults = false;
                // The current colour is the fallback when the XML has no backPrint element.
                printColors[0].Color = XmlHelper.LoadElementColor(xmlIn, "backPrint", this.BackColor);
            }

            public void SaveToXml(XmlTextWriter xmlOut)
            {
                XmlHelper.AddElement(xmlOut, "backPrint", this.BackColor);
            }
        }

        /// <summary>
        /// Picture box that can print its image and keeps a requested CenterImage mode apart from
        /// the mode actually applied to the base control.
        /// </summary>
        class PrintPictureBox : PictureBox, IPrintable
        {
            PrintSettings printSettings;
            /// <summary>
            /// The mode requested by callers; base.SizeMode differs from it when CenterImage is
            /// being shown as Zoom.
            /// </summary>
            private PictureBoxSizeMode sizeMode;

            public PrintPictureBox()
            {
                this.AllowDrop = true;
                printSettings = new PrintSettings();
            }

            public PrintSettings PrintSettings
            {
                get { return this.printSettings; }
            }

            /// <summary>
            /// Hides PictureBox.SizeMode so a requested CenterImage is applied as Zoom whenever the
            /// control is narrower or shorter than the image, scaling it down instead of cropping
            /// it. Image must be set before CenterImage is requested, since its size is read.
            /// Example: a 100x100 box with a 150x80 image gets Zoom, a 200x200 box keeps
            /// CenterImage.
            /// </summary>
            public new PictureBoxSizeMode SizeMode
            {
                get { return this.sizeMode; }
                set
                {
                    if (value == PictureBoxSizeMode.CenterImage)
                    {
                        if (Width < Image.Width || Height < Image.Height)
                        {
                            base.SizeMode = PictureBoxSizeMode.Zoom;
                        }
                        else
                        {
                            base.SizeMode = value;
                        }
                    }
                    else
                    {
                        base.SizeMode = value;
                    }
                    sizeMode = value;
                }
            }

            /// <summary>
            /// Re-evaluates the CenterImage-or-Zoom choice after every resize, based on the
            /// requested mode kept in sizeMode.
            /// </summary>
            protected override void OnResize(EventArgs e)
            {
                base.OnResize(e);
                if (sizeMode == PictureBoxSizeMode.CenterImage)
                {
                    if (Width < Image.Width || Height < Image.Height)
                    {
                        base.SizeMode = PictureBoxSizeMode.Zoom;
                    }
                    else
                    {
                        base.SizeMode = PictureBoxSizeMode.CenterImage;
                    }
                }
            }

            /// <summary>
            /// Takes keyboard focus on any click.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                this.Focus();
            }

            #region IPrintable Members
            /// <summary>
            /// Reports the on-screen size for print layout.
            /// </summary>
            public Size PixelSize { get { return this.Size; } }
            /// <summary>
            /// Fills printRect with the print background, then draws by the requested mode.
            /// CenterImage draws the image unscaled and centred only when it is smaller than
            /// printRect in both dimensions and otherwise uses the Zoom branch. StretchImage fills
            /// the rectangle, and other modes draw only the background.
            /// </summary>
            public void Print(Graphics printGfx, Rectangle printRect)
            {
                Brush backBrush = new SolidBrush(printSettings.BackColor);
                printGfx.FillRectangle(backBrush, printRect);
                backBrush.Dispose();

                if (sizeMode == PictureBoxSizeMode.CenterImage
                    && this.Image.Width < printRect.Width && this.Image.Height < printRect.Height)
                {
                    // Example: printRect (0,0,400,300) and a 100x50 image place the image at
                    // (150,125).
                    printGfx.DrawImageUnscaled(this.Image,
                        printRect.X + (printRect.Width - this.Image.Width) / 2,
                        printRect.Y + (printRect.Height - this.Image.Height) / 2);
                }
                else if (sizeMode == PictureBoxSizeMode.Zoom || sizeMode == PictureBoxSizeMode.CenterImage)
                {
                    // Holds width over height first, then is reused as the scaled height or width
                    // of the destination rectangle.
                    float aspect = (float)Image.Width / Image.Height;
                    RectangleF destRect;

                    float imgToDestWidthRatio = (float)printRect.Width / Image.Width;
                    float imgToDestHeightRatio = (float)printRect.Height / Image.Height;

                    // The smaller ratio sets the scale so the whole image fits. Example: a 200x100
                    // image in a 400x400 rectangle gives ratios 2 and 4, so width fits; the height
                    // becomes 400/2 = 200 and the top offset (400-200)/2 = 100, giving
                    // (0,100,400,200).
                    if (imgToDestWidthRatio <= imgToDestHeightRatio)
                    {
                        // fit width
                        aspect = printRect.Width / aspect;
                        destRect = new RectangleF(
                            printRect.X,
                            printRect.Y + (printRect.Height - aspect) / 2f,
                            printRect.Width, aspect);
                    }
                    else
                    {
                        // fit height
                        aspect *= printRect.Height;
                        // Example: a 100x200 image in a 400x400 rectangle gives ratios 4 and 2, so
                        // height fits; the width becomes 0.5*400 = 200 and the left offset
                        // (400-200)/2 = 100.
                        destRect = new RectangleF(
                            printRect.X + (printRect.Width - aspect) / 2f,
                            printRect.Y,
                            aspect, printRect.Height);
                    }

                    printGfx.DrawImage(Image, destRect);

                }
                else if (sizeMode == PictureBoxSizeMode.StretchImage)
                {
                    printGfx.DrawImage(this.Image, printRect);
                }
            }
            #endregion
        }


        /// <summary>
        /// Stored display mode, saved as an integer in the profile and XML; SetPictureSizeMode maps
        /// Center, Fit and Stretch to CenterImage, Zoom and StretchImage.
        /// </summary>
        public enum SizeMode { Center, Fit, Stretch };
        /// <summary>
        /// One display rule: show image in mode while the value lies in the closed range from min
        /// to max. NaN bounds mark the no-channel state and infinite bounds the default state.
        /// </summary>
        internal class PictureState : IComparable<PictureState>
        {
            /// <summary>
            /// File the image was loaded from; LoadFromXml prefers this path over the image data
            /// stored alongside it.
            /// </summary>
            public string path;
            public Image image;
            public float min;
            public float max;
            public SizeMode mode;

            /// <summary>
            /// Used only by LoadFromXml; min, max and mode start at zero, so missing XML elements
            /// leave a [0, 0] range in Center mode.
            /// </summary>
            PictureState() { }

            public PictureState(string path, Image image, float min, float max, SizeMode mode)
            {
                this.min = min;
                this.max = max;
                this.mode = mode;
                this.path = path;
                this.image = image;
            }

            /// <summary>
            /// Copies every field and clones the image, so the copy owns its own Image.
            /// </summary>
            public PictureState(PictureState ps)
            {
                this.min = ps.min;
                this.max = ps.max;
                this.mode = ps.mode;
                this.path = ps.path;
                this.image = (Image)ps.image.Clone();
            }

            /// <summary>
            /// Writes both the path and the image data, so a load can fall back to the stored image
            /// when the file is unavailable.
            /// </summary>
            public void SaveToXml(XmlTextWriter xmlOut)
            {
                xmlOut.WriteStartElement("PictureState");
                XmlHelper.AddElement(xmlOut, "min", min);
                XmlHelper.AddElement(xmlOut, "max", max);
                XmlHelper.AddElement(xmlOut, "mode", (int)mode);
                XmlHelper.AddElement(xmlOut, "path", path);
                XmlHelper.AddElement(xmlOut, "image", image);
                xmlOut.WriteEndElement();
            }
            /// <summary>
            /// Image source order: the file at path, then the image stored in the XML, then the
            /// built-in default image when neither yields one.
            /// </summary>
            public static PictureState LoadFromXml(XmlNode xmlIn)
            {
                PictureState state = new PictureState();
                state.min = (float)XmlHelper.LoadElementDouble(xmlIn, "min", state.min);
                state.max = (float)XmlHelper.LoadElementDouble(xmlIn, "max", state.max);
                state.mode = (SizeMode)XmlHelper.LoadElementInt(xmlIn, "mode", (int)state.mode);

                state.path = XmlHelper.LoadElementString(xmlIn, "path", "");
                try
                {
                    state.image = Image.FromFile(state.path);
                }
                catch
                {
                    state.image = XmlHelper.LoadElementImage(xmlIn, "image", null);
                }

                if (state.image == null)
                {
                    state.image = Resources.imgDefault;
                }

                return state;
            }

            /// <summary>
            /// True only when both bounds are finite numbers, which excludes the no-channel and
            /// default states.
            /// </summary>
            public bool IsUserState
            {
                get { return !(float.IsNaN(min) || float.IsNaN(max) || float.IsInfinity(min) || float.IsInfinity(max)); }
            }

            public override string ToString()
            {
                string result;
                if (float.IsNaN(min) || float.IsNaN(max))
                {
                    result = Resources.NoChannel;
                }
                else if (float.IsInfinity(min) || float.IsInfinity(max))
                {
                    result = Resources.Default;
                }
                else
                {
                    // Bounds are formatted with the current culture, for example [0, 10];
                    // fractional bounds use that culture's decimal separator.
                    result = "[" + min + ", " + max + "]";
                }
                return result;
            }

            /// <summary>
            /// Orders by min, then by max: [0, 5] sorts before [0, 10], and [1, 2] after both.
            /// </summary>
            public int CompareTo(PictureState other)
            {
                int result;
                if (min == other.min)
                {
                    if (max == other.max)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = (max < other.max) ? -1 : 1;
                    }
                }
                else
                {
                    result = (min < other.min) ? -1 : 1;
                }

                return result;
            }
        }    // PictureState

        /// <summary>
        /// Replaced as a whole by OnApplyProperties; the display always reads states through this
        /// field.
        /// </summary>
        Settings settings;

        // For tooltip
        ToolTip tooltip;

        /// <summary>
        /// Channel reference obtained from the data provider; while it is null the no-channel image
        /// is shown.
        /// </summary>
        IChannelInfo info;
        /// <summary>
        /// Last accepted channel sample; NaN until a valid sample arrives.
        /// </summary>
        float value = float.NaN;
        private PrintPictureBox picture;

        IViewHost host;
        /// <summary>
        /// Set by picture_DragEnter and read by picture_DragOver during the same drag.
        /// </summary>
        bool allowDrop;
        /// <summary>
        /// Channel ids offered by the current drag; only the first is used.
        /// </summary>
        string[] dropIds;
        /// <summary>
        /// Kept so the previous menu can be disposed when a new one opens or when the view is
        /// disposed.
        /// </summary>
        ContextMenuStrip contextStrip;

        string name = Resources.NStatePicture;

        bool locked;
        bool hidden;
        bool realTime = true;


        /// <summary>
        /// Builds the controls, loads settings from the profile, wires mouse and drag handlers,
        /// then applies the settings so a picture shows at once.
        /// </summary>
        public NStatePicture(IViewHost host)
        {
            this.host = host;

            value = float.NaN;
            this.tooltip = new ToolTip();
            this.settings = new Settings();
            this.picture = new PrintPictureBox();
            
            // Owner drawing lets toolTip_Draw add an error icon for invalid channels.
            this.tooltip.OwnerDraw = true;
            this.tooltip.Draw += new DrawToolTipEventHandler(this.toolTip_Draw);

            picture.MouseUp += new MouseEventHandler(this.picture_MouseUp);
            picture.MouseMove += new MouseEventHandler(this.picture_MouseMove);
            picture.MouseLeave += new EventHandler(this.picture_MouseLeave);

            picture.DragEnter += new DragEventHandler(this.picture_DragEnter);
            picture.DragDrop += new DragEventHandler(this.picture_DragDrop);
            picture.DragOver += new DragEventHandler(this.picture_DragOver);

            this.ApplySettings();
        }

        /// <summary>
        /// Any value other than Center or Fit, including an out-of-range integer read back from
        /// storage, is treated as Stretch.
        /// </summary>
        private void SetPictureSizeMode(SizeMode mode)
        {
            if (mode == SizeMode.Center)
            { // Center
                picture.SizeMode = PictureBoxSizeMode.CenterImage;
            }
            else if (mode == SizeMode.Fit)
            { // Fit
                picture.SizeMode = PictureBoxSizeMode.Zoom;
            }
            else
            { // Stretch
                picture.SizeMode = PictureBoxSizeMode.StretchImage;
            }
        }

        /// <summary>
        /// Chooses the image for the current channel and value. Image is assigned before the size
        /// mode because the CenterImage setter reads the image size.
        /// </summary>
        private void UpdatePicture()
        {
            if (info == null)
            {
                picture.Image = settings.noState.image;
                SetPictureSizeMode(settings.noState.mode);
                return;
            }

            // Stays true while no user state has matched; a NaN value fails every comparison and
            // so always ends at the default state. Example: states [0, 10] then [5, 20] with value
            // 7 select the first.
            bool match = true;
            foreach (PictureState state in settings.states)
            {
                if (state.min <= value && value <= state.max)
                {
                    // Match found
                    picture.Image = state.image;
                    SetPictureSizeMode(state.mode);
                    match = false;
                    break;
                }
            }

            if (match)
            {   // Not match found: show default picture
                picture.Image = settings.defState.image;
                SetPictureSizeMode(settings.defState.mode);
            }
        }

        /// <summary>
        /// Setting NaN or the current value does nothing, so a missing sample keeps the last
        /// picture and a repeated sample causes no redraw.
        /// </summary>
        public float Value
        {
            get { return value; }
            set
            {
                if (!float.IsNaN(value) && this.value != value)
                {
                    this.value = value;
                    UpdatePicture();
                }
            }
        }


        /// <summary>
        /// Write-only. A different id releases the reference held for the old channel before
        /// requesting one for the new id; the same id with a reference already held changes
        /// nothing.
        /// </summary>
        public string ChannelId
        {
            set
            {
                if (info != null && info.Id != value)
                {
                    host.DataProvider.RemoveReferences(new string[] { info.Id });
                    info = null;
                }

                if (info == null)
                {
                    // A single id is requested, so the first returned entry is its reference.
                    info = host.DataProvider.AddReferences(new string[] { value })[0];
                }
            }
        }

        /// <summary>
        /// Pushes settings into the display in order: background colour, channel reference, then
        /// the picture for that channel.
        /// </summary>
        private void ApplySettings()
        {
            picture.BackColor = settings.back;
            ChannelId = settings.channelId;
            UpdatePicture();
        }

        /// <summary>
        /// Disposes the last context menu and goes through ChannelId so the reference held for the
        /// current channel is released.
        /// </summary>
        public void Dispose()
        {
            if (contextStrip != null)
                contextStrip.Dispose();
            ChannelId = "";
        }

        /// <summary>
        /// Decides once per drag whether the payload can be dropped: a ChannelDragObject supplies
        /// its ids, otherwise the host extracts one id from the data. Only the first id's type is
        /// checked.
        /// </summary>
        private void picture_DragEnter(object sender, DragEventArgs e)
        {
            allowDrop = false;
            if (e.Data.GetDataPresent(typeof(ChannelDragObject)))
            {
                ChannelDragObject channels = (ChannelDragObject)e.Data.GetData(typeof(ChannelDragObject));
                dropIds = channels.Ids;
            }
            else
            {
                string id = host.GetChannelIdFromClipboard(e.Data);
                // allowDrop stays false, so DragOver refuses the drop.
                if (string.IsNullOrEmpty(id))
                    return;
                dropIds = new string[] { id };
            }
            IChannelIdParser parser = PlrViewPlugin.GetChannelIdParser();
            if (parser != null)
            {
                // With a parser, only numeric and boolean channels are accepted.
                allowDrop = (parser.GetChannelType(dropIds[0]) == ChannelType.Numeric ||
                             parser.GetChannelType(dropIds[0]) == ChannelType.Bool);
            }
            else
            {
                // Without a parser, any id that does not start with an opening brace is accepted.
                allowDrop = !dropIds[0].StartsWith("{");
            }
        }

        private void picture_DragOver(object sender, DragEventArgs e)
        {
            if (allowDrop)
            {
                e.Effect = e.AllowedEffect;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Windows Forms raises DragDrop only when DragOver left an effect other than None, so
        /// allowDrop is enforced there. A locked view reports missing rights instead of changing
        /// the channel.
        /// </summary>
        private void picture_DragDrop(object sender, DragEventArgs e)
        {
            if (locked)
            {
                MessageBox.Show(picture, Resources.NoRights, Resources.ViewLocked);
            }
            else if (!(dropIds == null || dropIds.Length == 0))
            {
                // Also stored in settings, so the choice is saved with the view and reapplied by
                // OnChannelsUpdated.
                this.settings.channelId = dropIds[0];
                ChannelId = dropIds[0];
            }
        }

        /// <summary>
        /// For an invalid channel the text is drawn with a left margin equal to the vertical slack,
        /// and the error icon goes at the right edge, 2 pixels in and vertically centred; otherwise
        /// standard text drawing is used.
        /// </summary>
        private void toolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawBorder();

            if (info != null && !info.Valid)
            {
                e.Graphics.DrawString(e.ToolTipText, e.Font, SystemBrushes.ControlText,
                                      (e.Bounds.Height - e.Font.Height) / 2, 2);

                e.Graphics.DrawImage(Resources.error,
                    e.Bounds.Width - Resources.error.Width - 2, (e.Bounds.Height - Resources.error.Height) / 2);
            }
            else
            {
                e.DrawText();
            }

        }

        /// <summary>
        /// Tooltip text: empty without a channel, id and channel name for a valid channel (the id
        /// alone when no channel object exists), and the id for an invalid one.
        /// </summary>
        private void picture_MouseMove(object sender, MouseEventArgs e)
        {
            string toolTip;
            if (info == null)
            {
                toolTip = "";
            }
            else if (info.Valid)
            {
                toolTip = (info.Channel != null) ? (info.Id + " " + info.Channel.Name) : info.Id;
            }
            else
            {
                // The trailing spaces widen the tooltip, leaving room at its right for the error
                // icon drawn by toolTip_Draw.
                toolTip = info.Id + "    ";
            }

            tooltip.SetToolTip(picture, toolTip);
        }

        private void picture_MouseLeave(object sender, EventArgs e)
        {
            tooltip.SetToolTip(picture, "");
        }

        /// <summary>
        /// A right click rebuilds the menu each time: a remove item and separator at the top only
        /// when a channel is set, then Properties. The whole menu is disabled while the view is
        /// locked.
        /// </summary>
        private void picture_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (contextStrip != null)
                    contextStrip.Dispose();
                ContextMenuStrip strip = contextStrip = new ContextMenuStrip();
                ToolStripMenuItem menuItem;

                if (info != null)
                {
                    menuItem = new ToolStripMenuItem(Resources.RemoveChannel, Resources.Delete,
                        new EventHandler(OnRemoveChannel));
                    strip.Items.Insert(0, new ToolStripSeparator());
                    strip.Items.Insert(0, menuItem);
                }

                menuItem = new ToolStripMenuItem(Resources.Properties + "...", Resources.ShowProperties,
                    new EventHandler(OnShowProperties));
                strip.Items.Add(menuItem);
                strip.Enabled = !locked;
                strip.Show(picture, new System.Drawing.Point(e.X, e.Y));
            }
        }

        protected void OnShowProperties(object sender, EventArgs e)
        {
            ShowProperties(picture.FindForm());
        }

        /// <summary>
        /// Clears the channel in both the live reference and the settings, then refreshes the
        /// picture.
        /// </summary>
        protected void OnRemoveChannel(object sender, EventArgs e)
        {
            ChannelId = "";
            settings.channelId = "";
            UpdatePicture();
        }


        public Control MainControl
        {
            get { return picture; }
        }

        public string ViewType
        {
            get { return PluginViewType; }
        }
        public string ViewName
        {
            get { return name; }
            set { name = value; }
        }
        public bool Locked
        {
            get { return locked; }
            set { locked = value; }
        }
        public bool Hidden
        {
            get { return hidden; }
            set { hidden = value; }
        }
        public bool Realtime
        {
            get { return realTime; }
            set { realTime = value; }
        }

        /// <summary>
        /// Derived from the millisecond setting; the fallback 200 becomes 0.2 seconds.
        /// </summary>
        public TimeSpan UpdateTime
        {
            get { return TimeSpan.FromMilliseconds(settings.updateTime); }
        }

        /// <summary>
        /// Samples the channel at timeRef shifted by the data's own timebase, only while real-time
        /// updates are on; Value then drops NaN and unchanged samples.
        /// </summary>
        public void AdvanceTime(long timeRef, bool bTimeResync)
        {
            if (info != null && info.Data != null && realTime)
            {
                Value = info.Data.GetValue(timeRef - info.Data.Timebase);
            }
        }

        /// <summary>
        /// Pauses sampling while a time drag is in progress; HandleEndDrag turns it back on
        /// whatever Realtime held before.
        /// </summary>
        public void HandleBeginDrag()
        {
            realTime = false;
        }

        public void HandleEndDrag()
        {
            realTime = true;
        }

        public event EventHandler BeginDrag;

        public event EventHandler EndDrag;

        /// <summary>
        /// Reapplies the stored channel id; when a reference for that id is already held, nothing
        /// changes.
        /// </summary>
        public void OnChannelsUpdated()
        {
            ChannelId = settings.channelId;
        }

        /// <summary>
        /// Wraps the settings and then the print settings in one element named by PluginViewType;
        /// LoadFromXml reads both back from that element.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement(PluginViewType);

            this.settings.SaveToXml(xmlOut);

            this.picture.PrintSettings.SaveToXml(xmlOut);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Expects the node that contains the PluginViewType element, selects that child, loads
        /// both settings objects from it, then applies them to the display.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            xmlIn = xmlIn[PluginViewType];

            this.settings.LoadFromXml(xmlIn);

            this.picture.PrintSettings.LoadFromXml(xmlIn);

            ApplySettings();
        }

        /// <summary>
        /// Replaces rather than adds, since the view tracks a single channel.
        /// </summary>
        public void AddChannel(string id)
        {
            settings.channelId = id;
            ChannelId = id;
        }

        /// <summary>
        /// Adds at most one id, the one currently referenced.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            if (info != null)
            {
                channels.Add(info.Id);
            }
        }
        /// <summary>
        /// Opens the modal properties dialog with a control editing the current settings plus a
        /// print-properties child node; each Save event while it is open replaces settings with the
        /// control's result. propControl is cleared afterwards, so OnApplyProperties relies on
        /// running only during the dialog.
        /// </summary>
        public void ShowProperties(IWin32Window parent)
        {
            GenericViewProperties vp = new GenericViewProperties();
            propControl = new NStatePictureControl(settings, false, host);
            IViewPreferencesNode viewRootNode = vp.AddNode(name, Resources.npic_small, propControl, null);
            viewRootNode.Nodes.Add(new PrintPropertiesNode(picture.PrintSettings));

            vp.Save += new EventHandler(this.OnApplyProperties);
            ViewPropertiesForm form = new ViewPropertiesForm(vp);
            form.ShowDialog(parent);
            form.Dispose();
            // A new delegate for the same instance and method compares equal, so this removes the
            // handler added above.
            vp.Save -= new EventHandler(this.OnApplyProperties);

            this.propControl = null;
        }

        private void OnApplyProperties(object sender, EventArgs e)
        {
            settings = propControl.NewSettings;
            ApplySettings();
        }

        private NStatePictureControl propControl;


        /// <summary>
        /// Builds a properties node that creates the control from its type and an argument list
        /// holding a Settings freshly loaded from the profile.
        /// </summary>
        public static IViewPreferencesNode CreatePreferencesNode(IViewHost host)
        {
            return new DynamicViewPropertiesNode(Resources.NStatePicture, Resources.npic_small, typeof(NStatePictureControl), new object[] { new Settings(), true, host });
        }
    }
}
