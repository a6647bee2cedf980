/*
 * Builds camera views through the plugin and calls their private handlers and fields by
 * reflection, then checks tiles, playback, the timeline, the context menu, export, overlays,
 * printing and the defaults page. Each test makes its own FakeHost and adds cameras with a frame
 * count. NewView creates a 640×480 view, Call invokes a handler by name and Field reads a private
 * field. Both helpers look only at non-public instance members, so a handler that is renamed or
 * made public gives a null from the lookup and the test throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.View.velveNor;
using Xunit;

namespace qualelia.Tests.Camera
{
    // The camera view's jobs driven through its own handlers (toolbar, drop, context menu, pages).
    public class CameraJobTests
    {
        /// <summary>
        /// GetMethod throws AmbiguousMatchException when two private overloads share the name, so
        /// each handler called here must have a single private instance signature.
        /// </summary>
        static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }
        /// <summary>
        /// The cast throws InvalidCastException if the field holds another type than T.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// The view comes from the plugin's CreateView, so the cast fails if that call returns
        /// something other than a CamView. The size is set before any channel is added, and the
        /// names in cameras are added in order.
        /// </summary>
        static CamView NewView(FakeHost host, params string[] cameras)
        {
            CamView view = (CamView)new CamViewPlugin("PLR").CreateView("CamView", host);
            view.Size = new Size(640, 480);
            foreach (string c in cameras)
                view.AddChannel(c);
            return view;
        }

        static List<CamControl> Cams(CamView view) { return Field<List<CamControl>>(view, "cams"); }

        [Fact]
        public void DroppedCamerasBecomeTilesSideBySide()
        {
            FakeHost host = new FakeHost();
            host.AddCamera("cam1", 1);
            host.AddCamera("cam2", 1);
            CamView view = NewView(host);
            // The drag carries three names, but the host knows only two. The count of 2 checked
            // below therefore expects a name without a camera to give no tile.
            DragEventArgs e = new DragEventArgs(new DataObject(new ChannelDragObject(new[] { "cam1", "cam2", "nocam" })), 0, 5, 5, DragDropEffects.Copy, DragDropEffects.Copy);
            AATreeControl tree = Field<AATreeControl>(view, "aaTree");

            // DragEnter runs before DragDrop, the order a real drag uses.
            Call(view, "aaTree_DragEnter", tree, e);
            Call(view, "aaTree_DragDrop", tree, e);

            List<CamControl> cams = Cams(view);
            Assert.Equal(2, cams.Count);
            Assert.Equal(new List<Control> { cams[0], cams[1] }, tree.OrderedControls);
            // For integer bounds, Left > Right - 1 means Left >= Right. If the first tile ends at
            // Right = 320, the second must start at 320 or further right.
            Assert.True(cams[1].Parent.Left > cams[0].Parent.Right - 1);
        }

        [Fact]
        public void RecordedPlaybackStartsInSyncJumpsAndSteps()
        {
            FakeHost host = new FakeHost();
            host.AddCamera("cam1", 5);
            host.AddCamera("cam2", 5);
            CamView view = NewView(host, "cam1", "cam2");
            // With ForcedSelectAll set, raising SelectionChanged with a null sender selects every
            // tile before the offline button is pressed.
            Field<AATreeControl>(view, "aaTree").ForcedSelectAll = true;
            Call(view, "aaTree_SelectionChanged", null, EventArgs.Empty);
            List<CamControl> cams = Cams(view);

            Call(view, "BtnOffline_Click", null, EventArgs.Empty);
            Assert.All(cams, c => Assert.Equal(CamControl.CamState.Replay, c.State));
            Assert.All(cams, c => Assert.Equal(0, c.ReplaySpeed));

            DateTime last = cams[1].CurrentTime;
            // Five frames are read here as one second apart. A jump to last - 2.5 s is expected to
            // land on the frame at last - 3 s, and NextImage then moves to last - 2 s.
            Call(view, "SelectionJump", last.AddSeconds(-2.5));
            Assert.Equal(last.AddSeconds(-3), cams[1].CurrentTime);
            cams[1].NextImage();
            Assert.Equal(last.AddSeconds(-2), cams[1].CurrentTime);

            Call(view, "BtnLive_Click", null, EventArgs.Empty);
            Assert.All(cams, c => Assert.Equal(CamControl.CamState.Live, c.State));
        }

        [Fact]
        public void TimelineShowsTheRecordedSpan()
        {
            FakeHost host = new FakeHost();
            host.AddCamera("cam1", 4);
            CamView view = NewView(host, "cam1");
            CamControl cc = Cams(view)[0];
            LineData line = cc.VideoSegments;
            // Four frames one second apart span 3 s: the range ends at the current frame and
            // begins 3 s earlier.
            Assert.Equal(cc.CurrentTime, line.TotalRange.End);
            Assert.Equal(cc.CurrentTime.AddSeconds(-3), line.TotalRange.Begin);
        }

        [Fact]
        public void KeyFrameOptionOfTheContextMenuReachesAllCameras()
        {
            FakeHost host = new FakeHost();
            host.AddCamera("cam1", 1);
            host.AddCamera("cam2", 1);
            CamView view = NewView(host, "cam1", "cam2");
            // The handler reads only the sender's Tag, so a bare menu item tagged KEYALL is enough
            // to drive it.
            Call(view, "ContextMenuClick", new ToolStripMenuItem() { Tag = CamViewSettings.KEYALL }, EventArgs.Empty);
            Assert.All(Cams(view), c => Assert.True(c.KeyFramesOnly));
        }

        [Fact]
        public void VideoExportWritesAnAviOfTheRange()
        {
            FakeHost host = new FakeHost();
            host.AddCamera("cam1", 3);
            CamView view = NewView(host, "cam1");
            ExportForm dlg = new ExportForm(Cams(view)[0].SourceAddress, Cams(view)[0].SourceName);
            // Both ends of the range are passed as file times, from the dialog's start to now.
            Cams(view)[0].ExportToVideo(host.Root, "clip.avi", dlg.StartTime.ToFileTime(), DateTime.Now.ToFileTime());
            byte[] head = new byte[12];
            using (FileStream fs = File.OpenRead(Path.Combine(host.Root, "clip.avi")))
                fs.Read(head, 0, 12);
            // Only the RIFF header is checked: the id at bytes 0 to 3 and the form type at 8 to
            // 11. The size field at bytes 4 to 7 is skipped.
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(head, 0, 4));
            Assert.Equal("AVI ", System.Text.Encoding.ASCII.GetString(head, 8, 4));
        }

        [Fact]
        public void TextOverlayShowsTheSignalValue()
        {
            FakeHost host = new FakeHost();
            host.AddCamera("cam1", 1);
            // Samples are 1 at time 0 and 3.5 at time 100. At time 200 the later sample applies,
            // so the label is expected to read "3.5 bar".
            host.Samples["sig"] = new SortedList<long, float> { { 0, 1f }, { 100, 3.5f } };
            CamView view = NewView(host, "cam1");
            CamControl cc = Cams(view)[0];
            cc.SetOverlay("sig", new Point(40, 50));
            view.AdvanceTime(200, false);
            // Point (42, 52) lies 2 px right of and below the overlay origin (40, 50), so it is
            // expected to fall inside the overlay.
            Assert.True(cc.InsideOverlay(new Point(42, 52)));
            Assert.Contains(cc.Controls[0].Controls.Cast<Control>(), c => c.Text == "3.5 bar");
        }

        [Fact]
        public void PrintDrawsTheCameraPictures()
        {
            FakeHost host = new FakeHost();
            host.AddCamera("cam1", 1);
            CamView view = NewView(host, "cam1");
            using (Bitmap b = new Bitmap(640, 480))
            using (Graphics g = Graphics.FromImage(b))
            {
                view.Print(g, new Rectangle(0, 0, 640, 480));
                // The check compares exact ARGB values at one point, so any change in what is
                // drawn at (320, 300) fails it.
                Assert.Equal(Color.FromArgb(0, 100, 200).ToArgb(), b.GetPixel(320, 300).ToArgb());
            }
        }

        [Fact]
        public void DefaultsPageWritesTheRegistryDefaults()
        {
            CamViewSettings old = new CamViewSettings();
            try
            {
                CamViewSettings s = old.Clone();
                s.lineDocked = !old.lineDocked;
                ControlGeneral page = new ControlGeneral(s, true, false);
                page.LoadProperties();
                page.SaveProperties();
                // A new CamViewSettings is expected to read back what SaveProperties stored, so
                // the flipped flag must appear there.
                Assert.Equal(!old.lineDocked, new CamViewSettings().lineDocked);
            }
            finally
            {
                // The finally block writes the earlier defaults back, even when the assertion
                // fails.
                old.SaveToRegistry();
            }
        }
    }
}
