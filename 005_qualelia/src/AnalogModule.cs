/*
 * Models an I/O module whose signals sit on one primary link, with a resizable analog signal array
 * and a module index from 0 to 63. Setting the signal count or the index calls
 * UpdateSignalOffsets, and AssignOffsets is the helper that fills in the link region, the signal
 * offsets and the digital bit masks. The link is a ModuleLink6, so attaching it can set the index
 * while the index is still -1. The XML and settings-serializer paths save and restore the index
 * and, for suitable Real32 modules, the analog count.
 */
using System;
using System.Xml;
using System.ComponentModel;
using qualelia;
using qualelia.Utility;

[Serializable] 

	public class AnalogModule : ModuleBase 
{

	/// <summary>
	/// -1 means "no index yet"; SetModuleIndexIfUnset relies on this sentinel, and the setter never
	/// stores -1.
	/// </summary>
	protected int modIndex;

	
	public AnalogModule(IoConfig parent, DeviceType moduleType)
		: base(parent, moduleType)
	{		
		modIndex = -1;
	}


	public virtual int NrSignals 
	{ 
		get {return links[0].Analog.Length;}
		set
		{
			// Counts outside 1..32 are ignored without an error, so the old array stays in place.
			if (value < 1 || value > 32) 
				return;
			if (value != links[0].Analog.Length)
			{
				// Existing signals are kept up to the smaller of the old and new counts; for
				// example, going from 8 to 5 copies indices 0..4.
				ScaledSignal[] newAnas = new ScaledSignal[value];
                Array.Copy(links[0].Analog, newAnas, Math.Min(value, links[0].Analog.Length));

				// A positive amount means shrinking, and each group drops the signals from index
				// value onward (8 to 5 removes 3 starting at 5). When growing, the new slots get
				// fresh ScaledSignals bound to link 0 with their own index.
				int amount = links[0].Analog.Length - value;
				if (amount > 0)
					for (int i = 0; i <config.Groups.Count; ++i)
						((SignalGroup)config.Groups[i]).RemoveSignals(links[0].Analog, value, amount);
				else
					for (int i = links[0].Analog.Length; i < newAnas.Length; ++i)
						newAnas[i] = new ScaledSignal(links[0], i);
                // The array is replaced before UpdateSignalOffsets so that the offsets are
                // computed for the new count.
                links[0].Analog = newAnas;
				UpdateSignalOffsets();
			}
		}
	}


	[ValueName("TcpIpModule.ModuleIndex")]
	public virtual int ModuleIndex 
	{
		get { return modIndex; }
		set 
		{
			// The value is reduced modulo 100 before the range check, so 112 becomes 12 and is
			// accepted, 165 becomes 65 and is rejected. Negative input stays negative under C# %
			// and is rejected.
			value = value%100;
			if (value < 0 || value >= 64)
				return;
            modIndex = value;
			UpdateSignalOffsets();
		}
	}


