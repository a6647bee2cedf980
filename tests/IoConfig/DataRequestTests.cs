/*
 * Checks how a data request module places request signals into a reflective-memory window, and how
 * a DGM source packs its digitals. Signals are offered one at a time with a timebase and the
 * window start. The byte offsets and bit masks they receive are then read back from the placed
 * signals. One test also saves a configuration holding a request and its data module to XML, loads
 * it back and saves it again.
 */
using System.Text;
using qualelia.IoConfiguration;
using Xunit;

namespace qualelia.Tests.IoConfig
{
    // X-Pact request signals placed into a data request on reflective memory
    public class DataRequestTests
    {
        [Fact]
        public void RfmDataRequest_PlacesAnalogsFromWindowStartAndPacksDigitalsFromItsEnd()
        {
            global::IoConfig cfg = new global::IoConfig();
            ModuleBase request = cfg.CreateModule(DeviceType.XPAdv);
            RfmDataRequest data = (RfmDataRequest)cfg.CreateModule(DeviceType.XPAdvRfmData);
            for (int i = 0; i < 2; i++)
            {
                ((XPAdvAnalogSignal)request.Links[0].Analog[i]).Symbol = "CPU1.RES1.A" + i;
                ((XPAdvDigitalSignal)request.Links[0].Digital[i]).Symbol = "CPU1.RES1.D" + i;
                // Analogs and digitals are offered in turn here. The asserts show that analogs
                // fill upward from the window start while digitals share one dword at its end, so
                // the order of calls does not mix the two areas.
                Assert.True(data.TryAddSignal(1, request.Links[0].Analog[i], 100000, 0x1000));
                Assert.True(data.TryAddSignal(1, request.Links[0].Digital[i], 100000, 0x1000));
            }
            data.UpdateTimebase();

            // Each analog takes 4 bytes, which puts the first two at 0x1000 and 0x1004.
            Assert.Equal(new[] { 0x1000, 0x1004 }, new[] { data.Links[0].Analog[0].offset, data.Links[0].Analog[1].offset });
            // Digitals sit in the last dword of a 256-byte window: 0x1000 + 0x100 - 4 = 0x10FC.
            // Digital 1 gets mask 2, that is bit 1.
            Assert.Equal(0x1000 + 256 - 4, data.Links[0].Digital[1].offset);
            Assert.Equal(2, data.Links[0].Digital[1].mask);
            // The placement is written back to the request's own signal as well.
            Assert.Equal(0x1004, request.Links[0].Analog[1].offset);
            // A further analog offered with a different window start, 0x1010, throws
            // ConfigException instead of returning false.
            Assert.Throws<ConfigException>(() => data.TryAddSignal(1, request.Links[0].Analog[2], 100000, 0x1010));
            StringBuilder sb = new StringBuilder();
            data.WriteSignals(sb);
            // Each written line holds the symbol, the hex offset and the bit, separated by tabs.
            Assert.Contains("CPU1.RES1.D1\t0x10FC\tbit 1", sb.ToString());
        }

        [Fact]
        public void RfmDataRequest_LoadedConfigurationSavesAgain()
        {
            global::IoConfig cfg = new global::IoConfig();
            ModuleBase request = cfg.CreateModule(DeviceType.XPAdv);
            cfg.AddModule(request);
            RfmDataRequest data = (RfmDataRequest)cfg.CreateModule(DeviceType.XPAdvRfmData);
            data.ModuleNr = cfg.GetNextModuleNr();
            ((XPAdvAnalogSignal)request.Links[0].Analog[0]).Symbol = "CPU1.RES1.A0";
            ((XPAdvDigitalSignal)request.Links[0].Digital[0]).Symbol = "CPU1.RES1.D0";
            Assert.True(data.TryAddSignal(1, request.Links[0].Analog[0], 100000, 0x1000));
            Assert.True(data.TryAddSignal(1, request.Links[0].Digital[0], 100000, 0x1000));
            data.UpdateTimebase();
            cfg.AddModule(data);

            global::IoConfig back = global::IoConfig.FromXmlString(cfg.ToXmlString());
            // A second save and load must still give both modules, so a loaded configuration holds
            // everything needed to save it again.
            Assert.Equal(2, global::IoConfig.FromXmlString(back.ToXmlString()).Modules.Count);
            ModuleBase backRequest = back.GetModule(request.ModuleNr);
            // The resource name comes from the middle part of the dotted symbol: RES1 out of
            // CPU1.RES1.A0.
            Assert.Equal("RES1", ((XPAdvAnalogSignal)backRequest.Links[0].Analog[0]).ResourceName);
            Assert.Equal("RES1", ((XPAdvDigitalSignal)backRequest.Links[0].Digital[0]).ResourceName);
        }

        [Fact]
        public void Dgm200Source_PlacesTheFirstDigitalAtBit0OfTheLastDword()
        {
            global::IoConfig cfg = new global::IoConfig();
            Dgm200Source src = (Dgm200Source)cfg.CreateModule(DeviceType.HPCiDataOnDGM);
            HPCiDigitalSignal sig = new HPCiDigitalSignal(src.Links[0], 0);
            // A window start of 0x100 and a size of 0x40 put the last dword at 0x100 + 0x40 - 4 =
            // 0x13C. The first digital takes bit 0, mask 1.
            Assert.True(src.TryProcess(0, sig, 0x100, 0x40));
            Assert.Equal(0x13C, sig.offset);
            Assert.Equal(1, sig.mask);
        }
    }
}
