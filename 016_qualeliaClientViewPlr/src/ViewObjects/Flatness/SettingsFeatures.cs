/*
 * Holds the flatness rotor view's feature options: the scalar display options, five
 * DynValueSettings values (low and high limit, strip, range minimum and maximum) and a list of
 * profile coefficient channels. LoadFromRegistry and SaveToRegistry store only the scalar options,
 * in the user profile under one fixed section. LoadFromXml and SaveToXml carry the full set,
 * including the dynamic values and the coefficients. XML loading uses the current field values as
 * fallbacks and also accepts an older layout, but saving always writes the DynValueConfig and
 * ProfileConfig form. Clone builds a fresh instance and then copies every field over it.
 */
using System.Collections.Generic;
using System.Xml;

using qualelia.View.Utility;
using qualelia.Client.Data;


namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    class SettingsFeatures
    {
        /// <summary>
        /// Profile section shared by the registry read and write; both methods must use the same
        /// key names under it for values to round-trip.
        /// </summary>
        const string section = @"Preferences\FlatnessRotorView";

        /// <summary>
        /// One profile coefficient channel, held as a single channel id behind
        /// IControlSignalsEntry.
        /// </summary>
        internal class Coef : IControlSignalsEntry
        {
            
            private string id;
            private IChannelIdParser idParser;

      
            public Coef()
            {
                // Starts as an empty string rather than null, so a freshly built coefficient
                // reports an empty id from ChannelId and GetProfileIds.
                id = "";
            }

            public IChannelIdParser IdParser
            {
                set { this.idParser = value; }
            }
            
            public string ChannelName
            {
                get
                {
                    // With a parser attached, the stored id is turned into its display name;
                    // without one the raw id is returned. The setter stores the given value as the
                    // raw id, not as a name.
                    if (this.idParser != null) return this.idParser.GetDisplayName(this.id);
                    return this.id;
                }
                set { this.id = value; }
            }

            public string ChannelId
            {
                get { return id; }
                set { id = value; }
            }

            /// <summary>
            /// The copy gets the same parser reference as this coefficient.
            /// </summary>
            public Coef Clone()
            {
                Coef r = new Coef();
                r.id = id;
                r.idParser = idParser;
                return r;
            }

        }


        // ================ data

        public List<Coef> coefs;

        // Appearance
        public float smoothness;

        // Profile
        public int profileWidth;

        // flatness Limits
        public DynValueSettings limitLow;
        public DynValueSettings limitUp;

        // Strip Width
        public DynValueSettings strip;

        // Ranges
        public DynValueSettings rangeMin;
        public DynValueSettings rangeMax;

        // Variables
        public bool showLimits;

        // Profile Settings
        public bool isPolynomial;
        public bool restrainProfile;
        public bool restrainToStrip;

        
        // ================ methods

        public SettingsFeatures()
        {
            // Scalar options come from the user profile first. The dynamic values are then each
            // created with NaN, and five empty coefficients are added.
            this.LoadFromRegistry();
            this.limitLow = new DynValueSettings(double.NaN);
            this.limitUp = new DynValueSettings(double.NaN); 
            this.strip = new DynValueSettings(double.NaN);
            this.rangeMin = new DynValueSettings(double.NaN);
            this.rangeMax = new DynValueSettings(double.NaN);

            // Five coefficient slots by default. LoadFromXml and Clone clear and rebuild this
            // list, so the count can differ afterwards.
            coefs = new List<Coef>(5);
            for (int i = 0; i < 5; i++) coefs.Add(new Coef());
        }

        /// <summary>
        /// Returns the coefficient ids in list order, one per entry; a fresh instance gives five
        /// empty strings.
        /// </summary>
        public string[] GetProfileIds()
        {
            string[] a = new string[this.coefs.Count];
            for (int i = 0; i < this.coefs.Count; i++) a[i] = this.coefs[i].ChannelId;
            return a;
        }

        /// <summary>
        /// Reads only the scalar options; limits, ranges, strip and coefficients are not kept in
        /// the profile. The last argument of each read is its fallback: limits shown, width 1,
        /// polynomial on, both restraints on, smoothness 0.5.
        /// </summary>
        public void LoadFromRegistry()
        {
            Profiler profiler = PlrViewPlugin.Profiler;
            this.showLimits = profiler.ReadProfileBool(SettingsFeatures.section, "showLimits", true);
            this.profileWidth = profiler.ReadProfileInt(SettingsFeatures.section, "profileWidth", 1);
            this.isPolynomial = profiler.ReadProfileBool(SettingsFeatures.section, "isPolynomial", true);
            this.restrainProfile = profiler.ReadProfileBool(SettingsFeatures.section, "restrainProfile", true);
            this.restrainToStrip = profiler.ReadProfileBool(SettingsFeatures.section, "restrainToStrip", true);
            this.smoothness = (float)profiler.ReadProfileDouble(SettingsFeatures.section, "smoothness", 0.5);
        }

        /// <summary>
        /// Writes the same six keys that LoadFromRegistry reads. Smoothness is widened from float
        /// to double for storage and narrowed again on reading.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler profiler = PlrViewPlugin.Profiler;
            profiler.WriteProfileBool(SettingsFeatures.section, "showLimits", this.showLimits);
            profiler.WriteProfileInt(SettingsFeatures.section, "profileWidth", this.profileWidth);
            profiler.WriteProfileBool(SettingsFeatures.section, "isPolynomial", this.isPolynomial);
            profiler.WriteProfileBool(SettingsFeatures.section, "restrainProfile", this.restrainProfile);
            profiler.WriteProfileBool(SettingsFeatures.section, "restrainToStrip", this.restrainToStrip);
            profiler.WriteProfileDouble(SettingsFeatures.section, "smoothness", this.smoothness);
        }

        /// <summary>
        /// Each scalar read passes the current field as its fallback, so an element absent from the
        /// XML leaves the profile-loaded or earlier value in place.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            this.showLimits = XmlHelper.LoadElementBool(xmlIn, "showLimits", this.showLimits);
            this.profileWidth = XmlHelper.LoadElementInt(xmlIn, "profileWidth", this.profileWidth);
            this.isPolynomial = XmlHelper.LoadElementBool(xmlIn, "isPolynomial", this.isPolynomial);
            this.restrainProfile = XmlHelper.LoadElementBool(xmlIn, "restrainProfile", this.restrainProfile);
            this.restrainToStrip = XmlHelper.LoadElementBool(xmlIn, "restrainToStrip", this.restrainToStrip);
            this.smoothness = (float)XmlHelper.LoadElementDouble(xmlIn, "smoothness", this.smoothness);

            XmlNode nodeDynValue = xmlIn["DynValueConfig"];
            XmlNode nodeC;
            // DynValueConfig marks the current layout. Low, high and strip are loaded directly,
            // while rangeMin and rangeMax are loaded only when their elements exist and otherwise
            // keep their values.
            if (nodeDynValue != null)
            {
                this.limitLow.LoadFromXml(nodeDynValue["limitLow"]);
                this.limitUp.LoadFromXml(nodeDynValue["limitUp"]);
                this.strip.LoadFromXml(nodeDynValue["strip"]);

                nodeC = nodeDynValue["rangeMin"];
                if (nodeC != null) this.rangeMin.LoadFromXml(nodeC);
                nodeC = nodeDynValue["rangeMax"];
                if (nodeC != null) this.rangeMax.LoadFromXml(nodeC);               
            }
            else
            {
                // Older layout: Channel children of Limits carry Nr and Id attributes. Nr "0" sets
                // the low limit channel and "1" the high one, other numbers are ignored, and
                // entries lacking either attribute are skipped. Ranges are not read in this
                // layout.
                nodeC = xmlIn["Limits"];
                if (nodeC != null)
                {
                    XmlNodeList list = nodeC.SelectNodes("child::Channel");
                    foreach (XmlNode el in list)
                    {
                        XmlNode nodeNr = el.Attributes.GetNamedItem("Nr");
                        if (nodeNr == null) continue;
                        XmlNode nodeIdLow = el.Attributes.GetNamedItem("Id");
                        if (nodeIdLow == null) continue;

                        if (nodeNr.Value == "0")
                            this.limitLow.ChannelId = nodeIdLow.Value;
                        else if (nodeNr.Value == "1")
                            this.limitUp.ChannelId = nodeIdLow.Value;
                    }
                }

                nodeC = xmlIn["StripWidth"];
                if (nodeC != null)
                {
                    XmlNode nodeId = nodeC["ChannelID"];
                    // When StripWidth is present but has no ChannelID element, the strip channel
                    // id becomes an empty string instead of keeping its previous value.
                    this.strip.ChannelId = nodeId == null ? "" : nodeId.InnerText == null ? "" : nodeId.InnerText;
                }
            }
            
            // The list is emptied before reading, so if neither ProfileConfig nor Profile is
            // present the result has no coefficients rather than the five defaults.
            this.coefs.Clear();

            nodeDynValue = xmlIn["ProfileConfig"];
            if (nodeDynValue != null)
            {
                // Builds one coefficient per ChannelId child, in document order, which matches
                // what SaveToXml writes.
                XmlNodeList list = nodeDynValue.SelectNodes("child::ChannelId");
                foreach (XmlNode el in list)
                {
                    Coef c = new Coef();
                    c.ChannelId = el.InnerText;
                    this.coefs.Add(c);
                }
            }
            else
            {
                nodeC = xmlIn["Profile"];
                if (nodeC != null)
                {
                    // Older layout: the Count attribute sizes the list with empty slots, then each
                    // Channel fills the slot given by its Nr, or slot 0 when Nr is absent. For
                    // example, Count 3 with one Channel of Nr 2 and Id x leaves slots 0 and 1
                    // empty and sets slot 2 to x.
                    int count = int.Parse(nodeC.Attributes["Count"].Value);
                    for (int i = 0; i < count; i++) this.coefs.Add(new Coef());

                    XmlNodeList list = nodeC.SelectNodes("child::Channel");
                    foreach (XmlNode el in list)
                    {
                        XmlNode nodeNr = el.Attributes.GetNamedItem("Nr");
                        int number = nodeNr == null ? 0 : int.Parse(nodeNr.Value);
                        string id = el.Attributes.GetNamedItem("Id").Value;
                        this.coefs[number].ChannelId = id;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the scalar elements, then one DynValueConfig block with five named children, then
        /// ProfileConfig with one ChannelId per coefficient. Settings.SaveToXml wraps all of this
        /// in its FlatnessRotorView element.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "showLimits", this.showLimits);
            XmlHelper.AddElement(xmlOut, "profileWidth", this.profileWidth);
            XmlHelper.AddElement(xmlOut, "isPolynomial", this.isPolynomial);
            XmlHelper.AddElement(xmlOut, "restrainProfile", this.restrainProfile);
            XmlHelper.AddElement(xmlOut, "restrainToStrip", this.restrainToStrip);
            XmlHelper.AddElement(xmlOut, "smoothness", (double)this.smoothness);

            xmlOut.WriteStartElement("DynValueConfig");

            xmlOut.WriteStartElement("limitLow");
            this.limitLow.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("limitUp");
            this.limitUp.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("strip");
            this.strip.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("rangeMin");
            this.rangeMin.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("rangeMax");
            this.rangeMax.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("ProfileConfig");
            
            foreach (Coef c in this.coefs)
                XmlHelper.AddElement(xmlOut, "ChannelId", c.ChannelId);

            xmlOut.WriteEndElement();
        }

        public SettingsFeatures Clone()
        {
            // Constructing the copy reads the profile and adds five coefficients, so every scalar
            // is overwritten below. The coefficient list is cleared before the clones are added,
            // which keeps the copy's count equal to this one's.
            SettingsFeatures c = new SettingsFeatures();
            c.showLimits = this.showLimits;
            c.isPolynomial = this.isPolynomial;
            c.profileWidth = this.profileWidth;
            c.restrainProfile = this.restrainProfile;
            c.restrainToStrip = this.restrainToStrip;
            c.smoothness = this.smoothness;

            // Each DynValueSettings field of the copy is replaced by the result of the matching
            // source field's Clone.
            c.limitLow = this.limitLow.Clone();
            c.limitUp = this.limitUp.Clone();
            c.strip = this.strip.Clone();
            c.rangeMin = this.rangeMin.Clone();
            c.rangeMax = this.rangeMax.Clone();

            c.coefs.Clear();
            foreach (var cc in this.coefs) c.coefs.Add(cc.Clone());
            return c;
        }

    }
}