	/// <summary>
	/// Goes through the ModuleIndex setter, so the modulo and range rules apply; an out-of-range
	/// index leaves modIndex at -1.
	/// </summary>
	public void SetModuleIndexIfUnset(int newModIndex)
	{
		if (modIndex == -1)
			this.ModuleIndex = newModIndex;
	}


	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
	{
        // An empty array or a first signal that is not a RangedSignal gets Gain/Offset columns,
        // otherwise Min/Max. Both layouts' widths add up to 1.0.
        if (links[0].Analog.Length == 0 || !(links[0].Analog[0] is RangedSignal))
        {
            return new ColumnDescriptor[]{
				new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.5f),
				new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f),
				new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.12f),
				new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.12f), 
				new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
				new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f)};
		}
		else
		{
			return new ColumnDescriptor[]{
				new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.5f),
				new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f),
				new ColumnDescriptor("Min", "Min", EditorKind.MinMaxEdit, 0.12f),
				new ColumnDescriptor("Max", "Max", EditorKind.MinMaxEdit, 0.12f), 
				new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
				new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f)};
		}
	}

	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
	{
		return new ColumnDescriptor[]{
			   new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.86f),
			   new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
			   new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f)};
	}


	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		// oldProps is used only to pick this class's own ModuleIndex and NrSignals descriptors,
		// which are wrapped with the current bLocked state and added to the base collection.
		PropertyDescriptorCollection oldProps =
			TypeDescriptor.GetProperties(this, attributes, true);
		PropertyDescriptorCollection props = base.GetProperties(attributes);

		PropertyDescriptor propExist = oldProps["ModuleIndex"];
		props.Add(new LockedPropertyDescriptor(propExist, bLocked));

		// NrSignals is offered only under the same condition that makes SaveToXml write
		// NrAnalogSignals.
		if (!(this is IoModule2) && links[0].Analog.Length > 0 && links[0].Analog[0].Type == IoDataType.Real32)
			if (modType != DeviceType.qualeliaLogic)
			{
				propExist = oldProps["NrSignals"];
				props.Add(new LockedPropertyDescriptor(propExist, bLocked));
			}

		return props;
	}

	internal override void SerializeSettings(bool bRead, SettingsSerializer xfer)
	{
		base.SerializeSettings (bRead, xfer);
		int nrAnas;
		int index = ModuleIndex;
		// Field 22 carries the module index and field 4 the analog count. On read, both pass
		// through their setters, so a count outside 1..32 is ignored and the index is reduced
		// modulo 100.
		xfer.Exchange(bRead, 22, ref index, index, 0, int.MaxValue);
		if (bRead)
		{
			ModuleIndex = index;
			nrAnas = links[0].Analog.Length;
			xfer.Exchange(true, 4, ref nrAnas, nrAnas, 0, int.MaxValue);
			NrSignals = nrAnas;
		}
		else
		{
			nrAnas = links[0].Analog.Length;
			xfer.Exchange(false, 4, ref nrAnas, nrAnas, 0, int.MaxValue);
		}
	}

	#region Helpers

	/// <summary>
	/// Without usePadu, analog offsets are spaced by the stride for the first analog signal's type
	/// (4 when there are none): a stride of 4 from offset 100 gives 100, 104, 108. All digitals
	/// then share one offset, with bit i as their mask.
	/// </summary>
	protected void AssignOffsets(int moduleOffset, bool usePadu, int analogLogicalOffset, int digitalLogicalOffset)
	{
		// A module with a load error keeps whatever region and offsets it already had.
		if (this.HasLoadError())
			return;
		
		links[0].region = moduleOffset;

		if (!usePadu)
		{
			int incr;
			if (links[0].Analog.Length > 0)
				incr = SignalBase.Incr[(int)links[0].Analog[0].Type];
			else
				incr = 4;

			for (int i = 0; i < links[0].Analog.Length; ++i)
				links[0].Analog[i].offset = analogLogicalOffset + i * incr;

			for (int i = 0; i < links[0].Digital.Length; ++i)
			{
				links[0].Digital[i].offset = digitalLogicalOffset;
				links[0].Digital[i].mask = 1<<i;
			}
		}
		else
		{
			// The usePadu layout packs the digitals into 16 words of 32 bits, 4 apart, so it needs
			// at least 512 digital signals. For example, signal 37 is i=1, j=5, giving offset +4
			// and mask 1<<5.
			int dataOffs = analogLogicalOffset;
			for (int i = 0; i < 16; i++)
			{
				for (int j = 0; j < 32; j++)
				{
					links[0].Digital[i*32 + j].offset = dataOffs;
					links[0].Digital[i*32 + j].mask = 1<<j;
				}
				dataOffs += 4;
			}
		}

		bool bSwap = bSwapDigitals;
		// The swap runs after every mask has been assigned, so it applies to both layouts.
		if (bSwap)
		{
			SignalBase[] digSignals = links[0].Digital;
			for (int i = 0; i < digSignals.Length; ++i)
			{
				SignalBase dig = digSignals[i];
				dig.mask = ByteOrderHelper.ReverseBytes(dig.mask);
			}
		}
	}

	protected override void CreateLinks()
	{
		// Uses a ModuleLink6 so that attaching the link can supply the module index.
		links = new SignalLink[1];
        links[0] = new ModuleLink6(this, "", LinkDirection.Primary);
	}

	protected override XmlElement SaveToXml(XmlDocument xmldoc,
		bool full, bool extraData)
	{
		// The base is called with extraData false so that AppendSME runs after this class's own
		// elements have been added.
		XmlElement xmlmod = base.SaveToXml(xmldoc, full, false);

		if (! (this is IoModule2) && links[0].Analog.Length > 0 && links[0].Analog[0].Type == IoDataType.Real32)
			if (modType != DeviceType.qualeliaLogic)
				XmlHelper.AddElement(xmlmod, "NrAnalogSignals", NrSignals);

		XmlHelper.AddElement(xmlmod, "ModuleIndex", modIndex);

		if (extraData)
			AppendSME(xmldoc, full, xmlmod);
		return xmlmod;

	}

	protected override void LoadFromXml(XmlNode xmlmod,
		int bufVersion, bool lazy, bool extraData)
	{
		// The condition looks at the signals present before loading, and a missing element keeps
		// the current count.
		if (links[0].Analog.Length > 0 && links[0].Analog[0].Type == IoDataType.Real32)
			if (modType != DeviceType.qualeliaLogic)
				NrSignals = XmlHelper.LoadElementInt(xmlmod, "NrAnalogSignals", NrSignals);

		// Assigns the field directly, which skips the setter's modulo and range check and
		// UpdateSignalOffsets.
		modIndex = XmlHelper.LoadElementInt(xmlmod, "ModuleIndex", modIndex);

		base.LoadFromXml(xmlmod, bufVersion, lazy, extraData);
	}
	#endregion
}
