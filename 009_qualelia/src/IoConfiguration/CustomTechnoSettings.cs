/*
 * Describes a user-defined output layout as an ordered list of fields. Each field is literal text,
 * a signal reference or a techno section, with a minimum length and a numeric format.
 * CustomTechnoFormat keeps digit count, decimal count, plus-sign mode and a character mode, and
 * rebuilds a .NET custom numeric format string whenever one of these changes through a setter.
 * Parse turns a sample pattern such as "+000.00" back into those settings. CustomTechnoSettings
 * compares field lists in order and stores them as Field elements under a CustomTechnoSettings
 * element of the interface node.
 */
using System;
using System.Xml;
using qualelia.Utility;
using System.Globalization;
using System.Collections.Generic;

namespace qualelia.IoConfiguration
{
    [Serializable]
    public class CustomTechnoFormat
    {
        /// <summary>
        /// These defaults give the format string " 0.00;-0.00".
        /// </summary>
        public CustomTechnoFormat() {
            nrDigits = 1;
            nrDecimals = 2;
            plusSign = CustomTechnoPlusSign.ShowSpace;
            bUseAsCharacter = false;
            CreateFormatString();
        }

        /// <summary>
        /// fmtStr is copied as it stands instead of being rebuilt, so the copy matches whatever the
        /// source currently holds.
        /// </summary>
        public void CopyFormat(CustomTechnoFormat fmt)
        {
            nrDigits = fmt.nrDigits;
            nrDecimals = fmt.nrDecimals;
            plusSign = fmt.plusSign;
            fmtStr = fmt.fmtStr;
            bUseAsCharacter = fmt.bUseAsCharacter;
        }

        private int nrDigits;
        public int NrDigits
        {
            get { return nrDigits; }
            // Values below 1 become 1. Each numeric or sign setter rebuilds fmtStr; UseAsCharacter
            // does not, because character mode never reads fmtStr.
            set { nrDigits = Math.Max(1, value); CreateFormatString(); }
        }

        private int nrDecimals;
        public int NrDecimals
        {
            get { return nrDecimals; }
            set { nrDecimals = Math.Max(0, value); CreateFormatString(); }
        }

        bool bUseAsCharacter;
        public bool UseAsCharacter
        {
            get { return bUseAsCharacter; }
            set { bUseAsCharacter = value; }
        }

        CustomTechnoPlusSign plusSign;
        public CustomTechnoPlusSign PlusSign
        {
            get { return plusSign; }
            set { plusSign = value; CreateFormatString(); }
        }

        string fmtStr;
        public string FormatString
        {
            get { return fmtStr; }
        }

        /// <summary>
        /// With 3 digits, 2 decimals and ShowPlus this builds "+000.00;-000.00". The positive
        /// section carries the plus or space prefix, and the negative section always starts with a
        /// literal '-'. There is no zero section, so 0 prints as "+000.00". DoNotShow gives
        /// "000.00;-000.00".
        /// </summary>
        private void CreateFormatString()
        {
            string digits = new string('0', nrDigits);
            string decimals = nrDecimals > 0 ? "." + new string('0', nrDecimals) : "";

            string plus = "";
            switch (plusSign)
            {
                case CustomTechnoPlusSign.ShowSpace:
                    plus = " ";
                    break;
                case CustomTechnoPlusSign.ShowPlus:
                    plus = "+";
                    break;
                default:
                    break;
            }

            fmtStr = String.Format("{0}{1}{2};-{1}{2}", plus, digits, decimals);
        }

        public string Format(double val)
        {
            // In character mode the value is cast to a byte and then to a char, so 65.0 yields
            // "A"; otherwise invariant culture keeps '.' as the decimal separator.
            if (UseAsCharacter)
                return new string((char)(byte)val, 1);
            return val.ToString(fmtStr, NFI);
        }

        public override string ToString()
        {
            if (bUseAsCharacter)
                return "A";
            // The sample is 10 raised to nrDigits - 1, so 3 digits, 2 decimals and ShowSpace give
            // " 100.00". Passing that string to Parse restores the same settings, and "A" restores
            // character mode.
            double example = 1 * Math.Pow(10, (double)nrDigits - 1);
            return Format(example);
        }

