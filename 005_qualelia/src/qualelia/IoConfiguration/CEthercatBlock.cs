using System.Collections.Generic;

namespace qualelia.IoConfiguration
{
  public class CEthercatBlock : CEthercatSymbolObject
  {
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
    public DataType Type;
    public string Comment;
    public uint Address;
    public int BitNr;
    public bool Output;

    protected static Dictionary<string, DataType> DataTypes;

    public CEthercatVar(CSymbolObject parent, string name, string dataType, string comment, int address, int bitNr, bool output)
      : base(parent, name)
    {
      Comment = comment;
      Address = (uint)address;
      BitNr = bitNr;
      Output = output;
      DatatypeAsString = dataType;
      if (!DataTypes.TryGetValue(dataType, out Type))
        Type = DataType.Invalid;
    }

    public bool IsDigital
    {
      get { return Type == DataType.Digital; }
    }

    public bool IsSupported
    {
      get { return Type != DataType.Invalid; }
    }

    static CEthercatVar()
    {
      DataTypes = new Dictionary<string, DataType>();
      DataTypes["BOOL"] = DataType.Digital;
      DataTypes["BYTE"] = DataType.Integer8;
      DataTypes["SINT"] = DataType.Integer8;
      DataTypes["USINT"] = DataType.Integer8;
      DataTypes["INT"] = DataType.Integer;
      DataTypes["UINT"] = DataType.Word;
      DataTypes["WORD"] = DataType.Word;
      DataTypes["DINT"] = DataType.DInt;
      DataTypes["UDINT"] = DataType.Integer32;
      DataTypes["DWORD"] = DataType.Integer32;
      DataTypes["REAL"] = DataType.Real;
    }
  }
}
