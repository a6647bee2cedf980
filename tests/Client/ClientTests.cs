/*
 * Runs the client against a server process shared through the "Server" xunit collection, which
 * passes the ServerProcess in through the constructor. Start applies a configuration of one module
 * through the manager, writes a value for its first analog signal into the board input file and
 * starts acquisition. The live tests then connect a ServerConnection over TCP, build a ViewHost
 * and a MainForm, add views and poll until values arrive. CameraChannelReachesTheCameraView needs
 * no running server: it reads its channels from a converted configuration. Stop sits inside try
 * and Disconnect in finally, so a failed assertion skips Stop but still disconnects.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Dundas.Gauges.WinControl;
using qualelia.Client;
using qualelia.Client.View;
using qualelia.Tests.Server;
using Xunit;

namespace qualelia.Tests.Client
{
    using ServerConnection = qualelia.Client.ServerConnection;
    using IView = qualelia.Client.View.IView;

    /// <summary>The client connected to the running server, its views fed with the server's live values.</summary>
    [Collection("Server")]
    public class ClientTests
    {
        private readonly ServerProcess server;

        public ClientTests(ServerProcess server)
        {
            this.server = server;
        }

        // a configuration of one panel input module, its first input fed 3.5, started: the ids of its first two analog signals
        static string[] Start(ServerProcess server, IPdaServerManager4 manager)
        {
            IIoManagerXml io = (IIoManagerXml)manager;
            global::IoConfig config = new global::IoConfig();
            config.AddModule(config.CreateModule(global::DeviceType.QPanelInput));
            string xml = config.ToXmlString();
            // SetNewIOConfiguration takes the text by ref, and the call must report success before
            // the configuration is read back.
            Assert.True(io.SetNewIOConfiguration(ref xml, new Validation()));
            // The ids come from the configuration the server applied, read back from
            // GetIoConfigXml, not from the local config object.
            global::ModuleBase applied = global::IoConfig.FromXmlString(io.GetIoConfigXml()).Modules[0];
            string id = applied.Links[0].Analog[0].Id.ToString();
            // The line follows the "<signal id> = <value>" form of the board input file.
            File.WriteAllText(server.BoardFile, id + " = 3.5\n");
            Assert.True(manager.Start(new Validation()));
            // The second analog id is returned as well; the first test writes to it as an output.
            return new[] { id, applied.Links[0].Analog[1].Id.ToString() };
        }

        static PluginManager Plugins(ViewHost host)
        {
            // CodeBase is a URI, so it goes through Uri.LocalPath to get a directory path.
            return new PluginManager(Path.GetDirectoryName(new Uri(typeof(IView).Assembly.CodeBase).LocalPath), host);
        }

        static object Get(object o, string name)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            FieldInfo f = o.GetType().GetField(name, all);
            // Fields are tried before properties, public or not. If the name is neither,
            // GetProperty returns null and the call throws.
            return f != null ? f.GetValue(o) : o.GetType().GetProperty(name, all).GetValue(o);
        }

        [Fact]
        public void ViewShowsTheLiveValueOfAServerSignal()
        {
            IPdaServerManager4 manager = server.Connect("admin", "");
            try
            {
                string[] ids = Start(server, manager);
                string id = ids[0], output = ids[1];

                using (ServerConnection connection = new ServerConnection())
                {
                    connection.Connect("tcp://127.0.0.1:" + server.Port + "/PdaServer", "admin", "");
                    Assert.NotNull(connection.Find(id));
                    // The test expects licence option 40 to be off on this server.
                    Assert.False(connection.IsLicensed(40));

                    ViewHost host = new ViewHost(connection);
                    using (MainForm form = new MainForm(host, Plugins(host)))
                    {
                        form.Show();
                        IView meter = form.AddView("DigiMeter");
                        meter.AddChannel(id);
                        double shown = double.NaN;
                        // Polls up to 50 times at 100 ms, about 5 s, advancing the form each
                        // round. The shown value is read from the meter's private indValue gauge.
                        for (int i = 0; i < 50 && shown != 3.5; i++)
                        {
                            Thread.Sleep(100);
                            form.AdvanceTime();
                            shown = ((NumericIndicator)meter.GetType().GetField("indValue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(meter)).Value;
                        }
                        // The shown value is compared to three decimal places.
                        Assert.Equal(3.5, shown, 3);

                        // a value written through the host comes back from the server
                        qualelia.Client.Data.IChannelInfo written = host.AddReferences(new[] { output })[0];
                        host.WriteChannelValue(output, 7.25f);
                        // The != test on floats works because 7.25 is exact in binary (29/4), as
                        // 3.5 is. The loop waits up to about 5 s for the value to come back.
                        for (int i = 0; i < 50 && written.Data.GetValue(long.MaxValue - 1) != 7.25f; i++)
                            Thread.Sleep(100);
                        Assert.Equal(7.25f, written.Data.GetValue(long.MaxValue - 1));

                        // the open views are kept in a layout, loaded over the open view that has the focus
                        string layout = Path.GetTempFileName();
                        form.SaveLayout(layout);
                        // The meter must hold the focus before LoadLayout, because the layout
                        // loads over the focused view. Assert.Single then expects that view to be
                        // replaced rather than a second one added.
                        meter.MainControl.Focus();
                        System.Windows.Forms.Application.DoEvents();
                        Assert.True(meter.MainControl.ContainsFocus);
                        form.LoadLayout(layout);
                        File.Delete(layout);
                        Assert.Single(form.Views);
                        System.Collections.Generic.List<string> channels = new System.Collections.Generic.List<string>();
                        form.Views[0].GetChannels(channels);
                        Assert.Contains(id, channels);

                        // File > Print view prints a panel through its surface
                        form.AddView("PLR view");
                        using (System.Drawing.Bitmap page = new System.Drawing.Bitmap(200, 100))
                        {
                            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(page))
                            {
                                // The page is filled with magenta first, so a different centre
                                // pixel shows that the print drew something there.
                                g.Clear(System.Drawing.Color.Magenta);
                                form.ActivePrintable.Print(g, new System.Drawing.Rectangle(0, 0, 200, 100));
                            }
                            Assert.NotEqual(System.Drawing.Color.Magenta.ToArgb(), page.GetPixel(100, 50).ToArgb());
                        }
                    }
                }
                manager.Stop();
            }
            finally
            {
                manager.Disconnect();
            }
        }

        [Fact]
        public void CameraChannelReachesTheCameraView()
        {
            // the capture-CAM module needs licence option 37, which the server switches off without a dongle:
            // the configuration that holds it is converted as the server would with the licence
            string root = Path.Combine(Path.GetTempPath(), "client-cam-" + Guid.NewGuid().ToString("N"));
            // One 8×6 PNG frame is written under root/cam1, the camera folder the signal names
            // below.
            Directory.CreateDirectory(Path.Combine(root, "cam1"));
            using (System.Drawing.Bitmap frame = new System.Drawing.Bitmap(8, 6))
                frame.Save(Path.Combine(root, "cam1", "f0.png"), System.Drawing.Imaging.ImageFormat.Png);
            global::IoConfig config = new global::IoConfig();
            global::VideoServerConnection module = (global::VideoServerConnection)config.CreateModule(global::DeviceType.qualeliaCaptureCAM);
            config.AddModule(module);
            // The module's video server address is the temporary root folder.
            module.VideoServerAddress = root;
            global::CameraChannel signal = (global::CameraChannel)module.Links[0].Analog[0];
            signal.Camera = "cam1";
            string id = signal.Id.ToString();

            using (ServerConnection connection = new ServerConnection())
            {
                connection.ReadChannels(config.ConvertToIoConfig(true));
                ViewHost host = new ViewHost(connection);
                // The host must see the signal as a camera channel before it is added to the view.
                Assert.Equal(qualelia.Client.Data.ChannelType.Camera, host.GetChannelType(id));
                using (IView view = Plugins(host).CreateView("CamView", host))
                {
                    view.MainControl.Size = new System.Drawing.Size(640, 480);
                    view.AddChannel(id);
                    global::qualelia.View.velveNor.CamControl cam = ((System.Collections.Generic.List<global::qualelia.View.velveNor.CamControl>)Get(view, "cams"))[0];
                    Assert.Equal("cam1", cam.SourceName);
                    cam.ExportToImage(root, "shown.jpg");   // the frame the tile shows
                    using (System.Drawing.Image shown = System.Drawing.Image.FromFile(Path.Combine(root, "shown.jpg")))
                        Assert.Equal(new System.Drawing.Size(8, 6), shown.Size);
                }
            }
            Directory.Delete(root, true);
        }

        [Fact]
        public void ScopeAndFftDrawTheLiveValues()
        {
            IPdaServerManager4 manager = server.Connect("admin", "");
            try
            {
                string id = Start(server, manager)[0];
                using (ServerConnection connection = new ServerConnection())
                {
                    connection.Connect("tcp://127.0.0.1:" + server.Port + "/PdaServer", "admin", "");
                    ViewHost host = new ViewHost(connection);
                    using (MainForm form = new MainForm(host, Plugins(host)))
                    {
                        form.Show();
                        IView scope = form.AddView("ScopeView");
                        scope.AddChannel(id);
                        IView fft = form.AddView("FFTView");
                        // dropped from the channel tree as the tree sends it
                        System.Windows.Forms.DragEventArgs drop = new System.Windows.Forms.DragEventArgs(new System.Windows.Forms.DataObject(new global::qualelia.Client.View.ChannelDragObject(new[] { id })), 0, 5, 5, System.Windows.Forms.DragDropEffects.Copy, System.Windows.Forms.DragDropEffects.Copy);
                        // OnDragEnter runs before OnDragDrop, the order a real drop uses.
                        foreach (string handler in new[] { "OnDragEnter", "OnDragDrop" })
                            fft.GetType().GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(fft, new object[] { drop });
                        global::qualelia.View.FFT.ObserverData result = null;
                        ((global::qualelia.View.FFT.IObservedFFT)fft).NewResult += d => result = d;
                        // The first curve of the scope is reached through its private manager and
                        // the AxisCurveManager chain.
                        object curve = ((System.Collections.IList)Get(Get(Get(scope, "manager"), "AxisCurveManager"), "Curves"))[0];
                        // The loop runs up to 300 rounds of 50 ms, about 15 s. It stops once an
                        // FFT result exists and the curve can be drawn.
                        for (int i = 0; i < 300 && (result == null || !(bool)Get(curve, "IsDrawable")); i++)
                        {
                            if (i % 5 == 0)   // a square wave of 2 Hz between 3.5 and 0.5
                                File.WriteAllText(server.BoardFile, id + (i % 10 == 0 ? " = 0.5\n" : " = 3.5\n"));
                            Thread.Sleep(50);
                            System.Windows.Forms.Application.DoEvents();
                            form.AdvanceTime();
                        }
                        object drawn = Get(curve, "DrawBuffer");
                        // The drawn buffer must reach both levels of the wave, 3.5 and 0.5.
                        Assert.Equal(3.5f, (float)Get(drawn, "Max"), 3);
                        Assert.Equal(0.5f, (float)Get(drawn, "Min"), 3);
                        Assert.NotNull(result);
                        // The peak search starts at bin 1, so bin 0, which holds the wave's mean
                        // of 2.0, is never taken as the peak.
                        int peak = 1;
                        for (int k = 2; k < result.binValues.Length; k++)
                            if (result.binValues[k] > result.binValues[peak]) peak = k;
                        // The peak bin times delta must lie between 1.5 and 2.5 around the 2 Hz of
                        // the wave. With a delta of 0.5, for example, the peak must be at bin 3, 4
                        // or 5.
                        Assert.InRange(peak * result.delta, 1.5, 2.5);
                    }
                }
                manager.Stop();
            }
            finally
            {
                manager.Disconnect();
            }
        }
    }
}
