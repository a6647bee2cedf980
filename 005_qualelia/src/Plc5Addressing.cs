using qualelia;

public class Plc5Addressing
{
	static Plc5Addressing()
	{
		Plc5Addressing.MemberInfo[] array = new Plc5Addressing.MemberInfo[5];
		array[0] = new Plc5Addressing.MemberInfo(0, 15, "EN", DataType.Digital);
		array[1] = new Plc5Addressing.MemberInfo(0, 14, "TT", DataType.Digital);
		array[2] = new Plc5Addressing.MemberInfo(0, 13, "DN", DataType.Digital);
		array[3] = new Plc5Addressing.MemberInfo(2, -1, "PRE", DataType.Integer);
		array[4] = new Plc5Addressing.MemberInfo(4, -1, "ACC", DataType.Integer);
		Plc5Addressing.Plc5TimerMembers = array;
		Plc5Addressing.MemberInfo[] array2 = new Plc5Addressing.MemberInfo[7];
		array2[0] = new Plc5Addressing.MemberInfo(0, 15, "CU", DataType.Digital);
		array2[1] = new Plc5Addressing.MemberInfo(0, 14, "CD", DataType.Digital);
		array2[2] = new Plc5Addressing.MemberInfo(0, 13, "DN", DataType.Digital);
		array2[3] = new Plc5Addressing.MemberInfo(0, 12, "OV", DataType.Digital);
		array2[4] = new Plc5Addressing.MemberInfo(0, 11, "UN", DataType.Digital);
		array2[5] = new Plc5Addressing.MemberInfo(2, -1, "PRE", DataType.Integer);
		array2[6] = new Plc5Addressing.MemberInfo(4, -1, "ACC", DataType.Integer);
		Plc5Addressing.Plc5CounterMembers = array2;
		Plc5Addressing.MemberInfo[] array3 = new Plc5Addressing.MemberInfo[10];
		array3[0] = new Plc5Addressing.MemberInfo(0, 15, "EN", DataType.Digital);
		array3[1] = new Plc5Addressing.MemberInfo(0, 14, "EU", DataType.Digital);
		array3[2] = new Plc5Addressing.MemberInfo(0, 13, "DN", DataType.Digital);
		array3[3] = new Plc5Addressing.MemberInfo(0, 12, "EM", DataType.Digital);
		array3[4] = new Plc5Addressing.MemberInfo(0, 11, "ER", DataType.Digital);
		array3[5] = new Plc5Addressing.MemberInfo(0, 10, "UL", DataType.Digital);
		array3[6] = new Plc5Addressing.MemberInfo(0, 9, "IN", DataType.Digital);
		array3[7] = new Plc5Addressing.MemberInfo(0, 8, "FD", DataType.Digital);
		array3[8] = new Plc5Addressing.MemberInfo(2, -1, "LEN", DataType.Integer);
		array3[9] = new Plc5Addressing.MemberInfo(4, -1, "POS", DataType.Integer);
		Plc5Addressing.Plc5ControlMembers = array3;
		Plc5Addressing.MemberInfo[] array4 = new Plc5Addressing.MemberInfo[14];
		array4[0] = new Plc5Addressing.MemberInfo(0, 15, "EN", DataType.Digital);
		array4[1] = new Plc5Addressing.MemberInfo(0, 14, "ST", DataType.Digital);
		array4[2] = new Plc5Addressing.MemberInfo(0, 13, "DN", DataType.Digital);
		array4[3] = new Plc5Addressing.MemberInfo(0, 12, "ER", DataType.Digital);
		array4[4] = new Plc5Addressing.MemberInfo(0, 11, "CO", DataType.Digital);
		array4[5] = new Plc5Addressing.MemberInfo(0, 10, "EW", DataType.Digital);
		array4[6] = new Plc5Addressing.MemberInfo(0, 9, "NR", DataType.Digital);
		array4[7] = new Plc5Addressing.MemberInfo(0, 8, "TO", DataType.Digital);
		array4[8] = new Plc5Addressing.MemberInfo(0, 7, "RW", DataType.Digital);
		array4[9] = new Plc5Addressing.MemberInfo(2, -1, "RLEN", DataType.Integer);
		array4[10] = new Plc5Addressing.MemberInfo(4, -1, "DLEN", DataType.Integer);
		array4[11] = new Plc5Addressing.MemberInfo(6, -1, "FILE", DataType.Integer);
		array4[12] = new Plc5Addressing.MemberInfo(8, -1, "ELEM", DataType.Integer);
		array4[13] = new Plc5Addressing.MemberInfo(10, -1, "RGS", DataType.Integer);
		Plc5Addressing.Plc5BlockMembers = array4;
		Plc5Addressing.MemberInfo[] array5 = new Plc5Addressing.MemberInfo[11];
		array5[0] = new Plc5Addressing.MemberInfo(0, 9, "NR", DataType.Digital);
		array5[1] = new Plc5Addressing.MemberInfo(0, 8, "TO", DataType.Digital);
		array5[2] = new Plc5Addressing.MemberInfo(0, 7, "EN", DataType.Digital);
		array5[3] = new Plc5Addressing.MemberInfo(0, 6, "ST", DataType.Digital);
		array5[4] = new Plc5Addressing.MemberInfo(0, 5, "DN", DataType.Digital);
		array5[5] = new Plc5Addressing.MemberInfo(0, 4, "ER", DataType.Digital);
		array5[6] = new Plc5Addressing.MemberInfo(0, 3, "CO", DataType.Digital);
		array5[7] = new Plc5Addressing.MemberInfo(0, 2, "EW", DataType.Digital);
		array5[8] = new Plc5Addressing.MemberInfo(2, -1, "ERR", DataType.Integer);
		array5[9] = new Plc5Addressing.MemberInfo(4, -1, "RLEN", DataType.Integer);
		array5[10] = new Plc5Addressing.MemberInfo(6, -1, "DLEN", DataType.Integer);
		Plc5Addressing.Plc5MsgMembers = array5;
		Plc5Addressing.MemberInfo[] array6 = new Plc5Addressing.MemberInfo[42];
		array6[0] = new Plc5Addressing.MemberInfo(0, 15, "EN", DataType.Digital);
		array6[1] = new Plc5Addressing.MemberInfo(0, 9, "CT", DataType.Digital);
		array6[2] = new Plc5Addressing.MemberInfo(0, 8, "CL", DataType.Digital);
		array6[3] = new Plc5Addressing.MemberInfo(0, 7, "PVT", DataType.Digital);
		array6[4] = new Plc5Addressing.MemberInfo(0, 6, "DO", DataType.Digital);
		array6[5] = new Plc5Addressing.MemberInfo(0, 4, "SWM", DataType.Digital);
		array6[6] = new Plc5Addressing.MemberInfo(0, 2, "CA", DataType.Digital);
		array6[7] = new Plc5Addressing.MemberInfo(0, 1, "MO", DataType.Digital);
		array6[8] = new Plc5Addressing.MemberInfo(0, 0, "PE", DataType.Digital);
		array6[9] = new Plc5Addressing.MemberInfo(2, 12, "INI", DataType.Digital);
		array6[10] = new Plc5Addressing.MemberInfo(2, 11, "SPOR", DataType.Digital);
		array6[11] = new Plc5Addressing.MemberInfo(2, 10, "OLL", DataType.Digital);
		array6[12] = new Plc5Addressing.MemberInfo(2, 9, "OLH", DataType.Digital);
		array6[13] = new Plc5Addressing.MemberInfo(2, 8, "EWD", DataType.Digital);
		array6[14] = new Plc5Addressing.MemberInfo(2, 3, "DVNA", DataType.Digital);
		array6[15] = new Plc5Addressing.MemberInfo(2, 2, "DVPA", DataType.Digital);
		array6[16] = new Plc5Addressing.MemberInfo(2, 1, "PVLA", DataType.Digital);
		array6[17] = new Plc5Addressing.MemberInfo(2, 0, "PVHA", DataType.Digital);
		array6[18] = new Plc5Addressing.MemberInfo(4, -1, "SP", DataType.Float);
		array6[19] = new Plc5Addressing.MemberInfo(8, -1, "KP", DataType.Float);
		array6[20] = new Plc5Addressing.MemberInfo(12, -1, "KI", DataType.Float);
		array6[21] = new Plc5Addressing.MemberInfo(16, -1, "KD", DataType.Float);
		array6[22] = new Plc5Addressing.MemberInfo(20, -1, "BIAS", DataType.Float);
		array6[23] = new Plc5Addressing.MemberInfo(24, -1, "MAXS", DataType.Float);
		array6[24] = new Plc5Addressing.MemberInfo(28, -1, "MINS", DataType.Float);
		array6[25] = new Plc5Addressing.MemberInfo(32, -1, "DB", DataType.Float);
		array6[26] = new Plc5Addressing.MemberInfo(36, -1, "SO", DataType.Float);
		array6[27] = new Plc5Addressing.MemberInfo(40, -1, "MAXO", DataType.Float);
		array6[28] = new Plc5Addressing.MemberInfo(44, -1, "MINO", DataType.Float);
		array6[29] = new Plc5Addressing.MemberInfo(48, -1, "UPD", DataType.Float);
		array6[30] = new Plc5Addressing.MemberInfo(52, -1, "PV", DataType.Float);
		array6[31] = new Plc5Addressing.MemberInfo(56, -1, "ERR", DataType.Float);
		array6[32] = new Plc5Addressing.MemberInfo(60, -1, "OUT", DataType.Float);
		array6[33] = new Plc5Addressing.MemberInfo(64, -1, "PVH", DataType.Float);
		array6[34] = new Plc5Addressing.MemberInfo(68, -1, "PVL", DataType.Float);
		array6[35] = new Plc5Addressing.MemberInfo(72, -1, "DVP", DataType.Float);
		array6[36] = new Plc5Addressing.MemberInfo(76, -1, "DVN", DataType.Float);
		array6[37] = new Plc5Addressing.MemberInfo(80, -1, "PVDB", DataType.Float);
		array6[38] = new Plc5Addressing.MemberInfo(84, -1, "DVDB", DataType.Float);
		array6[39] = new Plc5Addressing.MemberInfo(88, -1, "MAXI", DataType.Float);
		array6[40] = new Plc5Addressing.MemberInfo(92, -1, "MINI", DataType.Float);
		array6[41] = new Plc5Addressing.MemberInfo(96, -1, "TIE", DataType.Float);
		Plc5Addressing.Plc5PidMembers = array6;
		Plc5Addressing.MemberInfo[] array7 = new Plc5Addressing.MemberInfo[8];
		array7[0] = new Plc5Addressing.MemberInfo(0, 15, "SA", DataType.Digital);
		array7[1] = new Plc5Addressing.MemberInfo(0, 14, "FS", DataType.Digital);
		array7[2] = new Plc5Addressing.MemberInfo(0, 13, "LS", DataType.Digital);
		array7[3] = new Plc5Addressing.MemberInfo(0, 12, "OV", DataType.Digital);
		array7[4] = new Plc5Addressing.MemberInfo(0, 11, "ER", DataType.Digital);
		array7[5] = new Plc5Addressing.MemberInfo(0, 10, "DN", DataType.Digital);
		array7[6] = new Plc5Addressing.MemberInfo(2, -1, "PRE", DataType.Integer);
		array7[7] = new Plc5Addressing.MemberInfo(4, -1, "TIM", DataType.Integer);
		Plc5Addressing.Plc5SfcMembers = array7;
		Plc5Addressing.AddressType[] array8 = new Plc5Addressing.AddressType[13];
		array8[0] = new Plc5Addressing.AddressType(0, "O", 0, 2, true, 192, DataType.Integer, null);
		array8[1] = new Plc5Addressing.AddressType(1, "I", 1, 2, true, 192, DataType.Integer, null);
		array8[2] = new Plc5Addressing.AddressType(2, "S", 2, 2, false, 128, DataType.Integer, null);
		array8[3] = new Plc5Addressing.AddressType(3, "B", 3, 2, false, 2000, DataType.Digital, null);
		array8[4] = new Plc5Addressing.AddressType(4, "T", 4, 6, false, 2000, DataType.Integer, Plc5Addressing.Plc5TimerMembers);
		array8[5] = new Plc5Addressing.AddressType(5, "C", 5, 6, false, 2000, DataType.Integer, Plc5Addressing.Plc5CounterMembers);
		array8[6] = new Plc5Addressing.AddressType(6, "R", 6, 6, false, 2000, DataType.Integer, Plc5Addressing.Plc5ControlMembers);
		array8[7] = new Plc5Addressing.AddressType(7, "N", 7, 2, false, 2000, DataType.Integer, null);
		array8[8] = new Plc5Addressing.AddressType(8, "F", 8, 4, false, 2000, DataType.Float, null);
		array8[9] = new Plc5Addressing.AddressType(9, "BT", 9, 12, false, 2000, DataType.Integer, Plc5Addressing.Plc5BlockMembers);
		array8[10] = new Plc5Addressing.AddressType(10, "MG", 9, 112, false, 585, DataType.Integer, Plc5Addressing.Plc5MsgMembers);
		array8[11] = new Plc5Addressing.AddressType(11, "PD", 9, 164, false, 399, DataType.Integer, Plc5Addressing.Plc5PidMembers);
		array8[12] = new Plc5Addressing.AddressType(12, "SC", 9, 6, false, 2000, DataType.Integer, Plc5Addressing.Plc5SfcMembers);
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
		public MemberInfo(int offset, int bitNr, string name, DataType dataType)
		{
			this.offset = offset;
			this.bitNr = bitNr;
			this.name = name;
			this.dataType = dataType;
		}

		public int offset;

		public int bitNr;

		public string name;

		public DataType dataType;
	}

	public class AddressType
	{
		public AddressType(int index, string fileType, int defaultFileNr, int size, bool octal, int maxElement, DataType type, Plc5Addressing.MemberInfo[] members)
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

		public DataType type;

		public Plc5Addressing.MemberInfo[] members;
	}
}
