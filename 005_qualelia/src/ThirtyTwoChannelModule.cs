/*
 * Builds one primary link of 32 float analog channels and 32 named bits, with 32-bit masks
 * switched on.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;

using qualelia;
using qualelia.Utility;

[Serializable()]
public class ThirtyTwoChannelModule : ModuleWithLinks
{
	public ThirtyTwoChannelModule(IoConfig container, DeviceType type)
        : base(container, type)
	{
		this.bUse32bitMasks = true;
	}

    protected override void CreateLinks()
    {
        this.links = new SignalLink[1];

        SignalLink l0 = new SignalLink(this, String.Empty, LinkDirection.Primary);

        this.links[0] = l0;

        l0.Analog = new AnalogChannel2[32];
        l0.Digital = new NamedBitSignal[32];

        for (int i = 0; i < 32; ++i)
        {
            // Floats are 4 bytes apart starting at 16384, so channel 31 ends at 16511, just below
            // the bit word.
            l0.Analog[i] = new AnalogChannel2(l0, i, 16384 + i*4, IoDataType.Float);
            // Since i < 32, i/32 is always 0, so all 32 bits share the word at 16512 at bit i.
            l0.Digital[i] = new NamedBitSignal(l0, i, 16512 + (i/32)*4, i%32);
        }
    }
}
