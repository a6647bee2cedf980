using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;
using Xunit;

namespace qualelia.Tests.ViewUtility
{
    using TimeRange = qualelia.Client.Data.TimeRange;

    public class PageSettings
    {
        public int Value = 1;
    }

    /// <summary>A property page as the views write them: edits a settings object given to its constructor.</summary>
    public class NumberPage : UserControl, IViewPropertyControl
    {
        public readonly NumericUpDown Editor = new NumericUpDown();
        private readonly PageSettings settings;
        public bool Closed;

        public NumberPage(PageSettings settings, bool defaults)
        {
            this.settings = settings;
            Controls.Add(Editor);
        }

        public void LoadProperties() { Editor.Value = settings.Value; }
        public void SaveProperties() { settings.Value = (int)Editor.Value; }
        public void CancelProperties() { }
        public void CloseProperties() { Closed = true; }
    }

    public class ViewUtilityTests
    {
        // ---- properties dialog ----

        [Fact]
        public void PropertiesDialog_OkAppliesPageValuesAndRaisesSave()
        {
            PageSettings settings = new PageSettings { Value = 3 };
            GenericViewProperties props = new GenericViewProperties();
            IViewPreferencesNode node = props.AddNode("General", null, null, typeof(NumberPage), settings, false);
            int saves = 0, closes = 0;
            props.Save += delegate { saves++; };
            props.Close += delegate { closes++; };

            using (ViewPropertiesForm form = new ViewPropertiesForm(props))
            {
                form.SelectNode(node);
                form.Show();
                NumberPage page = (NumberPage)node.PreferencesControl;
                Assert.Equal(3, (int)page.Editor.Value);          // page loaded from the settings
                Assert.Same(form, page.FindForm());               // and shown

                page.Editor.Value = 7;
                form.AcceptButton.PerformClick();                 // OK

                Assert.Equal(7, settings.Value);
                Assert.Equal(1, saves);
                Assert.Equal(1, closes);
                Assert.True(page.Closed);
            }
        }

        // ---- XmlHelper ----

        private static XmlNode WriteAndRead(Action<XmlTextWriter> write)
        {
            StringWriter sw = new StringWriter();
            XmlTextWriter xmlOut = new XmlTextWriter(sw);
            xmlOut.WriteStartElement("Settings");
            write(xmlOut);
            xmlOut.WriteEndElement();
            xmlOut.Flush();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sw.ToString());
            return doc.DocumentElement;
        }

        [Fact]
        public void XmlHelper_RoundTripsEveryValueKind()
        {
            Bitmap bmp = new Bitmap(3, 2);
            bmp.SetPixel(2, 1, Color.Red);
            Font font = new Font(FontFamily.GenericSansSerif, 11.5f, FontStyle.Bold);
            XmlNode n = WriteAndRead(w =>
            {
                XmlHelper.AddElement(w, "i", -42);
                XmlHelper.AddElement(w, "b", true);
                XmlHelper.AddElement(w, "s", "a<b>");
                XmlHelper.AddElement(w, "d", 0.1 + 0.2);
                XmlHelper.AddElement(w, "f", 1.25f);
                w.AddElement("c", Color.FromArgb(128, 10, 20, 30));
                w.AddElement("font", font);
                XmlHelper.AddElement(w, "size", new Size(5, 6));
                XmlHelper.AddElement(w, "pt", new Point(-1, 2));
                XmlHelper.AddElement(w, "img", bmp);
            });

            Assert.Equal(-42, XmlHelper.LoadElementInt(n, "i", 0));
            Assert.True(XmlHelper.LoadElementBool(n, "b", false));
            Assert.Equal("a<b>", XmlHelper.LoadElementString(n, "s", null));
            Assert.Equal(0.1 + 0.2, XmlHelper.LoadElementDouble(n, "d", 0));
            Assert.Equal(1.25, XmlHelper.LoadElementDouble(n, "f", 0f));
            Assert.Equal(Color.FromArgb(128, 10, 20, 30).ToArgb(), n.LoadElementColor("c", Color.Empty).ToArgb());
            Font f = n.LoadElementFont("font", null);
            Assert.Equal(font.Name, f.Name);
            Assert.Equal(font.Size, f.Size);
            Assert.Equal(FontStyle.Bold, f.Style);
            Assert.Equal(new Size(5, 6), XmlHelper.LoadElementSize(n, "size", Size.Empty));
            Assert.Equal(new Point(-1, 2), XmlHelper.LoadElementPoint(n, "pt", Point.Empty));
            Bitmap img = (Bitmap)XmlHelper.LoadElementImage(n, "img", null);
            Assert.Equal(bmp.Size, img.Size);
            Assert.Equal(Color.Red.ToArgb(), img.GetPixel(2, 1).ToArgb());
        }

        [Fact]
        public void XmlHelper_MissingOrUnreadableElementGivesDefault()
        {
            XmlNode n = WriteAndRead(w => { XmlHelper.AddElement(w, "i", "x1"); XmlHelper.AddElement(w, "c", "nocolor"); });
            Assert.Equal(5, XmlHelper.LoadElementInt(n, "i", 5));
            Assert.Equal(Color.Blue, XmlHelper.LoadElementColor(n, "c", Color.Blue));
            Assert.Equal(2.5, XmlHelper.LoadElementDouble(n, "missing", 2.5));
            Assert.True(XmlHelper.LoadElementBool(n, "missing", true));
        }

        // ---- dynamic values ----

