/*
 * Declares a marshalable record with sequential layout packed to two bytes. The ByValArray sizes
 * fix each array's length, so arrays passed to native code must have exactly those element counts.
 */
using System;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 2)]
public class ExtendedRecord
{
    public uint Id1;
    public uint Id2;
    public uint Id3;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public uint[] Block8;
    public uint Count;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public uint[] Triple1;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public uint[] Triple2;
    public ulong Stamp1;
    public ulong Stamp2;
    public ulong Stamp3;
    public uint Value;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
    public byte[] Name13;
    public int Offset1;
    public int Offset2;
    public int Offset3;
    public uint Word1;
    public uint Word2;
    public uint Word3;
    /// <summary>
    /// With Pack = 2, one padding byte follows Flag, Mode and the 13-byte Name13 before the next
    /// field.
    /// </summary>
    public byte Flag;
    public uint Word4;
    public uint Word5;
    public uint Word6;
    public int Index;
    public byte Mode;
    public uint Word7;
    public uint Word8;
    public int Extra;
}
