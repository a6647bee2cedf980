/*
 * Draws a bordered, colored label whose look is chosen by matching one signal's current value
 * against a list of value ranges, with two extra looks for "no signal linked" and "no match or no
 * data". NStateLabelSettings holds the range states and the two extra states, and reads and writes
 * them to the profile and to layout XML. StateLabelInfo carries one look and owns a border pen
 * that is built lazily. The host drives the view through AdvanceTime, which picks a state with
 * GetState, takes the text from the state or from a referenced text channel, and repaints only on
 * change. After any settings change, ApplySettings re-references the signal and text channels with
 * the host's data provider and recomputes what is painted.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Collections.Generic;
using qualelia.View.Utility;
using qualelia.Client.Data;
using qualelia.Client.View.Plr.Properties;

namespace qualelia.Client.View.Plr.ViewObjects
{
    /// <summary>
    /// Kept out of the designer toolbox; instances are built with an IViewHost, whose DataProvider
    /// hands out and releases every channel reference this view holds.
    /// </summary>
    [ToolboxItem(false)]
    internal class NStateLabel : Control, IView, IDisposable, IViewWithProperties, IPrintable
    {
        /// <summary>
        /// Key returned by ViewType and used as the name of the XML element that wraps this view's
        /// saved settings.
        /// </summary>
        public const string PluginViewType = "NStateLabel";

        /// <summary>
        /// Holds the range states plus the default and no-signal states; the constructor reads the
        /// profile, so each new view starts from the stored preferences until LoadFromXml replaces
        /// them.
        /// </summary>
        public class NStateLabelSettings
        {
            /// <summary>
            /// Profile section for every preference key below; keys carry the state index as a
            /// suffix, or _def and _none for the two extra states.
            /// </summary>
            private const string SECTION = "Preferences\\NStateLabel";
            /// <summary>
            /// An empty id means no signal is linked; it is written to layout XML as channelID but
            /// is not part of the profile keys.
            /// </summary>
            private string signalID = "";
            public string SignalID
            {
                get { return signalID; }
                set { signalID = value; }
            }

            /// <summary>
            /// Refresh period in milliseconds, exposed by the view as a TimeSpan through
            /// UpdateTime.
            /// </summary>
            private int updateTime;
            public int UpdateTime
            {
                get { return updateTime; }
                set
                {
                    updateTime = value;
                }
            }

            private Font font;
            public Font Font
            {
                get { return font; }
                set { font = value; }
            }

            /// <summary>
            /// Number of range states that are saved: both save methods index States from 0 to
            /// stateCount - 1, so StateCount must not be larger than States.Count or the list
            /// indexer throws.
            /// </summary>
            int stateCount;

            /// <summary>
            /// Shown when the signal is invalid or has no data, or when its value fits no range; it
            /// is loaded with Min and Max of -1, and GetState never tests its range.
            /// </summary>
            private StateLabelInfo defaultState;
            /// <summary>
            /// Shown while no signal is linked; LoadFromXml does not read it, so it keeps the
            /// values taken from the profile.
            /// </summary>
            private StateLabelInfo noState;

            public StateLabelInfo DefaultState
            {
                get { return defaultState; }
                set { defaultState = value; }
            }
            public StateLabelInfo NoState
            {
                get { return noState; }
                set { noState = value; }
            }

            /// <summary>
            /// Range states in match order: GetState returns the first whose closed range [Min,
            /// Max] holds the value, so an earlier entry wins where ranges overlap.
            /// </summary>
            List<StateLabelInfo> stateLabelInfos;
            public List<StateLabelInfo> States
            {
                get
                {
                    return stateLabelInfos;
                }
                set
                {
                    stateLabelInfos = value;
                }
            }

            public int StateCount
            {
                get
                {
                    return stateCount;
                }
                set
                {
                    stateCount = value;
                }
            }

            ContentAlignment textAlign;
            public ContentAlignment TextAlign
            {
                get
                {
                    return textAlign;
                }
                set
                {
                    textAlign = value;
                }
            }

            /// <summary>
            /// Returns independent copies with the no-signal state at index 0, the default state at
            /// index 1 and States[i] at index i + 2; with two range states the result holds four
            /// entries.
            /// </summary>
            public List<StateLabelInfo> CloneStates()
            {
                List<StateLabelInfo> clone = new List<StateLabelInfo>(stateLabelInfos.Count + 2);
                clone.Add(new StateLabelInfo(noState));
                clone.Add(new StateLabelInfo(defaultState));
                stateLabelInfos.ForEach(delegate(StateLabelInfo s) { clone.Add(new StateLabelInfo(s)); });
                return clone;
            }

            /// <summary>
            /// Reading the profile here gives every new settings object the last stored preferences
            /// without a separate call.
            /// </summary>
            public NStateLabelSettings()
            {
                LoadFromRegistry();
            }

            FontConverter fontConverter = new FontConverter();
            /// <summary>
            /// Rebuilds all states from the profile, with built-in fallbacks for missing keys: two
            /// states, 250 ms, and range state i defaulting to Min = Max = i, so state 0 matches
            /// the value 0 and state 1 the value 1.
            /// </summary>
            public void LoadFromRegistry()
            {
                Profiler profiler = PlrViewPlugin.Profiler;

                stateCount = profiler.ReadProfileInt(SECTION, "stateCount", 2);
                updateTime = profiler.ReadProfileInt(SECTION, "updateTime", 250);

                // A new list is created rather than the old one cleared, so a list handed out
                // earlier through States is not changed.
                stateLabelInfos = new List<StateLabelInfo>(stateCount);

                for (int i = 0; i < stateCount; i++)
                {
                    // Range states from the profile are always created as fixed text (type 0); the
                    // default text is Resources.Value, then " = ", then the index.
                    stateLabelInfos.Add(new StateLabelInfo
                        (
                            (float)profiler.ReadProfileDouble(SECTION, "min_" + i, i),
                            (float)profiler.ReadProfileDouble(SECTION, "max_" + i, i),
                            profiler.ReadProfileColor(SECTION, "fColor_" + i, Color.Black),
                            profiler.ReadProfileColor(SECTION, "bColor_" + i, Color.Green),
                            profiler.ReadProfileColor(SECTION, "borColor_" + i, Color.Black),
                            0, //older settings have no type. i just assume that they always had string value
                            profiler.ReadProfileString(SECTION, "text_" + i, Resources.Value + " = " + i)
                        ));
                }

                // The -1 bounds are never used for matching; GetState reaches this state through
                // its fallbacks, not through a range.
                defaultState = new StateLabelInfo(
                    -1,
                    -1,
                    profiler.ReadProfileColor(SECTION, "fColor_def", Color.White),
                    profiler.ReadProfileColor(SECTION, "bColor_def", Color.Black),
                    profiler.ReadProfileColor(SECTION, "borColor_def", Color.White),
                    profiler.ReadProfileInt(SECTION, "type_def", 0),
                    profiler.ReadProfileString(SECTION, "text_def", Resources.Default)
                    );
                // The no-signal state is likewise fixed text with unused -1 bounds.
                noState = new StateLabelInfo(
                    -1,
                    -1,
                    profiler.ReadProfileColor(SECTION, "fColor_none", Color.Black),
                    profiler.ReadProfileColor(SECTION, "bColor_none", Color.DarkGray),
                    profiler.ReadProfileColor(SECTION, "borColor_none", Color.Black),
                    0,
                    profiler.ReadProfileString(SECTION, "text_none", Resources.NoChannel)
                    );

                // Missing keys give Arial 8 and MiddleCenter; the alignment is stored as the
                // enum's integer value.
                font = profiler.ReadProfileFont(SECTION, "font", new Font("arial", 8));
                textAlign = (ContentAlignment)profiler.ReadProfileInt(SECTION, "textAlign", (int)ContentAlignment.MiddleCenter);
            }

            /// <summary>
            /// Writes the keys that LoadFromRegistry reads back, so views created later start from
            /// these values.
            /// </summary>
            public void SaveToRegistry()
            {
                Profiler profiler = PlrViewPlugin.Profiler;

                profiler.WriteProfileInt(SECTION, "stateCount", stateCount);
                profiler.WriteProfileInt(SECTION, "updateTime", updateTime);

                for (int i = 0; i < stateCount; i++)
                {
                    StateLabelInfo sli = stateLabelInfos[i];
                    profiler.WriteProfileDouble(SECTION, "min_" + i, sli.Min);
                    profiler.WriteProfileDouble(SECTION, "max_" + i, sli.Max);
                    profiler.WriteProfileColor(SECTION, "fColor_" + i, sli.Foreground);
                    profiler.WriteProfileColor(SECTION, "bColor_" + i, sli.Background);
                    profiler.WriteProfileColor(SECTION, "borColor_" + i, sli.Border);
                    profiler.WriteProfileString(SECTION, "text_" + i, sli.Source);
                }

                profiler.WriteProfileColor(SECTION, "fColor_def", defaultState.Foreground);
                profiler.WriteProfileColor(SECTION, "bColor_def", defaultState.Background);
                profiler.WriteProfileColor(SECTION, "borColor_def", defaultState.Border);
                profiler.WriteProfileString(SECTION, "text_def", defaultState.Source);
                profiler.WriteProfileInt(SECTION, "type_def", defaultState.Type);

                profiler.WriteProfileColor(SECTION, "fColor_none", noState.Foreground);
                profiler.WriteProfileColor(SECTION, "bColor_none", noState.Background);
                profiler.WriteProfileColor(SECTION, "borColor_none", noState.Border);
                profiler.WriteProfileString(SECTION, "text_none", noState.Source);

                profiler.WriteProfileFont(SECTION, "font", font);
                profiler.WriteProfileInt(SECTION, "textAlign", (int)textAlign);
            }

            /// <summary>
            /// Reads the view's child element of xmlIn, then resets the painted state and calls
            /// ApplySettings, which references the loaded signal and text channels with the host.
            /// Font and alignment fall back to the values already held, so a layout without them
            /// keeps the profile preferences.
            /// </summary>
            public void LoadFromXml(System.Xml.XmlNode xmlIn, NStateLabel view)
            {
                System.Xml.XmlNode nStateNode = xmlIn[PluginViewType];
                // Each value is read from the view's element by key name with the given default
                // when it is absent.
                updateTime = XmlHelper.LoadElementInt(nStateNode, "updateTime", 250);

                stateCount = XmlHelper.LoadElementInt(nStateNode, "stateCount", 2);
                stateLabelInfos = new List<StateLabelInfo>(stateCount);
                for (int i = 0; i < stateCount; i++)
                {
                    // A state_i element is read as an integer and copied into both bounds, so
                    // state_2 holding 5 matches only the value 5; without it, min_i and max_i are
                    // read as doubles, each defaulting to i.
                    float min, max;
                    //support for old settings.. were one state == one value
                    if (nStateNode["state_" + i] != null)
                    {
                        min = max = XmlHelper.LoadElementInt(nStateNode, "state_" + i, i);
                    }
                    else
                    {
                        min = (float)XmlHelper.LoadElementDouble(nStateNode, "min_" + i, i);
                        max = (float)XmlHelper.LoadElementDouble(nStateNode, "max_" + i, i);
                    }
                    // A missing type_i gives type 0, so text_i is shown as fixed text.
                    stateLabelInfos.Add(new StateLabelInfo(
                        min,
                        max,
                        XmlHelper.LoadElementColor(nStateNode, "fColor_" + i, Color.Black),
                        XmlHelper.LoadElementColor(nStateNode, "bColor_" + i, Color.Green),
                        XmlHelper.LoadElementColor(nStateNode, "borColor_" + i, Color.Black),
                        XmlHelper.LoadElementInt(nStateNode, "type_" + i, 0), //0 == older settings that where hardcoded values.
                        XmlHelper.LoadElementString(nStateNode, "text_" + i, Resources.Value + " = " + i))
                    );
                }
                //ignore older colors stored by their argb value in this node.
                defaultState = new StateLabelInfo(
                    -1,
                    -1,
                    XmlHelper.LoadElementColor(nStateNode, "fColor_def", Color.White),
                    XmlHelper.LoadElementColor(nStateNode, "bColor_def", Color.Black),
                    XmlHelper.LoadElementColor(nStateNode, "borColor_def", Color.White),
                    XmlHelper.LoadElementInt(nStateNode, "type_def", 0),
                    XmlHelper.LoadElementString(nStateNode, "text_def", Resources.Default)
                    );
                // An empty channelID leaves no signal linked once ApplySettings passes it on to
                // SetStateChannelInfo.
                signalID = XmlHelper.LoadElementString(nStateNode, "channelID", "");


                font = XmlHelper.LoadElementFont(nStateNode, "font", font);
                textAlign = (ContentAlignment)XmlHelper.LoadElementInt(nStateNode, "textAlign", (int)textAlign);

                // ApplySettings right below overwrites both fields with the state and text for the
                // latest available sample.
                view.paintStateLabel = noState;
                view.paintText = noState.Source;
                view.ApplySettings();
            }

            /// <summary>
            /// Writes one element named PluginViewType holding stateCount, updateTime, the signal
            /// id, every range state, the default state, font and alignment. Colors are eight hex
            /// digits of their ARGB value, e.g. opaque red becomes FFFF0000. Bounds are always
            /// written as min_i and max_i, so LoadFromXml never takes the state_i branch for
            /// layouts saved here.
            /// </summary>
            public void SaveToXml(System.Xml.XmlTextWriter xmlOut, NStateLabel view)
            {
                xmlOut.WriteStartElement(PluginViewType);
                xmlOut.WriteElementString("stateCount", stateCount.ToString());
                xmlOut.WriteElementString("updateTime", updateTime.ToString());
                xmlOut.WriteElementString("channelID", signalID);

                for (int i = 0; i < stateCount; i++)
                {
                    StateLabelInfo sli = stateLabelInfos[i];
                    qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "min_" + i, (double)sli.Min);
                    qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "max_" + i, (double)sli.Max);
                    xmlOut.WriteElementString("fColor_" + i, sli.Foreground.ToArgb().ToString("X8"));
                    xmlOut.WriteElementString("bColor_" + i, sli.Background.ToArgb().ToString("X8"));
                    xmlOut.WriteElementString("borColor_" + i, sli.Border.ToArgb().ToString("X8"));
                    xmlOut.WriteElementString("type_" + i, sli.Type.ToString());
                    xmlOut.WriteElementString("text_" + i, sli.Source);
                }

                xmlOut.WriteElementString("fColor_def", defaultState.Foreground.ToArgb().ToString("X8"));
                xmlOut.WriteElementString("bColor_def", defaultState.Background.ToArgb().ToString("X8"));
                xmlOut.WriteElementString("borColor_def", defaultState.Border.ToArgb().ToString("X8"));
                xmlOut.WriteElementString("type_def", defaultState.Type.ToString());
                xmlOut.WriteElementString("text_def", defaultState.Source);

                qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "font", font);
                qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "textAlign", (int)textAlign);
                xmlOut.WriteEndElement();
            }

        }

        /// <summary>
        /// One look of the label: value range, three colors, a type, a text or text channel id, and
        /// a border pen that this object owns and releases in Dispose.
        /// </summary>
        internal class StateLabelInfo : IDisposable
        {
            /// <summary>
            /// Shorthand for a fixed-text state (type 0) whose text is Resources.Value.
            /// </summary>
            public StateLabelInfo(float min, float max, Color foreColor, Color backColor, Color borderColor)
                : this(min, max, foreColor, backColor, borderColor, 0, Resources.Value)
            {
            }


            /// <summary>
            /// Copies values only; the copy builds its own pen on first use, so disposing either
            /// object leaves the other's pen usable.
            /// </summary>
            public StateLabelInfo(StateLabelInfo s)
                : this(s.min, s.max, s.foreground, s.background, s.border, s.type, s.source)
            {
            }

            private Color foreground;
            private Color background;
            private Color border;

            /// <summary>
            /// Created lazily by BorderPen or by CopyFrom, replaced by the Border setter, and
            /// disposed by Dispose.
            /// </summary>
            private Pen borderPen;

            private string source;

            private int type;

            /// <summary>
            /// No pen is made here; BorderPen creates it the first time the state is painted.
            /// </summary>
            public StateLabelInfo(float min, float max, Color foreground, Color background, Color border, int type, string source)
            {
                this.min = min;
                this.max = max;
                this.foreground = foreground;
                this.background = background;
                this.border = border;
                this.type = type;
                this.source = source;
            }

            /// <summary>
            /// Overwrites all values in place, so every reference to this object, such as a mapping
            /// key or the painted state, keeps pointing at the same instance. The pen is created
            /// when missing, otherwise recolored, so it matches the copied border color.
            /// </summary>
            public void CopyFrom(StateLabelInfo s)
            {
                this.min = s.min;
                this.max = s.max;
                this.source = s.source;
                this.foreground = s.foreground;
                this.background = s.background;
                this.border = s.border;
                this.type = s.type;
                if (borderPen == null)
                    borderPen = new Pen(s.border);
                else
                    borderPen.Color = border;
            }



            float min;
            /// <summary>
            /// value from which on this state becomes valid
            /// </summary>
            public float Min
            {
                get { return min; }
                set { min = value; }
            }
            float max;
            /// <summary>
            /// value until which this state is valid
            /// </summary>
            public float Max
            {
                get { return max; }
                set { max = value; }
            }
            /// <summary>
            /// Background color for this state
            /// </summary>
            public Color Background
            {
                get { return background; }
                set { background = value; }
            }
            /// <summary>
            /// Text color for this state
            /// </summary>
            public Color Foreground
            {
                get { return foreground; }
                set { foreground = value; }
            }
            /// <summary>
            /// Border color for this state
            /// </summary>
            public Color Border
            {
                get { return border; }
                set
                {
                    // Every assignment disposes the old pen and creates a new one, so a Pen taken
                    // earlier from BorderPen must not be used after the border changes.
                    border = value;
                    if (borderPen != null)
                        borderPen.Dispose();
                    borderPen = new Pen(border);
                }
            }
            /// <summary>
            /// Text of this state, or the ID of the text channel supplying it
            /// </summary>
            public string Source
            {
                get { return source; }
                set { source = value; }
            }
            /// <summary>
            /// Display name of the source, as given by the channel ID parser if there is one.
            /// </summary>
            public string SourceName
            {
                get
                {
                    // With a parser, the getter returns the parser's display name for Source; the
                    // setter stores the value unchanged into Source, so reading back can give a
                    // different string than was set.
                    IChannelIdParser parser = PlrViewPlugin.GetChannelIdParser();
                    if (parser == null)
                        return source;
                    else
                        return parser.GetDisplayName(source);
                }
                set { source = value; }
            }
            /// <summary>
            /// 0 = fixed text, 1 = text channel ID
            /// </summary>
            public int Type
            {
                get { return type; }
                set { type = value; }
            }
            /// <summary>
            /// Pen to draw border with
            /// </summary>
            public Pen BorderPen
            {
                // Built on demand from the current border color and reused until Border is set or
                // Dispose runs.
                get
                {
                    if (borderPen == null)
                        borderPen = new Pen(border);
                    return borderPen;
                }
            }

            /// <summary>
            /// Disposes any resources
            /// </summary>
            public void Dispose()
            {
                // Clearing the field after disposing lets BorderPen build a fresh pen if the state
                // is painted again.
                if (borderPen != null)
                {
                    borderPen.Dispose();
                    borderPen = null;
                }
            }
        }

        /// <summary>
        /// Passed to the properties control by ShowProperties; OnApplyProperties then calls
        /// ApplySettings to pick up its values.
        /// </summary>
        NStateLabelSettings settings;

        /// <summary>
        /// Flags for TextRenderer in OnPaint; UpdateTextAlignment derives them from
        /// settings.TextAlign, and they start as middle center.
        /// </summary>
        TextFormatFlags textFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

        /// <summary>
        /// Referenced signal whose value selects the state; null when no signal is linked.
        /// </summary>
        IChannelInfo stateChannelInfo;
        /// <summary>
        /// Text channel of the default state when its type is 1; ApplySettings queues the old
        /// reference for release before looking it up again.
        /// </summary>
        ITextChannelInfo defaultTextChannelInfo;
        /// <summary>
        /// Text channels referenced by the states
        /// </summary>
        Dictionary<StateLabelInfo, ITextChannelInfo> stateToTechnoMapping;

        /// <summary>
        /// Last painted state and text: AdvanceTime repaints only when either differs, and OnPaint
        /// and Print compare the state by reference with the default and no-signal states.
        /// </summary>
        private StateLabelInfo paintStateLabel;
        private string paintText;
        private IViewHost host;

        private ToolTip toolTip = new ToolTip();
        private ContextMenuStrip menu = new ContextMenuStrip();

        private string name = Resources.NStateLabel;
        private bool bLocked = false;
        private bool bHidden = false;

        /// <summary>
        /// With realTime false or paused true, AdvanceTime ignores all time updates.
        /// </summary>
        private bool realTime = true;
        private bool paused = false;


        public NStateLabel(IViewHost host)
        {
            this.host = host;
            AllowDrop = true;
            // User painting with double buffering and a full repaint on every resize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            // Owner drawing lets toolTip_Draw add an error image when the signal is invalid.
            toolTip.OwnerDraw = true;
            toolTip.Draw += new DrawToolTipEventHandler(toolTip_Draw);

            stateToTechnoMapping = new Dictionary<StateLabelInfo, ITextChannelInfo>();

            settings = new NStateLabelSettings();

            UpdateTextAlignment();

            // The view starts in the no-signal look and references no channel until ApplySettings
            // runs or a channel is dropped.
            paintStateLabel = settings.NoState;
            paintText = settings.NoState.Source;
        }

        #region IView Members

        public Control MainControl
        {
            get { return this; }
        }

        public string ViewType
        {
            get { return NStateLabel.PluginViewType; }
        }

        public string ViewName
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Locked views cannot be altered
        /// </summary>
        public bool Locked
        {
            get { return bLocked; }
            set { bLocked = value; }
        }

        public bool Hidden
        {
            get { return bHidden; }
            set { bHidden = value; }
        }

        public bool Realtime
        {
            get { return realTime; }
            set { realTime = value; }
        }

        public TimeSpan UpdateTime
        {
            get { return TimeSpan.FromMilliseconds(settings.UpdateTime); }
        }

        /// <summary>
        /// Returns NoState when no signal is linked, DefaultState for an invalid signal or one
        /// without data, otherwise the first matching range state, falling back to DefaultState. A
        /// timeRef of long.MaxValue, as ApplySettings passes, becomes the end of the available time
        /// range. The value is read at timeRef minus the channel's Timebase, e.g. timeRef 1000 with
        /// Timebase 200 reads the sample at 800.
        /// </summary>
        StateLabelInfo GetState(long timeRef)
        {
            //
            //handle special cases where default/nosignal is to be shown before trying to get values:
            if (stateChannelInfo == null)
            {
                //no channel defined
                return settings.NoState;
            }
            else if (!stateChannelInfo.Valid || stateChannelInfo.Data == null)
            {
                return settings.DefaultState;
            }
            //seems drawing at moment outside range is requested... just map it to last time stamp
            if( timeRef == long.MaxValue)
                timeRef = stateChannelInfo.Data.AvailableTimeRange.End; 

            //
            //get raw value (timestamp corrected) and determine state:
            float val = stateChannelInfo.Data.GetValue(timeRef - stateChannelInfo.Data.Timebase);
            //search through states for connected value:
            foreach (StateLabelInfo state in settings.States)
            {
                // Both bounds are inclusive: with ranges [0, 1] and [1, 2] the value 1 selects the
                // first. A NaN value fails both tests and so falls through to DefaultState.
                if (val >= state.Min && val <= state.Max)
                {
                    return state;
                }
            }
            //nothing found? 
            return settings.DefaultState;
        }

        /// <summary>
        /// Looks up the text channel that ApplySettings mapped to this state and returns its text
        /// at timestamp as given, with no Timebase subtracted. No mapping, a null channel or no
        /// text data all give the empty string.
        /// </summary>
        string GetTextValue(StateLabelInfo stateLabel, long timestamp)
        {
            ITextChannelInfo channelInfo = null;
            stateToTechnoMapping.TryGetValue(stateLabel, out channelInfo);
            if (channelInfo != null)
            {
                ITextChannelData data = channelInfo.GetTextData();
                if (data != null)
                {
                    //data must be already corrected in time
                    return data.GetValue(timestamp);
                }

            }

            return "";
        }

        /// <summary>
        /// Called by the host with the current time; a type 0 state shows its Source, any other
        /// type the text channel's value at timeRef. Nothing is invalidated while state and text
        /// stay the same, so steady values cause no repaint.
        /// </summary>
        public void AdvanceTime(long timeRef, bool bResync)
        {
            if (paused == true)
                return;

            if (!realTime)
                return;
           
            StateLabelInfo newVal = GetState(timeRef);
            string newText = "";
            if (newVal.Type == 0)
            {
                newText = newVal.Source;
            }
            else
                newText = GetTextValue(newVal, timeRef);

            // The state is compared by reference and the text by value.
            if (newVal != paintStateLabel || newText != paintText)
            {
                paintStateLabel = newVal;
                paintText = newText;
                Invalidate();
            }

        }

        /// <summary>
        /// Freezes AdvanceTime during a drag; HandleEndDrag resumes, repaints the last state, and
        /// the label catches up at the next time update.
        /// </summary>
        public void HandleBeginDrag()
        {
            paused = true;
        }

        public void HandleEndDrag()
        {
            paused = false;
            Invalidate();
        }

        public event EventHandler BeginDrag;

        public event EventHandler EndDrag;

        /// <summary>
        /// Re-running ApplySettings looks up every channel again and recomputes the painted state.
        /// </summary>
        public void OnChannelsUpdated()
        {
            ApplySettings();
        }

        public void SaveToXml(System.Xml.XmlTextWriter xmlOut)
        {
            settings.SaveToXml(xmlOut, this);
        }

        public void LoadFromXml(System.Xml.XmlNode xmlIn)
        {
            settings.LoadFromXml(xmlIn, this);
        }

        /// <summary>
        /// Ignored on locked views; otherwise links the id without ApplySettings, so the label
        /// changes at the next AdvanceTime rather than at once.
        /// </summary>
        public void AddChannel(string id)
        {
            if (bLocked)
                return;
            else
                SetStateChannelInfo(id);
        }

        /// <summary>
        /// Appends the signal id first, then the ids of all mapped text channels, skipping null
        /// entries; channels is not cleared, and an id appears once per state that uses it.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            if (stateChannelInfo != null)
            {
                channels.Add(stateChannelInfo.Id);
            }
            foreach (ITextChannelInfo value in stateToTechnoMapping.Values)
            {
                if (value != null)
                    channels.Add(value.Id);
            }
            return;
        }

        /// <summary>
        /// Opens a modal dialog over this view's settings; the Save handler is detached after the
        /// dialog closes so repeated openings do not stack handlers.
        /// </summary>
        public void ShowProperties(System.Windows.Forms.IWin32Window parent)
        {
            GenericViewProperties prop = new GenericViewProperties();
            prop.AddNode(name, Resources.nstate_small, new NStateLabelSettingsControl(settings, host), null);

            prop.Save += new EventHandler(OnApplyProperties);
            qualelia.View.Utility.ViewPropertiesForm form = new ViewPropertiesForm(prop);
            form.ShowDialog(parent);
            form.Dispose();
            prop.Save -= OnApplyProperties;
        }

        private void OnApplyProperties(object sender, EventArgs e)
        {
            ApplySettings();
        }

        /// <summary>
        /// Builds the preferences page from the type of the settings control and the host, with no
        /// view's settings object involved.
        /// </summary>
        public static IViewPreferencesNode CreatePreferencesNode(IViewHost host)
        {
            return new DynamicViewPropertiesNode(Resources.NStateLabel, Resources.nstate_small, typeof(NStateLabelSettingsControl), new object[] { host });
        }

        #endregion

        /// <summary>
        /// The three branches draw the same way, each taking the background color, border pen and
        /// text color from its own state. The border rectangle is one pixel smaller in width and
        /// height so its right and bottom edges stay inside the client area, e.g. a 100 x 20 client
        /// draws from (0, 0) to (99, 19).
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (paintStateLabel == settings.DefaultState)
            {
                this.BackColor = settings.DefaultState.Background;
                e.Graphics.DrawRectangle(settings.DefaultState.BorderPen, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
                TextRenderer.DrawText(e.Graphics, paintText, settings.Font, ClientRectangle, settings.DefaultState.Foreground, textFormatFlags);
            }
            else if (paintStateLabel == settings.NoState)
            {
                this.BackColor = settings.NoState.Background;
                e.Graphics.DrawRectangle(settings.NoState.BorderPen, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
                TextRenderer.DrawText(e.Graphics, paintText, settings.Font, ClientRectangle, settings.NoState.Foreground, textFormatFlags);
            }
            else
            {
                this.BackColor = paintStateLabel.Background;
                e.Graphics.DrawRectangle(paintStateLabel.BorderPen, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
                TextRenderer.DrawText(e.Graphics, paintText, settings.Font, ClientRectangle, paintStateLabel.Foreground, textFormatFlags);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Takes focus on any click before the base class raises MouseDown.
            if (Focused == false)
                Focus();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// An invalid signal gets hand-drawn tooltip text at an x offset equal to half of bounds
        /// height minus font height, and the error image 2 pixels from the right edge, centered
        /// vertically; otherwise the standard text drawing is used.
        /// </summary>
        void toolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawBorder();
            if (stateChannelInfo != null && !stateChannelInfo.Valid)
            {
                e.Graphics.DrawString(e.ToolTipText, e.Font, System.Drawing.SystemBrushes.ControlText, (e.Bounds.Height - e.Font.Height) / 2, 2);
                e.Graphics.DrawImage(Resources.error, e.Bounds.Width - Resources.error.Width - 2, (e.Bounds.Height - Resources.error.Height) / 2);
            }
            else
            {
                e.DrawText();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The tooltip shows the channel name, or the id when the channel is missing or
            // unnamed; an invalid signal shows its id followed by four spaces, and no signal gives
            // an empty tooltip.
            string str = "";
            if (stateChannelInfo == null)
            {
                str = "";
            }
            else if (stateChannelInfo.Valid)
            {
                str = (stateChannelInfo.Channel != null && stateChannelInfo.Channel.Name != "") ? stateChannelInfo.Channel.Name : stateChannelInfo.Id;
            }
            else
            {
                str = stateChannelInfo.Id + "    ";
            }

            toolTip.SetToolTip(this, str);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clearing the text hides the tooltip once the pointer leaves.
            toolTip.SetToolTip(this, "");
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right)
            {
                // The menu is rebuilt on each right click: remove-channel and a separator are
                // inserted at the top only when a signal is linked, then Properties follows. On a
                // locked view the menu opens but disabled.
                menu.Items.Clear();

                if (stateChannelInfo != null)
                {
                    ToolStripMenuItem removeChannelMenuItem = new ToolStripMenuItem(Resources.RemoveChannel, Resources.Delete, OnRemoveChannel);
                    menu.Items.Insert(0, new ToolStripSeparator());
                    menu.Items.Insert(0, removeChannelMenuItem);
                }

                ToolStripMenuItem propMenuItem = new ToolStripMenuItem(Resources.Properties + "...", Resources.ShowProperties, OnShowProperties);
                menu.Items.Add(propMenuItem);

                menu.Enabled = !bLocked;
                menu.Show(this, new Point(e.X, e.Y));
            }

        }

        protected void OnShowProperties(object sender, EventArgs e)
        {
            ShowProperties(this.FindForm());
        }

        protected void OnRemoveChannel(object sender, EventArgs e)
        {
            // RemoveStateChannelInfo also clears SignalID, so the next ApplySettings links
            // nothing.
            RemoveStateChannelInfo();
            Invalidate();
        }

        /// <summary>
        /// Decided once per drag in OnDragEnter and reported by OnDragOver; separate from the
        /// control's AllowDrop property, which the constructor sets true.
        /// </summary>
        bool allowDrop = false;

        /// <summary>
        /// Ids come from a ChannelDragObject or from the host's reading of other drag data, and
        /// only the first is checked. With a parser, normal and digital group channels are
        /// accepted; without one, ids starting with "{t:" or "{v:" are refused. An empty id from
        /// the host leaves allowDrop false.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            allowDrop = false;

            string[] sel;
            if (drgevent.Data.GetDataPresent(typeof(ChannelDragObject)))
            {
                ChannelDragObject data = (ChannelDragObject)drgevent.Data.GetData(typeof(ChannelDragObject));
                sel = data.Ids;
            }
            else
            {
                string id = host.GetChannelIdFromClipboard(drgevent.Data);
                if (string.IsNullOrEmpty(id))
                    return;

                sel = new string[] { id };
            }

            IChannelIdParser parser = PlrViewPlugin.GetChannelIdParser();
            if (parser != null)
            {
                allowDrop = parser.GetChannelType(sel[0]) == ChannelType.Normal || parser.GetChannelType(sel[0]) == ChannelType.DigitalGroup;
            }
            else
                allowDrop = !sel[0].StartsWith("{t:") && !sel[0].StartsWith("{v:");
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            allowDrop = false;
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            if (allowDrop)
            {
                drgevent.Effect = drgevent.AllowedEffect;
            }
            else
            {
                drgevent.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Takes the first dragged id as the new signal and runs ApplySettings; further ids are
        /// ignored. A locked view shows a message box and changes nothing.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            allowDrop = false;
            if (bLocked)
            {
                MessageBox.Show(this, Resources.NoRights, Resources.ViewLocked);
                return;
            }

            string[] sel;
            if (drgevent.Data.GetDataPresent(typeof(ChannelDragObject)))
            {
                ChannelDragObject data = (ChannelDragObject)drgevent.Data.GetData(typeof(ChannelDragObject));
                sel = data.Ids;
            }
            else
            {
                string id = host.GetChannelIdFromClipboard(drgevent.Data);
                if (string.IsNullOrEmpty(id))
                    return;

                sel = new string[] { id };
            }

            if (sel == null || sel.Length == 0)
            {
                return;
            }

            settings.SignalID = sel[0];
            ApplySettings();
        }
        #region IDisposable Members

        /// <summary>
        /// Releases the signal reference and every text channel reference with the data provider,
        /// and disposes the border pens of the range states, before the base class disposes the
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //channel info free'd by host!
            RemoveStateChannelInfo();
            settings.States.ForEach(
                delegate(StateLabelInfo s) { s.Dispose(); }
            );
            RemoveTextReferences(null);
            if (disposing)
                menu.Dispose();


            //call the base object
            base.Dispose(disposing);
        }



        /// <summary>
        /// Adds the ids of all non-null mapped text channels to refs, which may already hold ids to
        /// release or be null to start a new list. Any ids are released in one data provider call,
        /// and the mapping is then emptied.
        /// </summary>
        void RemoveTextReferences(List<string> refs)
        {
            if (refs == null)
                refs = new List<string>(stateToTechnoMapping.Values.Count);
            foreach (ITextChannelInfo c in stateToTechnoMapping.Values)
            {
                if (c != null)
                    refs.Add(c.Id);
            }

            if (refs.Count > 0)
                host.DataProvider.RemoveReferences(refs.ToArray());

            stateToTechnoMapping.Clear();
        }
        #endregion

        /// <summary>
        /// Applies settings to view.
        /// </summary>
        public void ApplySettings()
        {
            //may have been changed to invalid / no id
            SetStateChannelInfo(settings.SignalID);

            //first the old entries have to be cleared
            List<string> refs = new List<string>();
            // Text channels are looked up afresh into a new mapping before RemoveTextReferences
            // releases the old mapping's ids, so new references are always added before old ones
            // are released. The capacity covers the range states plus the default state.
            Dictionary<StateLabelInfo, ITextChannelInfo> newRefs = new Dictionary<StateLabelInfo, ITextChannelInfo>(settings.States.Count+1);
            // The old default text channel id joins the list released together with the old
            // mapping, unless the old mapping already holds it.
            if (defaultTextChannelInfo != null)
            {

                if (!stateToTechnoMapping.ContainsValue(defaultTextChannelInfo))
                    refs.Add(defaultTextChannelInfo.Id);
                defaultTextChannelInfo = null;
            }
            // The default state is keyed into the mapping as well, so GetTextValue finds its text
            // channel the same way as for a range state.
            if (settings.DefaultState.Type == 1)
            {
                defaultTextChannelInfo = GetTextChannelInfo(settings.DefaultState.Source);
                newRefs.Add(settings.DefaultState, defaultTextChannelInfo);
            }
            ITextChannelInfo info;
            // Each type 1 state gets its own reference, even when several states share a source.
            foreach (StateLabelInfo state in settings.States)
            {
                if (state.Type == 1)
                {
                    info = GetTextChannelInfo(state.Source);
                    newRefs.Add(state, info);
                }
            }

            RemoveTextReferences(refs);
            stateToTechnoMapping = newRefs;


            // With long.MaxValue, GetState reads the latest available sample, and a text channel
            // is asked for its text at long.MaxValue, so the label reflects the new settings
            // before the next time update.
            paintStateLabel = GetState(long.MaxValue);
            if (paintStateLabel.Type == 0)
            {
                paintText = paintStateLabel.Source;
            }
            else
                paintText = GetTextValue(paintStateLabel, long.MaxValue);

            UpdateTextAlignment();

            Invalidate();
        }

        /// <summary>
        /// Maps the nine ContentAlignment values to TextRenderer flags, e.g. BottomRight gives
        /// Bottom | Right and TopLeft gives Default, which draws at top left. Any other value
        /// leaves the flags unchanged.
        /// </summary>
        private void UpdateTextAlignment()
        {
            switch (settings.TextAlign)
            {
                case ContentAlignment.TopLeft:
                    textFormatFlags = TextFormatFlags.Default;
                    break;
                case ContentAlignment.TopCenter:
                    textFormatFlags = TextFormatFlags.HorizontalCenter;
                    break;
                case ContentAlignment.TopRight:
                    textFormatFlags = TextFormatFlags.Right;
                    break;
                case ContentAlignment.MiddleLeft:
                    textFormatFlags = TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.MiddleCenter:
                    textFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.MiddleRight:
                    textFormatFlags = TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.BottomLeft:
                    textFormatFlags = TextFormatFlags.Bottom;
                    break;
                case ContentAlignment.BottomCenter:
                    textFormatFlags = TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                    break;
                case ContentAlignment.BottomRight:
                    textFormatFlags = TextFormatFlags.Bottom | TextFormatFlags.Right;
                    break;
                default:
                    break;
            }
        }



        /// <summary>
        /// Changes current channel.
        /// </summary>
        /// <param name="id">ID of channel to be connected</param>
        public void SetStateChannelInfo(string id)
        {
            settings.SignalID = id;
            if (string.IsNullOrEmpty(id))
                RemoveStateChannelInfo();

            IDataProvider dataProvider = host.DataProvider;
            // An unchanged id returns without a new reference, so repeated ApplySettings calls do
            // not add references to the same signal.
            if (stateChannelInfo != null)
            {
                if (stateChannelInfo.Id == id)
                    return;  //just update / new attributes
                else
                    RemoveStateChannelInfo();
            }

            settings.SignalID = id;
            // The provider returns the channel infos for the ids; an empty result leaves no signal
            // linked.
            IChannelInfo[] ret = dataProvider.AddReferences(new string[] { id });
            if (ret.Length == 0)
                return;

            stateChannelInfo = ret[0];
        }

        /// <summary>
        /// Stops handling current signal. ApplySettings resets the signal
        /// </summary>
        public void RemoveStateChannelInfo()
        {
            // Acts only when a signal is linked: releases its reference, forgets it and clears
            // SignalID.
            if (stateChannelInfo != null)
            {
                host.DataProvider.RemoveReferences(new string[] { stateChannelInfo.Id });
                stateChannelInfo = null;
                settings.SignalID = "";
            }
        }

        /// <summary>
        /// Returns a text channel info for the given id or null
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ITextChannelInfo GetTextChannelInfo(string id)
        {
            // An empty id gives null without touching the provider. Otherwise a reference is added
            // and the result cast with as, so a channel that is not a text channel yields null;
            // ApplySettings stores that null in the mapping, and GetChannels and
            // RemoveTextReferences skip null entries.
            if (string.IsNullOrEmpty(id))
                return null;

            IDataProvider dataProvider = host.DataProvider;

            IChannelInfo[] ret = dataProvider.AddReferences(new string[] { id });
            if (ret.Length == 0)
                return null;

            return ret[0] as ITextChannelInfo;
        }


        #region IPrintable Members

        /// <summary>
        /// The print size in pixels is the current client size.
        /// </summary>
        public Size PixelSize
        {
            get
            {
                return ClientSize;
            }
        }

        /// <summary>
        /// Draws the painted state into printRect with a new brush and pen, all disposed at the
        /// end; the border color passes through PrintHelper.EnsureVisibility against the parent's
        /// back color. The border is inset by half the pen width so the stroke stays inside
        /// printRect, and the text gets printRect minus the pen width on each side, with a layout
        /// size of the control size minus twice the pen width, e.g. a 1-pixel pen on a 100 x 20
        /// view gives 98 x 18.
        /// </summary>
        public void Print(Graphics printGfx, Rectangle printRect)
        {
            Pen borderPen;
            SolidBrush backBrush, foreBrush;
            if (paintStateLabel == settings.DefaultState)
            {
                backBrush = new SolidBrush(settings.DefaultState.Background);
                foreBrush = new SolidBrush(settings.DefaultState.Foreground);
                borderPen = new Pen(qualelia.View.Utility.PrintHelper.EnsureVisibility(settings.DefaultState.Border, Parent.BackColor));
            }
            else if (paintStateLabel == settings.NoState)
            {
                backBrush = new SolidBrush(settings.NoState.Background);
                foreBrush = new SolidBrush(settings.NoState.Foreground);
                borderPen = new Pen(qualelia.View.Utility.PrintHelper.EnsureVisibility(settings.NoState.Border, Parent.BackColor));
            }
            else
            {
                backBrush = new SolidBrush(paintStateLabel.Background);
                foreBrush = new SolidBrush(paintStateLabel.Foreground);
                borderPen = new Pen(qualelia.View.Utility.PrintHelper.EnsureVisibility(paintStateLabel.Border, Parent.BackColor));
            }

            printGfx.FillRectangle(backBrush, printRect);
            printGfx.DrawRectangle(borderPen, borderPen.Width / 2 + printRect.X, borderPen.Width / 2 + printRect.Y, printRect.Width - borderPen.Width, printRect.Height - borderPen.Width);
            qualelia.View.Utility.PrintHelper.PrintText(printGfx, paintText, settings.Font, foreBrush, settings.TextAlign, new RectangleF(printRect.X + borderPen.Width, printRect.Y + borderPen.Width, printRect.Width - 2 * borderPen.Width, printRect.Height - 2 * borderPen.Width), new Rectangle(0, 0, (int)(Width - 2 * borderPen.Width), (int)(Height - 2 * borderPen.Width)));

            backBrush.Dispose();
            foreBrush.Dispose();
            borderPen.Dispose();
        }

        #endregion
    }
}
