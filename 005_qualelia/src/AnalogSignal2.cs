/*
 * A scaled analog signal tied to a symbol. The symbol decides whether the signal is active, and it
 * also sets the name for as long as the name still matches the old symbol. The symbol is saved to
 * XML after the base fields and is exchanged with the settings serializer.
 */
using System;
using System.Xml;
using qualelia.Utility;

    [Serializable]
    public class AnalogSignal2 : ScaledSignal, IBindingBase
    {
        protected string symbol;

        public AnalogSignal2(SignalLink parent, int index)
            : base(parent, index)
        {
            symbol = String.Empty;
            Active = false;
        }

        public virtual string Symbol
        {
            get
            {
                return this.symbol;
            }
            set
            {
                string oldSymbol = symbol;
                // A null value becomes an empty string. If the name still equals the old symbol,
                // it follows the new one: for example, name "" and symbol "" set to "P1" gives
                // name "P1" and Active true.
                symbol = value == null ? String.Empty : value;

                if (String.Compare(name, oldSymbol) == 0)
                    name = symbol;

                Active = symbol.Length > 0;
            }
        }

        public override XmlElement CreateXmlElement(XmlDocument xmldocument, bool skipCalculated)
        {
            XmlElement el_Link = null;

            el_Link = base.CreateXmlElement(xmldocument, skipCalculated);
            XmlHelper.AddElement(el_Link, "Symbol", Symbol);

            return el_Link;
        }

        public override void LoadXml(XmlNode el_Link, int ver, bool skipCalculated)
        {
            base.LoadXml(el_Link, ver, skipCalculated);

            // This assigns the field directly, so the name and Active are not updated the way the
            // Symbol setter would update them.
            this.symbol = XmlHelper.LoadElementString(el_Link, "Symbol", String.Empty);
        }

        internal override void SerializeSettings(bool bLoad, SignalSerializer serializer)
        {
            serializer.Exchange(bLoad, 111, ref this.symbol, this.symbol, 1000);
            base.SerializeSettings(bLoad, serializer);
        }
    }
