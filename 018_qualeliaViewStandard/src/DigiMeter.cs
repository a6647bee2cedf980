/*
 * Shows the readings of one data channel in a WinForms control: the latest value on an LED-style
 * numeric indicator, with an optional min/max panel and a range bar. It draws its own title, close
 * and minimize buttons, and lets the user resize or move it from its edges. The host drives it
 * through AdvanceTime, which reads the channel's samples since the previous time reference, keeps
 * the running minimum, maximum and last value, and clears them when a second "reset" channel
 * rises. A DigiSettings object holds the configuration, and ApplySettings pushes it into the child
 * controls. DoLayout computes the rectangles that OnPaint, the mouse handlers and Print all share.
 * Channel references are taken from and returned to the host's DataProvider whenever a bound id
 * changes and when the control is disposed.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using Dundas.Gauges.WinControl;
using System.Collections.Generic;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.Logging;
using qualelia.View.Utility;

namespace qualelia.View.Standard
{
    /// <summary>
	/// DigiMeter's main control.
	/// </summary>
	public class DigiMeter : FloatableControl, IView, IViewWithProperties, IPrintable
    {
        /// <summary>
        /// View type string returned by ViewType, which identifies this kind of view to the host.
        /// </summary>
        public const string PluginViewType = "DigiMeter";
        /// <summary>
        /// Name of the view as exposed through ViewName; it starts as a resource string.
        /// </summary>
        private string name = Properties.Resources.DigiMeter;
        private IViewHost host;
        /// <summary>
        /// Live configuration, replaced by a clone when the properties dialog saves; the ChannelId
        /// and ResetId setters keep its ids in step with the bound channels.
        /// </summary>
        private DigiSettings settings;

        /// <summary>
        /// info is the channel whose values are shown; infoReset is a second channel whose rising
        /// value clears the readings. Both come from AddReferences and are released with
        /// RemoveReferences.
        /// </summary>
        private IChannelInfo info, infoReset;
        private Font font;
        private SolidBrush fore;
        /// <summary>
        /// Semi-transparent pens for the two-pixel bevels in DrawBorder, which picks them in pairs
        /// for a raised or a sunken look.
        /// </summary>
        private Pen
            pDark = new Pen(Color.FromArgb(75, Color.Black)),
            pLight = new Pen(Color.FromArgb(125, Color.White)),
            pDarker = new Pen(Color.FromArgb(125, Color.Black)),
            pLighter = new Pen(Color.FromArgb(200, Color.White));

        private ToolTip tooltip;
        private ContextMenuStrip contextMenu;

        /// <summary>
        /// Side in pixels of each button image; it is also used to slice the image strip and to
        /// place the buttons.
        /// </summary>
        const int btnLength = 13;
        const int space = 2;
        const int border = 4;
        /// <summary>
        /// Index of the image shown for each button, set by the mouse handlers: 0 at rest, 1 while
        /// hovered, 2 while pressed.
        /// </summary>
        int iClose, iMinimize;
        ImageList closeImages;
        ImageList minimizeImages;

        DigiProgress progress;
        /// <summary>
        /// The arrays let Init and ApplySettings treat all containers and indicators in loops.
        /// gcValue holds indValue, and gcMinMax holds indMin above indMax.
        /// </summary>
        GaugeContainer[] gcs;
        GaugeContainer gcValue, gcMinMax;
        NumericIndicator[] inds;
        NumericIndicator indValue, indMin, indMax;

        /// <summary>
        /// Positions of the "Min:" and "Max:" labels, computed by LayoutBottom and reused, scaled,
        /// by Print.
        /// </summary>
        Point pMin, pMax;
        string displayName;
        /// <summary>
        /// Header and button rectangles come from LayoutTop and serve both painting and mouse hit
        /// tests; the four edge strips are set in DoLayout.
        /// </summary>
        Rectangle rTitle, rClose, rMinimize;
        Rectangle rLeft, rTop, rRight, rBottom;
        /// <summary>
        /// Each flag stays true from the left-button press that started a resize or move until the
        /// matching release.
        /// </summary>
        bool bResize, bMove;
        bool dragAllowed = false;
        bool bLocked;
        bool bHidden;
        bool bRealtime = true;
        /// <summary>
        /// Time reference of the previous AdvanceTime tick. Zero means no window has started, so
        /// the next tick only records its time.
        /// </summary>
        long prevRef = 0;
        /// <summary>
        /// Reused window passed by ref to each Read call.
        /// </summary>
        TimeRange range;
        IChannelDataIterator data;
        /// <summary>
        /// True between HandleBeginDrag and HandleEndDrag; AdvanceTime ignores ticks while it is
        /// set.
        /// </summary>
        bool bPauze;

        /// <summary>
        /// plrHost goes to DigiSettings. When it is set, the buttons are hidden and the title spans
        /// the full width. The child controls must exist before settings are created, because
        /// ApplySettings writes into them.
        /// </summary>
        public DigiMeter(bool plrHost, IViewHost host)
        {
            this.host = host;

            // Full user painting with double buffering; ResizeRedraw repaints the whole control
            // after each resize.
            SetStyle(
                ControlStyles.ContainerControl |
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);

            SetStyle(
                ControlStyles.Opaque |
                ControlStyles.Selectable |
                ControlStyles.CacheText,
                false);

            // Lets channels be dropped onto the meter; see the drag-and-drop handlers.
            AllowDrop = true;

            fore = new SolidBrush(Color.Black);
            tooltip = new ToolTip();
            progress = new DigiProgress();

            iClose = iMinimize = 0;
            // The button images arrive as one horizontal strip cut into 13x13 frames. Frames 0–2
            // are the close button states and frames 3–5 the minimize button states, in the order
            // of iClose/iMinimize.
            ImageList btns = new ImageList();
            btns.ColorDepth = ColorDepth.Depth32Bit;
            btns.ImageSize = new Size(btnLength, btnLength);
            btns.Images.AddStrip(Properties.Resources.small_btns);

            closeImages = new ImageList();
            closeImages.ImageSize = btns.ImageSize;
            closeImages.ColorDepth = btns.ColorDepth;
            closeImages.Images.AddRange(
                new Image[]{
                    btns.Images[0],
                    btns.Images[1],
                    btns.Images[2]});

            minimizeImages = new ImageList();
            minimizeImages.ImageSize = btns.ImageSize;
            minimizeImages.ColorDepth = btns.ColorDepth;
            minimizeImages.Images.AddRange(
                new Image[]{
                    btns.Images[3],
                    btns.Images[4],
                    btns.Images[5]});
            // The slicing list is no longer needed once its frames have been added to the two
            // button lists.
            btns.Dispose();

            gcs = new GaugeContainer[2];
            gcs[0] = gcValue = new GaugeContainer();
            gcs[1] = gcMinMax = new GaugeContainer();
            inds = new NumericIndicator[3];
            inds[0] = indValue = new NumericIndicator();
            inds[1] = indMin = new NumericIndicator();
            inds[2] = indMax = new NumericIndicator();

            gcValue.NumericIndicators.Add(indValue);
            gcMinMax.NumericIndicators.Add(indMin);
            gcMinMax.NumericIndicators.Add(indMax);

            // Mouse presses and releases on the child controls are routed here, so focus, moving
            // and the context menu also work over them.
            foreach (GaugeContainer gc in gcs)
            {
                gc.MouseUp += DoMouseUp;
                gc.MouseDown += DoMouseDown;
            }
            progress.MouseUp += DoMouseUp;
            progress.MouseDown += DoMouseDown;

            // Init sets the fixed look and Reset puts every reading into the "no value" state
            // before the children are shown.
            Init();
            Reset();
            Controls.Add(gcValue);
            Controls.Add(gcMinMax);
            Controls.Add(progress);

            settings = new DigiSettings(plrHost);
            ApplySettings();
        }

        /// <summary>
        /// Fixed appearance of the gauge containers and indicators that no setting changes;
        /// ApplySettings later overrides the indicators' RefreshRate and style.
        /// </summary>
        void Init()
        {
            progress.Block = 3;
            progress.Margin = new Padding(5, 0, 5, 3);

            foreach (GaugeContainer gc in gcs)
            {
                gc.RefreshRate = 0;
                gc.AutoLayout = false;
                gc.BackFrame.FrameWidth = 0;
                gc.BackFrame.BorderWidth = 0;
                gc.BackFrame.ShadowOffset = 0;
                gc.AntiAliasing = AntiAliasing.High;
                gc.BackFrame.FrameStyle = BackFrameStyle.Edge;
                gc.BackFrame.BackGradientType = GradientType.None;
                gc.BackFrame.FrameShape = BackFrameShape.Rectangular;
            }
            foreach (NumericIndicator ni in inds)
            {
                ni.RefreshRate = 0;
                ni.BorderWidth = 0;
                ni.ShadowOffset = 0;
                ni.Minimum = double.NaN;
                ni.Maximum = double.NaN;
                ni.ShowDecimalPoint = true;
                ni.BackColor = Color.Transparent;
                ni.ResizeMode = ResizeMode.NoResize;
                ni.BackGradientType = GradientType.None;
                ni.IndicatorStyle = NumericIndicatorStyle.LedStyle;
            }

            // Values are in the container's 0–100 relative units: indValue fills its container,
            // while indMin takes the top half and indMax the bottom half of the min/max container.
            indValue.Location.X = indValue.Location.Y = 0;
            indValue.Size.Width = indValue.Size.Height = 100;
            indMin.Location.Y = 0;
            indMax.Location.Y = 50;
            indMax.Location.X = indMin.Location.X = 0;
            indMax.Size.Width = indMin.Size.Width = 100;
            indMax.Size.Height = indMin.Size.Height = 50;
        }

        /// <summary>
        /// Releases both channel references in one RemoveReferences call, then drops them, disposes
        /// the context menu and the drawing objects, and finally calls the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            List<string> ids = new List<string>(2);
            if (info != null) ids.Add(info.Id);
            if (infoReset != null) ids.Add(infoReset.Id);

            if (host.DataProvider != null && ids.Count > 0)
                host.DataProvider.RemoveReferences(ids.ToArray());
            info = infoReset = null;
            
            if (contextMenu != null) contextMenu.Dispose();
            font.Dispose();
            fore.Dispose();
            pDark.Dispose();
            pLight.Dispose();
            pDarker.Dispose();
            pLighter.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The minimize button is shown only while floating, which changes the title's available
        /// width. Any real change therefore redoes the layout and the truncated title. Setting the
        /// same value does nothing.
        /// </summary>
        protected override bool Floating
        {
            get
            {
                return base.Floating;
            }
            set
            {
                if (base.Floating != value)
                {
                    base.Floating = value;
                    DoLayout();
                    UpdateDisplayName();
                    Invalidate(false);
                }
            }
        }

        /// <summary>
        /// Get or set bound channel id
        /// </summary>
        public string ChannelId
        {
            // An empty string means no channel is bound.
            get
            {
                return info != null ? info.Id : "";
            }
            // null is treated as "". The old reference is released before the new one is added.
            // Even "" goes through AddReferences, so afterwards info is whatever the provider
            // returns for that id. Readings are cleared, and the layout, tooltip and title are
            // redone because the title depends on the id.
            set
            {
                if (value == null)
                    value = "";
                if (value != ChannelId)
                {
                    if (info != null)
                    {
                        host.DataProvider.RemoveReferences(new string[1] { ChannelId });
                        info = null;
                    }
                    // Stored in settings so that SaveToXml and the properties dialog see the
                    // current binding.
                    settings.channelId = value;
                    info = host.DataProvider.AddReferences(new string[1] { value })[0];
                    Reset();
                    DoLayout();
                    UpdateTooltip();
                    UpdateDisplayName();
                    Invalidate(false);
                }
            }
        }

        /// <summary>
        /// Same reference handling as ChannelId, but nothing is redrawn, because the reset channel
        /// is only read in AdvanceTime.
        /// </summary>
        public string ResetId
        {
            get
            {
                return infoReset != null ? infoReset.Id : "";
            }
            set
            {
                if (value == null)
                    value = "";
                if (value != ResetId)
                {
                    if (infoReset != null)
                    {
                        host.DataProvider.RemoveReferences(new string[1] { ResetId });
                        infoReset = null;
                    }
                    settings.resetId = value;
                    infoReset = host.DataProvider.AddReferences(new string[1] { value })[0];
                }
            }
        }

        /// <summary>
        /// A custom title wins. Otherwise the display name comes from an IChannelIdParser service
        /// when the host is an IViewHost3 that offers one, and from the raw channel id as a last
        /// resort.
        /// </summary>
        string Title
        {
            get
            {
                if (settings.useCustomTitle) return settings.customTitle;
                IViewHost3 host3 = host as IViewHost3;
                if (host3 != null)
                {
                    IChannelIdParser parser = host3.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
                    if (parser != null)
                        return parser.GetDisplayName(ChannelId);
                }
                return ChannelId;
            }
        }

        /// <summary>
        /// NaN marks "no value yet". AdvanceTime treats a NaN minimum or maximum as unset, so the
        /// next valid sample seeds both.
        /// </summary>
        void Reset()
        {
            progress.Value = float.NaN;
            indValue.Value = double.NaN;
            indMin.Value = double.NaN;
            indMax.Value = double.NaN;
        }

        
        /// <summary>
        /// Pushes every setting into the channel bindings, colours, indicators and containers, then
        /// recomputes the minimum size, layout and title. It is called from the constructor,
        /// LoadFromXml and the properties dialog's Save.
        /// </summary>
        void ApplySettings()
        {
            ChannelId = settings.channelId;
            ResetId = settings.resetId;

            font = settings.font;
            BackColor = settings.back;
            fore.Color = settings.fore;

            gcMinMax.Visible = settings.showMinMax;
            progress.Visible = settings.showProgress;
            progress.BackColor = settings.ledBack;
            progress.SetForeground(settings.progStart, settings.progStop);

            // Both strings get one character per digit, plus one when a sign is shown. For
            // example, 5 digits with a sign give six characters each.
            string offStr = "";
            string overStr = "";
            for(int i = 0; i < settings.ledDigitCount + (settings.sign == ShowSign.None ? 0 : 1); i++)
            {
                overStr += "E";
                offStr += "-";
            }
            foreach (NumericIndicator ni in inds)
            {
                ni.ShowSign = settings.sign;
                ni.IndicatorStyle = settings.style;
                ni.ShowLeadingZeros = settings.leadingZeros;
                ni.DigitColor = settings.ledDigit;
                ni.DecimalColor = settings.ledDecimal;
                // Unlit segments are drawn in translucent white on dark backgrounds (brightness
                // below 0.3) and in translucent black otherwise.
                ni.LedDimColor = Color.FromArgb(60, settings.ledBack.GetBrightness() < 0.3f ? Color.White : Color.Black);
                ni.Digits = settings.ledDigitCount;
                // Keeps the decimals below the digit count. For example, 4 digits with 6 requested
                // decimals gives 3.
                ni.Decimals = settings.ledDecimalCount < settings.ledDigitCount ? settings.ledDecimalCount : settings.ledDigitCount - 1;
                // Converts the update interval in milliseconds into refreshes per second, with a
                // floor of 10. For example, 250 ms gives 4, which is raised to 10, and 50 ms gives
                // 20.
                ni.RefreshRate = Math.Max(10, 1000f / settings.updateTime);
                ni.OffString = offStr;
                ni.OutOfRangeString = overStr;
            }
            foreach (GaugeContainer gc in gcs)
            {
                gc.BackFrame.BackColor = settings.ledBack;
                gc.BackColor = settings.ledBack;
            }

            SetMinimumSize();
            DoLayout();
            UpdateDisplayName();
            Invalidate();
        }

        /// <summary>
        /// Width allows 20 px per digit plus one more. Height is the font height plus 50, plus 30
        /// for the min/max panel and 20 for the range bar. For example, 6 digits, a 13 px font and
        /// both panels give 140 x 113.
        /// </summary>
        void SetMinimumSize()
        {
            MinimumSize = new Size(
                (settings.ledDigitCount + 1) * 20,
                font.Height + 50 + (settings.showMinMax ? 30 : 0) + (settings.showProgress ? 20 : 0));
        }

        /// <summary>
        /// Measures the title, places the close and minimize buttons at the right, and returns the
        /// y where the header ends. DoLayout uses that value as the top of the gauge area.
        /// </summary>
        int LayoutTop()
        {
            int bottomHeader = 0;
            rTitle = new Rectangle(new Point(6, 4), TextRenderer.MeasureText(Title, font));
            // With plrHost or a title taller than a button, the buttons are centred on the title
            // and the header ends at the title's bottom. Otherwise the title is centred on a
            // button row at y 4, and the header ends at 4 + 13 = 17.
            if (settings.plrHost || rTitle.Height > btnLength)
            {
                //rect buttons onder title
                bottomHeader = rTitle.Bottom;
                // The close button's left edge is at Width − 19: a 4 px border, a 2 px gap and the
                // 13 px button.
                rClose = new Rectangle(
                    Width - 4 - btnLength - 2,
                    rTitle.Top + (rTitle.Height - btnLength) / 2,
                    btnLength,
                    btnLength);
            }
            else
            {
                //rect buttons naast title
                rClose = new Rectangle(
                    Width - 4 - btnLength - 2,
                    4,
                    btnLength,
                    btnLength);
                rTitle.Y = rClose.Location.Y + (btnLength - rTitle.Height) / 2;
                bottomHeader = rClose.Location.Y + btnLength;
            }
            // The minimize button sits 2 px left of close, on the same row.
            rMinimize = new Rectangle(rClose.X - btnLength - 2, rClose.Y, btnLength, btnLength);
            // The title may run to the right edge with plrHost (no buttons drawn), up to the
            // minimize button when floating, and up to the close button otherwise.
            rTitle.Width = (settings.plrHost ? Width : Floating ? rMinimize.Left : rClose.Left) - rTitle.X - 2;//rect title

            return bottomHeader;
        }

        /// <summary>
        /// Lays out the min/max panel at the bottom. Its height is the larger of prefHeight and the
        /// two label heights plus 4. Labels are right-aligned in a column as wide as the wider
        /// label plus 4, each centred in its half. For example, with Height 200, prefHeight 60 and
        /// 15 px labels, topBottom = 200 − 6 − 60 = 134 and the method returns 132.
        /// </summary>
        int LayoutBottom(int prefHeight)
        {
            Size minSize = TextRenderer.MeasureText(Properties.Resources.Min + ":", font);
            Size maxSize = TextRenderer.MeasureText(Properties.Resources.Max + ":", font);
            int innerHeightBottom = minSize.Height + maxSize.Height + 4;
            innerHeightBottom = prefHeight > innerHeightBottom ? prefHeight : innerHeightBottom;
            int topBottom = Height - 4 - 2 - innerHeightBottom;
            int labelWidth = 4 + Math.Max(minSize.Width, maxSize.Width);
            pMin = new Point(labelWidth - minSize.Width, topBottom + (innerHeightBottom / 2 - minSize.Height) / 2);
            pMax = new Point(labelWidth - maxSize.Width, topBottom + innerHeightBottom / 2 + (innerHeightBottom / 2 - maxSize.Height) / 2);

            // The gauge is inset 2 px inside the area, leaving room for the sunken border that
            // OnPaint draws around it.
            gcMinMax.Bounds = new Rectangle(
                labelWidth + 2,
                topBottom + 2,
                Width - labelWidth - 2 - 4 - 4,
                innerHeightBottom - 4);

            return topBottom - 2;
        }

        /// <summary>
        /// Fills the band between t and b. When the range bar is shown, it takes the bottom third,
        /// rounded, and the value gauge gets the rest. For example, with t 17 and b 129, the bar
        /// height is round(112/3) = 37, so the bar sits at y 92 and the gauge at y 21 with height
        /// 73.
        /// </summary>
        void LayoutCenter(int t, int b)
        {
            if (settings.showProgress)
            {
                int progressHeight = (int)Math.Round((b - t) / 3.0);
                b -= progressHeight;
                
                progress.Location = new Point(8, b);
                progress.Size = new Size(Width - 8 - 8, progressHeight + 2);
            }
            gcValue.Location = new Point(8, t + 4);
            gcValue.Size = new Size(Width - 8 - 8, b - t - 2);            
        }

        /// <summary>
        /// The header is laid out first because its height sets how much the min/max panel gets:
        /// 40% of the remaining height with the range bar, 50% without. For example, with Height
        /// 200 and a header of 17, that is round(0.4 × 177) = 71.
        /// </summary>
        void DoLayout()
        {
            int bottomHeader = LayoutTop();
            double bottomHeight = settings.showProgress ? 0.4 : 0.5;
            int topBottom;
            if (settings.showMinMax)
            {
                topBottom = LayoutBottom((int)Math.Round(bottomHeight * (Height - bottomHeader - border - space)));
            }
            else
            {
                topBottom = Height - border - 3;
            }
            LayoutCenter(bottomHeader, topBottom - 3);

            // Three-pixel strips along each edge of the control.
            rTop = new Rectangle(0, 0, Width, 3);
            rLeft = new Rectangle(0, 0, 3, Height);
            rRight = new Rectangle(Width - 3, 0, 3, Height);
            rBottom = new Rectangle(0, Height - 3, Width, 3);
        }

        /// <summary>
        /// Fits the title into rTitle, so it must run after LayoutTop. Trailing characters are
        /// dropped until the text plus "..." fits, keeping at least one character. A title that
        /// already fits is left unchanged.
        /// </summary>
        void UpdateDisplayName()
        {
            displayName = Title;
            TextRenderer.MeasureText(displayName, font);
            Size textSize = TextRenderer.MeasureText(displayName, font);
            if (textSize.Width > rTitle.Width)
            {
                while (displayName.Length > 1 && 
                    TextRenderer.MeasureText(displayName + "...", font).Width > rTitle.Width)
                {
                    displayName = displayName.Substring(0, displayName.Length - 1);
                }
                displayName += "...";
            }
        }

        /// <summary>
        /// Uses the bound channel's Comment1, or an empty tip when there is none. Each child
        /// control gets the same tip, because hovering over a child does not show the parent's
        /// tooltip.
        /// </summary>
        void UpdateTooltip()
        {
            string tip = "";
            if (info != null && info.Channel != null)
            {
                tip = info.Channel.Comment1;
            }
            tooltip.SetToolTip(this, tip);
            //children should use parent's tooltip
            tooltip.SetToolTip(gcValue, tip);
            tooltip.SetToolTip(gcMinMax, tip);
            tooltip.SetToolTip(progress, tip);
        }

        /// <summary>
        /// Layout and title are recomputed before the base handler runs, and Update repaints at
        /// once, so the frame never shows stale rectangles.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            DoLayout();
            UpdateDisplayName();
            Update();
            base.OnResize(e);
        }

        /// <summary>
        /// Draws a two-pixel bevel: light top/left and dark bottom/right when upward (raised), the
        /// reverse when sunken. For printing, a half-pixel shift puts the lines on pixel centres
        /// and is undone afterwards.
        /// </summary>
        void DrawBorder(Graphics g, bool upward, Rectangle r, bool printing)
        {
            if (printing) g.TranslateTransform(0.5f, 0.5f);
            Pen
                p1 = upward ? pLight : pDarker,
                p2 = upward ? pLighter : pDark,
                p3 = upward ? pDark : pLight,
                p4 = upward ? pDarker : pLighter;

            g.DrawLine(p1, r.X, r.Y, r.Right - 1, r.Y);
            g.DrawLine(p1, r.X, r.Y + 1, r.X, r.Bottom - 1);
            g.DrawLine(p2, r.X + 2, r.Y + 1, r.Right - 2, r.Y + 1);
            g.DrawLine(p2, r.X + 1, r.Y + 1, r.X + 1, r.Bottom - 2);
            g.DrawLine(p3, r.Right - 2, r.Y + 2, r.Right - 2, r.Bottom - 3);
            g.DrawLine(p3, r.X + 2, r.Bottom - 2, r.Right - 2, r.Bottom - 2);
            g.DrawLine(p4, r.Right - 1, r.Y, r.Right - 1, r.Bottom - 1);
            g.DrawLine(p4, r.X, r.Bottom - 1, r.Right - 2, r.Bottom - 1);

            if (printing) g.TranslateTransform(-0.5f, -0.5f);
        }

        /// <summary>
        /// Draws only the title, buttons, labels and bevels from the rectangles set by DoLayout;
        /// the gauge and range bar children paint themselves.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawString(displayName, font, fore, rTitle.Location);

            if (!settings.plrHost)
            {
                e.Graphics.DrawImageUnscaled(closeImages.Images[iClose], rClose.Location);
                if (Floating)
                    e.Graphics.DrawImageUnscaled(minimizeImages.Images[iMinimize], rMinimize.Location);
            }
            if (settings.showMinMax)
            {
                e.Graphics.DrawString(Properties.Resources.Min + ":", font, fore, pMin);
                e.Graphics.DrawString(Properties.Resources.Max + ":", font, fore, pMax);
                DrawBorder(e.Graphics, false, Rectangle.Inflate(gcMinMax.Bounds, 2, 2), false);
            }
            // One sunken frame wraps the value gauge, together with the range bar when it is
            // shown.
            DrawBorder(e.Graphics, false,
                Rectangle.Inflate(settings.showProgress ? Rectangle.Union(gcValue.Bounds, progress.Bounds) : gcValue.Bounds, 2, 2), false);
            // Raised outer bevel just inside the edge, followed by a one-pixel black outline at
            // the very edge.
            DrawBorder(e.Graphics, true, Rectangle.Inflate(ClientRectangle, -1, -1), false);

            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);

            base.OnPaint(e);
        }

        #region Mouse handling
        /// <summary>
        /// Presses on children only take focus; moving and button handling need presses on the
        /// control itself.
        /// </summary>
        void DoMouseDown(object sender, MouseEventArgs e)
        {
            if (!this.Focused)
                Focus();
        }
        /// <summary>
        /// Maps the child-relative point into this control's coordinates and replays the release as
        /// its own. For example, a child at (8, 21) clicked at (10, 10) gives (18, 31).
        /// </summary>
        void DoMouseUp(object sender, MouseEventArgs e)
        {
            Point p = this.PointToClient((sender as Control).PointToScreen(e.Location));
            OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
        }
        /// <summary>
        /// With no button held, the cursor follows the resize anchor under the mouse, and the
        /// button hover images update, repainting only the button whose state changed. With a
        /// button held, an active resize or move continues.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.None)
            {
                Cursor = GetResizeCursor(GetResizeAnchor(this, e.Location));
                if (Cursor == Cursors.Default && !settings.plrHost)
                {
                    if (rClose.Contains(e.Location))
                    {
                        if (iClose != 1)
                        {
                            iClose = 1;
                            Invalidate(rClose, false);
                        }
                    }
                    else
                    {
                        if (iClose != 0)
                        {
                            iClose = 0;
                            Invalidate(rClose, false);
                        }
                    }
                    if (Floating)
                    {
                        if (rMinimize.Contains(e.Location))
                        {
                            if (iMinimize != 1)
                            {
                                iMinimize = 1;
                                Invalidate(rMinimize, false);
                            }
                        }
                        else
                        {
                            if (iMinimize != 0)
                            {
                                iMinimize = 0;
                                Invalidate(rMinimize, false);
                            }
                        }
                    }
                }
            }
            else
            {
                if (bResize)
                {
                    DoResize(e.Location);
                }
                else if (bMove)
                {
                    DoMove(e.Location);
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// A left press on a resize edge starts resizing. Otherwise, without plrHost, a press on a
        /// button marks it pressed, and a press anywhere else starts a move. With plrHost, only
        /// resizing is possible.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!this.Focused)
                Focus();
            if (e.Button == MouseButtons.Left)
            {
                AnchorStyles anc = GetResizeAnchor(this, e.Location);
                Cursor = GetResizeCursor(anc);
                if (Cursor != Cursors.Default)
                {
                    bResize = true;
                    StartResize(e.Location, anc);
                }
                else if (!settings.plrHost)
                {
                    bool bDown = false;
                    if (rClose.Contains(e.Location))
                    {
                        iClose = 2;
                        Invalidate(rClose, false);
                        bDown = true;
                    }
                    else if (Floating && rMinimize.Contains(e.Location))
                    {
                        iMinimize = 2;
                        Invalidate(rMinimize, false);
                        bDown = true;
                    }
                    if (!bDown)
                    {
                        bMove = true;
                        StartMove(this, e.Location);
                    }
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Close or minimize fires only if the release is still over the button that was pressed;
        /// the button returns to its resting image either way.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (bResize)
                {
                    StopResize();
                    bResize = false;
                }
                else if (bMove)
                {
                    bMove = false;
                    StopMove(e.Location);
                }
                else if (iClose == 2)
                {
                    if (rClose.Contains(e.Location))
                        OnClose(EventArgs.Empty);
                    iClose = 0;
                    Invalidate(rClose, false);
                }
                else if (iMinimize == 2)
                {
                    if (rMinimize.Contains(e.Location))
                        OnMinimize(EventArgs.Empty);
                    iMinimize = 0;
                    Invalidate(rMinimize, false);
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // The context menu is rebuilt on every right click and the previous one disposed,
                // so the checks and enabled states always match the current settings and lock.
                if (contextMenu != null) contextMenu.Dispose();
                ContextMenuStrip menu = contextMenu = new ContextMenuStrip();
                // Reset and Remove appear only when a channel reference is held. Every editing
                // item is disabled while the view is locked.
                if (info != null)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(
                        Properties.Resources.Reset,
                        Properties.Resources.img_reset, OnReset);
                    item.Enabled = !bLocked;
                    menu.Items.Add(item);

                    item = new ToolStripMenuItem(
                        Properties.Resources.RemoveChannel,
                        Properties.Resources.remove_small, OnRemoveChannel);
                    item.Enabled = !bLocked;
                    menu.Items.Add(item);

                    menu.Items.Add(new ToolStripSeparator());
                }
                ToolStripMenuItem mItem = new ToolStripMenuItem(Properties.Resources.ShowMinMax, null, OnMinMaxChanged);
                mItem.Checked = settings.showMinMax;
                mItem.Enabled = !bLocked;
                menu.Items.Add(mItem);

                mItem = new ToolStripMenuItem(Properties.Resources.ShowRangeBar, null, OnRangeBarChanged);
                mItem.Checked = settings.showProgress;
                mItem.Enabled = !bLocked;
                menu.Items.Add(mItem);

                menu.Items.Add(new ToolStripSeparator());

                ToolStripMenuItem item2 = new ToolStripMenuItem(
                    Properties.Resources.Properties + "...",
                    Properties.Resources.prop_small, OnShowProperties);
                item2.Enabled = !bLocked;
                menu.Items.Add(item2);

                menu.Show(this, new Point(e.X, e.Y));
            }
            base.OnMouseUp(e);
        }
        /// <summary>
        /// Unbinding goes through the ChannelId setter, which releases the reference and clears the
        /// display.
        /// </summary>
        public void OnRemoveChannel(object sender, EventArgs e)
        {
            ChannelId = "";
        }
        public void OnReset(object sender, EventArgs e)
        {
            Reset();
        }
        /// <summary>
        /// Flips only the min/max flag and relays out, without going through ApplySettings;
        /// OnRangeBarChanged does the same for the range bar.
        /// </summary>
        public void OnMinMaxChanged(object sender, EventArgs e)
        {
            settings.showMinMax = !settings.showMinMax;
            gcMinMax.Visible = settings.showMinMax;
            SetMinimumSize();
            DoLayout();
            Invalidate();
        }
        public void OnRangeBarChanged(object sender, EventArgs e)
        {
            settings.showProgress = !settings.showProgress;
            progress.Visible = settings.showProgress;
            SetMinimumSize();
            DoLayout();
            Invalidate();
        }
        public void OnShowProperties(object sender, EventArgs e)
        {
            ShowProperties(FindForm());
        }
        #endregion

        #region Drag-amp-drop
        /// <summary>
        /// Accepts the application's own channel drag object, or any data from which the host can
        /// extract a channel id.
        /// </summary>
        private bool IsDragSupported(IDataObject dataObject)
        {
            if (dataObject.GetDataPresent(typeof(ChannelDragObject)))
                return true;
            string id = host.GetChannelIdFromClipboard(dataObject);
            return !String.IsNullOrEmpty(id);
        }

        /// <summary>
        /// The decision is cached here and reused by every DragOver. A locked view never accepts a
        /// drop.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            dragAllowed = (!bLocked && IsDragSupported(e.Data));
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            e.Effect = dragAllowed ? e.AllowedEffect : DragDropEffects.None;
        }

        /// <summary>
        /// A drag carrying several channels binds only the first id.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            string[] s;

            if (e.Data.GetDataPresent(typeof(ChannelDragObject)))
            {
                ChannelDragObject o = (ChannelDragObject)e.Data.GetData(typeof(ChannelDragObject));
                s = o.Ids;
            }
            else
            {
                string id = host.GetChannelIdFromClipboard(e.Data);
                if (String.IsNullOrEmpty(id))
                    return;
                s = new string[] { id };
            }

            ChannelId = s[0];
            Invalidate(false);
        }

        #endregion

        #region IView Members

        public Control MainControl
        {
            get { return this; }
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

        /// <summary>
        /// Read by the context menu and the drag handlers to refuse edits.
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


        #endregion

        #region IChannelView Members

        /// <summary>
        /// Any change zeroes prevRef, so the next tick starts a fresh window instead of reading
        /// across the gap.
        /// </summary>
        public bool Realtime
        {
            get { return bRealtime; }
            set
            {
                prevRef = 0;
                bRealtime = value;
            }
        }
        public TimeSpan UpdateTime
        {
            get { return TimeSpan.FromMilliseconds(settings.updateTime); }
        }

        /// <summary>
        /// The first tick after a start or restart only records its time. Later ticks read the
        /// value channel from prevRef to timeRef, updating min, max and last value, then scan the
        /// reset channel and finally advance prevRef. While paused, prevRef stays put, so the first
        /// tick after the pause covers the whole paused span.
        /// </summary>
        public void AdvanceTime(long timeRef, bool bTimeResync)
        {
            if (bRealtime && !bPauze)
            {
                if (prevRef == 0)
                {
                    prevRef = timeRef;
                    return;
                }

                if (info != null && info.Data != null)
                {
                    range.End = timeRef;
                    range.Begin = prevRef;

                    data = info.Data.Read(ref range);
                    if (data != null)
                    {
                        float val;
                        float last = float.NaN;
                        while (!data.IsEob())
                        {
                            val = data.CurrentValue;
                            if (!float.IsNaN(val))
                            {
                                // Comparisons with NaN are false, so the explicit NaN checks let
                                // the first valid sample seed the minimum and maximum.
                                if (val < indMin.Value || double.IsNaN(indMin.Value))
                                    indMin.Value = val;
                                if (val > indMax.Value || double.IsNaN(indMax.Value))
                                    indMax.Value = val;
                                last = val;
                            }
                            data.Next();
                        }
                        // If the window held no valid sample, the previous value stays on display.
                        if (!float.IsNaN(last))
                            indValue.Value = last;
                        // The range bar shows where the current value lies between min and max as
                        // a fraction. For example, min 2, max 12 and value 7 give 0.5.
                        progress.Value = (float)((indValue.Value - indMin.Value) / (indMax.Value - indMin.Value));
                    }
                }

                if (infoReset != null && infoReset.Data != null)
                {
                    range.End = timeRef;
                    range.Begin = prevRef;

                    data = infoReset.Data.Read(ref range);
                    if (data != null)
                    {
                        bool bReset = false;
                        float next;
                        // Each reset-channel sample is compared with the one before it, starting
                        // from the first sample itself; any rise clears the readings. For example,
                        // samples 0, 0, 1 trigger a reset, while 1, 1, 0 do not.
                        float prev = 0;
                        if (!data.IsEob())
                            prev = data.CurrentValue;
                        while (!data.IsEob() && !bReset)
                        {
                            next = data.CurrentValue;
                            if (prev < next) bReset = true;
                            prev = next;
                            data.Next();
                        }
                        if (bReset)
                            Reset();
                    }
                }

                prevRef = timeRef;
            }
        }

        /// <summary>
        /// Pauses data reading; ticks are skipped until HandleEndDrag.
        /// </summary>
        public void HandleBeginDrag()
        {
            bPauze = true;
        }

        public void HandleEndDrag()
        {
            bPauze = false;
        }

        #endregion

        public event EventHandler BeginDrag;
        public event EventHandler EndDrag;

        /// <summary>
        /// Channel metadata may have changed, so the title and tooltip are refreshed; a repaint
        /// happens only if the truncated title differs. Readings are always cleared.
        /// </summary>
        public void OnChannelsUpdated()
        {
            string oldName = displayName;
            UpdateDisplayName();
            UpdateTooltip();
            if (oldName != displayName)
                Invalidate();
            Reset();
        }

        /// <summary>
        /// Persists the settings together with the current size.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            settings.SaveToXml(xmlOut, Size);
        }

        /// <summary>
        /// The size is set after ApplySettings has updated MinimumSize, so WinForms raises a stored
        /// size that is smaller than the new minimum.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            Size size = settings.LoadFromXml(xmlIn);
            ApplySettings();
            Size = size;
        }


        /// <summary>
        /// Binds the given id, replacing any channel already shown.
        /// </summary>
        public void AddChannel(string id)
        {
            ChannelId = id;
        }

        /// <summary>
        /// Appends the bound value channel and reset channel ids, skipping the empty ones.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            if (ChannelId != "")
                channels.Add(ChannelId);
            if (ResetId != "")
                channels.Add(ResetId);
        }

        /// <summary>
        /// The dialog's editor, alive from ShowProperties until the dialog's Close event.
        /// </summary>
        DigiPropControl propControl;
        /// <summary>
        /// The editor works on a clone, so closing without saving leaves the live settings
        /// untouched. The dialog is modal, and its handlers are unhooked once it returns.
        /// </summary>
        public void ShowProperties(IWin32Window parent)
        {
            propControl = new DigiPropControl(settings.Clone(), false, host);
            GenericViewProperties props = new GenericViewProperties();
            props.AddNode(ViewName, Properties.Resources.digi_small, propControl, null);

            ViewPropertiesForm form = new ViewPropertiesForm(props);
            props.Save += OnApplyProperties;
            props.Close += OnCloseProperties;
            form.ShowDialog(parent);
            form.Dispose();
            props.Save -= OnApplyProperties;
            props.Close -= OnCloseProperties;
        }

        /// <summary>
        /// Clones again, so further edits in the still-open dialog don't reach the live settings
        /// until the next Save.
        /// </summary>
        private void OnApplyProperties(object sender, EventArgs e)
        {
            settings = propControl.Settings.Clone();
            ApplySettings();
        }
        private void OnCloseProperties(object sender, EventArgs e)
        {
            propControl.Dispose();
            propControl = null;
        }


        #region IPrintable Members

        /// <summary>
        /// The printing layout is based on the control's on-screen size.
        /// </summary>
        public Size PixelSize
        {
            get
            {
                return Size;
            }
        }

        /// <summary>
        /// Scales the on-screen layout into printRect through ProportionalPrintLayout, using the
        /// rectangles and label points from the last DoLayout, then draws the title, gauges, labels
        /// and bevels.
        /// </summary>
        public void Print(Graphics printGfx, System.Drawing.Rectangle printRect)
        {
            using (Brush brush = new SolidBrush(BackColor))
            {
                printGfx.FillRectangle(brush, printRect);
            }

            string text = Title;
            SizeF textSize = printGfx.MeasureString(text, font);
            // When too wide, "..." is appended and then one real character before it is removed
            // per pass, until the text fits or only "..." remains. For example, "Pressure..."
            // becomes "Pressur...", then "Pressu...".
            if (textSize.Width > printRect.Width - border)
            {
                text += "...";
                textSize = printGfx.MeasureString(text, font);
                while (text.Length > 3 && textSize.Width > printRect.Width - border)
                {
                    text = text.Substring(0, text.Length - 4) + "...";
                    textSize = printGfx.MeasureString(text, font);
                }
            }

            printGfx.DrawString(text, font, fore, printRect.X + border, printRect.Y + border);

            ProportionalPrintLayout proPrint = new ProportionalPrintLayout(ClientRectangle, printRect);
            Rectangle
                rValue = proPrint.GetRectangle(gcValue.Bounds),
                rProgress = proPrint.GetRectangle(progress.Bounds),
                rMinMax = proPrint.GetRectangle(gcMinMax.Bounds);

            // Each gauge is printed 1 px inside its scaled rectangle, leaving its bevel visible
            // around it.
            gcValue.Printing.PrintPaint(printGfx, Rectangle.Inflate(rValue, -1, -1));

            if (progress.Visible)
                progress.Print(printGfx, rProgress);

            if (gcMinMax.Visible)
            {
                printGfx.DrawString(Properties.Resources.Min + ":", font, fore,
                    new Point(printRect.X + proPrint.GetWidth(pMin.X, true), printRect.Y + proPrint.GetHeight(pMin.Y, true)));
                printGfx.DrawString(Properties.Resources.Max + ":", font, fore,
                    new Point(printRect.X + proPrint.GetWidth(pMax.X, true), printRect.Y + proPrint.GetHeight(pMax.Y, true)));

                gcMinMax.Printing.PrintPaint(printGfx, Rectangle.Inflate(rMinMax, -1, -1));
                DrawBorder(printGfx, false, Rectangle.Inflate(rMinMax, 2, 2), true);
            }

            DrawBorder(printGfx, false,
                Rectangle.Inflate(progress.Visible ? Rectangle.Union(rValue, rProgress) : rValue, 2, 2), true);
            DrawBorder(printGfx, true, Rectangle.Inflate(printRect, -1, -1), true);

            // The half-pixel offset lines the outline up with the pixel grid, as DrawBorder does
            // when printing.
            printGfx.DrawRectangle(Pens.Black, printRect.X + 0.5f, printRect.Y + 0.5f, printRect.Width - 1, printRect.Height - 1);
        }

        #endregion
    }
}
