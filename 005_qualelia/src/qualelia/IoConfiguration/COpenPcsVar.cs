/*
 * Wraps a variable's integer type code and answers type questions through the PlcDataType table.
 * Each property looks the code up again through FromVarType, so out-of-range codes behave as
 * UNDEFINED.
 */
namespace qualelia.IoConfiguration
{
    using qualelia;
    using System.Runtime;
    using System.Runtime.InteropServices;

    public class COpenPcsVar : COpenPcsSymbolObject
    {
        public int VarType;

        public COpenPcsVar(CSymbolObject parent, string name, int varType) : base(parent, name)
        {
            this.VarType = varType;
        }

        public string DatatypeAsString
        {
            get
            {
                return PlcDataType.FromVarType(this.VarType).dataTypeAsString;
            }
        }

        /// <summary>
        /// Casts the table code directly to IoDataType, so an unsupported code yields -1 cast to
        /// the enum; IsSupported tells these cases apart.
        /// </summary>
        public IoDataType DataType
        {
            get
            {
                return (IoDataType) PlcDataType.FromVarType(this.VarType).dataType;
            }
        }

        /// <summary>
        /// True unless the mapped dataType is -1: e.g. code 11 (REAL) maps to 2 and is supported,
        /// while code 20 (STRING) maps to -1 and is not.
        /// </summary>
        public bool IsSupported
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                int supported;
                if (PlcDataType.FromVarType(this.VarType).dataType != -1)
                {
                    supported = 1;
                }
                else
                {
                    supported = 0;
                }
                return supported != 0;
            }
        }

        /// <summary>
        /// True only for codes whose dataType is 0, which in the table are BOOL (1) and BIT (0x18).
        /// </summary>
        public bool IsDigital
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                int digital;
                if (PlcDataType.FromVarType(this.VarType).dataType == 0)
                {
                    digital = 1;
                }
                else
                {
                    digital = 0;
                }
                return digital != 0;
            }
        }
    }
}
