/*
 * Gives the two Sisteam analog module types their offsets from the module index and fills the
 * first link with 32 analog and 32 digital signals, ranged for Int and scaled for Real; other
 * types get neither.
 */
using System;

[Serializable]
public class SisteamIoModule : AnalogModule
{
	public SisteamIoModule(IoConfig e, DeviceType f) : base(e, f)
	{
	}

	public override void UpdateSignalOffsets()
	{
		switch (modType)
		{
		case DeviceType.Sisteam_Int:
		{
			// Index 1 gives 82+18 = 100 and a second offset of 96.
			int analogOffset = Math.Max(0, modIndex) * 82 + 0 + 18;
			AssignOffsets(55, false, analogOffset, analogOffset - 4);
			break;
		}
		case DeviceType.Sisteam_Real:
		{
			// Index 1 gives 146+5248+18 = 5412 and 5408.
			int analogOffset = Math.Max(0, modIndex) * 146 + 5248 + 0 + 18;
			AssignOffsets(55, false, analogOffset, analogOffset - 4);
			break;
		}
		}
	}

	protected override void CreateLinks()
	{
		base.CreateLinks();
		int i;
		switch (modType)
		{
		case DeviceType.Sisteam_Int:
			links[0].Analog = new RangedSignal[32];
			links[0].Digital = new SignalBase[32];
			for (i = 0; i < 32; i++)
			{
				links[0].Analog[i] = new RangedSignal(links[0], i);
				links[0].Digital[i] = new SignalBase(links[0], i);
			}
			return;
		case DeviceType.Sisteam_Real:
			links[0].Analog = new ScaledSignal[32];
			links[0].Digital = new SignalBase[32];
			for (i = 0; i < 32; i++)
			{
				links[0].Analog[i] = new ScaledSignal(links[0], i);
				links[0].Digital[i] = new SignalBase(links[0], i);
			}
			return;
		default:
			return;
		}
	}
}
