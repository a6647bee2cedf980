/*
 * Adds byte-swap handling to an analog module for three Int and three Real device types. Each type
 * gets its own offsets, derived from the module index, and 32 analog plus 32 digital signals in
 * the first link. Real types snap the signal count to 8, 16 or 32. The swap settings are shown
 * locked according to bLocked.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

[Serializable]
public class SwapIoModule : AnalogModule
{
	public SwapIoModule(IoConfig e, DeviceType f) : base(e, f)
	{
	}

	public override int NrSignals
	{
		set
		{
			// Only the three Real types accept a new count; for any other type the assignment is
			// dropped and the stored count is left unchanged.
			DeviceType deviceType = modType;
			if (deviceType != DeviceType.Vip_Real)
			{
				DeviceType deviceType2 = modType;
				if (deviceType2 != DeviceType.S7TcpReal)
				{
					DeviceType deviceType3 = modType;
					if (deviceType3 != DeviceType.TDCTcpReal)
					{
						return;
					}
				}
			}
			int num = value;
			if (num != 8)
			{
				if (num != 16)
				{
					if (num != 32)
					{
						// Counts other than 8, 16 or 32 round up to the next size and are capped
						// at 32: 20 becomes 32, 12 becomes 16, and 5, 0 or negatives become 8.
						if (value > 16)
						{
							value = 32;
						}
						else if (value > 8)
						{
							value = 16;
						}
						else
						{
							value = 8;
						}
					}
				}
			}
			base.NrSignals = value;
		}
	}

	public override void UpdateSignalOffsets()
	{
		switch (modType)
		{
		case DeviceType.Vip_Int:
		{
			// Negative indexes clamp to zero; index 2 gives 2*74+6 = 154 and 154+64 = 218.
			int analogOffset = Math.Max(0, modIndex) * 74 + 0 + 6;
			AssignOffsets(9, false, analogOffset, analogOffset + 64);
			return;
		}
		case DeviceType.Vip_Real:
		{
			// Real blocks start after 4736 with a stride of 138: index 2 gives 5022, and the
			// second offset is 5018.
			int analogOffset = Math.Max(0, modIndex) * 138 + 4736 + 0 + 10;
			AssignOffsets(9, false, analogOffset, analogOffset - 4);
			return;
		}
		case DeviceType.S7TcpInt:
		{
			int analogOffset = Math.Max(0, modIndex) * 74 + 0 + 6;
			AssignOffsets(117, false, analogOffset, analogOffset + 64);
			return;
		}
		case DeviceType.S7TcpReal:
		{
			int analogOffset = Math.Max(0, modIndex) * 138 + 4736 + 0 + 10;
			AssignOffsets(117, false, analogOffset, analogOffset - 4);
			return;
		}
		case DeviceType.TDCTcpInt:
		{
			int analogOffset = Math.Max(0, modIndex) * 74 + 0 + 6;
			AssignOffsets(129, false, analogOffset, analogOffset + 64);
			return;
		}
		case DeviceType.TDCTcpReal:
		{
			int analogOffset = Math.Max(0, modIndex) * 138 + 4736 + 0 + 10;
			AssignOffsets(129, false, analogOffset, analogOffset - 4);
			return;
		}
		default:
			return;
		}
	}

	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		PropertyDescriptorCollection properties = null;
		PropertyDescriptorCollection properties2 = null;
		PropertyDescriptor propertyDescriptor = null;
		// The true flag skips this custom descriptor, so fetching the raw SwapMode and
		// SwapDigitals descriptors does not call back into this method.
		properties = TypeDescriptor.GetProperties(this, attributes, true);
		properties2 = base.GetProperties(attributes);
		propertyDescriptor = properties["SwapMode"];
		properties2.Add(new LockedPropertyDescriptor(propertyDescriptor, bLocked));
		propertyDescriptor = properties["SwapDigitals"];
		properties2.Add(new LockedPropertyDescriptor(propertyDescriptor, bLocked));
		return properties2;
	}

	internal override void SerializeSettings([MarshalAs(UnmanagedType.U1)] bool load, SettingsSerializer serializer)
	{
		base.SerializeSettings(load, serializer);
		serializer.Exchange(load, 61, ref bSwapDigitals, bSwapDigitals);
	}

	protected override void CreateLinks()
	{
		base.CreateLinks();
		// Int types get ranged analog signals and Real types get scaled ones; any other type keeps
		// only what the base created.
		switch (modType)
		{
		case DeviceType.Vip_Int:
		case DeviceType.S7TcpInt:
		case DeviceType.TDCTcpInt:
			links[0].Analog = new RangedSignal[32];
			links[0].Digital = new SignalBase[32];
			for (int i = 0; i < 32; i++)
			{
				links[0].Analog[i] = new RangedSignal(links[0], i);
				links[0].Digital[i] = new SignalBase(links[0], i);
			}
			return;
		case DeviceType.Vip_Real:
		case DeviceType.S7TcpReal:
		case DeviceType.TDCTcpReal:
			links[0].Analog = new ScaledSignal[32];
			links[0].Digital = new SignalBase[32];
			for (int i = 0; i < 32; i++)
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
