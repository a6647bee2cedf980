/*
 * A scaled signal addressed by a drop number and a register number, with a raw data type shown as
 * text in the grid. The setters clamp both numbers into range, and XML loading and the settings
 * exchange pass through the same limits. The data type is converted to and from a short upper-case
 * name. Both the XML and the settings paths handle these fields after the base fields.
 */
using System;
using System.Xml;
using qualelia;
using qualelia.Utility;

    [Serializable]
    public class RegisterSignal : ScaledSignal, IRegisterSignal
    {
        protected int dropNr;
        protected int regNr;

        #region construction/destruction

        public RegisterSignal(SignalLink parent, int index, int dropNr, int registerNr)
            : base(parent, index)
        {
            // New register signals start as Int, which RawDataTypeString shows as INT.
            this.type = IoDataType.Int;
            DropNr = dropNr;
            RegisterNr = registerNr;
        }

        #endregion

        #region properties

        public virtual int DropNr
        {
            get
            {
                return this.dropNr;
            }
            set
            {
                // Clamped to 0..55, so 70 becomes 55 and -3 becomes 0.
                this.dropNr = Math.Max(0, Math.Min(value, 55));
            }
        }

        public virtual int RegisterNr
        {
            get
            {
                return this.regNr;
            }
            set
            {
                // Clamped to 0..63, so 64 becomes 63.
                this.regNr = Math.Max(0, Math.Min(value, 63));
            }
        }

        public string RawDataTypeString
        {
            get
            {
                switch (type)
                {
                    case IoDataType.Int:
                        return "INT";
                    case IoDataType.Float:
                    // Float and Double both show as FLOAT, so setting the text back turns a Double
                    // into a Float.
                    case IoDataType.Double:
                        return "FLOAT";
                    case IoDataType.DWord:
                        return "DWORD";
                    case IoDataType.Word:
                        return "WORD";
                    case IoDataType.DInt:
                        return "DINT";
                    default:
                        return type.ToString();
                }
            }
            set
            {
                // The value must not be null. Matching ignores case, and any unknown text, such as
                // "double", falls back to Int.
                value = value.ToUpper();
                if (String.Compare(value, "FLOAT") == 0)
                    type = IoDataType.Float;
                else if (String.Compare(value, "INT") == 0)
                    type = IoDataType.Int;
                else if (String.Compare(value, "WORD") == 0)
                    type = IoDataType.Word;
                else if (String.Compare(value, "DINT") == 0)
                    type = IoDataType.DInt;
                else if (String.Compare(value, "DWORD") == 0)
                    type = IoDataType.DWord;
                else
                    type = IoDataType.Int;
            }
        }

        #endregion

        #region output

        public override XmlElement CreateXmlElement(XmlDocument xmldocument, bool skipCalculated)
        {
            XmlElement el_Link = null;

            el_Link = base.CreateXmlElement(xmldocument, skipCalculated);
            XmlHelper.AddElement(el_Link, "DropNr", DropNr);
            XmlHelper.AddElement(el_Link, "RegisterNr", RegisterNr);

            return el_Link;
        }

        #endregion

        #region input

        public override void LoadXml(XmlNode el_Link, int ver, bool skipCalculated)
        {
            base.LoadXml(el_Link, ver, skipCalculated);

            // Missing elements keep the current numbers, and the setters re-clamp whatever is
            // loaded.
            DropNr = XmlHelper.LoadElementInt(el_Link, "DropNr", DropNr);
            RegisterNr = XmlHelper.LoadElementInt(el_Link, "RegisterNr", RegisterNr);
        }

        #endregion

        internal override void SerializeSettings(bool bLoad, SignalSerializer serializer)
        {
            string dataType = null;

            base.SerializeSettings(bLoad, serializer);
            serializer.Exchange(bLoad, 17, ref this.dropNr, this.dropNr, 0, 55);
            serializer.Exchange(bLoad, 18, ref this.regNr, this.regNr, 0, 63);
            // The type is stored as text. On save the current name is written; on load the text
            // that was read goes through the setter.
            dataType = RawDataTypeString;
            serializer.Exchange(bLoad, 102, ref dataType, dataType, 100);
            if (bLoad)
                RawDataTypeString = dataType;
            // Exchanges a bit-number entry with id 19 and range 0..15. This class keeps no bit
            // number, so 0 is written and any loaded value is dropped.
            int bitNr = 0;
            serializer.Exchange(bLoad, 19, ref bitNr, bitNr, 0, 15);
        }
    }
