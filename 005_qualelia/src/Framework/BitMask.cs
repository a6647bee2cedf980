/*
 * BitMask: a fixed number of flags (e.g. the module addresses used on a link).
 */
using System;

[Serializable]
public class BitMask
{
    private readonly bool[] bits;

    public BitMask(int count)
    {
        bits = new bool[count];
    }

    public int Count
    {
        get { return bits.Length; }
    }

    public bool this[int index]
    {
        get { return index >= 0 && index < bits.Length && bits[index]; }
        set { bits[index] = value; }
    }

    /// <summary>no flag set</summary>
    public bool IsEmpty()
    {
        return Array.IndexOf(bits, true) < 0;
    }

    public bool IsKonst()
    {
        return IsEmpty();
    }

    /// <summary>number of the first set flag, -1 if none</summary>
    public int GetFirstBitNr()
    {
        return Array.IndexOf(bits, true);
    }

    public int IntKonst()
    {
        return GetFirstBitNr();
    }

    /// <summary>number of the first free flag, -1 if none</summary>
    public int GetFirstFreeBitNr()
    {
        return Array.IndexOf(bits, false);
    }
}
