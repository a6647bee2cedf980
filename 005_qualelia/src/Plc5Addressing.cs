using qualelia;

public class Plc5Addressing
{
	static Plc5Addressing()
	{
		Plc5Addressing.MemberInfo[] array = new Plc5Addressing.MemberInfo[5];
		array[0] = new Plc5Addressing.MemberInfo(0, 15, "EN", IoDataType.Digital);
		array[1] = new Plc5Addressing.MemberInfo(0, 14, "TT", IoDataType.Digital);
		array[2] = new Plc5Addressing.MemberInfo(0, 13, "DN", IoDataType.Digital);
		array[3] = new Plc5Addressing.MemberInfo(2, -1, "PRE", IoDataType.Integer);
		array[4] = new Plc5Addressing.MemberInfo(4, -1, "ACC", IoDataType.Integer);
		Plc5Addressing.Plc5TimerMembers = array;
		Plc5Addressing.MemberInfo[] array2 = new Plc5Addressing.MemberInfo[7];
		array2[0] = new Plc5Addressing.MemberInfo(0, 15, "CU", IoDataType.Digital);
		array2[1] = new Plc5Addressing.MemberInfo(0, 14, "CD", IoDataType.Digital);
		array2[2] = new Plc5Addressing.MemberInfo(0, 13, "DN", IoDataType.Digital);
		array2[3] = new Plc5Addressing.MemberInfo(0, 12, "OV", IoDataType.Digital);
		array2[4] = new Plc5Addressing.MemberInfo(0, 11, "UN", IoDataType.Digital);
		array2[5] = new Plc5Addressing.MemberInfo(2, -1, "PRE", IoDataType.Integer);
		array2[6] = new Plc5Addressing.MemberInfo(4, -1, "ACC", IoDataType.Integer);
		Plc5Addressing.Plc5CounterMembers = array2;
		Plc5Addressing.MemberInfo[] array3 = new Plc5Addressing.MemberInfo[10];
		array3[0] = new Plc5Addressing.MemberInfo(0, 15, "EN", IoDataType.Digital);
		array3[1] = new Plc5Addressing.MemberInfo(0, 14, "EU", IoDataType.Digital);
		array3[2] = new Plc5Addressing.MemberInfo(0, 13, "DN", IoDataType.Digital);
		array3[3] = new Plc5Addressing.MemberInfo(0, 12, "EM", IoDataType.Digital);
		array3[4] = new Plc5Addressing.MemberInfo(0, 11, "ER", IoDataType.Digital);
		array3[5] = new Plc5Addressing.MemberInfo(0, 10, "UL", IoDataType.Digital);
		array3[6] = new Plc5Addressing.MemberInfo(0, 9, "IN", IoDataType.Digital);
		array3[7] = new Plc5Addressing.MemberInfo(0, 8, "FD", IoDataType.Digital);
		array3[8] = new Plc5Addressing.MemberInfo(2, -1, "LEN", IoDataType.Integer);
		array3[9] = new Plc5Addressing.MemberInfo(4, -1, "POS", IoDataType.Integer);
		Plc5Addressing.Plc5ControlMembers = array3;
		Plc5Addressing.MemberInfo[] array4 = new Plc5Addressing.MemberInfo[14];
		array4[0] = new Plc5Addressing.MemberInfo(0, 15, "EN", IoDataType.Digital);
		array4[1] = new Plc5Addressing.MemberInfo(0, 14, "ST", IoDataType.Digital);
		array4[2] = new Plc5Addressing.MemberInfo(0, 13, "DN", IoDataType.Digital);
		array4[3] = new Plc5Addressing.MemberInfo(0, 12, "ER", IoDataType.Digital);
		array4[4] = new Plc5Addressing.MemberInfo(0, 11, "CO", IoDataType.Digital);
		array4[5] = new Plc5Addressing.MemberInfo(0, 10, "EW", IoDataType.Digital);
		array4[6] = new Plc5Addressing.MemberInfo(0, 9, "NR", IoDataType.Digital);
		array4[7] = new Plc5Addressing.MemberInfo(0, 8, "TO", IoDataType.Digital);
		array4[8] = new Plc5Addressing.MemberInfo(0, 7, "RW", IoDataType.Digital);
		array4[9] = new Plc5Addressing.MemberInfo(2, -1, "RLEN", IoDataType.Integer);
		array4[10] = new Plc5Addressing.MemberInfo(4, -1, "DLEN", IoDataType.Integer);
		array4[11] = new Plc5Addressing.MemberInfo(6, -1, "FILE", IoDataType.Integer);
		array4[12] = new Plc5Addressing.MemberInfo(8, -1, "ELEM", IoDataType.Integer);
		array4[13] = new Plc5Addressing.MemberInfo(10, -1, "RGS", IoDataType.Integer);
		Plc5Addressing.Plc5BlockMembers = array4;
		Plc5Addressing.MemberInfo[] array5 = new Plc5Addressing.MemberInfo[11];
		array5[0] = new Plc5Addressing.MemberInfo(0, 9, "NR", IoDataType.Digital);
		array5[1] = new Plc5Addressing.MemberInfo(0, 8, "TO", IoDataType.Digital);
		array5[2] = new Plc5Addressing.MemberInfo(0, 7, "EN", IoDataType.Digital);
		array5[3] = new Plc5Addressing.MemberInfo(0, 6, "ST", IoDataType.Digital);
		array5[4] = new Plc5Addressing.MemberInfo(0, 5, "DN", IoDataType.Digital);
		array5[5] = new Plc5Addressing.MemberInfo(0, 4, "ER", IoDataType.Digital);
		array5[6] = new Plc5Addressing.MemberInfo(0, 3, "CO", IoDataType.Digital);
		array5[7] = new Plc5Addressing.MemberInfo(0, 2, "EW", IoDataType.Digital);
		array5[8] = new Plc5Addressing.MemberInfo(2, -1, "ERR", IoDataType.Integer);
		array5[9] = new Plc5Addressing.MemberInfo(4, -1, "RLEN", IoDataType.Integer);
		array5[10] = new Plc5Addressing.MemberInfo(6, -1, "DLEN", IoDataType.Integer);
		Plc5Addressing.Plc5MsgMembers = array5;
		Plc5Addressing.MemberInfo[] array6 = new Plc5Addressing.MemberInfo[42];
		array6[0] = new Plc5Addressing.MemberInfo(0, 15, "EN", IoDataType.Digital);
		array6[1] = new Plc5Addressing.MemberInfo(0, 9, "CT", IoDataType.Digital);
		array6[2] = new Plc5Addressing.MemberInfo(0, 8, "CL", IoDataType.Digital);
		array6[3] = new Plc5Addressing.MemberInfo(0, 7, "PVT", IoDataType.Digital);
		array6[4] = new Plc5Addressing.MemberInfo(0, 6, "DO", IoDataType.Digital);
		array6[5] = new Plc5Addressing.MemberInfo(0, 4, "SWM", IoDataType.Digital);
		array6[6] = new Plc5Addressing.MemberInfo(0, 2, "CA", IoDataType.Digital);
		array6[7] = new Plc5Addressing.MemberInfo(0, 1, "MO", IoDataType.Digital);
		array6[8] = new Plc5Addressing.MemberInfo(0, 0, "PE", IoDataType.Digital);
		array6[9] = new Plc5Addressing.MemberInfo(2, 12, "INI", IoDataType.Digital);
		array6[10] = new Plc5Addressing.MemberInfo(2, 11, "SPOR", IoDataType.Digital);
		array6[11] = new Plc5Addressing.MemberInfo(2, 10, "OLL", IoDataType.Digital);
		array6[12] = new Plc5Addressing.MemberInfo(2, 9, "OLH", IoDataType.Digital);
		array6[13] = new Plc5Addressing.MemberInfo(2, 8, "EWD", IoDataType.Digital);
		array6[14] = new Plc5Addressing.MemberInfo(2, 3, "DVNA", IoDataType.Digital);
		array6[15] = new Plc5Addressing.MemberInfo(2, 2, "DVPA", IoDataType.Digital);
		array6[16] = new Plc5Addressing.MemberInfo(2, 1, "PVLA", IoDataType.Digital);
		array6[17] = new Plc5Addressing.MemberInfo(2, 0, "PVHA", IoDataType.Digital);
		array6[18] = new Plc5Addressing.MemberInfo(4, -1, "SP", IoDataType.Float);
		array6[19] = new Plc5Addressing.MemberInfo(8, -1, "KP", IoDataType.Float);
		array6[20] = new Plc5Addressing.MemberInfo(12, -1, "KI", IoDataType.Float);
		array6[21] = new Plc5Addressing.MemberInfo(16, -1, "KD", IoDataType.Float);
		array6[22] = new Plc5Addressing.MemberInfo(20, -1, "BIAS", IoDataType.Float);
		array6[23] = new Plc5Addressing.MemberInfo(24, -1, "MAXS", IoDataType.Float);
		array6[24] = new Plc5Addressing.MemberInfo(28, -1, "MINS", IoDataType.Float);
		array6[25] = new Plc5Addressing.MemberInfo(32, -1, "DB", IoDataType.Float);
		array6[26] = new Plc5Addressing.MemberInfo(36, -1, "SO", IoDataType.Float);
		array6[27] = new Plc5Addressing.MemberInfo(40, -1, "MAXO", IoDataType.Float);
		array6[28] = new Plc5Addressing.MemberInfo(44, -1, "MINO", IoDataType.Float);
		array6[29] = new Plc5Addressing.MemberInfo(48, -1, "UPD", IoDataType.Float);
		array6[30] = new Plc5Addressing.MemberInfo(52, -1, "PV", IoDataType.Float);
		array6[31] = new Plc5Addressing.MemberInfo(56, -1, "ERR", IoDataType.Float);
		array6[32] = new Plc5Addressing.MemberInfo(60, -1, "OUT", IoDataType.Float);
		array6[33] = new Plc5Addressing.MemberInfo(64, -1, "PVH", IoDataType.Float);
		array6[34] = new Plc5Addressing.MemberInfo(68, -1, "PVL", IoDataType.Float);
		array6[35] = new Plc5Addressing.MemberInfo(72, -1, "DVP", IoDataType.Float);
		array6[36] = new Plc5Addressing.MemberInfo(76, -1, "DVN", IoDataType.Float);
		array6[37] = new Plc5Addressing.MemberInfo(80, -1, "PVDB", IoDataType.Float);
		array6[38] = new Plc5Addressing.MemberInfo(84, -1, "DVDB", IoDataType.Float);
		array6[39] = new Plc5Addressing.MemberInfo(88, -1, "MAXI", IoDataType.Float);
		array6[40] = new Plc5Addressing.MemberInfo(92, -1, "MINI", IoDataType.Float);
		array6[41] = new Plc5Addressing.MemberInfo(96, -1, "TIE", IoDataType.Float);
		Plc5Addressing.Plc5PidMembers = array6;
		Plc5Addressing.MemberInfo[] array7 = new Plc5Addressing.MemberInfo[8];
		array7[0] = new Plc5Addressing.MemberInfo(0, 15, "SA", IoDataType.Digital);
		array7[1] = new Plc5Addressing.MemberInfo(0, 14, "FS", IoDataType.Digital);
		array7[2] = new Plc5Addressing.MemberInfo(0, 13, "LS", IoDataType.Digital);
		array7[3] = new Plc5Addressing.MemberInfo(0, 12, "OV", IoDataType.Digital);
		array7[4] = new Plc5Addressing.MemberInfo(0, 11, "ER", IoDataType.Digital);
		array7[5] = new Plc5Addressing.MemberInfo(0, 10, "DN", IoDataType.Digital);
		array7[6] = new Plc5Addressing.MemberInfo(2, -1, "PRE", IoDataType.Integer);
		array7[7] = new Plc5Addressing.MemberInfo(4, -1, "TIM", IoDataType.Integer);
		Plc5Addressing.Plc5SfcMembers = array7;
		Plc5Addressing.AddressType[] array8 = new Plc5Addressing.AddressType[13];
		array8[0] = new Plc5Addressing.AddressType(0, "O", 0, 2, true, 192, IoDataType.Integer, null);
		array8[1] = new Plc5Addressing.AddressType(1, "I", 1, 2, true, 192, IoDataType.Integer, null);
		array8[2] = new Plc5Addressing.AddressType(2, "S", 2, 2, false, 128, IoDataType.Integer, null);
		array8[3] = new Plc5Addressing.AddressType(3, "B", 3, 2, false, 2000, IoDataType.Digital, null);
		array8[4] = new Plc5Addressing.AddressType(4, "T", 4, 6, false, 2000, IoDataType.Integer, Plc5Addressing.Plc5TimerMembers);
		array8[5] = new Plc5Addressing.AddressType(5, "C", 5, 6, false, 2000, IoDataType.Integer, Plc5Addressing.Plc5CounterMembers);
		array8[6] = new Plc5Addressing.AddressType(6, "R", 6, 6, false, 2000, IoDataType.Integer, Plc5Addressing.Plc5ControlMembers);
		array8[7] = new Plc5Addressing.AddressType(7, "N", 7, 2, false, 2000, IoDataType.Integer, null);
		array8[8] = new Plc5Addressing.AddressType(8, "F", 8, 4, false, 2000, IoDataType.Float, null);
		array8[9] = new Plc5Addressing.AddressType(9, "BT", 9, 12, false, 2000, IoDataType.Integer, Plc5Addressing.Plc5BlockMembers);
		array8[10] = new Plc5Addressing.AddressType(10, "MG", 9, 112, false, 585, IoDataType.Integer, Plc5Addressing.Plc5MsgMembers);
		array8[11] = new Plc5Addressing.AddressType(11, "PD", 9, 164, false, 399, IoDataType.Integer, Plc5Addressing.Plc5PidMembers);
		array8[12] = new Plc5Addressing.AddressType(12, "SC", 9, 6, false, 2000, IoDataType.Integer, Plc5Addressing.Plc5SfcMembers);
		Plc5Addressing.AddressTypes = array8;
	}

	public static Plc5Addressing.MemberInfo[] Plc5TimerMembers;

	public static Plc5Addressing.MemberInfo[] Plc5CounterMembers;

	public static Plc5Addressing.MemberInfo[] Plc5ControlMembers;

	public static Plc5Addressing.MemberInfo[] Plc5BlockMembers;

	public static Plc5Addressing.MemberInfo[] Plc5MsgMembers;

	public static Plc5Addressing.MemberInfo[] Plc5PidMembers;

	public static Plc5Addressing.MemberInfo[] Plc5SfcMembers;

	public static Plc5Addressing.AddressType[] AddressTypes;

	public class MemberInfo
	{
		public MemberInfo(int offset, int bitNr, string name, IoDataType dataType)
		{
			this.offset = offset;
			this.bitNr = bitNr;
			this.name = name;
			this.dataType = dataType;
		}

		public int offset;

		public int bitNr;

		public string name;

		public IoDataType dataType;
	}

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

		public int index;

		public string fileType;

		public int defaultFileNr;

		public int size;

		public bool octal;

		public int maxElement;

		public IoDataType type;

		public Plc5Addressing.MemberInfo[] members;
	}
}
