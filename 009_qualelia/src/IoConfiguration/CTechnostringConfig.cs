/*
 * Describes a named text telegram as a list of character ranges (sections) and round-trips it
 * through XML. A config holds a normalized name, an interface config, a module number and the
 * sections. SaveToXml writes the name and interface type as attributes, then the module number,
 * the interface config's own element and one element per section. LoadFromXml reads back
 * everything except the name and type, which the caller reads from those attributes and passes to
 * a constructor before calling it. The static helpers split full names of the form
 * "technostring.section" at the dots.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections;
using qualelia.Utility;

namespace qualelia.IoConfiguration
{
    [Serializable]
    public class CTechnostringConfig : ISerializable
    {
        /// <summary>
        /// Passed to SerializationHelper when serializing; the deserializing constructor does not
        /// pass it.
        /// </summary>
        private static readonly int Version = 1;

        protected int id;
        protected string name;
        protected CTechnostringInterfaceConfig itfConfig;
        protected ArrayList sections;
        /// <summary>
        /// Both constructors start it at -1, and LoadFromXml keeps the current value when no
        /// ModuleNr element exists.
        /// </summary>
        protected int moduleNr;

        /// <summary>
        /// Creates a fresh interface config for the given type, while the other constructor stores
        /// the caller's object itself, so changes through either reference are shared.
        /// </summary>
        public CTechnostringConfig(string name, TechnostringInterfaceType itfType)
        {
            id = 0;
            // Assigned through the property so the name is trimmed and its dots become
            // underscores, e.g. " Line.A " is stored as "Line_A".
            Name = name;
            itfConfig = new CTechnostringInterfaceConfig(itfType);
            sections = new ArrayList();
            moduleNr = -1;
        }

        public CTechnostringConfig(string name, CTechnostringInterfaceConfig itfConfig)
        {
            id = 0;
            Name = name;
            this.itfConfig = itfConfig;
            sections = new ArrayList();
            moduleNr = -1;
        }

        #region ISerializable Members

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, typeof (CTechnostringConfig), info, Version);
        }

		protected CTechnostringConfig(SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Deserialize(this, typeof(CTechnostringConfig), info);
		}
		#endregion

        #region Properties
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        
        public string Name
        {
            get { return name; }
            // Dots are replaced because a dot separates the technostring name from the section
            // name in full names, so names set here never create an extra split.
            set { name = value.Trim().Replace('.', '_'); }
        }

        public CTechnostringInterfaceConfig ItfConfig
        {
            get { return itfConfig; }
            set { itfConfig = value; }
        }

        public ArrayList Sections
        {
            get { return sections; }
            set { sections = value; }
        }

        public int ModuleNr
        {
            get { return moduleNr; }
            set { moduleNr = value; }
        }
        #endregion

        #region Serialization Members
        public XmlElement SaveToXml(XmlDocument doc)
        {
            XmlElement e = doc.CreateElement("Technostring");
            e.SetAttribute("Name", name);
            // The enum is written as its integer value, which
            // CGlobalTechnostringConfig.LoadFromXml parses back with int.Parse.
            e.SetAttribute("Type", ((int)itfConfig.ItfType).ToString());

            XmlHelper.AddElement(e, "ModuleNr", moduleNr);

            e.AppendChild(itfConfig.SaveToXml(doc));

            //add XmlElements for each section
            XmlElement children = doc.CreateElement("Sections");
            XmlElement child;
            e.AppendChild(children);
            foreach (CTechnostringSection section in sections)
            {
                child = doc.CreateElement("Section");
                children.AppendChild(child);
                XmlHelper.AddElement(child, "Name", section.Name);
                XmlHelper.AddElement(child, "StartIndex", section.StartIndex);
                XmlHelper.AddElement(child, "StopIndex", section.StopIndex);
                XmlHelper.AddElement(child, "Filter", section.Filter);
            }

            return e;
        }

        /// <summary>
        /// Sections are added to the existing list rather than replacing it, so a second load onto
        /// the same object appends the sections again.
        /// </summary>
        public void LoadFromXml(XmlNode node)
        {
            moduleNr = XmlHelper.LoadElementInt(node, "ModuleNr", moduleNr);

            // The interface config reads from the same Technostring node, where SaveToXml appended
            // its element.
            itfConfig.LoadFromXml(node);

            //sections
            XmlElement children = node.SelectSingleNode("Sections") as XmlElement;
            XmlNodeList sectionNodes = children.GetElementsByTagName("Section");
            CTechnostringSection section;
            foreach (XmlNode child in sectionNodes)
            {
                section = new CTechnostringSection();
                section.Name = XmlHelper.LoadElementString(child, "Name");
                // Missing index elements fall back to -1, and the StopIndex setter then keeps the
                // stop at least as large as the start.
                section.StartIndex = XmlHelper.LoadElementInt(child, "StartIndex", -1);
                section.StopIndex = XmlHelper.LoadElementInt(child, "StopIndex", -1);
                section.Filter = XmlHelper.LoadElementBool(child, "Filter", false);
                sections.Add(section);
            }
        }
        #endregion
        /// <summary>
        /// Compares exactly and case-sensitively, so the caller must pass the stored form of the
        /// name, with underscores instead of dots.
        /// </summary>
        public bool ContainsSection(string sectionName)
        {
            foreach (CTechnostringSection section in Sections)
                if (section.Name == sectionName)
                    return true;
            return false;
        }

        /// <summary>
        /// Returns the text before the first dot, or the whole string when it has none:
        /// "Line_A.Header" gives "Line_A".
        /// </summary>
        public static string GetTechnostringName(string s)
        {
            string[] sections = s.Split('.');
            return sections[0];
        }

        /// <summary>
        /// Returns only the second dot-separated part, so "A.B.C" gives "B", and a name without a
        /// dot gives an empty string.
        /// </summary>
        public static string GetTechnostringSectionName(string s)
        {
            string[] sections = s.Split('.');
            if (sections.Length > 1)
                return sections[1];
            else
                return string.Empty;
        }

        /// <summary>
        /// Does both splits with one Split call, giving the same results as the two helpers above.
        /// </summary>
        public static void SplitSectionName(string fullName, out string technostring, out string section)
        {
            string[] sections = fullName.Split('.');
            technostring = sections[0];
            if (sections.Length > 1)
                section = sections[1];
            else
                section = string.Empty;
        }

        [Serializable]
        public class CTechnostringSection
        {
            protected string name = string.Empty;
            protected int startIndex = -1;
            protected int stopIndex = -1;
            protected bool filter;
            
            public string Name
            {
                get { return name; }
                set { name = value.Trim().Replace('.','_'); }
            }

            public int StartIndex
            {
                get { return startIndex; }
                set
                {
                    // Moving the start past the stop pulls the stop along: with 0..4, setting
                    // StartIndex to 7 gives 7..7.
                    startIndex = value;
                    if (startIndex >= stopIndex)
                        stopIndex = startIndex;
                }
            }

            public int Length
            {
                // Both ends are inclusive, so 3..5 has length 3 and an unset -1..-1 section
                // reports 1.
                get { return StopIndex - StartIndex + 1; }
            }

            public int StopIndex
            {
                get { return stopIndex; }
                set
                {
                    // A stop below the start is clamped to the start: with start 5, setting 2
                    // leaves 5..5.
                    if (value >= startIndex)
                        stopIndex = value;
                    else
                        stopIndex = startIndex;
                }
            }
            public bool Filter
            {
                get { return filter; }
                set { filter = value; }
            }

            /// <summary>
            /// Clips the range at the end of the string: start 3, stop 9 (length 7) on a
            /// 6-character string gives len = min(7, 3) = 3, i.e. characters 3 to 5. A null string,
            /// or one no longer than startIndex, yields an empty string.
            /// </summary>
            public string GetString(string techno)
            {
                if (techno == null)
                    return string.Empty;
                if (startIndex < 0 || techno.Length <= startIndex)
                    return string.Empty;
                int len = Math.Min(Length, techno.Length - startIndex);
                return techno.Substring(startIndex, len);
            }
        }
    }
}
