/*
 * Default drawing settings of the graphs: line width and filling of new analog and digital
 * channels (PrefGraph), the cross profile of 2D graphs (PrefGraph2D) and the range and scrolling
 * mode of a new time axis (PrefTimeAxis). Kept in Preferences and stored in the registry.
 */
using System;
using qualelia.Utility;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Each load passes the current field as the default value, so values set in the constructor
    /// remain in force for every key the registry does not override.
    /// </summary>
    [Serializable]
    public class PrefGraph
    {
        /// <summary>
        /// Registry section under which all keys of this instance are read and written.
        /// </summary>
        protected string section;

        public bool AnalogFilled;
        public int AnalogPenWidth;
        public bool DigitalFilled;
        public int DigitalPenWidth;

        public PrefGraph(string section)
        {
            this.section = section;
            AnalogFilled = false;
            AnalogPenWidth = 1;
            // New digital channels are drawn filled by default, analog ones unfilled; both use a
            // pen width of 1.
            DigitalFilled = true;
            DigitalPenWidth = 1;
        }

        public PrefGraph Clone()
        {
            // MemberwiseClone gives an independent copy, since the fields are value types and an
            // immutable string.
            return (PrefGraph)MemberwiseClone();
        }

        public void LoadFromRegistry()
        {
            Profiler prof = Util.Profiler;
            AnalogFilled = prof.ReadProfileBool(section, "AnalogFilled", AnalogFilled);
            AnalogPenWidth = prof.ReadProfileInt(section, "AnalogPenWidth", AnalogPenWidth);
            DigitalFilled = prof.ReadProfileBool(section, "DigitalFilled", DigitalFilled);
            DigitalPenWidth = prof.ReadProfileInt(section, "DigitalPenWidth", DigitalPenWidth);
        }

        public void SaveToRegistry()
        {
            Profiler prof = Util.Profiler;
            prof.WriteProfileBool(section, "AnalogFilled", AnalogFilled);
            prof.WriteProfileInt(section, "AnalogPenWidth", AnalogPenWidth);
            prof.WriteProfileBool(section, "DigitalFilled", DigitalFilled);
            prof.WriteProfileInt(section, "DigitalPenWidth", DigitalPenWidth);
        }
    }

    /// <summary>
    /// Holds one switch: whether 2D graphs show the cross profile, off by default.
    /// </summary>
    [Serializable]
    public class PrefGraph2D
    {
        protected string section;

        public bool ShowCrossProfile;

        public PrefGraph2D(string section)
        {
            this.section = section;
            ShowCrossProfile = false;
        }

        public PrefGraph2D Clone()
        {
            return (PrefGraph2D)MemberwiseClone();
        }

        public void LoadFromRegistry()
        {
            ShowCrossProfile = Util.Profiler.ReadProfileBool(section, "ShowCrossProfile", ShowCrossProfile);
        }

        public void SaveToRegistry()
        {
            Util.Profiler.WriteProfileBool(section, "ShowCrossProfile", ShowCrossProfile);
        }
    }

    /// <summary>
    /// Range is stored in the registry as seconds in a double.
    /// </summary>
    [Serializable]
    public class PrefTimeAxis
    {
        protected string section;

        public TimeSpan Range;
        public bool Scrolling;

        public PrefTimeAxis(string section)
        {
            this.section = section;
            // A new time axis spans 40 seconds and scrolls by default.
            Range = TimeSpan.FromSeconds(40);
            Scrolling = true;
        }

        public PrefTimeAxis Clone()
        {
            return (PrefTimeAxis)MemberwiseClone();
        }

        public void LoadFromRegistry()
        {
            Profiler prof = Util.Profiler;
            // The stored seconds are converted back to a TimeSpan; a stored 40 gives 40 s.
            Range = TimeSpan.FromSeconds(prof.ReadProfileDouble(section, "Range", Range.TotalSeconds));
            Scrolling = prof.ReadProfileBool(section, "Scrolling", Scrolling);
        }

        public void SaveToRegistry()
        {
            Profiler prof = Util.Profiler;
            prof.WriteProfileDouble(section, "Range", Range.TotalSeconds);
            prof.WriteProfileBool(section, "Scrolling", Scrolling);
        }
    }
}
