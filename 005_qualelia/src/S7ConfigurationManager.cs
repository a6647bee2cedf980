/*
 * Keeps the process-wide table of PLC CPUs built from the "*.adr" address book files in the S7
 * data directory, and resolves backslash-separated symbol paths into objects of that tree. Load
 * calls LoadAddressbooks at most once unless forced. LoadAddressbooks reads only each file's CPU
 * and FP header lines and hands the open book to S7Cpu.Attach, which records where the programs
 * start. It then drops CPUs whose file has disappeared and publishes the CPU names to
 * S7CpuNameEditor. The programs, blocks and connectors are read later. TryResolvePath loads the
 * CPU and program on demand and then matches the block and connector, all by case-insensitive
 * name.
 */
using System;

public class S7ConfigurationManager
{
    /// <summary>
    /// Created lazily by Current and never replaced. The getter has no locking, so two threads that
    /// reach it first at the same time could each build an instance.
    /// </summary>
    protected static S7ConfigurationManager current;

    public static S7ConfigurationManager Current
    {
        get
        {
            if (current == null)
            {
                current = new S7ConfigurationManager();
            }
            S7ConfigurationManager instance;
            instance = current;
            return instance;
        }
    }

    protected string SymbolPath;
    /// <summary>
    /// Set before loading starts, so a second Load without force returns false even if the first
    /// load failed on every file.
    /// </summary>
    protected bool bLoaded;
    /// <summary>
    /// Holds S7Cpu objects; lookups scan it linearly and compare names case-insensitively.
    /// </summary>
    protected System.Collections.ArrayList cpuTable;

    /// <summary>
    /// Returns the result of LoadAddressbooks, which is true when any CPU was reloaded or removed.
    /// It returns false without doing anything when already loaded and force is false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool Load([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool force)
    {
        bool result;
        if (bLoaded && !force)
        {
            result = false;
        }
        else
        {
            bLoaded = true;
            result = LoadAddressbooks();
        }
        return result;
    }

    /// <summary>
    /// Deletes the symbol directory recursively and recreates it empty. It then clears the CPU
    /// table and the loaded flag, so the next Load rescans from scratch.
    /// </summary>
    public void DeleteAddressbooks()
    {
        System.Exception createError;
        System.Exception deleteError;

        deleteError = null;
        createError = null;

        Log(false, "************* Deleting all S7 addressbooks *************");
        try
        {
            System.IO.Directory.Delete(SymbolPath, true);
        }
        catch (System.Exception ex)
        {
            deleteError = ex;
            Log(true, string.Format("Error deleting addressbooks in {0} : {1}", SymbolPath, deleteError.Message));
        }
        // Runs in a separate try so that the directory is still recreated after a failed delete;
        // both failures are only logged.
        try
        {
            System.IO.Directory.CreateDirectory(SymbolPath);
        }
        catch (System.Exception ex)
        {
            createError = ex;
            Log(true, string.Format("Error creating addressbookpath at {0} : {1}", SymbolPath, createError.Message));
        }
        bLoaded = false;
        cpuTable.Clear();
    }

