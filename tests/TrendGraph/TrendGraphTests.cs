/*
 * Drives the GraphMan plug-in's "TrendGraph" view through a FakeHost that serves fixed sample
 * lists by channel id. Each test loads the plug-in from its assembly, creates a view and checks
 * one behaviour. These cover Y autoscale, saving and loading the XML layout (including old layout
 * versions), the preferences page, realtime scrolling and pause, printing, the properties dialog,
 * drag-and-drop and PLR length axes. Wheel zoom, the gradient editor and Y zoom are covered as
 * well. Handlers and types without a public entry are reached by reflection. Tests that change the
 * static Preferences.PlrXAxis put the original back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using qualelia.Client.View;
using qualelia.View;
using qualelia.View.GraphMan;
using Xunit;

namespace qualelia.Tests.TrendGraph
{
    public class TrendGraphTests
    {
        // The client finds the plug-in class through the assembly attribute, gives it the host and
        // creates the view by its type name.
        static IViewPlugin2 LoadPlugin(FakeHost host)
        {
            return host.Plugin(typeof(GraphManViewPlugin).Assembly);
        }

        /// <summary>
        /// Puts the values one second apart, ending one second before now. With four values, sample
        /// i sits at now minus (4 - i) seconds, so the times run from now-4s to now-1s. The keys
        /// are distinct, so SortedList.Add never meets a duplicate.
        /// </summary>
        static FakeHost HostWithAnalog(string id, params float[] values)
        {
            var host = new FakeHost();
            long now = DateTime.Now.Ticks;
            var samples = new SortedList<long, float>();
            for (int i = 0; i < values.Length; i++)
                samples.Add(now - TimeSpan.FromSeconds(values.Length - i).Ticks, values[i]);
            host.Samples[id] = samples;
            return host;
        }

        [Fact]
        public void AddedAnalogChannelScalesItsAxisToTheSamples()
        {
            // The samples span 5 to 25, a range of 20.
            var host = HostWithAnalog("A1", 5f, 12f, 25f, 7f);
            using (var view = (GraphManager)LoadPlugin(host).CreateView("TrendGraph", host))
            {
                view.AddChannel("A1");
                var channels = new List<string>();
                view.GetChannels(channels);
                Assert.Equal(new[] { "A1" }, channels);
                // Adding a channel must also register a reference for it with the host.
                Assert.Contains("A1", host.Referenced);
                YAxis axis = view.Graphs[0].yAxises[0];
                // The expected limits lie 1% of the 20 span beyond the extremes: 5 - 0.2 = 4.8 and
                // 25 + 0.2 = 25.2, compared to 3 decimals.
                Assert.Equal(4.8, axis.X, 3);
                Assert.Equal(25.2, axis.Y, 3);
            }
        }

        [Fact]
        public void LayoutIsSavedAsVersion7AndLoadedBack()
        {
            var host = HostWithAnalog("A1", 1f, 2f);
            IViewPlugin2 plugin = LoadPlugin(host);
            string xml;
            using (IView view = plugin.CreateView("TrendGraph", host))
            {
                view.AddChannel("A1");
                xml = FakeHost.Save(view);
            }
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            Assert.Equal("7", doc.SelectSingleNode("View/Recorder/@Version").Value);
            var ids = new List<string>();
            // The plug-in reads channel ids straight from the layout XML, without creating a view.
            plugin.GetChannels(doc.DocumentElement, ids);
            Assert.Equal(new[] { "A1" }, ids);

            // A second, fresh view must rebuild the same channel list from the saved element
            // alone.
            using (IView loaded = plugin.CreateView("TrendGraph", host))
            {
                loaded.LoadFromXml(doc.DocumentElement);
                var channels = new List<string>();
                loaded.GetChannels(channels);
                Assert.Equal(new[] { "A1" }, channels);
            }
        }

        [Fact]
        public void Version3LayoutWithNamedTypesAndFontStringsLoads()
        {
            var host = HostWithAnalog("A1", 1f, 2f);
            IViewPlugin2 plugin = LoadPlugin(host);
            var doc = new XmlDocument();
            using (IView view = plugin.CreateView("TrendGraph", host))
            {
                view.AddChannel("A1");
                // Starts from a current layout and rewrites only the parts whose format differed
                // in older versions.
                doc.LoadXml(FakeHost.Save(view));
            }
            // Before version 4 enums were stored by name, before version 5 fonts as FontConverter text.
            XmlNode rec = doc.SelectSingleNode("View/Recorder");
            rec.Attributes["Version"].Value = "3";
            rec["Orientation"].InnerText = "LeftToRight";
            rec.SelectSingleNode("XAxis/Axis/@Type").Value = "Time";
            rec.SelectSingleNode("Graphs/Graph/@Type").Value = "YT";
            rec.SelectSingleNode("Graphs/Graph/YAxises/Axis/@Type").Value = "Y";
            rec["GDI"]["AxisFont"].InnerText = "Arial, 9pt";
            rec["GDI"]["LegendFont"].InnerText = "Arial, 8pt";

            using (var loaded = (GraphManager)plugin.CreateView("TrendGraph", host))
            {
                // The loader must pick the old parsing from the Version attribute alone.
                loaded.LoadFromXml(doc.DocumentElement);
                var channels = new List<string>();
                loaded.GetChannels(channels);
                Assert.Equal(new[] { "A1" }, channels);
                Assert.Equal(LayoutType.LeftToRight, loaded.LayoutType);
                // The size comes from parsing the text "Arial, 9pt".
                Assert.Equal(9f, loaded.Config.AxisFont.Size);
            }
            // Layouts from before the Version attribute load as version 1.
            rec.Attributes.RemoveNamedItem("Version");
            using (var loaded = (GraphManager)plugin.CreateView("TrendGraph", host))
            {
                // With no Version attribute the enum names must still be read as in version 3.
                loaded.LoadFromXml(doc.DocumentElement);
                Assert.Equal(LayoutType.LeftToRight, loaded.LayoutType);
            }
        }

        [Fact]
        public void PreferencesPageOfTheGraphOpensWithItsLayout()
        {
            var host = new FakeHost();
            IViewPreferences prefs = LoadPlugin(host).GetPreferences(host);
            prefs.LoadPreferences();
            System.Windows.Forms.Control page = prefs.Nodes[0].PreferencesControl;
            Assert.Equal("GraphManPropertiesTab", page.GetType().Name);
            // A height over 200 shows the page was built with its content, not left empty.
            Assert.True(page.Height > 200);
            prefs.Dispose();
        }

        [Fact]
        public void RealtimeTickScrollsTheTimeAxisAndPauseHoldsIt()
        {
            var host = HostWithAnalog("A1", 1f, 2f);
            using (var view = (GraphManager)LoadPlugin(host).CreateView("TrendGraph", host))
            {
                // Gives the time axis a pixel width. With a zero pixelRange the tick-per-pixel
                // division below would throw.
                view.MainControl.Size = new System.Drawing.Size(800, 400);
                view.AddChannel("A1");
                long t = DateTime.Now.Ticks + TimeSpan.FromSeconds(2).Ticks;
                // Moving time two seconds past now in realtime mode must scroll the axis's right
                // end to that time.
                view.AdvanceTime(t, false);
                long tickPerPixel = (view.XAxis.YTicks - view.XAxis.XTicks) / view.XAxis.pixelRange;
                // The right end may trail t by at most one pixel's worth of ticks.
                Assert.InRange(view.XAxis.YTicks, t - tickPerPixel, t);

                // Turning off realtime pauses the axis, so a later time must leave the right end
                // where it is.
                view.Realtime = false;
                long end = view.XAxis.YTicks;
                view.AdvanceTime(t + TimeSpan.FromSeconds(5).Ticks, false);
                Assert.Equal(end, view.XAxis.YTicks);
            }
        }

        [Fact]
        public void PrintDrawsTheChannelCurveInItsColour()
        {
            var values = new float[30];
            // The values alternate 0, 10, 0, 10, so the curve zigzags across the middle rows of
            // the plot.
            for (int i = 0; i < values.Length; i++) values[i] = i % 2 * 10f;
            var host = HostWithAnalog("A1", values);
            using (var view = (GraphManager)LoadPlugin(host).CreateView("TrendGraph", host))
            {
                view.MainControl.Size = new System.Drawing.Size(600, 300);
                view.AddChannel("A1");
                // The curve's colour is the palette entry chosen by the channel reference's
                // ColorIndex.
                System.Drawing.Color curve = view.Config.SignalColors[view.Graphs[0].yAxises[0].channelRefs[0].ColorIndex];
                var bmp = new System.Drawing.Bitmap(600, 300);
                using (var g = System.Drawing.Graphics.FromImage(bmp))
                    ((IPrintable)view.MainControl).Print(g, new System.Drawing.Rectangle(0, 0, 600, 300));
                int hits = 0;
                // the middle of the plot, away from legend and axes
                for (int x = 150; x < 450; x++)
                    for (int y = 60; y < 200; y++)
                        if (bmp.GetPixel(x, y).ToArgb() == curve.ToArgb()) hits++;
                // More than 20 pixels of exactly that colour show the curve was drawn, not just
                // the frame.
                Assert.True(hits > 20, "curve pixels: " + hits);
            }
        }

        [Fact]
        public void PropertiesDialogOpensEveryPageAndOkAppliesTheYAxisScaleMode()
        {
            var host = HostWithAnalog("A1", 1f, 2f);
            using (var view = (GraphManager)LoadPlugin(host).CreateView("TrendGraph", host))
            {
                view.AddChannel("A1");
                YAxis axis = view.Graphs[0].yAxises[0];
                // PropertiesForm is not public, so it is found by name and created with its
                // non-public constructor.
                Type formType = typeof(GraphManager).Assembly.GetType("qualelia.View.GraphMan.PropertiesForm");
                using (var form = (System.Windows.Forms.Form)Activator.CreateInstance(formType, true))
                {
                    formType.GetMethod("LoadDatasource").Invoke(form, new object[] { view, axis });
                    var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                    var pages = new List<System.Windows.Forms.Control>();
                    var nodes = new List<IViewPreferencesNode> { (IViewPreferencesNode)formType.GetField("baseNode", flags).GetValue(form) };
                    // This walks the tree breadth-first. Children appended to nodes during the
                    // loop are reached because Count is read on every pass.
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        pages.Add(nodes[i].PreferencesControl);
                        nodes.AddRange(nodes[i].Nodes);
                    }
                    // Exactly five nodes carry a page. Nodes without a control do not count.
                    Assert.Equal(5, pages.FindAll(p => p != null).Count);   // view, X axis, graph, Y axis, printing
                    var yPage = pages.Find(p => p.GetType().Name == "YAxisPropertiesTab");
                    ((System.Windows.Forms.RadioButton)yPage.Controls.Find("rbManualscale", true)[0]).Checked = true;
                    // Calls the OK handler directly, which must apply the page's radio choice to
                    // the axis.
                    formType.GetMethod("btOk_Click", flags).Invoke(form, new object[] { null, EventArgs.Empty });
                }
                Assert.Equal(ScaleModeEnum.Manual, axis.ScaleMode);
            }
        }

        [Fact]
        public void ChannelsDraggedFromTheTreeAreAddedOnDrop()
        {
            var host = HostWithAnalog("A1", 1f, 2f);
            // A2 shares A1's sample list, so both ids resolve.
            host.Samples["A2"] = host.Samples["A1"];
            using (var view = (GraphManager)LoadPlugin(host).CreateView("TrendGraph", host))
            {
                view.MainControl.Size = new System.Drawing.Size(600, 300);
                // The drop data is keyed by the full type name of ChannelDragObject.
                var data = new System.Windows.Forms.DataObject(typeof(ChannelDragObject).FullName, new ChannelDragObject(new[] { "A1", "A2" }));
                var args = new System.Windows.Forms.DragEventArgs(data, 0, 10, 10, System.Windows.Forms.DragDropEffects.Copy, System.Windows.Forms.DragDropEffects.Copy);
                // OnDragDrop is protected, so it is invoked by reflection. The channels must be
                // added in the dragged order.
                typeof(GraphManager).GetMethod("OnDragDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(view, new object[] { args });
                var channels = new List<string>();
                view.GetChannels(channels);
                Assert.Equal(new[] { "A1", "A2" }, channels);
            }
        }

        [Fact]
        public void PlrLengthAxisRunsBeforeTheLengthChannelHasAValue()
        {
            var host = HostWithAnalog("A1", 1f, 2f);
            // The length channel holds only NaN, so no length is known yet.
            host.Samples["L"] = HostWithAnalog("L", float.NaN, float.NaN).Samples["L"];
            IViewPlugin2 plugin = host.Plugin(typeof(GraphManViewPlugin).Assembly, "PLR");
            // The static preferences are cloned before being changed, and the original is restored
            // in finally so later tests see the old values.
            PrefPlrXAxis saved = Preferences.PlrXAxis;
            Preferences.PlrXAxis = saved.Clone();
            Preferences.PlrXAxis.Mode = PlrXAxisMode.Length;
            Preferences.PlrXAxis.LengthChannelId = "L";
            try
            {
                using (var view = (GraphManager)plugin.CreateView("TrendGraph", host))
                {
                    view.MainControl.Size = new System.Drawing.Size(600, 300);
                    view.AddChannel("A1");
                    Assert.Equal(AxisType.PlrLength, view.XAxis.AxisType);
                    // The test passes if advancing time with no length value does not throw.
                    view.AdvanceTime(DateTime.Now.Ticks, false);
                }
            }
            finally
            {
                Preferences.PlrXAxis = saved;
            }
        }

        [Fact]
        public void WheelZoomAtTheMinimumLengthRangeKeepsTheRightEdge()
        {
            var host = HostWithAnalog("A1", 1f, 2f);
            host.Samples["L"] = HostWithAnalog("L", 1f, 2f).Samples["L"];
            IViewPlugin2 plugin = host.Plugin(typeof(GraphManViewPlugin).Assembly, "PLR");
            PrefPlrXAxis saved = Preferences.PlrXAxis;
            Preferences.PlrXAxis = saved.Clone();
            Preferences.PlrXAxis.Mode = PlrXAxisMode.Length;
            Preferences.PlrXAxis.LengthChannelId = "L";
            Preferences.PlrXAxis.LengthScrollMode = PlrLengthScrollMode.FixedClear;
            try
            {
                using (var view = (GraphManager)plugin.CreateView("TrendGraph", host))
                {
                    view.MainControl.Size = new System.Drawing.Size(600, 300);
                    view.AddChannel("A1");
                    // A large zoom-out step drives the length range to its minimum.
                    view.XAxis.Zoom(-100);
                    double right = view.XAxis.Y;
                    view.XAxis.Zoom(-5);
                    // A further step at the minimum must leave the right edge unchanged to 9
                    // decimals.
                    Assert.Equal(right, view.XAxis.Y, 9);
                }
            }
            finally
            {
                Preferences.PlrXAxis = saved;
            }
        }

        /// <summary>
        /// Exposes the protected mouse handlers so a whole drag can be played back. The move keeps
        /// the press's y, and the release may use another y.
        /// </summary>
        class DraggedGradient : qualelia.View.Utility.GradientEditControl
        {
            /// <summary>
            /// Plays back one drag: left press at (fromX, fromY), move to toX at the same height,
            /// then release at (toX, upY).
            /// </summary>
            public void Drag(int fromX, int fromY, int toX, int upY)
            {
                OnMouseDown(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, fromX, fromY, 0));
                OnMouseMove(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, toX, fromY, 0));
                OnMouseUp(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, toX, upY, 0));
            }
        }

        [Fact]
        public void GradientPegDraggedPastItsNeighbourAndReleasedBelowKeepsOrderAndReportsTheChange()
        {
            using (var edit = new DraggedGradient())
            {
                edit.Size = new System.Drawing.Size(212, 40);
                var blend = new System.Drawing.Drawing2D.ColorBlend(4);
                blend.Colors = new[] { System.Drawing.Color.White, System.Drawing.Color.Red, System.Drawing.Color.Blue, System.Drawing.Color.Black };
                blend.Positions = new[] { 0f, 0.3f, 0.6f, 1f };
                edit.Blend = blend;
                int changes = 0;
                edit.ValueChanged += (s, e) => changes++;
                // the peg at 0.3 sits at x 62 below the gradient; drag it to 0.8, release below the control
                edit.Drag(64, 25, 166, 60);
                Assert.Equal(1, changes);
                float[] pos = edit.Blend.Positions;
                // The moved peg now lies past 0.6, so the positions are re-sorted into increasing
                // order, with its colour carried along.
                Assert.Equal(new[] { 0f, 0.6f, 0.8f, 1f }, pos);
            }
        }

        [Fact]
        public void ZoomInOnYAxisShowsThePartAndZoomOutRestores()
        {
            var host = HostWithAnalog("A1", 0f, 100f);
            using (var view = (GraphManager)LoadPlugin(host).CreateView("TrendGraph", host))
            {
                view.AddChannel("A1");
                YAxis axis = view.Graphs[0].yAxises[0];
                // The autoscaled limits are kept so the zoom targets can be computed from them.
                double x = axis.X, range = axis.Y - axis.X;
                // Zooming to the fractions 0.25 and 0.75 must show the middle half of the old
                // range.
                axis.ZoomIn(0.25, 0.75);
                Assert.Equal(x + range / 4, axis.X, 6);
                Assert.Equal(x + range * 3 / 4, axis.Y, 6);
                // ZoomOut must restore the limits that were in place before the zoom.
                axis.ZoomOut();
                Assert.Equal(x, axis.X, 6);
            }
        }
    }
}
