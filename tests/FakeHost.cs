/*
 * Serves as the host side for view plug-ins: one object acts as view host, data provider, time
 * synchronizer and channel id parser, and its time conversions return their input unchanged.
 * Channels live in two dictionaries, Samples with timestamped points and Functions with a value
 * per timestamp. AddReferences hands out Info objects that look these up on every call, so data
 * added later is seen through existing references. Function channels are read by FunctionIterator
 * on the Timebase grid, and sample channels by Iterator over a copied list. Cameras are folders
 * under a temporary Root created on first use, which AddCamera fills with PNG frames. Save and
 * Node turn a view's layout into XML text and back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.Tests
{
    using TimeRange = qualelia.Client.Data.TimeRange;

    // Test helper of the view tests: the host side the client gives a view (data provider, time
    // synchronizer, channel id parser and channel tree for the editors of the property pages).
    // A channel id maps to (timestamp, value) samples or to a function of time sampled every Timebase;
    // every channel is also a camera (ICameraChannel: image server folder Root + camera sub-folder,
    // as the tracker display stand-in reads them).
    class FakeHost : IViewHost3, IDataProvider, ITimeSynchronizer, IChannelIdParser
    {
        /// <summary>
        /// Per channel, timestamp-sorted points; GetValue answers with the newest point at or
        /// before the asked time.
        /// </summary>
        public readonly Dictionary<string, SortedList<long, float>> Samples = new Dictionary<string, SortedList<long, float>>();
        /// <summary>
        /// A function channel takes precedence over Samples under the same id and reports an
        /// unbounded available range.
        /// </summary>
        public readonly Dictionary<string, Func<long, float>> Functions = new Dictionary<string, Func<long, float>>();
        /// <summary>
        /// Ids are appended per AddReferences call, and RemoveReferences removes one occurrence per
        /// id, so duplicates are counted.
        /// </summary>
        public readonly List<string> Referenced = new List<string>();
        /// <summary>
        /// Read on every Info.Timebase and Read call, so a change applies to later reads.
        /// </summary>
        public int Timebase = 10000;
        private string root;

        public string Root
        {
            get
            {
                // The folder is created lazily under a unique temp name. GetChannelType tests the
                // private field instead of this property, so checking ids never creates the
                // folder.
                if (root == null)
                    Directory.CreateDirectory(root = Path.Combine(Path.GetTempPath(), "camtest_" + Guid.NewGuid().ToString("N")));
                return root;
            }
        }

        /// <summary>Makes camera "name" with count tiny frames, one second apart, ending now.</summary>
        public void AddCamera(string name, int count)
        {
            string dir = Path.Combine(Root, name);
            Directory.CreateDirectory(dir);
            // Frames are stamped from count seconds before now, one second apart. For count 3 that
            // is now - 3 s, now - 2 s and now - 1 s.
            DateTime t = DateTime.Now.AddSeconds(-count);
            for (int i = 0; i < count; i++)
            {
                string file = Path.Combine(dir, "f" + i + ".png");
                using (Bitmap b = new Bitmap(8, 6))
                {
                    // The red part, 30 * i % 255, varies with the index so the frames differ.
                    using (Graphics g = Graphics.FromImage(b)) g.Clear(Color.FromArgb(30 * i % 255, 100, 200));
                    b.Save(file, ImageFormat.Png);
                }
                // The write time is set after saving the file, because the save itself stamps the
                // current time.
                File.SetLastWriteTime(file, t.AddSeconds(i));
            }
        }

        /// <summary>The plug-in of a view assembly as the client makes it: found by the assembly attribute, given this host.</summary>
        public IViewPlugin2 Plugin(Assembly assembly, params object[] args)
        {
            // Takes the first ViewPluginClassAttribute; an assembly without one throws
            // IndexOutOfRangeException here.
            var att = (ViewPluginClassAttribute)assembly.GetCustomAttributes(typeof(ViewPluginClassAttribute), false)[0];
            var plugin = (IViewPlugin2)Activator.CreateInstance(att.PluginType, args);
            // SetHost runs right after construction, before the caller can create any view.
            plugin.SetHost(this);
            return plugin;
        }

        /// <summary>The view's part of a layout, as the client saves it.</summary>
        public static string Save(IView view)
        {
            var sw = new StringWriter();
            var w = new XmlTextWriter(sw);
            // Wraps the view's output in a View element, the same root that LoadFromXml later
            // receives through Node.
            w.WriteStartElement("View");
            view.SaveToXml(w);
            w.WriteEndElement();
            // Flushes before reading so that all written XML is in the StringWriter.
            w.Flush();
            return sw.ToString();
        }

        public static XmlNode Node(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        public ITimeSynchronizer TimeSynchronizer { get { return this; } }
        public IDataProvider DataProvider { get { return this; } }
        public ImageList GetChannelImageList() { return new ImageList(); }
        /// <summary>
        /// Clipboard ids are taken as plain text; data that is not a string gives null.
        /// </summary>
        public string GetChannelIdFromClipboard(IDataObject dataObject) { return dataObject.GetData(DataFormats.Text) as string; }
        public void Style(object control) { }
        public string HelpNamespace { get { return ""; } }
        public IChannelTree CreateChannelTree() { return new Tree(); }
        /// <summary>
        /// Only IChannelIdParser is served, by this object; other service types give null.
        /// </summary>
        public object GetService(Type t) { return t == typeof(IChannelIdParser) ? this : null; }

        public ChannelType GetChannelType(string id)
        {
            if (Samples.ContainsKey(id) || Functions.ContainsKey(id)) return ChannelType.Analog;
            // An unknown id counts as a camera only when a folder of that name exists under root;
            // otherwise it is InvalidId.
            return root != null && Directory.Exists(Path.Combine(root, id)) ? ChannelType.Camera : ChannelType.InvalidId;
        }
        public string GetDisplayName(string id) { return id; }
        public int GetChannelDimension(string id) { return 1; }
        public Image GetImage(string id) { return new Bitmap(16, 16); }

        public IChannelInfo[] AddReferences(string[] ids)
        {
            Referenced.AddRange(ids);
            // Empty ids map to null entries, and the others to a new Info bound to this host, in
            // the same order as ids.
            return Array.ConvertAll(ids, id => id == "" ? null : (IChannelInfo)new Info(id, this));
        }
        public void RemoveReferences(string[] ids) { foreach (string id in ids) Referenced.Remove(id); }
        public bool IsDigital(string id) { return false; }

        public TimeRange LocalToServer(TimeRange t) { return t; }
        public long LocalToServer(long t) { return t; }
        public TimeRange ServerToLocal(TimeRange t) { return t; }
        public long ServerToLocal(long t) { return t; }

        class Info : IChannelInfo, ICameraChannel, IChannelData
        {
            readonly string id; readonly FakeHost host;
            public Info(string id, FakeHost host) { this.id = id; this.host = host; }
            List<KeyValuePair<long, float>> List
            {
                // Copied into a new list on each read, so an iterator keeps a fixed snapshot even
                // if Samples changes later.
                get { SortedList<long, float> l; return host.Samples.TryGetValue(id, out l) ? new List<KeyValuePair<long, float>>(l) : new List<KeyValuePair<long, float>>(); }
            }
            Func<long, float> F { get { Func<long, float> f; host.Functions.TryGetValue(id, out f); return f; } }
            public string Id { get { return id; } }
            public IChannel Channel { get { return this; } }
            public bool Valid { get { return true; } set { } }
            public IChannelData Data { get { return this; } }
            public IChannelData CloneData() { return this; }
            public string IdString { get { return id; } }
            public string Name { get { return id; } }
            public string Unit { get { return "bar"; } }
            public bool Digital { get { return false; } }
            public int ImageIndex { get { return 0; } }
            public int Timebase { get { return host.Timebase; } }
            public string Comment1 { get { return ""; } }
            public string Comment2 { get { return ""; } }
            public int DataType { get { return 0; } }
            public string Camera { get { return id; } }
            public string VideoServer { get { return host.Root; } }
            public TimeRange AvailableTimeRange
            {
                get
                {
                    // Function channels claim data from 0 to long.MaxValue. Sample channels span
                    // their first to last timestamp, or 0..0 when empty.
                    if (F != null) return new TimeRange(0, long.MaxValue);
                    var l = List;
                    return l.Count == 0 ? new TimeRange(0, 0) : new TimeRange(l[0].Key, l[l.Count - 1].Key);
                }
            }
            public float GetValue(long ts)
            {
                if (F != null) return F(ts);
                float v = float.NaN;
                // Keeps the last sample at or before ts, and gives NaN when ts precedes every
                // sample.
                foreach (var s in List) if (s.Key <= ts) v = s.Value;
                return v;
            }
            public IChannelDataIterator Read(ref TimeRange range)
            {
                TimeRange r = range;
                if (F != null)
                    return new FunctionIterator { F = F, Tb = host.Timebase, x = (r.Begin + host.Timebase - 1) / host.Timebase * host.Timebase, end = r.End };
                var inRange = List.FindAll(s => s.Key >= r.Begin && s.Key <= r.End);
                // Both ends are inclusive. An empty selection shrinks the caller's range to zero
                // length at Begin; otherwise the range stays as given.
                if (inRange.Count == 0) range = new TimeRange(r.Begin, r.Begin);
                return new Iterator(inRange);
            }
        }

        class FunctionIterator : IChannelDataIterator
        {
            public Func<long, float> F; public int Tb; public long x, end;
            public int Timebase { get { return Tb; } }
            public long CurrentX { get { return x; } }
            public float CurrentValue { get { return F(x); } }
            public bool CurrentBool { get { return false; } }
            public void GotoX(long nx) { x = nx; }
            public void NextX(long nx) { x = nx; }
            public void Next() { x += Tb; }
            public void NextPoint() { x += Tb; }
            /// <summary>
            /// Ends once x reaches end, so a sample exactly at end is not produced.
            /// </summary>
            public bool IsEob() { return x >= end; }
        }

        class Iterator : IChannelDataIterator
        {
            readonly List<KeyValuePair<long, float>> list; int pos;
            public Iterator(List<KeyValuePair<long, float>> list) { this.list = list; }
            /// <summary>
            /// Reports 10000 whatever host.Timebase holds.
            /// </summary>
            public int Timebase { get { return 10000; } }
            public long CurrentX { get { return list[pos].Key; } }
            public float CurrentValue { get { return list[pos].Value; } }
            public bool CurrentBool { get { return list[pos].Value != 0; } }
            /// <summary>
            /// Jumps to the first sample at or after x, or past the last one when there is none.
            /// </summary>
            public void GotoX(long x) { int i = list.FindIndex(s => s.Key >= x); pos = i < 0 ? list.Count : i; }
            /// <summary>
            /// Only moves forward; a smaller x leaves the position unchanged.
            /// </summary>
            public void NextX(long x) { while (pos < list.Count && list[pos].Key < x) pos++; }
            public void Next() { pos++; }
            public void NextPoint() { pos++; }
            public bool IsEob() { return pos >= list.Count; }
        }

        class Tree : IChannelTree
        {
            readonly TreeView view = new TreeView();
            public Control Control { get { return view; } }
            public bool AllowDrag { get; set; }
            public ChannelTreeFilter Filter { get; set; }
            public string SelectedChannel { get; set; }
            public bool MultiSelect { get; set; }
            public string[] GetSelectedChannels() { return new string[0]; }
            public void SelectChannels(string[] channels) { }
            /// <summary>
            /// Special nodes come back as ids with a {special} prefix. The events below accept
            /// handlers but never raise them.
            /// </summary>
            public string AddSpecialNode(string text, Image image) { return "{special}" + text; }
            public event ChannelNodeEventHandler AfterSelect { add { } remove { } }
            public event EventHandler AfterSelectionChanged { add { } remove { } }
            public event ChannelNodeEventHandler DoubleClick { add { } remove { } }
        }
    }
}