    /// <summary>
    /// Splits the path on backslashes into CPU, program, block and connector, for example
    /// "Cpu1\Prog\Blk\Out[2]". It returns true only when all four are found. On failure the ref
    /// parameters still hold every level that matched before the miss, so a caller can tell how far
    /// resolution got. A path with fewer than four parts returns false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool TryResolvePath(string path, ref qualelia.IoConfiguration.S7Cpu cpu, ref qualelia.IoConfiguration.S7FP fp, ref qualelia.IoConfiguration.S7Block block, ref qualelia.IoConfiguration.S7Connector connector)
    {
        bool result;
        string[] parts;
        qualelia.IoConfiguration.S7FP foundFp;
        qualelia.IoConfiguration.S7Cpu foundCpu;
        qualelia.IoConfiguration.S7Block foundBlock;

        char[] separators = null;
        parts = null;
        foundCpu = null;
        foundFp = null;
        foundBlock = null;
        // Cleared first so that no value passed in by the caller survives a failed lookup.
        cpu = null;
        fp = null;
        block = null;
        connector = null;

        if (path == null)
        {
            result = false;
        }
        else
        {
            separators = new char[1];
            separators[0] = '\\';
            parts = path.Split(separators);
            if (parts.Length < 1)
            {
                result = false;
            }
            else
            {
                foundCpu = FindCpuByName(parts[0]);
                if (foundCpu == null)
                {
                    result = false;
                }
                else
                {
                    cpu = foundCpu;
                    // Loading happens before the program lookup because a CPU's FPs list is empty
                    // until its pending address book data has been read.
                    foundCpu.Load();
                    if (parts.Length < 2)
                    {
                        result = false;
                    }
                    else
                    {
                        foundFp = (qualelia.IoConfiguration.S7FP)FindSymbolObject(foundCpu.FPs, parts[1]);
                        if (foundFp == null)
                        {
                            result = false;
                        }
                        else
                        {
                            fp = foundFp;
                            // This reads the program's blocks from the file on first use; it does
                            // nothing once the program has any blocks.
                            foundFp.Load();
                            if (parts.Length < 3)
                            {
                                result = false;
                            }
                            else
                            {
                                foundBlock = (qualelia.IoConfiguration.S7Block)FindSymbolObject(foundFp.FBs, parts[2]);
                                if (foundBlock == null)
                                {
                                    result = false;
                                }
                                else
                                {
                                    // No load step is needed here because each S7Block reads its
                                    // connectors in its constructor.
                                    block = foundBlock;
                                    if (parts.Length < 4)
                                    {
                                        result = false;
                                    }
                                    else
                                    {
                                        // A trailing "[n]" on the last part is removed before the
                                        // name lookup, and n is written to the matched connector's
                                        // Index.
                                        connector = FindConnectorInBlock(foundBlock.Connectors, parts[3]);
                                        result = connector != null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Wraps TryResolvePath and discards the partial results, giving either a fully resolved
    /// connector or null.
    /// </summary>
    public qualelia.IoConfiguration.S7Connector FindConnector(string path)
    {
        qualelia.IoConfiguration.S7Connector result;
        qualelia.IoConfiguration.S7Connector connector;
        qualelia.IoConfiguration.S7Cpu cpu;
        qualelia.IoConfiguration.S7FP fp;
        qualelia.IoConfiguration.S7Block block;

        connector = null;
        block = null;
        cpu = null;
        fp = null;


        if (TryResolvePath(path, ref cpu, ref fp, ref block, ref connector))
        {
            result = connector;
        }
        else 
        { 
            result = null; 
        }
        return result;
    }

    /// <summary>
    /// Looks up only the first path segment, the CPU name, and does not load that CPU's data.
    /// </summary>
    public qualelia.IoConfiguration.S7Cpu FindCpu(string path)
    {
        string[] parts;

        parts = null;

        char[] separators = null;
        separators = new char[1];
        separators[0] = '\\';
        parts = path.Split(separators);

        qualelia.IoConfiguration.S7Cpu cpu;
        qualelia.IoConfiguration.S7Cpu result;
        if (parts.Length > 0)
        {
            cpu = FindCpuByName(parts[0]);

            result = cpu;
        }
        else
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// isError does not affect the outcome: every message goes to the logger at Debug level with
    /// the "S7 config : " prefix.
    /// </summary>
    public virtual void Log([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isError, string message)
    {
        qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug, "S7 config : " + message);
    }

    /// <summary>
    /// Strips a known prefix. "SYMBOL\\Cpu1\x" becomes "Cpu1\x" (8 characters removed), "DBS\Cpu1"
    /// becomes "Cpu1" (4 removed), null becomes an empty string, and any other path is returned
    /// unchanged.
    /// </summary>
    public static string NormalizePath(string path)
    {
        string result;
        if (path == null)
        {
            result = string.Empty;
        }
        else if (path.StartsWith("SYMBOL\\\\"))
        {
            result = path.Remove(0, 8);
        }
        else if (path.StartsWith("DBS\\"))
        {
            result = path.Remove(0, 4);
        }
        else
        {
            result = path;
        }
        return result;
    }

    /// <summary>
    /// Protected so that instances come from Current or from subclasses.
    /// </summary>
    protected S7ConfigurationManager()
    {
        cpuTable = new System.Collections.ArrayList(10);
        SymbolPath = ConfigLoader.GetDataDirectory("S7");
        bLoaded = false;
    }

    /// <summary>
    /// Rescans the address book files and reconciles the CPU table with them. It returns true when
    /// any CPU's Attach reported new or changed data, or when a CPU was removed.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    protected bool LoadAddressbooks()
    {
        qualelia.IoConfiguration.CAddressBook book;
        int cpuIndex;
        string[] files;
        int removeIndex;
        int fileIndex;
        bool result;
        int resetIndex;
        qualelia.IoConfiguration.S7Cpu unusedCpu;
        System.Exception loadError;
        qualelia.IoConfiguration.S7Cpu cpu;
        string cpuName;
        string fileName;
        System.Exception listError;
        qualelia.IoConfiguration.S7Cpu attachedCpu = null;
        files = null;
        listError = null;
        fileName = null;
        book = null;
        cpuName = null;
        cpu = null;
        loadError = null;
        unusedCpu = null;
        // Clearing every flag first lets the removal pass below find CPUs that no file attached
        // during this scan.
        for (resetIndex = 0; resetIndex < cpuTable.Count; resetIndex = resetIndex + 1)
        {
            attachedCpu = (qualelia.IoConfiguration.S7Cpu)cpuTable[resetIndex];
            attachedCpu.addressbookAttached = false;
        }
        try
        {
            // An empty symbol path yields no files, so every existing CPU is removed below. A
            // missing directory is created and then listed as empty.
            if (SymbolPath.Length == 0)
            {
                files = new string[0];
            }
            else
            {
                if (!System.IO.Directory.Exists(SymbolPath))
                {
                    System.IO.Directory.CreateDirectory(SymbolPath);
                }
                files = System.IO.Directory.GetFiles(SymbolPath, "*.adr");
            }
        }
        catch (System.Exception ex)
        {
            listError = ex;
            Log(true, listError.Message);
            files = new string[0];
        }
        result = false;
        for (fileIndex = 0; fileIndex < files.Length; fileIndex = fileIndex + 1)
        {
            fileName = System.IO.Path.Combine(SymbolPath, files[fileIndex]);
            book = null;
            try
            {
                try
                {
                    book = new qualelia.IoConfiguration.CAddressBook(fileName);
                    // Skips lines until the first one whose first token is "CPU"; its second token
                    // names the CPU.
                    do
                    {
                        book.NextNonEmptyLine();
                    }
                    while (string.Compare(book[0], "CPU") != 0);
                    cpuName = book[1];
                    cpu = GetOrAddCpu(cpuName);
                    // Skips on to the first "FP" line, whose second token is the number of
                    // programs that Attach records as the capacity.
                    do
                    {
                        book.NextNonEmptyLine();
                    }
                    while (string.Compare(book[0], "FP") != 0);
                    // OR-ing keeps true once any file has changed. Attach leaves the book
                    // positioned just after the FP line, which is where the CPU will later resume
                    // reading.
                    result = result | cpu.Attach(book, int.Parse(book[1]));
                }
                catch (System.Exception ex)
                {
                    // A bad file is logged and skipped, and the remaining files are still
                    // processed. If two files name the same CPU, the second Attach throws after
                    // clearing the CPU's flag, so the CPU is dropped below unless a later file
                    // attaches it again.
                    loadError = ex;
                    Log(true, Localizer.GetString("ErrS7Addressbook", loadError.Message));
                }
            }
            finally
            {
                if (book != null)
                {
                    book.Close();
                }
            }
        }
        // Walks backwards so that removing an entry does not shift the entries still to be
        // checked.
        for (removeIndex = cpuTable.Count - 1; removeIndex >= 0; removeIndex--)
        {
            unusedCpu = (qualelia.IoConfiguration.S7Cpu)cpuTable[removeIndex];
            if (!unusedCpu.addressbookAttached)
            {
                cpuTable.Remove(unusedCpu);
                result = true;
            }
        }
        // The editor's name list is rebuilt on every scan and follows the order of the table.
        qualelia.IoConfiguration.S7CpuNameEditor.Cpus = new string[cpuTable.Count];
        for (cpuIndex = 0; cpuIndex < cpuTable.Count; cpuIndex = cpuIndex + 1)
        {
            qualelia.IoConfiguration.S7CpuNameEditor.Cpus[cpuIndex] = ((qualelia.IoConfiguration.CSymbolObject)cpuTable[cpuIndex]).Name;
        }
        return result;
    }

    /// <summary>
    /// Returns the first CPU whose name matches case-insensitively, or null.
    /// </summary>
    protected qualelia.IoConfiguration.S7Cpu FindCpuByName(string name)
    {
        int index;
        qualelia.IoConfiguration.S7Cpu cpu = null;

        for (index = 0; index < cpuTable.Count; index = index + 1)
        {
            cpu = (qualelia.IoConfiguration.S7Cpu)cpuTable[index];
            if (string.Compare(cpu.Name, name, true) == 0)
            {
                return cpu;
            }
        }
        return null;
    }

    /// <summary>
    /// New CPUs are appended to the table, so table order follows the order in which files first
    /// named them.
    /// </summary>
    protected qualelia.IoConfiguration.S7Cpu GetOrAddCpu(string name)
    {
        qualelia.IoConfiguration.S7Cpu cpu = null;

        cpu = FindCpuByName(name);
        if (cpu != null)
        {
            return cpu;
        }
        else
        {
            cpu = new qualelia.IoConfiguration.S7Cpu(this, name);
            cpuTable.Add(cpu);
            return cpu;
        }
    }

    /// <summary>
    /// Linear, case-insensitive scan that returns the first match or null. Every entry in the list
    /// must be a CSymbolObject for the cast to succeed.
    /// </summary>
    protected qualelia.IoConfiguration.CSymbolObject FindSymbolObject(System.Collections.ArrayList list, string name)
    {
        int index;
        qualelia.IoConfiguration.CSymbolObject symbol = null;

        for (index = 0; index < list.Count; index = index + 1)
        {
            symbol = (qualelia.IoConfiguration.CSymbolObject)list[index];
            if (string.Compare(symbol.Name, name, true) == 0)
            {
                return symbol;
            }
        }
        return null;
    }

    /// <summary>
    /// Separates an optional array index from a connector name before the lookup. The index is
    /// written into the shared connector object, so it stays in effect for later users of that
    /// connector.
    /// </summary>
    protected qualelia.IoConfiguration.S7Connector FindConnectorInBlock(System.Collections.ArrayList connectors, string name)
    {
        string trimmed;
        int bracket;
        qualelia.IoConfiguration.S7Connector connector;
        int index;

        string indexText = null;
        connector = null;
        index = -1;
        trimmed = name.Trim();
        if (trimmed.EndsWith("]"))
        {
            bracket = trimmed.LastIndexOf('[');
            if (bracket > 0)
            {
                try
                {
                    // For "Out[3]", bracket is 3 and the length is 6, so Substring(4, 1) yields
                    // "3" and the index is 3.
                    indexText = trimmed.Substring(bracket + 1, trimmed.Length - 1 - bracket - 1);
                    index = int.Parse(indexText);
                }
                catch (System.Exception)
                {
                }
                // The bracket part is removed even when the number fails to parse; index then
                // stays -1 and Index is left untouched. A name that starts with "[" (bracket 0) is
                // looked up unchanged.
                trimmed = trimmed.Remove(bracket, trimmed.Length - bracket);
            }
        }
        connector = FindSymbolObject(connectors, trimmed) as qualelia.IoConfiguration.S7Connector;
        if (connector != null && index >= 0)
        {
            connector.Index = index;
        }
        return connector;
    }
}
