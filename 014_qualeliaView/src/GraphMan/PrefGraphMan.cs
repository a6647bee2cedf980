/*
 * Settings of a whole trend graph view (colours, fonts, layout, update and idle times). One
 * instance holds the defaults in Preferences (registry), each GraphManager works on a clone.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using qualelia.Utility;
using qualelia.View.Common;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Holds colours, fonts, layout and timing for a graph view; Clone copies the arrays, and the
    /// registry methods go through one key per field.
    /// </summary>
    public class PrefGraphMan
    {
        /// <summary>
        /// Registry section under which every key of this instance lives.
        /// </summary>
        protected string section;

        public bool PlrMode;
        /// <summary>
        /// Although typed as SmoothingMode, this setting is stored only as the bool "Smoothing".
        /// </summary>
        public SmoothingMode DrawMode;
        public LayoutType LayoutType;
        public LegendStyle LegendStyle;
        public MarkerGridVisibility MarkerGridVisibility;
        public TimeSpan UpdateTime;
        public TimeSpan MaxIdleTime;
        public bool ShowDigitalOnTop;
        public bool ShowGridLines;
        public bool ShowGripper;
        public bool ShowSignalBars;
        public bool ShowToolbar;
        public bool ShowValuesInLegend;
        public bool ShowYAxis;
        public Color BackgroundColor;
        public ColorBlend BackColor;
        public Color GridColor;
        public Color AxisColor;
        public Color[] SignalColors;
        public Font AxisFont;
        public Font LegendFont;
        public Font TextFont;

        public PrefGraphMan(string section, bool bPlrMode)
        {
            this.section = section;
            PlrMode = bPlrMode;
            DrawMode = PaintMode.HighSpeed;
            LayoutType = LayoutType.RightToLeft;
            LegendStyle = LegendStyle.Transparent;
            MarkerGridVisibility = MarkerGridVisibility.WhenPaused;
            // Defaults: update every 100 ms, maximum idle time 60 s.
            UpdateTime = TimeSpan.FromMilliseconds(100);
            MaxIdleTime = TimeSpan.FromSeconds(60);
            ShowDigitalOnTop = false;
            ShowGridLines = true;
            ShowGripper = true;
            ShowSignalBars = true;
            ShowToolbar = true;
            ShowValuesInLegend = false;
            ShowYAxis = true;
            BackgroundColor = SystemColors.Control;
            // Two white stops at 0 and 1 give a uniform white graph background.
            BackColor = new ColorBlend(2);
            BackColor.Colors[0] = BackColor.Colors[1] = Color.White;
            BackColor.Positions[0] = 0f;
            BackColor.Positions[1] = 1f;
            GridColor = Color.LightGray;
            AxisColor = Color.Black;
            // Sixteen default signal colours; NrSignalColors and the SignalColor_i keys follow the
            // array length.
            SignalColors = new Color[] {
                Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Magenta, Color.DarkCyan, Color.Brown, Color.Black,
                Color.RoyalBlue, Color.Crimson, Color.LimeGreen, Color.Goldenrod, Color.DarkViolet, Color.Teal, Color.Olive, Color.Gray };
            // Default fonts are 8-point Arial for the axis and legend and 10-point Arial for text.
            AxisFont = new Font("Arial", 8f);
            LegendFont = new Font("Arial", 8f);
            TextFont = new Font("Arial", 10f);
        }

        public int NrSignalColors
        {
            get { return SignalColors.Length; }
        }

        public PrefGraphMan Clone()
        {
            // MemberwiseClone would share the arrays, so SignalColors and the blend's arrays are
            // copied; the Font objects remain shared with the original.
            PrefGraphMan clone = (PrefGraphMan)MemberwiseClone();
            clone.SignalColors = (Color[])SignalColors.Clone();
            // Creates a new blend of the same length, then copies the colours and positions into
            // it.
            clone.BackColor = new ColorBlend(BackColor.Colors.Length);
            BackColor.Colors.CopyTo(clone.BackColor.Colors, 0);
            BackColor.Positions.CopyTo(clone.BackColor.Positions, 0);
            return clone;
        }

        public void LoadFromRegistry()
        {
            Profiler prof = Util.Profiler;
            // The bool maps true to HighQuality and false to HighSpeed; any other DrawMode is
            // saved as false and comes back as HighSpeed.
            DrawMode = prof.ReadProfileBool(section, "Smoothing", DrawMode == PaintMode.HighQuality) ? PaintMode.HighQuality : PaintMode.HighSpeed;
            // The key "Orientation" holds the LayoutType as an int; the cast does not check that
            // the value is defined.
            LayoutType = (LayoutType)prof.ReadProfileInt(section, "Orientation", (int)LayoutType);
            LegendStyle = (LegendStyle)prof.ReadProfileInt(section, "LegendStyle", (int)LegendStyle);
            MarkerGridVisibility = (MarkerGridVisibility)prof.ReadProfileInt(section, "MarkerGridVisibility", (int)MarkerGridVisibility);
            // UpdateTime is stored in milliseconds and MaxIdleTime in seconds.
            UpdateTime = TimeSpan.FromMilliseconds(prof.ReadProfileDouble(section, "UpdateTime", UpdateTime.TotalMilliseconds));
            MaxIdleTime = TimeSpan.FromSeconds(prof.ReadProfileDouble(section, "MaxIdleTime", MaxIdleTime.TotalSeconds));
            ShowDigitalOnTop = prof.ReadProfileBool(section, "ShowDigitalOnTop", ShowDigitalOnTop);
            ShowGridLines = prof.ReadProfileBool(section, "ShowGridLines", ShowGridLines);
            ShowGripper = prof.ReadProfileBool(section, "ShowGripper", ShowGripper);
            ShowSignalBars = prof.ReadProfileBool(section, "ShowSignalBars", ShowSignalBars);
            ShowToolbar = prof.ReadProfileBool(section, "ShowToolbar", ShowToolbar);
            ShowValuesInLegend = prof.ReadProfileBool(section, "ShowValuesInLegend", ShowValuesInLegend);
            ShowYAxis = prof.ReadProfileBool(section, "ShowYAxis", ShowYAxis);
            BackgroundColor = prof.ReadProfileColor(section, "BackgroundColor", BackgroundColor);
            string blend = prof.ReadProfileString(section, "GraphColor", "");
            // An empty string means no stored blend, so the default BackColor is kept.
            if (blend.Length > 0)
                BackColor = ColorBlendConverter.ConvertFromString(blend);
            GridColor = prof.ReadProfileColor(section, "GridColor", GridColor);
            AxisColor = prof.ReadProfileColor(section, "AxisColor", AxisColor);
            // Reads one key per colour over the current array length, so SignalColor_0 to
            // SignalColor_15.
            for (int i = 0; i < SignalColors.Length; i++)
                SignalColors[i] = prof.ReadProfileColor(section, "SignalColor_" + i.ToString(), SignalColors[i]);
            AxisFont = prof.ReadProfileFont(section, "AxisFont", AxisFont);
            LegendFont = prof.ReadProfileFont(section, "LegendFont", LegendFont);
            TextFont = prof.ReadProfileFont(section, "TextFont", TextFont);
        }

        public void SaveToRegistry()
        {
            Profiler prof = Util.Profiler;
            // The reverse of the load's mapping: only HighQuality is saved as true.
            prof.WriteProfileBool(section, "Smoothing", DrawMode == PaintMode.HighQuality);
            prof.WriteProfileInt(section, "Orientation", (int)LayoutType);
            prof.WriteProfileInt(section, "LegendStyle", (int)LegendStyle);
            prof.WriteProfileInt(section, "MarkerGridVisibility", (int)MarkerGridVisibility);
            prof.WriteProfileDouble(section, "UpdateTime", UpdateTime.TotalMilliseconds);
            prof.WriteProfileDouble(section, "MaxIdleTime", MaxIdleTime.TotalSeconds);
            prof.WriteProfileBool(section, "ShowDigitalOnTop", ShowDigitalOnTop);
            prof.WriteProfileBool(section, "ShowGridLines", ShowGridLines);
            prof.WriteProfileBool(section, "ShowGripper", ShowGripper);
            prof.WriteProfileBool(section, "ShowSignalBars", ShowSignalBars);
            prof.WriteProfileBool(section, "ShowToolbar", ShowToolbar);
            prof.WriteProfileBool(section, "ShowValuesInLegend", ShowValuesInLegend);
            prof.WriteProfileBool(section, "ShowYAxis", ShowYAxis);
            prof.WriteProfileColor(section, "BackgroundColor", BackgroundColor);
            // The blend is stored as one string under "GraphColor" and parsed back by
            // ColorBlendConverter.ConvertFromString on load.
            prof.WriteProfileString(section, "GraphColor", ColorBlendConverter.ConvertToString(BackColor));
            prof.WriteProfileColor(section, "GridColor", GridColor);
            prof.WriteProfileColor(section, "AxisColor", AxisColor);
            for (int i = 0; i < SignalColors.Length; i++)
                prof.WriteProfileColor(section, "SignalColor_" + i.ToString(), SignalColors[i]);
            prof.WriteProfileFont(section, "AxisFont", AxisFont);
            prof.WriteProfileFont(section, "LegendFont", LegendFont);
            prof.WriteProfileFont(section, "TextFont", TextFont);
        }
    }
}
