/*
 * Builds, once in the static constructor, the fixed tables that PlcAddress uses to parse, format
 * and step through addresses. Each AddressType describes one file-type prefix: its default file
 * number, size, number base, element limit and data type. It may also point at a MemberInfo array
 * listing the named members of a structured element. The member arrays are filled first because
 * the address types reference them. All tables are public static arrays, so any change to them
 * affects every PlcAddress.
 */
using qualelia;

public class Plc5Addressing
{
	static Plc5Addressing()
	{
		// Each MemberInfo gives the member's offset within the element, a bit number for
		// single-bit members or -1 for whole-value members, the name matched in addresses, and a
		// data type. Single-bit members of one table share an offset and differ only by bit.
		Plc5Addressing.MemberInfo[] timerMembers = new Plc5Addressing.MemberInfo[5];
		timerMembers[0] = new Plc5Addressing.MemberInfo(0, 15, "EN", IoDataType.Digital);
		timerMembers[1] = new Plc5Addressing.MemberInfo(0, 14, "TT", IoDataType.Digital);
		timerMembers[2] = new Plc5Addressing.MemberInfo(0, 13, "DN", IoDataType.Digital);
		timerMembers[3] = new Plc5Addressing.MemberInfo(2, -1, "PRE", IoDataType.Integer);
		timerMembers[4] = new Plc5Addressing.MemberInfo(4, -1, "ACC", IoDataType.Integer);
		Plc5Addressing.Plc5TimerMembers = timerMembers;
		Plc5Addressing.MemberInfo[] counterMembers = new Plc5Addressing.MemberInfo[7];
		counterMembers[0] = new Plc5Addressing.MemberInfo(0, 15, "CU", IoDataType.Digital);
		counterMembers[1] = new Plc5Addressing.MemberInfo(0, 14, "CD", IoDataType.Digital);
		counterMembers[2] = new Plc5Addressing.MemberInfo(0, 13, "DN", IoDataType.Digital);
		counterMembers[3] = new Plc5Addressing.MemberInfo(0, 12, "OV", IoDataType.Digital);
		counterMembers[4] = new Plc5Addressing.MemberInfo(0, 11, "UN", IoDataType.Digital);
		counterMembers[5] = new Plc5Addressing.MemberInfo(2, -1, "PRE", IoDataType.Integer);
		counterMembers[6] = new Plc5Addressing.MemberInfo(4, -1, "ACC", IoDataType.Integer);
		Plc5Addressing.Plc5CounterMembers = counterMembers;
		Plc5Addressing.MemberInfo[] controlMembers = new Plc5Addressing.MemberInfo[10];
		controlMembers[0] = new Plc5Addressing.MemberInfo(0, 15, "EN", IoDataType.Digital);
		controlMembers[1] = new Plc5Addressing.MemberInfo(0, 14, "EU", IoDataType.Digital);
		controlMembers[2] = new Plc5Addressing.MemberInfo(0, 13, "DN", IoDataType.Digital);
		controlMembers[3] = new Plc5Addressing.MemberInfo(0, 12, "EM", IoDataType.Digital);
		controlMembers[4] = new Plc5Addressing.MemberInfo(0, 11, "ER", IoDataType.Digital);
		controlMembers[5] = new Plc5Addressing.MemberInfo(0, 10, "UL", IoDataType.Digital);
		controlMembers[6] = new Plc5Addressing.MemberInfo(0, 9, "IN", IoDataType.Digital);
		controlMembers[7] = new Plc5Addressing.MemberInfo(0, 8, "FD", IoDataType.Digital);
		controlMembers[8] = new Plc5Addressing.MemberInfo(2, -1, "LEN", IoDataType.Integer);
		controlMembers[9] = new Plc5Addressing.MemberInfo(4, -1, "POS", IoDataType.Integer);
		Plc5Addressing.Plc5ControlMembers = controlMembers;
		Plc5Addressing.MemberInfo[] blockMembers = new Plc5Addressing.MemberInfo[14];
		blockMembers[0] = new Plc5Addressing.MemberInfo(0, 15, "EN", IoDataType.Digital);
		blockMembers[1] = new Plc5Addressing.MemberInfo(0, 14, "ST", IoDataType.Digital);
		blockMembers[2] = new Plc5Addressing.MemberInfo(0, 13, "DN", IoDataType.Digital);
		blockMembers[3] = new Plc5Addressing.MemberInfo(0, 12, "ER", IoDataType.Digital);
		blockMembers[4] = new Plc5Addressing.MemberInfo(0, 11, "CO", IoDataType.Digital);
		blockMembers[5] = new Plc5Addressing.MemberInfo(0, 10, "EW", IoDataType.Digital);
		blockMembers[6] = new Plc5Addressing.MemberInfo(0, 9, "NR", IoDataType.Digital);
		blockMembers[7] = new Plc5Addressing.MemberInfo(0, 8, "TO", IoDataType.Digital);
		blockMembers[8] = new Plc5Addressing.MemberInfo(0, 7, "RW", IoDataType.Digital);
		blockMembers[9] = new Plc5Addressing.MemberInfo(2, -1, "RLEN", IoDataType.Integer);
		blockMembers[10] = new Plc5Addressing.MemberInfo(4, -1, "DLEN", IoDataType.Integer);
		blockMembers[11] = new Plc5Addressing.MemberInfo(6, -1, "FILE", IoDataType.Integer);
		blockMembers[12] = new Plc5Addressing.MemberInfo(8, -1, "ELEM", IoDataType.Integer);
		blockMembers[13] = new Plc5Addressing.MemberInfo(10, -1, "RGS", IoDataType.Integer);
		Plc5Addressing.Plc5BlockMembers = blockMembers;
		Plc5Addressing.MemberInfo[] msgMembers = new Plc5Addressing.MemberInfo[11];
		msgMembers[0] = new Plc5Addressing.MemberInfo(0, 9, "NR", IoDataType.Digital);
		msgMembers[1] = new Plc5Addressing.MemberInfo(0, 8, "TO", IoDataType.Digital);
		msgMembers[2] = new Plc5Addressing.MemberInfo(0, 7, "EN", IoDataType.Digital);
		msgMembers[3] = new Plc5Addressing.MemberInfo(0, 6, "ST", IoDataType.Digital);
		msgMembers[4] = new Plc5Addressing.MemberInfo(0, 5, "DN", IoDataType.Digital);
		msgMembers[5] = new Plc5Addressing.MemberInfo(0, 4, "ER", IoDataType.Digital);
		msgMembers[6] = new Plc5Addressing.MemberInfo(0, 3, "CO", IoDataType.Digital);
		msgMembers[7] = new Plc5Addressing.MemberInfo(0, 2, "EW", IoDataType.Digital);
		msgMembers[8] = new Plc5Addressing.MemberInfo(2, -1, "ERR", IoDataType.Integer);
		msgMembers[9] = new Plc5Addressing.MemberInfo(4, -1, "RLEN", IoDataType.Integer);
		msgMembers[10] = new Plc5Addressing.MemberInfo(6, -1, "DLEN", IoDataType.Integer);
		Plc5Addressing.Plc5MsgMembers = msgMembers;
		// The PID table has bit members at offsets 0 and 2, then float members from offset 4
		// upward in steps of 4. The last float, at 96, ends at 100, inside the size of 164 that PD
		// declares.
		Plc5Addressing.MemberInfo[] pidMembers = new Plc5Addressing.MemberInfo[42];
		pidMembers[0] = new Plc5Addressing.MemberInfo(0, 15, "EN", IoDataType.Digital);
		pidMembers[1] = new Plc5Addressing.MemberInfo(0, 9, "CT", IoDataType.Digital);
		pidMembers[2] = new Plc5Addressing.MemberInfo(0, 8, "CL", IoDataType.Digital);
		pidMembers[3] = new Plc5Addressing.MemberInfo(0, 7, "PVT", IoDataType.Digital);
		pidMembers[4] = new Plc5Addressing.MemberInfo(0, 6, "DO", IoDataType.Digital);
		pidMembers[5] = new Plc5Addressing.MemberInfo(0, 4, "SWM", IoDataType.Digital);
		pidMembers[6] = new Plc5Addressing.MemberInfo(0, 2, "CA", IoDataType.Digital);
		pidMembers[7] = new Plc5Addressing.MemberInfo(0, 1, "MO", IoDataType.Digital);
		pidMembers[8] = new Plc5Addressing.MemberInfo(0, 0, "PE", IoDataType.Digital);
		pidMembers[9] = new Plc5Addressing.MemberInfo(2, 12, "INI", IoDataType.Digital);
		pidMembers[10] = new Plc5Addressing.MemberInfo(2, 11, "SPOR", IoDataType.Digital);
		pidMembers[11] = new Plc5Addressing.MemberInfo(2, 10, "OLL", IoDataType.Digital);
		pidMembers[12] = new Plc5Addressing.MemberInfo(2, 9, "OLH", IoDataType.Digital);
		pidMembers[13] = new Plc5Addressing.MemberInfo(2, 8, "EWD", IoDataType.Digital);
		pidMembers[14] = new Plc5Addressing.MemberInfo(2, 3, "DVNA", IoDataType.Digital);
		pidMembers[15] = new Plc5Addressing.MemberInfo(2, 2, "DVPA", IoDataType.Digital);
		pidMembers[16] = new Plc5Addressing.MemberInfo(2, 1, "PVLA", IoDataType.Digital);
		pidMembers[17] = new Plc5Addressing.MemberInfo(2, 0, "PVHA", IoDataType.Digital);
		pidMembers[18] = new Plc5Addressing.MemberInfo(4, -1, "SP", IoDataType.Float);
		pidMembers[19] = new Plc5Addressing.MemberInfo(8, -1, "KP", IoDataType.Float);
		pidMembers[20] = new Plc5Addressing.MemberInfo(12, -1, "KI", IoDataType.Float);
		pidMembers[21] = new Plc5Addressing.MemberInfo(16, -1, "KD", IoDataType.Float);
		pidMembers[22] = new Plc5Addressing.MemberInfo(20, -1, "BIAS", IoDataType.Float);
		pidMembers[23] = new Plc5Addressing.MemberInfo(24, -1, "MAXS", IoDataType.Float);
		pidMembers[24] = new Plc5Addressing.MemberInfo(28, -1, "MINS", IoDataType.Float);
		pidMembers[25] = new Plc5Addressing.MemberInfo(32, -1, "DB", IoDataType.Float);
		pidMembers[26] = new Plc5Addressing.MemberInfo(36, -1, "SO", IoDataType.Float);
		pidMembers[27] = new Plc5Addressing.MemberInfo(40, -1, "MAXO", IoDataType.Float);
		pidMembers[28] = new Plc5Addressing.MemberInfo(44, -1, "MINO", IoDataType.Float);
		pidMembers[29] = new Plc5Addressing.MemberInfo(48, -1, "UPD", IoDataType.Float);
		pidMembers[30] = new Plc5Addressing.MemberInfo(52, -1, "PV", IoDataType.Float);
		pidMembers[31] = new Plc5Addressing.MemberInfo(56, -1, "ERR", IoDataType.Float);
		pidMembers[32] = new Plc5Addressing.MemberInfo(60, -1, "OUT", IoDataType.Float);
		pidMembers[33] = new Plc5Addressing.MemberInfo(64, -1, "PVH", IoDataType.Float);
		pidMembers[34] = new Plc5Addressing.MemberInfo(68, -1, "PVL", IoDataType.Float);
		pidMembers[35] = new Plc5Addressing.MemberInfo(72, -1, "DVP", IoDataType.Float);
		pidMembers[36] = new Plc5Addressing.MemberInfo(76, -1, "DVN", IoDataType.Float);
		pidMembers[37] = new Plc5Addressing.MemberInfo(80, -1, "PVDB", IoDataType.Float);
		pidMembers[38] = new Plc5Addressing.MemberInfo(84, -1, "DVDB", IoDataType.Float);
		pidMembers[39] = new Plc5Addressing.MemberInfo(88, -1, "MAXI", IoDataType.Float);
		pidMembers[40] = new Plc5Addressing.MemberInfo(92, -1, "MINI", IoDataType.Float);
		pidMembers[41] = new Plc5Addressing.MemberInfo(96, -1, "TIE", IoDataType.Float);
		Plc5Addressing.Plc5PidMembers = pidMembers;
		Plc5Addressing.MemberInfo[] sfcMembers = new Plc5Addressing.MemberInfo[8];
		sfcMembers[0] = new Plc5Addressing.MemberInfo(0, 15, "SA", IoDataType.Digital);
		sfcMembers[1] = new Plc5Addressing.MemberInfo(0, 14, "FS", IoDataType.Digital);
		sfcMembers[2] = new Plc5Addressing.MemberInfo(0, 13, "LS", IoDataType.Digital);
		sfcMembers[3] = new Plc5Addressing.MemberInfo(0, 12, "OV", IoDataType.Digital);
		sfcMembers[4] = new Plc5Addressing.MemberInfo(0, 11, "ER", IoDataType.Digital);
		sfcMembers[5] = new Plc5Addressing.MemberInfo(0, 10, "DN", IoDataType.Digital);
		sfcMembers[6] = new Plc5Addressing.MemberInfo(2, -1, "PRE", IoDataType.Integer);
		sfcMembers[7] = new Plc5Addressing.MemberInfo(4, -1, "TIM", IoDataType.Integer);
		Plc5Addressing.Plc5SfcMembers = sfcMembers;
		// Each entry's index equals its array position, and Format treats indexes above 2 as types
		// that print a file number. Order matters: PlcAddress.Parse scans this array from the end
		// and takes the first prefix that matches. So "BT" at 9 is tried before "B" at 3, and "SC"
		// at 12 before "S" at 2. Placing a longer prefix before its shorter one would make such
		// addresses parse as the shorter type.
		Plc5Addressing.AddressType[] addressTypes = new Plc5Addressing.AddressType[13];
		addressTypes[0] = new Plc5Addressing.AddressType(0, "O", 0, 2, true, 192, IoDataType.Integer, null);
		addressTypes[1] = new Plc5Addressing.AddressType(1, "I", 1, 2, true, 192, IoDataType.Integer, null);
		addressTypes[2] = new Plc5Addressing.AddressType(2, "S", 2, 2, false, 128, IoDataType.Integer, null);
		// B is the only type whose element number, when nothing follows it, Parse reads as a bit
		// count and splits into word and bit.
		addressTypes[3] = new Plc5Addressing.AddressType(3, "B", 3, 2, false, 2000, IoDataType.Digital, null);
		addressTypes[4] = new Plc5Addressing.AddressType(4, "T", 4, 6, false, 2000, IoDataType.Integer, Plc5Addressing.Plc5TimerMembers);
		addressTypes[5] = new Plc5Addressing.AddressType(5, "C", 5, 6, false, 2000, IoDataType.Integer, Plc5Addressing.Plc5CounterMembers);
		addressTypes[6] = new Plc5Addressing.AddressType(6, "R", 6, 6, false, 2000, IoDataType.Integer, Plc5Addressing.Plc5ControlMembers);
		addressTypes[7] = new Plc5Addressing.AddressType(7, "N", 7, 2, false, 2000, IoDataType.Integer, null);
		addressTypes[8] = new Plc5Addressing.AddressType(8, "F", 8, 4, false, 2000, IoDataType.Float, null);
		// BT, MG, PD and SC share defaultFileNr 9, but Parse reads that value only for the first
		// three types.
		addressTypes[9] = new Plc5Addressing.AddressType(9, "BT", 9, 12, false, 2000, IoDataType.Integer, Plc5Addressing.Plc5BlockMembers);
		addressTypes[10] = new Plc5Addressing.AddressType(10, "MG", 9, 112, false, 585, IoDataType.Integer, Plc5Addressing.Plc5MsgMembers);
		addressTypes[11] = new Plc5Addressing.AddressType(11, "PD", 9, 164, false, 399, IoDataType.Integer, Plc5Addressing.Plc5PidMembers);
		addressTypes[12] = new Plc5Addressing.AddressType(12, "SC", 9, 6, false, 2000, IoDataType.Integer, Plc5Addressing.Plc5SfcMembers);
		Plc5Addressing.AddressTypes = addressTypes;
	}

