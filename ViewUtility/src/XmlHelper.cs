/*
 * Extension methods that write settings as child elements through an XmlTextWriter and read them
 * back from an XmlNode by child name. Numbers use the invariant format, with doubles and floats in
 * round-trip form. Colours are written as eight hex digits of the ARGB value and images as base64
 * PNG, while fonts, sizes and points become an element with nested children. Every reader returns
 * the given default when the node, the element or its text is missing or does not parse, so
 * damaged or absent values load as defaults instead of throwing. Some readers also accept forms
 * the writers never produce, such as 1/0 for booleans and colour names.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Writes view settings as child elements of the element being written and reads them back
    /// by element name; a missing or unreadable element yields the given default.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>Format used for all numbers, so files read the same under every culture.</summary>
        public static readonly NumberFormatInfo NumberFormat = CultureInfo.InvariantCulture.NumberFormat;

        #region write

        public static void AddElement(this XmlTextWriter xmlOut, string name, string value)
        {
            // A null string is written as an empty element, which reads back as "" rather than
            // null.
            xmlOut.WriteElementString(name, value ?? "");
        }

        public static void AddElement(this XmlTextWriter xmlOut, string name, int value)
        {
            AddElement(xmlOut, name, value.ToString(NumberFormat));
        }

        public static void AddElement(this XmlTextWriter xmlOut, string name, bool value)
        {
            // Written as True/False, which bool.TryParse reads back regardless of case.
            AddElement(xmlOut, name, value ? "True" : "False");
        }

        public static void AddElement(this XmlTextWriter xmlOut, string name, double value)
        {
            // The "R" format writes enough digits to parse back to the same double, and the
            // invariant format always uses '.' as the separator.
            AddElement(xmlOut, name, value.ToString("R", NumberFormat));
        }

        public static void AddElement(this XmlTextWriter xmlOut, string name, float value)
        {
            // Floats are read back through LoadElementDouble and then cast, as LoadElementFont
            // does for Size.
            AddElement(xmlOut, name, value.ToString("R", NumberFormat));
        }

        public static void AddElement(this XmlTextWriter xmlOut, string name, Color value)
        {
            // For example, opaque red is ARGB -65536, which is written as "FFFF0000";
            // LoadElementColor parses that with HexNumber back to the same int.
            AddElement(xmlOut, name, value.ToArgb().ToString("X8", NumberFormat));
        }

        public static void AddElement(this XmlTextWriter xmlOut, string name, Font value)
        {
            // A null font writes nothing, so its reader later finds no element and returns the
            // default.
            if (value == null)
                return;
            xmlOut.WriteStartElement(name);
            // Only family, size, style and unit are kept; style and unit are stored as their
            // integer values.
            AddElement(xmlOut, "Name", value.FontFamily.Name);
            AddElement(xmlOut, "Size", value.Size);
            AddElement(xmlOut, "Style", (int)value.Style);
            AddElement(xmlOut, "Unit", (int)value.Unit);
            xmlOut.WriteEndElement();
        }

        public static void AddElement(this XmlTextWriter xmlOut, string name, Size value)
        {
            xmlOut.WriteStartElement(name);
            AddElement(xmlOut, "Width", value.Width);
            AddElement(xmlOut, "Height", value.Height);
            xmlOut.WriteEndElement();
        }

        public static void AddElement(this XmlTextWriter xmlOut, string name, Point value)
        {
            xmlOut.WriteStartElement(name);
            AddElement(xmlOut, "X", value.X);
            AddElement(xmlOut, "Y", value.Y);
            xmlOut.WriteEndElement();
        }

        public static void AddElement(this XmlTextWriter xmlOut, string name, Image value)
        {
            // A null image writes nothing, so the reader returns its default.
            if (value == null)
                return;
            using (MemoryStream ms = new MemoryStream())
            {
                // The image is copied into a Bitmap and saved as PNG, and the copy is disposed
                // before the bytes are encoded.
                using (Bitmap bmp = new Bitmap(value))
                    bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                AddElement(xmlOut, name, Convert.ToBase64String(ms.ToArray()));
            }
        }

        #endregion

        #region read

        private static string GetText(XmlNode xmlIn, string name)
        {
            if (xmlIn == null)
                return null;
            // The indexer gives the first child element with this name, or null; an element that
            // is present but empty gives "", not null.
            XmlNode node = xmlIn[name];
            return node == null ? null : node.InnerText;
        }

        public static string LoadElementString(this XmlNode xmlIn, string name, string defaultValue)
        {
            string text = GetText(xmlIn, name);
            return text ?? defaultValue;
        }

        public static string LoadElementString(this XmlNode xmlIn, string name)
        {
            // A missing element reads as "".
            return LoadElementString(xmlIn, name, "");
        }

        public static int LoadElementInt(this XmlNode xmlIn, string name, int defaultValue)
        {
            int value;
            string text = GetText(xmlIn, name);
            // Whitespace around the value is trimmed; a number outside the int range fails
            // TryParse and gives the default.
            if (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, NumberFormat, out value))
                return value;
            return defaultValue;
        }

        public static bool LoadElementBool(this XmlNode xmlIn, string name, bool defaultValue)
        {
            string text = GetText(xmlIn, name);
            if (text == null)
                return defaultValue;
            text = text.Trim();
            bool value;
            // Accepts True/False in any case, then "1" or "0"; anything else, including an empty
            // element, gives the default.
            if (bool.TryParse(text, out value))
                return value;
            if (text == "1")
                return true;
            if (text == "0")
                return false;
            return defaultValue;
        }

        public static bool LoadElementBool(this XmlNode xmlIn, string name)
        {
            return LoadElementBool(xmlIn, name, false);
        }

        public static double LoadElementDouble(this XmlNode xmlIn, string name, double defaultValue)
        {
            double value;
            string text = GetText(xmlIn, name);
            // AllowThousands lets "1,000.5" read as 1000.5 under the invariant format, a form the
            // writer never produces.
            if (text != null && double.TryParse(text.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, NumberFormat, out value))
                return value;
            return defaultValue;
        }

        public static double LoadElementDouble(this XmlNode xmlIn, string name)
        {
            return LoadElementDouble(xmlIn, name, 0.0);
        }

        public static Color LoadElementColor(this XmlNode xmlIn, string name, Color defaultValue)
        {
            string text = GetText(xmlIn, name);
            if (text == null)
                return defaultValue;
            text = text.Trim();
            int argb;
            // HexNumber takes no "0x" or "#", so "#FF0000" falls through to the name lookup, is
            // not a known colour and gives the default. A value with fewer than eight digits has a
            // zero alpha: "FF0000" becomes a fully transparent red.
            if (int.TryParse(text, NumberStyles.HexNumber, NumberFormat, out argb))
                return Color.FromArgb(argb);
            Color named = Color.FromName(text);
            // A known colour name such as "Red" is accepted; an unknown name gives the default.
            return named.IsKnownColor ? named : defaultValue;
        }

        public static Font LoadElementFont(this XmlNode xmlIn, string name, Font defaultValue)
        {
            // A missing element, or one with no family name, gives the default font.
            XmlNode node = xmlIn == null ? null : xmlIn[name];
            if (node == null)
                return defaultValue;
            string family = LoadElementString(node, "Name", null);
            if (string.IsNullOrEmpty(family))
                return defaultValue;
            // Size falls back to the default font's size, or to 8.25 when there is no default
            // font; a missing Style gives 0 and a missing Unit gives Point.
            float size = (float)LoadElementDouble(node, "Size", defaultValue != null ? defaultValue.Size : 8.25f);
            FontStyle style = (FontStyle)LoadElementInt(node, "Style", 0);
            GraphicsUnit unit = (GraphicsUnit)LoadElementInt(node, "Unit", (int)GraphicsUnit.Point);
            try
            {
                // Arguments that the Font constructor rejects, such as a size of 0 or below, throw
                // ArgumentException and give the default font.
                return new Font(family, size, style, unit);
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }

        public static Size LoadElementSize(this XmlNode xmlIn, string name, Size defaultValue)
        {
            XmlNode node = xmlIn == null ? null : xmlIn[name];
            if (node == null)
                return defaultValue;
            // Each part falls back on its own: an element with only Width keeps the default
            // Height.
            return new Size(LoadElementInt(node, "Width", defaultValue.Width), LoadElementInt(node, "Height", defaultValue.Height));
        }

        public static Point LoadElementPoint(this XmlNode xmlIn, string name, Point defaultValue)
        {
            XmlNode node = xmlIn == null ? null : xmlIn[name];
            if (node == null)
                return defaultValue;
            return new Point(LoadElementInt(node, "X", defaultValue.X), LoadElementInt(node, "Y", defaultValue.Y));
        }

        public static Image LoadElementImage(this XmlNode xmlIn, string name, Image defaultValue)
        {
            string text = GetText(xmlIn, name);
            // Missing or empty text gives the default image.
            if (string.IsNullOrEmpty(text))
                return defaultValue;
            try
            {
                MemoryStream ms = new MemoryStream(Convert.FromBase64String(text.Trim()));
                // the stream must stay open for the lifetime of the image
                return Image.FromStream(ms);
            }
            catch (FormatException)
            {
                // Text that is not base64 throws FormatException and bytes that are not an image
                // throw ArgumentException; both give the default.
                return defaultValue;
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }

        #endregion
    }
}
