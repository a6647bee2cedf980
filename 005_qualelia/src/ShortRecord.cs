/*
 * Declares a 48-byte marshalable record: two flag bytes, two 16-bit codes and a table of exactly
 * 21 16-bit values.
 */
using System;
using System.Runtime.InteropServices;

[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 2)]
public class ShortRecord
{
    public byte Flag1;
    public byte Flag2;
    public ushort Code1;
    public ushort Code2;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
    public ushort[] Table;
}
