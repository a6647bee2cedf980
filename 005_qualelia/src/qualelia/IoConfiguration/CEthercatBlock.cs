/*
 * Node types of the symbol tree. A block holds child blocks and variables, while a variable
 * carries its address, bit number, direction and a type looked up from its data type name in a
 * static table. Names not in the table map to Invalid, which makes IsSupported false.
 */
using System.Collections.Generic;

namespace qualelia.IoConfiguration
{
  public class CEthercatBlock : CEthercatSymbolObject
  {
    /// <summary>
    /// SymbolFile uses 0 for the root, 1 for input blocks, 2 for output blocks and 3 for slave
    /// blocks.
    /// </summary>
    public int ImageIndex;
    public List<CEthercatBlock> Blocks;
    public List<CEthercatVar> Variables;

    public CEthercatBlock(CSymbolObject parent, string name, int imageIndex)
      : base(parent, name)
    {
      ImageIndex = imageIndex;
      Blocks = new List<CEthercatBlock>();
      Variables = new List<CEthercatVar>();
    }
  }

  public class CEthercatVar : CEthercatSymbolObject
  {
    public string DatatypeAsString;
    public IoDataType Type;
    public string Comment;
    public uint Address;
    public int BitNr;
    public bool Output;

    protected static Dictionary<string, IoDataType> DataTypes;

    public CEthercatVar(CSymbolObject parent, string name, string dataType, string comment, int address, int bitNr, bool output)
      : base(parent, name)
    {
      Comment = comment;
      Address = (uint)address;
      BitNr = bitNr;
      Output = output;
      DatatypeAsString = dataType;
      // The lookup is case-sensitive, so "bool" maps to Invalid while "BOOL" maps to Digital.
      if (!DataTypes.TryGetValue(dataType, out Type))
        Type = IoDataType.Invalid;
    }

    public bool IsDigital
    {
      get { return Type == IoDataType.Digital; }
    }

    public bool IsSupported
    {
      get { return Type != IoDataType.Invalid; }
    }

    /// <summary>
    /// Runs before the first instance is created, so the table is ready for every constructor call.
    /// Several names share a type: BYTE, SINT and USINT are all Integer8, and UINT and WORD are
    /// both Word.
    /// </summary>
    static CEthercatVar()
    {
      DataTypes = new Dictionary<string, IoDataType>();
      DataTypes["BOOL"] = IoDataType.Digital;
      DataTypes["BYTE"] = IoDataType.Integer8;
      DataTypes["SINT"] = IoDataType.Integer8;
      DataTypes["USINT"] = IoDataType.Integer8;
      DataTypes["INT"] = IoDataType.Integer;
      DataTypes["UINT"] = IoDataType.Word;
      DataTypes["WORD"] = IoDataType.Word;
      DataTypes["DINT"] = IoDataType.DInt;
      DataTypes["UDINT"] = IoDataType.Integer32;
      DataTypes["DWORD"] = IoDataType.Integer32;
      DataTypes["REAL"] = IoDataType.Real;
    }
  }
}
