/*
 * Configures a generic TCP module: one primary link of AnalogSignal4 and DigitalSignal2 signals
 * placed at byte addresses, plus a source IPv4 address and a port. The count setters grow or
 * shrink the signal arrays and give new signals addresses that follow the last existing one.
 * ReflowAddresses repacks the signals after an edited one. UpdateSignalOffsets turns each address
 * into an offset inside region 120, within the 4096-byte block chosen by connIndex. The address
 * and port persist through both SerializeSettings and the XML save/load pair, and on load they
 * pass through the validating property setters.
 */
using System;
using System.ComponentModel;
using System.Xml;

using qualelia;
using qualelia.Utility;


[Serializable]
public class TcpModule : ModuleBase , IConfigurable, ISignalModule
{		
	protected uint sourceAddr;
	protected uint portNr;
	/// <summary>
	/// UpdateSignalOffsets clamps this to 0..63 and multiplies it by 4096 to pick the block offset.
	/// </summary>
	protected int  connIndex;

	public TcpModule(IoConfig config) : base(config, DeviceType.GenTcp)
	{
		// The defaults go through the setters, so the address is packed and the port is clamped
		// exactly as user input would be.
		SourceAddressAsString = "127.0.0.1";
		PortNr = 5010;
		connIndex = 0;
	}

	[ValueName("ReflMemModule.NrAnalogSignals")]
	virtual public int NrAnalogSignals
	{
		get
		{
			int ret = links[0].Analog.Length;				
				
			return ret;
		}
		set
		{
			// Counts below 0 or above 1000 are ignored silently, and an unchanged count does
			// nothing.
			if (value < 0 || value > 1000)
				return;
			
			if (value == links[0].Analog.Length)
				return;

			// The first min(old, new) signals are copied over unchanged.
			ScaledSignal [] newAnalog = new AnalogSignal4[value];

			Array.Copy(links[0].Analog,newAnalog,Math.Min(value,links[0].Analog.Length));
			
			// When shrinking, the dropped tail signals get offset -1 before the array is replaced.
			// For example, going from 5 to 3 gives diff = 2, so indices 3 and 4 are marked.
			int diff = links[0].Analog.Length-value;
			if (diff > 0)
			{
				for (int i = links[0].Analog.Length-diff;i<links[0].Analog.Length;i++)
					((AnalogSignal4)links[0].Analog[i]).offset = -1;
			}
			else
			{
				// When growing, new signals start right after the last one, at its address plus
				// SignalBase.Incr for its type, and each further one is a Float 4 bytes on. If the
				// last signal is at 124 and Incr is 4, the new ones land at 128, 132, and so on.
				// An empty array starts at 0.
				int address = 0;
				if (links[0].Analog.Length > 0)
				{
					AnalogSignal4 last = (AnalogSignal4)links[0].Analog[links[0].Analog.Length-1];
					address = last.Address+SignalBase.Incr[(int)last.Type];
				}
				int diffEnd = links[0].Analog.Length;
				for (int i = links[0].Analog.Length;i<newAnalog.Length;i++)
					newAnalog[i] = new AnalogSignal4(links[0],i,address+(i-diffEnd)*4,IoDataType.Float);
			}

			links[0].Analog = newAnalog;
		}
	}

