using System;

namespace qualelia.IoConfiguration
{
	[System.Reflection.Obfuscation(Exclude=true)]
	public class SDConnector : CSymbolObject
	{
		public static DataTypeEntry[] DataTypes;
		
		string dtype;
		bool supported;

		/// <summary>
		/// Initializes a new instance of the SDConnector class.
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <param name="ip">Data type of the connector</param>
		public SDConnector(string parent, string ip)
			: base(null, parent)
		{
			dtype = ip;
			supported = false;
			for(int i=0;i<DataTypes.Length;++i)
				if(dtype == DataTypes[i].name)
					supported = true;
		}

		/// <summary>
		/// Initializes a new instance of the SDConnector class.
		/// </summary>
		public SDConnector(FunctionBlock fb, CAddressBook ip)
			: base(fb, ip[0])
		{
            if (ip.NrSegments > 2)
                dtype = ip[2];
            else
                dtype = ip[1];
			supported = false;
			for(int i=0;i<DataTypes.Length;++i)
				if(dtype == DataTypes[i].name)
					supported = true;
		}

		public string DataTypeAsString
		{
			get { return dtype; }
		}

		public bool IsSupported
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]get { return supported; }
		}

		public bool IsDigital
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]get { return (String.Compare(dtype, "B1") == 0); }
		}

		public IoDataType Type
		{
			get
			{
				for(int i=0;i<DataTypes.Length;++i)
					if(dtype == DataTypes[i].name)
						return DataTypes[i].type;
				return IoDataType.eF32;
			}
		}

		public string BgtName
		{
			get
			{
                if (parent == null)
                    return string.Empty;

				CpuInfo Cpu = (CpuInfo) parent.Parent.Parent;
				return CpuInfo.GetFieldPointName(Cpu.Name);
			}
		}

		public string CpuName
		{
			get
			{
                if (parent == null)
                    return string.Empty;

				CpuInfo Cpu = (CpuInfo) parent.Parent.Parent;
				return CpuInfo.GetCpuName(Cpu.Name);
			}
		}
		

		static SDConnector()
		{
			DataTypes = new DataTypeEntry[13] ;
			DataTypes[ 0] = new DataTypeEntry( IoDataType.eDigital,		"B1", 1);
			DataTypes[ 1] = new DataTypeEntry( IoDataType.eUInt8,		"V1", 1);
			DataTypes[ 2] = new DataTypeEntry( IoDataType.eInt16,		"I2", 2);
			DataTypes[ 3] = new DataTypeEntry( IoDataType.eOctet16,		"O2", 2);
			DataTypes[ 4] = new DataTypeEntry( IoDataType.eOctet16,		"V2", 2);
			DataTypes[ 5] = new DataTypeEntry( IoDataType.eInt16,		"N2", 2);
			DataTypes[ 6] = new DataTypeEntry( IoDataType.eInt32,		"I4", 4);
			DataTypes[ 7] = new DataTypeEntry( IoDataType.eOctet32,		"O4", 4);
            DataTypes[ 8] = new DataTypeEntry(IoDataType.eOctet32, "V4", 4);
            DataTypes[ 9] = new DataTypeEntry(IoDataType.eInt32, "N4", 4);
			DataTypes[10] = new DataTypeEntry( IoDataType.eF32,			"NF", 4);
			DataTypes[11] = new DataTypeEntry( IoDataType.eDecimal96,	"ND", 8);
            DataTypes[12] = new DataTypeEntry(IoDataType.eF32, "TF", 4);
		}

		/// <summary>
		/// struct giving the datatype
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		public class DataTypeEntry
		{
			/// <summary>
			/// datatype of the datapoint
			/// </summary>
			public IoDataType type;
			/// <summary>
			/// datatype as string
			/// </summary>
			public string name;
			/// <summary>
			/// size of this datatype
			/// </summary>
			public int size;

			/// <summary>
			/// Initializes a new instance of the DataTypeEntry class.
			/// </summary>
			public DataTypeEntry(IoDataType T, string n, int s)
			{
				type = T;
				name = n;
				size = s;
			}

			/// <summary>
			/// override of ToString() -> just the name is returned
			/// </summary>
			public override string ToString()
			{
				return name;
			}
		}
	}
}
