/*
 * Vtable-only interface for reading samples after KeyFrame positions the search at a time.
 * ComConversionLoss marks that the type-library import could not fully express some original
 * signatures. The declaration order fixes the vtable slots and must not change.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZenriTec
{
    [ComImport]
    [ComConversionLoss]
    [Guid("7521223A-C459-4A10-859F-B7DA3CDCBEBC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IC21Search
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void KeyFrame([In] long time, [ComAliasName("ZenriTec.C21SearchOption"), In] C21SearchOption option);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void NextSample([Out] IntPtr ppFrame, out long pStartTime, out long pEndTime, out uint pSize, out byte pFlags);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Unlock();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SourceInformation(out SOURCE_INFORMATION pSourceInfo);
        /// <summary>
        /// Describes the sample as offsets instead of a pointer: a 64-bit window offset, a 32-bit
        /// window size and a frame offset, followed by the same time span, size and flags outputs
        /// as NextSample.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void NextSampleOffset(out ulong pWindowOffset, out uint pWindowSize, out uint pFrameOffset, out long pStartTime, out long pEndTime, out uint pSize, out byte pFlags);
        /// <summary>
        /// The mapping is returned as a uint handle for the given processId.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetFileMapping([In] uint processId, out uint pFileMapping);
    }
}