	/// <summary>
	/// Member table shared with AddressTypes[4], the T entry.
	/// </summary>
	public static Plc5Addressing.MemberInfo[] Plc5TimerMembers;

	/// <summary>
	/// Member table shared with AddressTypes[5], the C entry.
	/// </summary>
	public static Plc5Addressing.MemberInfo[] Plc5CounterMembers;

	/// <summary>
	/// Member table shared with AddressTypes[6], the R entry.
	/// </summary>
	public static Plc5Addressing.MemberInfo[] Plc5ControlMembers;

	/// <summary>
	/// Member table shared with AddressTypes[9], the BT entry.
	/// </summary>
	public static Plc5Addressing.MemberInfo[] Plc5BlockMembers;

	/// <summary>
	/// Member table shared with AddressTypes[10], the MG entry.
	/// </summary>
	public static Plc5Addressing.MemberInfo[] Plc5MsgMembers;

	/// <summary>
	/// Member table shared with AddressTypes[11], the PD entry.
	/// </summary>
	public static Plc5Addressing.MemberInfo[] Plc5PidMembers;

	/// <summary>
	/// Member table shared with AddressTypes[12], the SC entry.
	/// </summary>
	public static Plc5Addressing.MemberInfo[] Plc5SfcMembers;

	/// <summary>
	/// Indexed by the typeIndex that PlcAddress.Parse finds.
	/// </summary>
	public static Plc5Addressing.AddressType[] AddressTypes;

