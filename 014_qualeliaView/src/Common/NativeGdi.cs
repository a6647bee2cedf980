/*
 * Declares the gdi32 entry points and the BITMAP layout used with them, plus GdiObject, a
 * disposable base that holds a raw GDI handle. Dispose() runs Dispose(true) and suppresses the
 * finalizer, while the finalizer runs Dispose(false). The base Dispose(bool) frees nothing, so
 * releasing the handle rests on an override, which can call ClearHandle afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace qualelia.View.Common
{
    /// <summary>
    /// gdi32 functions used by the GDI object wrappers (014 Common/Gdi.cs).
    /// </summary>
    public static class NativeGdi
    {
        /// <summary>
        /// Sequential layout in the field order of the Win32 BITMAP structure, which GetObject
        /// fills for a bitmap handle.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BITMAP
        {
            public int bmType;
            public int bmWidth;
            public int bmHeight;
            public int bmWidthBytes;
            public ushort bmPlanes;
            public ushort bmBitsPixel;
            public IntPtr bmBits;
        }

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateSolidBrush(int crColor);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern int GetObject(IntPtr hgdiobj, int cbBuffer, ref BITMAP lpvObject);

        /// <summary>
        /// HandleRef keeps the wrappers that own the handles reachable for the duration of the
        /// call.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(HandleRef hdc, HandleRef hgdiobj);
    }

    /// <summary>
    /// Owns a GDI handle; derived classes release it in Dispose(bool).
    /// </summary>
    public abstract class GdiObject : IDisposable
    {
        private IntPtr handle;

        protected GdiObject(IntPtr handle)
        {
            this.handle = handle;
        }

        ~GdiObject()
        {
            Dispose(false);
        }

        public IntPtr Handle
        {
            get { return handle; }
        }

        /// <summary>
        /// Zeroes the stored handle, so Handle no longer returns the released value.
        /// </summary>
        protected void ClearHandle()
        {
            handle = IntPtr.Zero;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
