/*
 * Maps integer variable-type codes to a display name and an IoDataType code through a static
 * 41-entry table indexed by code. The static constructor fills Types once, so that each slot's
 * index equals its varType. FromVarType reads the table and falls back to the UNDEFINED entry for
 * any code outside it. COpenPcsVar uses the result for its type name, data type and support
 * checks, and a dataType of -1 marks a type with no IoDataType mapping.
 */
using System.Runtime;

public class PlcDataType
{
    /// <summary>
    /// Code under which this entry sits in Types; FromVarType depends on the two matching.
    /// </summary>
    public int varType;
    public string dataTypeAsString;
    /// <summary>
    /// IoDataType code for this type, or -1 when there is none; COpenPcsVar treats -1 as
    /// unsupported and 0 as digital.
    /// </summary>
    public int dataType;
    public static PlcDataType[] Types;

    public PlcDataType(int varType, string dataTypeAsString, int dataType)
    {
        this.varType = varType;
        this.dataTypeAsString = dataTypeAsString;
        this.dataType = dataType;
    }

    public override string ToString()
    {
        return this.dataTypeAsString;
    }

    /// <summary>
    /// Never throws for a bad code: e.g. -5 or 41 both return the UNDEFINED entry at index 0, whose
    /// dataType of -1 reads as unsupported.
    /// </summary>
    public static PlcDataType FromVarType(int varType)
    {
        PlcDataType type;
        if ((varType < 0) || (varType >= Types.Length))
        {
            type = Types[0];
        }
        else
        {
            type = Types[varType];
        }
        return type;
    }

    static PlcDataType()
    {
        // Size 0x29 covers codes 0 through 40; a code above 40 needs a larger array, or
        // FromVarType maps it to UNDEFINED.
        Types = new PlcDataType[0x29];
        Types[0] = new PlcDataType(0, "UNDEFINED", -1);
        Types[1] = new PlcDataType(1, "BOOL", 0);
        Types[2] = new PlcDataType(2, "BYTE", 4);
        Types[3] = new PlcDataType(3, "WORD", 5);
        Types[4] = new PlcDataType(4, "DWORD", 3);
        Types[5] = new PlcDataType(5, "USINT", 4);
        Types[6] = new PlcDataType(6, "UINT", 5);
        Types[7] = new PlcDataType(7, "UDINT", 3);
        Types[8] = new PlcDataType(8, "SINT", 4);
        Types[9] = new PlcDataType(9, "INT", 1);
        Types[10] = new PlcDataType(10, "DINT", 6);
        Types[11] = new PlcDataType(11, "REAL", 2);
        Types[12] = new PlcDataType(12, "TIME", 3);
        Types[13] = new PlcDataType(13, "DATE", 3);
        Types[14] = new PlcDataType(14, "TIME OF DAY", 3);
        Types[15] = new PlcDataType(15, "DATE AND TIME", -1);
        Types[0x10] = new PlcDataType(0x10, "LWORD", -1);
        Types[0x11] = new PlcDataType(0x11, "ULINT", -1);
        Types[0x12] = new PlcDataType(0x12, "LINT", -1);
        Types[0x13] = new PlcDataType(0x13, "LREAL", 15);
        Types[20] = new PlcDataType(20, "STRING", -1);
        Types[0x15] = new PlcDataType(0x15, "ENUM", 5);
        Types[0x16] = new PlcDataType(0x16, "ARRAY", -1);
        Types[0x17] = new PlcDataType(0x17, "STRUCT", -1);
        Types[0x18] = new PlcDataType(0x18, "BIT", 0);
        Types[0x19] = new PlcDataType(0x19, "BCD REAL", -1);
        Types[0x1a] = new PlcDataType(0x1a, "REFERENCE", -1);
        Types[0x1b] = new PlcDataType(0x1b, "USER", -1);
        Types[0x1c] = new PlcDataType(0x1c, "ARRAY OF ARRAY", -1);
        Types[0x1d] = new PlcDataType(0x1d, "ARRAY OF STRUCT", -1);
        Types[30] = new PlcDataType(30, "STRUCT OF STRUCT", -1);
        Types[0x1f] = new PlcDataType(0x1f, "STRUCT OF ARRAY", -1);
        Types[0x20] = new PlcDataType(0x20, "INIT", -1);
        Types[0x21] = new PlcDataType(0x21, "FB INSTANCE", -1);
        Types[0x22] = new PlcDataType(0x22, "INT24", 0x15);
        Types[0x23] = new PlcDataType(0x23, "REAL48", -1);
        Types[0x24] = new PlcDataType(0x24, "ADDRESS", -1);
        // Codes 0x25 to 0x27 still get slots of their own, so lookups of them return these entries
        // and not UNDEFINED.
        Types[0x25] = new PlcDataType(0x25, "", -1);
        Types[0x26] = new PlcDataType(0x26, "", -1);
        Types[0x27] = new PlcDataType(0x27, "", -1);
        Types[40] = new PlcDataType(40, "COUNT", -1);
    }
}
