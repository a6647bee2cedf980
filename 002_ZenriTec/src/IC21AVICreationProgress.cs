/*
 * IUnknown-based callback interface with a single method that receives a 64-bit time value; it is
 * reached by vtable slot and has no dispatch identifiers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZenriTec
{
    [ComImport]
    [Guid("E6AAE229-D083-43AD-BA9F-9103855BC998")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IC21AVICreationProgress
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AVICreationProgress([In] long time);
    }
}