        public void Parse(string formatStr)
        {
            // Null, empty or all-blank input returns early and leaves every setting unchanged.
            if (formatStr == null || formatStr.Length == 0)
                return;
            
            //Remove endspaces
            formatStr = formatStr.TrimEnd();
            if (formatStr.Length == 0)
                return;

            //set character Formatting
            bUseAsCharacter = false;

            // Only the first character selects the sign mode. A leading 'A' sets character mode
            // and ignores the rest, leaving digits and decimals as they were.
            switch (formatStr[0])
            {
                case ' ':
                    plusSign = CustomTechnoPlusSign.ShowSpace;
                    formatStr = formatStr.Remove(0, 1);
                    break;
                case '+':
                    plusSign = CustomTechnoPlusSign.ShowPlus;
                    formatStr = formatStr.Remove(0, 1);
                    break;
                case 'A':
                    bUseAsCharacter = true;
                    return;
                default:
                    plusSign = CustomTechnoPlusSign.DoNotShow;
                    break;
            }

            // Characters before the '.' count as digits and characters after it as decimals,
            // whatever they are. For example "12.5" gives 2 digits and 1 decimal, and " 100.00"
            // (after the space is removed) gives 3 and 2.
            int sign = formatStr.IndexOf('.');
            if (sign < 0)
            {
                nrDecimals = 0;
                nrDigits = formatStr.Length;
            }
            else
            {
                nrDigits = sign;
                nrDecimals = formatStr.Length - sign - 1;
            }

            // The fields above were written directly, not through the setters, so the format
            // string has to be rebuilt once here.
            CreateFormatString();
        }

        /// <summary>
        /// Shared by every instance so formatting does not depend on the current thread culture.
        /// </summary>
        public static NumberFormatInfo NFI = CultureInfo.InvariantCulture.NumberFormat;
    }

    /// <summary>
    /// One entry of the custom layout. Type selects which of text, signal and technoSection the
    /// Source property reads and writes; the other two are kept and saved, but not used.
    /// </summary>
    [Serializable]
    public class CustomTechnoField
    {
        public CustomTechnoField() { 
            Type = CustomTechnoType.Text;
            // signal starts as SignalId(0ul), so Source and SaveToXml can call its ToString before
            // any value has been set.
            signal = new SignalId(0ul);
            technoSection = "";
            text = "";
            length = 1;
            Format = new CustomTechnoFormat();
        }

        public CustomTechnoType Type;

        /////////////////////
        public SignalId signal;
        //String from the Techno section
        public string technoSection;
        public string text;
        //////////////////////

        //Use this to get and set
        public string Source
        {
             get {
                // A Type outside the three handled cases reads as "", and setting Source for it is
                // ignored.
                switch (Type)
                {
                    case CustomTechnoType.Text:
                        return text;
                    case CustomTechnoType.Signal:
                        return signal.ToString();
                    case CustomTechnoType.Techno:
                        return technoSection;
                    default:
                        return "";
                }                  
             }
             set
             {
                switch (Type)
                {
                    case CustomTechnoType.Text:
                        text = value;
                        break;
                    case CustomTechnoType.Signal:
                        // For Signal fields the text is parsed into a SignalId, so what Source
                        // later returns is the SignalId's own ToString form.
                        signal = SignalId.Parse(value);
                        break;
                    case CustomTechnoType.Techno:
                        technoSection = value;
                        break;
                    default:
                        break;
                }
             }
        }

        int length;
        public int Length 
        {
            get { return length; } 
            // Values below 1 are stored as 1.
            set { length = Math.Max(1, value); } 
        }

        /////////////
        public CustomTechnoFormat Format;
        /////////////
    }

