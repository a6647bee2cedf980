/*
 * Read-only view of one sequence: a BSTR name, six times as doubles and a file size as an int.
 * Each is a get-only property with DispIds one to eight, so the interface provides no way to
 * change any of them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZenriTec
{
    [ComImport]
    [TypeLibType(4288)]
    [Guid("DEC9F7B5-C5EB-4044-8069-8D7861B933B4")]
    public interface IC21SequenceInfo32
    {
        [DispId(1)]
        string name { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// These time properties are doubles, while the tracker display methods take and return
        /// times as 64-bit longs.
        /// </summary>
        [DispId(2)]
        double StartTime32 { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)] get; }
        [DispId(3)]
        double EndTime32 { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)] get; }
        [DispId(4)]
        double StoredStartTime32 { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)] get; }
        [DispId(5)]
        double StoredEndTime32 { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)] get; }
        [DispId(6)]
        double KeyFrameTime32 { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)] get; }
        [DispId(7)]
        double ProtectTime32 { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)] get; }
        /// <summary>
        /// fileSize is a 32-bit int, so it cannot represent a value above 2,147,483,647.
        /// </summary>
        [DispId(8)]
        int fileSize { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)] get; }
    }
}
