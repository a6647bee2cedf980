using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.FFT;
using Xunit;

namespace qualelia.Tests.FFT
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    using IChannel = qualelia.Client.Data.IChannel;

    // The FFT view as the client gets it: plug-in class from the assembly attribute, a small host
    // with one sine channel, results read through the view's observer interface.
    public class ViewTests
    {
        const int Tb = 10000;          // 1 ms
        const double Freq = 125.0;     // Hz

        class SineData : IChannelData, IChannelDataIterator
        {
            long x, end;
            public IChannelDataIterator Read(ref TimeRange r)
            {
                SineData it = new SineData();
                it.x = (r.Begin + Tb - 1) / Tb * Tb;
                it.end = r.End;
                return it;
            }
            public int Timebase { get { return Tb; } }
            public TimeRange AvailableTimeRange { get { return new TimeRange(0, long.MaxValue); } }
            public float GetValue(long t) { return (float)(1.0 + 2.0 * Math.Sin(2 * Math.PI * Freq * t * 1E-7)); }
            public long CurrentX { get { return x; } }
            public float CurrentValue { get { return GetValue(x); } }
            public bool CurrentBool { get { return false; } }
            public void GotoX(long nx) { x = nx; }
            public void NextX(long nx) { x = nx; }
            public void Next() { x += Tb; }
            public void NextPoint() { x += Tb; }
            public bool IsEob() { return x >= end; }
        }

        class SineChannel : IChannel, IChannelInfo
        {
            public string Id { get { return "sine"; } }
            public IChannel Channel { get { return this; } }
            public bool Valid { get; set; } = true;
            public IChannelData Data { get; } = new SineData();
            public IChannelData CloneData() { return new SineData(); }
            public string IdString { get { return "sine"; } }
            public string Name { get { return "sine"; } }
            public string Unit { get { return "V"; } }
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
                    if (id == "sine") l.Add(new SineChannel());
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

        static IView CreateView(Host host)
        {
            object[] attrs = typeof(IObservedFFT).Assembly.GetCustomAttributes(typeof(ViewPluginClassAttribute), false);
            IViewPlugin plugin = (IViewPlugin)Activator.CreateInstance(((ViewPluginClassAttribute)attrs[0]).PluginType);
            plugin.SetHost(host);
            Assert.Equal("FFTView", plugin.GetViews()[0].Type);
            return ((IViewPlugin2)plugin).CreateView("FFTView", host);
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

        [Fact]
        public void LiveSpectrumOfASineHasItsPeakAtItsFrequencyAndSurvivesALayout()
        {
            Host host = new Host();
            using (Form form = new Form { Size = new Size(600, 400) })
            using (IView view = CreateView(host))
            {
                view.MainControl.Dock = DockStyle.Fill;
                form.Controls.Add(view.MainControl);
                form.Show();
                ObserverData result = null;
                ((IObservedFFT)view).NewResult += d => result = d;
                view.AddChannel("sine");
                view.Realtime = true;

                long t = 0;
                DateTime until = DateTime.Now.AddSeconds(20);
                while (result == null && DateTime.Now < until)
                {
                    view.AdvanceTime(t, false);
                    t += 1000000;   // 100 ms of data per step
                    Thread.Sleep(20);
                    Application.DoEvents();
                }
                Assert.NotNull(result);
                int peak = 0;
                for (int i = 1; i < result.binValues.Length; i++)
                    if (result.binValues[i] > result.binValues[peak]) peak = i;
                Assert.Equal(Freq, peak * result.delta, 0);
                form.Refresh();     // paints the spectrum (GDI+ and the gdi32 pass)

                // save in a layout and load it into a new view
                string xml = Save(view);
                using (IView copy = CreateView(host))
                {
                    copy.LoadFromXml(Node(xml));
                    List<string> channels = new List<string>();
                    copy.GetChannels(channels);
                    Assert.Contains("sine", channels);
                    Assert.Equal(xml, Save(copy));
                }
            }
        }

        [Fact]
        public void OldFormatLayoutLoads()
        {
            Host host = new Host();
            using (IView view = CreateView(host))
            {
                view.LoadFromXml(Node(
                    "<View><FFTView><Channel Id=\"sine\" /><nrBins>2048</nrBins><component>1</component>" +
                    "<acquisitionType>1</acquisitionType><overlapValue>25</overlapValue></FFTView></View>"));
                List<string> channels = new List<string>();
                view.GetChannels(channels);
                Assert.Equal(new[] { "sine" }, channels.ToArray());
                XmlNode saved = Node(Save(view));
                Assert.Equal("2", saved.SelectSingleNode("//version").InnerText);
                Assert.Equal("2048", saved.SelectSingleNode("//resData").InnerText);
                Assert.Equal("0.25", saved.SelectSingleNode("//overlap").InnerText);
            }
        }
    }
}
