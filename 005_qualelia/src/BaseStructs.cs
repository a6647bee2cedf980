/*
 * Builds debug and memory nodes for the I/O configuration. DebugDevice creates a single
 * DebugModuleLink numbered 0 and then prepares the debug interface. That link only ever offers the
 * DebugMod type, and SwapDevice is the module of that type, with one primary link of 32 analog and
 * 32 digital signals. BusDevice is an interface node that always reports itself used and has one
 * module-list link. Its bus number, slot number and memory length go to and from XML only in
 * data-only mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Xml;


// a special link for debug signals
[Serializable]
public class DebugDevice : InterfaceNode
{
	public DebugDevice(ModuleHost hw, IoConfig sys) : base(hw, sys)
	{
		links = new ArrayList(1);
		links.Add(new DebugModuleLink(0, this));
		ConfigureDebugInterface();
	}

	public void ConfigureDebugInterface()
	{
        // Without a shared provider the setup is skipped silently.
        IoMap admx = IoConfig.SharedKeyProvider;
		if (admx == null)
			return;
		admx.CheckFreeMask(ConnectionType.DebugItf, 0);
	}

	public override bool Validate(ValidationContext gravity, bool fullAllowed)
	{
        // Always passes, whatever the context or flag.
        bool bHasFull = true;
		return bHasFull;
	}
}


// link of debug signals
[Serializable]
public class DebugModuleLink : LinkBase
{
	public DebugModuleLink(int nr, InterfaceNode parent) : base(nr, parent, LinkDirection.Primary)
	{
		moduleLinks = new List<SignalLink>(3);
	}

	public override bool IsDeletable
	{
		get
		{
			// The debug link is fixed and cannot be removed.
			return false;
		}
	}
	
	// a new module
	public override DeviceType[] GetModuleTypes(int iChildNrK)
	{
		// Returns null once the link holds the maximum module count, so no more can be added;
		// otherwise offers only DebugMod.
		if (moduleLinks.Count >= LinkBase.MaxModulesPerLink)
			return null;
		List<DeviceType> plugins = new List<DeviceType>(1);
		plugins.Add(DeviceType.DebugMod);
		return LinkBase.ToDeviceTypeArray(plugins);
	}
}

// module of debug signals
[Serializable]
public class SwapDevice : ModuleWithLinks
{
	// constructor
	public SwapDevice(IoConfig pParent) : base(pParent, DeviceType.DebugMod)
	{
		bUse32bitMasks = true;
	}

	// adjust
	public override void ResetRegion()
	{
		links[0].region = 99;
	}

	// Display link params
	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		PropertyDescriptorCollection colProperties = null;
		colProperties = TypeDescriptor.GetProperties(this, attributes, true);
		// Adds SwapMode and SwapDigitals to the base set, each wrapped with the lock flag, only
		// when this type exposes them.
		PropertyDescriptorCollection properties = base.GetProperties(attributes);
		PropertyDescriptor slot;

		slot = colProperties["SwapMode"];
		if (slot != null)
			properties.Add(new LockedPropertyDescriptor(slot, bLocked));
		slot = colProperties["SwapDigitals"];
		if (slot != null)
			properties.Add(new LockedPropertyDescriptor(slot, bLocked));

		return properties;
	}

	protected override void CreateLinks()
	{
		links = new SignalLink[1];
		links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
		links[0].Analog = new AnalogChannel2[32];
		links[0].Digital = new NamedBitSignal[32];
		// Analog channel li sits at byte offset li*4, covering 0 to 124. li/32 is always 0 here,
		// so every digital sits at offset 128 with bit li. For example, li 5 gives analog offset
		// 20 and digital offset 128, bit 5.
		for (int li = 0; li < 32; ++li)
		{
			links[0].Analog[li] = new AnalogChannel2(links[0], li, li * 4, IoDataType.LONG);
			links[0].Digital[li] = new NamedBitSignal(links[0], li, (li / 32) * 4 + 128, li % 32);
		}
	}
}

// a poor fake of a memory module
[Serializable]
public class BusDevice : InterfaceNode, IValueSource
{
    public int BusNr;
    public int SlotNr;
    protected int memLength;
    protected bool inUse;

	// constructor
	public BusDevice(ModuleHost hw, IoConfig sys) : base(hw, sys)
	{
		inUse = true;
		
		BusNr = -1;

		SlotNr = -1;

		// Default of 512 KiB (524288 bytes), kept unless XML supplies another value.
		memLength = 512 * 1024;
		
		this.GetValue(false);

		links = new ArrayList(1);
		links.Add(new DgmModuleList(0, this));
	}

	// hide control stuff
	public override bool Used
	{
		get { return inUse; }
		// Assignments are ignored, so Used always reports inUse, which the constructor sets to
		// true.
		set {}//do nothing
	}

	// mem size property
	public int MemoryLength
	{
		get { return memLength; }
	}

	// store the old memory stuff
	public override XmlElement ToXml(XmlDocument doc, bool bOnlyData)
	{
		XmlElement node = base.ToXml(doc, bOnlyData);

		XmlNode parent = node.SelectSingleNode("child::Links");
		// The three elements are placed before the Links child. If there is none, InsertBefore
		// with a null reference appends them at the end.
		if (bOnlyData)
		{
			XmlElement xelBusNr = doc.CreateElement("BusNr");
			xelBusNr.InnerText = BusNr.ToString();
			node.InsertBefore(xelBusNr, parent);

			XmlElement xelSlotNr = doc.CreateElement("SlotNr");
			xelSlotNr.InnerText = SlotNr.ToString();
			node.InsertBefore(xelSlotNr, parent);

			XmlElement xelMemLength = doc.CreateElement("MemoryLength");
			xelMemLength.InnerText = memLength.ToString();
			node.InsertBefore(xelMemLength, parent);
		}
		return node;
	}

	// load the old memory stuff
	public override void LoadFromXml(XmlNode xnMyNode, int iMetaDataVersion, bool bOnlyData)
	{
        // Base data loads first. The three values are read only in data-only mode, and each call
        // receives the current value as its third argument.
        base.LoadFromXml(xnMyNode, iMetaDataVersion, bOnlyData);

		// load in order
		if (bOnlyData)
		{
            BusNr = qualelia.Utility.XmlHelper.LoadElementInt(xnMyNode, "BusNr", BusNr);

            SlotNr = qualelia.Utility.XmlHelper.LoadElementInt(xnMyNode, "SlotNr", SlotNr);

            memLength = qualelia.Utility.XmlHelper.LoadElementInt(xnMyNode, "MemoryLength", memLength);
		}
	}
}