	[ValueName("ReflMemModule.NrDigitalSignals")]
	virtual public int NrDigitalSignals
	{
		get
		{
			int ret = links[0].Digital.Length;				

			return ret;
		}
		set
		{
			if (value < 0 || value > 1000)
				return;
			
			if (value == links[0].Digital.Length)
				return;

			SignalBase [] newDigital = new DigitalSignal2[value];

			Array.Copy(links[0].Digital,newDigital,Math.Min(value,links[0].Digital.Length));
			
			int diff = links[0].Digital.Length-value;
			if (diff > 0)
			{
				for (int i = links[0].Digital.Length-diff;i<links[0].Digital.Length;i++)
					((DigitalSignal2)links[0].Digital[i]).offset = -1;
			}
			else
			{
				// New digitals continue from the bit after the last one, wrapping from bit 31 to
				// bit 0 of the next 4-byte word. If the last is at 128, bit 30, then tdif 0 gives
				// 128 bit 31 and tdif 1 gives 132 bit 0. An empty array starts at address 0, bit
				// 0.
				int address = 0;
				int bitNr = 0;
				if (links[0].Digital.Length > 0)
				{
					DigitalSignal2 last = (DigitalSignal2)links[0].Digital[links[0].Digital.Length-1];
					address = last.Address;
					bitNr = last.BitNr;
					if (bitNr == 31)
					{
						address+=4;
						bitNr = 0;
					}
					else
						bitNr++;
				}
				int diffEnd = links[0].Digital.Length;
				for (int i = links[0].Digital.Length;i<newDigital.Length;i++)
				{
					int tdif = i - diffEnd;
					newDigital[i] = new DigitalSignal2(links[0],i,address+((bitNr+tdif)/32)*4,(bitNr+tdif)%32);
				}
			}

			links[0].Digital = newDigital;
		}
	}	

