/*
 * ConfigLoader: the folders the model reads its symbol files, catalogs and data from. All lie
 * under DataDirectory (default: the common application data folder of the program).
 */
using System;
using System.IO;

public static class ConfigLoader
{
    public static string DataDirectory = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        Path.Combine("qualelia", "qualeliaPDA"));

    public static string GetPath(string sub)
    {
        return Path.Combine(DataDirectory, sub);
    }

    public static string GetSymbolPath(string sub)
    {
        return Path.Combine(Path.Combine(DataDirectory, "Symbols"), sub);
    }

    public static string GetDataPath(string sub)
    {
        return GetSymbolPath(sub);
    }

    public static string GetDataDirectory(string sub)
    {
        return GetSymbolPath(sub);
    }

    public static string GetConfigFilePath(string fileName)
    {
        return Path.Combine(Path.Combine(DataDirectory, "Config"), fileName);
    }
}
