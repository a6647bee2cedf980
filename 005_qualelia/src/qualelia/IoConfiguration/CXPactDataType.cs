using System;
using System.Collections.Generic;

namespace qualelia.IoConfiguration
{
	[System.Reflection.Obfuscation(Exclude=true)]
	public class CXPactDataType
	{
		private string name;
		private int size;
		private bool supported;
		private IoDataType dType;

		private static Dictionary<string, CXPactDataType> list;

		/// <summary>
		/// Gets the datattype using typename, or null if typename is invalid.
		/// </summary>
		public static CXPactDataType GetDatatype(string name)
		{
			CXPactDataType ret = null;
			if(list.TryGetValue(name, out ret))
				return ret;
			else
				return null;
		}

		/// <summary>
		/// Gets the name of the datatype.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the size of the datatype in bytes.
		/// </summary>
		public int Size
		{
			get { return size; }
		}

		/// <summary>
		/// Gets a boolean which indicates if this datatype is supported. Non-supported types are structs, strings and other unknown names.
		/// </summary>
		public bool Supported
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]get { return supported; }
		}

		/// <summary>
		/// Gets the CPC datatype of this datatype.
		/// </summary>
		public IoDataType Type
		{
			get { return dType; }
		}

		/// <summary>
		/// Gets a boolean which indicates if this datatype is a digital one.
		/// </summary>
		public bool Digital
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]get { return (name == "BOOL"); }
		}


		private CXPactDataType(string name, int size, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool supported, IoDataType type)
		{
			this.name = name;
			this.size = size;
			this.supported = supported;
			dType = type;
		}

		/// <summary>
		/// Initializes a new instance of the CXPactDataType class.
		/// </summary>
		public CXPactDataType(string name, int size)
		{
			this.name = name;
			this.size = size;
			this.supported = false;
			this.dType = IoDataType.eF32;
		}

		static CXPactDataType()
		{

			list = new Dictionary<string, CXPactDataType>();

			list.Add("BOOL", new CXPactDataType("BOOL", 4, true, IoDataType.eDigital));
			list.Add("BYTE", new CXPactDataType("BYTE", 1, true, IoDataType.eUInt8));
			list.Add("SINT", new CXPactDataType("SINT", 1, true, IoDataType.eUInt8));
			list.Add("USINT", new CXPactDataType("USINT", 1, true, IoDataType.eUInt8));
			list.Add("INT", new CXPactDataType("INT", 2, true, IoDataType.eInt16));
			list.Add("UINT", new CXPactDataType("UINT", 2, true, IoDataType.eOctet16));
			list.Add("WORD", new CXPactDataType("WORD", 2, true, IoDataType.eOctet16));
			list.Add("DINT", new CXPactDataType("DINT", 4, true, IoDataType.eInt32));
			list.Add("UDINT", new CXPactDataType("UDINT", 4, true, IoDataType.eOctet32));
			list.Add("DWORD", new CXPactDataType("DWORD", 4, true, IoDataType.eOctet32));
			list.Add("REAL", new CXPactDataType("REAL", 4, true, IoDataType.eF32));
			list.Add("LREAL", new CXPactDataType("LREAL", 8, true, IoDataType.eDecimal96));
			list.Add("LINT", new CXPactDataType("LINT", 8, true, IoDataType.eDecimal96));
			list.Add("ULINT", new CXPactDataType("ULINT", 8, true, IoDataType.eDecimal96));
			list.Add("LWORD", new CXPactDataType("LWORD", 8, true, IoDataType.eDecimal96));
            list.Add("STRING", new CXPactDataType("STRING", 128, false, IoDataType.eUInt8));
		}
	}
}
