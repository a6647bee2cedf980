/*
 * Settings of a Y axis: number display, scale mode, manual range (static or from a channel) and
 * manual ticks. PrefYAxis2D adds the zones of 2D graphs, PrefColorAxis the colour list. Kept in
 * Preferences and stored in the registry; each axis works on a clone.
 */
using System;
using qualelia.Utility;
using qualelia.View.Common;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Each load passes the current field as its default, so the constructor values apply to every
    /// key the registry lacks.
    /// </summary>
    [Serializable]
    public class PrefYAxis
    {
        protected string section;

        public ScientificMode DisplayMode;
        public ScaleModeEnum ScaleMode;
        /// <summary>
        /// Either bound can be a static number or come from a channel.
        /// </summary>
        public PrefDynamicValue ManualScaleMin;
        public PrefDynamicValue ManualScaleMax;
        public bool UseManualTicks;
        public double ManualTickReference;
        public double ManualTickMajorStep;
        public int ManualTickNrMinor;

        public PrefYAxis(string section)
        {
            this.section = section;
            DisplayMode = ScientificMode.Auto;
            ScaleMode = ScaleModeEnum.Auto;
            ManualScaleMin = new PrefDynamicValue(0);
            // A manual range starts at 0..100.
            ManualScaleMax = new PrefDynamicValue(100);
            UseManualTicks = false;
            ManualTickReference = 0;
            // Manual ticks are off by default; their reference is 0, the major step 10 and the
            // minor count 4.
            ManualTickMajorStep = 10;
            ManualTickNrMinor = 4;
        }

        public PrefYAxis Clone()
        {
            // Goes through CloneHelper instead of MemberwiseClone; a MemberwiseClone would share
            // the two PrefDynamicValue objects between original and clone.
            return (PrefYAxis)CloneHelper.Clone(this);
        }

        public virtual void LoadFromRegistry()
        {
            Profiler prof = Util.Profiler;
            DisplayMode = (ScientificMode)prof.ReadProfileInt(section, "DisplayMode", (int)DisplayMode);
            ScaleMode = (ScaleModeEnum)prof.ReadProfileInt(section, "ScaleMode", (int)ScaleMode);
            // Each bound is stored in its own sub-section, section\MinValue or section\MaxValue.
            ManualScaleMin.LoadFromRegistry(section + "\\MinValue");
            ManualScaleMax.LoadFromRegistry(section + "\\MaxValue");
            UseManualTicks = prof.ReadProfileBool(section, "UseManualTicks", UseManualTicks);
            ManualTickReference = prof.ReadProfileDouble(section, "ManualTickReference", ManualTickReference);
            ManualTickMajorStep = prof.ReadProfileDouble(section, "ManualTickMajorStep", ManualTickMajorStep);
            ManualTickNrMinor = prof.ReadProfileInt(section, "ManualTickNrMinor", ManualTickNrMinor);
        }

        public virtual void SaveToRegistry()
        {
            Profiler prof = Util.Profiler;
            prof.WriteProfileInt(section, "DisplayMode", (int)DisplayMode);
            prof.WriteProfileInt(section, "ScaleMode", (int)ScaleMode);
            ManualScaleMin.SaveToRegistry(section + "\\MinValue");
            ManualScaleMax.SaveToRegistry(section + "\\MaxValue");
            prof.WriteProfileBool(section, "UseManualTicks", UseManualTicks);
            prof.WriteProfileDouble(section, "ManualTickReference", ManualTickReference);
            prof.WriteProfileDouble(section, "ManualTickMajorStep", ManualTickMajorStep);
            prof.WriteProfileInt(section, "ManualTickNrMinor", ManualTickNrMinor);
        }
    }

    [Serializable]
    public class PrefYAxis2D : PrefYAxis
    {
        public double FirstZone;
        public double ZoneWidth;

        public PrefYAxis2D(string section) : base(section)
        {
            // The zones start at 0 and are 1 wide by default.
            FirstZone = 0;
            ZoneWidth = 1;
        }

        public override void LoadFromRegistry()
        {
            // The base settings load first, then the two zone values from the same section.
            base.LoadFromRegistry();
            FirstZone = Util.Profiler.ReadProfileDouble(section, "FirstZone", FirstZone);
            ZoneWidth = Util.Profiler.ReadProfileDouble(section, "ZoneWidth", ZoneWidth);
        }

        public override void SaveToRegistry()
        {
            // The base settings are saved first, in the same section.
            base.SaveToRegistry();
            Util.Profiler.WriteProfileDouble(section, "FirstZone", FirstZone);
            Util.Profiler.WriteProfileDouble(section, "ZoneWidth", ZoneWidth);
        }
    }

    [Serializable]
    public class PrefColorAxis : PrefYAxis
    {
        /// <summary>
        /// The colour list for the colour axis, with the inherited range and tick settings.
        /// </summary>
        public ColorList ColorList;

        public PrefColorAxis(string section) : base(section)
        {
            ColorList = new ColorList();
        }

        public override void LoadFromRegistry()
        {
            base.LoadFromRegistry();
            // Missing keys give empty strings; the static manual bounds are passed along with the
            // two strings.
            ColorList.LoadFromStrings(Util.Profiler.ReadProfileString(section, "Colors", ""),
                Util.Profiler.ReadProfileString(section, "Positions", ""), ManualScaleMin.DefaultValue, ManualScaleMax.DefaultValue);
        }

        public override void SaveToRegistry()
        {
            base.SaveToRegistry();
            string colors, positions;
            // SaveToStrings turns the list into a colour string and a position string, which are
            // stored under "Colors" and "Positions".
            ColorList.SaveToStrings(out colors, out positions);
            Util.Profiler.WriteProfileString(section, "Colors", colors);
            Util.Profiler.WriteProfileString(section, "Positions", positions);
        }
    }
}
