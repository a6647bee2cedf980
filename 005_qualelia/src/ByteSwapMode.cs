/*
 * Lists four byte-swap choices, converted for display by SwapModeConverter.
 */
using System.ComponentModel;

[TypeConverter(typeof(SwapModeConverter))]
public enum ByteSwapMode
{
    NoSwap,
    SwapOnDatatype,
    Swap16Bit,
    Swap8Bit
}