        class Chan : IChannelInfo, IChannelData, IChannel
        {
            public float Value;
            public string Id { get; set; }
            public IChannel Channel { get { return this; } }
            public bool Valid { get; set; } = true;
            public IChannelData Data { get { return this; } }
            public IChannelData CloneData() { return this; }
            public IChannelDataIterator Read(ref TimeRange r) { throw new NotSupportedException(); }
            public int Timebase { get { return 1000; } }
            public TimeRange AvailableTimeRange { get { return new TimeRange(0, 50000); } }
            public float GetValue(long t) { return t == 49000 ? Value : float.NaN; } // the latest sample only
            public string IdString { get { return Id; } }
            public string Name { get { return Id; } }
            public string Unit { get { return ""; } }
            public bool Digital { get { return false; } }
            public int ImageIndex { get { return 0; } }
            public string Comment1 { get { return ""; } }
            public string Comment2 { get { return ""; } }
            public int DataType { get { return 0; } }
        }

        class Host : IViewHost, IDataProvider
        {
            public Dictionary<string, Chan> Channels = new Dictionary<string, Chan>();
            public List<string> Removed = new List<string>();
            public ITimeSynchronizer TimeSynchronizer { get { return null; } }
            public IDataProvider DataProvider { get { return this; } }
            public ImageList GetChannelImageList() { return null; }
            public string GetChannelIdFromClipboard(IDataObject dataObject) { return null; }
            public void Style(object control) { }
            public string HelpNamespace { get { return ""; } }
            public IChannelInfo[] AddReferences(string[] ids) { return Array.ConvertAll(ids, id => (IChannelInfo)Channels[id]); }
            public void RemoveReferences(string[] ids) { Removed.AddRange(ids); }
            public bool IsDigital(string id) { return false; }
        }

        [Fact]
        public void DynValue_FollowsChannelAndFallsBackToStaticValue()
        {
            Host host = new Host();
            host.Channels["A1"] = new Chan { Id = "A1", Value = 4.5f };
            DelayProvider provider = new DelayProvider(host);
            DynValueSettings s = new DynValueSettings(1.0);
            s.ChannelId = "A1";
            DynValue v = new DynValue();

            Assert.True(v.ApplyConfiguration(s, provider, -1));
            Assert.Equal(4.5, v.CurrentValue);
            Assert.Equal("A1", v.ChannelId);

            host.Channels["A1"].Value = 6f;
            Assert.True(v.UpdateValue(-1));
            Assert.Equal(6.0, v.CurrentValue);
            Assert.False(v.UpdateValue(-1));

            s.SetStatic(2.0);
            v.ApplyConfiguration(s, provider);
            Assert.Equal(2.0, v.CurrentValue);
            Assert.Null(v.ChannelId);
            Assert.Equal(new[] { "A1" }, host.Removed.ToArray());
        }

        [Fact]
        public void DelayProvider_ReleasesBatchedRemovalsAtEnd()
        {
            Host host = new Host();
            DelayProvider provider = new DelayProvider(host);
            provider.BeginRemoveReferences();
            provider.RemoveReferences(new[] { "A1" });
            provider.BeginRemoveReferences();
            provider.RemoveReferences(new[] { "A2" });
            provider.EndRemoveReferences();
            Assert.Empty(host.Removed);
            provider.EndRemoveReferences();
            Assert.Equal(new[] { "A1", "A2" }, host.Removed.ToArray());
        }

        [Fact]
        public void DynValueSettings_XmlRoundTripInTheElementsTheViewsRead()
        {
            DynValueSettings s = new DynValueSettings(-1.5);
            s.ChannelId = "A7";
            XmlNode n = WriteAndRead(w => s.SaveToXml(w));
            Assert.Equal("A7", XmlHelper.LoadElementString(n, "ChannelID", ""));
            DynValueSettings r = new DynValueSettings(0);
            r.LoadFromXml(n);
            Assert.Equal("A7", r.ChannelId);
            Assert.Equal(-1.5, r.DefaultValue);
            Assert.False(r.IsStatic());
        }

        // ---- Profiler ----

        [Fact]
        public void Profiler_RoundTripsThroughTheRegistry()
        {
            string key = @"Software\qualelia\Tests\" + Guid.NewGuid().ToString("N");
            try
            {
                Profiler p = new Profiler(key);
                Assert.Equal(9, p.ReadProfileInt("S", "i", 9));           // nothing stored yet
                p.WriteProfileInt("S", "i", -3);
                p.WriteProfileBool("S", "b", true);
                p.WriteProfileDouble("S", "d", 0.1);
                p.WriteProfileString("", "saveDir", "/tmp/x");
                p.WriteProfileColor("S", "c", Color.FromArgb(10, 20, 30, 40));
                p.WriteProfileFont("S", "f", new Font(FontFamily.GenericSerif, 9f, FontStyle.Italic));
                p.WriteProfileSize("S", "z", new Size(30, 40));

                Profiler q = new Profiler(key);
                Assert.Equal(-3, q.ReadProfileInt("S", "i", 0));
                Assert.True(q.ReadProfileBool("S", "b", false));
                Assert.Equal(0.1, q.ReadProfileDouble("S", "d", 0));
                Assert.Equal("/tmp/x", q.ReadProfileString("", "saveDir", ""));
                Assert.Equal(Color.FromArgb(10, 20, 30, 40).ToArgb(), q.ReadProfileColor("S", "c", Color.Empty).ToArgb());
                Font f = q.ReadProfileFont("S", "f", null);
                Assert.Equal(9f, f.SizeInPoints);
                Assert.Equal(FontStyle.Italic, f.Style);
                Assert.Equal(new Size(30, 40), q.ReadProfileSize("S", "z", Size.Empty));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }
    }
}
