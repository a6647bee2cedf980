/*
 * Runtime-callable wrapper over a COM tracker display control. Every method is extern with
 * InternalCall, so the runtime forwards each call to the COM object named by the class Guid and
 * uses the DispId as the dispatch member number. The members cover zoom, overlay, JPEG and AVI
 * export, sequence listing, seeking and protection. They also convert between calendar dates and
 * double time codes, which the range methods take as input.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZenriTec
{
	[ComImport, Guid("AB8451B4-7DA3-44FA-9683-E08B02FC481C")]
	[ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
		[ComSourceInterfaces("ZenriTec._IC21TrackerDisplayVb6Events\0\0")]
		public partial class C21TrackerDisplayVb6Class : IC21TrackerDisplayVb6, C21TrackerDisplayVb6, _IC21TrackerDisplayVb6Events_Event
	
	{
		/// <summary>
		/// Each DispId must match the member's number in the COM type library, because dispatch
		/// goes by these numbers and not by method name.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(98)]
		public extern virtual void SetZoomCenter([In] int x, [In] int y);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(99)]
		public extern virtual void GetZoomCenter(out int pX, out int pY);

		/// <summary>
		/// Returns the zoomed area through four out parameters, in the order pL, pT, pR, pB.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(100)]
		public extern virtual void GetZoomRegion(out int pL, out int pT, out int pR, out int pB);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(24)]
		public extern virtual void ShowOverlay([In] bool show, [In] bool recompose);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(27)]
		public extern virtual void SaveJPEGFile([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] uint quality);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(28)]
		public extern virtual void SaveAVIFile([In, MarshalAs(UnmanagedType.BStr)] string fileName);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(44)]
		public extern virtual void Begin();
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(45)]
		public extern virtual void End();

		/// <summary>
		/// The result arrives as object[], so callers must cast each element themselves.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(101)]
		public extern virtual object[] GetSequenceList([In, MarshalAs(UnmanagedType.BStr)] string search);

		/// <summary>
		/// The return comes back as a VARIANT boxed into object, and callers must cast it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(102)]
		public extern virtual object GetSequenceInfo32([In, MarshalAs(UnmanagedType.BStr)] string sequence);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(48)]
		public extern virtual void Seek([In] int displacement);

		/// <summary>
		/// startTime and endTime are double time codes, such as the values DateToTimeCode32
		/// produces.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(103)]
		public extern virtual void Protect32([In, MarshalAs(UnmanagedType.BStr)] string sequence, [In] double startTime, [In] double endTime);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(51)]
		public extern virtual void Unprotect([In, MarshalAs(UnmanagedType.BStr)] string sequence);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(104)]
		public extern virtual int UnprotectRange32([In] double startTime, [In] double endTime);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(105)]
		public extern virtual void SaveAVIFileRange32([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In] double startTime, [In] double endTime);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(54)]
		public extern virtual void SaveAVIFileSequence([In, MarshalAs(UnmanagedType.BStr)] string fileName, [In, MarshalAs(UnmanagedType.BStr)] string sequence);

		/// <summary>
		/// Like GetSequenceList, but also passes a time-code window from timeStart to timeEnd.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(106)]
		public extern virtual object[] GetSequenceBetweenList([In, MarshalAs(UnmanagedType.BStr)] string search, [In] double timeStart, [In] double timeEnd);

		/// <summary>
		/// Turns six calendar fields into one double time code, and TimeCodeToDate32 and
		/// TimeCodeToString32 convert in the other direction.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(108)]
		public extern virtual double DateToTimeCode32([In] int year, [In] int month, [In] int day, [In] int hour, [In] int minute, [In] int second);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(109)]
		public extern virtual void TimeCodeToDate32([In] double tc, out int pYear, out int pMonth, out int pDay, out int pHour, out int pMinute, out int pSecond);

		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(110)]
		public extern virtual string TimeCodeToString32([In] double tc);

	}
}
