/*
 * The module templates of the PaduSit devices (namespace qualelia.IoConfiguration.Xml): a
 * template file describes one module, its signal groups ("AnalogIn", "DigitalIn") and their
 * signals with the program's settings text (PdaText) and device properties. DeviceConfig
 * collects the configured modules and signals of one device; ConfigProvider names the template
 * file of a module type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace qualelia.IoConfiguration.Xml
{
    /// <summary>
    /// Fields start empty so Serialize and FromXml deal in empty text rather than null.
    /// </summary>
    public class ModuleInfoData
    {
        public string TypeName = string.Empty;
        public string UserText = string.Empty;
        public string PdaText = string.Empty;
        public string PdaText2 = string.Empty;
    }

    public class LimitedValue
    {
        /// <summary>
        /// Value comes from the NumberOfSignals attribute and Max from MaxSignals; either is 0 when
        /// missing or not an integer.
        /// </summary>
        public int Value;
        public int Max;
    }

    public class SignalData
    {
        public uint Number;
        public string UserText = string.Empty;
        public string PdaText = string.Empty;
        public readonly Dictionary<string, string> Properties = new Dictionary<string, string>();

        public void SetProperty<T>(string name, T value)
        {
            // Formats with the invariant culture, so 1.5 is stored as "1.5" in every locale; a
            // name already present is overwritten.
            Properties[name] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public class SignalListData
    {
        public string Name = string.Empty;
        public string PdaText = string.Empty;
        public LimitedValue NumberOfSignals = new LimitedValue();
        public List<SignalData> Signal = new List<SignalData>();

        public SignalData AddSignal()
        {
            SignalData s = new SignalData();
            // The number is the list position before adding: on an empty list the signals get 0,
            // 1, 2; after loaded signals numbered 0 and 5 the next one gets 2.
            s.Number = (uint)Signal.Count;
            Signal.Add(s);
            return s;
        }
    }

    public class ModuleData
    {
        public ModuleInfoData ModuleInfo = new ModuleInfoData();
        public List<SignalListData> SignalGroups = new List<SignalListData>();

        public SignalListData GetSignalGroup(string name)
        {
            // Exact, case-sensitive match on the group name; returns the first match or null.
            return SignalGroups.Find(g => g.Name == name);
        }

        public static ModuleData LoadFromFile(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver the load fetches no external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(fileName);
            return FromXml(doc.DocumentElement);
        }

        public static ModuleData FromXml(XmlElement root)
        {
            ModuleData m = new ModuleData();
            XmlNode info = root["ModuleInfo"];
            if (info != null)
            {
                m.ModuleInfo.TypeName = Text(info, "TypeName");
                m.ModuleInfo.UserText = Text(info, "UserText");
                m.ModuleInfo.PdaText = Text(info, "PdaText");
                m.ModuleInfo.PdaText2 = Text(info, "PdaText2");
            }
            // GetElementsByTagName searches all descendants, not only children, so Signals, Signal
            // and Property elements are found at any depth below their parent.
            foreach (XmlElement g in root.GetElementsByTagName("Signals"))
            {
                SignalListData list = new SignalListData();
                list.Name = g.GetAttribute("Name");
                list.PdaText = Text(g, "PdaText");
                list.NumberOfSignals.Value = Int(g.GetAttribute("NumberOfSignals"));
                list.NumberOfSignals.Max = Int(g.GetAttribute("MaxSignals"));
                foreach (XmlElement s in g.GetElementsByTagName("Signal"))
                {
                    SignalData sd = new SignalData();
                    // Signal numbers come from the Number attribute, not from the order of the
                    // elements; a missing one gives 0.
                    sd.Number = (uint)Int(s.GetAttribute("Number"));
                    sd.UserText = Text(s, "UserText");
                    sd.PdaText = Text(s, "PdaText");
                    foreach (XmlElement p in s.GetElementsByTagName("Property"))
                        sd.Properties[p.GetAttribute("Name")] = p.InnerText;
                    list.Signal.Add(sd);
                }
                m.SignalGroups.Add(list);
            }
            return m;
        }

        /// <summary>the template as XML text (the form LoadFromFile reads)</summary>
        public string Serialize()
        {
            // Writes the element and attribute names FromXml reads, with numbers in the invariant
            // culture to match its parsing.
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Module");
            doc.AppendChild(root);
            XmlElement info = doc.CreateElement("ModuleInfo");
            Add(info, "TypeName", ModuleInfo.TypeName);
            Add(info, "UserText", ModuleInfo.UserText);
            Add(info, "PdaText", ModuleInfo.PdaText);
            Add(info, "PdaText2", ModuleInfo.PdaText2);
            root.AppendChild(info);
            foreach (SignalListData list in SignalGroups)
            {
                XmlElement g = doc.CreateElement("Signals");
                g.SetAttribute("Name", list.Name);
                g.SetAttribute("NumberOfSignals", list.NumberOfSignals.Value.ToString(CultureInfo.InvariantCulture));
                g.SetAttribute("MaxSignals", list.NumberOfSignals.Max.ToString(CultureInfo.InvariantCulture));
                Add(g, "PdaText", list.PdaText);
                foreach (SignalData sd in list.Signal)
                {
                    XmlElement s = doc.CreateElement("Signal");
                    s.SetAttribute("Number", sd.Number.ToString(CultureInfo.InvariantCulture));
                    Add(s, "UserText", sd.UserText);
                    Add(s, "PdaText", sd.PdaText);
                    foreach (KeyValuePair<string, string> p in sd.Properties)
                    {
                        XmlElement pe = doc.CreateElement("Property");
                        pe.SetAttribute("Name", p.Key);
                        pe.InnerText = p.Value;
                        s.AppendChild(pe);
                    }
                    g.AppendChild(s);
                }
                root.AppendChild(g);
            }
            return doc.OuterXml;
        }

        private static void Add(XmlElement parent, string name, string text)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            // A null text becomes an empty element, not a missing one.
            e.InnerText = text ?? string.Empty;
            parent.AppendChild(e);
        }

        private static string Text(XmlNode parent, string name)
        {
            XmlNode n = parent[name];
            // A missing element reads as empty text, so the loaded fields are not null.
            return n == null ? string.Empty : n.InnerText;
        }

        private static int Int(string s)
        {
            int v;
            // Integer style with the invariant culture accepts a sign and surrounding white space:
            // "12" gives 12, while "", null or "x" give 0.
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }
    }
}

/// <summary>the configured modules (templates as XML text) and signals of one PaduSit device</summary>
[Serializable]
public class DeviceConfig
{
    public string[] ModuleConfigurations;
    public string[] ModuleNames;
    public List<AnalogSignal5> Analogs = new List<AnalogSignal5>();
    public List<DigitalSignal5> Digitals = new List<DigitalSignal5>();

    /// <summary>
    /// Both arrays have one entry per slot, null until set; a negative slot count throws.
    /// </summary>
    public DeviceConfig(int slots)
    {
        ModuleConfigurations = new string[slots];
        ModuleNames = new string[slots];
    }
}

/// <summary>names the template file of a module type: TypeName.xml in a folder</summary>
public class ConfigProvider
{
    private string folder;

    public ConfigProvider(string folder)
    {
        this.folder = folder;
    }

    public string GetFilename(string typeStr)
    {
        // Path.Combine joins folder and name with the platform separator, so folder "templates"
        // and type "AI8" give templates\AI8.xml on Windows; the file is not checked for existence.
        return Path.Combine(folder, typeStr + ".xml");
    }
}
