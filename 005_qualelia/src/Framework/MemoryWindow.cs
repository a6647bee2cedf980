/*
 * MemoryWindow: the 4 KB memory window of a Simolink board as SimolinkConfig.ComputeChecksum
 * reads it through a pointer (XOR of the 16-bit words outside the bytes 512..707).
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 4096)]
public struct MemoryWindow
{
}
