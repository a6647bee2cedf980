/*
 * A server module with one link of 32 analog and 32 digital signals. Changing the module number
 * clamps it to 0..31 and places every signal again.
 */
using System;

[Serializable]
public class OpcServerModule : ModuleBase
{
	public OpcServerModule(IoConfig config)
		: base(config, DeviceType.OPCServer)
	{
	}

	public override int ModuleNr
	{
		set
		{
			value = Math.Max(0, Math.Min(31, value));
			base.ModuleNr = value;
			// Offsets depend on moduleNr, so they are recalculated after each change.
			UpdateSignalOffsets();
		}
	}

	//overwritten: update the offsets for this module
	public override void UpdateSignalOffsets()
	{
		links[0].region = 80;
		// Each module takes 128 bytes of analog data. Module 2 starts at 256, so its signal 5 sits
		// at 276.
		int offsetAnalog = moduleNr * 32*4; //4bytes float
        ScaledSignal[] tmpIn = links[0].Analog;
		for (int i = 0; i < tmpIn.Length; i++)
			tmpIn[i].offset = offsetAnalog + i * 4;


		// Each module takes one 4-byte word of digital data starting at 4096. Module 2 uses 4104,
		// and with 32 digitals (i/32)*4 is always 0.
		int offsetDigital = moduleNr * (32/32)*4 + 4096; //digital
        SignalBase[] tmpInD = links[0].Digital;
		for (int i = 0; i < tmpInD.Length; i++)
			tmpInD[i].offset = offsetDigital + (i/32)*4;

		// Digital signal i uses bit i % 32 of its word.
		for (int i = 0; i < tmpInD.Length; i++)
			tmpInD[i].mask = 1 << (i%32);
	}

    protected override void CreateLinks()
    {
        SignalLink tempLink = null;
        tempLink = new SignalLink(this, String.Empty, LinkDirection.Primary);
        tempLink.Analog = new ScaledSignal[32];
        tempLink.Digital = new SignalBase[32];
        for (int j = 0; j < 32; j++)
        {
            tempLink.Analog[j] = new ScaledSignal(tempLink, j);
            tempLink.Digital[j] = new SignalBase(tempLink, j);
        }
        links = new SignalLink[1];
        links[0] = tempLink;
    }
}
