/*
 * Configures a generic I/O module with one primary link that holds analog and digital signals,
 * whose counts, addresses and bit numbers are edited in the configuration grid. The constructor
 * takes byte and digital swapping from driver keys for Modbus generic devices and fixes them for
 * other types. Resizing either signal list trims group membership or appends signals numbered on
 * from the last one. Every resize ends in UpdateSignalOffsets, which adds a per-device base offset
 * to each signal's Address. ShiftFollowingAddresses repacks the signals after an edited one.
 * Modbus generic packs 16 bits per 2-address word, while other types pack 32 bits per 4 addresses.
 */
using System;
using System.ComponentModel;

using qualelia.Utility;

[Serializable()]
public class IoModule2 : AnalogModule, ISignalModule, IConfigurable
{
	/// <summary>
	/// Modbus generic reads its swap settings from driver keys, and the float word swap key wins
	/// over byte swapping. Sisteam generic never swaps, and every other type swaps on data type and
	/// swaps digitals.
	/// </summary>
	public IoModule2(IoConfig ioConfig, DeviceType deviceType)
		: base(ioConfig, deviceType)
	{
		if (deviceType == DeviceType.Modbus_Gen)
		{
			if (ioConfig.FindDriverKey("ModbusFloatSwapOnWord").value == 1)
				swapMode = ByteSwapMode.Swap16Bit;
			else if (ioConfig.FindDriverKey("ModbusByteSwapping").value == 1)
				swapMode = ByteSwapMode.SwapOnDatatype;
			else
				swapMode = ByteSwapMode.NoSwap;

			SwapDigitals = (ioConfig.FindDriverKey("ModbusDigSwapping").value == 1);
		}
		else if (deviceType == DeviceType.Sisteam_Gen)
		{
			swapMode = ByteSwapMode.NoSwap;
			SwapDigitals = false;
		}
		else
		{
			swapMode = ByteSwapMode.SwapOnDatatype;
			SwapDigitals = true;
		}
	}

	#region IStorageAdapter overrides
	[ValueName("TcpIpModule.NrSignals")]
	public override int NrSignals
	{
		// This set-only override forwards to NrAnalogSignals, so it resizes the analog list under
		// the same 0 to 1000 limit.
		set { NrAnalogSignals = value; }
	}

	[ValueName("TcpIpModule.ModuleIndex")]
	public override int ModuleIndex
	{
		// Adds 200 to the index; a negative index such as -1 and index 0 both give 200, and index
		// 3 gives 203.
		get { return ((modIndex < 0) ? 200 : modIndex + 200); }
	}
	#endregion

	#region IReflMemModule Members

	[ValueName("ReflMemModule.NrAnalogSignals")]
	public virtual int NrAnalogSignals
	{
		get { return links[0].Analog.Length; }
		set
		{
			// Values outside 0 to 1000 are ignored, and an unchanged count does nothing, so groups
			// and offsets are touched only on a real resize.
			if (value < 0 || value > 1000)
				return;
			else if (value != links[0].Analog.Length)
			{
				int i;
				ScaledSignal[] temp = new AnalogSignal4[value];
				// Keeps the leading min(old, new) signals as the same objects; shrinking drops the
				// tail.
				Array.Copy(links[0].Analog, temp, Math.Min(value, links[0].Analog.Length));
				if (links[0].Analog.Length - value > 0)
				{
					// When shrinking, every group removes the tail range starting at index value
					// with old length minus value signals, so no group keeps signals that are no
					// longer in the list.
					for (i = 0; i < config.Groups.Count; ++i)
						(config.Groups[i] as SignalGroup).RemoveSignalRange(links[0].Analog, value, links[0].Analog.Length - value);
				}
				else
				{
					int offset = 0;
					if (links[0].Analog.Length > 0)
					{
						AnalogSignal4 signal = (AnalogSignal4)links[0].Analog[links[0].Analog.Length - 1];
						// New signals start just past the last existing one, at its Address plus
						// the increment for its type; an empty list starts at 0.
						offset = signal.Address + SignalBase.Incr[(int)signal.Type];
					}
					
					int count = links[0].Analog.Length;
					// Appended signals are Real and spaced 2 apart: if the old list had 4 signals
					// and offset is 12, signals 4, 5 and 6 get addresses 12, 14 and 16.
					for (i = links[0].Analog.Length; i < temp.Length; ++i)
						temp[i] = new AnalogSignal4(links[0], i, offset + (i - count) * 2, IoDataType.Real);
				}

				// Offsets depend on the list contents, so they are recomputed after the new array
				// is in place.
				links[0].Analog = temp;
				UpdateSignalOffsets();
			}
		}
	}

