/*
 * Checks the camera view as a host sees it: the view is created through the plugin of its own
 * assembly, then channels are added, layouts are saved and loaded, scenario rules fire from signal
 * samples, and a still is exported. Cams and Player read the private cams and scenario fields of
 * CamView by reflection, so renaming either field breaks every test that uses them. Each test
 * builds a new FakeHost with its own cameras.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.View.velveNor;
using Xunit;

namespace qualelia.Tests.Camera
{
    public class CameraTests
    {
        // as 016's ViewObjectManager.AddSpecialView("View.velveNor.dll", "CamView") does it
        static IView CreateView(FakeHost host)
        {
            IViewPlugin2 plugin = host.Plugin(typeof(CamView).Assembly, "PLR");
            // The plugin must list a "CamView" view before one is created from it.
            Assert.Contains(plugin.GetViews(), v => v.Type == "CamView");
            IView view = plugin.CreateView("CamView", host);
            // The size is set through MainControl because IView gives no size of its own.
            view.MainControl.Size = new Size(640, 480);
            return view;
        }

        static List<CamControl> Cams(IView view)
        {
            return (List<CamControl>)typeof(CamView).GetField("cams", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        }

        static ScenarioPlayer Player(IView view)
        {
            return (ScenarioPlayer)typeof(CamView).GetField("scenario", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        }

        [Fact]
        public void PluginCreatesViewAndAddChannelShowsCameraLive()
        {
            FakeHost host = new FakeHost();
            host.AddCamera("cam1", 3);
            IView view = CreateView(host);

            view.AddChannel("cam1");
            // Only cam1 is known to the host, so the channel list must hold just "cam1".
            view.AddChannel("nocam"); // not a camera channel: ignored

            List<string> channels = new List<string>();
            view.GetChannels(channels);
            Assert.Equal(new[] { "cam1" }, channels);
            CamControl cc = Cams(view)[0];
            Assert.Equal("cam1", cc.SourceName);
            Assert.Equal(CamControl.CamState.Live, cc.State);
            Assert.True(cc.VideoOk);
            view.Dispose();
        }

        [Fact]
        public void LayoutSaveAndLoadKeepsCamerasSettingsAndTiles()
        {
            FakeHost host = new FakeHost();
            host.AddCamera("cam1", 1);
            host.AddCamera("cam2", 1);
            IView view = CreateView(host);
            view.AddChannel("cam1");
            view.AddChannel("cam2");
            ScenarioSettings s = new ScenarioSettings();
            s.Layouts.Add(new Layout("grid", ControlLayout.Presets[3].Root));
            // The trigger uses a down flank and level 2 with a command that sets key frames only
            // for cam2. These non-default values must survive the save and load.
            RuleSettings rs = new RuleSettings(new TriggerSettings() { Id = "sig", Flank = Flank.Down, Level = 2 });
            rs.Layout = "grid";
            rs.Commands.Add(new CommandSettings() { CamId = "cam2", KeyFrameOnly = true });
            s.Rules.Add(rs);
            Player(view).ApplySettings(s);
            string xml = FakeHost.Save(view);

            IView view2 = CreateView(host);
            view2.LoadFromXml(FakeHost.Node(xml));

            List<string> channels = new List<string>();
            view2.GetChannels(channels);
            Assert.Equal(new[] { "cam1", "cam2" }, channels);
            // Saving the loaded view must give the same text, so every setting written is also
            // read back.
            Assert.Equal(xml, FakeHost.Save(view2));
            Assert.Contains("<Rule>", xml);
        }

        [Fact]
        public void ScenarioRuleFiresOnSignalAndActivatesItsLayout()
        {
            FakeHost host = new FakeHost();
            host.AddCamera("cam1", 1);
            host.AddCamera("cam2", 1);
            // The signal is 0 at 100, 1 at 300 and 0 at 350: a single pulse over the level.
            host.Samples["sig"] = new SortedList<long, float> { { 100, 0f }, { 300, 1f }, { 350, 0f } };
            IView view = CreateView(host);

            // a scenario: two tiles, a rule "sig rising over 0.5" showing cam1 and cam2 live
            ScenarioSettings s = new ScenarioSettings();
            s.enabled = true;
            s.Layouts.Add(new Layout("two", ControlLayout.Presets[1].Root));
            TriggerSettings ts = new TriggerSettings();
            ts.Id = "sig";
            RuleSettings rs = new RuleSettings(ts);
            rs.Layout = "two";
            rs.Commands.Add(new CommandSettings() { CamId = "cam1" });
            rs.Commands.Add(new CommandSettings() { CamId = "cam2" });
            s.Rules.Add(rs);
            ScenarioPlayer player = Player(view);
            player.ApplySettings(s);

            // At time 200 only the sample at 100, with value 0, has been seen, so the rule does
            // not fire yet.
            view.AdvanceTime(200, false); // below the level
            view.AdvanceTime(400, false); // a pulse at 300: the rule fires, the view prepares its cameras
            view.AdvanceTime(500, false);
            // The cameras may appear after AdvanceTime returns, so the test pumps window messages
            // for up to 3 s until two tiles exist.
            DateTime until = DateTime.Now.AddSeconds(3);
            while (Cams(view).Count < 2 && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }

            List<string> channels = new List<string>();
            view.GetChannels(channels);
            Assert.Equal(new[] { "cam1", "cam2" }, channels);
            // The logger is flushed before its entries are read, so entries that are still pending
            // are counted.
            player.Logger.Flush();
            // new DateTime(300) is 300 ticks, the same number as the sample key. The rule is
            // therefore expected to stamp the time of the sample that crossed the level.
            Assert.Contains(player.Logger.Entries, e => e.Message == qualelia.View.velveNor.Properties.Resources.RuleFired && e.Stamp == new DateTime(300));
            Assert.Contains(player.Logger.Entries, e => e.Message == qualelia.View.velveNor.Properties.Resources.RuleActivated);
        }

        [Fact]
        public void JpegExportWritesTheFrameShown()
        {
            FakeHost host = new FakeHost();
            host.AddCamera("cam1", 2);
            IView view = CreateView(host);
            view.AddChannel("cam1");
            string file = Path.Combine(host.Root, "still.jpg");

            Cams(view)[0].ExportToImage(host.Root, "still.jpg");

            // Image.FromFile holds the file open until the image is disposed, so the using block
            // releases it.
            using (Image img = Image.FromFile(file))
            {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, img.RawFormat.Guid);
                // The export is checked as a JPEG by its format Guid and by a size of 8×6, not by
                // the view's 640×480.
                Assert.Equal(new Size(8, 6), img.Size);
            }
        }
    }
}
