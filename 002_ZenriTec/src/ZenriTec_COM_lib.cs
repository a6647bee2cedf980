/*
 * Declares managed COM interop definitions: enums and sequential-layout structs that must match
 * native memory layout, plus ComImport interfaces the runtime binds to native objects by GUID. The
 * interfaces have no bodies; a caller casts a COM object it already holds to one of them, and the
 * marshaler converts BSTR strings, SAFEARRAYs, VARIANTs and interface pointers on each call.
 * Without PreserveSig, a failed HRESULT surfaces as a COMException, and a trailing retval becomes
 * the C# return value. Declaration order sets vtable slots, so reordering members, or fields in
 * the structs, breaks calls even where DispIds stay unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenriTec
{
    // C# definitions for ZenriTec COM Object library

    // Dependent enum
    public enum RENDERERTYPE
    {
        /// <summary>
        /// Values are implicit and positional, from RENDERER_OVERLAY = 0 to RENDERER_JPEG = 4, so
        /// inserting or reordering a member changes the integer native code receives.
        /// </summary>
        RENDERER_OVERLAY,
        RENDERER_MIXING,
        RENDERER_3D,
        RENDERER_BLIND,
        RENDERER_JPEG
    }
    public enum SEEKMODES
    {
        /// <summary>
        /// SEEKMODE_NEAREST is 0 and SEEKMODE_EXACT is 1 by position.
        /// </summary>
        SEEKMODE_NEAREST,    // return nearest sample
        SEEKMODE_EXACT       // return sample with exact time value
    }
    /// <summary>
    /// Two 64-bit fields in order give a 16-byte record with no padding. GetRecordSegments returns
    /// an array of these records.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECORD_SEGMENT
    {
        public long start;
        public long End;
    }
    // Dependent structures
    [StructLayout(LayoutKind.Sequential)]
    public struct SOURCE_ENTRY3
    {
        /// <summary>
        /// Marshaled as a BSTR pointer inside the struct, not inline characters, so the native side
        /// allocates and frees the string memory.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string seName;
        
        /// <summary>
        /// ComAliasName only records the type-library alias, and marshaling follows the declared
        /// field type. The same holds for the other alias attributes in this file.
        /// </summary>
        [ComAliasName("ZenriTec._SOURCE_STATUS")]
        public _SOURCE_STATUS seSourceStatus;
        
        /// <summary>
        /// Nested structs are laid out inline in sequence, so SOURCE_ENTRY3's native size and
        /// offsets depend on SOURCE_INFORMATION and SOURCE_STATISTICS staying unchanged.
        /// </summary>
        public SOURCE_INFORMATION seInfoCompressed;
        public SOURCE_INFORMATION seInfoUncompressed;
        public SOURCE_STATISTICS seStatistics;
        
        [ComAliasName("ZenriTec._STORAGE_STATUS")]
        public _STORAGE_STATUS seStorageStatus;
        
        public double seStorageInitStage;
        public long seProtectedMinTime;    // time code of 1st protected sample
        public long seProtectedMaxTime;    // time code of last protected sample
        public long seTempMinTime;         // time code of 1st temporary (unprotected) sample
        public long seTempMaxTime;         // time code of last temporary (unprotected) sample
        public double seFreeSpace;
        public uint seSequenceCount;       // number of archived sessions
        
        [ComAliasName("ZenriTec._TRM_STATUS")]
        public _TRM_STATUS seTRMStatus;
        
        public uint seTRMSessions;
        public uint seSourceID;
    };
    [StructLayout(LayoutKind.Sequential)]
    public struct SOURCE_INFORMATION
    {
        /// <summary>
        /// With default sequential packing, the fields need 8 + 4 + 4 + 4 + 4 + 2 = 26 bytes. The
        /// 8-byte alignment of the first field rounds this up to 32, and that padding is part of
        /// every struct that embeds it.
        /// </summary>
        public long siFrameDuration;
        public int siGopSize;
        public int siWidth;
        public int siHeight;
        public uint siCompression;
        public ushort siBitCount;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct SOURCE_STATISTICS
    {
        public double ssAvgFrameSize;
    }
    /// <summary>
    /// Carries one BSTR name and an inline SOURCE_INFORMATION followed by the time range, free
    /// space and count, in the same sequential-layout rules as SOURCE_ENTRY3.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct STORAGE_ENTRY
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string stName;
        
        public SOURCE_INFORMATION stSourceInfo;
        public long stMinTime;
        public long stMaxTime;
        public double stFreeSpace;
        public uint stSequenceCount;
    }

    // Dependent interfaces

    // C# import of C21TrackerDisplay interface
    [ComImport]
    [Guid("C5DB317F-2BB8-473F-8844-372A99A209B3")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IC21TrackerDisplay
    {
        /// <summary>
        /// The caller passes the buffer address as an int with its capacity in sizeIn. The call
        /// reports the byte count in sizeOut and the time code of the image actually delivered in
        /// actualTimeCode, which can differ from the requested timeCode.
        /// </summary>
        [DispId(18)]
        void GetImage(
            [In] long timeCode,
            [In, ComAliasName("ZenriTec.LONG_PTR")] int buffer,
            [In] int sizeIn,
            out int sizeOut,
            out long actualTimeCode);
        [DispId(19)]
        void PutImage(
            [In, ComAliasName("ZenriTec.LONG_PTR")] int buffer,
            [In] int size);
        /// <summary>
        /// The value written to pDC is what ReleaseOverlayDC expects back as dc, so calls pair in
        /// that order.
        /// </summary>
        [DispId(20)]
        void GetOverlayDC(out uint pDC);
        [DispId(21)]
        void ReleaseOverlayDC(
            [In] uint dc,
            [In] bool recompose);
        [DispId(22)]
        void SetOverlayColorKey([In] uint color);
        [DispId(23)]
        void RemoveOverlayColorKey();
        [DispId(24)]
        void ShowOverlay([In] bool show, [In] bool recompose);
        [DispId(25)]
        void RefreshOverlay();
        [DispId(26)]
        void Print(
            [In] uint dc,
            [In] tagRECT rcSrc,
            [In] tagRECT rcDst);
        [DispId(27)]
        void SaveJPEGFile(
            [In, MarshalAs(UnmanagedType.BStr)] string fileName,
            [In] uint quality);
        [DispId(28)]
        void SaveAVIFile(
            [In, MarshalAs(UnmanagedType.BStr)] string fileName);
        [DispId(41)]
        void Archive(
            [In, MarshalAs(UnmanagedType.BStr)] string connection,
            [In, MarshalAs(UnmanagedType.BStr)] string name,
            [In] long startTime,
            [In] long endTime);
        [DispId(42)]
        void ArchiveSequence(
            [In, MarshalAs(UnmanagedType.BStr)] string connection,
            [In, MarshalAs(UnmanagedType.BStr)] string sequence,
            [In, MarshalAs(UnmanagedType.BStr)] string newName);
        [DispId(43)]
        void AutoArchive(
            [In, MarshalAs(UnmanagedType.BStr)] string connection,
            [In] bool enable);
        [DispId(44)]
        void Begin();
        [DispId(45)]
        void End();
        /// <summary>
        /// The enumerator arrives as an interface pointer wrapped in a runtime callable wrapper
        /// that the caller then owns.
        /// </summary>
        [DispId(46)]
        void GetSequenceEnum(
            [In, MarshalAs(UnmanagedType.BStr)] string search,
            [MarshalAs(UnmanagedType.Interface)] out IC21SequenceEnum
                ppEnum);
        [DispId(47)]
        void GetSequenceInfo(
            [In, MarshalAs(UnmanagedType.BStr)] string sequence,
            out C21SEQUENCEINFO pInfo);
        [DispId(48)]
        void Seek([In] int displacement);
        [DispId(50)]
        void Protect(
            [In, MarshalAs(UnmanagedType.BStr)] string sequence,
            [In] long startTime,
            [In] long endTime);
        [DispId(51)]
        void Unprotect(
            [In, MarshalAs(UnmanagedType.BStr)] string sequence);
        /// <summary>
        /// Declared with a return value, so the native retval becomes the int result and a failing
        /// HRESULT throws instead.
        /// </summary>
        [DispId(52)]
        int UnprotectRange([In] long startTime, [In] long endTime);
        [DispId(53)]
        void SaveAVIFileRange(
            [In, MarshalAs(UnmanagedType.BStr)] string fileName,
            [In] long startTime,
            [In] long endTime);
        [DispId(54)]
        void SaveAVIFileSequence(
            [In, MarshalAs(UnmanagedType.BStr)] string fileName,
            [In, MarshalAs(UnmanagedType.BStr)] string sequence);
        /// <summary>
        /// Passed by ref, so the caller's value goes in and the native result replaces it on
        /// return.
        /// </summary>
        [DispId(58)]
        void CheckStatus(ref uint pStatus);
        [DispId(66)]
        void GetSequenceBetweenEnum(
            [In, MarshalAs(UnmanagedType.BStr)] string search,
            [In] long timeStart,
            [In] long timeEnd,
            [MarshalAs(UnmanagedType.Interface)] out IC21SequenceEnum ppEnum);
        [DispId(67)]
        void Ping([MarshalAs(UnmanagedType.BStr)] out string pMachineName);
        [DispId(69)]
        void DoDragDrop();
        /// <summary>
        /// By default the out byte array is unmarshaled from a SAFEARRAY into a new managed array.
        /// ppLock comes back as a plain IUnknown object whose reference the caller holds until it
        /// releases it.
        /// </summary>
        [DispId(77)]
        void WaitBlindSample(
            [In] uint timeout,
            [In, MarshalAs(UnmanagedType.BStr)] string comment,
            out Byte[] ppArray,
            [MarshalAs(UnmanagedType.IUnknown)] out object ppLock);
        [DispId(78)]
        void GetProtectedSequenceEnum(
            [In, MarshalAs(UnmanagedType.BStr)] string search,
            [In] long timeStart,
            [In] long timeEnd,
            [MarshalAs(UnmanagedType.Interface)] out IC21SequenceEnum ppEnum);
        [DispId(79)]
        void ProtectArchive(
            [In, MarshalAs(UnmanagedType.BStr)] string sequence,
            [In] bool bProtect);
        /// <summary>
        /// A COM-interop bool defaults to a VARIANT_BOOL, which the marshaler converts to true or
        /// false.
        /// </summary>
        [DispId(80)]
        bool IsArchiveProtected(
            [In, MarshalAs(UnmanagedType.BStr)] string sequence);
        [DispId(81)]
        void ArchivePicture(
            [In, MarshalAs(UnmanagedType.BStr)] string connection,
            [In, MarshalAs(UnmanagedType.BStr)] string name,
            [In] long time,
            [In] int quality);
        [DispId(82)]
        void SaveAVIFileRangeEx(
            [In, MarshalAs(UnmanagedType.BStr)] string fileName,
            [In] long startTime,
            [In] long endTime,
            [In, MarshalAs(UnmanagedType.BStr)] string Password,
            [In] bool bSign);
        [DispId(83)]
        void SaveAVIFileSequenceEx(
            [In, MarshalAs(UnmanagedType.BStr)] string fileName,
            [In, MarshalAs(UnmanagedType.BStr)] string sequence,
            [In, MarshalAs(UnmanagedType.BStr)] string Password,
            [In] bool bSign);
        [DispId(84)]
        void GetSequenceFileInfo(
            [ComAliasName("ZenriTec.C21SEQUENCEFILEINFO")]
            out C21SEQUENCEFILEINFO pFileInfo);
        [DispId(85)]
        void ComposeBlind([In] uint dc, [In] tagRECT rcDst);
        [DispId(86)]
        void BuildBlindSample(
            [In] uint dc,
            [In, MarshalAs(UnmanagedType.BStr)] string comment,
            out Byte[] ppArray,
            [MarshalAs(UnmanagedType.IUnknown)] out object ppLock);
        [DispId(111)]
        void GetImageRelative(
            [In] long timeCode,
            [In] int offset,
            [In, ComAliasName("ZenriTec.LONG_PTR")] int buffer,
            [In] int sizeIn,
            out int sizeOut,
            out long actualTimeCode);
        /// <summary>
        /// Unlike WaitBlindSample, the caller supplies the memory. pSize carries the buffer
        /// capacity in and the native-reported size back out.
        /// </summary>
        [DispId(112)]
        void WaitBlindSample2(
            [In] uint timeout,
            [In, MarshalAs(UnmanagedType.BStr)] string comment,
            [In, ComAliasName("ZenriTec.INT_PTR")] int pBuffer,
            [In, Out] ref uint pSize);
        /// <summary>
        /// Its DispId is out of numeric order, but only its position after GetImageRelative fixes
        /// its vtable slot, so new members belong after it.
        /// </summary>
        [DispId(90)]
        void GetRecordSegments(
            [In] long startTime,
            [In] long endTime,
            out RECORD_SEGMENT[] pSegments);
    }
    // Compatibility version of C21TrackerDisplay
    [ComImport]
    [Guid("630EC955-A310-4803-B085-7EE841189230")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public partial interface IC21TrackerDisplayVb6
    {
        /// <summary>
        /// Shares several DispIds and signatures with IC21TrackerDisplay under a separate GUID, so
        /// each interface is bound independently. Members suffixed 32 take time codes as double
        /// rather than long.
        /// </summary>
        [DispId(98)]
        void SetZoomCenter([In] int x, [In] int y);
        [DispId(99)]
        void GetZoomCenter(out int pX, out int pY);
        [DispId(100)]
        void GetZoomRegion(
            out int pL,
            out int pT,
            out int pR,
            out int pB);
        [DispId(24)]
        void ShowOverlay([In] bool show, [In] bool recompose);
        [DispId(27)]
        void SaveJPEGFile(
            [In, MarshalAs(UnmanagedType.BStr)] string fileName,
            [In] uint quality);
        [DispId(28)]
        void SaveAVIFile(
            [In, MarshalAs(UnmanagedType.BStr)] string fileName);
        [DispId(44)]
        void Begin();
        [DispId(45)]
        void End();
        /// <summary>
        /// The object[] result is unmarshaled from a SAFEARRAY of VARIANTs, with each element boxed
        /// to its managed type.
        /// </summary>
        [DispId(101)]
        object[] GetSequenceList(
            [In, MarshalAs(UnmanagedType.BStr)] string search);
        /// <summary>
        /// The result comes back as a VARIANT and is unboxed to object, so callers must cast it to
        /// the type it actually holds.
        /// </summary>
        [DispId(102)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetSequenceInfo32(
            [In, MarshalAs(UnmanagedType.BStr)] string sequence);
        [DispId(48)]
        void Seek([In] int displacement);
        /// <summary>
        /// The range bounds are doubles here, while Protect in IC21TrackerDisplay takes long
        /// values.
        /// </summary>
        [DispId(103)]
        void Protect32(
            [In, MarshalAs(UnmanagedType.BStr)] string sequence,
            [In] double startTime,
            [In] double endTime);
        [DispId(51)]
        void Unprotect(
            [In, MarshalAs(UnmanagedType.BStr)] string sequence);
        [DispId(104)]
        int UnprotectRange32([In] double startTime, [In] double endTime);
        [DispId(105)]
        void SaveAVIFileRange32(
            [In, MarshalAs(UnmanagedType.BStr)] string fileName,
            [In] double startTime,
            [In] double endTime);
        [DispId(54)]
        void SaveAVIFileSequence(
            [In, MarshalAs(UnmanagedType.BStr)] string fileName,
            [In, MarshalAs(UnmanagedType.BStr)] string sequence);
        [DispId(106)]
        object[] GetSequenceBetweenList(
            [In, MarshalAs(UnmanagedType.BStr)] string search,
            [In] double timeStart,
            [In] double timeEnd);
        /// <summary>
        /// Builds a double time code from six calendar fields. TimeCodeToDate32 splits such a value
        /// back into the same six fields through out parameters.
        /// </summary>
        [DispId(108)]
        double DateToTimeCode32(
            [In] int year,
            [In] int month,
            [In] int day,
            [In] int hour,
            [In] int minute,
            [In] int second);
        [DispId(109)]
        void TimeCodeToDate32(
            [In] double tc,
            out int pYear,
            out int pMonth,
            out int pDay,
            out int pHour,
            out int pMinute,
            out int pSecond);
        [DispId(110)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string TimeCodeToString32([In] double tc);
    }

    // C# definitions of the following dependent interfaces ...

    // IReferenceClock
    [ComImport]
    [Guid("56A86897-0AD4-11CE-B03A-0020AF0BA770")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IReferenceClock
    {
        /// <summary>
        /// Declared on an IUnknown-only interface, so these four methods occupy the vtable slots
        /// right after IUnknown in exactly this order.
        /// </summary>
        void GetTime(out long pTime);
        /// <summary>
        /// The uint written to pdwAdviseCookie identifies the advise request and is the value
        /// Unadvise takes. AdvisePeriodic returns a cookie the same way.
        /// </summary>
        void AdviseTime(
            [In] long baseTime,
            [In] long streamTime,
            [In, ComAliasName("ZenriTec.ULONG_PTR")] uint hEvent,
            [ComAliasName("ZenriTec.ULONG_PTR")] out uint pdwAdviseCookie);
        void AdvisePeriodic(
            [In] long startTime,
            [In] long periodTime,
            [In, ComAliasName("ZenriTec.ULONG_PTR")] uint hSemaphore,
            [ComAliasName("ZenriTec.ULONG_PTR")] out uint pdwAdviseCookie);
        /// <summary>
        /// The cookie is the one returned by AdviseTime or AdvisePeriodic.
        /// </summary>
        void Unadvise(
            [In, ComAliasName("ZenriTec.ULONG_PTR")]
            uint dwAdviseCookie);
    }

    // IC21UserTicket
    [ComImport]
    [Guid("93613DDA-380A-4EEC-BA57-26C14F21FA13")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IC21UserTicket
    {
        /// <summary>
        /// The marshaler copies each returned BSTR into a managed string and frees the native one.
        /// </summary>
        void GetUserName([MarshalAs(UnmanagedType.BStr)] out string pUserName);
        void GetSite([MarshalAs(UnmanagedType.BStr)] out string pSiteName);
    }

    // _IC21TrackerControl
    [ComImport]
    [Guid("170DCD19-E5B4-48B1-B108-647D8AA987EB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface _IC21TrackerControl
    {
        /// <summary>
        /// The native retval interface pointer is returned directly as the wrapped IC21TRMControl.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        IC21TRMControl GetControl();
    }
}
