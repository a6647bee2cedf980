/*
 * Holds the x-axis settings of a plot. The axis runs either over time or over a length read from a
 * channel. The class moves these settings between its fields, the profile store reached through
 * Util.Profiler, and an XML element named PlrXAxisConfig. The constructor gives every field a
 * default, and each load passes the field's current value as the fallback, so a key missing from
 * the store keeps what the constructor or an earlier load set. The two ranges are PrefDynamicValue
 * objects that persist themselves under their own subsection or child element.
 */
using System;
using System.Xml;
using qualelia.Utility;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
	[Serializable]
	public class PrefPlrXAxis
	{
        /// <summary>
        /// Profile section under which every key is read and written; the two ranges add a
        /// TimeRange or LengthRange suffix to it.
        /// </summary>
        protected string section;

	    public PlrXAxisMode Mode;
        public PrefDynamicValue TimeRange;
        public bool UsePauseChannel;
        public string PauseChannelId;
        public bool Scrolling;
        public PrefDynamicValue LengthRange;
        public string LengthUnit;
        public string LengthChannelId;
        public float DiffLengthReset;
        public PlrLengthScrollMode LengthScrollMode;
        public float LengthResolution;

        /// <summary>
        /// Defaults are time mode with a range of 40, scrolling on and no pause channel; length
        /// mode gets a range of 1000 in unit m, a reset difference of 10 and a resolution of 0.1.
        /// Both channel ids start as Util.InvalidId.
        /// </summary>
        public PrefPlrXAxis(string section) 
        {
            this.section = section;

            Mode = PlrXAxisMode.Time;
            TimeRange = new PrefDynamicValue(40);
            PauseChannelId = Util.InvalidId;
            UsePauseChannel = false;
            Scrolling = true;
            LengthRange = new PrefDynamicValue(1000);
            LengthUnit = "m";
            LengthChannelId = Util.InvalidId;
            DiffLengthReset = 10;
            LengthScrollMode = PlrLengthScrollMode.Scroll;
            LengthResolution = 0.1f;
        }

        public PrefPlrXAxis Clone()
        {
            return (PrefPlrXAxis)CloneHelper.Clone(this);
        }

        public void LoadFromRegistry()
        {
            Profiler prof = Util.Profiler;
            // The stored int is cast without a range check, so a number outside PlrXAxisMode
            // yields an enum value that matches no member; LengthScrollMode below is read the same
            // way.
            Mode = (PlrXAxisMode) prof.ReadProfileInt(section, "Mode", (int)Mode);
            TimeRange.LoadFromRegistry(section + "\\TimeRange");
            // Unlike the other keys, Scrolling falls back to true rather than to the current field
            // value.
            Scrolling = prof.ReadProfileBool(section, "Scrolling", true);
            UsePauseChannel = prof.ReadProfileBool(section, "UsePauseChannel", UsePauseChannel);
            PauseChannelId = prof.ReadProfileString(section, "PauseChannelId", PauseChannelId);

            LengthRange.LoadFromRegistry(section + "\\LengthRange");
            LengthChannelId = prof.ReadProfileString(section, "LengthChannelId", LengthChannelId);
            LengthUnit = prof.ReadProfileString(section, "LengthUnit", LengthUnit);
            // The value is stored as a double and narrowed back to float, so it keeps only float
            // precision.
            DiffLengthReset = (float)prof.ReadProfileDouble(section, "DiffLengthReset", DiffLengthReset);
            LengthScrollMode = (PlrLengthScrollMode)prof.ReadProfileInt(section, "LengthScrollMode", (int)LengthScrollMode);
            LengthResolution = (float)prof.ReadProfileDouble(section, "LengthResolution", LengthResolution);
        }

        public void SaveToRegistry()
        {
            Profiler prof = Util.Profiler;
            prof.WriteProfileInt(section, "Mode", (int)Mode);
            TimeRange.SaveToRegistry(section + "\\TimeRange");
            prof.WriteProfileBool(section, "Scrolling", Scrolling);
            prof.WriteProfileBool(section, "UsePauseChannel", UsePauseChannel);
            prof.WriteProfileString(section, "PauseChannelId", PauseChannelId);

            LengthRange.SaveToRegistry(section + "\\LengthRange");
            prof.WriteProfileString(section, "LengthChannelId", LengthChannelId);
            prof.WriteProfileString(section, "LengthUnit", LengthUnit);
            prof.WriteProfileDouble(section, "DiffLengthReset", DiffLengthReset);
            prof.WriteProfileInt(section, "LengthScrollMode", (int)LengthScrollMode);
            prof.WriteProfileDouble(section, "LengthResolution", LengthResolution);

        }

        public void SaveToXml(XmlTextWriter xmlOut) 
        {
            xmlOut.WriteStartElement("PlrXAxisConfig");
            XmlHelper.AddElement(xmlOut, "Mode", (int)Mode);
            // Each range is written with a flag saying whether it belongs to the active mode:
            // TimeRange is marked when Mode is Time, and LengthRange when Mode is Length.
            TimeRange.SaveToXml(xmlOut, "TimeRange", Mode == PlrXAxisMode.Time);
            XmlHelper.AddElement(xmlOut, "Scrolling", Scrolling);
            // The pause channel carries UsePauseChannel as its flag, while the length channel
            // below is flagged by whether Mode is Length.
            Util.SaveChannel(xmlOut, "PauseChannel", PauseChannelId, UsePauseChannel);

            LengthRange.SaveToXml(xmlOut, "LengthRange", Mode == PlrXAxisMode.Length);
            Util.SaveChannel(xmlOut, "LengthChannel", LengthChannelId, Mode == PlrXAxisMode.Length);
            XmlHelper.AddElement(xmlOut, "LengthUnit", LengthUnit);
            XmlHelper.AddElement(xmlOut, "DiffLengthReset", (double)DiffLengthReset);
            XmlHelper.AddElement(xmlOut, "LengthScrollMode", (int)LengthScrollMode);
            XmlHelper.AddElement(xmlOut, "LengthResolution", (double)LengthResolution);
            xmlOut.WriteEndElement();
        }

        public void LoadFromXml(XmlNode node)
        {
            XmlNode nodeValue = node["PlrXAxisConfig"];
            // Without a PlrXAxisConfig child, every field keeps its current value.
            if (nodeValue == null) return;
            Mode = (PlrXAxisMode)XmlHelper.LoadElementInt(nodeValue, "Mode", (int)Mode);
            TimeRange.LoadFromXml(nodeValue, "TimeRange");
            Scrolling = XmlHelper.LoadElementBool(nodeValue, "Scrolling", Scrolling);
            Util.LoadChannel(nodeValue, "PauseChannel", ref PauseChannelId, ref UsePauseChannel);

            LengthRange.LoadFromXml(nodeValue, "LengthRange");
            // Mode is loaded first so that this flag matches the stored mode. The flag goes
            // through a local copy, so whatever LoadChannel leaves in it does not change Mode.
            bool length = (Mode == PlrXAxisMode.Length);
            Util.LoadChannel(nodeValue, "LengthChannel", ref LengthChannelId, ref length);
            LengthUnit = XmlHelper.LoadElementString(nodeValue, "LengthUnit", LengthUnit);
            DiffLengthReset = (float)XmlHelper.LoadElementDouble(nodeValue, "DiffLengthReset", DiffLengthReset);
            LengthScrollMode = (PlrLengthScrollMode)XmlHelper.LoadElementInt(nodeValue, "LengthScrollMode", (int)LengthScrollMode);
            LengthResolution = (float)XmlHelper.LoadElementDouble(nodeValue, "LengthResolution", LengthResolution);
        }
	}
}
