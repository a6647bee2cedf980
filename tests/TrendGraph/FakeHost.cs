using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.Tests.TrendGraph
{
    using TimeRange = qualelia.Client.Data.TimeRange;

    // Test helper: the host side the client gives a view (data provider, time synchronizer,
    // channel id parser and channel tree for the editors of the property pages).
    // Each channel id maps to a list of (timestamp, value) samples.
    class FakeHost : IViewHost3, IDataProvider, ITimeSynchronizer, IChannelIdParser
    {
        public readonly Dictionary<string, List<KeyValuePair<long, float>>> Samples = new Dictionary<string, List<KeyValuePair<long, float>>>();
        public readonly List<string> Referenced = new List<string>();

        public ITimeSynchronizer TimeSynchronizer { get { return this; } }
        public IDataProvider DataProvider { get { return this; } }
        public ImageList GetChannelImageList() { return new ImageList(); }
        public string GetChannelIdFromClipboard(IDataObject dataObject) { return dataObject.GetData(DataFormats.Text) as string; }
        public void Style(object control) { }
        public string HelpNamespace { get { return ""; } }
        public IChannelTree CreateChannelTree() { return new Tree(); }
        public object GetService(Type t) { return t == typeof(IChannelIdParser) ? this : null; }

        public ChannelType GetChannelType(string id) { return Samples.ContainsKey(id) ? ChannelType.Analog : ChannelType.Unknown; }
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

        class Info : IChannelInfo, IChannel, IChannelData
        {
            readonly string id; readonly FakeHost host;
            public Info(string id, FakeHost host) { this.id = id; this.host = host; }
            List<KeyValuePair<long, float>> List
            {
                get { List<KeyValuePair<long, float>> l; return host.Samples.TryGetValue(id, out l) ? l : new List<KeyValuePair<long, float>>(); }
            }
            public string Id { get { return id; } }
            public IChannel Channel { get { return this; } }
            public bool Valid { get { return true; } set { } }
            public IChannelData Data { get { return this; } }
            public IChannelData CloneData() { return this; }
            public string IdString { get { return id; } }
            public string Name { get { return id; } }
            public string Unit { get { return ""; } }
            public bool Digital { get { return false; } }
            public int ImageIndex { get { return 0; } }
            public int Timebase { get { return 10000; } }
            public string Comment1 { get { return ""; } }
            public string Comment2 { get { return ""; } }
            public int DataType { get { return 0; } }
            public TimeRange AvailableTimeRange
            {
                get { var l = List; return l.Count == 0 ? new TimeRange(0, 0) : new TimeRange(l[0].Key, l[l.Count - 1].Key); }
            }
            public float GetValue(long ts)
            {
                float v = float.NaN;
                foreach (var s in List) if (s.Key <= ts) v = s.Value;
                return v;
            }
            public IChannelDataIterator Read(ref TimeRange range)
            {
                TimeRange r = range;
                var inRange = List.FindAll(s => s.Key >= r.Begin && s.Key <= r.End);
                if (inRange.Count == 0) range = new TimeRange(r.Begin, r.Begin);
                return new Iterator(inRange);
            }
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

        class Iterator : IChannelDataIterator
        {
            readonly List<KeyValuePair<long, float>> list; int pos;
            public Iterator(List<KeyValuePair<long, float>> list) { this.list = list; }
            public int Timebase { get { return 10000; } }
            public long CurrentX { get { return list[pos].Key; } }
            public float CurrentValue { get { return list[pos].Value; } }
            public bool CurrentBool { get { return list[pos].Value != 0; } }
            public void GotoX(long x) { int i = list.FindIndex(s => s.Key >= x); pos = i < 0 ? list.Count : i; }
            public void NextX(long x) { while (pos < list.Count && list[pos].Key < x) pos++; }
            public void Next() { pos++; }
            public void NextPoint() { pos++; }
            public bool IsEob() { return pos >= list.Count; }
        }
    }
}
