/*
 * Holds the camera view options as public fields. The constructor fills them from the profile
 * section "General", falling back to built-in defaults. The same keys are written by
 * SaveToRegistry and, as element names inside a "Settings" element, by SaveToXml. LoadFromXml uses
 * each field's current value as the fallback, so a layout that lacks an element keeps the value
 * from the profile. Clone copies every field, and because all fields are value types, the copy can
 * be changed without affecting the original.
 */
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// The camera view's options. A new instance starts from the defaults kept in the registry
    /// (written by the plug-in's preferences page); a layout carries its own copy as XML.
    /// </summary>
    internal class CamViewSettings
    {
        // keyFrameOnly values
        public const int NONE = 0;
        /// <summary>
        /// These are the values of keyFrameOnly. NONE, the default, shows all frames.
        /// </summary>
        public const int ALL = 1;
        public const int SELECTED = 2;
        // context menu tags
        public const int NAMES = 10;
        public const int MODES = 11;
        public const int TIMES = 12;
        public const int SPEEDS = 13;
        public const int KEYBOOL = 14;
        /// <summary>
        /// These tags are kept apart from the display tags (10–14) and line up with NONE, ALL and
        /// SELECTED plus 20.
        /// </summary>
        public const int KEYNONE = 20;
        public const int KEYALL = 21;
        public const int KEYSELECTED = 22;

        /// <summary>
        /// This section is shared by the registry reads and writes below.
        /// </summary>
        private const string section = "General";

        public bool selectAll;
        public float jumpSpeed;
        public float skipSpeed;
        public bool showCamNames;
        public bool showCamTimes;
        public bool showCamModes;
        public bool showCamSpeeds;
        public bool showCamKeys;
        public int keyFrameOnly;
        public bool lineDocked;
        public int ruleDelay;
        public int lineRefreshMs;

        /// <summary>
        /// Defaults apply when a key is missing: names, times and modes are shown, speeds and
        /// key-frame marks are hidden, the jump speed is 1 and the skip speed is 4.
        /// </summary>
        public CamViewSettings()
        {
            Profiler p = CamViewPlugin.Profiler;
            selectAll = p.ReadProfileBool(section, "selectAll", false);
            // Doubles from the profile are narrowed to float. SaveToRegistry widens them back.
            jumpSpeed = (float)p.ReadProfileDouble(section, "jumpSpeed", 1.0);
            skipSpeed = (float)p.ReadProfileDouble(section, "skipSpeed", 4.0);
            showCamNames = p.ReadProfileBool(section, "showCamNames", true);
            showCamTimes = p.ReadProfileBool(section, "showCamTimes", true);
            showCamModes = p.ReadProfileBool(section, "showCamModes", true);
            showCamSpeeds = p.ReadProfileBool(section, "showCamSpeeds", false);
            showCamKeys = p.ReadProfileBool(section, "showCamKeys", false);
            keyFrameOnly = p.ReadProfileInt(section, "keyFrameOnly", NONE);
            lineDocked = p.ReadProfileBool(section, "lineDocked", false);
            ruleDelay = p.ReadProfileInt(section, "ruleDelay", 1000);
            lineRefreshMs = p.ReadProfileInt(section, "lineRefreshMs", 10000);
        }

        /// <summary>
        /// A shallow copy is enough here, because every field is a bool, int or float.
        /// </summary>
        public CamViewSettings Clone()
        {
            return (CamViewSettings)MemberwiseClone();
        }

        /// <summary>
        /// The keys must match those read in the constructor, or saved values would be ignored.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler p = CamViewPlugin.Profiler;
            p.WriteProfileBool(section, "selectAll", selectAll);
            p.WriteProfileDouble(section, "jumpSpeed", jumpSpeed);
            p.WriteProfileDouble(section, "skipSpeed", skipSpeed);
            p.WriteProfileBool(section, "showCamNames", showCamNames);
            p.WriteProfileBool(section, "showCamTimes", showCamTimes);
            p.WriteProfileBool(section, "showCamModes", showCamModes);
            p.WriteProfileBool(section, "showCamSpeeds", showCamSpeeds);
            p.WriteProfileBool(section, "showCamKeys", showCamKeys);
            p.WriteProfileInt(section, "keyFrameOnly", keyFrameOnly);
            p.WriteProfileBool(section, "lineDocked", lineDocked);
            p.WriteProfileInt(section, "ruleDelay", ruleDelay);
            p.WriteProfileInt(section, "lineRefreshMs", lineRefreshMs);
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Settings");
            XmlHelper.AddElement(xmlOut, "selectAll", selectAll);
            XmlHelper.AddElement(xmlOut, "jumpSpeed", jumpSpeed);
            XmlHelper.AddElement(xmlOut, "skipSpeed", skipSpeed);
            XmlHelper.AddElement(xmlOut, "showCamNames", showCamNames);
            XmlHelper.AddElement(xmlOut, "showCamTimes", showCamTimes);
            XmlHelper.AddElement(xmlOut, "showCamModes", showCamModes);
            XmlHelper.AddElement(xmlOut, "showCamSpeeds", showCamSpeeds);
            XmlHelper.AddElement(xmlOut, "showCamKeys", showCamKeys);
            XmlHelper.AddElement(xmlOut, "keyFrameOnly", keyFrameOnly);
            XmlHelper.AddElement(xmlOut, "lineDocked", lineDocked);
            XmlHelper.AddElement(xmlOut, "ruleDelay", ruleDelay);
            XmlHelper.AddElement(xmlOut, "lineRefreshMs", lineRefreshMs);
            xmlOut.WriteEndElement();
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            // The parameter is replaced by its "Settings" child. If that child is missing, every
            // field keeps its current value.
            xmlIn = xmlIn["Settings"];
            if (xmlIn == null)
                return;
            // Each read falls back to the field's current value, so a layout without that element
            // keeps the value from the profile.
            selectAll = XmlHelper.LoadElementBool(xmlIn, "selectAll", selectAll);
            jumpSpeed = (float)XmlHelper.LoadElementDouble(xmlIn, "jumpSpeed", jumpSpeed);
            skipSpeed = (float)XmlHelper.LoadElementDouble(xmlIn, "skipSpeed", skipSpeed);
            showCamNames = XmlHelper.LoadElementBool(xmlIn, "showCamNames", showCamNames);
            showCamTimes = XmlHelper.LoadElementBool(xmlIn, "showCamTimes", showCamTimes);
            showCamModes = XmlHelper.LoadElementBool(xmlIn, "showCamModes", showCamModes);
            showCamSpeeds = XmlHelper.LoadElementBool(xmlIn, "showCamSpeeds", showCamSpeeds);
            showCamKeys = XmlHelper.LoadElementBool(xmlIn, "showCamKeys", showCamKeys);
            keyFrameOnly = XmlHelper.LoadElementInt(xmlIn, "keyFrameOnly", keyFrameOnly);
            lineDocked = XmlHelper.LoadElementBool(xmlIn, "lineDocked", lineDocked);
            ruleDelay = XmlHelper.LoadElementInt(xmlIn, "ruleDelay", ruleDelay);
            lineRefreshMs = XmlHelper.LoadElementInt(xmlIn, "lineRefreshMs", lineRefreshMs);
        }
    }
}
