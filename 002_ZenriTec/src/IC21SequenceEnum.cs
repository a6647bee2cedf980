/*
 * Enumerator of C21SEQUENCEINFO records that follows the Next, Skip, Reset and Clone pattern, with
 * DispIds one to four assigned in declaration order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZenriTec
{
    [ComImport]
    [Guid("2046EAFC-1330-49F3-AF2D-36BBF6FCA08A")]
    [TypeLibType(4288)]
    public interface IC21SequenceEnum
    {
        /// <summary>
        /// Writes one record to pInfo and the number actually fetched to peltFetched.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        void Next([In] uint celt, out C21SEQUENCEINFO pInfo, out uint peltFetched);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void Skip([In] uint celt);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void Reset();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void Clone([MarshalAs(UnmanagedType.Interface)] out IC21SequenceEnum ppEnum);
    }
}
