/*
 * Holds two base-axis and two value-axis marker values plus a visibility switch for each group,
 * and moves them between the Profiler store's Markers section and an XML MarkerSettings element.
 * The four fctMark values are kept as float but stored as double: loads read a double and narrow
 * it, and saves widen the float. Both stores use the same keys and fallbacks: 0.25 for each first
 * marker, 0.75 for each second, and false for both switches. Clone and Equals cover all six
 * fields.
 */
using qualelia.View.Utility;
using System.Xml;

namespace qualelia.View.selleTro
{
    internal class ScopeMarkerSettings
    {
        private const string section = "Markers";

        // Markers
        public float fctMarkBase1;
        public float fctMarkBase2;
        public float fctMarkValue1;
        public float fctMarkValue2;
        public bool showBaseMarkers;
        public bool showValueMarkers;

        #region Constructor etc.

        private ScopeMarkerSettings()
        {
            // private constructor - don't allow user-created objects
        }

        public ScopeMarkerSettings Clone()
        {
            return new ScopeMarkerSettings
            {
                fctMarkBase1 = this.fctMarkBase1,
                fctMarkBase2 = this.fctMarkBase2,
                fctMarkValue1 = this.fctMarkValue1,
                fctMarkValue2 = this.fctMarkValue2,
                showBaseMarkers = this.showBaseMarkers,
                showValueMarkers = this.showValueMarkers
            };
        }

        public bool Equals(ScopeMarkerSettings s)
        {            
            // The &= steps evaluate every comparison instead of stopping at the first mismatch,
            // but the result equals a chain of &&. Float == is exact, so a NaN field makes Equals
            // false even against its own clone, and a null s throws NullReferenceException.
            bool ret = true;
            ret &= s.fctMarkBase1 == fctMarkBase1;
            ret &= s.fctMarkBase2 == fctMarkBase2;
            ret &= s.fctMarkValue1 == fctMarkValue1;
            ret &= s.fctMarkValue2 == fctMarkValue2;
            ret &= s.showBaseMarkers == showBaseMarkers;
            ret &= s.showValueMarkers == showValueMarkers;
            return ret;
        }

        // registry methods

        public static ScopeMarkerSettings LoadFromRegistry()
        {
            Profiler reg = ScopeViewPlugin.Profiler;

            // The cast to float rounds the stored double. 0.25 and 0.75 are exact in float, but a
            // stored 0.3 becomes the nearest float, about 0.30000001.
            return new ScopeMarkerSettings
            {
                fctMarkBase1 = (float)reg.ReadProfileDouble(section, "fctMarkBase1", 0.25),
                fctMarkBase2 = (float)reg.ReadProfileDouble(section, "fctMarkBase2", 0.75),
                fctMarkValue1 = (float)reg.ReadProfileDouble(section, "fctMarkValue1", 0.25),
                fctMarkValue2 = (float)reg.ReadProfileDouble(section, "fctMarkValue2", 0.75),
                showBaseMarkers = reg.ReadProfileBool(section, "showBaseMarkers", false),
                showValueMarkers = reg.ReadProfileBool(section, "showValueMarkers", false)
            };
        }

        public void SaveToRegistry()
        {
            Profiler reg = ScopeViewPlugin.Profiler;
            // Widening keeps the float's exact value, so a field holding the float nearest 0.1 is
            // written as about 0.10000000149 and reads back to the same float.
            reg.WriteProfileDouble(section, "fctMarkBase1", fctMarkBase1);
            reg.WriteProfileDouble(section, "fctMarkBase2", fctMarkBase2);
            reg.WriteProfileDouble(section, "fctMarkValue1", fctMarkValue1);
            reg.WriteProfileDouble(section, "fctMarkValue2", fctMarkValue2);
            reg.WriteProfileBool(section, "showBaseMarkers", showBaseMarkers);
            reg.WriteProfileBool(section, "showValueMarkers", showValueMarkers);
        }

        // xml methods

        public static ScopeMarkerSettings LoadFromXml(XmlNode node)
        {
            ScopeMarkerSettings sMarkers = new ScopeMarkerSettings();

            // Replaces node with its first child element named MarkerSettings, or null when there
            // is none; the six reads below all use that child.
            node = node["MarkerSettings"];
            sMarkers.fctMarkBase1 = (float)XmlHelper.LoadElementDouble(node, "fctMarkBase1", 0.25);
            sMarkers.fctMarkBase2 = (float)XmlHelper.LoadElementDouble(node, "fctMarkBase2", 0.75);
            sMarkers.fctMarkValue1 = (float)XmlHelper.LoadElementDouble(node, "fctMarkValue1", 0.25);
            sMarkers.fctMarkValue2 = (float)XmlHelper.LoadElementDouble(node, "fctMarkValue2", 0.75);
            sMarkers.showBaseMarkers = XmlHelper.LoadElementBool(node, "showBaseMarkers", false);
            sMarkers.showValueMarkers = XmlHelper.LoadElementBool(node, "showValueMarkers", false);

            return sMarkers;
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("MarkerSettings");

            XmlHelper.AddElement(xmlOut, "fctMarkBase1", (double)fctMarkBase1);
            XmlHelper.AddElement(xmlOut, "fctMarkBase2", (double)fctMarkBase2);
            XmlHelper.AddElement(xmlOut, "fctMarkValue1", (double)fctMarkValue1);
            XmlHelper.AddElement(xmlOut, "fctMarkValue2", (double)fctMarkValue2);
            XmlHelper.AddElement(xmlOut, "showBaseMarkers", showBaseMarkers);
            XmlHelper.AddElement(xmlOut, "showValueMarkers", showValueMarkers);

            xmlOut.WriteEndElement();
        }

        #endregion
    }
}
