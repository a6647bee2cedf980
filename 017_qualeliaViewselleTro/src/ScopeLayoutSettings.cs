/*
 * Holds the axis layout of the scope view: the base axis alignment, plus a flip flag and a
 * position for each axis. It moves them between the Profiler store's Layout section and an XML
 * LayoutSettings element. The value axis alignment is not stored; ValueAxisAlign derives it from
 * baseAxisAlign, so the two are always opposite. Registry and XML use the same short key names and
 * the same fallbacks, and the enums are written as integers and cast back on load. Instances come
 * only from the static loaders or Clone.
 */
using System;
using qualelia.View.Utility;
using System.Xml;

namespace qualelia.View.selleTro
{
    internal class ScopeLayoutSettings : IEquatable<ScopeLayoutSettings>
    {
        private const string section = "Layout";

        // Layout settings
        public Alignment baseAxisAlign;
        public bool baseAxisFlipped;
        public bool valueAxisFlipped;
        public Position baseAxisPosition;
        public Position valueAxisPosition;

        /// <summary>
        /// Derived, not stored: with baseAxisAlign Horizontal the getter returns Vertical, and with
        /// any other value it returns Horizontal. The setter does the reverse, so assigning
        /// Horizontal here sets baseAxisAlign to Vertical.
        /// </summary>
        public Alignment ValueAxisAlign
        {
            get { return (baseAxisAlign == Alignment.Horizontal) ? Alignment.Vertical : Alignment.Horizontal; }
            set { baseAxisAlign = (value == Alignment.Horizontal) ? Alignment.Vertical : Alignment.Horizontal; }
        }

        #region Constructor Loading etc.

        private ScopeLayoutSettings()
        {
            // private constructor - don't allow user-created objects
        }

        /// <summary>
        /// All five fields are enums or bools, so the copy shares nothing with the source and can
        /// be edited on its own.
        /// </summary>
        public ScopeLayoutSettings Clone()
        {
            return new ScopeLayoutSettings
            {
                baseAxisAlign = this.baseAxisAlign,
                baseAxisFlipped = this.baseAxisFlipped,
                valueAxisFlipped = this.valueAxisFlipped,
                baseAxisPosition = this.baseAxisPosition,
                valueAxisPosition = this.valueAxisPosition
            };
        }
        

        public static ScopeLayoutSettings LoadFromRegistry()
        {
            Profiler reg = ScopeViewPlugin.Profiler;

            // The enum casts accept any stored integer, including one that names no Alignment or
            // Position member; the position fallbacks are the raw integers 1 and 0.
            return new ScopeLayoutSettings
            {
                baseAxisAlign = (Alignment)reg.ReadProfileInt(section, "baseAlign", ((int)Alignment.Horizontal)),
                baseAxisFlipped = reg.ReadProfileBool(section, "baseFlipped", false),
                valueAxisFlipped = reg.ReadProfileBool(section, "valueFlipped", false),
                baseAxisPosition = (Position)reg.ReadProfileInt(section, "basePos", 1),
                valueAxisPosition = (Position)reg.ReadProfileInt(section, "valuePos", 0)
            };
        }

        public void SaveToRegistry()
        {
            Profiler reg = ScopeViewPlugin.Profiler;
            reg.WriteProfileInt(section, "baseAlign", (int)baseAxisAlign);
            reg.WriteProfileBool(section, "baseFlipped", baseAxisFlipped);
            reg.WriteProfileBool(section, "valueFlipped", valueAxisFlipped);
            reg.WriteProfileInt(section, "basePos", (Int32)baseAxisPosition);
            reg.WriteProfileInt(section, "valuePos", (Int32)valueAxisPosition);
        }

        public static ScopeLayoutSettings LoadFromXml(XmlNode node)
        {
            ScopeLayoutSettings sLayout = new ScopeLayoutSettings();

            // Layout settings
            node = node["LayoutSettings"];
            // These keys (baseAlign, basePos and so on) are the ones SaveToXml writes, so a file
            // saved by SaveToXml loads back with the same values.
            sLayout.baseAxisAlign = (Alignment)XmlHelper.LoadElementInt(node, "baseAlign", ((int)Alignment.Horizontal));
            sLayout.baseAxisFlipped = XmlHelper.LoadElementBool(node, "baseFlipped", false);
            sLayout.valueAxisFlipped = XmlHelper.LoadElementBool(node, "valueFlipped", false);
            sLayout.baseAxisPosition = (Position)XmlHelper.LoadElementInt(node, "basePos", 1);
            sLayout.valueAxisPosition = (Position)XmlHelper.LoadElementInt(node, "valuePos", 0);

            return sLayout;
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("LayoutSettings");

            XmlHelper.AddElement(xmlOut, "baseAlign", (int)baseAxisAlign);
            XmlHelper.AddElement(xmlOut, "baseFlipped", baseAxisFlipped);
            XmlHelper.AddElement(xmlOut, "valueFlipped", valueAxisFlipped);
            XmlHelper.AddElement(xmlOut, "basePos", (int)baseAxisPosition);
            XmlHelper.AddElement(xmlOut, "valuePos", (int)valueAxisPosition);

            xmlOut.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Compares all five stored fields; ValueAxisAlign follows from baseAxisAlign and needs no
        /// check of its own. A null o throws NullReferenceException.
        /// </summary>
        public bool Equals(ScopeLayoutSettings o)
        {
            return o.baseAxisAlign == baseAxisAlign
                && o.baseAxisFlipped == baseAxisFlipped
                && o.baseAxisPosition == baseAxisPosition
                && o.valueAxisFlipped == valueAxisFlipped
                && o.valueAxisPosition == valueAxisPosition;
        }
    }
}
