/*
 * Sequential struct packed to 4 bytes, with fields at offsets 0, 4, 8 and 10, giving 12 bytes in
 * total.
 */
using System.Runtime.InteropServices;

namespace ZenriTec
{
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct CONTROLSTREAM_INFORMATION
    {
        public uint ciCtrlAddress;
        public uint ciSessionTimeoutSec;
        public ushort ciCtrlPort;
        public ushort ciDataPort;
    }
}
