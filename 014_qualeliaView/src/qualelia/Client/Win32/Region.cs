/*
 * Declares Win32 interop types: sequential structs for region data, GDI region result codes and
 * the special z-order handles used with SetWindowPos.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// Disable unused private field warnings
#pragma warning disable 169

namespace qualelia.Client.Win32
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RGNDATA
    {
        public RGNDATAHEADER rdh;
        /// <summary>
        /// This byte marks only where the native variable-length rectangle data starts after the
        /// header; the data itself follows in native memory.
        /// </summary>
        public byte Buffer;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RGNDATAHEADER
    {
        public int dwSize;
        public int iType;
        public int nCount;
        /// <summary>
        /// The size in bytes of the rectangle data in the buffer.
        /// </summary>
        public int nRgnSize;
        public RECT rcBound;
    }

    public enum RegionType
    {
        ERROR = 0,
        NULLREGION = 1,
        SIMPLEREGION = 2,
        COMPLEXREGION = 3
    }

    public enum SetWindowPosZOrder
    {
        HWND_TOP = 0,
        HWND_BOTTOM = 1,
        HWND_TOPMOST = -1,
        HWND_NOTOPMOST = -2
    }
}
