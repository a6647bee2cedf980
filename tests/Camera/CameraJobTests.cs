using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.View.Utility;
using qualelia.View.velveNor;
using Xunit;

namespace qualelia.Tests.Camera
{
    public class CameraJobTests
    {
        static object Call(object o, string name, params object[] args)
        {
            MethodInfo m = o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            return m.Invoke(o, args);
        }
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static IView NewView(CamHost host)
        {
            IViewPlugin plugin = new CamViewPlugin("PLR");
            IView view = ((IViewPlugin2)plugin).CreateView("CamView", host);
            view.MainControl.Size = new Size(640, 480);
            return view;
        }

        [Fact]
        public void Scratch()
        {
            CamHost host = new CamHost();
            host.AddCamera("cam1", 5);
            host.AddCamera("cam2", 5);
            host.Signals["sig"] = new SortedList<long, float> { { 0, 3.5f } };
            IView view = NewView(host);
            Form f = new Form();
            f.Size = new Size(700, 560);
            view.MainControl.Dock = DockStyle.Fill;
            f.Controls.Add(view.MainControl);
            f.Show();
            Application.DoEvents();

            // drag and drop of two cameras
            DataObject data = new DataObject(new qualelia.Client.View.ChannelDragObject(new[] { "cam1", "cam2" }));
            AATreeControl tree = Field<AATreeControl>(view, "aaTree");
            DragEventArgs de = new DragEventArgs(data, 0, 10, 10, DragDropEffects.Copy, DragDropEffects.Copy);
            Call(view, "aaTree_DragEnter", tree, de);
            Call(view, "aaTree_DragDrop", tree, de);
            List<CamControl> cams = Field<List<CamControl>>(view, "cams");
            Console.WriteLine("cams " + cams.Count + " states " + cams[0].State + "," + cams[1].State);

            // selection
            tree.ForcedSelectAll = true;
            Call(view, "aaTree_SelectionChanged", tree, EventArgs.Empty);
            Console.WriteLine("selected " + Field<List<CamControl>>(view, "selectedCams").Count);

            // offline, speed, prev/next, jump
            Call(view, "BtnOffline_Click", null, EventArgs.Empty);
            Console.WriteLine("offline " + cams[0].State + " t=" + cams[0].CurrentTime.ToString("HH:mm:ss.fff") + " speed " + cams[0].ReplaySpeed);
            cams[0].PrevImage();
            Console.WriteLine("prev t=" + cams[0].CurrentTime.ToString("HH:mm:ss.fff"));
            cams[0].NextImage();
            Console.WriteLine("next t=" + cams[0].CurrentTime.ToString("HH:mm:ss.fff"));
            DateTime jump = DateTime.Now.AddSeconds(-4);
            Call(view, "SelectionJump", jump);
            Console.WriteLine("jump to " + jump.ToString("HH:mm:ss.fff") + " -> " + cams[0].CurrentTime.ToString("HH:mm:ss.fff") + " speed " + cams[0].ReplaySpeed);
            Call(view, "BtnLive_Click", null, EventArgs.Empty);
            Console.WriteLine("live " + cams[0].State);

            // timeline docked
            Call(view, "OnLineDockChanged", null, EventArgs.Empty);
            LineData ld = cams[0].VideoSegments;
            Console.WriteLine("segments " + ld.TotalRange.Begin.ToString("HH:mm:ss") + ".." + ld.TotalRange.End.ToString("HH:mm:ss") + " line visible " + Field<TimeLine>(view, "timeLine").Visible);

            // info and keyframes
            ToolStripMenuItem item = new ToolStripMenuItem() { Tag = CamViewSettings.KEYALL };
            Call(view, "ContextMenuClick", item, EventArgs.Empty);
            Console.WriteLine("keyframes " + cams[0].KeyFramesOnly);

            // overlay
            cams[0].SetOverlay("sig", new Point(20, 30));
            view.AdvanceTime(10, false);
            Console.WriteLine("overlay inside " + cams[0].InsideOverlay(new Point(22, 32))); using (Bitmap sc = new Bitmap(f.Width, f.Height)) { f.DrawToBitmap(sc, new Rectangle(0, 0, f.Width, f.Height)); sc.Save("/tmp/camscreen.png"); }

            // AVI
            string avi = Path.Combine(host.Root, "clip.avi");
            cams[0].ExportToVideo(host.Root, "clip.avi", DateTime.Now.AddMinutes(-1).ToFileTime(), DateTime.Now.ToFileTime());
            Console.WriteLine("avi " + new FileInfo(avi).Length);

            // export form
            ExportForm ef = new ExportForm(cams[0].SourceAddress, cams[0].SourceName);
            ef.Show();
            Application.DoEvents();
            Console.WriteLine("exportform " + ef.StartTime + " .. " + ef.StopTime);
            ef.Close();

            // print
            using (Bitmap b = new Bitmap(640, 480))
            using (Graphics g = Graphics.FromImage(b))
            {
                ((IPrintable)view).Print(g, new Rectangle(0, 0, 640, 480));
                Console.WriteLine("print pixel " + b.GetPixel(160, 240) + b.GetPixel(100, 100)); b.Save("/tmp/camprint.png");
            }

            // overlay dialog
            var fo = new qualelia.View.velveNor.Dialogs.FormOverlay(host);
            fo.Show(); Application.DoEvents(); Console.WriteLine("formoverlay " + fo.ClientSize); fo.Close();

            // properties pages
            CamViewSettings s = new CamViewSettings();
            ControlGeneral cg = new ControlGeneral(s, true, false);
            cg.LoadProperties(); cg.SaveProperties();
            ScenarioSettings ss = new ScenarioSettings();
            ss.Layouts.Add(ControlLayout.Presets[3]);
            ControlLayout cl = new ControlLayout(ss, 1.3f); cl.LoadProperties();
            ControlRules cr = new ControlRules(host, ss); cr.LoadProperties();
            GenericViewProperties props = new GenericViewProperties();
            props.AddNode("a", null, cg, null);
            Form pf = new Form(); pf.Controls.Add(cg); pf.Controls.Add(cl); pf.Controls.Add(cr); pf.Show(); Application.DoEvents(); pf.Close();
            FormLayout fl = new FormLayout(ControlLayout.Presets[3], new List<string>(), ControlLayout.Presets, 1.3f, new LayoutPaintArgs() { Font = SystemFonts.DefaultFont, ForePen = Pens.Black, SidePen = Pens.Gray, BackBrush = Brushes.White, ForeBrush = Brushes.Black }, new LayoutPaintArgs() { Font = SystemFonts.DefaultFont, ForePen = Pens.Black, SidePen = Pens.Gray, BackBrush = Brushes.White, ForeBrush = Brushes.Black });
            fl.Show(); Application.DoEvents(); Console.WriteLine("formlayout leaves " + fl.SelectedLayout.LeafCount); fl.Close();
            ScenarioLog log = new ScenarioLog();
            ControlRules logView = new ControlRules(host, ss, log.Entries);
            Form lf = new Form(); lf.Controls.Add(logView); lf.Show(); Application.DoEvents(); lf.Close();

            // save/load
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            using (var w = new System.Xml.XmlTextWriter(new StringWriter(sb))) { w.WriteStartElement("V"); view.SaveToXml(w); w.WriteEndElement(); }
            Console.WriteLine(sb.ToString());
            f.Close();
        }
    }
}
