/*
 * Draws a flatness chart on a graph pane, with one bar per measuring segment (called a rotor
 * here), two limit lines, a profile curve and a strip, all fed by channel signals. A single
 * Settings object drives everything: ApplySettings rebuilds the axes, clears the pane and
 * reapplies each child object, with all channel reference changes made between
 * BeginRemoveReferences and EndRemoveReferences on the provider. The host calls AdvanceTime
 * periodically. It refreshes the dynamic Y range and the children, then invalidates either the
 * whole control or only the chart rectangle, and OnPaint uses that difference to choose a fast or
 * a full draw. Drag and drop follows a fixed order: OnDragEnter saves the current values and shows
 * placeholders, OnDragOver highlights the target, and OnDragLeave or OnDragDrop restores the saved
 * state. OnDragDrop also writes the dropped ids into the settings. Printing swaps in the print
 * colors for one paint and restores the live colors afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml;
using ZedGraph;
using qualelia.View.Utility;
using qualelia.Logging;
using System.Runtime.CompilerServices;
using qualelia.Client;
using qualelia.Client.Data;
using qualelia.Client.View.Plr.Properties;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    /// <summary>
    /// Hidden from the designer toolbox. It implements the host's view, property and print
    /// interfaces over a custom print control, and its settings, pane and child objects are all
    /// owned and disposed by this instance.
    /// </summary>
    [ToolboxItem(false)]
    class FlatnessView : CustomPrintControl, IView, IDisposable, IViewWithProperties, IPrintable
    {
        /// <summary>
        /// Assigned to the graph pane's default NearestTol in the constructor. It sets how close
        /// the pointer must be for the FindNearestPoint hit tests in OnMouseMove and OnDragOver.
        /// </summary>
        public const int NEARESTTOL = 10;
        /// <summary>
        /// Returned through ViewType as this view's type identifier.
        /// </summary>
        public const string PluginViewType = "FlatnessRotorView";
        /// <summary>
        /// All drawing goes through this pane. Its curve and object lists are emptied on every
        /// ApplySettings, and the children are then applied onto the empty pane.
        /// </summary>
        public GraphPane gp;
        /// <summary>
        /// Live configuration. ShowProperties applies a clone of it. OnDragEnter changes the
        /// profile flags temporarily and PrintTo changes the colors temporarily, and both put the
        /// old values back.
        /// </summary>
        public Settings settings;
        private bool bLocked;
        private bool bHidden;
        private IViewHost host;
        /// <summary>
        /// Channel references for the rotors, limits and dynamic Y values are added through this
        /// provider, and it is passed to each DynValue when configured or removed.
        /// </summary>
        public DelayProvider provider;
        /// <summary>
        /// Taken from the host as a service. It is used to decide whether an id is a vector
        /// channel, which feeds every bar at once, or a curve channel, which feeds a single bar.
        /// </summary>
        public IChannelIdParser idParser;

        /// <summary>
        /// One Rotor per segment, in segment order. UpdateRotorCount keeps its length equal to
        /// settings.general.rotorCount, and the index in this list equals the index into
        /// settings.rotor.entries.
        /// </summary>
        public List<Rotor> rotors;
        /// <summary>
        /// Used instead of per-bar channels when a vector id is assigned. Slot 0 holds bar values,
        /// slot 1 colors and slot 2 the profile, matching the slot numbers passed to
        /// UpdateRotorChannels.
        /// </summary>
        private RotorVector rotorVector;
        /// <summary>
        /// Index 0 is bound to settings.features.limitLow and index 1 to limitUp. Drop and remove
        /// handlers compare against limits[0] to pick which one to change.
        /// </summary>
        public Limit[] limits;
        public Profile profile;
        public Strip strip;

        /// <summary>
        /// Ends of the value axis, either static or channel driven. Their order is not guaranteed,
        /// so every reader takes Math.Min and Math.Max of the two.
        /// </summary>
        private DynValue dynMinY, dynMaxY;
        /// <summary>
        /// Drawn by toolTip_Draw, which adds a vector icon and an error icon around the text.
        /// </summary>
        private ToolTip toolTip;

        /// <summary>
        /// Called once per axis from the constructor. ApplySettings never touches these options
        /// again, so they hold for the control's whole life.
        /// </summary>
        private void SetStaticOptions(Axis a)
        {
            a.MajorTic.IsOpposite = false;
            a.MinorTic.IsOpposite = false;
            a.MajorTic.IsInside = false;
            a.MinorTic.IsInside = false;
            a.Scale.IsSkipFirstLabel = false;
            a.Scale.IsSkipLastLabel = false;
            a.Scale.IsPreventLabelOverlap = false;
            a.Scale.FormatAuto = false;
        }

        /// <summary>
        /// Configures a base axis, the one along which the segments are laid out. ApplyAxisSettings
        /// calls it for both the primary and the secondary base axis, whether or not they are
        /// visible. The range always comes from the settings, and only the labelling depends on
        /// baseRelative.
        /// </summary>
        private void SetXAxis(Axis a)
        {
            SettingsAxes axes = settings.axes;

            a.Scale.Min = settings.GetBaseMin();
            a.Scale.Max = settings.GetBaseMax();
            a.Scale.IsReverse = axes.flipXScale;

            // In relative mode the axis becomes an ordinal bar scale built from the segment
            // geometry. Otherwise it is a plain numeric axis with its own step settings.
            if (settings.axes.baseRelative)
            {
                a.Type = ZedGraph.AxisType.Linear;
                a.Title.Text = axes.axisXName.Trim();
                a.Scale.Format = "f0";
                a.MinorTic.IsOutside = false;

                // starts holds one extra entry for the closing edge of the last segment, while
                // centers has one entry per segment. For three segments starting at 0, 10 and 20
                // with a last width of 10, starts becomes [0, 10, 20, 30] and grid[3] is false.
                int count = settings.general.rotorCount;

                bool[] grid = new bool[count+1];
                double[] starts = new double[count+1];
                double[] centers = new double[count];

                for (int i = 0; i < count; i++)
                {
                    starts[i] = settings.GetRotorMin(i);
                    grid[i] = settings.rotor.entries[i].Grid;
                    centers[i] = settings.GetRotorCenter(i);
                }

                grid[count] = false; //unkown width of last rotor
                starts[count] = starts[count -1] + settings.rotor.entries[count - 1].Width;

                // When scaleXRelGrid is set, -1 is passed instead of a step. The ordinal scale is
                // then configured from starts, grid flags, centers and the divide flag.
                int scaleStep = (axes.scaleXRelGrid) ? -1 : axes.scaleXRelStep;
                bool divide = axes.bandWidthDivided;

                OrdinalBarScale.For(a).ApplySettings(starts, grid, centers, divide, scaleStep);
            }
            else
            {
                a.Type = ZedGraph.AxisType.Linear; OrdinalBarScale.For(a).Enabled = false;
                a.Title.Text = axes.axisXName.Trim();
                // Appends the unit in parentheses only when it is not blank. For example, a name
                // of "Width" with unit "mm" gives "Width (mm)", and an empty unit leaves "Width".
                a.Title.Text += (string.IsNullOrEmpty(axes.axisXUnit.Trim()))?"":(" (" + axes.axisXUnit.Trim() + ")");
                a.MinorTic.IsOutside = axes.showXMinorTick;
                // The decimal count becomes a numeric format string, so 2 gives "f2".
                a.Scale.Format = "f" + axes.scaleXDecimals;
                a.Scale.MajorStep = axes.scaleXMajorStep;
                a.Scale.MinorStep = axes.scaleXMinorStep;
            }
        }

        /// <summary>
        /// Configures a value axis. The range itself is not set here: UpdateScalesY fills it from
        /// the dynamic values after ApplyAxisSettings has configured them.
        /// </summary>
        private void SetYAxis(Axis a)
        {
            SettingsAxes axes = settings.axes;

            // The axis is Normal only when both ends are static, and Linear if either end follows
            // a channel. Minor ticks may be shown only in the static case.
            if (settings.axes.scaleYMin.IsStatic() && settings.axes.scaleYMax.IsStatic())
            {
                a.Type = ZedGraph.AxisType.Linear;
                a.MinorTic.IsOutside = axes.showYMinorTick;
            }
            else
            {
                a.Type = ZedGraph.AxisType.Linear;
                a.MinorTic.IsOutside = false;
            }
            a.Title.Text = axes.axisYName.Trim();
            a.Title.Text += (string.IsNullOrEmpty(axes.axisYUnit.Trim())) ? "" : (" (" + axes.axisYUnit.Trim() + ")");
            a.Scale.IsReverse = axes.flipYScale;
            a.Scale.MajorStep = axes.scaleYMajorStep;
            a.Scale.MinorStep = axes.scaleYMinorStep;
            a.Scale.Format = "f" + axes.scaleYDecimals;
        }

        /// <summary>
        /// Recolors all four axes whatever their visibility, so later changes to axisPlacement need
        /// no recoloring. PrintTo and PostPrint call this to switch between print and live colors.
        /// </summary>
        private void SetForegroundColor()
        {
            SetAxisColor(gp.XAxis);
            SetAxisColor(gp.X2Axis);
            SetAxisColor(gp.YAxis);
            SetAxisColor(gp.Y2Axis);

            gp.Chart.Border.Color = settings.color.colorFore;
            gp.Title.FontSpec.FontColor = settings.color.colorFore;
        }

        /// <summary>
        /// One color is used for the axis line, grid, ticks, title and scale labels alike.
        /// </summary>
        private void SetAxisColor(Axis a)
        {
            Color c = settings.color.colorFore;
            a.Color = c;
            
            a.MajorGrid.Color=
            a.MajorTic.Color = 
            a.MinorTic.Color =
            a.Title.FontSpec.FontColor = 
            a.Scale.FontSpec.FontColor = c;
        }

        /// <summary>
        /// Pane background and chart area share one color, so the chart has no separate frame fill.
        /// </summary>
        private void SetBackgroundColor()
        {
            Color c = settings.color.colorBack;
            gp.Fill.Color = c;
            gp.Chart.Fill.Color = c;
        }

        /// <summary>
        /// autoScale sets IsFontsScaled on the pane. All axis fonts use the configured font
        /// unchanged, and only the pane title is enlarged.
        /// </summary>
        private void SetFont(bool autoScale)
        {
            gp.IsFontsScaled = autoScale;

            SetFont(gp.XAxis.Scale.FontSpec, false);
            SetFont(gp.XAxis.Title.FontSpec, false);
            SetFont(gp.X2Axis.Scale.FontSpec, false);
            SetFont(gp.X2Axis.Title.FontSpec, false);
            SetFont(gp.YAxis.Scale.FontSpec, false);
            SetFont(gp.YAxis.Title.FontSpec, false);
            SetFont(gp.Y2Axis.Scale.FontSpec, false);
            SetFont(gp.Y2Axis.Title.FontSpec, false);
            SetFont(gp.Title.FontSpec, true);
 
        }

        private void SetFont(FontSpec fs, bool bigger)
        {
            Font f = settings.general.font;
            fs.Family = f.FontFamily.ToString();
            // The title gets two points extra, so a 9 pt configured font gives an 11 pt title.
            fs.Size = (bigger) ? (f.Size + 2f) : f.Size;
            fs.IsBold = f.Bold;
            fs.IsItalic = f.Italic;
            fs.IsUnderline = f.Underline;
        }

        /// <summary>
        /// Building order matters. The provider and idParser must exist before the child objects,
        /// and ApplySettings at the end touches the pane, provider, children and dynamic values, so
        /// all of them are created first.
        /// </summary>
        public FlatnessView(IViewHost host)
        {
            realTime = true;
            popupValid = true;
            AllowDrop = true;
            // The control paints everything itself in OnPaint without erasing the background.
            // DoubleBuffer keeps frequent real-time repaints from flickering, and ResizeRedraw
            // repaints after a size change.
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Opaque
                | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            this.host = host;
            provider = new DelayProvider(host);
            // The host must also implement IViewHost3. Otherwise the `as` cast yields null and the
            // GetService call throws.
            idParser = (IChannelIdParser)(host as IViewHost3).GetService(typeof(IChannelIdParser));
            gp = new GraphPane();
            gp.IsFontsScaled = false;
            gp.Legend.IsVisible = false;
            gp.Fill.Type = FillType.Solid;
            // A zero cluster gap together with stacked bars makes neighbouring segment bars touch,
            // and the inner and outer values of a rotor stack on one another.
            gp.BarSettings.MinClusterGap = 0;
            gp.Chart.Fill.Type = FillType.Solid;
            gp.BarSettings.Type = BarType.Stack;
            gp.Title.Text = Properties.Resources.FlatnessRotorView;

            // This sets the shared default on GraphPane rather than a value on this pane only.
            GraphPane.Default.NearestTol = NEARESTTOL;

            SetStaticOptions(gp.XAxis);
            SetStaticOptions(gp.X2Axis);
            SetStaticOptions(gp.YAxis);
            SetStaticOptions(gp.Y2Axis);

            rotors = new List<Rotor>();

            rotorVector = new RotorVector(this);
            // Limit 0 is the lower limit and limit 1 the upper one. The index is also what
            // CalcLimitStartValue uses to place each one during a drag.
            limits = new Limit[2];
            limits[0] = new Limit(this, 0);
            limits[1] = new Limit(this, 1);
            profile = new Profile(this);
            strip = new Strip(this);

            dynMinY = new DynValue();
            dynMaxY = new DynValue();

            toolTip = new ToolTip();
            toolTip.OwnerDraw = true;
            toolTip.Draw += new DrawToolTipEventHandler(toolTip_Draw);
            // This is only the initial minimum. ApplySettings replaces it according to axis
            // placement.
            MinimumSize = new Size(15, 15);
            Size = new Size(200, 125);

            settings = new Settings();
            ApplySettings();
        }

        #region IView Members
        /// <summary>
        /// Child objects and the dynamic Y values are detached inside one Begin/End reference
        /// bracket on the provider, the same pattern ApplySettings uses, and only then is the base
        /// control disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            provider.BeginRemoveReferences();
            rotorVector.Dispose();
            foreach (Limit l in limits)
                l.Dispose();
            profile.Dispose();
            strip.Dispose();
            dynMinY.Remove(provider);
            dynMaxY.Remove(provider);
            provider.EndRemoveReferences();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Placeholder bar height used while a drag is in progress: one thirtieth of the current
        /// value span. With a range of 0 to 90 this gives 3, and OnDragEnter multiplies it by 3,
        /// giving 9, a tenth of the span.
        /// </summary>
        public double CalcRotorStartValue()
        {
            SettingsAxes axes = settings.axes;
            double max = Math.Max(dynMinY.CurrentValue, dynMaxY.CurrentValue);
            double min = Math.Min(dynMinY.CurrentValue, dynMaxY.CurrentValue);

            return Math.Abs(max - min) / 30;
        }

        /// <summary>
        /// Places a placeholder limit one twentieth of the span inside the range. For a range of
        /// -10 to 10 the frame is 1, so index 0 (lower) gets -9 and any other index (upper) gets 9.
        /// </summary>
        public double CalcLimitStartValue(int index)
        {
            SettingsAxes axes = settings.axes;
            double max = Math.Max(dynMinY.CurrentValue, dynMaxY.CurrentValue);
            double min = Math.Min(dynMinY.CurrentValue, dynMaxY.CurrentValue);
            double frame = Math.Abs(max - min) / 20;

            if (index == 0)
                return min + frame;
            else
                return max - frame;
        }

        /// <summary>
        /// Entry 0 is the default color pair. Entries from index 1 are tried in order only when the
        /// rotor has a color channel, and the first one whose inclusive Min..Max contains
        /// ColorValue wins. With ranges 0..5 and 5..10, a value of 5 takes the first one. inner
        /// picks Ok and outer picks Nok, and the list must hold at least one entry.
        /// </summary>
        Color InternalGetColor(Rotor r, bool inner)
        {
            List<SettingsColor.Entry> entries = settings.color.entries;
            if (r.HasColorChannel)
                for (int i = 1; i < entries.Count; i++)
                    if (entries[i].Min <= r.ColorValue && r.ColorValue <= entries[i].Max)
                        if (inner) return entries[i].Ok; else return entries[i].Nok;
            if (inner) return entries[0].Ok; else return entries[0].Nok;
        }

        /// <summary>
        /// Precedence is highlight first, then a missing channel, then the color ranges. A
        /// highlighted bar is drawn in the foreground color even when it has no channel.
        /// </summary>
        public Color GetColor(Rotor r, bool inner)
        {
            if (r.Highlighted)
                return settings.color.colorFore;
            if (r.HasNoChannel)
                return settings.color.colorNoChannel;
            return InternalGetColor(r, inner);
        }

        /// <summary>
        /// Growing appends new rotors that carry their list index. Shrinking always takes the last
        /// element and detaches its channel before removal. The loop variable never changes, so the
        /// loop ends once Count has fallen to rotorCount; going from 5 to 3 removes index 4 and
        /// then index 3.
        /// </summary>
        private void UpdateRotorCount()
        {
            if (rotors.Count != settings.general.rotorCount)
            {
                if (rotors.Count < settings.general.rotorCount)
                { //Add new rotors
                    for (int i = rotors.Count; i < settings.general.rotorCount; i++)
                       rotors.Add(new Rotor(this, i));
                }
                else
                { //Remove unneeded rotors
                    for (int i = settings.general.rotorCount; i < rotors.Count; )
                    {
                        rotors[rotors.Count - 1].SetChannel(null, false, 0);
                        rotors.RemoveAt(rotors.Count - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Slot i is 0 for values, 1 for colors and 2 for the profile. If the first entry's id is a
        /// vector channel, only the vector slot is set. Otherwise any vector assignment in that
        /// slot is cleared, references for all per-segment ids of the slot are added, and each
        /// rotor receives the info at its own index.
        /// </summary>
        private void UpdateRotorChannels(String firstId, int i)
        {
            if (idParser.GetChannelType(firstId) == ChannelType.Vector)
                rotorVector.SetChannelId(firstId, i);
            else
            {
                if (rotorVector.HasChannel(i))
                    rotorVector.SetChannelId("", i);
                IChannelInfo[] chInfos = provider.AddReferences(settings.rotor.GetIds(i));
                for (int k = 0; k < rotors.Count; k++)
                    rotors[k].SetChannel(chInfos[k], false, i);
            }
        }

        /// <summary>
        /// The value axis pair depends on alignment: horizontal uses the Y axes and vertical uses
        /// the X axes. Both axes of the pair get the same range, taken in ascending order from the
        /// two dynamic values, and then the scales are recalculated with a temporary Graphics.
        /// </summary>
        private void UpdateScalesY()
        {
            bool bSwitchY = (settings.general.alignment == Alignment.horizontal);
            Axis y, y2;
            if (bSwitchY)
            {
                y = gp.YAxis;
                y2 = gp.Y2Axis;
            }
            else
            {
                y = gp.XAxis;
                y2 = gp.X2Axis;
            }
            y.Scale.Min = y2.Scale.Min = Math.Min(dynMinY.CurrentValue, dynMaxY.CurrentValue);
            y.Scale.Max = y2.Scale.Max = Math.Max(dynMinY.CurrentValue, dynMaxY.CurrentValue);
            using (Graphics g = CreateGraphics())
            {
                gp.CalcScales(g);
            }
        }

        private void ApplyAxisSettings()
        {
            // Each axis is visible when its side is in the axisPlacement flags. For example,
            // Bottom | Left shows only XAxis and YAxis.
            gp.XAxis.IsVisible = ((settings.general.axisPlacement & AnchorStyles.Bottom) != 0);
            gp.X2Axis.IsVisible = ((settings.general.axisPlacement & AnchorStyles.Top) != 0);
            gp.YAxis.IsVisible = ((settings.general.axisPlacement & AnchorStyles.Left) != 0);
            gp.Y2Axis.IsVisible = ((settings.general.axisPlacement & AnchorStyles.Right) != 0);

            Axis primaryX, secondaryX, primaryY, secondaryY;
            // Horizontal alignment keeps the usual roles. Vertical alignment swaps them, so the Y
            // axes carry the segments and the X axes carry the values.
            if (settings.general.alignment == Alignment.horizontal)
            {
                gp.BarSettings.Base = BarBase.X; //Align horizontal
                primaryX = gp.XAxis;
                secondaryX = gp.X2Axis;
                primaryY = gp.YAxis;
                secondaryY = gp.Y2Axis;
            }
            else
            {
                gp.BarSettings.Base = BarBase.Y; //Align vertical
                primaryX = gp.YAxis;
                secondaryX = gp.Y2Axis;
                primaryY = gp.XAxis;
                secondaryY = gp.X2Axis;
            }

            // Only the value axis draws a zero line, which marks the bar base.
            primaryX.MajorGrid.IsZeroLine = false;
            primaryY.MajorGrid.IsZeroLine = true;

            // A secondary grid is drawn only when its primary axis is hidden, so a grid never
            // appears twice. In relative mode the base grid is always on, and the ordinal scale's
            // own grid flags decide where lines appear.
            primaryX.MajorGrid.IsVisible = primaryX.IsVisible && (settings.axes.baseRelative || settings.axes.showXGrid);
            secondaryX.MajorGrid.IsVisible = !primaryX.IsVisible && secondaryX.IsVisible && (settings.axes.baseRelative || settings.axes.showXGrid);
            primaryY.MajorGrid.IsVisible = primaryY.IsVisible && settings.axes.showYGrid;
            secondaryY.MajorGrid.IsVisible = !primaryY.IsVisible && secondaryY.IsVisible && settings.axes.showYGrid;

            SetXAxis(primaryX);
            SetXAxis(secondaryX);
            SetYAxis(primaryY);
            SetYAxis(secondaryY);

            // The dynamic values must be configured before UpdateScalesY, which reads their
            // CurrentValue.
            dynMinY.ApplyConfiguration(settings.axes.scaleYMin, provider, -1);
            dynMaxY.ApplyConfiguration(settings.axes.scaleYMax, provider, -1);

            UpdateScalesY();
        }

        /// <summary>
        /// The rotor count is fixed first so that UpdateRotorChannels can pair each rotor with its
        /// id. Entry 0's id decides between vector and per-segment mode for values (slot 0) and
        /// colors (slot 1).
        /// </summary>
        private void ApplyRotorSettings()
        {
            UpdateRotorCount();
            UpdateRotorChannels(settings.rotor.entries[0].IdValue, 0);
            UpdateRotorChannels(settings.rotor.entries[0].IdColor, 1);
            foreach (Rotor i in rotors)
                i.ApplySettings(true);
        }

        /// <summary>
        /// Limit 0 takes limitLow and limit 1 takes limitUp, matching the mapping in the drop and
        /// remove handlers.
        /// </summary>
        private void ApplyLimitSettings()
        {
            limits[0].ApplySettings(settings.features.limitLow);
            limits[1].ApplySettings(settings.features.limitUp);
        }

        /// <summary>
        /// Profile ids use slot 2. They are resolved before profile.ApplySettings runs.
        /// </summary>
        private void ApplyProfileSettings()
        {
            UpdateRotorChannels(settings.rotor.entries[0].IdProfile, 2);
            profile.ApplySettings();
        }

        private void ApplySettings()
        {
            //Title
            gp.Title.Text = settings.general.title.Trim();
            // The title text is trimmed, but ViewName keeps and returns the untrimmed settings
            // value.
            gp.Title.IsVisible = settings.general.showTitle;

            //Colors
            SetBackgroundColor();
            // Colors and fonts are set first, so the scale calculation below uses the final fonts.
            SetForegroundColor();

            //Font
            SetFont(false);

            //Actual content
            provider.BeginRemoveReferences();
            // All channel reference changes from axis, strip, limit, rotor and profile setup
            // happen inside this single provider bracket. The pane lists are emptied after the
            // axes are configured and before the children are applied, so the children start from
            // an empty pane.
            ApplyAxisSettings();
            gp.CurveList.Clear();
            gp.GraphObjList.Clear();
            strip.ApplySettings(settings.features.strip);
            ApplyLimitSettings(); 
            ApplyRotorSettings(); 
            ApplyProfileSettings(); 
            provider.EndRemoveReferences();

            // Scales are recalculated once all content exists, and the minimum size then grows to
            // 100 by 100 whenever any axis is placed.
            using (Graphics g = CreateGraphics())
            {
                gp.CalcScales(g);
            }

            //Update minimum control size
            MinimumSize = (settings.general.axisPlacement == AnchorStyles.None) ?
                new Size(15, 15) : new Size(100, 100);
            Invalidate();
        }

        public Control MainControl
        {
            get { return this; }
        }

        public string ViewType
        {
            get { return PluginViewType; }
        }

        /// <summary>
        /// Setting this only changes the settings. The pane title updates at the next
        /// ApplySettings.
        /// </summary>
        public string ViewName
        {
            get { return settings.general.title; }
            set
            {
                settings.general.title = value;
            }
        }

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

        private bool realTime;
        private bool popupValid;
        public bool Realtime
        {
            get { return realTime; }
            set { realTime = value; }
        }

        /// <summary>
        /// A setting of 500 in updateMilis gives a half-second update interval.
        /// </summary>
        public TimeSpan UpdateTime
        {
            get
            {
                return TimeSpan.FromMilliseconds(settings.general.updateMilis);
            }
        }

        /// <summary>
        /// Does nothing while a host drag is in progress (paused) or when real-time is off. The |=
        /// operator never short-circuits, so every limit, rotor, profile and strip is advanced even
        /// after an earlier one has reported a change.
        /// </summary>
        public void AdvanceTime(long timeRef, bool bResync)
        {
            if (!paused && realTime)
            {
                bool needScaleUpdate = false;
                bool needFastRedraw = false;

                needScaleUpdate |= dynMinY.UpdateValue(timeRef);
                needScaleUpdate |= dynMaxY.UpdateValue(timeRef);
                if (needScaleUpdate)
                    UpdateScalesY();

                foreach (Limit i in limits)
                    needFastRedraw |= i.UpdateValue(timeRef);

                foreach (Rotor i in rotors)
                    needFastRedraw |= i.AdvanceTime(timeRef);

                needFastRedraw |= profile.AdvanceTime(timeRef);
                needFastRedraw |= strip.AdvanceTime(timeRef);

                // A change in value range moves the axis labels outside the chart, so the whole
                // control is repainted. Data changes alone invalidate only the chart rectangle,
                // which OnPaint recognizes and answers with the fast draw.
                if (needScaleUpdate)
                    Invalidate();
                else if (needFastRedraw)
                    Invalidate(Rectangle.Ceiling(gp.Chart.Rect));
            }
        }

        /// <summary>
        /// Set by HandleBeginDrag and cleared by HandleEndDrag. It stops AdvanceTime from updating
        /// values during the drag.
        /// </summary>
        private bool paused;

        public void HandleBeginDrag()
        {
            paused = true;
        }

        public void HandleEndDrag()
        {
            paused = false;
        }

        public event EventHandler BeginDrag;

        public event EventHandler EndDrag;

        public void OnChannelsUpdated()
        {
            ApplySettings();
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            settings.SaveToXml(xmlOut);
        }

        /// <summary>
        /// Loading replaces the settings in place and rebuilds the view. Saving writes the current
        /// settings, including the title that ViewName set.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            settings.LoadFromXml(xmlIn);
            ApplySettings();
        }
        #endregion

        /// <summary>
        /// Ignored while locked. A vector id goes to the values slot of rotorVector. A curve id is
        /// given to the first rotor that has no channel, and the method returns after that rotor
        /// even if the reference could not be resolved. Ids of any other type are ignored.
        /// </summary>
        public void AddChannel(string id)
        {
            if (!bLocked)
            {
                if (idParser.GetChannelType(id) == ChannelType.Vector)
                    rotorVector.SetChannelId(id, 0);
                else if (idParser.GetChannelType(id) == ChannelType.Curve)
                {
                    foreach (Rotor r in rotors)
                    {
                        if (r.HasNoChannel)
                        {
                            IChannelInfo[] infos = provider.AddReferences(new string[] { id });
                            if (infos != null && infos.Length > 0 && infos[0] != null)
                                r.SetChannel(infos[0], false, 0);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, and includes both dynamic Y range
        /// channel ids at the end.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            rotorVector.GetChannels(channels);
            foreach(Rotor r in rotors)
                r.GetChannels(channels);
            foreach (Limit l in limits)
                l.GetChannels(channels);
            profile.GetChannels(channels);
            strip.GetChannels(channels);
            channels.Add(dynMaxY.ChannelId);
            channels.Add(dynMinY.ChannelId);
        }

        #region ShowProperties
        /// <summary>
        /// Working copy edited by the property pages. Cloning on open means closing without saving
        /// leaves settings untouched, and cloning again on apply keeps later edits in the
        /// still-open dialog away from the live settings.
        /// </summary>
        Settings propertySettings;
        /// <summary>
        /// Shows the dialog modally and detaches the Save and Close handlers once it has closed.
        /// The print node edits propertySettings.print directly.
        /// </summary>
        public void ShowProperties(IWin32Window parent)
        {
            propertySettings = settings.Clone();

            GenericViewProperties props = new GenericViewProperties();

            IViewPreferencesNode guiMain = props.AddNode(Properties.Resources.FlatnessRotorView, Resources.flatness_small,
                null, typeof(ControlMain), new Object[] { propertySettings, false });
            props.AddNode(Properties.Resources.Axes, Properties.Resources.axes_small,
                guiMain, typeof(ControlAxes), new Object[] { propertySettings, false, host });
            props.AddNode(Properties.Resources.BarValues, Properties.Resources.imgBarValue,
                guiMain, typeof(ControlRotors), new Object[] { propertySettings, host });
            props.AddNode(Properties.Resources.ColorRanges, Properties.Resources.imgColors,
                guiMain, typeof(ControlColors), new Object[] { propertySettings, host });
            props.AddNode(Properties.Resources.Features, Properties.Resources.imgFeatures,
                guiMain, typeof(ControlFeatures), new Object[] { propertySettings, false, host });
            guiMain.Nodes.Add(new PrintPropertiesNode(propertySettings.print));

            props.Save += new EventHandler(OnApplyProperties);
            props.Close += new EventHandler(OnCloseProperties);

            ViewPropertiesForm form = new ViewPropertiesForm(props);
            form.ShowDialog(parent);
            form.Dispose();

            props.Save -= new EventHandler(OnApplyProperties);
            props.Close -= new EventHandler(OnCloseProperties);
        }

        private void OnCloseProperties(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void OnApplyProperties(object sender, EventArgs e)
        {
            settings = propertySettings.Clone();
            ApplySettings();
            Invalidate();
        }
        #endregion

        /// <summary>
        /// Builds default-preferences pages that are not tied to an instance. They edit a fresh
        /// Settings, pass true where the instance dialog passes false, and use the plugin's default
        /// host because no view host exists.
        /// </summary>
        public static IViewPreferencesNode CreatePreferencesNode()
        {
            Settings propertySettings = new Settings();

            DynamicViewPropertiesNode props = new DynamicViewPropertiesNode(Properties.Resources.FlatnessRotorView, Resources.flatness_small,
                typeof(ControlMain), new Object[] { propertySettings, true });
            props.Nodes.Add(new DynamicViewPropertiesNode(Properties.Resources.Axes, Resources.axes_small,
                typeof(ControlAxes), new Object[] { propertySettings, true ,PlrViewPlugin.DefaultHost}));
            props.Nodes.Add(new DynamicViewPropertiesNode(Properties.Resources.Features, Resources.imgFeatures,
                typeof(ControlFeatures), new Object[] { propertySettings, true, PlrViewPlugin.DefaultHost }));
           
            return props;
        }

        /// <summary>
        /// Built anew on every access from the limits' curves, so each hit test sees the current
        /// curves.
        /// </summary>
        CurveList LimitList
        {
            get
            {
                CurveList list = new CurveList();
                foreach (Limit i in limits)
                    i.AddCurve(list);
                return list;
            }
        }

        CurveList RotorList
        {
            get
            {
                CurveList list = new CurveList();
                foreach (Rotor i in rotors)
                    i.AddCurves(list);
                return list;
            }
        }

        CurveList ProfileList
        {
            get
            {
                CurveList list = new CurveList();
                profile.AddCurve(list);
                return list;
            }
        }

        /// <summary>
        /// Pads the text with spaces to leave room for the icons toolTip_Draw adds: leading space
        /// for the vector icon and trailing space for the error icon. "Temp" on a vector bar with
        /// an invalid signal becomes "     Temp    ".
        /// </summary>
        private string GetPopupText(string text)
        {
            if (popupVector)
                text = "     " + text; //Space for image;
            if (!popupValid)
                text = text + "    "; //Space for image;

            return text;
        }

        /// <summary>
        /// Last curve found by hit testing, shared by mouse move, drag over, drop and mouse up. It
        /// is cleared whenever the pointer misses or a mouse button is released.
        /// </summary>
        private CurveItem selectedCurve;
        private int index;
        private bool popupVector;
        /// <summary>
        /// Limits are tested first, at the pointer's value coordinate on the chart's leading edge.
        /// Only the value position counts for them, and they take priority over bars under the
        /// pointer. popupValid and popupVector are set before SetToolTip because the owner-drawn
        /// tooltip reads them.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (gp.Chart.Rect.Contains(e.X, e.Y))
            {
                PointF pt;
                if (settings.general.alignment == Alignment.horizontal)
                {
                    pt = new PointF(gp.Chart.Rect.Location.X, e.Y);
                }
                else
                { 
                    pt = new PointF(e.X, gp.Chart.Rect.Location.Y);
                }
                if (gp.FindNearestPoint(pt, LimitList, out selectedCurve, out index))
                {
                    Limit curLimit = selectedCurve.Tag as Limit;
                    popupValid = curLimit.Valid;
                    popupVector = false;
                    toolTip.SetToolTip(this, GetPopupText(curLimit.ChannelName));
                }
                else if (gp.FindNearestPoint(new PointF(e.X, e.Y), RotorList, out selectedCurve, out index))
                {
                    Rotor curRotor = selectedCurve.Tag as Rotor;
                    popupValid = curRotor.Valid;
                    // The vector icon is shown on bars whenever a vector channel feeds the bar
                    // values.
                    popupVector = rotorVector.HasChannel(0);
                    toolTip.SetToolTip(this, GetPopupText(curRotor.ChannelName));
                }
                else
                {
                    popupValid = true;
                    popupVector = false;
                    toolTip.SetToolTip(this, "");
                    selectedCurve = null;
                }
            }
            else
            {
                popupValid = true;
                popupVector = false;
                toolTip.SetToolTip(this, "");
                selectedCurve = null;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            popupValid = true;
            popupVector = false;
            toolTip.SetToolTip(this, "");
            selectedCurve = null;
        }

        /// <summary>
        /// Lays out the tooltip contents: the vector icon at the left, text after it, and the error
        /// icon right-aligned 2 pixels from the edge. All are vertically centred and rely on the
        /// padding added by GetPopupText.
        /// </summary>
        void toolTip_Draw(object Sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawBorder();
            int rightTextBound = 1;
            if (popupVector)
            {
                e.Graphics.DrawImage(Properties.Resources.img2d, rightTextBound, (e.Bounds.Height - Resources.img2d.Height) / 2);
                rightTextBound += Resources.img2d.Width;
            }
            e.Graphics.DrawString(e.ToolTipText.Trim(), e.Font, SystemBrushes.ControlText, rightTextBound, (e.Bounds.Height - e.Font.Height) / 2);
            if (!popupValid)
                e.Graphics.DrawImage(Resources.error, e.Bounds.Width - Resources.error.Width - 2, (e.Bounds.Height - Resources.error.Height) / 2);
        }

        /// <summary>
        /// An invalidation of exactly the chart rectangle, as AdvanceTime and the drag handlers
        /// issue, gets the fast chart-only draw with the alignment flag. Any other clip redraws the
        /// whole pane with its axes.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (e.Graphics.ClipBounds == Rectangle.Ceiling(gp.Chart.Rect))
                gp.FastDraw(e.Graphics, settings.general.alignment == Alignment.horizontal);
            else
                gp.FastDrawAll(e.Graphics);
        }

        /// <summary>
        /// Drag state filled by OnDragEnter and read by OnDragOver, OnDragLeave and OnDragDrop. The
        /// saved arrays hold the values that are restored after the placeholders.
        /// </summary>
        bool dragVector;
        bool dragSupported;
        String[] dragIds;
        private Double[,] rotorValues;
        private Double[] limitValues;
        private bool[] limitVisibilities;
        /// <summary>
        /// Accepts a ChannelDragObject or a single id taken from the host clipboard format. If any
        /// dragged id is a vector, only the first vector id is kept. The current bar, limit and
        /// profile state is then saved and replaced by placeholders, so every drop target is
        /// visible: bars at a tenth of the span, limits inside the range, and a visible
        /// unrestrained polynomial profile with default coefficients.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            dragVector = false;
            dragSupported = false;
            dragIds = null;
            if (drgevent.Data.GetDataPresent(typeof(ChannelDragObject)))
            {
                ChannelDragObject info = (ChannelDragObject)drgevent.Data.GetData(typeof(ChannelDragObject));
                dragIds = info.Ids;
            }
            else
            {
                String id = host.GetChannelIdFromClipboard(drgevent.Data);
                if (!String.IsNullOrEmpty(id))
                    dragIds = new string[] { id };
            }
            if (dragIds != null && dragIds.Length > 0)
            {
                dragSupported = true;
                for (int i = 0; i < dragIds.Length; i++)
                {
                    if (idParser.GetChannelType(dragIds[i]) == ChannelType.Vector)
                    {
                        dragIds = new string[] { dragIds[i] };
                        dragVector = true;
                        break;
                    }
                }
                rotorValues = new Double[rotors.Count,2];
                for(int i = 0; i < rotors.Count; i++)
                {
                    rotorValues[i, 0] = rotors[i].OuterValue;
                    rotors[i].OuterValue = CalcRotorStartValue() * 3;
                    rotorValues[i, 1] = rotors[i].InnerValue;
                    rotors[i].InnerValue = CalcRotorStartValue() * 3;
                }
                limitValues = new Double[limits.Length];
                limitVisibilities = new bool[limits.Length];
                for (int i = 0; i < limits.Length; i++)
                {
                    limitValues[i] = limits[i].Value;
                    limits[i].Value = CalcLimitStartValue(i);
                    limitVisibilities[i] = limits[i].Visible;
                    limits[i].Visible = true;
                }
                profilePoly = settings.features.isPolynomial;
                settings.features.isPolynomial = true;
                profileRestrain = settings.features.restrainProfile;
                settings.features.restrainProfile = false;
                profileVisibility = profile.Visible;
                profile.Visible = true;
                profile.SetDefaultCoefs(true);
                profile.CalcPoints();
                // The chart is repainted synchronously with Update while the drag image is hidden,
                // so the new placeholders appear without the drag image on screen during the
                // paint.
                Invalidate(Rectangle.Ceiling(gp.Chart.Rect));
                DragImage.ShowImage(false);
                Update();
                DragImage.ShowImage(true);
            }
        }

        /// <summary>
        /// Undoes OnDragEnter only when it accepted the data. It restores the saved values and
        /// profile flags and clears both highlight references, so no highlight survives the drag.
        /// </summary>
        protected override void OnDragLeave(EventArgs drgevent)
        {
            base.OnDragLeave(drgevent);
            if (dragSupported)
            {
                for (int i = 0; i < rotors.Count; i++)
                {
                    rotors[i].OuterValue = rotorValues[i, 0];
                    rotors[i].InnerValue = rotorValues[i, 1];
                }
                for (int i = 0; i < limits.Length; i++)
                {
                    limits[i].Value = limitValues[i];
                    limits[i].Visible = limitVisibilities[i];
                }
                settings.features.restrainProfile = profileRestrain;
                settings.features.isPolynomial = profilePoly;
                profile.Visible = profileVisibility;
                profile.SetDefaultCoefs(false);
                profile.CalcPoints();
                if (curHighlighted != null)
                    curHighlighted.Highlighted = false;
                if (prevHighlighted != null)
                    prevHighlighted.Highlighted = false;
                Invalidate(Rectangle.Ceiling(gp.Chart.Rect));
                DragImage.ShowImage(false);
                Update();
                DragImage.ShowImage(true);
            }
        }

        private IHighlightable curHighlighted;
        private IHighlightable prevHighlighted;
        /// <summary>
        /// The drop effect stays None unless a target is found. Targets are tried in order: limits
        /// (not for vector drops), then the profile, then bars. A vector dropped on any bar
        /// highlights rotorVector as a whole. Highlights switch from the previous target to the new
        /// one, and the chart is repainted only when a highlight changed.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            bool dirty = false;

            curHighlighted = null;
            drgevent.Effect = DragDropEffects.None;
            // Drag coordinates arrive in screen space and must be converted before hit testing
            // against the chart rectangle.
            Point p = PointToClient(new Point(drgevent.X, drgevent.Y));
            if (dragSupported)
            {
                PointF pt;
                if (gp.Chart.Rect.Contains(new PointF(p.X, p.Y)))
                {
                    if (settings.general.alignment == Alignment.horizontal)
                    {
                        pt = new PointF(gp.Chart.Rect.Location.X, p.Y);
                    }
                    else
                    { 
                        pt = new PointF(p.X, gp.Chart.Rect.Location.Y);
                    }
                    if (gp.FindNearestPoint(pt, LimitList, out selectedCurve, out index))
                    {
                        if (!dragVector)
                            curHighlighted = selectedCurve.Tag as IHighlightable;
                    }
                    else if (gp.FindNearestPoint(new PointF(p.X, p.Y), ProfileList, out selectedCurve, out index))
                    {
                        curHighlighted = selectedCurve.Tag as IHighlightable;
                    }
                    else if (gp.FindNearestPoint(new PointF(p.X, p.Y), RotorList, out selectedCurve, out index))
                    {
                        if (dragVector)
                            curHighlighted = rotorVector;
                        else
                            curHighlighted = selectedCurve.Tag as IHighlightable;
                    }
                }
            }
            if (curHighlighted != null)
            {
                if (!curHighlighted.Highlighted)
                {
                    curHighlighted.Highlighted = true;
                    dirty = true;
                }
                if (curHighlighted != prevHighlighted && prevHighlighted != null)
                {
                    prevHighlighted.Highlighted = false;
                    dirty = true;
                }
                prevHighlighted = curHighlighted;
                drgevent.Effect = drgevent.AllowedEffect;
            }
            else if (prevHighlighted != null)
            {
                prevHighlighted.Highlighted = false;
                prevHighlighted = null;
                dirty = true;
            }
            if (dirty)
            {
                Invalidate(Rectangle.Ceiling(gp.Chart.Rect));
                DragImage.ShowImage(false);
                Update();
                DragImage.ShowImage(true);
            }
        }

        /// <summary>
        /// Ignored while locked. The saved values are restored first so that no placeholder
        /// survives. The dropped ids are then written into the settings for the target found by the
        /// last drag-over hit test, and ApplySettings rebuilds the channels from them.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            if (bLocked)
            {
                OnDragLeave(drgevent);
                return;
            }
            for (int i = 0; i < rotors.Count; i++)
            {
                rotors[i].OuterValue = rotorValues[i, 0];
                rotors[i].InnerValue = rotorValues[i, 1];
            }
            for (int i = 0; i < limits.Length; i++)
            {
                limits[i].Value = limitValues[i];
                limits[i].Visible = limitVisibilities[i];
            }
            settings.features.restrainProfile = profileRestrain;
            settings.features.isPolynomial = profilePoly;
            profile.Visible = profileVisibility;
            profile.SetDefaultCoefs(false);
            if (selectedCurve != null)
            {
                if (selectedCurve.Tag is Rotor)
                {
                    // A vector drop puts its id into entry 0 and clears the others, which switches
                    // the bars to vector mode through UpdateRotorChannels.
                    if (dragVector)
                    {
                        rotorVector.Highlighted = false;
                        for (int i = 0; i < settings.rotor.entries.Count; i++)
                            settings.rotor.entries[i].IdValue = (i == 0) ? dragIds[0] : "";
                    }
                    else
                    {
                        // Curve ids fill consecutive entries starting at the hit bar, and extra
                        // ids past the last segment are dropped. Three ids dropped on bar 2 of 5
                        // fill entries 2 to 4, while dropped on bar 4 only the first id is used.
                        if (rotorVector.HasChannel(0))
                        {
                            foreach (SettingsRotor.Entry e in settings.rotor.entries)
                                e.IdValue = "";
                        }
                        Rotor curRotor = selectedCurve.Tag as Rotor;
                        curRotor.Highlighted = false;
                        for (int i = rotors.IndexOf(selectedCurve.Tag as Rotor), j = 0; j < dragIds.Length && i < settings.rotor.entries.Count; i++, j++)
                            settings.rotor.entries[i].IdValue = dragIds[j];
                    }
                }
                else if (selectedCurve.Tag is Limit)
                {
                    Limit curLimit = selectedCurve.Tag as Limit;
                    curLimit.Highlighted = false;
                    if (curLimit == limits[0])
                        settings.features.limitLow.ChannelId = dragIds[0];
                    else
                        settings.features.limitUp.ChannelId = dragIds[0];
                }
                else if (selectedCurve.Tag is Profile)
                {
                    profile.Highlighted = false;
                    // The saved profilePoly, not the value forced during the drag, decides between
                    // coefficient channels and per-segment profile ids. A vector id goes to the
                    // first slot and the remaining slots are cleared.
                    if (dragVector)
                    {
                        if (profilePoly)
                        {
                            for (int i = 0; i < settings.features.coefs.Count; i++)
                                settings.features.coefs[i].ChannelId = (i == 0) ? dragIds[0] : "";
                        }
                        else
                        {
                            for (int i = 0; i < settings.rotor.entries.Count; i++)
                                settings.rotor.entries[i].IdProfile = (i == 0) ? dragIds[0] : "";
                        }
                    }
                    else
                    {
                        if (profilePoly)
                        {
                            if (profile.HasVectorChannel())
                            {
                                foreach (SettingsFeatures.Coef c in settings.features.coefs)
                                    c.ChannelId = "";
                            }
                            // Curve ids fill the slots from index 0, and every slot beyond the
                            // dropped ids is cleared.
                            for (int i = 0; i < settings.features.coefs.Count; i++)
                            {
                                if (i < dragIds.Length)
                                    settings.features.coefs[i].ChannelId = dragIds[i];
                                else
                                    settings.features.coefs[i].ChannelId = "";
                            }
                        }
                        else
                        {
                            if (profile.HasVectorChannel())
                            {
                                foreach (SettingsRotor.Entry e in settings.rotor.entries)
                                    e.IdProfile = "";
                            }
                            for (int i = 0; i < settings.rotor.entries.Count; i++)
                            {
                                if (i < dragIds.Length)
                                    settings.rotor.entries[i].IdProfile = dragIds[i];
                                else
                                    settings.rotor.entries[i].IdProfile = "";
                            }
                        }
                    }
                }
                ApplySettings();
                Invalidate(Rectangle.Ceiling(gp.Chart.Rect));
                DragImage.ShowImage(false);
                Update();
                DragImage.ShowImage(true);
            }
        }

        /// <summary>
        /// Taking focus on click ensures this view receives focus before the base handling runs.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!Focused)
                Focus();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// The right-click menu is built fresh each time. It offers signal removal only for a
        /// hovered bar or limit that has a channel, and never for the profile. The whole menu is
        /// disabled while locked. selectedCurve is cleared after any button, so the remove handler
        /// uses the target stored in the menu item's Tag.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ToolStripMenuItem toolStripItem;

                ContextMenuStrip ctxMenu = new ContextMenuStrip();
                ctxMenu.Closed += delegate { BeginInvoke(new MethodInvoker(ctxMenu.Dispose)); };
                IHighlightable curHighlightable = (selectedCurve == null) ? null : selectedCurve.Tag as IHighlightable;
                if (curHighlightable != null)
                {
                    bool channelPresent = false;
                    if (selectedCurve.Tag is Rotor)
                        channelPresent = !(selectedCurve.Tag as Rotor).HasNoChannel;
                    else if (selectedCurve.Tag is Limit)
                        channelPresent = (selectedCurve.Tag as Limit).HasChannel();

                    if (channelPresent)
                    {
                        toolStripItem = new ToolStripMenuItem(Resources.RemoveSignal, Resources.remove_small, OnRemoveChannel);
                        toolStripItem.Tag = curHighlightable;
                        ctxMenu.Items.Add(toolStripItem);
                        ctxMenu.Items.Add(new ToolStripSeparator());
                    }
                }
                toolStripItem = new ToolStripMenuItem(Resources.Properties + "...", Resources.ShowProperties, OnShowProperties);
                ctxMenu.Items.Add(toolStripItem);
                ctxMenu.Enabled = !Locked;
                ctxMenu.Show(PointToScreen(new Point(e.X, e.Y)));
            }
            selectedCurve = null;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// For a bar in vector mode every value id is cleared, because the vector feeds all bars.
        /// Otherwise only that bar's entry is cleared. A limit clears limitLow or limitUp, and the
        /// view is then rebuilt.
        /// </summary>
        protected void OnRemoveChannel(object sender, EventArgs e)
        {
            object target = ((ToolStripMenuItem)sender).Tag;
            if (target is Rotor)
            {
                if (rotorVector.HasChannel(0))
                {
                    foreach (SettingsRotor.Entry entry in settings.rotor.entries)
                        entry.IdValue = "";
                }
                else
                {
                    int i = rotors.IndexOf(target as Rotor);
                    settings.rotor.entries[i].IdValue = "";
                }
            }
            else if (target is Limit)
            {
                if (target == limits[0])
                    settings.features.limitLow.ChannelId = "";
                else
                    settings.features.limitUp.ChannelId = "";
            }
            ApplySettings();
            Invalidate(Rectangle.Ceiling(gp.Chart.Rect));
        }

        protected void OnShowProperties(object sender, EventArgs e)
        {
            ShowProperties(FindForm());
        }

        /// <summary>
        /// Keeps the pane filling the client area and recalculates the scales for the new size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            gp.Rect = ClientRectangle;
            using (Graphics g = CreateGraphics())
            {
                gp.CalcScales(g);
            }
        }

        public Size PixelSize
        {
            get
            {
                return Size;
            }
        }

        /// <summary>
        /// Profile state saved by OnDragEnter and restored on drag leave or drop.
        /// </summary>
        bool profileVisibility;
        bool profileRestrain;
        bool profilePoly;
        /// <summary>
        /// Swaps the live background, foreground and strip colors for the print colors, lays the
        /// pane out again, and paints through OnPaint with the origin moved to printRect. The local
        /// strip and profile variables shadow the fields, which is why the strip is reached through
        /// this.strip. Only the settings colors are restored here; the pane keeps the print colors
        /// until PostPrint reapplies the live ones.
        /// </summary>
        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            base.PrintTo(printGfx, printRect);

            Color back = settings.color.colorBack;
            Color fore = settings.color.colorFore;
            Color strip = settings.color.colorStrip;
            Color profile = settings.color.colorProfile;
            Color noChannel = settings.color.colorNoChannel;

            settings.color.colorBack = settings.print.BackColor;
            settings.color.colorFore = settings.print.ForeColor;
            this.strip.SetColor(settings.print.StripColor);
            SetBackgroundColor();
            SetForegroundColor();

            OnResize(new EventArgs());

            // store the old transform matrix of the printer
            Matrix oldMatrix = printGfx.Transform;
            // set up translation transform
            printGfx.TranslateTransform(printRect.X, printRect.Y);

            // The translate is applied before painting so the pane, laid out at its client
            // coordinates, lands at printRect's position. The previous transform is put back right
            // after.
            OnPaint(new PaintEventArgs(printGfx, printRect));

            // restore old transform matrix
            printGfx.Transform = oldMatrix;

            settings.color.colorBack = back;
            settings.color.colorFore = fore;
            this.strip.SetColor(strip);
        }

        /// <summary>
        /// Reapplies the restored live colors to the pane and lays it out again for the screen
        /// after printing.
        /// </summary>
        protected override void PostPrint()
        {
            SetBackgroundColor();
            SetForegroundColor();

            OnResize(new EventArgs());
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the base control's Print.
        /// </summary>
        void IPrintable.Print(Graphics g, Rectangle r)
        {
            base.Print(g, r);
        }
    }
}
