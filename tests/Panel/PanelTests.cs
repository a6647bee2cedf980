/*
 * Drives the PLR panel view through its plug-in, found from an attribute on the View.Plr assembly,
 * against a small in-process host. FakeHost plays every host role at once and records channel
 * writes as "id=value"; ParserHost adds channel-id parsing. Helpers wrap view objects in a PlrView
 * layout, load it and save it back to a string, so most tests compare saved XML or the state of a
 * contained view's control after a load, a click or a time step. The designer test instead shows
 * the view in a form and works through its toolbox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using Xunit;

namespace qualelia.Tests.Panel
{
    /// <summary>Small host: one channel "ch1" with a settable value, and a recorder of written values.</summary>
    class FakeHost : IViewHost3, IDataProvider, IChannelDataWriter, IHostCommand, IChannelInfo, IChannelData, IChannel
    {
        /// <summary>
        /// Each WriteChannelValue or WriteTextChannelValue call appends "id=value" here, in call
        /// order.
        /// </summary>
        public List<string> Written = new List<string>();
        public ITimeSynchronizer TimeSynchronizer => null;
        public IDataProvider DataProvider => this;
        public ImageList GetChannelImageList() => new ImageList();
        public string GetChannelIdFromClipboard(IDataObject dataObject) => null;
        public void Style(object control) { }
        public string HelpNamespace => "";
        public IChannelTree CreateChannelTree() => null;
        /// <summary>
        /// Any service request for an interface the host implements is answered with the host
        /// itself; anything else gives null.
        /// </summary>
        public object GetService(Type type) => type.IsInstanceOfType(this) ? this : null;
        /// <summary>
        /// Every id gets the same channel info, the host itself, so every reference behaves as
        /// "ch1".
        /// </summary>
        public IChannelInfo[] AddReferences(string[] ids) => ids.Select(i => (IChannelInfo)this).ToArray();
        public void RemoveReferences(string[] ids) { }
        public bool IsDigital(string id) => false;
        public void WriteChannelValue(string id, float value) => Written.Add(id + "=" + value);
        public void WriteTextChannelValue(string id, string value) => Written.Add(id + "=" + value);
        public object DoCommand(HostCommand command, object argument) => null;
        public string Id => "ch1";
        public IChannel Channel => this;
        public bool Valid { get; set; } = true;
        public IChannelData Data => this;
        public IChannelData CloneData() => this;
        /// <summary>
        /// Read gives null; GetValue below is this host's only value source.
        /// </summary>
        public IChannelDataIterator Read(ref qualelia.Client.Data.TimeRange requestedRange) => null;
        public int Timebase => 1;
        public qualelia.Client.Data.TimeRange AvailableTimeRange => new qualelia.Client.Data.TimeRange(0, 100);
        /// <summary>
        /// Tests change this field to move the channel; GetValue returns it for any timestamp.
        /// </summary>
        public float Value = 1.5f;
        public float GetValue(long timestamp) => Value;
        public string IdString => "ch1";
        public string Name => "ch1";
        public string Unit => "";
        public bool Digital => false;
        public int ImageIndex => 0;
        public string Comment1 => "";
        public string Comment2 => "";
        public int DataType => 0;
    }

    /// <summary>FakeHost that also parses channel ids, as the flatness view needs.</summary>
    class ParserHost : FakeHost, IChannelIdParser
    {
        /// <summary>
        /// Every id is treated as an analog channel with no dimension.
        /// </summary>
        public ChannelType GetChannelType(string id) => ChannelType.Analog;
        public string GetDisplayName(string id) => id;
        public int GetChannelDimension(string id) => 0;
        public System.Drawing.Image GetImage(string id) => null;
    }

    public class PanelTests
    {
        /// <summary>
        /// Reads the first ViewPluginClassAttribute of View.Plr, creates its plug-in type and hands
        /// it the host; each call makes a new plug-in.
        /// </summary>
        static IViewPlugin2 Plugin(FakeHost host)
        {
            var asm = System.Reflection.Assembly.Load("View.Plr");
            var att = (ViewPluginClassAttribute)asm.GetCustomAttributes(typeof(ViewPluginClassAttribute), false)[0];
            var plugin = (IViewPlugin2)Activator.CreateInstance(att.PluginType);
            plugin.SetHost(host);
            return plugin;
        }

        /// <summary>
        /// Wraps view objects in a minimal PlrView, version 1, with an empty Designer element.
        /// </summary>
        static IView Load(FakeHost host, string viewObjects) =>
            LoadLayout(host, "<PlrView Name=\"p\" Version=\"1\"><Designer/><ViewObjects>" + viewObjects + "</ViewObjects></PlrView>");

        /// <summary>
        /// The layout XML is wrapped in a Layout element, and the view loads from that document
        /// element.
        /// </summary>
        static IView LoadLayout(FakeHost host, string plrViewXml)
        {
            IView view = Plugin(host).CreateView("PLR view", host);
            var doc = new XmlDocument();
            doc.LoadXml("<Layout>" + plrViewXml + "</Layout>");
            view.LoadFromXml(doc.DocumentElement);
            return view;
        }

        static string Save(IView view)
        {
            var sb = new StringBuilder();
            // Disposing the writer flushes it, so ToString runs only after the using block.
            using (var w = new XmlTextWriter(new StringWriter(sb)))
                view.SaveToXml(w);
            return sb.ToString();
        }

        /// <summary>
        /// Each object is named "o" at 10, 10 with size 80, 20; the settings are inserted as raw
        /// XML.
        /// </summary>
        static string Obj(string type, string settings) =>
            "<ViewObject Type=\"" + type + "\"><Name>o</Name><Location>10, 10</Location><Size>80, 20</Size><ViewObjectSettings>" + settings + "</ViewObjectSettings></ViewObject>";

        /// <summary>
        /// A label that shows channel ch1 instead of static text.
        /// </summary>
        const string LabelOnCh1 = "<LabelViewObject><UseStaticText>False</UseStaticText><ChannelID>ch1</ChannelID></LabelViewObject>";

        [Fact]
        public void NewPanelStartsInDesignModeAndTakesALabelFromTheToolbox()
        {
            var host = new FakeHost();
            IView view = Plugin(host).CreateView("PLR view", host);
            using (var form = new Form())
            {
                view.MainControl.Dock = DockStyle.Fill;
                form.Controls.Add(view.MainControl);
                form.Show();
                // DoEvents lets the shown form handle its pending messages before the control tree
                // is searched.
                Application.DoEvents();

                // The design surface is the first control whose site is in design mode; its
                // designer host provides the toolbox.
                var root = All(form).First(c => c.Site != null && c.Site.DesignMode);
                var dh = (IDesignerHost)root.Site.GetService(typeof(IDesignerHost));
                var toolbox = (IToolboxService)dh.GetService(typeof(IToolboxService));
                // Picking the tool on the root component's designer places a Label on the panel.
                ToolboxItem label = toolbox.GetToolboxItems().Cast<ToolboxItem>().First(t => t.DisplayName == "Label");
                ((IToolboxUser)dh.GetDesigner(dh.RootComponent)).ToolPicked(label);

                string xml = Save(view);   // leaves design mode
                Assert.Contains("<ViewObject Type=\"Label\">", xml);
                view.Dispose();
            }
        }

        /// <summary>
        /// Every descendant of c, depth first, each parent before its children.
        /// </summary>
        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        [Fact]
        public void LayoutRoundTripKeepsUnknownObjectTypes()
        {
            var host = new FakeHost();
            // Save, load again, save again: the unknown NoSuchType object and its settings must
            // survive both passes.
            string first = Save(Load(host, Obj("Label", LabelOnCh1) + Obj("NoSuchType", "<Keep a=\"1\" />")));
            IView again = LoadLayout(host, first);
            string second = Save(again);

            // The unknown type still counts among the two contained views.
            Assert.Equal(2, ((IViewContainer)again).GetContainedViews(null).Count);
            Assert.Contains("<ViewObject Type=\"Label\">", second);
            Assert.Contains("<ViewObject Type=\"NoSuchType\">", second);
            Assert.Contains("<Keep a=\"1\" />", second);
        }

        [Fact]
        public void CommandButtonPulsesDigitalChannel()
        {
            var host = new FakeHost();
            // Command type 5 with a pulse channel: a click writes 1 to dig1 at once and 0 later.
            IView view = Load(host, Obj("CloseButton", "<CommandButtonViewObject><CommandType>5</CommandType><PulseDigChannelID>dig1</PulseDigChannelID></CommandButtonViewObject>"));
            var button = (Button)((IViewContainer)view).GetContainedViews(null)[0].View.MainControl;
            button.PerformClick();
            Assert.Equal(new[] { "dig1=1" }, host.Written);
            var end = DateTime.Now.AddSeconds(3);
            // Pumps messages for up to 3 s until a second write arrives, then checks both writes
            // in order.
            while (host.Written.Count < 2 && DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            Assert.Equal(new[] { "dig1=1", "dig1=0" }, host.Written);
        }

        [Fact]
        public void WithoutLicenceNoRealTimeUpdates()
        {
            var host = new FakeHost();
            IView view = Load(host, Obj("Label", LabelOnCh1));
            Control label = ((IViewContainer)view).GetContainedViews(null)[0].View.MainControl;
            string before = label.Text;
            host.Value = 2.5f;

            // Unlicensed, a time step leaves the label as loaded although the value moved from 1.5
            // to 2.5; once Licensed is set the same step updates it.
            view.AdvanceTime(50, false);
            Assert.Equal(before, label.Text);

            ((ILicensedView)view).Licensed = true;
            view.AdvanceTime(50, false);
            Assert.NotEqual(before, label.Text);
        }

        [Fact]
        public void FlatnessViewKeepsYGridFlagInSavedLayout()
        {
            // ParserHost, since this view needs channel-id parsing.
            var host = new ParserHost();
            string first = Save(Load(host, Obj("FlatnessRotorView", "")));
            Assert.Contains("<FlipYScale>", first);   // written by the view itself, not kept as raw text
            // Removes any showYGrid True and writes showYGrid False just before FlipYScale, which
            // the first save contains.
            string withFlag = first.Replace("<showYGrid>True</showYGrid>", "").Replace("<FlipYScale>", "<showYGrid>False</showYGrid><FlipYScale>");
            string second = Save(LoadLayout(host, withFlag));
            Assert.Contains("<showYGrid>False</showYGrid>", second);
        }

        [Fact]
        public void CommandButtonLayoutPageLoadsWhenHostHasNoLayouts()
        {
            var asm = System.Reflection.Assembly.Load("View.Plr");
            // Both internal types are created by reflection; CreateInstance(type, true) allows the
            // settings' non-public constructor.
            var page = (Control)Activator.CreateInstance(asm.GetType("qualelia.Client.View.Plr.ViewObjects.CommandButtonLayout"), new FakeHost());
            object settings = Activator.CreateInstance(asm.GetType("qualelia.Client.View.Plr.ViewObjects.CommandButtonSettings"), true);
            // Passes if LoadSettings returns without throwing; FakeHost answers every host command
            // with null.
            page.GetType().GetMethod("LoadSettings").Invoke(page, new[] { settings });   // threw before: empty list
            page.Dispose();
        }

        [Fact]
        public void NStateLabelKeepsChannelDroppedOverLinkedSignal()
        {
            var host = new FakeHost();
            IView view = Load(host, Obj("NStateLabel", "<NStateLabel><stateCount>1</stateCount><channelID>ch1</channelID></NStateLabel>"));
            ((IViewContainer)view).GetContainedViews(null)[0].View.AddChannel("ch2");
            Assert.Contains("<channelID>ch2</channelID>", Save(view));
        }

        [Fact]
        public void TextInputRefreshesDestinationWithoutNewTriggerSamples()
        {
            var host = new FakeHost();
            // IO mode with trigger and destination both on ch1.
            IView view = Load(host, Obj("TextInput", "<TextInputViewSettings><IoMode>True</IoMode><TriggerChannelID><ChannelID>ch1</ChannelID></TriggerChannelID><DestChannelID><ChannelID>ch1</ChannelID></DestChannelID></TextInputViewSettings>"));
            IView input = ((IViewContainer)view).GetContainedViews(null)[0].View;
            // The first step sets the text from 1.5; after Value becomes 2.5 the second step must
            // change it, although Read offers no samples.
            input.AdvanceTime(50, false);
            string before = input.MainControl.Controls.OfType<TextBox>().First().Text;
            host.Value = 2.5f;
            input.AdvanceTime(60, false);
            Assert.NotEqual(before, input.MainControl.Controls.OfType<TextBox>().First().Text);
        }
    }
}
