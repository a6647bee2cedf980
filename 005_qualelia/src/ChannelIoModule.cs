/*
 * Places a channel analog module by its index and fills its first link with 32 scaled analog and
 * 32 digital signals.
 */
using System;

[Serializable]
public class ChannelIoModule : AnalogModule
{
	public ChannelIoModule(IoConfig e, DeviceType f) : base(e, f)
	{
	}

	public override void UpdateSignalOffsets()
	{
		int num = Math.Max(0, modIndex);
		// Index 3 gives 4736 and 4108.
		AssignOffsets(19, false, num * 32 * 4 + 4352, num * 2 * 2 + 4096);
	}

	protected override void CreateLinks()
	{
		base.CreateLinks();
		links[0].Analog = new ScaledSignal[32];
		links[0].Digital = new SignalBase[32];
		for (int i = 0; i < 32; i++)
		{
			links[0].Analog[i] = new ScaledSignal(links[0], i);
			links[0].Digital[i] = new SignalBase(links[0], i);
		}
	}
}
