/*
 * Builds an IoConfig with a Profibus sniffer and an S7 request module, attaches address-book
 * symbols to two of the S7 module's signals, then checks three results in order: the sniffer's
 * active slave list, the channel table a ConfigWriter builds for the sniffer from the S7 module's
 * signals, and an XML round trip. After reloading, the S7 module's link to its sniffer and the
 * sniffer's slave list must come back along with the symbols.
 */
using qualelia.IoConfiguration;
using Xunit;

namespace qualelia.Tests.IoConfig
{
    // S7 request modules watched by a Profibus sniffer (DpSnifferModule)
    public class S7ModuleTests
    {
        [Fact]
        public void S7Module_TakesSymbols_AndSnifferMapsAndSavesThem()
        {
            global::IoConfig cfg = new global::IoConfig();
            // Each module takes its number from GetNextModuleNr before AddModule; after the reload
            // GetModule finds both modules by these numbers.
            DpSnifferModule sniffer = (DpSnifferModule)cfg.CreateModule(DeviceType.DpmsDevice);
            sniffer.ModuleNr = cfg.GetNextModuleNr();
            cfg.AddModule(sniffer);
            S7Module s7 = (S7Module)cfg.CreateModule(DeviceType.DpmsS7Req);
            s7.ModuleNr = cfg.GetNextModuleNr();
            s7.Name = "Press";
            s7.SlaveNr = 5;
            cfg.AddModule(s7);
            Assert.True(sniffer.CanApply(s7));

            // symbols as the S7 address book reader yields them
            S7AnalogSignal speed = (S7AnalogSignal)s7.Links[0].Analog[0];
            speed.SetS7Connector(new S7Connector("Speed", "DB10.DBD4", "REAL", "motor speed"), false, false);
            S7DigitalSignal run = (S7DigitalSignal)s7.Links[0].Digital[0];
            run.SetS7Connector(new S7Connector("Run", "DB10.DBX0.1", "BOOL", ""), false, false);
            Assert.True(speed.Active);
            Assert.Equal("Speed", speed.Name);
            Assert.Equal("REAL", speed.S7DataTypeString);
            // The sniffer reports the S7 module's SlaveNr, 5, as an active slave once a signal
            // carries a symbol.
            Assert.Equal("5", sniffer.ActiveSlaves0);

            // the sniffer's channel table: each valid signal, analogs after the 8 status bytes
            ConfigWriter writer = new ConfigWriter(sniffer.Links[0]);
            // RegisterSignals fills the writer and the sniffer's link is checked only after Open:
            // 64 analog and 64 digital slots, with Speed in the first analog one.
            s7.RegisterSignals(writer);
            writer.Open();
            Assert.Equal(64, sniffer.Links[0].Analog.Length);
            AnalogChannel ch = (AnalogChannel)sniffer.Links[0].Analog[0];
            Assert.Equal(5, ch.SlaveNr);
            Assert.Equal(8, ch.Address);
            Assert.Equal("Speed", ch.Name);
            Assert.Equal(64, sniffer.Links[0].Digital.Length);
            // The second config file holds the Speed channel as slave 5, address 8, direction
            // OUTPUT.
            Assert.Contains(";0;5;8;OUTPUT;", sniffer.CreateConfigArgs().ConfigFiles[1]);

            global::IoConfig back = global::IoConfig.FromXmlString(cfg.ToXmlString());
            S7Module s7b = (S7Module)back.GetModule(s7.ModuleNr);
            S7AnalogSignal speedB = (S7AnalogSignal)s7b.Links[0].Analog[0];
            Assert.Equal(speed.S7OperandName, speedB.S7OperandName);
            Assert.Equal("Speed", speedB.S7Symbol);
            Assert.Equal(2, back.Modules.Count);
            DpSnifferModule snifferB = (DpSnifferModule)back.GetModule(sniffer.ModuleNr);
            // Assert.Same: the reloaded S7 module points to the reloaded sniffer object itself,
            // not an equal copy.
            Assert.Same(snifferB, s7b.MasterModule);
            Assert.Equal("5", snifferB.ActiveSlaves0);
        }
    }
}
