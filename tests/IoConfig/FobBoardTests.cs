/*
 * Saves a configuration to XML, loads it back and checks that the links between objects are
 * rebuilt, not only their values: the board's link kind, the module attached to it, and the
 * gateway's child with its parent reference.
 */
using System.Linq;
using qualelia.IoConfiguration;
using Xunit;

namespace qualelia.Tests.IoConfig
{
    // the FOB family — a FOB-F X board with a fast module on its fast link and a CAN
    // gateway holding a generic CAN module, saved to XML and loaded back
    public class FobBoardTests
    {
        [Fact]
        public void FobXBoardAndCanGateway_SurviveXml()
        {
            global::IoConfig cfg = new global::IoConfig();
            FobPciBoard board = (FobPciBoard)cfg.AddInterface(ConnectionType.FOBF_PCI);
            // After loading, IsFobXBoard and a FobFastLink on link 0 show that this setting
            // survived.
            board.ConfigureXBoard();
            ModuleBase fast = cfg.CreateModule(DeviceType.FobFast);
            fast.Links[0].Analog[3].Name = "Speed";
            cfg.AddModule(fast);
            // Attaches the fast module's first link at position 0 of the board's first link; true
            // means it was accepted.
            Assert.True(((LinkBase)board.Links[0]).TryAddModule(fast.Links[0], 0));
            CanGatewayModule gateway = (CanGatewayModule)cfg.CreateModule(DeviceType.CanDevice);
            cfg.AddModule(gateway);
            ModuleBase can = cfg.CreateModule(DeviceType.CanGen);
            can.Links[0].Analog[0].Name = "Torque";
            cfg.AddModule(can);
            // This call makes the CAN module a sub module of the gateway, as the loaded SubModules
            // list confirms.
            Assert.True(((ModuleLink3)gateway.Links[0]).CanAddSubModule(can.Links[0]));

            global::IoConfig back = global::IoConfig.FromXmlString(cfg.ToXmlString());

            // There are three modules: fast, gateway and CAN. The board is an interface and is not
            // counted.
            Assert.Equal(3, back.Modules.Count);
            FobPciBoard b = (FobPciBoard)back.FindInterface(ModuleKeyFactory.Create(ConnectionType.FOBF_PCI, 0));
            Assert.True(b.IsFobXBoard);
            Assert.IsType<FobFastLink>(b.Links[0]);
            ModuleBase f = back.GetModule(fast.ModuleNr);
            Assert.Contains(f.Links[0], ((LinkBase)b.Links[0]).moduleLinks);
            Assert.Equal("Speed", f.Links[0].Analog[3].Name);
            CanGatewayModule g = (CanGatewayModule)back.GetModule(gateway.ModuleNr);
            ModuleBase c = g.SubModules.Single();
            // Assert.Same shows that the sub module and the module found by number are one object,
            // and that its parent points back at the loaded gateway.
            Assert.Same(back.GetModule(can.ModuleNr), c);
            Assert.Same(g, ((ChildModule)c).DeviceParent);
            Assert.Equal("Torque", c.Links[0].Analog[0].Name);
        }
    }
}
