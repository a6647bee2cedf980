/*
 * Configures a raw Ethernet module with one primary signal link holding analog and digital signal
 * arrays. It resizes those arrays and lays out each signal's byte address and bit. It offers grid
 * columns for editing and re-lays addresses after an edit. It reads and writes the counts and the
 * float-presentation flag through the settings serializer and XML. Count changes go through the
 * NrAnalogSignals and NrDigitalSignals setters, so loading a count rebuilds the arrays and trims
 * signal groups the same way a user edit does.
 */
using System;
using System.ComponentModel;
using System.Xml;

using qualelia.Utility;

[Serializable]
public class RawEthModule : ModuleBase, IConfigurable, ISignalModule 
{
    /// <summary>
    /// Chooses the float type for analog signals created later by NrAnalogSignals, and is switched
    /// on existing ones by UseMeasurexFloats.
    /// </summary>
    protected bool bUseMeasurex = false;

	public RawEthModule(IoConfig grp):base(grp, DeviceType.RawEth) 
	{
	}

	[ValueName("ReflMemModule.NrAnalogSignals")]
	public virtual int NrAnalogSignals 
	{
		get { return links[0].Analog.Length; }
		set
		{
			// Counts outside 0..1000 are ignored silently, leaving the array unchanged.
			if (value < 0 || value > 1000)
				return;
			if (value == links[0].Analog.Length)
				return;
			AnalogSignal[] newAnalog = new AnalogSignal[value];
			Array.Copy(links[0].Analog, newAnalog, Math.Min(value, links[0].Analog.Length));
			
			int offset;
			int diff = links[0].Analog.Length - value;
			// When shrinking, every group drops the range starting at index value with length
			// diff, still taken from the old array, before the array is replaced.
			if (diff > 0)
				//delete signals
				for (int i=0 ; i<config.Groups.Count ; i++)
					((SignalGroup)config.Groups[i]).RemoveSignalRange(links[0].Analog, value , diff);
			else // add signals
			{
				offset = 0;
				// New signals continue after the last existing one. For example, if the last sits
				// at 140 and its type's increment is 4, new signals get 144, 148 and so on. With
				// no signals they start at 0.
				if (links[0].Analog.Length > 0)
				{
					AnalogSignal last = (AnalogSignal)links[0].Analog[links[0].Analog.Length-1];
					offset = last.Address + SignalBase.Incr[(int)last.Type];
				}
				IoDataType type = bUseMeasurex ? IoDataType.tFloatMeasureX : IoDataType.tFloat;
				int startnr = links[0].Analog.Length;
				for(int i=startnr ; i<newAnalog.Length ; i++ )
					newAnalog[i] = new AnalogSignal(links[0], i, offset + (i-startnr)*4, type); 
			}
			links[0].Analog = newAnalog;
		}
	}

	[ValueName("ReflMemModule.NrDigitalSignals")]
	public virtual int NrDigitalSignals 
	{
		get { return links[0].Digital.Length; }
		set
		{ 
			// Counts outside 0..1000 are ignored silently.
			if (value < 0 || value > 1000)
				return;
			if (value == links[0].Digital.Length)
				return;
			DigitalSignal4[] newDigital = new DigitalSignal4[value];
			Array.Copy(links[0].Digital, newDigital, Math.Min(value, links[0].Digital.Length));
			
			int diff = links[0].Digital.Length - value;
			if (diff > 0)
				//delete signals
				for (int i=0 ; i<config.Groups.Count ; i++)
					((SignalGroup)config.Groups[i]).RemoveSignalRange(links[0].Digital, value , diff);
			else // add signals
			{
				// The next free bit follows the last signal, and bit 32 rolls over to bit 0 of the
				// next 4-byte word.
				int offset=0, bit=0;
				if (links[0].Digital.Length > 0)
				{
					DigitalSignal4 last = (DigitalSignal4)links[0].Digital[links[0].Digital.Length-1];
					offset = last.Address;
					bit = last.BitNr + 1;
					if (bit >= 32)
					{
						offset += 4;
						bit = 0;
					}
				}
				int startnr = links[0].Digital.Length;
				// Bits are packed 32 per word from the start bit. For example, with offset 0x90
				// and bit 31, the first new signal gets 0x90 bit 31 and the second gets 0x94 bit
				// 0.
				for(int i=startnr ; i<newDigital.Length ; i++)
				{
					int val = i-startnr;
					newDigital[i] = new DigitalSignal4(links[0], i, offset + ((bit+val)/32)*4, (bit+val)%32);
				}
			}
			links[0].Digital = newDigital;
		}
	}


