/*
 * A digital module with one primary link holding 512 bit signals and no analog channels. The bits
 * are packed into 16-bit words at 16384 + (i/16)*2, using bit i%16. For example, i = 37 maps to
 * offset 16388, bit 5, and the last bit, 511, maps to 16446, bit 15.
 */
using System;

[global::System.Serializable]
public class Digital512Links : DigitalModuleBase2
{
    public Digital512Links(IoConfig ioConfig)
    :
    base(ioConfig, DeviceType.ScramNet_Dig512)
    {
    }

    protected override void CreateLinks()
    {
        int i;
        links = new SignalLink[1];
        links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
        links[0].Analog = new AnalogChannel2[0];
        links[0].Digital = new SubSignal2[512];
        for (i = 0; i < 512; i = i + 1)
        {
            links[0].Digital[i] = new SubSignal2(links[0], i, 16384 + i / 16 * 2, i % 16);
        }
    }
}
