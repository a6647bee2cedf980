/*
 * A register signal created with drop and register number 0, plus a read-only Source text that
 * only XML loading sets.
 */
using System;
using System.Xml;
using qualelia.Utility;

    [Serializable]
    public class RegisterAnalogSignal : RegisterSignal
    {
        protected string source;

        #region construction/destruction

        public RegisterAnalogSignal(SignalLink parent, int index)
            : base(parent, index, 0, 0)
        {
        }

        #endregion

        #region properties

        public string Source
        {
            get
            {
                return this.source;
            }
        }

        #endregion

        #region output

        public override XmlElement CreateXmlElement(XmlDocument xmldocument, bool skipCalculated)
        {
            XmlElement el_Link = null;

            el_Link = base.CreateXmlElement(xmldocument, skipCalculated);
            // Source is written and read only in XML; this class does not override
            // SerializeSettings, so Source is not in the settings stream.
            XmlHelper.AddElement(el_Link, "Source", source);

            return el_Link;
        }

        #endregion

        #region input

        public override void LoadXml(XmlNode el_Link, int ver, bool skipCalculated)
        {
            base.LoadXml(el_Link, ver, skipCalculated);

            // A missing Source element gives an empty string.
            this.source = XmlHelper.LoadElementString(el_Link, "Source", "");
        }

        #endregion
    }
