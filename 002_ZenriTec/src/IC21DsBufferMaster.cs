/*
 * Vtable-only interface through which instances of the same type link to each other: AddSlave and
 * RemoveSlave each take another IC21DsBufferMaster, and the move, speed and seek methods carry
 * times as longs and the rate as a double. Calls are resolved by vtable slot, so the declaration
 * order of these methods must stay exactly as it is.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZenriTec
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("5F1489F6-996B-4E40-9A44-3171DF6297A3")]
    public interface IC21DsBufferMaster
    {
        /// <summary>
        /// Returns three values in one call through out parameters: two longs and a double rate.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetReference(out long pStreamStartTime, out long pSegmentStartTime, out double pRate);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetCurrentBufferTime(out long pCurrentTime);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddSlave([In, MarshalAs(UnmanagedType.Interface)] IC21DsBufferMaster pSlave);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void MasterMove([In] long time, [In, MarshalAs(UnmanagedType.IUnknown)] object pSender);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SlaveSetSpeed([In] double rate);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SlaveSeek([In] ref long pCurrentTime, [In] ref long pBeginStop, [In] ref long pEndStop);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RemoveSlave([In, MarshalAs(UnmanagedType.Interface)] IC21DsBufferMaster pSlave);
    }
}
