/*
 * RegistryStore: reads and writes the settings values under one key of HKEY_LOCAL_MACHINE
 * (sub key names relative to it; empty for the key itself).
 */
using System;
using Microsoft.Win32;

/// <summary>
/// Reads and writes settings under one fixed key path below HKEY_LOCAL_MACHINE, opening the key
/// anew on every call and closing it again. The typed readers return the caller's default when the
/// key or the value is missing. The writers create the key path when it is not there, and the Write
/// overloads choose the typed writer from the argument's type.
/// </summary>
public class RegistryStore
{
    private string path;

    public RegistryStore(string path)
    {
        this.path = path;
    }

    private string KeyPath(string subKey)
    {
        // With path "X", the sub key "a" gives "X\a", while a null or empty sub key gives "X".
        return string.IsNullOrEmpty(subKey) ? path : path + "\\" + subKey;
    }

    public object ReadValue(string subKey, string name)
    {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyPath(subKey)))
        {
            // The key is opened read-only; a missing key returns null, just as a missing value
            // does.
            return key == null ? null : key.GetValue(name);
        }
    }

    public void WriteValue(string subKey, string name, object value)
    {
        // CreateSubKey opens the key or creates every missing part of the path.
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath(subKey)))
        {
            key.SetValue(name, value);
        }
    }

    public bool ReadBool(string subKey, string name, bool def)
    {
        object v = ReadValue(subKey, name);
        // Bools are stored as 1 or 0, and any non-zero number reads back as true.
        return v == null ? def : Convert.ToInt32(v) != 0;
    }

    public int ReadInt(string subKey, string name, int def)
    {
        object v = ReadValue(subKey, name);
        return v == null ? def : Convert.ToInt32(v);
    }

    public string ReadString(string subKey, string name, string def)
    {
        object v = ReadValue(subKey, name);
        return v == null ? def : v.ToString();
    }

    public void WriteBool(string subKey, string name, bool value)
    {
        WriteValue(subKey, name, value ? 1 : 0);
    }

    public void WriteInt(string subKey, string name, int value)
    {
        WriteValue(subKey, name, value);
    }

    public void WriteString(string subKey, string name, string value)
    {
        // A null string is written as an empty string.
        WriteValue(subKey, name, value ?? string.Empty);
    }

    public void Write(string subKey, string name, bool value)
    {
        WriteBool(subKey, name, value);
    }

    public void Write(string subKey, string name, int value)
    {
        WriteInt(subKey, name, value);
    }

    public void Write(string subKey, string name, string value)
    {
        WriteString(subKey, name, value);
    }
}
