/*
 * Round-trips several kinds of settings and checks what comes back: project data with an FTP
 * password through XML, a capture connection's parameters through module XML, request settings
 * through the registry, and OPC module settings. It also watches a registry key through a subclass
 * that exposes the time-zone watcher's monitor. The registry and time-zone tests write to the real
 * registry, partly under HKEY_LOCAL_MACHINE, and the OPC test reads its item list from a data file
 * named by an environment variable.
 */
using System;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using qualelia.Capture;
using qualelia.IoConfiguration;
using qualelia.Utility;
using Xunit;

namespace qualelia.Tests.IoConfig
{
    // project, FTP and capture settings' XML, registry settings, the time-zone watcher, OPC modules
    public class SettingsTests
    {
        [Fact]
        public void ProjectWithFtpSettingsSavesAndLoadsBack()
        {
            ProjectData project = new ProjectData();
            project.ProjectDb = "plant.mdb";
            project.Password = "secret";
            ProjectConfiguration cfg = new ProjectConfiguration("Line1");
            cfg.Resources.Add("Res1");
            cfg.Boards.Add(new ProjectBoard(cfg, "Board1", 3, false));
            cfg.DaqServer.FtpIpAddr = "127.0.0.1";
            cfg.DaqServer.FtpPass = "ftp-secret";
            project.Configurations.Add(cfg);

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Root");
            doc.AppendChild(root);
            root.AppendChild(project.ToXml(doc));
            // The FTP password does not appear as plain text in the saved XML, yet Load below
            // gives it back unchanged.
            Assert.DoesNotContain("ftp-secret", doc.OuterXml);

            ProjectData loaded = new ProjectData();
            loaded.Load(root);
            Assert.Equal("plant.mdb", loaded.ProjectDb);
            Assert.Equal("secret", loaded.Password);
            ProjectConfiguration c = Assert.Single(loaded.Configurations);
            Assert.Equal("Line1", c.Name);
            Assert.Equal("Res1", Assert.Single(c.Resources));
            Assert.Equal(3, Assert.Single(c.Boards).SlotNr);
            Assert.Equal("127.0.0.1", c.DaqServer.FtpIpAddr);
            Assert.Equal("ftp-secret", c.DaqServer.FtpPass);
        }

        [Fact]
        public void CaptureConnectionSavesAndLoadsItsParameters()
        {
            CaptureConnection module = new CaptureConnection(new global::IoConfig());
            module.CaptureAddress = "127.0.0.1";
            module.Parameters.FilePath = "/tmp/capture";
            module.Parameters.Quota = 5000000000L;
            module.Parameters.Mode = CaptureMode.Region;
            // 500 minutes lies outside the accepted range, so the reloaded value is 120.
            module.Parameters.FileTime = TimeSpan.FromMinutes(500);
            XmlElement el = module.CreateXmlElement(new XmlDocument(), true);

            CaptureConnection loaded = new CaptureConnection(new global::IoConfig());
            loaded.LoadXml(el, 10, true);
            Assert.Equal("127.0.0.1", loaded.CaptureAddress);
            Assert.Equal("/tmp/capture", loaded.Parameters.FilePath);
            Assert.Equal(5000000000L, loaded.Parameters.Quota);
            Assert.Equal(CaptureMode.Region, loaded.Parameters.Mode);
            Assert.Equal(120, loaded.Parameters.FileTime.TotalMinutes);   // clamped to 1..120 min
            // The reloaded connection's first link carries five analog signals.
            Assert.Equal(5, loaded.Links[0].Analog.Length);
        }

        [Fact]
        public void XPAdvRequestSettingsGoThroughTheRegistry()
        {
            CXPAdvRequestSettings settings = new CXPAdvRequestSettings();
            settings.Enable = true;
            settings.Timeout = 42;
            settings.ProjectPath = "/tmp/xpact";
            settings.MulticastAddress = System.Net.IPAddress.Loopback;
            settings.SaveToRegistry();

            CXPAdvRequestSettings loaded = new CXPAdvRequestSettings();
            loaded.LoadFromRegistry();
            // IsEqual must hold after the settings pass through the registry into a new instance.
            Assert.True(loaded.IsEqual(settings));
        }

        /// <summary>
        /// Subclass only to read the protected registryMonitor field; after StopMonitoring it reads
        /// null.
        /// </summary>
        private sealed class Watcher : TimeZoneWatcher
        {
            public RegistryMonitor Monitor { get { return registryMonitor; } }
        }

        [Fact]
        public void TimeZoneWatcherSeesTheTimeZoneKeyChange()
        {
            const string keyName = "System\\CurrentControlSet\\Control\\TimeZoneInformation";
            // CreateSubKey creates the key if missing; Bias gets a known value before the watcher
            // starts, so the later write is a change.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName))
                key.SetValue("Bias", 0);
            Watcher watcher = new Watcher();
            try
            {
                Assert.NotNull(watcher.Monitor);
                ManualResetEvent changed = new ManualResetEvent(false);
                // The handler only sets the event; the test thread waits for it up to 5000 ms and
                // fails if no change is reported.
                watcher.Monitor.RegChanged += delegate { changed.Set(); };
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName))
                    key.SetValue("Bias", -60);
                Assert.True(changed.WaitOne(5000));
            }
            finally
            {
                // In finally, so monitoring stops even when an assertion fails; StopMonitoring
                // also clears the monitor field.
                watcher.StopMonitoring();
            }
            Assert.Null(watcher.Monitor);
        }

        /// <summary>
        /// Subclass that opens a connection through the protected ConnectServer and returns it for
        /// inspection.
        /// </summary>
        private sealed class TestOpcModule : OpcModule
        {
            public TestOpcModule() : base(new global::IoConfig()) { }
            public ServerConnection Connect()
            {
                ServerConnection connection = new ServerConnection();
                ConnectServer(connection);
                return connection;
            }
        }

        [Fact]
        public void OpcModuleBrowsesConnectsAndKeepsItsSettings()
        {
            // Points the OPC item source at opc_items.txt beside the test sources; calling Data
            // runs SymbolReaderTests' static constructor first, which also sets
            // ConfigLoader.DataDirectory.
            Environment.SetEnvironmentVariable("QUALELIA_OPC_ITEMS", SymbolReaderTests.Data("opc_items.txt"));
            TestOpcModule module = new TestOpcModule();
            module.ComputerName = "localhost";
            // "localhost" is stored as the machine's own name.
            Assert.Equal(Environment.MachineName, module.ComputerName);
            Assert.Contains("Sim.Server.1", module.BrowseServerNames());
            // Browsing leaves the found server selected as OPCServerName.
            Assert.Equal("Sim.Server.1", module.OPCServerName);
            ServerConnection connection = module.Connect();
            // A null ErrorMessage together with a non-null Server marks a successful connect.
            Assert.Null(connection.ErrorMessage);
            Assert.NotNull(connection.Server);

            module.GroupName = "G1";
            module.NrAnalogSignals = 2;
            module.NrDigitalSignals = 1;
            XmlElement el = module.CreateXmlElement(new XmlDocument(), true);
            TestOpcModule loaded = new TestOpcModule();
            loaded.LoadXml(el, 10, true);
            Assert.Equal("Sim.Server.1", loaded.OPCServerName);
            Assert.Equal("G1", loaded.GroupName);
            // The signal counts are saved: the second analog slot reloads as an OpcAnalogSignal
            // and exactly one digital signal comes back.
            Assert.IsType<OpcAnalogSignal>(loaded.Links[0].Analog[1]);
            Assert.Single(loaded.Links[0].Digital);
        }
    }
}