	[ValueName("RawEthModule.UseMeasurex")]
	public bool UseMeasurexFloats
	{
		get { return bUseMeasurex; }
		set 
		{ 
			// Only signals already of either float type are retyped, and other data types are left
			// alone.
			bUseMeasurex = value ;
			IoDataType type = bUseMeasurex ? IoDataType.tFloatMeasureX : IoDataType.tFloat;
			//change presentation type
			ScaledSignal sig;
			for(int i=0 ; i<links[0].Analog.Length ; i++ )
			{
				sig = links[0].Analog[i];
				if (sig.Type == IoDataType.tFloat || sig.Type == IoDataType.tFloatMeasureX)
					sig.Type = type;
			}
		}
	}

	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
	{
		// Column width fractions add up to 1.0.
		ColumnDescriptor[] result = new ColumnDescriptor[8];
		result[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.38f);
		result[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.08f);
		result[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f);
		result[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f);
		result[4] = new ColumnDescriptor("Address", "Address", EditorKind.HexEdit, 0.12f);
		result[5] = new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboRawDataTypeEdit, 0.1f);
		result[6] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
		result[7] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.10f);
		return result;
	}

	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
	{
		// Column width fractions add up to 1.0.
		ColumnDescriptor[] result = new ColumnDescriptor[5];
		result[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.66f);
		result[1] = new ColumnDescriptor("Address", "Address", EditorKind.HexEdit, 0.12f);
		result[2] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_31_1, 0.08f);
		result[3] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
		result[4] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);
		return result;
	}



	public virtual bool IsAddressColumn(string propertyName)
	{
		// Matches the two address-bearing column names, ignoring case.
		return ( (string.Compare(propertyName, "Address",true) == 0) ||
			(string.Compare(propertyName, "BitNr",true) == 0) );
	}

	/// <summary>
	/// Re-lays every signal after the edited one so addresses stay consecutive. It does nothing
	/// when the signal is null or is not found in this link's array. Assigned addresses still pass
	/// through each signal's clamping Address setter.
	/// </summary>
	public virtual void RecalculateAddresses(string propertyName, SignalBase signal)
	{
		if (signal == null)
			return;

		if (signal.Digital)
		{
			DigitalSignal4[] signals = (DigitalSignal4[])links[0].Digital;
			int index = Array.IndexOf(signals, signal);
			if (index < 0)
				return;
			DigitalSignal4 changed = signals[index];
			int bitNr = changed.BitNr;
			int address = changed.Address;
			// For example, if the edited signal is at 0x90 bit 31, the next one becomes 0x94 bit 0
			// and the one after becomes 0x94 bit 1.
			for (int i=index+1 ; i<signals.Length ; i++)
			{
				bitNr ++;
				if (bitNr >= 32)
				{
					bitNr = 0;
					address += 4;
				}
				signals[i].BitNr = bitNr;
				signals[i].Address = address;
			}
		}
		else
		{
			AnalogSignal[] signals = (AnalogSignal[])links[0].Analog;
			int index = Array.IndexOf(signals, signal);
			if (index < 0)
				return;
			AnalogSignal changed = signals[index];
			int address = changed.Address;
			// Each address is the previous signal's address plus the increment of that previous
			// signal's type, so mixed types keep their own sizes.
			for (int i=index+1 ; i<signals.Length ; i++)
			{
				address += SignalBase.Incr[(int)changed.Type];
				signals[i].Address = address;
				changed = signals[i];
			}
		}

	}

	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		PropertyDescriptorCollection props = null;
		// The true argument asks for the plain reflected properties, ignoring any custom type
		// descriptor. That gives the raw descriptors that get wrapped below.
		props = TypeDescriptor.GetProperties(this, attributes, true);

		PropertyDescriptor descr = null;
		PropertyDescriptorCollection myprops = base.GetProperties(attributes) ;

		descr = props["SwapMode"];				
		// Wrapped with the current bLocked value so the property follows the module's lock state.
		myprops.Add(new LockedPropertyDescriptor(descr, this.bLocked));

		descr = props["UseMeasurexFloats"];				
		myprops.Add(new LockedPropertyDescriptor(descr, this.bLocked));

		return myprops;
	}

	internal override void SerializeSettings(bool bLoad, SettingsSerializer docSL)
	{
		base.SerializeSettings(bLoad, docSL);
		// Tag 55 carries the float flag in both directions. The counts under tags 4 and 5 are only
		// read, and the current lengths serve as defaults.
		docSL.Exchange(bLoad, 55, ref bUseMeasurex, bUseMeasurex);
		if (bLoad)
		{
			int val = links[0].Analog.Length;
			docSL.Exchange(true, 4, ref val, val, 0, int.MaxValue);
			// A stored count above 1000 passes this exchange but is then ignored by the setter.
			NrAnalogSignals = val;

			val = links[0].Digital.Length;
			docSL.Exchange(true, 5, ref val, val, 0, int.MaxValue);
			NrDigitalSignals = val;
		}
		return;
	}

	protected override void CreateLinks()
	{
		// Default layout has 32 analog floats at 16, 20 … 140 and 32 digital bits.
		links = new SignalLink[1];
		links[0] = new SignalLink(this, "", LinkDirection.Primary);

		links[0].Analog = new AnalogSignal[32];
		links[0].Digital = new DigitalSignal4[32];

		for( int i=0 ; i<32 ; i++ ) 
			links[0].Analog[i] = new AnalogSignal(links[0], i, i*4 + 16 , IoDataType.tFloat);
		
		// Because i/32 is 0 for every i below 32, all 32 digital signals share word 0x90 with bits
		// 0 to 31.
		for( int i=0 ; i<32 ; i++ )
			links[0].Digital[i] = new DigitalSignal4(links[0], i, i/32*4 + 0x90, i%32 );
	}

	protected override XmlElement SaveToXml(XmlDocument doc, bool bStore, bool bSaveSigs)
	{
		// The base is told not to save signals, so the float flag is written before the signals
		// are appended.
		XmlElement root = base.SaveToXml (doc, bStore, false);
		
		bool val = bUseMeasurex;
		XmlHelper.AddElement(root, "UseMeasurexFloats", val);
		
		if (bSaveSigs)
			AppendSME(doc, bStore, root);
		return root;
	}
	
	protected override void LoadFromXml(XmlNode el, int version, bool bPostMigration, bool bErrorDialog)
	{
		bool val = bUseMeasurex;
		// The current flag is the default when the element is absent. The setter also retypes
		// existing float signals before the base loads.
		this.UseMeasurexFloats = XmlHelper.LoadElementBool(el, "UseMeasurexFloats", val);
		base.LoadFromXml (el, version, bPostMigration, bErrorDialog);
	}
}
