// Decoding of samples read from acquisition memory in the byte orders the readers of FloatSeries.cs, IntegerSeries.cs and
// DiscretePoint.cs report (SampleEncoding): big-endian (all bytes reversed), word-swapped (the order of the
// 16-bit words reversed) and byte-swapped (the two bytes of each 16-bit word swapped).
using System;

internal static partial class CrcHelper
{
    // byte-swapped 32-bit word (the 16-bit words keep their place)
    public static uint ByteSwapped(uint value)
    {
        return ((value & 0x00FF00FFu) << 8) | ((value >> 8) & 0x00FF00FFu);
    }

    // the four bytes as they lie in memory
    public static float RawToSingle(uint value)
    {
        return BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
    }

    // big-endian float / double
    public static float ToSingle(uint value)
    {
        return RawToSingle(ByteOrder.Reverse(value));
    }

    public static float ToSingle(ulong value)
    {
        return (float)BigEndianToDouble(value);
    }

    // word-swapped float / double
    public static float AltToSingle(uint value)
    {
        return RawToSingle(value >> 16 | value << 16);
    }

    public static float AltToSingle(ulong value)
    {
        return (float)WordSwappedToDouble(value);
    }

    // byte-swapped float / double
    public static float BitsToSingle(uint value)
    {
        return RawToSingle(ByteSwapped(value));
    }

    public static float BitsToSingle(ulong value)
    {
        return (float)ByteSwappedToDouble(value);
    }

    public static double BigEndianToDouble(ulong value)
    {
        return BitConverter.Int64BitsToDouble((long)ByteOrder.Reverse(value));
    }

    public static double WordSwappedToDouble(ulong value)
    {
        ulong words = (value >> 48) | ((value >> 16) & 0xFFFF0000ul) | ((value << 16) & 0xFFFF00000000ul) | (value << 48);
        return BitConverter.Int64BitsToDouble((long)words);
    }

    public static double ByteSwappedToDouble(ulong value)
    {
        ulong bytes = ((value & 0x00FF00FF00FF00FFul) << 8) | ((value >> 8) & 0x00FF00FF00FF00FFul);
        return BitConverter.Int64BitsToDouble((long)bytes);
    }
}

// reverses the byte order of a value (big-endian data on a little-endian machine)
internal static class ByteOrder
{
    public static ushort Reverse(ushort value)
    {
        return Module1.SwapBytes16(value);
    }

    public static uint Reverse(uint value)
    {
        return Module1.SwapBytes32(value);
    }

    public static ulong Reverse(ulong value)
    {
        return (ulong)Module1.SwapBytes32((uint)value) << 32 | Module1.SwapBytes32((uint)(value >> 32));
    }
}