    [Serializable]
    public class CustomTechnoSettings
    {
        public CustomTechnoSettings()
        {
            // The list is untyped, but IsEqual and SaveToXml cast every element to
            // CustomTechnoField, so any other object in it causes an InvalidCastException.
            TechnoFields = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Order matters: fields are matched by index, so the same fields in a different order are
        /// unequal. settings must not be null.
        /// </summary>
        public bool IsEqual(CustomTechnoSettings settings)
        {
            if (TechnoFields.Count != settings.TechnoFields.Count)
                return false;

            for (int i = 0; i < TechnoFields.Count; ++i)
            {
                CustomTechnoField field1 = (CustomTechnoField)TechnoFields[i];
                CustomTechnoField field2 = (CustomTechnoField)settings.TechnoFields[i];

                if(field1.Type != field2.Type)
                    return false;

                if (field1.Length != field2.Length)
                    return false;

                // Only the source that Type selects is compared, so differences in the unused
                // text, signal or techno section do not count.
                if (field1.Source != field2.Source)
                    return false;

                if (field1.Format.UseAsCharacter != field2.Format.UseAsCharacter)
                        return false;
    
                // Character-mode fields ignore the format string, so two of them with different
                // digit counts still compare equal.
                if (!field1.Format.UseAsCharacter && field1.Format.FormatString != field2.Format.FormatString)
                        return false;
            }
            return true;
        }

        public System.Collections.ArrayList TechnoFields;

        /// <summary>
        /// All three sources are written for every field, whatever its Type. The format string
        /// itself is not stored; loading rebuilds it from digits, decimals and plus sign.
        /// </summary>
        public void SaveToXml(XmlElement itfNode)
        {
            XmlDocument doc = itfNode.OwnerDocument;
            XmlElement coreNode = doc.CreateElement("CustomTechnoSettings");
            itfNode.AppendChild(coreNode);

            foreach (CustomTechnoField field in TechnoFields)
            {
                XmlElement node = doc.CreateElement("Field");
                coreNode.AppendChild(node);

                XmlHelper.AddElement(node, "Type", (int)field.Type);
                XmlHelper.AddElement(node, "Signal", (field.signal.ToString()));
                XmlHelper.AddElement(node, "TechnoSection", field.technoSection);
                XmlHelper.AddElement(node, "Text", field.text);
                XmlHelper.AddElement(node, "Format.NrDigits", field.Format.NrDigits);
                XmlHelper.AddElement(node, "Format.NrDecimals", field.Format.NrDecimals);
                XmlHelper.AddElement(node, "Format.PlusSign", (int)field.Format.PlusSign);
                XmlHelper.AddElement(node, "Format.UseAsCharacter", field.Format.UseAsCharacter);
                XmlHelper.AddElement(node, "Length", field.Length);
            }
        }

        //the itfNode should be the techno interface Node
        public void LoadFromXml(XmlElement itfNode)
        {
            // If this element is absent, TechnoFields is left untouched.
            XmlElement coreNode = itfNode.SelectSingleNode("CustomTechnoSettings") as XmlElement;
            if (coreNode == null)
                return;

            XmlNodeList elementsNodes = coreNode.GetElementsByTagName("Field");
            // Parsed fields are appended without clearing TechnoFields, so loading into a
            // non-empty list adds to it. GetElementsByTagName also finds Field elements nested at
            // any depth.
            foreach (XmlElement node in elementsNodes)
            {
                CustomTechnoField field = new CustomTechnoField();

                field.Type = (CustomTechnoType)XmlHelper.LoadElementInt(node, "Type", (int)field.Type);
                // A missing Signal element falls back to the new field's own signal text, which is
                // then parsed back.
                field.signal = SignalId.Parse(XmlHelper.LoadElementString(node, "Signal", field.signal.ToString()));
                field.technoSection = XmlHelper.LoadElementString(node, "TechnoSection", field.technoSection);
                field.text = XmlHelper.LoadElementString(node, "Text", field.text);
                // Assigning through the Format setters applies their minimums and rebuilds the
                // format string after each step.
                field.Format.NrDigits = XmlHelper.LoadElementInt(node, "Format.NrDigits", field.Format.NrDigits);
                field.Format.NrDecimals = XmlHelper.LoadElementInt(node, "Format.NrDecimals", field.Format.NrDecimals);
                field.Format.PlusSign = (CustomTechnoPlusSign)XmlHelper.LoadElementInt(node, "Format.PlusSign", (int)field.Format.PlusSign);
                field.Format.UseAsCharacter = XmlHelper.LoadElementBool(node, "Format.UseAsCharacter", field.Format.UseAsCharacter);
                field.Length = XmlHelper.LoadElementInt(node, "Length", field.Length);

                TechnoFields.Add(field);
            }
        }
    }
}
