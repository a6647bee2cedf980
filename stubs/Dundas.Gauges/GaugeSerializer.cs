// Stand-in for the Dundas GaugeSerializer: saves a container's gauges (back frame, values, circular and linear
// gauges with scales and pointers, numeric indicators) as XML of its own making and loads them back.
// Content Template leaves out values (input values, pointer/indicator values, value sources); TemplateMode on
// load applies the saved properties onto the container's existing elements (by position) instead of replacing them.
// Format Binary writes the same XML as UTF-8 bytes.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Dundas.Gauges.WinControl
{
    [AttributeUsage(AttributeTargets.Property)]
    internal class SkipSerializeAttribute : Attribute { }

    public class GaugeSerializer
    {
        private readonly GaugeContainer owner;
        internal GaugeSerializer(GaugeContainer owner) { this.owner = owner; }

        public SerializationFormat Format { get; set; } = SerializationFormat.Xml;
        public SerializationContent Content { get; set; } = SerializationContent.All;
        public bool TemplateMode { get; set; }

        private bool WithValues { get { return Content != SerializationContent.Template && Content != SerializationContent.Appearance; } }

        public void Save(XmlWriter writer)
        {
            WriteObject(writer, "GaugeContainer", owner);
            writer.Flush();
        }

        public void Save(TextWriter writer)
        {
            using (XmlWriter w = XmlWriter.Create(writer, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, CloseOutput = false }))
                Save(w);
        }

        public void Save(Stream stream)
        {
            using (XmlWriter w = XmlWriter.Create(stream, new XmlWriterSettings { Indent = Format == SerializationFormat.Xml, Encoding = new UTF8Encoding(false), CloseOutput = false }))
                Save(w);
        }

        public void Save(string fileName)
        {
            using (FileStream fs = File.Create(fileName)) Save(fs);
        }

        public void Load(Stream stream)
        {
            // a stream just written by Save is read from its start
            if (stream.CanSeek && stream.Position == stream.Length) stream.Position = 0;
            XmlDocument doc = new XmlDocument();
            doc.Load(stream);
            Load(doc.DocumentElement);
        }

        public void Load(TextReader reader)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            Load(doc.DocumentElement);
        }

        public void Load(XmlReader reader)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            Load(doc.DocumentElement);
        }

        public void Load(string fileName)
        {
            using (FileStream fs = File.OpenRead(fileName)) Load(fs);
        }

        private void Load(XmlElement root)
        {
            if (root == null) return;
            if (root.Name != "GaugeContainer")
            {
                XmlElement inner = root["GaugeContainer"];
                if (inner == null) throw new FormatException("No gauge container in the data.");
                root = inner;
            }
            ReadObject(root, owner);
            owner.Invalidate();
        }

        private static bool IsSimple(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(double) || t == typeof(decimal) || t == typeof(Color) || t == typeof(Font);
        }

        private static bool IsValueProperty(PropertyInfo p)
        {
            return p.Name == "Value" || p.Name == "ValueSource";
        }

        private static PropertyInfo[] Props(Type t)
        {
            return t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
        }

        private static bool IsModel(Type t) { return t.Assembly == typeof(GaugeSerializer).Assembly && t.IsClass; }

        private void WriteObject(XmlWriter w, string element, object obj)
        {
            w.WriteStartElement(element);
            bool isContainer = obj is GaugeContainer;
            foreach (PropertyInfo p in Props(obj.GetType()))
            {
                if (p.GetIndexParameters().Length > 0 || p.IsDefined(typeof(SkipSerializeAttribute), true) || !IsSimple(p.PropertyType) || !p.CanWrite || p.GetSetMethod() == null) continue;
                if (isContainer) continue;
                if (!WithValues && IsValueProperty(p)) continue;
                w.WriteAttributeString(p.Name, ToText(p.GetValue(obj, null)));
            }
            if (isContainer)
            {
                GaugeContainer gc = (GaugeContainer)obj;
                w.WriteAttributeString("RefreshRate", ToText(gc.RefreshRate));
                w.WriteAttributeString("AutoLayout", ToText(gc.AutoLayout));
                w.WriteAttributeString("AntiAliasing", ToText(gc.AntiAliasing));
            }
            foreach (PropertyInfo p in Props(obj.GetType()))
            {
                if (p.GetIndexParameters().Length > 0 || p.IsDefined(typeof(SkipSerializeAttribute), true) || IsSimple(p.PropertyType)) continue;
                if (isContainer && p.DeclaringType != typeof(GaugeContainer)) continue;
                object value = p.GetValue(obj, null);
                if (value == null || !IsModel(p.PropertyType) && !(value is IList)) continue;
                if (value is IList)
                {
                    if (value is ValueCollection && !WithValues) continue;
                    if (!IsModel(value.GetType())) continue;
                    w.WriteStartElement(p.Name);
                    foreach (object item in (IList)value) WriteObject(w, item.GetType().Name, item);
                    w.WriteEndElement();
                }
                else if (!(value is GaugeSerializer) && !(value is GaugePrinting))
                    WriteObject(w, p.Name, value);
            }
            w.WriteEndElement();
        }

        private void ReadObject(XmlElement e, object obj)
        {
            Type t = obj.GetType();
            foreach (XmlAttribute a in e.Attributes)
            {
                PropertyInfo p = t.GetProperty(a.Name, BindingFlags.Public | BindingFlags.Instance);
                if (p == null || !p.CanWrite || p.GetSetMethod() == null || !IsSimple(p.PropertyType)) continue;
                if (TemplateMode && (IsValueProperty(p) || p.Name == "Name")) continue;
                try { p.SetValue(obj, FromText(a.Value, p.PropertyType), null); }
                catch (Exception) { }
            }
            foreach (XmlNode n in e.ChildNodes)
            {
                XmlElement child = n as XmlElement;
                if (child == null) continue;
                PropertyInfo p = t.GetProperty(child.Name, BindingFlags.Public | BindingFlags.Instance);
                if (p == null) continue;
                object value = p.GetValue(obj, null);
                IList list = value as IList;
                if (list != null)
                {
                    if (TemplateMode)
                    {
                        int i = 0;
                        foreach (XmlNode itemNode in child.ChildNodes)
                        {
                            XmlElement ie = itemNode as XmlElement;
                            if (ie == null) continue;
                            if (i < list.Count) ReadObject(ie, list[i]);
                            i++;
                        }
                        continue;
                    }
                    list.Clear();
                    foreach (XmlNode itemNode in child.ChildNodes)
                    {
                        XmlElement ie = itemNode as XmlElement;
                        if (ie == null) continue;
                        Type it = typeof(GaugeSerializer).Assembly.GetType(typeof(GaugeSerializer).Namespace + "." + ie.Name);
                        if (it == null || it.IsAbstract) continue;
                        object item = Activator.CreateInstance(it, true);
                        ReadObject(ie, item);
                        list.Add(item);
                    }
                }
                else if (value != null && IsModel(value.GetType()))
                    ReadObject(child, value);
            }
            GaugeContainer gc = obj as GaugeContainer;
            if (gc != null)
            {
                string s = e.GetAttribute("RefreshRate");
                if (s.Length > 0) gc.RefreshRate = (double)FromText(s, typeof(double));
                s = e.GetAttribute("AutoLayout");
                if (s.Length > 0) gc.AutoLayout = (bool)FromText(s, typeof(bool));
                s = e.GetAttribute("AntiAliasing");
                if (s.Length > 0) gc.AntiAliasing = (AntiAliasing)FromText(s, typeof(AntiAliasing));
            }
        }

        private static string ToText(object v)
        {
            if (v == null) return "";
            if (v is Color)
            {
                Color c = (Color)v;
                return c.IsNamedColor ? c.Name : "#" + c.ToArgb().ToString("X8");
            }
            if (v is Font) return new FontConverter().ConvertToInvariantString(v);
            if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is float) return ((float)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is IFormattable) return ((IFormattable)v).ToString(null, CultureInfo.InvariantCulture);
            return v.ToString();
        }

        private static object FromText(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t == typeof(Color))
            {
                if (s.StartsWith("#") && s.Length == 9) return Color.FromArgb(int.Parse(s.Substring(1), NumberStyles.HexNumber));
                return s.Length == 0 ? Color.Empty : Color.FromName(s);
            }
            if (t == typeof(Font)) return new FontConverter().ConvertFromInvariantString(s);
            if (t.IsEnum) return Enum.Parse(t, s);
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }
    }
}
