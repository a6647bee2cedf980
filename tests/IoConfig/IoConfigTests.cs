/*
 * Exercises the configuration model end to end: building modules and interfaces, XML and file
 * persistence, CSV and setup-file import, export to the runtime form, numbering and removal,
 * validation, locking and licensing. Most tests start from Build. It returns a configuration with
 * one interface, an SM64 module attached to it at position 0, and an OPC server module. Both
 * modules come back through out parameters so their numbers and signals can be looked up after a
 * change or a reload. Temporary files get unique names and are deleted in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using qualelia;
using qualelia.IoConfiguration;
using Xunit;

namespace qualelia.Tests.IoConfig
{
    // the IO configuration model driven through IoConfig as the server uses it
    public class IoConfigTests
    {
        /// <summary>
        /// A validation callback that keeps every reported message so a test can count and inspect
        /// them afterwards.
        /// </summary>
        private sealed class Collector : IValidateCallback
        {
            public readonly List<ValidationMessage> Messages = new List<ValidationMessage>();
            /// <summary>
            /// Messages arrive in batches; AddRange keeps them in the order they arrive.
            /// </summary>
            public void Report(ValidationMessage[] messages) { Messages.AddRange(messages); }
        }

        // a configuration with the virtual interface, an SM64 module on it and an OPC server module
        private static global::IoConfig Build(out ModuleBase sm64, out ModuleBase opc)
        {
            global::IoConfig cfg = new global::IoConfig();
            InterfaceNode itf = cfg.AddInterface(ConnectionType.Virtual);
            sm64 = cfg.CreateModule(DeviceType.Sm64);
            sm64.Name = "Mill";
            sm64.Links[0].Analog[5].Name = "Speed";
            sm64.Links[0].Analog[5].Unit = "rpm";
            sm64.Links[0].Digital[2].Name = "Running";
            cfg.AddModule(sm64);
            opc = cfg.CreateModule(DeviceType.OPCServer);
            // The OPC module is numbered explicitly; together with the SM64 module this gives the
            // numbers 0 and 1, as AddAndRemoveModulesAndInterfaces checks.
            opc.ModuleNr = cfg.GetNextModuleNr();
            cfg.AddModule(opc);
            LinkBase link = (LinkBase)itf.Links[0];
            // Attaches the module's first link at position 0 of the interface link; the reload
            // check and the RemoveUnusedInterfaces check both depend on this attachment.
            sm64.Links[0].Apply(link, 0);
            return cfg;
        }

        [Fact]
        public void SaveAndLoadXml_GivesTheSameConfiguration()
        {
            ModuleBase sm64, opc;
            global::IoConfig cfg = Build(out sm64, out opc);
            cfg.Groups.Add(new SignalGroup("Drives"));
            // With one group present, the signal ends up in it, so the saved XML carries a group
            // reference that loading must resolve.
            cfg.AddSignalToGroups(sm64.Links[0].Analog[5]);

            global::IoConfig back = global::IoConfig.FromXmlString(cfg.ToXmlString());

            Assert.Equal(2, back.Modules.Count);
            ModuleBase m = back.GetModule(sm64.ModuleNr);
            Assert.IsType<Sm64Module>(m);
            Assert.Equal("Mill", m.Name);
            Assert.Equal("Speed", m.Links[0].Analog[5].Name);
            Assert.Equal("rpm", m.Links[0].Analog[5].Unit);
            Assert.Equal("Running", m.Links[0].Digital[2].Name);
            Assert.IsType<OpcServerModule>(back.GetModule(opc.ModuleNr));
            // the interface with the module on its link
            InterfaceNode itf = back.FindInterface(ModuleKeyFactory.Create(ConnectionType.Virtual, 0));
            Assert.NotNull(itf);
            // Assert.Same requires the loaded link object itself, not an equal copy, to be
            // registered on the interface link.
            Assert.Same(m.Links[0], ((LinkBase)itf.Links[0]).moduleLinks.Single());
            // the group refers to the loaded signal
            SignalGroup g = (SignalGroup)back.Groups[0];
            Assert.Equal("Drives", g.Name);
            Assert.Same(m.Links[0].Analog[5], g.Signals.Single());
            // Saving the loaded configuration must give the same text, so the XML output is stable
            // across a round trip.
            Assert.Equal(cfg.ToXmlString(), back.ToXmlString());
        }

        [Fact]
        public void SaveToFileAndLoadFromFile()
        {
            ModuleBase sm64, opc;
            global::IoConfig cfg = Build(out sm64, out opc);
            // A GUID in the name keeps repeated or parallel runs from sharing a file.
            string file = Path.Combine(Path.GetTempPath(), "iocfg_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                Assert.True(cfg.SaveToFile(file, true));
                global::IoConfig back = global::IoConfig.LoadFromFile(file);
                Assert.Equal("Speed", back.GetModule(sm64.ModuleNr).Links[0].Analog[5].Name);
            }
            finally
            {
                File.Delete(file);
            }
            // Once the file is gone, loading throws ConfigException rather than returning null.
            Assert.Throws<ConfigException>(() => global::IoConfig.LoadFromFile(file));
        }

        [Fact]
        public void RawEthernetInterface_KeepsAdapterAndMulticastAddressApart()
        {
            global::IoConfig cfg = new global::IoConfig();
            RawEthernetModule itf = (RawEthernetModule)cfg.AddInterface(ConnectionType.RawEthernet);
            itf.SetMulticastAddress(0, "01005E000001");
            // The adapter setting is found by the key RE0_NdisAdapter, which carries instance 0
            // after the prefix.
            cfg.Find("RE0_NdisAdapter").str = "eth1";

            string xml = cfg.ToXmlString();
            // In the XML the same setting is written as RE_NdisAdapter0, with the instance number
            // moved to the end of the element name; loading maps it back to the key.
            Assert.Contains("<RE_NdisAdapter0>eth1</RE_NdisAdapter0>", xml);
            global::IoConfig back = global::IoConfig.FromXmlString(xml);
            RawEthernetModule loaded = (RawEthernetModule)back.FindInterface(ModuleKeyFactory.Create(ConnectionType.RawEthernet, 0));
            Assert.Equal("01005E000001", loaded.GetMulticastAddress(0));
            Assert.Equal("eth1", back.Find("RE0_NdisAdapter").str);
        }

        [Fact]
        public void ImportCsv_SetsSignalTextsAndCanSwitchOffTheOthers()
        {
            ModuleBase sm64, opc;
            global::IoConfig cfg = Build(out sm64, out opc);
            // The CSV row finds its signal through IdString, so the text must match the signal's
            // own id.
            string id = sm64.Links[0].Analog[1].IdString;
            string file = Path.Combine(Path.GetTempPath(), "iocfg_" + Guid.NewGuid().ToString("N") + ".csv");
            // The file is semicolon-separated with a header naming the columns; an Active value of
            // 1 switches the signal on.
            File.WriteAllText(file, "Id;Name;Unit;Comment1;Active\n" + id + ";Pressure;bar;inlet;1\n");
            try
            {
                // Passing true switches off those signals of the affected module that the file
                // does not list.
                cfg.ImportFile(file, true);
            }
            finally
            {
                File.Delete(file);
            }
            SignalBase s = sm64.Links[0].Analog[1];
            Assert.Equal("Pressure", s.Name);
            Assert.Equal("bar", s.Unit);
            Assert.Equal("inlet", s.Comment1);
            Assert.True(s.Active);
            Assert.False(sm64.Links[0].Analog[5].Active);   // not in the file: switched off
            Assert.True(opc.Links[0].Analog[0].Active);     // other module untouched
        }

        [Fact]
        public void ImportScopeSetupFile_AddsModulesAndChannelTexts()
        {
            global::IoConfig cfg = new global::IoConfig();
            string file = Path.Combine(Path.GetTempPath(), "iocfg_" + Guid.NewGuid().ToString("N") + ".setup");
            File.WriteAllText(file, "[General]\nselleTro Version 5\nDevice_1=3\t6\tMill\t1\t1\t100\n"
                + "Channel 3:5=Speed\tmain drive\t100\t0\t100\t0\t100\t0\t0\t0\trpm\n");
            try
            {
                // Importing a setup file creates modules that were not yet in the configuration.
                cfg.ImportFile(file, false);
            }
            finally
            {
                File.Delete(file);
            }
            // Module number 3 and analog 5 come from the file; the asserts check the type, name
            // and timebase, and the channel's texts and X1 scaling value.
            ModuleBase m = cfg.GetModule(3);
            Assert.IsType<Sm64Module>(m);
            Assert.Equal("Mill", m.Name);
            Assert.Equal(1000, m.Timebase);
            ScaledSignal s = m.Links[0].Analog[5];
            Assert.Equal("Speed", s.Name);
            Assert.Equal("main drive", s.Comment1);
            Assert.Equal("rpm", s.Unit);
            Assert.Equal(100.0, s.X1);
        }

        [Fact]
        public void ImportCsv_WithoutIdColumn_Fails()
        {
            ModuleBase sm64, opc;
            global::IoConfig cfg = Build(out sm64, out opc);
            string file = Path.Combine(Path.GetTempPath(), "iocfg_" + Guid.NewGuid().ToString("N") + ".csv");
            // The header has no Id column, so rows cannot be matched to signals and the import
            // throws ConfigException.
            File.WriteAllText(file, "Name;Unit\nx;y\n");
            try
            {
                Assert.Throws<ConfigException>(() => cfg.ImportFile(file, false));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ToIoConfig_ListsEnabledModulesWithActiveSignals()
        {
            ModuleBase sm64, opc;
            global::IoConfig cfg = Build(out sm64, out opc);
            opc.Enabled = false;
            sm64.Links[0].Digital[3].Active = false;

            // ToIoConfig builds the runtime form, leaving out the disabled OPC module and the
            // inactive digital.
            CIoConfig c = cfg.ToIoConfig();

            CModule m = c.Modules.Single();
            Assert.Equal(sm64.ModuleNr, m.ModuleNr);
            // Digital[3] is missing from the 63 digitals, and Search returns null for its id.
            Assert.Equal(64, m.Analog.Length);
            Assert.Equal(63, m.Digital.Length);
            CSignal s = c.Search(sm64.Links[0].Analog[5].Id);
            Assert.Equal("Speed", s.Name);
            Assert.Null(c.Search(sm64.Links[0].Digital[3].Id));
        }

        [Fact]
        public void AddAndRemoveModulesAndInterfaces()
        {
            ModuleBase sm64, opc;
            global::IoConfig cfg = Build(out sm64, out opc);
            Assert.Equal(new[] { 0, 1 }, cfg.Modules.Select(m => m.ModuleNr).ToArray());
            // The next number here is 2, one past the numbers 0 and 1 in use.
            Assert.Equal(2, cfg.GetNextModuleNr());

            cfg.Groups.Add(new SignalGroup("All"));
            cfg.AddSignalsToGroups(sm64.Links[0].Digital);
            cfg.RemoveModule(sm64);
            Assert.Null(cfg.GetModule(0));
            // Removing module 0 frees that number and GetNextModuleNr returns it again: {0,1}
            // gives 2, and {1} gives 0.
            Assert.Equal(0, cfg.GetNextModuleNr());
            // Removing the module also takes its signals out of every group.
            Assert.Empty(((SignalGroup)cfg.Groups[0]).Signals);

            // a second interface of a kind gets the next instance number
            InterfaceNode first = cfg.Interfaces.Single();
            InterfaceNode second = cfg.AddInterface(ConnectionType.OPC);
            Assert.Equal(2, cfg.Interfaces.Count);
            // GetInterfaceCount counts per connection type, so the virtual interface is not
            // included.
            Assert.Equal(1, cfg.GetInterfaceCount(ConnectionType.OPC));
            opc.Links[0].Apply((LinkBase)second.Links[0], 0);
            // Removing an interface detaches the module links on it, which sets the OPC link's
            // interface reference to null.
            cfg.RemoveInterface(second);
            Assert.Null(opc.Links[0].link);
            Assert.Same(first, cfg.Interfaces.Single());
            // an unused interface goes with RemoveUnusedInterfaces
            Assert.True(cfg.RemoveUnusedInterfaces());
            Assert.Empty(cfg.Interfaces);
        }

        [Fact]
        public void Validate_ReportsInvalidSignals()
        {
            ModuleBase sm64, opc;
            global::IoConfig cfg = Build(out sm64, out opc);
            Collector collector = new Collector();
            ValidationReporter reporter = new ValidationReporter(collector);

            // The first run succeeds without messages, as the single message collected later
            // shows.
            Assert.True(sm64.Validate(reporter, true));
            // Setting ErrorString marks the signal invalid, and its text is passed on in the error
            // message.
            sm64.Links[0].Analog[4].ErrorString = "out of range";
            Assert.False(sm64.Validate(reporter, true));

            ValidationMessage msg = collector.Messages.Single();
            Assert.Equal(qualeliaMessageType.Error, msg.type);
            Assert.Contains("out of range", msg.message);
            Assert.True(reporter.HasErrors);
        }

        [Fact]
        public void LockedModule_HasReadOnlyProperties()
        {
            ModuleBase sm64, opc;
            global::IoConfig cfg = Build(out sm64, out opc);
            // Properties are fetched through ICustomTypeDescriptor, the way a property grid sees
            // them, and fetched again after locking.
            PropertyDescriptor name = ((ICustomTypeDescriptor)sm64).GetProperties()["Name"];
            Assert.False(name.IsReadOnly);
            name.SetValue(sm64, "Edited");
            Assert.Equal("Edited", sm64.Name);

            sm64.Locked = true;
            Assert.True(cfg.HasLockedModules());
            name = ((ICustomTypeDescriptor)sm64).GetProperties()["Name"];
            Assert.True(name.IsReadOnly);
            // The read-only descriptor refuses SetValue with InvalidOperationException and leaves
            // the name unchanged.
            Assert.Throws<InvalidOperationException>(() => name.SetValue(sm64, "Other"));
            Assert.Equal("Edited", sm64.Name);
        }

        [Fact]
        public void Licence_UnlicensedModulesAreSwitchedOff()
        {
            ModuleBase sm64, opc;
            global::IoConfig cfg = Build(out sm64, out opc);
            ModuleBase panel = cfg.CreateModule(DeviceType.QPanelInput);
            panel.ModuleNr = cfg.GetNextModuleNr();
            cfg.AddModule(panel);

            // A DongleInfo with no dongle data licenses QPanelInput but not SM64.
            DongleInfo noDongle = new DongleInfo();
            Assert.False(noDongle.IsDeviceLicensed(DeviceType.Sm64));
            Assert.True(noDongle.IsDeviceLicensed(DeviceType.QPanelInput));

            // ApplyLicense keeps the dongle and disables the modules it does not license; the SM64
            // module is also locked, while the QPanel input stays enabled.
            cfg.ApplyLicense(noDongle);
            Assert.Same(noDongle, cfg.Dongle);
            Assert.False(sm64.Enabled);
            Assert.True(sm64.Locked);
            Assert.False(opc.Enabled);
            Assert.True(panel.Enabled);
        }
    }
}
