/*
 * Helpers of the MMC symbol reader (mmcfile.cs, MmcProgram): SignalTypes maps the folded type code
 * of a symbol row (0..7) to the data type of its signal; ConfigurationHost holds the folder of the
 * MMC programs (one sub folder of symbol files per program), the programs the configured
 * variables (MmcVariableEntry: variable and program name) come from, and logs the reader's errors.
 */
using System.Collections.Generic;
using qualelia.IoConfiguration;
using qualelia.Logging;

public class SignalTypes
{
    public IoDataType DataType;
    public int Size;

    public SignalTypes(IoDataType dataType, int size)
    {
        DataType = dataType;
        Size = size;
    }

    public static readonly SignalTypes[] Types = new SignalTypes[]
    {
        new SignalTypes(IoDataType.Int32, 4),    // 0: unknown type, read as 32 bit integer
        new SignalTypes(IoDataType.Bool, 1),     // 1
        new SignalTypes(IoDataType.Byte, 1),     // 2
        new SignalTypes(IoDataType.Int, 2),      // 3
        new SignalTypes(IoDataType.Word, 2),     // 4
        new SignalTypes(IoDataType.Int32, 4),    // 5
        new SignalTypes(IoDataType.Float32, 4),  // 6
        new SignalTypes(IoDataType.Double, 8),   // 7
    };
}

public class ConfigurationHost
{
    private static ConfigurationHost current;
    private string symbolPath;
    private List<MmcProgram> programs = new List<MmcProgram>();

    public ConfigurationHost(string symbolPath)
    {
        this.symbolPath = symbolPath;
    }

    /// <summary>takes the configured variables: makes the program of each one known and rescans
    /// the symbol files of every program (a changed program loads again on its next lookup)</summary>
    public void SetVariables(List<MmcVariableEntry> entries)
    {
        foreach (MmcVariableEntry entry in entries)
            if (FindProgram(entry.ProgramName) == null)
                programs.Add(new MmcProgram(this, entry.ProgramName));
        foreach (MmcProgram program in programs)
            program.RescanFiles();
    }

    private MmcProgram FindProgram(string name)
    {
        foreach (MmcProgram program in programs)
            if (string.Compare(program.Name, name, true) == 0)
                return program;
        return null;
    }

    public static ConfigurationHost Current
    {
        get
        {
            if (current == null)
                current = new ConfigurationHost(ConfigLoader.GetSymbolPath("MMC"));
            return current;
        }
    }

    public string GetSymbolPath()
    {
        return symbolPath;
    }

    public void Log(bool isError, string message)
    {
        qualeliaLogger.Log(isError ? Level.Warning : Level.Debug, "MMC symbols : " + message);
    }
}
