/*
 * Copies selected fields out of a raw native block at fixed offsets, in native byte order. The
 * block must hold at least 86 bytes, because Kind is read as a 16-bit value at offset 84.
 */
using System;

[Serializable]
public class NativeSummary
{
    public uint BaseAddress;
    public int Kind;
    public uint StartValue;
    public uint Length;
    public uint Limit;
    public uint Offset;
    public uint Count;
    public bool Enabled;

    public unsafe NativeSummary(void* data)
    {
        byte* p = (byte*)data;

        this.Enabled = p[1] != 0;
        this.Kind = *(ushort*)(p + 84);
        this.BaseAddress = *(uint*)(p + 12);
        this.StartValue = *(uint*)(p + 48);
        this.Length = *(uint*)(p + 64);
        this.Limit = *(uint*)(p + 76);
        this.Offset = *(uint*)(p + 68);
        this.Count = *(uint*)(p + 72);
    }
}
