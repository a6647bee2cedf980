/*
 * Holds three display switches for the scope view and moves them between the plugin's Profiler
 * store, under the General section, and an XML GeneralSettings element. Instances come only from
 * LoadFromRegistry, LoadFromXml or Clone, since the constructor is private. Each load passes true
 * as the fallback for all three switches, and Equals compares the same three fields, so a clone
 * compares equal to its source.
 */
using qualelia.View.Utility;
using System.Xml;

namespace qualelia.View.selleTro
{
    internal class ScopeGeneralSettings
    {
        /// <summary>
        /// Section name shared by LoadFromRegistry and SaveToRegistry; the key strings in those two
        /// methods must also match each other for saved values to be read back.
        /// </summary>
        private const string section = "General";

        // General
        public bool showOverview;
        public bool showToolbar;
        public bool showGridlines;

        #region Constructor Loading etc.

        private ScopeGeneralSettings()
        {
            // private constructor - don't allow user-created objects
        }

        public static ScopeGeneralSettings LoadFromRegistry()
        {
            Profiler reg = ScopeViewPlugin.Profiler;
            return new ScopeGeneralSettings
            {
                showOverview = reg.ReadProfileBool(section, "showOverview", true),
                showToolbar = reg.ReadProfileBool(section, "showToolbar", true),
                showGridlines = reg.ReadProfileBool(section, "showGridlines", true)
            };
        }

        public void SaveToRegistry()
        {
            Profiler reg = ScopeViewPlugin.Profiler;
            reg.WriteProfileBool(section, "showOverview", showOverview);
            reg.WriteProfileBool(section, "showToolbar", showToolbar);
            reg.WriteProfileBool(section, "showGridlines", showGridlines);
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("GeneralSettings");

            XmlHelper.AddElement(xmlOut, "showOverview", showOverview);
            XmlHelper.AddElement(xmlOut, "showToolbar", showToolbar);
            XmlHelper.AddElement(xmlOut, "showGridlines", showGridlines);

            xmlOut.WriteEndElement();
        }

        public static ScopeGeneralSettings LoadFromXml(XmlNode node)
        {
            ScopeGeneralSettings sGen = new ScopeGeneralSettings();

            // General
            node = node["GeneralSettings"];
            // The line above replaces node with its first child element named GeneralSettings,
            // which is null if there is none; that child is what all three reads receive.
            sGen.showOverview = XmlHelper.LoadElementBool(node, "showOverview", true);
            sGen.showToolbar = XmlHelper.LoadElementBool(node, "showToolbar", true);
            sGen.showGridlines = XmlHelper.LoadElementBool(node, "showGridlines", true);

            return sGen;
        }

        #endregion

        public ScopeGeneralSettings Clone()
        {
            return new ScopeGeneralSettings
            {
                showOverview = this.showOverview,
                showToolbar = this.showToolbar,
                showGridlines = this.showGridlines
            };
        }

        public bool Equals(ScopeGeneralSettings s)
        {
            // Reading s's fields throws NullReferenceException when s is null; this overload does
            // not override object.Equals.
            return
                s.showOverview == showOverview
                && s.showToolbar == showToolbar
                && s.showGridlines == showGridlines;
        }
    }
}
