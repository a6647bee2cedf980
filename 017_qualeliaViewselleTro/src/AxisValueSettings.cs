/*
 * Holds the limits, mode, notation, position and color index of a value axis, with saving and
 * loading to the profiler and to XML. As with the base axis, the position goes through
 * ScopeLayoutSettings. colorIndex is stored only in XML.
 */
using System.Windows.Forms;
using System.Xml;

namespace qualelia.View.selleTro
{
    internal class AxisValueSettings
    {
        public int colorIndex;
        public double min;
        public double max;
        public Position position;
        public AxisValueMode mode;
        public AxisLayout.Notation notation;

        #region Profiler

        const string section = "AxisValue";

        /// <summary>
        /// colorIndex is not in the registry, so it stays 0 after this load; the limits default to
        /// DEF_MIN and DEF_MAX.
        /// </summary>
        public static AxisValueSettings LoadFromRegistry()
        {
            Utility.Profiler p = ScopeViewPlugin.Profiler;
            AxisValueSettings ret = new AxisValueSettings();

            ret.min = p.ReadProfileDouble(section, "min", DEF_MIN);
            ret.max = p.ReadProfileDouble(section, "max", DEF_MAX);
            ret.mode = (AxisValueMode)p.ReadProfileInt(section, "mode", 0);
            ret.notation = (AxisLayout.Notation)p.ReadProfileInt(section, "notation", 0);
            ret.position = ScopeLayoutSettings.LoadFromRegistry().valueAxisPosition;

            return ret;
        }

        /// <summary>
        /// The layout settings are loaded, changed and saved again, so only valueAxisPosition
        /// changes.
        /// </summary>
        public void SaveToRegistry()
        {
            Utility.Profiler p = ScopeViewPlugin.Profiler;
            p.WriteProfileDouble(section, "min", min);
            p.WriteProfileDouble(section, "max", max);
            p.WriteProfileInt(section, "mode", (int)mode);
            p.WriteProfileInt(section, "notation", (int)notation);

            //filter them through layoutsettings
            ScopeLayoutSettings setts = ScopeLayoutSettings.LoadFromRegistry();
            setts.valueAxisPosition = position;
            setts.SaveToRegistry();
        }

        #endregion


        /// <summary>
        /// Used only by the loaders, which fill the fields themselves.
        /// </summary>
        private AxisValueSettings() { }

        public AxisValueSettings(double min, double max, AxisValueMode mode, AxisLayout.Notation notation,
                            Position position, int colorIndex)
        {
            this.min = min;
            this.max = max;
            this.mode = mode;
            this.notation = notation;
            this.position = position;
            this.colorIndex = colorIndex;
        }

        #region Xml
        /// <summary>
        /// Takes the parent node and reads its AxisValueSettings child. Missing elements fall back
        /// to defaults, and position defaults to 0 here, unlike the base axis.
        /// </summary>
        public static AxisValueSettings LoadFromXml(XmlNode node)
        {
            node = node["AxisValueSettings"];
            AxisValueSettings ret = new AxisValueSettings();

            ret.max = Utility.XmlHelper.LoadElementDouble(node, "max", DEF_MAX);
            ret.min = Utility.XmlHelper.LoadElementDouble(node, "min", DEF_MIN);
            ret.colorIndex = Utility.XmlHelper.LoadElementInt(node, "colorIndex", 0);
            ret.position = (Position)Utility.XmlHelper.LoadElementInt(node, "position", 0);
            ret.mode = (AxisValueMode)Utility.XmlHelper.LoadElementInt(node, "mode", 0);
            ret.notation = (AxisLayout.Notation)Utility.XmlHelper.LoadElementInt(node, "notation", 0);
            return ret;
        }

        /// <summary>
        /// The float literals -10 and 10 convert to double exactly.
        /// </summary>
        public const double DEF_MIN = -10f;
        public const double DEF_MAX = 10f;

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("AxisValueSettings");
            Utility.XmlHelper.AddElement(xmlOut, "min", min);
            Utility.XmlHelper.AddElement(xmlOut, "max", max);
            Utility.XmlHelper.AddElement(xmlOut, "mode", (int)mode);
            Utility.XmlHelper.AddElement(xmlOut, "colorIndex", colorIndex);
            Utility.XmlHelper.AddElement(xmlOut, "position", (int)position);
            Utility.XmlHelper.AddElement(xmlOut, "notation", (int)notation);
            xmlOut.WriteEndElement();
        }
        #endregion


    }
}
