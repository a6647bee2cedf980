/*
 * Settings node that starts with one EipModule and exposes a clamped time-to-live and a
 * range-checked base address.
 */
using qualelia;
using System;

[Serializable]
public class EipSettings : InterfaceNode
{
	protected uint baseMulticastAddress;

	public EipSettings (ModuleHost Host, IoConfig Config) : base(Host, Config)
	{
		links = new System.Collections.ArrayList(1);
		links.Add(new EipModule(0, this));
		ConfigureEthernet();
	}

	public void ConfigureEthernet()
	{
		IoMap ioMap = null;
		// Without a shared key provider the Ethernet check is skipped.
		ioMap = IoConfig.SharedKeyProvider;
		if (ioMap == null)
		{
			return;
		}
		ioMap.CheckFreeMask(ConnectionType.EthernetIP, 0);
		return;
	}

	public int m_TimeToLive
	{
		get
		{
			return config.Find("EIP_TTL").value;
		}
		set
		{
			// Clamped to 1–255: 0 stores 1 and 300 stores 255.
			config.Find("EIP_TTL").value = Math.Max(1, Math.Min(255, value));
		}
	}

	public uint m_BaseAddress
	{
		get
		{
			return (uint)config.Find("EIP_BaseAddress").value;
		}
		set
		{
			// Only the lowest byte is checked: 0x010000EF (239) is stored, while 0x0100000A (10)
			// is ignored with no error.
			byte num = (byte)(value & 255);
			if (num >= 224 && num <= 239)
			{
				config.Find("EIP_BaseAddress").value = (int)value;
			}
			return;
		}
	}
}
