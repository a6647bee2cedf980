/*
 * Declares a 64-byte marshalable header with sequential, two-byte packed layout: twelve 32-bit
 * words, four of them in two pairs, then a 12-byte and a 4-byte buffer, with no padding between
 * fields.
 */
using System;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 2)]
public class HeaderBlock
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public uint[] Pair1;
    public uint Word1;
    public uint Word2;
    public uint Word3;
    public uint Word4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public uint[] Pair2;
    public uint Word5;
    public uint Word6;
    public uint Word7;
    public uint Word8;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
    public byte[] Buffer12;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public byte[] Buffer4;
}