	[ValueName("GenTcp.SourceAddress")]
	public string SourceAddressAsString
	{
		get
		{
			// Prints the octets from the low byte upward, which reverses the packing done in the
			// setter.
			return 
				(sourceAddr&0xff).ToString()+"."+
				((sourceAddr>>8)&0xff).ToString()+"."+
				((sourceAddr>>16)&0xff).ToString()+"."+
				((sourceAddr>>24)&0xff).ToString();
		}
		set
		{
			// Null, empty, or fewer than four dot-separated parts leave the address unchanged, and
			// any parts after the fourth are ignored. Each part is masked to 8 bits, so "300"
			// becomes 44.
			if (string.IsNullOrEmpty(value))
				return;

			value = value.Trim();

			string [] parts = value.Split('.');

			if (parts.Length < 4)
				return;
			// The whole expression is evaluated before the assignment, so a part that fails to
			// parse (non-numeric, negative or too large) throws first, and the previous address is
			// kept.
			try
			{
				sourceAddr =
					((uint.Parse(parts[3])&0xff)<<24) |
					((uint.Parse(parts[2])&0xff)<<16) |
					((uint.Parse(parts[1])&0xff)<<8)  |
					((uint.Parse(parts[0])&0xff));
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// Reads and writes the packed value directly, without the string parsing or masking.
	/// </summary>
	public uint _Deleted
	{
		get { return sourceAddr; }
		set { sourceAddr = value; }
	}

	[ValueName("GenTcp.PortNr")]
	public uint PortNr
	{
		get
		{
			return portNr;
		}
		set
		{
			// Clamps the port to 1..65535, so 0 is stored as 1.
			portNr = Math.Max(1, Math.Min(65535,value));
		}
	}

	/// <summary>
	/// The mode argument is not used, and the eight widths add up to 1.0.
	/// </summary>
	override public ColumnDescriptor [] GetAnalogColumns(LinkDirection mode)
	{
		ColumnDescriptor [] propertyDescriptors = null;
		propertyDescriptors = new ColumnDescriptor[8];
		propertyDescriptors[0] = new ColumnDescriptor("Name","Name",
			EditorKind.NameCommentEdit , 0.38f);
		propertyDescriptors[1] = new ColumnDescriptor("Unit","Unit",
			EditorKind.TextEdit , 0.08f);
		propertyDescriptors[2] = new ColumnDescriptor("ScaleGain","Gain",
			EditorKind.GainOffsetEdit, 0.08f );
		propertyDescriptors[3] = new ColumnDescriptor("ScaleOffset","Offset",
			EditorKind.GainOffsetEdit , 0.08f );
		propertyDescriptors[4] = new ColumnDescriptor("Address","Address",
			EditorKind.HexEdit , 0.12f );
		propertyDescriptors[5] = new ColumnDescriptor("RawDataTypeString","DataType",
			EditorKind.ComboRawDataTypeEdit , 0.1f );
		propertyDescriptors[6] = new ColumnDescriptor("Active","Active",
			EditorKind.CheckEdit, 0.06f );
		propertyDescriptors[7] = new ColumnDescriptor("CurrentValue","CurrentValue",
			EditorKind.ReadOnlyTextEdit , 0.10f );
						
		return propertyDescriptors;
	}

	/// <summary>
	/// The widths add up to 1.0, and BitNr is edited with a 0..31 spin control.
	/// </summary>
	override public ColumnDescriptor [] GetDigitalColumns(LinkDirection mode)
	{
		ColumnDescriptor [] propertyDescriptors = null;
		propertyDescriptors = new ColumnDescriptor[5];
		propertyDescriptors[0] = new ColumnDescriptor("Name","Name",
			EditorKind.NameCommentEdit , 0.66f);
		propertyDescriptors[1] = new ColumnDescriptor("Address","Address",
			EditorKind.HexEdit , 0.12f );
		propertyDescriptors[2] = new ColumnDescriptor("BitNr","BitNr",
			EditorKind.SpinEdit_0_31_1, 0.08f );
		propertyDescriptors[3] = new ColumnDescriptor("Active","Active",
			EditorKind.CheckEdit, 0.06f );
		propertyDescriptors[4] = new ColumnDescriptor("CurrentValue","CurrentValue",
			EditorKind.ReadOnlyTextEdit , 0.08f );
		return propertyDescriptors;
	}
	virtual public bool IsAddressProperty(string strPropertyName)
	{
		// Case-insensitive match.
		return (string.Compare(strPropertyName,"Address",true) == 0 || string.Compare(strPropertyName,"BitNr",true) == 0);
	}
	/// <summary>
	/// called when an analog or digital signal has changed
	/// <param name="strPropertyName">The name of the property that has changed</param>
	/// <param name="changedSignal">The changed digital of analog signal</param>
	/// </summary>
	virtual public void ReflowAddresses(string strPropertyName,SignalBase changedSignal)
	{
		SignalLink link = links[0];		// default link => 1 link

		ScaledSignal[] analogs;
		SignalBase[] digitals = null;
		int diff, i;
		AnalogSignal4 last;
		DigitalSignal2     dlast;
		int address;
		int bit;


		analogs = null;
		last = null;

		// A null signal, or one that is not in the link's arrays, changes nothing. Signals before
		// the changed one are never touched.
		if (changedSignal != null)
		{
			if (changedSignal.Digital)
			{
				digitals = link.Digital;
				diff = Array.IndexOf(digitals,changedSignal);
				if (diff >= 0)
				{
					// Each following digital takes the next bit, rolling into the next 4-byte word
					// after bit 31. A change at 0x80 bit 31 moves the next signal to 0x84 bit 0,
					// the one after to bit 1, and so on.
					dlast = (DigitalSignal2)digitals[diff];
					bit = dlast.BitNr;
					address = dlast.Address;
					for (i = diff+1;i<digitals.Length;i++)
					{
						bit++;
						if (bit >= 32)
						{
							bit = 0;
							address+=4;
						}
						((DigitalSignal2)digitals[i]).BitNr  = bit;
						((DigitalSignal2)digitals[i]).Address = address;
					}
				}
			}
			else
			{
				analogs = link.Analog;
				diff = Array.IndexOf(analogs,changedSignal);
				if (diff >= 0)
				{
					// Each following analog is placed right after the previous one, stepping by
					// the Incr of that previous signal's type, because last advances every
					// iteration. Mixed data types are therefore packed with no gaps.
					last = (AnalogSignal4)analogs[diff];
					address = last.Address;
					for (i = diff+1;i<analogs.Length;i++)
					{
						address += SignalBase.Incr[(int)last.Type];
						((AnalogSignal4)analogs[i]).Address = address;
						last = (AnalogSignal4)analogs[i];
					}
				}
			}
		}			
	}

	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		PropertyDescriptorCollection ret               = null;
		PropertyDescriptorCollection props;
		PropertyDescriptor            descr;
      
		ret = null;			
		descr = null;		

		// Passing true skips any custom type description, so these are the reflected properties of
		// the instance. The four named ones are then added on top of the base set, wrapped with
		// the current bLocked state.
		props = TypeDescriptor.GetProperties(this,attributes,true);
		ret = base.GetProperties(attributes);


		descr = props["SwapMode"];
		ret.Add(new LockedPropertyDescriptor(descr,bLocked));

		descr = props["SwapDigitals"];
		ret.Add(new LockedPropertyDescriptor(descr,bLocked));		

		descr = props["SourceAddressAsString"];
		ret.Add(new LockedPropertyDescriptor(descr,bLocked));

		descr = props["PortNr"];
		ret.Add(new LockedPropertyDescriptor(descr,bLocked));

		return ret;

	}

	public override void UpdateSignalOffsets()
	{
		SignalLink link = links[0];

		// The region is always 120. Offsets are connIndex * 4096 + Address, so connIndex 2 with
		// address 0x10 gives 8192 + 16 = 8208.
		link.region = 120;

		connIndex = Math.Max(0,Math.Min(63,connIndex));
		int offs = connIndex * 4096;

		ScaledSignal[]  analogs = link.Analog;
		foreach (ScaledSignal aSig in analogs)
		{
			AnalogSignal4 anlg = (AnalogSignal4) aSig;
			anlg.offset = offs + anlg.Address;
		}
		
		SignalBase[]  digitals = link.Digital;
		foreach (SignalBase dSig in digitals)
		{
			DigitalSignal2 digi = (DigitalSignal2) dSig;
			digi.offset = offs + digi.Address;
		}
		
	}

	internal override void SerializeSettings(bool bstoring,SettingsSerializer serializer)
	{
		// Base settings are exchanged first, then tags 61, 74 and 73. The address travels as its
		// dotted string, limited to 100 characters.
		base.SerializeSettings(bstoring, serializer);

		serializer.Exchange(bstoring, 61, ref bSwapDigitals, bSwapDigitals);


		string tmpString = this.SourceAddressAsString;
		serializer.Exchange(bstoring, 74, ref  tmpString, tmpString, 100);

		uint tmpUint = this.portNr;
		serializer.Exchange(bstoring, 73, ref tmpUint, tmpUint, 0u, uint.MaxValue);

		// On load the values go through the property setters, so the address is parsed and the
		// port is clamped to 1..65535, even though the serializer itself accepts the full uint
		// range.
		if (bstoring == false)
		{
			this.SourceAddressAsString = tmpString;
			this.PortNr = tmpUint;
		}

	}


	/// <summary>
	/// creates the data links
	/// </summary>		
	protected override void CreateLinks()
	{
		// The analog signals are Floats at 0, 4, ... 124, and all 32 digitals share address 128
		// with bits 0..31, so each one fills a single bit of the word after the analog block.
		links = new SignalLink[1];
		links[0]   = new SignalLink(this,string.Empty,LinkDirection.Primary);
		links[0].Analog  = new AnalogSignal4[32];
		links[0].Digital = new DigitalSignal2[32];
		for (int i = 0;i<32;i++)
		{
			links[0].Analog[i]   = new AnalogSignal4(links[0],i,i*4,IoDataType.Float);
			links[0].Digital[i]  = new DigitalSignal2(links[0],i,128,i);
		}
	}
	
	override protected XmlElement SaveToXml(XmlDocument doc,  bool bShowSignals, bool bComplete)
	{
		XmlElement el = null;
		// The base is called with bComplete false, so the address and port are appended to the
		// element before AppendSME adds the rest when a complete save is requested.
		el = base.SaveToXml (doc, bShowSignals, false);

		XmlHelper.AddElement(el,"SourceAddress",this.SourceAddressAsString);
		uint tmp = this.portNr;
		XmlHelper.AddElement(el,"PortNr",tmp);


		if (bComplete)
		{
			this.AppendSME(doc,bShowSignals,el);
		}

		return el;			
	}

	override protected void LoadFromXml(XmlNode el, int nVersion,  bool bComplete , bool bLinkToggle)
	{	
		// The current values serve as defaults, so missing elements keep them. Both values pass
		// through the setters before the base loads its own data.
		this.SourceAddressAsString =  XmlHelper.LoadElementString(el,"SourceAddress",this.SourceAddressAsString);

		uint tmp = this.portNr;
		this.PortNr = XmlHelper.LoadElementUInt32(el,"PortNr",tmp);

		base.LoadFromXml(el, nVersion, bComplete, bLinkToggle);

	}

}
