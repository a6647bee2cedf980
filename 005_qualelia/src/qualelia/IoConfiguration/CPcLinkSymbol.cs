/*
 * One PC-Link symbol with its type, name, description and drop, register and bit numbers;
 * instances order by name, so lists of them can be sorted and binary-searched.
 */
using System;

namespace qualelia.IoConfiguration
{
	[System.Reflection.Obfuscation(Exclude=true)]
	public class CPcLinkSymbol : System.IComparable
	{
		public IoDataType DType;
		protected string name, desc;
		protected int dropNr, registerNr, bitNr;

		public CPcLinkSymbol()
		{
			name = desc = string.Empty;
			DType = IoDataType.eInt16;
			// -1 marks numbers not yet assigned.
			dropNr = registerNr = bitNr = -1;
		}


		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Description
		{
			get { return desc; }
			set { desc = value; }
		}

		public int DropNr
		{
			get { return dropNr; }
			set { dropNr = value; }
		}

		public int RegisterNr
		{
			get { return registerNr; }
			set { registerNr = value; }
		}

		public int BitNr
		{
			get { return bitNr; }
			set { bitNr = value; }
		}

		/// <summary>
		/// Types other than the four listed, such as eUInt8, give "?".
		/// </summary>
		public string DataTypeAsString
		{
			get
			{
				switch(DType)
				{
					case IoDataType.eDigital:
						return "BOOL";
					case IoDataType.eInt16:
						return "INT";
					case IoDataType.eF32:
						return "FLOAT";
					case IoDataType.eInt32:
						return "DINT";
				}
				return "?";
			}
		}
        #region Members of IComparable

        /// <summary>
        /// Compares names with string.CompareTo, which is culture-sensitive; an argument that is
        /// not a CPcLinkSymbol throws InvalidCastException.
        /// </summary>
        public virtual int CompareTo(object o)
        {
            CPcLinkSymbol csObj = null;
            csObj = (CPcLinkSymbol)o;
            int cr;

            string sItem = csObj.name;
            cr = this.name.CompareTo(sItem);

            return cr;
        }
        #endregion
    }
}
