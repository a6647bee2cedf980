/*
 * RequestEntry: a signal an S7 request reads (S7 analog and digital signals): its operand, its operand
 * text and its symbol behind the CPU name of its module.
 */
public interface RequestEntry
{
    S7Operand Operand { get; }
    string S7SymbolWithCPU { get; }
    string S7OperandName { get; }
}

public partial class S7AnalogSignal : RequestEntry
{
    public virtual string S7SymbolWithCPU
    {
        get { return S7CpuSymbol.Of(ModuleLink.module, s7Symbol); }
    }
}

public partial class S7DigitalSignal : RequestEntry
{
    public virtual string S7SymbolWithCPU
    {
        get { return S7CpuSymbol.Of(ModuleLink.module, s7Symbol); }
    }
}

internal static class S7CpuSymbol
{
    /// <summary>"CPU\symbol" when the module (S7Module, S7CpuModule, S7CpuModule2) names a CPU, else the symbol</summary>
    public static string Of(ModuleBase module, string symbol)
    {
        string cpuName = null;
        if (module is S7Module)
            cpuName = ((S7Module)module).CPUName;
        else if (module is S7CpuModule)
            cpuName = ((S7CpuModule)module).CPUName;
        else if (module is S7CpuModule2)
            cpuName = ((S7CpuModule2)module).CPUName;
        if (string.IsNullOrEmpty(cpuName) || symbol.Length == 0)
            return symbol;
        return cpuName + "\\" + symbol;
    }
}
