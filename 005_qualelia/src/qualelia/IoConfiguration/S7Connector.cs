/*
 * Represents one S7 symbol as a tree node with its operand text, data type name and comment, plus
 * an index range and a current index for ARRAY types. The addressbook constructor parses the ARRAY
 * declaration and widens the byte operand to the element size. Both constructors then ask
 * S7Operand for the type index and mark the connector supported only when the operand parses. The
 * current index drives OperandName, GetFullSymbolName and GetFullPathName, and MatchesAddress
 * moves it onto the matched element.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace qualelia.IoConfiguration
{
	public class S7Connector : CSymbolObject
	{
		private string fieldOperandName;
		private string fieldDataTypeAsString;
		private string fieldComment;
		private int dataTypeId;
		private bool fbConnected;
		/// <summary>
		/// A value of -1 in arrayFirstIdx marks a scalar; every array check tests arrayFirstIdx
		/// &gt;= 0.
		/// </summary>
		private int arrayFirstIdx;
		private int arrayLastIdx;
		private int arrayCurrIdx;

		/// <summary>
		/// Builds a parentless connector from loose strings; the type is never parsed as ARRAY, so
		/// the result is scalar.
		/// </summary>
		public S7Connector(string symname, string mappedOperand, string dataType, string txt)
			: base(null, string.Empty)
		{
			S7Operand s7addr = null;

			arrayCurrIdx = -1;
			arrayFirstIdx = -1;
			arrayLastIdx = -1;
			name = symname;
			fieldOperandName = mappedOperand;
			fieldDataTypeAsString = dataType;
			s7addr = new S7Operand(fieldOperandName, fieldDataTypeAsString);
			dataTypeId = s7addr.GetDataTypeIndex();
			fbConnected = (s7addr.GetEmptyFlag() == 0) && (dataTypeId >= 0) ? true : false;
			fieldComment = txt;
		}

		/// <summary>
		/// connStr segments are read as name, operand, data type and an optional fourth comment.
		/// </summary>
		public S7Connector(S7Block item, CAddressBook connStr)
			: base(item, connStr[0])
		{
			fieldOperandName = connStr[1];
			fieldDataTypeAsString = connStr[2];
			fieldComment = (connStr.NrSegments > 3) ? connStr[3] : string.Empty;	//Make comment optional for compatibility

			arrayCurrIdx = -1;
			arrayLastIdx = -1;
			arrayFirstIdx = -1;
			if(fieldDataTypeAsString.StartsWith("ARRAY"))
			{	//Assume there is an ARRAY
				// Captures first index, last index and element type; "ARRAY [1..8] OF REAL" gives
				// 1, 8 and REAL.
				string pattern = @"^\s*ARRAY\s*\[\s*(\d+)\s*..\s*(\d+)\s*\]\s*OF\s+([\w|\x20]+)";
				Match m = Regex.Match(fieldDataTypeAsString, pattern);
				if (m.Success)
				{
					try
					{
						int symbolSize = -1;
						arrayFirstIdx = int.Parse(m.Groups[1].Value);
						arrayLastIdx = int.Parse(m.Groups[2].Value);
						fieldDataTypeAsString = m.Groups[3].Value;
						arrayCurrIdx = arrayFirstIdx;

						for(int i=0;i<S7Tables.DataTypes.Length;i++)
						{	//Get the size for the specified data type
							if(String.Compare(fieldDataTypeAsString, S7Tables.DataTypes[i].name, true) == 0)
							{
								symbolSize = S7Tables.DataTypes[i].size;
								break;
							}
						}
						// The operand is rewritten to the element size: with a 4-byte type
						// "DB10.DBB4" becomes "DB10.DBD4", and a 0-size bit type gives
						// "DB10.DBX4.0". Other sizes leave the operand unchanged.
						switch(symbolSize)
						{
							case 0:
								fieldOperandName = fieldOperandName.Replace("DBB","DBX");
								fieldOperandName += ".0";
								break;
							case 2:
								fieldOperandName = fieldOperandName.Replace("DBB","DBW");
								break;
							case 4:
								fieldOperandName = fieldOperandName.Replace("DBB","DBD");
								break;
							default:
								//Do nothing, the address should be ok
								break;
						}
					}
					catch(Exception)
					{
						// A parse failure, such as an index too large for int, leaves the symbol
						// treated as scalar.
						arrayFirstIdx = -1;
						arrayLastIdx = -1;
						arrayCurrIdx = -1;
					}
				}
			}

			S7Operand s7addr = new S7Operand(fieldOperandName, fieldDataTypeAsString);
			dataTypeId = s7addr.GetDataTypeIndex();
			fbConnected = (s7addr.GetEmptyFlag() == 0) && (dataTypeId >= 0) ? true : false;
		}

		public int DataType
		{
			get	{ return dataTypeId; }
		}
		public string OperandName
		{
			get
			{
				S7Operand s7addr = null;

				// The stored operand addresses the first element and is advanced by the element
				// distance, so range 1..8 with Index 4 advances 3. An operand that does not parse
				// is returned as stored.
				if(arrayFirstIdx>=0)
				{	//Data is an array, translate the index to a valid S7 address (with respect to the different symbol sizes)
					s7addr = new S7Operand(fieldOperandName, dataTypeId);
					if(s7addr.GetEmptyFlag() == 0)
					{
						s7addr.Advance(arrayCurrIdx - arrayFirstIdx);
						return s7addr.GetLocalizedOperand();
					}
				}
				return fieldOperandName;
			}
		}
		public string DataTypeAsString
		{
			get { return fieldDataTypeAsString; }
		}
		public string FullDataTypeString
		{
			get
			{
				int first = arrayFirstIdx, last = arrayLastIdx;
				if(arrayFirstIdx>=0)
					return String.Format("ARRAY [{0}..{1}] OF\r\n{2}", first.ToString(), last.ToString(), fieldDataTypeAsString);
				else
					return fieldDataTypeAsString;
			}
		}

		public bool IsSupported
		{
			get { return fbConnected; }
		}

		public string Comment
		{
			get { return fieldComment; }
		}

		public bool IsArray
		{
			get
			{
				return (arrayFirstIdx>=0) ? true : false;
			}
		}
		public int FirstIndex
		{
			get
			{
				return arrayFirstIdx;
			}
		}
		public int LastIndex
		{
			get
			{
				return arrayLastIdx;
			}
		}
		public int Index
		{
			get
			{
				return arrayCurrIdx;
			}
			set
			{
				// Clamps the value into the range, so for 0..9 a value of 15 becomes 9 and -3
				// becomes 0. On a scalar both bounds are -1, so Index stays -1.
				arrayCurrIdx = Math.Max(arrayFirstIdx, Math.Min(arrayLastIdx, value));
			}
		}

		#region base class virtual method overrides

		public override string GetFullSymbolName()
		{
			string rv = null;

			rv = base.GetFullSymbolName();
			if(arrayFirstIdx>=0)
			{
				return string.Format("{0}[{1}]", rv, arrayCurrIdx.ToString());
			}
			return rv;
		}

		#endregion

		/// <summary>
		/// Name without the [index] suffix that GetFullSymbolName adds for arrays.
		/// </summary>
		public string GetBaseSymbolName()
		{
			return base.GetFullSymbolName();
		}

		public string GetFullPathName()
		{
			string symbolName = null;
			if(parent == null)
				symbolName = this.Name;
			else
				symbolName = string.Format("{0}\\{1}", parent.Name, this.Name);
			if(arrayFirstIdx>=0)
				return string.Format("{0}[{1}]", symbolName, arrayCurrIdx.ToString());
			else
				return symbolName;
		}

		public string GetParentPath()
		{
			if(parent == null)
				return this.Name;
			else
				return string.Format("{0}\\{1}", parent.Name, this.Name);
		}

		public int GetByteOffset()
		{
			S7Operand s7addr = null;

			s7addr = new S7Operand(fieldOperandName, dataTypeId);
			if(s7addr.GetEmptyFlag() == 0)
				return s7addr.GetOffset(0);
			else
				return -1;	//No valid protocol syntax
		}

		public bool MatchesAddress(S7Operand addr)	//Used for address matches for symbol buffer updates
		{
			S7Operand s7addr2 = null;
			
			s7addr2 = new S7Operand(fieldOperandName, dataTypeId);
			if(s7addr2.GetEmptyFlag() != 0)
				return false;
			if(s7addr2.GetOperandTypeIndex() != addr.GetOperandTypeIndex())
				return false;

			if(arrayFirstIdx>=0)
			{	//Find the array element the address belongs to
				int size = addr.GetSize();
				// Operand type indexes of 15 and above compare the second offset field.
				int offsetIdx = (addr.GetOperandTypeIndex() >= 15) ? 1 : 0;
				int offset = addr.GetOffset(offsetIdx);
				int firstOffset = s7addr2.GetOffset(offsetIdx);
				if(size == 0)
				{	//Bit array, eight elements per byte
					if(offset < firstOffset || offset > firstOffset + (arrayLastIdx - arrayFirstIdx + 7) / 8)
						return false;
					// Eight elements share a byte, so first index 0, first offset 10, offset 11
					// and bit 3 give Index 0 + 8 + 3 = 11.
					arrayCurrIdx = arrayFirstIdx + (offset - firstOffset) * 8 + addr.GetBitIndex();
					return true;
				}
				if(offset < firstOffset || offset > firstOffset + (arrayLastIdx - arrayFirstIdx) * size)
					return false;
				// With element size 2, range 1..8, first offset 20 and offset 26, Index becomes 1
				// + 6/2 = 4.
				arrayCurrIdx = arrayFirstIdx + (offset - firstOffset) / size;
				return true;
			}

			// Scalars match only when both offsets and the bit index are equal.
			if(s7addr2.GetOffset(0) != addr.GetOffset(0))
				return false;
			if(s7addr2.GetOffset(1) != addr.GetOffset(1))
				return false;
			if(s7addr2.GetBitIndex() != addr.GetBitIndex())
				return false;
			return true;
		}
	}
}
