/*
 * ModuleHost: the id of a PC interface, a 32-bit key of connection type (upper byte) and
 * instance number (lower 24 bits); ModuleKeyFactory builds it. ComponentBase2: the common
 * interface of interface nodes and module links.
 */
using System;

[Serializable]
public class ModuleHost : IComparable
{
    private uint key;

    public ModuleHost(uint key)
    {
        this.key = key;
    }

    public uint Key
    {
        get { return key; }
    }

    public ConnectionType Type
    {
        get { return (ConnectionType)(key >> 24); }
    }

    public int Instance
    {
        get { return (int)(key & 0xFFFFFF); }
    }

    /// <summary>the key formatted with a numeric format string (e.g. "X8")</summary>
    public string FormatKey(string format)
    {
        return key.ToString(format);
    }

    public int CompareTo(object obj)
    {
        return key.CompareTo(((ModuleHost)obj).key);
    }

    public override bool Equals(object obj)
    {
        ModuleHost other = obj as ModuleHost;
        return other != null && other.key == key;
    }

    public override int GetHashCode()
    {
        return (int)key;
    }

    public static bool operator ==(ModuleHost x, ModuleHost y)
    {
        if (ReferenceEquals(x, null))
            return ReferenceEquals(y, null);
        return x.Equals(y);
    }

    public static bool operator !=(ModuleHost x, ModuleHost y)
    {
        return !(x == y);
    }

    public override string ToString()
    {
        return Type.ToString() + " " + Instance;
    }
}

public static class ModuleKeyFactory
{
    public static ModuleHost Create(ConnectionType type, int instance)
    {
        return new ModuleHost(((uint)type << 24) | ((uint)instance & 0xFFFFFF));
    }
}

public interface ComponentBase2
{
}
