// The rest of the driver context (written from the CP1616 network controller's calls): whether the driver
// is loaded and the shared memory and PCI interrupt routing it hands to the cards. The driver is a device
// that is not here (hardware stand-in): it maps no shared memory and routes no interrupts.
using System;

public partial class ApplyContext
{
	public bool IsLoaded()
	{
		return loaded;
	}

	/// <summary>True when the driver is loaded and its configuration can be applied.</summary>
	public bool IsValid()
	{
		return loaded;
	}

	/// <summary>Base address of the driver's shared memory (none on the stand-in).</summary>
	public IntPtr GetBaseAddress()
	{
		return IntPtr.Zero;
	}

	public int GetSize()
	{
		return 0;
	}

	private IntPtr header;

	/// <summary>The IO map of the driver (a MemoryHeader with its entries), made on first use for one cycle per buffer.</summary>
	internal unsafe IntPtr Header
	{
		get
		{
			if (header == IntPtr.Zero)
			{
				MemoryHeader* map = (MemoryHeader*)NativeMethods.Alloc(MemoryHeader.Size);
				map->CycleTime = (int)(TimeBounds.CycleTime / TimeBounds.Resolution);
				map->BufferTime = map->CycleTime;
				header = (IntPtr)map;
			}
			return header;
		}
	}

	/// <summary>The acquisition samples by time (the server's cycle clock).</summary>
	public bool IsTimeBased()
	{
		return true;
	}

	/// <summary>Ticks per unit of the time base.</summary>
	public int GetResolution()
	{
		return TimeBounds.Resolution;
	}

	/// <summary>The PCI interrupt routing of the driver: which of the four vectors are in use.</summary>
	public PciConfigBlock GetPciConfig()
	{
		return new PciConfigBlock();
	}
}

/// <summary>PCI interrupt routing of the driver: a non-zero entry marks a vector in use.</summary>
public class PciConfigBlock
{
	public int[] Interrupts = new int[4];
}
