/*
 * Loads two view plug-ins by assembly name through a fake host and drives them with made-up
 * channels: a ramp whose value is the time in seconds, and a reset step at 1.5 s. Each test
 * creates a view from its plug-in, advances time in 10 ms steps set by the host timebase, and
 * reads results from the view's private indicators or its gauge container. Saving is checked by
 * writing a view to XML, loading it into a second view from the same plug-in and comparing the
 * bound channels. A third test applies each style preset through reflection and checks that
 * appearance changes while position, scale range and data binding stay.
 */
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
    // The DigiMeter (View.Standard.dll) and the gauge panel (QPanel.Gauges.dll) as the client gets
    // them: plug-in class from the assembly attribute, a small host with channels.
    public class GaugeTests
    {
        // "ramp": value = time in seconds; "reset": 0 before 1.5 s, 1 after
        static FakeHost RampHost()
        {
            // Times are in 100 ns ticks, so 100000 ticks gives one sample every 10 ms; the 1E-7
            // factor below turns ticks into seconds, so 12000000 ticks reads 1.2.
            FakeHost host = new FakeHost { Timebase = 100000 };   // 10 ms
            host.Functions["ramp"] = t => (float)(t * 1E-7);
            // The step switches at 15000000 ticks, which is 1.5 s; this is the rising edge the
            // meter test relies on.
            host.Functions["reset"] = t => t >= 15000000 ? 1f : 0f;
            return host;
        }

        /// <summary>
        /// Reads a private NumericIndicator field by reflection; if the field name is wrong,
        /// GetField returns null and the call throws instead of returning a value.
        /// </summary>
        static double Indicator(IView view, string field)
        {
            return ((NumericIndicator)view.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).Value;
        }

        [Fact]
        public void DigiMeterShowsValueMinMaxResetsAndKeepsItsChannelInALayout()
        {
            FakeHost host = RampHost();
            // The meter must be the first view type the plug-in lists.
            IViewPlugin2 plugin = host.Plugin(Assembly.Load("View.Standard"));
            Assert.Equal("DigiMeter", plugin.GetViews()[0].Type);
            using (IView meter = plugin.CreateView("DigiMeter", host))
            {
                meter.AddChannel("ramp");
                // The first advance only brings the clock to 1.0 s; the minimum expected below is
                // 1.00, so no ramp reading from before that point is counted.
                meter.AdvanceTime(10000000, false);
                meter.AdvanceTime(12000000, false);     // reads 1.00 .. 1.19 s
                // A precision of 4 compares to four decimals, which absorbs the float rounding of
                // the ramp.
                Assert.Equal(1.19, Indicator(meter, "indValue"), 4);
                Assert.Equal(1.00, Indicator(meter, "indMin"), 4);
                Assert.Equal(1.19, Indicator(meter, "indMax"), 4);

                // The saved layout is edited before loading so the copy starts with a reset
                // channel bound; its channel list then holds the value channel first and the reset
                // channel second.
                XmlNode xml = FakeHost.Node(FakeHost.Save(meter));
                xml.SelectSingleNode("//reset/channelId").InnerText = "reset";
                using (IView copy = plugin.CreateView("DigiMeter", host))
                {
                    copy.LoadFromXml(xml);
                    List<string> channels = new List<string>();
                    copy.GetChannels(channels);
                    Assert.Equal(new[] { "ramp", "reset" }, channels.ToArray());
                    // The range 1.0 s to 1.4 s stays below the 1.5 s edge, so the minimum still
                    // holds 1.00.
                    copy.AdvanceTime(10000000, false);
                    copy.AdvanceTime(14000000, false);
                    Assert.Equal(1.00, Indicator(copy, "indMin"), 4);
                    copy.AdvanceTime(16000000, false);  // rising edge of reset at 1.5 s clears min/max
                    // NaN marks an emptied minimum after the step that crossed 1.5 s; the next
                    // step, 1.6 s to 1.8 s, fills it again starting from 1.60.
                    Assert.True(double.IsNaN(Indicator(copy, "indMin")));
                    copy.AdvanceTime(18000000, false);
                    Assert.Equal(1.60, Indicator(copy, "indMin"), 4);
                }
            }
        }

        /// <summary>
        /// Builds a saved panel layout by hand. It holds one circular gauge whose pointer reads the
        /// "ramp" channel, written by the container's serializer into a Container element and
        /// followed by Style "0", all inside View and GaugePanel.
        /// </summary>
        static string PanelXml()
        {
            GaugeContainer gc = new GaugeContainer();
            CircularGauge g = new CircularGauge { Name = "Dial1" };
            g.Scales.Add(new CircularScale { Name = "Scale1" });
            g.Pointers.Add(new CircularPointer { Name = "Pointer1", ScaleName = "Scale1", ValueSource = "ramp" });
            gc.CircularGauges.Add(g);
            StringWriter sw = new StringWriter();
            // The declaration is left out so the string holds only the View element.
            using (XmlWriter w = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("View");
                w.WriteStartElement("GaugePanel");
                w.WriteStartElement("Container");
                // Format and content are set before Save so the output is XML carrying both the
                // gauge template and its values.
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
            FakeHost host = RampHost();
            IViewPlugin2 plugin = host.Plugin(Assembly.Load("QPanel.Gauges"));
            Assert.Equal("GaugePanel", plugin.GetViews()[0].Type);
            using (IView panel = plugin.CreateView("GaugePanel", host))
            {
                panel.LoadFromXml(FakeHost.Node(PanelXml()));
                // At 2.0 s the last 10 ms sample is 1.99 s; the panel puts it into the container's
                // input value named after the channel.
                panel.AdvanceTime(20000000, false);
                GaugeContainer gc = (GaugeContainer)panel.MainControl;
                Assert.Equal(1.99, ((InputValue)gc.Values.GetByName("ramp")).Value, 4);

                XmlNode saved = FakeHost.Node(FakeHost.Save(panel));
                List<string> channels = new List<string>();
                // The plug-in lists a layout's channels from the saved XML alone, without creating
                // a view.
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
            // The style class is reached by name; CreateInstance with nonPublic set to true also
            // finds a non-public constructor.
            Type styleType = Assembly.Load("QPanel.Gauges").GetType("qualelia.Views.Gauges.GaugeStyle");
            // Presets 1 to 9 are checked, and each gets a fresh container so that one preset's
            // colours cannot hide another's.
            for (int index = 1; index <= 9; index++)
            {
                GaugeContainer gc = (GaugeContainer)new GaugeContainer();
                CircularGauge g = new CircularGauge { Name = "Dial1" };
                // Position, scale maximum and pointer source are set to values other than the
                // defaults, so the later asserts show that the style left them alone.
                g.Location.X = 40;
                g.Scales.Add(new CircularScale { Name = "Scale1", Maximum = 10 });
                g.Pointers.Add(new CircularPointer { Name = "Pointer1", ValueSource = "ramp" });
                gc.CircularGauges.Add(g);
                Color before = g.Pointers[0].FillColor;
                Color frameBefore = g.BackFrame.BackColor;

                object style = Activator.CreateInstance(styleType, true);
                styleType.GetProperty("Index").SetValue(style, index);
                styleType.GetMethod("ApplyTo").Invoke(style, new object[] { gc });

                // A preset passes if it changes either the pointer fill or the frame background;
                // the message names the index that failed.
                Assert.True(before != g.Pointers[0].FillColor || frameBefore != g.BackFrame.BackColor, "style " + index);
                Assert.Equal(40, g.Location.X);
                Assert.Equal(10, g.Scales[0].Maximum);
                Assert.Equal("ramp", g.Pointers[0].ValueSource);
            }
        }
    }
}
