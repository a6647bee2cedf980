/*
 * Holds static lookup tables for S7 data types and operand types. The position of each DataTypes
 * entry equals its type code, and the entry records the size in bytes and the scaling range. Each
 * operand type has a local and an English mnemonic, a size, an area code, an optional parent and a
 * default data type that indexes into DataTypes. DisplayName picks the mnemonic from the static
 * S7Operand.English flag.
 */
using qualelia.Utility;

public class S7Tables
{
    public class DataTypeInfo
    {
        public int size;
        public string name;
        public int type;
        public double minScale;
        public double maxScale;

        public DataTypeInfo(int type, string name, int size, double minScale, double maxScale)
        {
            this.type = type;
            this.name = name;
            this.size = size;
            this.minScale = minScale;
            this.maxScale = maxScale;
        }
        public override string ToString()
        {
            return name;
        }
    }
    
    public class OperandTypeInfo
    {
        public int index;
        /// <summary>
        /// The parent is the name of another operand entry, "DB" for the DBX to DBD entries, or
        /// null.
        /// </summary>
        public string name, englishName, parent;
        public int varType, size, defaultDataType;
        public int agLinkType;
        public OperandTypeInfo(int index, string name, string englishName, int size,
                   int varType, string parent, int defaultDataType)
        {
            this.index = index;
            this.name = name;
            this.englishName = englishName;
            this.size = size;
            this.varType = varType;
            this.parent = parent;
            this.defaultDataType = defaultDataType;
            // This maps 0x81 (129) to 0, 0x82 to 1, 0x83 to 2 and 0x84 to 3. 0x80 (128) gives -1,
            // which is replaced by 10.
            this.agLinkType = varType - 129;
            if(agLinkType < 0) agLinkType = 10;
        }
        public override string ToString()
        {
            return DisplayName;
        }
        public string DisplayName
        {
            get { return S7Operand.English ? englishName : name; }
        }
    }    

    /// <summary>
    /// The position in the array equals the type field, so DataTypes[t] has type t. BOOL has size 0
    /// and CHAR shares BYTE's 0 to 255 range.
    /// </summary>
    public static DataTypeInfo[] DataTypes = new DataTypeInfo[]
    {
        new DataTypeInfo(0, "BOOL", 0, 0, 1),
        new DataTypeInfo(1, "BYTE", 1, 0, 255),
        new DataTypeInfo(2, "WORD", 2, 0, 65535),
        new DataTypeInfo(3, "DWORD", 4, 0, 4294967295),
        new DataTypeInfo(4, "INT", 2, -32768, 32767),
        new DataTypeInfo(5, "DINT", 4, -2147483648, 2147483647),
        new DataTypeInfo(6, "REAL", 4, -1E35, 1E35),
        new DataTypeInfo(7, "CHAR", 1, 0, 255)
    };

    /// <summary>
    /// The index field equals the array position. Size is in bytes, 0 for bit operands and -1 for
    /// DB itself. defaultDataType indexes DataTypes; for example, EW has size 2 and default 2,
    /// which is WORD.
    /// </summary>
    public static OperandTypeInfo[] OperandTypes = new OperandTypeInfo[]
    {
         new OperandTypeInfo(0, "E",  "I", 0, 0x81, null, 0),
         new OperandTypeInfo(1, "A",  "Q", 0, 0x82, null, 0),
         new OperandTypeInfo(2, "M",  "M", 0, 0x83, null, 0),
         new OperandTypeInfo(3, "EB", "IB", 1, 0x81, null, 1),
         new OperandTypeInfo(4, "AB", "QB", 1, 0x82, null, 1),
         new OperandTypeInfo(5, "MB", "MB", 1, 0x83, null, 1),
         new OperandTypeInfo(6, "EW", "IW", 2, 0x81, null, 2),
         new OperandTypeInfo(7, "AW", "QW", 2, 0x82, null, 2),
         new OperandTypeInfo(8, "MW", "MW", 2, 0x83, null, 2),
         new OperandTypeInfo(9, "ED", "ID", 4, 0x81, null, 3),
         new OperandTypeInfo(10, "AD", "QD", 4, 0x82, null, 3),
         new OperandTypeInfo(11, "MD", "MD", 4, 0x83, null, 3),
         new OperandTypeInfo(12, "PEB", "PIB", 1, 0x80, null, 1),
         new OperandTypeInfo(13, "PEW", "PIW", 2, 0x80, null, 2),
         new OperandTypeInfo(14, "PED", "PID", 4, 0x80, null, 3),
         new OperandTypeInfo(15, "DB", "DB", -1, 0x84, null, 1),
         new OperandTypeInfo(16, "DBX", "DBX", 0, 0x84, "DB", 0),
         new OperandTypeInfo(17, "DBB", "DBB", 1, 0x84, "DB", 1),
         new OperandTypeInfo(18, "DBW", "DBW", 2, 0x84, "DB", 2),
         new OperandTypeInfo(19, "DBD", "DBD", 4, 0x84, "DB", 3)
    };
}
