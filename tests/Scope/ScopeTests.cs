/*
 * Runs the scope view inside a form against a host whose channel "sig" is a function of time, and
 * checks triggering, layout persistence, preferences, printing, value-axis growth and the
 * overview's trigger marker. Each view is built by Scope: a first view with "sig" is saved, the
 * XML is edited by XPath, and a second view shown in a form loads it. Time advances through Run in
 * 20 ms steps, passed as 10000 ticks per ms. Results are read from saved XML, a grid's data-bound
 * row, a printed bitmap, or whether Realtime is still set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using Xunit;

namespace qualelia.Tests.Scope
{
    // The scope view as the client gets it: plug-in class from the assembly attribute, a small
    // host with one channel "sig" whose value is a function of time (1 ms samples).
    public class ScopeTests
    {
        static IViewPlugin2 Plugin(FakeHost host)
        {
            // The host's Plugin builds the plug-in from the loaded View.selleTro assembly.
            return host.Plugin(System.Reflection.Assembly.Load("View.selleTro"));
        }

        static XmlDocument Doc(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        /// <summary>
        /// SelectSingleNode gives null for a path missing from the layout, so a misspelt path fails
        /// with a NullReferenceException.
        /// </summary>
        static void Set(XmlDocument doc, string path, string value) { doc.SelectSingleNode(path).InnerText = value; }

        /// <summary>
        /// Keeps the message loop running for ms milliseconds in 10 ms sleeps, so paint and timer
        /// messages are handled.
        /// </summary>
        static void Pump(int ms)
        {
            DateTime until = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < until) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        // A scope on "sig" shown in a form, its layout edited by the given action and loaded back.
        static IView Scope(FakeHost host, Form form, Action<XmlDocument> edit)
        {
            IViewPlugin2 plugin = Plugin(host);
            XmlDocument doc;
            // The first view only supplies a full default layout with sig in it, so every node Set
            // edits exists; it is disposed before the edit.
            using (IView first = plugin.CreateView("ScopeView", host))
            {
                first.AddChannel("sig");
                doc = Doc(FakeHost.Save(first));
            }
            edit(doc);
            // The edited layout goes into a new view that is docked and shown before LoadFromXml.
            IView view = plugin.CreateView("ScopeView", host);
            view.MainControl.Dock = DockStyle.Fill;
            form.Controls.Add(view.MainControl);
            form.Show();
            view.LoadFromXml(doc.DocumentElement);
            Application.DoEvents();
            return view;
        }

        static void Run(IView view, long fromMs, long toMs)
        {
            // Steps from fromMs to toMs inclusive, 20 ms apart: 0 to 4000 makes 201 steps, each
            // followed by DoEvents.
            for (long t = fromMs; t <= toMs; t += 20)
            {
                // One ms is 10000 ticks, so 2000 ms is passed as 20,000,000.
                view.AdvanceTime(t * 10000L, false);
                Application.DoEvents();
            }
        }

        // 0 until 2000 ms, then a 100 ms ramp up to 1: crosses 0.5 once, rising, at 2050 ms
        static float Ramp(long t)
        {
            // Back to ms, minus 2000: at t = 20,500,000 ticks, ms = 50 and the value is 50 / 100 =
            // 0.5; before 2000 ms it clamps to 0, after 2100 ms to 1.
            double ms = t / 10000.0 - 2000;
            return (float)Math.Max(0, Math.Min(1, ms / 100));
        }

        [Fact]
        public void SignalCrossingTheTriggerLevelStartsASweepAtTheCrossing()
        {
            var host = new FakeHost();
            host.Functions["sig"] = Ramp;
            using (var form = new Form { Size = new Size(800, 600) })
            using (IView view = Scope(host, form, doc =>
            {
                Set(doc, "//FixedTriggerSettings/mode", "0");       // Normal
                Set(doc, "//FixedTriggerSettings/value", "0.5");
                Set(doc, "//MarkerSettings/showBaseMarkers", "True");
                Set(doc, "//MarkerSettings/fctMarkBase1", "0.5");   // base marker on the trigger position
            }))
            {
                view.Realtime = true;
                Run(view, 0, 4000);
                // Refresh and a 400 ms pump let the form repaint and the marker grid update before
                // it is read.
                form.Refresh();
                Pump(400);

                var grid = All(view.MainControl).OfType<DataGridView>().Single();
                object item = grid.Rows[0].DataBoundItem;
                // FX1 of the first grid row is read as text in the current culture and must lie
                // within 0.05 of the trigger level 0.5.
                string fx1 = (string)System.ComponentModel.TypeDescriptor.GetProperties(item)["FX1"].GetValue(item);
                Assert.InRange(float.Parse(fx1, System.Globalization.CultureInfo.CurrentCulture), 0.45f, 0.55f);
            }
        }

        [Theory]
        [InlineData("0", 1f, false)]     // Rising: the ramp fires the single shot, which stops the scope
        [InlineData("1", 1f, true)]      // Falling: the rising ramp does not fire, the scope keeps running
        [InlineData("0", 0.5f, false)]   // a ramp that stops at the level and stays flat there fires too
        public void SingleModeStopsAfterACrossingOfItsSlope(string slope, float top, bool running)
        {
            var host = new FakeHost();
            // With top 1 the ramp passes 0.5 and reaches 1; with top 0.5 it climbs to 0.5 at 2050
            // ms and stays there.
            host.Functions["sig"] = t => Math.Min(top, Ramp(t));
            using (var form = new Form { Size = new Size(800, 600) })
            using (IView view = Scope(host, form, doc =>
            {
                Set(doc, "//FixedTriggerSettings/mode", "1");       // Single
                Set(doc, "//FixedTriggerSettings/slope", slope);
                Set(doc, "//FixedTriggerSettings/value", "0.5");
            }))
            {
                view.Realtime = true;
                Run(view, 0, 4000);
                // A fired single shot clears Realtime, so it stays set only when no crossing
                // matched the slope.
                Assert.Equal(running, view.Realtime);
            }
        }

        [Fact]
        public void DelayedTriggerIsNotSupported()
        {
            var host = new FakeHost();
            using (var form = new Form())
                Assert.Throws<NotSupportedException>(() => Scope(host, form, doc => Set(doc, "//TriggerSettings/activeType", "1")));
        }

        [Fact]
        public void LayoutRoundTripKeepsSignalsAndSettings()
        {
            var host = new FakeHost();
            host.Functions["sig"] = Ramp;
            using (var form = new Form { Size = new Size(800, 600) })
            using (IView view = Scope(host, form, doc =>
            {
                Set(doc, "//FixedTriggerSettings/value", "0.25");
                Set(doc, "//FixedTriggerSettings/slope", "3");
                Set(doc, "//MarkerSettings/showValueMarkers", "True");
                Set(doc, "//AxisValueSettings/max", "2");
            }))
            {
                // The copy loaded from this XML must list only sig and save identical text.
                string xml = FakeHost.Save(view);
                using (IView copy = Plugin(host).CreateView("ScopeView", host))
                {
                    copy.LoadFromXml(Doc(xml).DocumentElement);
                    var channels = new List<string>();
                    copy.GetChannels(channels);
                    Assert.Equal(new[] { "sig" }, channels);
                    Assert.Equal(xml, FakeHost.Save(copy));
                    XmlDocument saved = Doc(xml);
                    // The edited values appear unchanged in the saved XML.
                    Assert.Equal("0.25", saved.SelectSingleNode("//FixedTriggerSettings/value").InnerText);
                    Assert.Equal("3", saved.SelectSingleNode("//FixedTriggerSettings/slope").InnerText);
                    Assert.Equal("True", saved.SelectSingleNode("//MarkerSettings/showValueMarkers").InnerText);
                    Assert.Equal("2", saved.SelectSingleNode("//AxisValueSettings/max").InnerText);
                }
            }
        }

        [Fact]
        public void PreferencesPagesSetTheDefaultsOfNewViews()
        {
            var host = new FakeHost();
            IViewPlugin2 plugin = Plugin(host);
            // Sets the default trigger mode through the Trigger page's second combo box, saves the
            // preferences, then reads the mode a fresh view saves; each call loads and disposes
            // its own preferences object.
            Func<string, string> defaultMode = mode =>
            {
                IViewPreferences prefs = plugin.GetPreferences(host);
                prefs.LoadPreferences();
                Control trigger = prefs.Nodes[0].Nodes.Single(n => n.NodeName == "Trigger").PreferencesControl;
                All(trigger).OfType<ComboBox>().ElementAt(1).SelectedIndex = int.Parse(mode);   // trigger mode
                prefs.SavePreferences();
                prefs.Dispose();
                using (IView view = plugin.CreateView("ScopeView", host))
                    return Doc(FakeHost.Save(view)).SelectSingleNode("//FixedTriggerSettings/mode").InnerText;
            };
            try
            {
                Assert.Equal("1", defaultMode("1"));   // Single
                Assert.Equal("3", defaultMode("3"));   // AutoLevel
            }
            finally
            {
                // Preferences outlast the view, so the default Auto, 2, is restored even when an
                // assertion fails.
                defaultMode("2");                      // back to the program's default, Auto
            }
        }

        [Fact]
        public void PrintingDrawsTheCurve()
        {
            var host = new FakeHost();
            // A 3 Hz sine of amplitude 1: t / 1e7 is seconds, times 3 cycles per second.
            host.Functions["sig"] = t => (float)Math.Sin(2 * Math.PI * t / 1e7 * 3);
            using (var form = new Form { Size = new Size(800, 600) })
            using (IView view = Scope(host, form, doc => Set(doc, "//AxisValueSettings/min", "-2")))
            {
                view.Realtime = true;
                Run(view, 0, 3000);
                Color curve = Color.FromArgb(85, 85, 255);   // first curve colour
                using (var bmp = new Bitmap(1000, 800))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.Clear(Color.White);
                        ((IPrintable)view).Print(g, new Rectangle(0, 0, 1000, 800));
                    }
                    int n = 0;
                    // Counts pixels of exactly the first curve colour in x 300 to 699 and y 0 to
                    // 599; more than 100 are required.
                    for (int x = 300; x < 700; x++)           // the chart's middle: no axis labels, no grid text
                        for (int y = 0; y < 600; y++)
                            if (bmp.GetPixel(x, y).ToArgb() == curve.ToArgb()) n++;
                    Assert.True(n > 100, n + " curve pixels");
                }
            }
        }

        [Fact]
        public void AutoIncreasingValueAxisAddsTheSameMarginAboveAndBelow()
        {
            var host = new FakeHost();
            // 3 Hz, clipped to 0 .. 1: crosses 0.5 rising three times a second
            host.Functions["sig"] = t => (float)Math.Max(0, Math.Min(1, 0.5 + 2 * Math.Sin(2 * Math.PI * t / 1e7 * 3)));
            using (var form = new Form { Size = new Size(800, 600) })
            using (IView view = Scope(host, form, doc =>
            {
                Set(doc, "//FixedTriggerSettings/mode", "0");       // Normal
                Set(doc, "//FixedTriggerSettings/value", "0.5");
                Set(doc, "//AxisValueSettings/mode", "2");          // DynAutoInc
                Set(doc, "//AxisValueSettings/min", "0.2");
                Set(doc, "//AxisValueSettings/max", "0.8");
            }))
            {
                view.Realtime = true;
                Run(view, 0, 4000);
                XmlDocument saved = Doc(FakeHost.Save(view));
                var inv = System.Globalization.CultureInfo.InvariantCulture;
                double min = double.Parse(saved.SelectSingleNode("//AxisValueSettings/min").InnerText, inv);
                double max = double.Parse(saved.SelectSingleNode("//AxisValueSettings/max").InnerText, inv);
                // In DynAutoInc mode the set range 0.2 .. 0.8 grows past the signal's 0 .. 1.
                Assert.True(min < 0 && max > 1, min + " .. " + max);   // grown around the signal's 0 .. 1
                // The margins match to 6 decimals: min = -0.25 requires max = 1.25.
                Assert.Equal(-min, max - 1, 6);
            }
        }

        [Fact]
        public void PressingAndReleasingTheOverviewTriggerMarkerLeavesItInPlace()
        {
            var host = new FakeHost();
            using (var form = new Form { Size = new Size(800, 600) })
            using (IView view = Scope(host, form, doc => Set(doc, "//FixedTriggerSettings/fctBase", "0.5")))
            {
                Control overview = All(view.MainControl).Single(c => c.GetType().Name == "ScopeOverview");
                int memWidth = overview.Width - 5;                 // the overview's memory bar: x from 2, width - 5
                // For a width of 105, memWidth is 100 and trigPix = 2 + 50 = 52, the marker's
                // pixel for fctBase 0.5.
                int trigPix = 2 + (int)(0.5 * memWidth);
                // The protected mouse handlers are called by reflection with a synthetic event at
                // the marker's x and mid-height.
                Action<string, MouseButtons> mouse = (name, button) => overview.GetType()
                    .GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(overview, new object[] { new MouseEventArgs(button, 0, trigPix, overview.Height / 2, 0) });
                mouse("OnMouseMove", MouseButtons.None);           // hover the trigger marker
                mouse("OnMouseUp", MouseButtons.Left);             // press and release it without moving
                string fct = Doc(FakeHost.Save(view)).SelectSingleNode("//FixedTriggerSettings/fctBase").InnerText;
                // The range allows up to one pixel below 0.5, from the int truncation, and half a
                // pixel above; with memWidth 100 that is 0.49 to 0.505.
                Assert.InRange(double.Parse(fct, System.Globalization.CultureInfo.InvariantCulture), 0.5 - 1.0 / memWidth, 0.5 + 0.5 / memWidth);
            }
        }

        /// <summary>
        /// Every descendant of c, depth first, each parent before its children.
        /// </summary>
        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
    }
}
