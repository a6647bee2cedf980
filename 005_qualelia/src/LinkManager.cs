/*
 * Models a fast-link interface as one LinkManager node with a single LinkModule of eight slots.
 * Both the manager's setup and HasLinkError read the shared IoMap from IoConfig.SharedKeyProvider.
 * Building the manager creates the module first and then sets each module's link mode from the
 * map's configuration table. LinkModule tracks used slots in a BitMask. For a free slot, it offers
 * the module types that fit in the run of free slots starting there.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;

[System.Serializable]
public class LinkManager : InterfaceNode  
{
	public LinkManager(ModuleHost module, IoConfig ioConfig) 
		: base(module, ioConfig)
	{

		// Links must exist before Configure runs, because UpdateLinkModes returns at once when
		// links is null.
		links = new System.Collections.ArrayList(1);
		links.Add(new LinkModule(0, this));
		Configure();
	}


	public void Configure()
	{
		// Without a map, configuration is skipped and every link keeps its current mode.
		IoMap map = IoConfig.SharedKeyProvider;
		if ( map == null)
			return;
		map.CheckFreeMask(ConnectionType.Pcmcia, 0 );

		this.UpdateLinkModes();
	}



	[return: MarshalAs(UnmanagedType.U1)]
	public override bool HasLinkError()
	{
		// A missing map or a missing version record counts as a link error. Otherwise any nonzero
		// Level does.
		IoMap map = IoConfig.SharedKeyProvider;
		if (map == null)
			return true;
		DeviceRecord record = map.GetVersionInfo();
		if (record == null)
			return true;
		return ( record.Level != 0);
	}

	protected unsafe void UpdateLinkModes()
	{
		if (links == null)
			return;
		IoMap map = IoConfig.SharedKeyProvider;
		if (map == null)
			return;

		// Items that are not LinkModule are skipped. The configuration table is read again for
		// each link, so all links take their mode from the same byte.
		foreach (object item in links)
		{
			LinkModule link = item as LinkModule;
			if ( link == null)
				continue;

			var configTable = map.GetConfigTable();
			// Bit 0 of the table's first byte picks the mode: 0x03 gives Real and 0x02 gives
			// Integer. A null table leaves the mode unchanged.
			if (configTable != null)
				link.LinkMode = Module1.InByteRange(configTable) ? qualelia.IoConfiguration.FobLinkModeEnum.Real : qualelia.IoConfiguration.FobLinkModeEnum.Integer;
		}
	}

}

#region Link



[Serializable]
public class LinkModule : LinkBase
{
	protected BitMask bitmask;
	protected qualelia.IoConfiguration.FobLinkModeEnum linkMode;

	public LinkModule(int num, InterfaceNode parent)
		: base(num, parent, LinkDirection.Primary)
	{
		int i;

		// There are eight slots, because the loop runs up to the list's capacity of 8. Each slot
		// gets an entry whose first link is attached to this module at position i.
		moduleLinks = new List<SignalLink>(8);
		bitmask = new BitMask(8);
		for(i = 0; i < moduleLinks.Capacity; i++)
		{
			ModuleLinkEntry2 it = new ModuleLinkEntry2(i, LinkDirection.Primary);
			it.Links[0].Attach(this, i);
			moduleLinks.Add(it.Links[0]);
		
		}
	}

	public override DeviceType[] GetModuleTypes(int tNr)
	{
		List<DeviceType> moduleTypes = null;
		DeviceType[] linkArray;
		DeviceType[] linkTypes = null;


		// An occupied start slot offers no types and returns null, not an empty array.
		if (bitmask[tNr])
			return null;

		moduleTypes = new List<DeviceType>();
		int lastBitNr;
		int i;

		// Counts the free slots from tNr up to the next occupied slot or up to slot 7. lastBitNr
		// includes tNr itself, so last is the number of free slots after it. Example: tNr = 2 with
		// slot 5 occupied gives lastBitNr = 3 and last = 2, which yields the list with Padu16.
		for ( lastBitNr = 1, i = tNr+1; i < 8; i++ )
		{
			if (!bitmask[i])
			{
				lastBitNr++;
			}
			else 
			{
				break;
			}
		}
		int last;

		last = lastBitNr-1;
		// The choice widens with the run. Two free slots (last 1) allow Padu16, and four (last 3)
		// allow Padu32. The eight-address types such as Sm64 appear only for last 7, which needs
		// tNr 0 with all eight slots free. Cases in between repeat the smaller list.
		switch ( last )
		{
			case 0:
			{
				moduleTypes.Add(DeviceType.Padu8);
				moduleTypes.Add(DeviceType.Padu8I);
				moduleTypes.Add(DeviceType.Wago);
				moduleTypes.Add(DeviceType.Dig40);
				moduleTypes.Add(DeviceType.Paco4);
			}
				break;
			case 1:
			{
				moduleTypes.Add(DeviceType.Padu8);
				moduleTypes.Add(DeviceType.Padu8I);
				moduleTypes.Add(DeviceType.Padu16);
				moduleTypes.Add(DeviceType.Wago);
				moduleTypes.Add(DeviceType.Dig40);
				moduleTypes.Add(DeviceType.Paco4);

			}
				break;
			case 2:
			{
				moduleTypes.Add(DeviceType.Padu8);
				moduleTypes.Add(DeviceType.Padu8I);
				moduleTypes.Add(DeviceType.Padu16);
				moduleTypes.Add(DeviceType.Wago);
				moduleTypes.Add(DeviceType.Dig40);
				moduleTypes.Add(DeviceType.Paco4);
			}
				break;
			case 3:
			{
				moduleTypes.Add(DeviceType.Padu8);
				moduleTypes.Add(DeviceType.Padu8I);

				moduleTypes.Add(DeviceType.Padu16);
				moduleTypes.Add(DeviceType.Padu32);
				moduleTypes.Add(DeviceType.Wago);
				moduleTypes.Add(DeviceType.Dig40);
				moduleTypes.Add(DeviceType.Paco4);

			}
				break;
			case 4:
			{
				moduleTypes.Add(DeviceType.Padu8);
				moduleTypes.Add(DeviceType.Padu8I);

				moduleTypes.Add(DeviceType.Padu16);
				moduleTypes.Add(DeviceType.Padu32);
				moduleTypes.Add(DeviceType.Wago);
				moduleTypes.Add(DeviceType.Dig40);
				moduleTypes.Add(DeviceType.Paco4);
			}
				break;
			case 5:
			{
				moduleTypes.Add(DeviceType.Padu8);
				moduleTypes.Add(DeviceType.Padu8I);

				moduleTypes.Add(DeviceType.Padu16);
				moduleTypes.Add(DeviceType.Padu32);
				moduleTypes.Add(DeviceType.Wago);
				moduleTypes.Add(DeviceType.Dig40);
				moduleTypes.Add(DeviceType.Paco4);
			}
				break;
			case 6:
			{
				moduleTypes.Add(DeviceType.Padu8);
				moduleTypes.Add(DeviceType.Padu8I);

				moduleTypes.Add(DeviceType.Padu16);
				moduleTypes.Add(DeviceType.Padu32);
				moduleTypes.Add(DeviceType.Wago);
				moduleTypes.Add(DeviceType.Dig40);
				moduleTypes.Add(DeviceType.Paco4);
			}
				break;
			case 7:
			{
				moduleTypes.Add(DeviceType.Padu8);
				moduleTypes.Add(DeviceType.Padu8I);
				moduleTypes.Add(DeviceType.Padu16);
				moduleTypes.Add(DeviceType.Padu32);
				moduleTypes.Add(DeviceType.Sm64);
				moduleTypes.Add(DeviceType.Wago);
				moduleTypes.Add(DeviceType.Dig40);
				moduleTypes.Add(DeviceType.Sm64_SD16);
				moduleTypes.Add(DeviceType.DDCSM);
				moduleTypes.Add(DeviceType.DPM64);
				moduleTypes.Add(DeviceType.SM128);
				moduleTypes.Add(DeviceType.Simolink);
				moduleTypes.Add(DeviceType.Paco4);
				moduleTypes.Add(DeviceType.FobDig512);
				break;
			}
		}

		linkTypes = LinkBase.ToDeviceTypeArray(moduleTypes);
		linkArray = linkTypes;
		return linkArray;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool IsBitmaskSet()

	{
		// Returns bitmask.IsEmpty() unchanged. ImageIndex shows icon 4 when it is true and 7
		// otherwise.
		bool b = bitmask.IsEmpty();

		return b;
	}
	public override int ImageIndex
	{
		get
		{
			return (IsBitmaskSet() ? 4 : 7);
		}
	}
	public qualelia.IoConfiguration.FobLinkModeEnum LinkMode
	{
		get
		{
			qualelia.IoConfiguration.FobLinkModeEnum linkMode;

			linkMode = this.linkMode;
			return linkMode;
		}
		set
		{
			linkMode = value;
		}
	}

	protected override int GetBitmaskValue()
	{

		return bitmask.GetFirstBitNr();
	}
}



#endregion