	/// <summary>
	/// One named member of a structured element; every address that refers to it uses the same
	/// instance.
	/// </summary>
	public class MemberInfo
	{
		public MemberInfo(int offset, int bitNr, string name, IoDataType dataType)
		{
			this.offset = offset;
			this.bitNr = bitNr;
			this.name = name;
			this.dataType = dataType;
		}

		/// <summary>
		/// Offset inside the element, returned by PlcAddress.GetOffset; for example, ACC of a timer
		/// is at 4.
		/// </summary>
		public int offset;

		/// <summary>
		/// Bit position for single-bit members, or -1 for whole-value members; PlcAddress.GetBit
		/// returns it unchanged.
		/// </summary>
		public int bitNr;

		/// <summary>
		/// Compared exactly with the text after '.' once Parse has upper-cased the input, so only
		/// upper-case names can ever match.
		/// </summary>
		public string name;

		/// <summary>
		/// Returned by PlcAddress.GetDataType; Advance compares it to keep digital and non-digital
		/// members apart.
		/// </summary>
		public IoDataType dataType;
	}

	/// <summary>
	/// One file type: how its addresses are parsed and printed, and how far Advance may step.
	/// </summary>
	public class AddressType
	{
		public AddressType(int index, string fileType, int defaultFileNr, int size, bool octal, int maxElement, IoDataType type, Plc5Addressing.MemberInfo[] members)
		{
			this.index = index;
			this.fileType = fileType;
			this.defaultFileNr = defaultFileNr;
			this.size = size;
			this.octal = octal;
			this.maxElement = maxElement;
			this.type = type;
			this.members = members;
		}

		/// <summary>
		/// Equal to the array position; Format prints a file number only when index is above 2.
		/// </summary>
		public int index;

		/// <summary>
		/// Prefix that Parse matches at the start of the upper-cased address and that Format prints
		/// first.
		/// </summary>
		public string fileType;

		/// <summary>
		/// Used by Parse only for types 0 to 2, whose addresses carry no file number.
		/// </summary>
		public int defaultFileNr;

		/// <summary>
		/// GetWordCount returns size / 2, so T with 6 spans 3 words.
		/// </summary>
		public int size;

		/// <summary>
		/// When true, element and bit digits are read and printed in base 8: "I:17" is element 15,
		/// and "I:18" fails.
		/// </summary>
		public bool octal;

		/// <summary>
		/// Advance never moves element past maxElement - 1; Parse does not check it.
		/// </summary>
		public int maxElement;

		/// <summary>
		/// Data type of a plain element, used by GetDataType when the address has neither a bit nor
		/// a member.
		/// </summary>
		public IoDataType type;

		/// <summary>
		/// Named members, or null for plain types; when set, Parse requires a ".NAME" suffix.
		/// </summary>
		public Plc5Addressing.MemberInfo[] members;
	}
}
