/*
 * Enumerator over STORAGE_ENTRY records using Next, Skip, Reset and Clone; its methods carry no
 * DispId and are called by vtable slot in declaration order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZenriTec
{
    [ComImport]
    [Guid("DD15AD79-2F7D-424F-A9B4-E94361DEA3AD")]
    [TypeLibType(0x1000)]
    public interface IC21StorageEnum
    {
        /// <summary>
        /// Returns one STORAGE_ENTRY through pelt and the number fetched through pceltFetched.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Next([In] uint celt, out STORAGE_ENTRY pelt, out uint pceltFetched);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Skip([In] uint celt);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Reset();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Clone([MarshalAs(UnmanagedType.Interface)] out IC21StorageEnum ppSourceEnum2);
    }
}
