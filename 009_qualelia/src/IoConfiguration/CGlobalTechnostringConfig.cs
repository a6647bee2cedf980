/*
 * Holds every configured technostring in one list and writes or reads that list under a
 * GlobalTechnostringConfiguration element. Loading reads each Technostring element's Name and Type
 * attributes, constructs a CTechnostringConfig from them, lets that object load its own children
 * and appends it. The lookup methods accept full "technostring.section" names and match only the
 * part before the first dot against stored names, checking the section part separately where
 * needed.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using qualelia.Utility;

namespace qualelia.IoConfiguration
{
    [Serializable]
    public class CGlobalTechnostringConfig : ISerializable
    {
        private static readonly int Version = 1;

        /// <summary>
        /// Untyped list; every loop here casts its entries to CTechnostringConfig, so only such
        /// objects may be added.
        /// </summary>
        public ArrayList Technostrings;
        public CGlobalTechnostringConfig()
        {
            Technostrings = new ArrayList();
        }

        /// <summary>
        /// Returns a new list, but its entries are the same objects held in Technostrings.
        /// </summary>
        public ArrayList GetTechnostrings(TechnostringInterfaceType itfType)
        {
            ArrayList result = new ArrayList();
            foreach (CTechnostringConfig techno in Technostrings)
            {
                if (techno.ItfConfig.ItfType == itfType)
                    result.Add(techno);
            }
            return result;
        }

        //search by name
        public CTechnostringConfig GetTechnostring(string technoName)
        {
            string name1 = CTechnostringConfig.GetTechnostringName(technoName);
            foreach (CTechnostringConfig techno in Technostrings)
                if (techno.Name == name1)
                    return techno;
            return null;
        }
        //search by name
        public bool ContainsTechnostring(string technoName)
        {
            string name1 = CTechnostringConfig.GetTechnostringName(technoName);
            foreach (CTechnostringConfig techno in Technostrings)
                if (techno.Name == name1)
                {
                    string sectionName = CTechnostringConfig.GetTechnostringSectionName(technoName);
                    if (sectionName == string.Empty)
                        return true;
                    else
                        return techno.ContainsSection(sectionName);
                }
            return false;
        }

        #region ISerializable Members

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, typeof(CGlobalTechnostringConfig), info, Version);
        }

        protected CGlobalTechnostringConfig(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, typeof(CGlobalTechnostringConfig), info);
        }
        #endregion

        /// <summary>
        /// The returned element is created by the document but not attached; the caller must append
        /// it.
        /// </summary>
        public XmlElement SaveToXml(XmlDocument doc)
        {
            XmlElement root = doc.CreateElement("GlobalTechnostringConfiguration");
            XmlElement child = doc.CreateElement("Technostrings");
            foreach(CTechnostringConfig techno in Technostrings)
            {
                child.AppendChild(techno.SaveToXml(doc));
            }
            root.AppendChild(child);
            return root;
        }

        /// <summary>
        /// Expects the parent of the GlobalTechnostringConfiguration element and returns without
        /// change when that child is absent; loaded entries are appended to the existing list.
        /// </summary>
        public void LoadFromXml(XmlNode node)
        {
            XmlNode globaltechno = node.SelectSingleNode("GlobalTechnostringConfiguration");
            if (globaltechno == null)
                return;
            XmlElement list = globaltechno.SelectSingleNode("Technostrings") as XmlElement;
            XmlNodeList children = list.GetElementsByTagName("Technostring");
            string name;
            TechnostringInterfaceType type;
            CTechnostringConfig techno;
            foreach (XmlNode child in children)
            {
                name = child.Attributes["Name"].Value;
                type = (TechnostringInterfaceType)int.Parse(child.Attributes["Type"].Value);
                techno = new CTechnostringConfig(name, type);
                // The name and type must be set through the constructor first, because the
                // config's own LoadFromXml does not read those attributes.
                techno.LoadFromXml(child);
                Technostrings.Add(techno);
            }
        }
    }
}
