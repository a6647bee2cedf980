using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.Tests.Camera
{
    using TimeRange = qualelia.Client.Data.TimeRange;

    // Test helper: a host with camera channels (ICameraChannel: image server folder + camera
    // sub-folder, as the tracker display stand-in reads them) and analog signals (timestamp -> value).
    class CamHost : IViewHost3, IDataProvider, ITimeSynchronizer, IChannelIdParser
    {
        public readonly string Root;
        public readonly Dictionary<string, SortedList<long, float>> Signals = new Dictionary<string, SortedList<long, float>>();
        public readonly List<string> Referenced = new List<string>();

        public CamHost()
        {
            Root = Path.Combine(Path.GetTempPath(), "camtest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
        }

        /// <summary>Makes camera "name" with count tiny frames, one second apart, ending now.</summary>
        public void AddCamera(string name, int count)
        {
            string dir = Path.Combine(Root, name);
            Directory.CreateDirectory(dir);
            DateTime t = DateTime.Now.AddSeconds(-count);
            for (int i = 0; i < count; i++)
            {
                string file = Path.Combine(dir, "f" + i + ".png");
                using (Bitmap b = new Bitmap(8, 6))
                {
                    using (Graphics g = Graphics.FromImage(b)) g.Clear(Color.FromArgb(30 * i % 255, 100, 200));
                    b.Save(file, ImageFormat.Png);
                }
                File.SetLastWriteTime(file, t.AddSeconds(i));
            }
        }

        public ITimeSynchronizer TimeSynchronizer { get { return this; } }
        public IDataProvider DataProvider { get { return this; } }
        public ImageList GetChannelImageList() { return new ImageList(); }
        public string GetChannelIdFromClipboard(IDataObject dataObject) { return dataObject.GetData(DataFormats.Text) as string; }
        public void Style(object control) { }
        public string HelpNamespace { get { return ""; } }
        public IChannelTree CreateChannelTree() { return new Tree(); }
        public object GetService(Type t) { return t == typeof(IChannelIdParser) ? this : null; }

        public ChannelType GetChannelType(string id)
        {
            if (Signals.ContainsKey(id)) return ChannelType.Analog;
            return Directory.Exists(Path.Combine(Root, id)) ? ChannelType.Camera : ChannelType.InvalidId;
        }
        public string GetDisplayName(string id) { return id; }
        public int GetChannelDimension(string id) { return 1; }
        public Image GetImage(string id) { return new Bitmap(16, 16); }

        public IChannelInfo[] AddReferences(string[] ids)
        {
            Referenced.AddRange(ids);
            return Array.ConvertAll(ids, id => (IChannelInfo)new Info(id, this));
        }
        public void RemoveReferences(string[] ids) { foreach (string id in ids) Referenced.Remove(id); }
        public bool IsDigital(string id) { return false; }

        public TimeRange LocalToServer(TimeRange t) { return t; }
        public long LocalToServer(long t) { return t; }
        public TimeRange ServerToLocal(TimeRange t) { return t; }
        public long ServerToLocal(long t) { return t; }

        class Info : IChannelInfo, ICameraChannel, IChannelData
        {
            readonly string id; readonly CamHost host;
            public Info(string id, CamHost host) { this.id = id; this.host = host; }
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
            public int Timebase { get { return 10000; } }
            public string Comment1 { get { return ""; } }
            public string Comment2 { get { return ""; } }
            public int DataType { get { return 0; } }
            public string Camera { get { return id; } }
            public string VideoServer { get { return host.Root; } }
            public TimeRange AvailableTimeRange { get { return new TimeRange(0, 0); } }
            public float GetValue(long ts)
            {
                float v = float.NaN;
                SortedList<long, float> l;
                if (host.Signals.TryGetValue(id, out l))
                    foreach (var s in l) if (s.Key <= ts) v = s.Value;
                return v;
            }
            public IChannelDataIterator Read(ref TimeRange range)
            {
                var list = new List<KeyValuePair<long, float>>();
                SortedList<long, float> l;
                if (host.Signals.TryGetValue(id, out l))
                    foreach (var s in l) if (s.Key >= range.Begin && s.Key <= range.End) list.Add(s);
                return new Iterator(list);
            }
        }

        class Iterator : IChannelDataIterator
        {
            readonly List<KeyValuePair<long, float>> list; int pos;
            public Iterator(List<KeyValuePair<long, float>> list) { this.list = list; }
            public int Timebase { get { return 10000; } }
            public long CurrentX { get { return list[pos].Key; } }
            public float CurrentValue { get { return list[pos].Value; } }
            public bool CurrentBool { get { return list[pos].Value != 0; } }
            public void GotoX(long x) { }
            public void NextX(long x) { }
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
            public string AddSpecialNode(string text, Image image) { return "{special}" + text; }
            public event ChannelNodeEventHandler AfterSelect { add { } remove { } }
            public event EventHandler AfterSelectionChanged { add { } remove { } }
            public event ChannelNodeEventHandler DoubleClick { add { } remove { } }
        }
    }
}
