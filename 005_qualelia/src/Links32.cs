/*
 * A module with one primary link holding 32 Int32 analog channels and 32 digital bits. Analog
 * channel i sits at offset 16384 + 4*i, so channel 3 is at 16396 and channel 31 at 16508. Because
 * i/32 is 0 for every i below 32, all digital bits share the word at 16512, using bit i.
 * bUse32bitMasks is set for this module.
 */
using System;

[global::System.Serializable]
public class Links32 : ModuleWithLinks
{
    public Links32(IoConfig ioConfig, DeviceType type)
    :
    base(ioConfig, type)
    {
        bUse32bitMasks = true;
    }

    protected override void CreateLinks()
    {
        int i;
        links = new SignalLink[1];
        links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
        links[0].Analog = new AnalogChannel2[32];
        links[0].Digital = new NamedBitSignal[32];
        for (i = 0; i < 32; i = i + 1)
        {
            links[0].Analog[i] = new AnalogChannel2(links[0], i, 16384 + i * 4, IoDataType.Int32);
            links[0].Digital[i] = new NamedBitSignal(links[0], i, 16512 + i / 32 * 4, i % 32);
        }
    }
}
