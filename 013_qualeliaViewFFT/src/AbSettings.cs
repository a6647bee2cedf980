/*
 * Holds the display settings for the base axes. showUnits and scaleType are kept per user through
 * the plugin Profiler, while all six scalar values round-trip through an XML "Settings" element.
 * The constructor reads the profile values first and gives the other fields fixed defaults.
 * LoadFromXml and Clone both build on a fresh instance, so they start from those profile-backed
 * values before overwriting them.
 */
using System.Collections.Generic;
using System.Xml;
using qualelia.View.Utility;
using System.Windows.Forms;

namespace qualelia.View.FFT
{
    class AbSettings
    {
        /// <summary>
        /// Profile section under which only showUnits and scaleType are stored.
        /// </summary>
        private const string section = "BaseAxes";

        public bool showUnits;
        public ScaleType scaleType;
        public bool showMain;
        public bool manualScale;
        public double manualMin, manualMax;
        public List<AxisBaseSettings> axisSettingsList;

        public AbSettings()
        {
            // Profile values are read before the remaining fields get their fixed defaults;
            // showMain, manualScale and the manual range are never written to the profile.
            LoadFromRegistry();
            showMain = true;
            manualScale = false;
            manualMin = manualMax = 0;
            axisSettingsList = new List<AxisBaseSettings>();
        }

        private void LoadFromRegistry()
        {
            Profiler p = ViewPlugin.Profiler;
            showUnits = p.ReadProfileBool(section, "showUnits", false);
            scaleType = (ScaleType)p.ReadProfileInt(section, "scaleType", 0);
        }

        public void SaveToRegistry()
        {
            Profiler p = ViewPlugin.Profiler;
            p.WriteProfileBool(section, "showUnits", showUnits);
            p.WriteProfileInt(section, "scaleType", (int)scaleType);
        }

        public static AbSettings LoadFromXml(XmlNode node)
        {
            AbSettings abs = new AbSettings();
            // Descends into the child "Settings" element that SaveToXml writes; when it is absent,
            // the profile-backed defaults are returned unchanged.
            node = node["Settings"];
            if (node != null)
            {
                // Each read passes the current value as the fallback, so a missing element keeps
                // the default.
                abs.showUnits = XmlHelper.LoadElementBool(node, "showUnits", abs.showUnits);
                abs.scaleType = (ScaleType)XmlHelper.LoadElementInt(node, "scaleType", (int)abs.scaleType);
                abs.showMain = XmlHelper.LoadElementBool(node, "showMain", abs.showMain);
                abs.manualScale = XmlHelper.LoadElementBool(node, "manualScale", abs.manualScale);
                abs.manualMin = XmlHelper.LoadElementDouble(node, "manualMin", abs.manualMin);
                abs.manualMax = XmlHelper.LoadElementDouble(node, "manualMax", abs.manualMax);
            }
            return abs;
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Settings");
            XmlHelper.AddElement(xmlOut, "showUnits", showUnits);
            XmlHelper.AddElement(xmlOut, "scaleType", (int)scaleType);
            XmlHelper.AddElement(xmlOut, "showMain", showMain);
            XmlHelper.AddElement(xmlOut, "manualScale", manualScale);
            XmlHelper.AddElement(xmlOut, "manualMin", manualMin);
            XmlHelper.AddElement(xmlOut, "manualMax", manualMax);
            xmlOut.WriteEndElement();
        }

        public AbSettings Clone()
        {
            // The new instance rereads the profile in its constructor, and then the scalar fields
            // are overwritten with this instance's values.
            AbSettings result = new AbSettings();
            result.showUnits = showUnits;
            result.scaleType = scaleType;
            result.showMain = showMain;
            result.manualScale = manualScale;
            result.manualMin = manualMin;
            result.manualMax = manualMax;
            return result;
        }
    }
}
