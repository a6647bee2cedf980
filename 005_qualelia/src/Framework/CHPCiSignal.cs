/*
 * CHPCiSignal: one signal of an HPCi symbol list (the reference an HPCi analog or digital signal
 * takes its symbol, request address, type, comments and optional scaling from; lite signals of a
 * CC100 also give their offset and bit).
 */
namespace qualelia.IoConfiguration
{
    public class CHPCiSignal : CSymbolObject
    {
        public IoDataType Type;
        public string Comment1 = string.Empty;
        public string Comment2 = string.Empty;
        public bool AreOptionalParametersDefined;
        public string Unit = string.Empty;
        public double ScaleGain = 1.0;
        public double ScaleOffset = 0.0;
        public bool IsLiteSignal;
        public int cc100Offset;
        public int cc100BitNr;
        protected uint requestAddress;

        public CHPCiSignal(CSymbolObject parent, string name, uint requestAddress, IoDataType type)
            : base(parent, name)
        {
            this.requestAddress = requestAddress;
            this.Type = type;
        }

        public uint GetRequestAddress()
        {
            return requestAddress;
        }
    }
}
