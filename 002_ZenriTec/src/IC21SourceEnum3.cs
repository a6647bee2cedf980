/*
 * Enumerator over SOURCE_ENTRY3 records using Next, Skip, Reset and Clone; its methods carry no
 * DispId and are called by vtable slot in declaration order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZenriTec
{
    [ComImport]
    [Guid("12046524-FC08-43FC-8013-30AA225D83C6")]
    [TypeLibType(0x1000)]
    public interface IC21SourceEnum3
    {
        /// <summary>
        /// Returns one SOURCE_ENTRY3 through pelt and the number fetched through pceltFetched.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Next([In] uint celt, out SOURCE_ENTRY3 pelt, out uint pceltFetched);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Skip([In] uint celt);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Reset();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Clone([MarshalAs(UnmanagedType.Interface)] out IC21SourceEnum3 ppSourceEnum3);
    }
}
