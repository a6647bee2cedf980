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

        [Fact]
        public void ViewShowsTheLiveValueOfAServerSignal()
        {
            IPdaServerManager4 manager = server.Connect("admin", "");
            try
            {
                IIoManagerXml io = (IIoManagerXml)manager;
                global::IoConfig config = new global::IoConfig();
                global::ModuleBase input = config.CreateModule(global::DeviceType.QPanelInput);
                config.AddModule(input);
                string xml = config.ToXmlString();
                Assert.True(io.SetNewIOConfiguration(ref xml, new Validation()));
                global::ModuleBase applied = global::IoConfig.FromXmlString(io.GetIoConfigXml()).Modules[0];
                string id = applied.Links[0].Analog[0].Id.ToString();
                string output = applied.Links[0].Analog[1].Id.ToString();
                File.WriteAllText(server.BoardFile, id + " = 3.5\n");
                Assert.True(manager.Start(new Validation()));

                using (ServerConnection connection = new ServerConnection())
                {
                    connection.Connect("tcp://127.0.0.1:" + server.Port + "/PdaServer", "admin", "");
                    Assert.NotNull(connection.Find(id));
                    Assert.False(connection.IsLicensed(40));

                    ViewHost host = new ViewHost(connection);
                    string bin = Path.GetDirectoryName(new Uri(typeof(IView).Assembly.CodeBase).LocalPath);
                    PluginManager plugins = new PluginManager(bin, host);
                    using (MainForm form = new MainForm(host, plugins))
                    {
                        IView meter = form.AddView("DigiMeter");
                        meter.AddChannel(id);
                        double shown = double.NaN;
                        for (int i = 0; i < 50 && shown != 3.5; i++)
                        {
                            Thread.Sleep(100);
                            form.AdvanceTime();
                            shown = ((NumericIndicator)meter.GetType().GetField("indValue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(meter)).Value;
                        }
                        Assert.Equal(3.5, shown, 3);

                        // a value written through the host comes back from the server
                        qualelia.Client.Data.IChannelInfo written = host.AddReferences(new[] { output })[0];
                        host.WriteChannelValue(output, 7.25f);
                        for (int i = 0; i < 50 && written.Data.GetValue(long.MaxValue - 1) != 7.25f; i++)
                            Thread.Sleep(100);
                        Assert.Equal(7.25f, written.Data.GetValue(long.MaxValue - 1));

                        // the open views are kept in a layout
                        string layout = Path.GetTempFileName();
                        form.SaveLayout(layout);
                        form.LoadLayout(layout);
                        File.Delete(layout);
                        Assert.Single(form.Views);
                        System.Collections.Generic.List<string> channels = new System.Collections.Generic.List<string>();
                        form.Views[0].GetChannels(channels);
                        Assert.Contains(id, channels);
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
