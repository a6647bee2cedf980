using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZenriTec
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("ZenriTec._IC21TrackerDisplayEvents\0ZenriTec._IC21TrackerDisplayEvents2\0ZenriTec._IC21TrackerDisplayEvents3\0\0")]
    [Guid("C0DB548F-90C5-45E3-8D3F-4422521D4109")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public partial class CC21TrackerDisplayClass : IC21TrackerDisplay, CC21TrackerDisplay, _IC21TrackerDisplayEvents_Event, _IC21TrackerControl, IC21SyncMaster, _IC21TrackerDisplayEvents2_Event, _IC21TrackerDisplayEvents3_Event
    {
        // Methods
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x12)]
        public virtual extern void GetImage([In] long timeCode, [ComAliasName("ZenriTec.LONG_PTR"), In] int buffer, [In] int sizeIn, out int sizeOut, out long actualTimeCode);
        /// <summary>
        /// Has the same buffer shape as GetImage but no time arguments: the buffer is an address
        /// carried in an int, and size is passed in with nothing returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x13)]
        public virtual extern void PutImage([ComAliasName("ZenriTec.LONG_PTR"), In] int buffer, [In] int size);
        /// <summary>
        /// The device context comes back through the out parameter as a uint handle, which is the
        /// same type ReleaseOverlayDC accepts.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x14)]
        public virtual extern void GetOverlayDC(out uint pDC);
        /// <summary>
        /// recompose is a bool, which COM interop marshals as a VARIANT_BOOL by default; its effect
        /// is decided on the COM side, not by this wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x15)]
        public virtual extern void ReleaseOverlayDC([In] uint dc, [In] bool recompose);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x16)]
        public virtual extern void SetOverlayColorKey([In] uint color);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x17)]
        public virtual extern void RemoveOverlayColorKey();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x18)]
        public virtual extern void ShowOverlay([In] bool show, [In] bool recompose);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x19)]
        public virtual extern void RefreshOverlay();
        /// <summary>
        /// Both rectangles are tagRECT structs passed by value, so the COM side receives copies and
        /// cannot change the caller's rectangles.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x1a)]
        public virtual extern void Print([In] uint dc, [In] tagRECT rcSrc, [In] tagRECT rcDst);
        /// <summary>
        /// fileName is marshaled as a BSTR that the runtime allocates for the call and frees
        /// afterwards; quality is unsigned, and this wrapper does no range check on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x1b)]
        public virtual extern void SaveJPEGFile([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] uint quality);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x1c)]
        public virtual extern void SaveAVIFile([In, MarshalAs(UnmanagedType.BStr)] string fileName);
        /// <summary>
        /// Start and end times are 64-bit longs, here and in Protect, SaveAVIFileRange and the
        /// related methods; the wrapper does not check that start comes before end.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x29)]
        public virtual extern void Archive([In, MarshalAs(UnmanagedType.BStr)] string connection, [In, MarshalAs(UnmanagedType.BStr)] string name, [In] long startTime, [In] long endTime);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x2a)]
        public virtual extern void ArchiveSequence([In, MarshalAs(UnmanagedType.BStr)] string connection, [In, MarshalAs(UnmanagedType.BStr)] string sequence, [In, MarshalAs(UnmanagedType.BStr)] string newName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x2b)]
        public virtual extern void AutoArchive([In, MarshalAs(UnmanagedType.BStr)] string connection, [In] bool enable);
        /// <summary>
        /// Begin and End take no arguments and return nothing; without PreserveSig, a failing
        /// HRESULT from any method here surfaces as a managed exception instead of a return code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x2c)]
        public virtual extern void Begin();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x2d)]
        public virtual extern void End();
        /// <summary>
        /// The enumerator arrives as an interface reference in ppEnum, and the search text crosses
        /// as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x2e)]
        public virtual extern void GetSequenceEnum([In, MarshalAs(UnmanagedType.BStr)] string search, [MarshalAs(UnmanagedType.Interface)] out IC21SequenceEnum ppEnum);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x2f)]
        public virtual extern void GetSequenceInfo([In, MarshalAs(UnmanagedType.BStr)] string sequence, out C21SEQUENCEINFO pInfo);
        /// <summary>
        /// displacement is a signed int, so negative values can be passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x30)]
        public virtual extern void Seek([In] int displacement);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(50)]
        public virtual extern void Protect([In, MarshalAs(UnmanagedType.BStr)] string sequence, [In] long startTime, [In] long endTime);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x33)]
        public virtual extern void Unprotect([In, MarshalAs(UnmanagedType.BStr)] string sequence);
        /// <summary>
        /// Unlike Protect and Unprotect, which return nothing, this returns an int produced by the
        /// COM side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x34)]
        public virtual extern int UnprotectRange([In] long startTime, [In] long endTime);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x35)]
        public virtual extern void SaveAVIFileRange([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] long startTime, [In] long endTime);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x36)]
        public virtual extern void SaveAVIFileSequence([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In, MarshalAs(UnmanagedType.BStr)] string sequence);
        /// <summary>
        /// pStatus is passed by reference, so the caller's current value goes in and whatever the
        /// COM side writes back is visible after the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x3a)]
        public virtual extern void CheckStatus(ref uint pStatus);
        /// <summary>
        /// Takes the same search string as GetSequenceEnum, adds timeStart and timeEnd bounds, and
        /// returns its result through ppEnum.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x42)]
        public virtual extern void GetSequenceBetweenEnum([In, MarshalAs(UnmanagedType.BStr)] string search, [In] long timeStart, [In] long timeEnd, [MarshalAs(UnmanagedType.Interface)] out IC21SequenceEnum ppEnum);
        /// <summary>
        /// The machine name comes back as an out BSTR that the runtime converts to a managed
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x43)]
        public virtual extern void Ping([MarshalAs(UnmanagedType.BStr)] out string pMachineName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x45)]
        public virtual extern void DoDragDrop();
        /// <summary>
        /// ppArray uses the COM interop default for arrays, a SAFEARRAY converted into a managed
        /// byte array; ppLock is a raw IUnknown wrapped as object; timeout is unsigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x4d)]
        public virtual extern void WaitBlindSample([In] uint timeout, [In, MarshalAs(UnmanagedType.BStr)] string comment, out byte[] ppArray, [MarshalAs(UnmanagedType.IUnknown)] out object ppLock);
        /// <summary>
        /// Has exactly the same parameters as GetSequenceBetweenEnum and returns an enumerator of
        /// the same type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x4e)]
        public virtual extern void GetProtectedSequenceEnum([In, MarshalAs(UnmanagedType.BStr)] string search, [In] long timeStart, [In] long timeEnd, [MarshalAs(UnmanagedType.Interface)] out IC21SequenceEnum ppEnum);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x4f)]
        public virtual extern void ProtectArchive([In, MarshalAs(UnmanagedType.BStr)] string sequence, [In] bool bProtect);
        /// <summary>
        /// The bool return is marshaled with the COM interop default, VARIANT_BOOL.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(80)]
        public virtual extern bool IsArchiveProtected([In, MarshalAs(UnmanagedType.BStr)] string sequence);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x51)]
        public virtual extern void ArchivePicture([In, MarshalAs(UnmanagedType.BStr)] string connection, [In, MarshalAs(UnmanagedType.BStr)] string name, [In] long time, [In] int quality);
        /// <summary>
        /// Extends SaveAVIFileRange with a Password, sent as a BSTR, and a bSign flag, sent as a
        /// COM boolean.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x52)]
        public virtual extern void SaveAVIFileRangeEx([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] long startTime, [In] long endTime, [In, MarshalAs(UnmanagedType.BStr)] string Password, [In] bool bSign);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x53)]
        public virtual extern void SaveAVIFileSequenceEx([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In, MarshalAs(UnmanagedType.BStr)] string sequence, [In, MarshalAs(UnmanagedType.BStr)] string Password, [In] bool bSign);
        /// <summary>
        /// ComAliasName only records the type-library name of the struct and does not change how it
        /// is marshaled.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x54)]
        public virtual extern void GetSequenceFileInfo([ComAliasName("ZenriTec.C21SEQUENCEFILEINFO")] out C21SEQUENCEFILEINFO pFileInfo);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x55)]
        public virtual extern void ComposeBlind([In] uint dc, [In] tagRECT rcDst);
        /// <summary>
        /// Returns the same kind of outputs as WaitBlindSample, a byte array and an IUnknown
        /// object, but takes a device context where WaitBlindSample takes a timeout.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x56)]
        public virtual extern void BuildBlindSample([In] uint dc, [In, MarshalAs(UnmanagedType.BStr)] string comment, out byte[] ppArray, [MarshalAs(UnmanagedType.IUnknown)] out object ppLock);
        /// <summary>
        /// Adds an int offset to GetImage's parameters; buffer, sizeIn, sizeOut and actualTimeCode
        /// work the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x6f)]
        public virtual extern void GetImageRelative([In] long timeCode, [In] int offset, [ComAliasName("ZenriTec.LONG_PTR"), In] int buffer, [In] int sizeIn, out int sizeOut, out long actualTimeCode);
        /// <summary>
        /// Here the caller supplies the buffer as an address in an int, and pSize travels both
        /// ways: the caller's value goes in and the value the COM side writes comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x70)]
        public virtual extern void WaitBlindSample2([In] uint timeout, [In, MarshalAs(UnmanagedType.BStr)] string comment, [ComAliasName("ZenriTec.INT_PTR"), In] int pBuffer, [In, Out] ref uint pSize);
        /// <summary>
        /// The segments between startTime and endTime come back as a managed array of
        /// RECORD_SEGMENT through the out parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(90)]
        public virtual extern void GetRecordSegments([In] long startTime, [In] long endTime, out RECORD_SEGMENT[] pSegments);
        /// <summary>
        /// GetControl, GetReferenceClock and GetBufferMaster carry no DispId; GetControl hands back
        /// its interface as the return value, while the other two use out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IC21TRMControl GetControl();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetReferenceClock([MarshalAs(UnmanagedType.Interface)] out IReferenceClock ppRefClock);
        /// <summary>
        /// Returns the IC21DsBufferMaster interface declared in this namespace.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetBufferMaster([MarshalAs(UnmanagedType.Interface)] out IC21DsBufferMaster ppBufferMaster);
    }
}
