/*
 * Models signal-source modules that hand out byte offsets and bit numbers in a shared data area.
 * SignalSourceBase keeps the analog and digital signal lists, copies them into its single link
 * through Reset, and saves and restores the signal counts as XML. Dgm200Source splits the space
 * into non-overlapping ranges, each filled with analog dwords from its start and digital dwords
 * from its end. HpciSm128Source keeps one cursor pair over a rack. It can place digital bits in a
 * separate digital area first, and can map PC offsets into an FOB layout. Callers must request
 * analogs and digitals in the order they are placed, because each request moves a shared cursor.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

[Serializable]
public abstract class SignalSourceBase : ModuleBase, IDeviceSession
{
	/// <summary>
	/// Working lists of SignalItem objects, exposed through DeviceAnalogSignals; Reset copies them
	/// into links[0].Analog.
	/// </summary>
	protected System.Collections.ArrayList analogList;
	/// <summary>
	/// Working lists of BitItem objects; Reset copies them into links[0].Digital.
	/// </summary>
	protected System.Collections.ArrayList digitalList;

	[return : MarshalAs(UnmanagedType.U1)]
	public abstract bool TryProcess(int cpuNo, SignalBase signal, int hpciOffset, int length);

	public abstract void AppendStatus(StringBuilder builder);

	public SignalSourceBase(IoConfig gl, DeviceType dt) : base(gl, dt)
	{
		analogList = new System.Collections.ArrayList();
		digitalList = new System.Collections.ArrayList();
	}

	public override bool IsDeletable {
		[return: MarshalAs(UnmanagedType.U1)]
		get { return true; }
	}

	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection dir)
	{
		ColumnDescriptor[] columns = null;
		columns = new ColumnDescriptor[5];
		columns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.06f);
		columns[1] = new ColumnDescriptor("HPCiSymbol", "HPCiSymbol", EditorKind.ReadOnlyTextEdit, 0.38f);
		columns[2] = new ColumnDescriptor("Address", "Address", EditorKind.ReadOnlyTextEdit, 0.1f);
		columns[3] = new ColumnDescriptor("DataTypeString", "DataType", EditorKind.ReadOnlyTextEdit, 0.1f);
		columns[4] = new ColumnDescriptor("DataValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.36f);
		return columns;
	}

	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection dir)
	{
		ColumnDescriptor[] columns = null;
		columns = new ColumnDescriptor[5];
		columns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.06f);
		columns[1] = new ColumnDescriptor("HPCiSymbol", "HPCiSymbol", EditorKind.ReadOnlyTextEdit, 0.4f);
		columns[2] = new ColumnDescriptor("Address", "Address", EditorKind.ReadOnlyTextEdit, 0.1f);
		columns[3] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.ReadOnlyTextEdit, 0.08f);
		columns[4] = new ColumnDescriptor("DataValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.36f);
		return columns;
	}

	/// <summary>
	/// Needs links[0] to exist, so CreateLinks must have run first. The ArrayLists stay the
	/// editable source, and the link gets array snapshots of them.
	/// </summary>
	public virtual void Reset()
	{
		SignalItem[] analogs = null;
		BitItem[] digitals = null;
		analogs  = (SignalItem[]) analogList.ToArray(typeof(SignalItem));
		links[0].Analog = analogs;
		digitals = (BitItem[]) digitalList.ToArray(typeof(BitItem));
		links[0].Digital = digitals;

		//fill timebase
		int timebase = 10000000;
		// Pass 0 scans the analog array and pass 1 the digital array, through their shared
		// SignalBase type.
		for (int i = 0; i < 2; i++)
		{
			SignalBase[] lst = null;
			if (i == 0)
				lst = analogs;
			else lst = digitals;

			for(int j = 0; j < lst.Length; j++)
			{
				SignalBase o = lst[j];
				if (o.Active && o.Timebase < timebase)
					timebase = o.Timebase;
			}
		}

		Timebase = timebase;
	}

	public virtual System.Collections.ArrayList DeviceAnalogSignals
	{
		get { return analogList; }
	}

	public virtual System.Collections.ArrayList DeviceDigitalSignals
	{
		get { return digitalList; }
	}

	/// <summary>
	/// Makes one primary link with empty arrays, so Reset, SaveToXml and LoadFromXml can read
	/// links[0] lengths before any signal exists.
	/// </summary>
	protected override void CreateLinks()
	{
		links = new SignalLink[1];
		links[0] = new SignalLink(this, String.Empty, LinkDirection.Primary);
		links[0].Analog  = new SignalItem[0];
		links[0].Digital = new BitItem[0];
	}

	protected override System.Xml.XmlElement SaveToXml(System.Xml.XmlDocument doc, bool isTask, bool bStoreIDs)
	{
		System.Xml.XmlElement e = null;
		// The base call always gets false for bStoreIDs; the IDs are written here through
		// AppendSME, after the counts.
		e = base.SaveToXml(doc, isTask, false);
		qualelia.Utility.XmlHelper.AddElement(e, "NrAnalogSignals"	, links[0].Analog.Length);
		qualelia.Utility.XmlHelper.AddElement(e, "NrDigitalSignals"	, links[0].Digital.Length);
		if (bStoreIDs)
			AppendSME(doc, isTask, e);
		return e;
	}

	protected override void LoadFromXml(System.Xml.XmlNode node, int version, bool loadIDs, bool IDsOnly)
	{
		// The current lengths are the defaults when an element is missing. Resizing runs before
		// base.LoadFromXml, so the link holds that many slots before the base loader fills them.
		int nrAnalogs		= qualelia.Utility.XmlHelper.LoadElementInt(node,	"NrAnalogSignals",			links[0].Analog.Length);
		ResizeAnalogSignals(0, nrAnalogs);
		int nrDigitals		= qualelia.Utility.XmlHelper.LoadElementInt(node,	"NrDigitalSignals",			links[0].Digital.Length);
		ResizeDigitalSignals(0, nrDigitals);

		base.LoadFromXml (node, version, loadIDs, IDsOnly);
	}

	/// <summary>
	/// The top byte becomes a character and the low 24 bits a decimal number padded to at least
	/// five digits. Example: 0x4D00002A gives 'M' + "00042" = "M00042".
	/// </summary>
	protected string FormatSignalId(uint registry)
	{
		string address;
		char chReg = (char) (registry >> 24);
		uint dwReg = registry & 0xffffff;
		address = chReg + dwReg.ToString("d5");
		return address;
	}
}

[Serializable]
public partial class Dgm200Source : SignalSourceBase
{
	/// <summary>
	/// Stored through TimeClass, whose setter also rebuilds the display name from the device type
	/// and this value.
	/// </summary>
	protected int timeClass;
	/// <summary>
	/// DataRange objects, none of which overlaps another; FindOrAddRange adds to this list.
	/// </summary>
	protected System.Collections.ArrayList ranges;

	public Dgm200Source(IoConfig gl, DeviceType dt) : base(gl, dt)
	{
		ranges = new System.Collections.ArrayList();
	}

	public int TimeClass
	{
		get { return timeClass; }
		set
		{
			timeClass = value;
			string timeclass = Localizer.GetString("TimeClass");
			this.name = String.Format("{0} ({1} {2})",
			ModuleCatalog.deviceTypes[(int)modType].DisplayName, timeclass, timeClass.ToString());
		}
	}

	/// <summary>
	/// Returns the range that matches offset and size exactly, so signals with the same range share
	/// its cursors. Otherwise it throws ConfigException if the new span overlaps any stored range.
	/// Example: with [0,16) stored, (0,16) returns it, (8,16) throws, and (16,8) adds a new range.
	/// </summary>
	protected DataRange FindOrAddRange(int offset, int size)
	{
		DataRange curRange = null;
		int ctr;
		DataRange r = null;
		for(ctr = 0; ctr < ranges.Count; ++ctr)
		{
			curRange = (DataRange) ranges[ctr];
			if (curRange.Offset == offset && curRange.Size == size)
				return curRange;

			// The three tests match a start inside the range, an end inside it, or a span that
			// covers it completely.
			if (
				( offset   >= curRange.Offset) && (offset           < (curRange.Offset + curRange.Size)) ||
				( offset+size> curRange.Offset) && (offset +size   <= (curRange.Offset + curRange.Size)) ||
				( offset   <= curRange.Offset) && ((offset + size)  >= (curRange.Offset + curRange.Size))
				)
			{
				// partially overlapping data ranges are not supported, because of the different accesses
				qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug, "Partially overlapping data ranges are not supported on DGM200P");
				throw new ConfigException("HPCiErrorDGMPartialOverlap");
			}
			//else, no overlap, next iteration
		}
		r = new DataRange(offset, size);
		ranges.Add(r);
		return r;
	}

	[Serializable]
	protected class DataRange
	{
		public int Offset; //offset
		public int Size;

		/// <summary>
		/// Next free analog byte offset; it grows upward by 4.
		/// </summary>
		protected int curAnalogOffset;
		/// <summary>
		/// Start of the lowest digital dword handed out; it moves down by 4. The free space lies
		/// between the two cursors.
		/// </summary>
		protected int curDigitalOffset;
		protected int curBitNr, curCpuId;

		//1 range will be mapped in HPCi data-space from
		// [offset, offset+size]
		public DataRange(int _offset, int _size)
		{
			Offset = _offset;
			Size   = _size ;
			//analogs are filled from the start of the range, digitals from its end
			curAnalogOffset = _offset;
			curDigitalOffset= _offset + _size;
			// Starting at 31 makes the first NextDigitalOffset call open a new dword.
			curBitNr = 31;
			curCpuId = 0;
		}

		/// <summary>
		/// Returns the current analog cursor and moves it up one dword, or returns -1 once it has
		/// reached the digital cursor. Example: range (0,8) with one digital dword at 4 gives
		/// analog 0, then -1.
		/// </summary>
		public int NextAnalogOffset()
		{
			// check if we still have space in the analog area
			int ret;
			if (curAnalogOffset < curDigitalOffset)
			{
				curAnalogOffset += 4;
				ret = curAnalogOffset - 4;
			}
			else
				ret = -1;
			return ret;
		}

		/// <summary>
		/// Packs up to 32 bits per dword for one CPU. A new dword is opened one step below the last
		/// when the bits run out or the CPU changes. The bit number goes out through iBitNr and the
		/// dword offset is returned, or -1 when the dword would drop below the analog cursor.
		/// </summary>
		public unsafe int NextDigitalOffset(int cpu, int* iBitNr)
		{
			int ret;
			//trivial case, there's no reason to change these numbers, so just quickly return
			if (cpu == curCpuId && curBitNr < 31)
			{
				++curBitNr;
				*iBitNr = curBitNr;

				ret = curDigitalOffset;
			}
			else
			{
				// there are 2 reasons why we end up here
				// - curbitnr >= 31
				// - cpu != curCpuId

				// in both cases, we must go to a new dword
				curDigitalOffset -= 4;

				//check if  enough space
				if (curDigitalOffset >= curAnalogOffset)
				{
					//done
					curBitNr = 0;
					// Remembering the CPU stops bits of different CPUs from sharing a dword.
					curCpuId = cpu;
					*iBitNr = 0;
					
					ret = curDigitalOffset;
				}
				else
					ret = -1;
			}

			return ret;
		}

	}

}

[Serializable]
public partial class HpciSm128Source : SignalSourceBase
{

	//these are the offsets per Rack
	protected int pcAnaBaseOffset;
	protected int pcDigBaseOffset;

	//these are the offsets per Rack
	protected int hpciAnaBaseOffset;
	protected int hpciDigBaseOffset;

	/// <summary>
	/// Upper limit of the analog cursor while digital bits still go to the separate digital area.
	/// It is also where the digital cursor jumps when that area is full.
	/// </summary>
	protected int endOffset;
	/// <summary>
	/// When it is not zero, PC addresses are remapped into the FOB layout; zero leaves them
	/// unchanged.
	/// </summary>
	protected int pcFobDOffset;

	protected int curAnalogOffset;
	protected int curDigitalOffset;
	protected int curBitNr;
	protected int curCpuId;
	protected int curTimeClass;

	//use this start from the first DWORD of the analog range, from starting from the end of the digital one
	protected bool bUsingDigitalSpace;

	public HpciSm128Source(IoConfig gl) : base(gl, DeviceType.HPCiDataSM128)
	{}

	/// <summary>
	/// Adds a hidden TimeClass column to the base layout and narrows the CurrentValue column to
	/// make room.
	/// </summary>
	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection dir)
	{
		ColumnDescriptor[] columns = null;
		columns = new ColumnDescriptor[6];
		columns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.1f);
		columns[1] = new ColumnDescriptor("HPCiSymbol", "HPCiSymbol", EditorKind.ReadOnlyTextEdit, 0.38f);
		columns[2] = new ColumnDescriptor("Address", "Address", EditorKind.ReadOnlyTextEdit, 0.1f);
		columns[3] = new ColumnDescriptor("DataTypeString", "DataType", EditorKind.ReadOnlyTextEdit, 0.1f);
		columns[4] = new ColumnDescriptor("DataValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.32f);
		columns[5] = new ColumnDescriptor("TimeClass", "TimeClass", EditorKind.ReadOnlyTextEdit, 0f, 0, true);
		return columns;
	}

	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection dir)
	{
		ColumnDescriptor[] columns = null ;
		columns = new ColumnDescriptor[6];
		columns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.1f);
		columns[1] = new ColumnDescriptor("HPCiSymbol", "HPCiSymbol", EditorKind.ReadOnlyTextEdit, 0.4f);
		columns[2] = new ColumnDescriptor("Address", "Address", EditorKind.ReadOnlyTextEdit, 0.1f);
		columns[3] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.ReadOnlyTextEdit, 0.08f);
		columns[4] = new ColumnDescriptor("DataValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.32f);
		columns[5] = new ColumnDescriptor("TimeClass", "TimeClass", EditorKind.ReadOnlyTextEdit, 0f, 0, true);
		return columns;
	}

	/// <summary>
	/// Uses FobLinkModule instead of SignalLink for the single primary link.
	/// </summary>
	protected override void CreateLinks()
	{
		links = new FobLinkModule[1];
		links[0] = new FobLinkModule(this, String.Empty, LinkDirection.Primary);
		links[0].Analog  = new SignalItem[0];
		links[0].Digital = new BitItem[0];
	}

	/// <summary>
	/// Remaps the PC analog address into the FOB layout. Dword index n goes to block 3 - n/16, of
	/// 72 bytes, at slot n%16. Example: relative offset 20 gives n = 5, so pcFobDOffset + 3*72 + 20
	/// = pcFobDOffset + 236. Index 16 gives pcFobDOffset + 144. A -1 from NextAnalogAddress passes
	/// through unchanged.
	/// </summary>
	protected unsafe int GetPcAnalogAddress(int* hpciOffset)
	{
		int paircomOff = NextAnalogAddress(hpciOffset);
		int fobOffset;
		//check if we are using FOB
		if (pcFobDOffset != 0 && paircomOff >= 0)
		{
			//calculate analog relative offset
			int analogOffset = paircomOff - pcAnaBaseOffset;

			int nrAnalog = analogOffset / 4;

			//get FOB offset
			fobOffset = (pcFobDOffset + (3 - nrAnalog / 16) * 72 + (nrAnalog % 16) * 4);
		}
		else
			fobOffset = paircomOff;
		return fobOffset;
	}

	protected unsafe int NextAnalogAddress(int* hpciOffset)
	{
		// check if we still have space in the analog area
		int ret = 0;
		// While the digital area is in use, analogs may fill the space up to endOffset. After
		// that, the limit is the digital cursor coming down from the top.
		if (bUsingDigitalSpace && curAnalogOffset < endOffset || !bUsingDigitalSpace && curAnalogOffset < curDigitalOffset)
		{
			curAnalogOffset += 4;

			//get HPCi offset
			*hpciOffset = hpciAnaBaseOffset + curAnalogOffset - 4;

			// Returns the PC address and writes the HPCi address through the pointer, both from
			// the same relative offset.
			ret = pcAnaBaseOffset + curAnalogOffset - 4;
		}
		else
			ret = -1;

		return ret;
	}

	/// <summary>
	/// Same as NextDigitalAddress, but remaps a non-negative result into the FOB layout. In the
	/// digital area the first dword goes to +280 and the second to +208. Inside the analog area the
	/// same 16-per-block formula as the analog addresses is used.
	/// </summary>
	protected unsafe int GetPcDigitalAddress(int cpu, int timeClass, int* bitMask, int* hpciOffset, int* fobBitMask)
	{
		int ret;
		ret = NextDigitalAddress(cpu, timeClass, bitMask, hpciOffset, fobBitMask);
		if (pcFobDOffset != 0 && ret >= 0)
		{
			if (bUsingDigitalSpace)
			{
				int digOffset = ret - pcDigBaseOffset;
				if (digOffset == 0)
					ret = pcFobDOffset + 280;
				else
					ret = pcFobDOffset + 208;
			}
			else
			{
				int pcOff = ret - pcAnaBaseOffset;
				int nrAnalog = pcOff / 4;

				//get FOB offset
				ret = (pcFobDOffset + (3 - nrAnalog / 16) * 72 + (nrAnalog % 16) * 4);
			}
		}
		return ret;
	}

	// part of the digital stuff, just as to avoid duplicate code
	protected unsafe int NextDigitalAddress(int cpu, int timeClass, int* bitMask, int *hpciOff, int* fobBitMask)
	{
		int ret;
		//trivial case, there's no reason to change these numbers, so just quickly return
		if (cpu == curCpuId && timeClass == curTimeClass && curBitNr < 31)
		{
			++curBitNr;
			*bitMask = 1 << curBitNr;
			if (bUsingDigitalSpace == true)
			{
				*fobBitMask = (int) BitMaskConverter.ToFobMask((uint) *bitMask);
				*hpciOff = hpciDigBaseOffset + curDigitalOffset;
				ret = pcDigBaseOffset + curDigitalOffset;
			}
			else
			{
				*fobBitMask = *bitMask;
				*hpciOff = hpciAnaBaseOffset + curDigitalOffset;
				ret = pcAnaBaseOffset + curDigitalOffset;
			}
		}
		else
		{

			// there are 2 reasons why we end up here
			// - curbitnr >= 31
			// - cpu != curCpuId

			//start the next one
			curBitNr = 0;
			curCpuId = cpu;
			curTimeClass = timeClass;
			if (bUsingDigitalSpace == true)
			{
				// The digital area takes two dwords (relative 0 and 4). Reaching 8 moves the
				// cursor to endOffset and turns the flag off. Control then falls through, so the
				// decrement below gives the top dword of the analog space.
				curDigitalOffset += 4;
				//check if range if filled
				if (curDigitalOffset >= 8)
				{
					curDigitalOffset = endOffset;
					bUsingDigitalSpace = false;
				}
				else
				{
					*bitMask = 1 << curBitNr;
					*fobBitMask = (int) BitMaskConverter.ToFobMask((uint) *bitMask);
					*hpciOff = hpciDigBaseOffset + curDigitalOffset;
					ret = pcDigBaseOffset + curDigitalOffset;
					return ret;
				}
			}
			curDigitalOffset -= 4;
			
			//check if  enough space
			if (curDigitalOffset >= curAnalogOffset)
			{
				//done
				*bitMask = 1 << curBitNr;
				*fobBitMask = *bitMask;
				*hpciOff = hpciAnaBaseOffset + curDigitalOffset;
				ret = pcAnaBaseOffset + curDigitalOffset;
			}
			else
				ret = -1;
		}
		return ret;
	}

}
