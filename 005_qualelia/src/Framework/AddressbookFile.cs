/*
 * AddressbookFile: name, size and time of an address-book file, to compare the local copies
 * with the ones on the controller's share. MessageLogger: collects the messages of a symbol
 * import (errors and information) and writes them to the program log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using qualelia.Logging;

public class AddressbookFile
{
    public string FileName;
    public long Length;
    public DateTime LastWriteTimeUtc;

    public AddressbookFile(FileInfo info)
    {
        FileName = info.Name;
        Length = info.Length;
        LastWriteTimeUtc = info.LastWriteTimeUtc;
    }

    /// <summary>same name (case ignored), size and time of last change</summary>
    public static bool IsSame(AddressbookFile a, AddressbookFile b)
    {
        return string.Compare(a.FileName, b.FileName, true) == 0 && a.Length == b.Length
            && a.LastWriteTimeUtc == b.LastWriteTimeUtc;
    }
}

public class MessageLogger
{
    public readonly List<string> Errors = new List<string>();
    public readonly List<string> Messages = new List<string>();

    public virtual void LogError(string message)
    {
        Errors.Add(message);
        qualeliaLogger.Log(Level.Exception, message);
    }

    public virtual void LogInfo(string message)
    {
        Messages.Add(message);
        qualeliaLogger.Log(Level.Info, message);
    }
}
