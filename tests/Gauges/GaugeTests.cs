using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Dundas.Gauges.WinControl;
using qualelia.Client.Data;
using qualelia.Client.View;
using Xunit;

namespace qualelia.Tests.Gauges
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    using IChannel = qualelia.Client.Data.IChannel;

    // The DigiMeter (View.Standard.dll) and the gauge panel (QPanel.Gauges.dll) as the client gets
    // them: plug-in class from the assembly attribute, a small host with channels.
    public class GaugeTests
    {
        const int Tb = 100000;   // 10 ms

        // "ramp": value = time in seconds; "reset": 0 before 1.5 s, 1 after
        class Data : IChannelData, IChannelDataIterator
        {
            public string Id;
            long x, end;
            public IChannelDataIterator Read(ref TimeRange r)
            {
                return new Data { Id = Id, x = (r.Begin + Tb - 1) / Tb * Tb, end = r.End };
            }
            public int Timebase { get { return Tb; } }
            public TimeRange AvailableTimeRange { get { return new TimeRange(0, long.MaxValue); } }
            public float GetValue(long t) { return Id == "reset" ? (t >= 15000000 ? 1f : 0f) : (float)(t * 1E-7); }
            public long CurrentX { get { return x; } }
            public float CurrentValue { get { return GetValue(x); } }
            public bool CurrentBool { get { return false; } }
            public void GotoX(long nx) { x = nx; }
            public void NextX(long nx) { x = nx; }
            public void Next() { x += Tb; }
            public void NextPoint() { x += Tb; }
            public bool IsEob() { return x >= end; }
        }

        class Channel : IChannel, IChannelInfo
        {
            public string Id { get; set; }
            IChannel IChannelInfo.Channel { get { return this; } }
            public bool Valid { get; set; } = true;
            public IChannelData Data { get { return new Data { Id = Id }; } }
            public IChannelData CloneData() { return Data; }
            public string IdString { get { return Id; } }
            public string Name { get { return Id; } }
            public string Unit { get { return "s"; } }
            public bool Digital { get { return false; } }
            public int ImageIndex { get { return 0; } }
            public int Timebase { get { return Tb; } }
            public string Comment1 { get { return ""; } }
            public string Comment2 { get { return ""; } }
            public int DataType { get { return 0; } }
        }

        class Host : IViewHost3, IDataProvider, IChannelIdParser, ITimeSynchronizer
        {
            public ITimeSynchronizer TimeSynchronizer { get { return this; } }
            public IDataProvider DataProvider { get { return this; } }
            public ImageList GetChannelImageList() { return new ImageList(); }
            public string GetChannelIdFromClipboard(IDataObject dataObject) { return null; }
            public void Style(object control) { }
            public string HelpNamespace { get { return ""; } }
            public IChannelTree CreateChannelTree() { return null; }
            public object GetService(Type type) { return type == typeof(IChannelIdParser) ? this : null; }
            public IChannelInfo[] AddReferences(string[] ids)
            {
                List<IChannelInfo> l = new List<IChannelInfo>();
                foreach (string id in ids)
                    l.Add(id == "" ? null : new Channel { Id = id });
                return l.ToArray();
            }
            public void RemoveReferences(string[] ids) { }
            public bool IsDigital(string id) { return false; }
            public ChannelType GetChannelType(string id) { return ChannelType.Rvalue; }
            public string GetDisplayName(string id) { return id; }
            public int GetChannelDimension(string id) { return 1; }
            public Image GetImage(string id) { return null; }
            public TimeRange LocalToServer(TimeRange t) { return t; }
            public long LocalToServer(long t) { return t; }
            public TimeRange ServerToLocal(TimeRange t) { return t; }
            public long ServerToLocal(long t) { return t; }
        }

        static IViewPlugin2 Plugin(Assembly assembly, Host host)
        {
            object[] attrs = assembly.GetCustomAttributes(typeof(ViewPluginClassAttribute), false);
            IViewPlugin2 plugin = (IViewPlugin2)Activator.CreateInstance(((ViewPluginClassAttribute)attrs[0]).PluginType);
            plugin.SetHost(host);
            return plugin;
        }

        static string Save(IView view)
        {
            StringWriter sw = new StringWriter();
            XmlTextWriter w = new XmlTextWriter(sw);
            w.WriteStartElement("View");
            view.SaveToXml(w);
            w.WriteEndElement();
            w.Flush();
            return sw.ToString();
        }

        static XmlNode Node(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        static double Indicator(IView view, string field)
        {
            return ((NumericIndicator)view.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).Value;
        }

        [Fact]
        public void DigiMeterShowsValueMinMaxResetsAndKeepsItsChannelInALayout()
        {
            Host host = new Host();
            IViewPlugin2 plugin = Plugin(Assembly.Load("View.Standard"), host);
            Assert.Equal("DigiMeter", plugin.GetViews()[0].Type);
            using (IView meter = plugin.CreateView("DigiMeter", host))
            {
                meter.AddChannel("ramp");
                meter.AdvanceTime(10000000, false);
                meter.AdvanceTime(12000000, false);     // reads 1.00 .. 1.19 s
                Assert.Equal(1.19, Indicator(meter, "indValue"), 4);
                Assert.Equal(1.00, Indicator(meter, "indMin"), 4);
                Assert.Equal(1.19, Indicator(meter, "indMax"), 4);

                XmlNode xml = Node(Save(meter));
                xml.SelectSingleNode("//reset/channelId").InnerText = "reset";
                using (IView copy = plugin.CreateView("DigiMeter", host))
                {
                    copy.LoadFromXml(xml);
                    List<string> channels = new List<string>();
                    copy.GetChannels(channels);
                    Assert.Equal(new[] { "ramp", "reset" }, channels.ToArray());
                    copy.AdvanceTime(10000000, false);
                    copy.AdvanceTime(14000000, false);
                    Assert.Equal(1.00, Indicator(copy, "indMin"), 4);
                    copy.AdvanceTime(16000000, false);  // rising edge of reset at 1.5 s clears min/max
                    Assert.True(double.IsNaN(Indicator(copy, "indMin")));
                    copy.AdvanceTime(18000000, false);
                    Assert.Equal(1.60, Indicator(copy, "indMin"), 4);
                }
            }
        }

        static string PanelXml()
        {
            GaugeContainer gc = new GaugeContainer();
            CircularGauge g = new CircularGauge { Name = "Dial1" };
            g.Scales.Add(new CircularScale { Name = "Scale1" });
            g.Pointers.Add(new CircularPointer { Name = "Pointer1", ScaleName = "Scale1", ValueSource = "ramp" });
            gc.CircularGauges.Add(g);
            StringWriter sw = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("View");
                w.WriteStartElement("GaugePanel");
                w.WriteStartElement("Container");
                gc.Serializer.Format = SerializationFormat.Xml;
                gc.Serializer.Content = SerializationContent.TemplateAndValues;
                gc.Serializer.Save(w);
                w.WriteEndElement();
                w.WriteElementString("Style", "0");
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return sw.ToString();
        }

        [Fact]
        public void GaugePanelFeedsItsPointersFromTheBoundChannelsAndKeepsThemInALayout()
        {
            Host host = new Host();
            IViewPlugin2 plugin = Plugin(Assembly.Load("QPanel.Gauges"), host);
            Assert.Equal("GaugePanel", plugin.GetViews()[0].Type);
            using (IView panel = plugin.CreateView("GaugePanel", host))
            {
                panel.LoadFromXml(Node(PanelXml()));
                panel.AdvanceTime(20000000, false);
                GaugeContainer gc = (GaugeContainer)panel.MainControl;
                Assert.Equal(1.99, ((InputValue)gc.Values.GetByName("ramp")).Value, 4);

                XmlNode saved = Node(Save(panel));
                List<string> channels = new List<string>();
                plugin.GetChannels(saved, channels);
                Assert.Equal(new[] { "ramp" }, channels.ToArray());
                using (IView copy = plugin.CreateView("GaugePanel", host))
                {
                    copy.LoadFromXml(saved);
                    channels.Clear();
                    copy.GetChannels(channels);
                    Assert.Equal(new[] { "ramp" }, channels.ToArray());
                }
            }
        }

        [Fact]
        public void EveryStylePresetRestylesTheGaugesInPlace()
        {
            Type styleType = Assembly.Load("QPanel.Gauges").GetType("qualelia.Views.Gauges.GaugeStyle");
            for (int index = 1; index <= 9; index++)
            {
                GaugeContainer gc = (GaugeContainer)new GaugeContainer();
                CircularGauge g = new CircularGauge { Name = "Dial1" };
                g.Location.X = 40;
                g.Scales.Add(new CircularScale { Name = "Scale1", Maximum = 10 });
                g.Pointers.Add(new CircularPointer { Name = "Pointer1", ValueSource = "ramp" });
                gc.CircularGauges.Add(g);
                Color before = g.Pointers[0].FillColor;
                Color frameBefore = g.BackFrame.BackColor;

                object style = Activator.CreateInstance(styleType, true);
                styleType.GetProperty("Index").SetValue(style, index);
                styleType.GetMethod("ApplyTo").Invoke(style, new object[] { gc });

                Assert.True(before != g.Pointers[0].FillColor || frameBefore != g.BackFrame.BackColor, "style " + index);
                Assert.Equal(40, g.Location.X);
                Assert.Equal(10, g.Scales[0].Maximum);
                Assert.Equal("ramp", g.Pointers[0].ValueSource);
            }
        }
    }
}
