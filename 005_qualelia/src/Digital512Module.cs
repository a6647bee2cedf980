/*
 * Sets up the one primary link of a 512-bit digital module: no analog channels and 512 digital
 * signals, sixteen per word.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;

using qualelia.Utility;

[Serializable()]
public class Digital512Module : DgmDigitalModuleBase
{
    public Digital512Module(IoConfig container) : base(container, DeviceType.DGM200P_Dig512)
	{
	}

    protected override void CreateLinks()
    {
        this.links = new SignalLink[1];

        SignalLink l0 = new SignalLink(this, String.Empty, LinkDirection.Primary);

        this.links[0] = l0;

        l0.Analog = new AnalogChannel2[0];
        l0.Digital = new SubSignal2[512];

        for (int i = 0; i < 512; ++i)
        {
            // Bit i sits at address 16384 + 2*(i/16), bit i%16; for example i = 37 gives 16388,
            // bit 5.
            l0.Digital[i] = new SubSignal2(l0, i, 16384 + (i/16)*2, i%16);
        }
    }
}