	[ValueName("ReflMemModule.NrDigitalSignals")]
	public virtual int NrDigitalSignals
	{
		get { return links[0].Digital.Length; }
		set
		{
			if (value < 0 || value > 1000)
				return;
			else if (value != links[0].Digital.Length)
			{
				int i;
				SignalBase[] temp = new DigitalSignal2[value];
				Array.Copy(links[0].Digital, temp, Math.Min(value, links[0].Digital.Length));

				if (links[0].Digital.Length - value > 0)
				{
					// remove signals inside groups
					for (i = 0; i < config.Groups.Count; ++i)
						(config.Groups[i] as SignalGroup).RemoveSignalRange(links[0].Digital, value, links[0].Digital.Length - value);
				}
				else
				{
					int offset = 0, bitNr = 0;

					// The bit limit and word step match the packing used by CreateLinks and
					// ShiftFollowingAddresses.
					int MaxBitNr = IsModbusGeneric() ? 15 : 31;
					int dig512Incr = IsModbusGeneric() ? 2 : 4;
					if (links[0].Digital.Length > 0)
					{
						DigitalSignal2 signal = links[0].Digital[links[0].Digital.Length - 1] as DigitalSignal2;
						offset = signal.Address;
						// Continues one bit after the last signal and moves to the next word when
						// that bit passes the limit.
						bitNr = signal.BitNr + 1;
						if (bitNr > MaxBitNr)
						{
							offset += dig512Incr;
							bitNr = 0;
						}
					}

					int count = links[0].Digital.Length;
					// Bit position is bitNr plus the signal's place among the new ones; shifting
					// right by 4 gives the word and masking with 15 gives the bit. Example: last
					// signal at 64 bit 14 gives bitNr 15, so the new signals become 64/15, 66/0,
					// 66/1.
					if (IsModbusGeneric())
						for (i = links[0].Digital.Length; i < temp.Length; ++i)
							temp[i] = new BitOutput(links[0], i, offset + ((bitNr + (i - count)) >> 4) * 2, (bitNr + (i - count)) & 15);
					else
						for (i = links[0].Digital.Length; i < temp.Length; ++i)
							temp[i] = new DigitalSignal2(links[0], i, offset + ((bitNr + (i - count)) >> 5) * 4, (bitNr + (i - count)) & 31);
				}

				links[0].Digital = temp;
				UpdateSignalOffsets();
			}
		}
	}
	#endregion

	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
	{
        ColumnDescriptor[] res = null;

		// The eight column widths add up to 1.
		res = new ColumnDescriptor[8];
		res[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.38f);
		res[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.08f);
		res[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f);
		res[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f);
		res[4] = new ColumnDescriptor("Address", "Address", EditorKind.HexEdit, 0.12f);
		res[5] = new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboRawDataTypeEdit, 0.1f);
		res[6] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
		res[7] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f);

		return res;
	}

	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
	{
        ColumnDescriptor[] res = null;

		res = new ColumnDescriptor[5];
		res[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.66f);
		res[1] = new ColumnDescriptor("Address", "Address", EditorKind.HexEdit, 0.12f);
		// The bit spinner range follows the packing: 0 to 15 for Modbus generic, 0 to 31
		// otherwise.
		res[2] = new ColumnDescriptor("BitNr", "BitNr", IsModbusGeneric() ? EditorKind.SpinEdit_0_15_1 : EditorKind.SpinEdit_0_31_1, 0.08f);
		res[3] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
		res[4] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);

		return res;
	}

	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		// Reads the reflected properties with noCustomTypeDesc set to true, so TypeDescriptor does
		// not call back into this override. It then takes the base collection and appends SwapMode
		// and SwapDigitals, each wrapped as locked according to bLocked.
		PropertyDescriptorCollection orgColl = null;
		PropertyDescriptorCollection resColl = null;

		resColl = null;
		orgColl = null;
		PropertyDescriptor desc = null;

		//store the original collection
		orgColl = System.ComponentModel.TypeDescriptor.GetProperties(this, attributes, true);

		//get all base properties
		resColl = base.GetProperties(attributes);

		// add locked properties
		desc = orgColl["SwapMode"];
		resColl.Add(new LockedPropertyDescriptor(desc, bLocked));
		desc = orgColl["SwapDigitals"];
		resColl.Add(new LockedPropertyDescriptor(desc, bLocked));

		return resColl;
	}

	public override void UpdateSignalOffsets()
	{
		// With a load error nothing is recomputed, and existing offsets stay as they are.
		if (HasLoadError()) return;

		int offset = 0;
		// A module index of -1 is treated as module 0.
		int _modIndex = this.modIndex == -1 ? 0 : this.modIndex;

		// Case labels are matched against modType minus 93, not modType itself. Only Dummy, Padu8,
		// Padu16, Wago and DGM200P_Dig512 set a region and base offset; the other types leave
		// region unchanged and the offset at 0.
		switch (modType - 93)
		{
			case DeviceType.Dummy:
				links[0].region = 117;
				// Example: module 2 gives 2 * 518 + 13568 + 6 = 14610.
				offset = _modIndex * 518 + 13568 + 6;
				break;
			case DeviceType.Padu8:
				links[0].region = 8;
				// Example: module 1 gives 257 + 14464 + 13 = 14734.
				offset = _modIndex * 257 + 14464 + 13;
				break;
			case DeviceType.Padu16:
				links[0].region = 9;
				offset = _modIndex * 518 + 13568 + 6;
				break;
			case DeviceType.Padu32:
				break;
			case DeviceType.Sm64:
				break;
			case DeviceType.Virtual:
				break;
			case DeviceType.Modbus_Int:
				break;
			case DeviceType.Modbus_Real:
				break;
			case DeviceType.Modbus_Dig512:
				break;
			case DeviceType.Vip_Int:
				break;
			case DeviceType.Vip_Real:
				break;
			case DeviceType.Sisteam_Int:
				break;
			case DeviceType.Sisteam_Real:
				break;
			case DeviceType.qualeliaLogic:
				break;
			case DeviceType.toPda:
				break;
			case DeviceType.Padu8O:
				break;
			case DeviceType.Wago:
				links[0].region = 55;
				// Example: module 2 gives 2 * 1038 + 14592 + 14 = 16682.
				offset = _modIndex * 1038 + 14592 + 14;
				break;
			case DeviceType.OPC:
				break;
			case DeviceType.Sm64_SD16:
				break;
			case DeviceType.SM128:
				break;
			case DeviceType.Simolink:
				break;
			case DeviceType.DPM64:
				break;
			case DeviceType.DDCSM:
				break;
			case DeviceType.OldPadu32:
				break;
			case DeviceType.RM:
				break;
			case DeviceType.RM_Dig512:
				break;
			case DeviceType.L2BInt:
				break;
			case DeviceType.L2BDig512:
				break;
			case DeviceType.L2BReal:
				break;
			case DeviceType.L2BS7Real:
				break;
			case DeviceType.L2BS7Req:
				break;
			case DeviceType.FobFast:
				break;
			case DeviceType.FobAlarm:
				break;
			case DeviceType.Dig40:
				break;
			case DeviceType.DGM200P:
				break;
			case DeviceType.DGM200P_Dig512:
				links[0].region = 129;
				offset = _modIndex * 518 + 13568 + 6;
				break;
			default:
				break;
		}

		// Each signal's offset is the base plus its own Address; the foreach casts require the
		// lists to hold these signal types.
		foreach (AnalogSignal4 analog in links[0].Analog)
			analog.offset = offset + analog.Address;

		foreach (DigitalSignal2 digital in links[0].Digital)
			digital.offset = offset + digital.Address;
	}
	#region ISignalModule Members

	public virtual bool IsAddressOrBitNr(string fieldName)
	{
		// Case-insensitive match on the two fields that fix a signal's position.
		return (string.Compare(fieldName, "Address", true) == 0 ||
				string.Compare(fieldName, "BitNr", true) == 0);
	}

	/// <summary>
	/// Renumbers every signal after the given one so that they follow it without gaps; the given
	/// signal keeps its own Address and BitNr. Nothing happens for null or for a signal not found
	/// in this module's list.
	/// </summary>
	public virtual void ShiftFollowingAddresses(string fieldName, SignalBase signal)
	{
		AnalogSignal4[] sigList;
		int i;

		//store original destination
		int oldAddress;

		DigitalSignal2 actDig;
		DigitalSignal2 prevDig;

		AnalogSignal4 actAnalog;

		int index;

		if (signal == null)
			return;

		if (signal.Digital)
		{
			if (IsModbusGeneric()) // dig512 like protocol
			{
				// Modbus generic uses 16 bits per word and a word step of 2; for example, after a
				// signal at 64 bit 15, the next signals become 66/0 and 66/1.
				DigitalSignal2[] dig512List = links[0].Digital as DigitalSignal2[];
				index = Array.IndexOf(dig512List, signal);
				if (index < 0)
					return;

				prevDig = dig512List[index];


				oldAddress = prevDig.Address;
				int prevBit = prevDig.BitNr;

				const int MaxBit = 15;
				const int IncrValue = 2;

				//iterate through all destinations
				for (i = index + 1; i < dig512List.Length; ++i)
				{
					//get next destination
					actDig = dig512List[i];

					//calculate next theoretical destination
					prevBit += 1;

					if (prevBit > MaxBit)
					{
						prevBit = 0;
						oldAddress += IncrValue;
					}

					actDig.BitNr = prevBit;
					actDig.Address = oldAddress;

					//set next dest to next theoretical dest
					prevDig = actDig;
				}
			}
			else
			{
				// Other types use 32 bits per word and a step of 4, so after 64 bit 31 the next
				// signal is 68 bit 0.
				SignalBase[] dig5050List = links[0].Digital;
				index = Array.IndexOf(dig5050List, signal);
				if (index < 0)
					return;

				actDig = dig5050List[index] as DigitalSignal2;
				int actBit = actDig.BitNr;
				oldAddress = actDig.Address;

				const int MaxBit = 31;
				const int IncrValue = 4;

				//iterate through all destinations
				for (i = index + 1; i < dig5050List.Length; ++i)
				{
					actBit += 1;
					if (actBit > MaxBit)
					{
						actBit = 0;
						oldAddress += IncrValue;
					}

					(dig5050List[i] as DigitalSignal2).BitNr = actBit;
					(dig5050List[i] as DigitalSignal2).Address = oldAddress;
				}
			}
		}
		else
		{
			sigList = (AnalogSignal4[])links[0].Analog;
			index = Array.IndexOf(sigList, signal);
			if (index < 0)
				return;

			actAnalog = sigList[index];

			oldAddress = actAnalog.Address;

			//iterate through all destinations
			for (i = index + 1; i < sigList.Length; ++i)
			{
				// Each address is the previous address plus the increment for the previous
				// signal's type, so mixed data types are packed back to back.
				oldAddress += SignalBase.Incr[(int)actAnalog.Type];
				sigList[i].Address = oldAddress;

				actAnalog = sigList[i];
			}
		}

	}
	#endregion

	internal override void SerializeSettings(bool isLoading, SettingsSerializer serializer)
	{
		// One method serves both directions through isLoading; the base settings are exchanged
		// first, then the digital swap flag under key 61.
		base.SerializeSettings(isLoading, serializer);

		serializer.Exchange(isLoading, 61, ref bSwapDigitals, bSwapDigitals);
	}

	// init links and signals
	protected override void CreateLinks()
	{
		// Default layout: a single primary link with 32 Real analog signals at addresses 0, 2, up
		// to 62, followed by 32 digitals starting at 64.
		links = new  SignalLink[1];
		ModuleLink6 linkLocal = new ModuleLink6(this, String.Empty, LinkDirection.Primary);
		links[0] = linkLocal;

		linkLocal.Analog = new AnalogSignal4[32];
		for (int i = 0; i < 32; ++i)
			linkLocal.Analog[i] = new AnalogSignal4(linkLocal, i, i * 2, IoDataType.Real);

		linkLocal.Digital = new DigitalSignal2[32];

		// Modbus generic spreads the 32 bits over two words, so i = 17 gives address 66 bit 1;
		// other types place all 32 bits in one word at 64, using bits 0 to 31.
		if (IsModbusGeneric())
			for (int i = 0; i < 32; ++i)
				linkLocal.Digital[i] = new BitOutput(linkLocal, i, (i / 16) * 2 + 64, i % 16);
		else
			for (int i = 0; i < 32; ++i)
				linkLocal.Digital[i] = new DigitalSignal2(linkLocal, i, 64, i);
	}

	protected int GetSignalCount()
	{
		// Uses the same minus-93 matching as UpdateSignalOffsets; the types that get a base offset
		// there return a count here, and all others return 0.
		switch (modType - 93)
		{
			case DeviceType.Dummy:
			case DeviceType.Padu16:
			case DeviceType.DGM200P_Dig512:
				return 512;
			case DeviceType.Padu8:
				return 244;
			case DeviceType.Wago:
				return 1024;
			case DeviceType.Padu32:
			case DeviceType.Sm64:
			case DeviceType.Virtual:
			case DeviceType.Modbus_Int:
			case DeviceType.Modbus_Real:
			case DeviceType.Modbus_Dig512:
			case DeviceType.Vip_Int:
			case DeviceType.Vip_Real:
			case DeviceType.Sisteam_Int:
			case DeviceType.Sisteam_Real:
			case DeviceType.qualeliaLogic:
			case DeviceType.toPda:
			case DeviceType.Padu8O:
			case DeviceType.OPC:
			case DeviceType.Sm64_SD16:
			case DeviceType.SM128:
			case DeviceType.Simolink:
			case DeviceType.DPM64:
			case DeviceType.DDCSM:
			case DeviceType.OldPadu32:
			case DeviceType.RM:
			case DeviceType.RM_Dig512:
			case DeviceType.L2BInt:
			case DeviceType.L2BDig512:
			case DeviceType.L2BReal:
			case DeviceType.L2BS7Real:
			case DeviceType.L2BS7Req:
			case DeviceType.FobFast:
			case DeviceType.FobAlarm:
			case DeviceType.Dig40:
			case DeviceType.DGM200P:
			default:
				return 0;
		}
	}

	protected bool IsModbusGeneric()
	{
		// Compares modType directly, without the 93 shift that the switches use.
		return (modType == DeviceType.Modbus_Gen);
	}
}
