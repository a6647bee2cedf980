/*
 * Declares the managed side of a COM tracker display control: four dispatch-only event interfaces,
 * one delegate for each event method, and the enums and structs its calls exchange. None of the
 * interface methods has a managed body. The COM object raising an event reaches the sink through
 * IDispatch, using the DispId on each method. Each delegate repeats one event's parameter list so
 * a handler can be attached per event. The enum values and struct layouts must match what the COM
 * side reads and writes.
 */
namespace ZenriTec
{

	/// <summary>
	/// Because this is a pure dispatch interface, every call arrives through IDispatch::Invoke and
	/// is bound by DispId, not by method name or declaration order. Renumbering a DispId silently
	/// detaches that event. Reordering the methods changes nothing. The Guid is the interface
	/// identity the COM side matches against, so it must stay unchanged.
	/// </summary>
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	[System.Runtime.InteropServices.Guid("1DAD69C9-C55A-481D-BD31-8EA207D5ECC6")]
	[System.Runtime.InteropServices.ComImport]
	[System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
	public interface _IC21TrackerDisplayEvents
	{
		/// <summary>
		/// DispId 1 is also used for LostFrame in the Vb6 interface, so the same fired event
		/// reaches a sink of either interface.
		/// </summary>
		[System.Runtime.InteropServices.DispId(1)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LostFrame();

		[System.Runtime.InteropServices.DispId(2)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void NetworkStatusChange(bool failure);

		/// <summary>
		/// The time code arrives here as a 64-bit long under DispId 3. The Vb6 interface receives
		/// the same kind of event as a double under DispId 24 (NewImage32), so code handling both
		/// must convert between the two.
		/// </summary>
		[System.Runtime.InteropServices.DispId(3)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void NewImage(long timeCode);

		[System.Runtime.InteropServices.DispId(4)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void VideoStatusChange(bool videoLost);

		/// <summary>
		/// Both arguments are unsigned 32-bit values passed through unchanged. The mouse events at
		/// DispIds 7, 11, 13, 14, 17 and 18 share this same (keys, coordinates) shape.
		/// </summary>
		[System.Runtime.InteropServices.DispId(5)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseClick([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		/// <summary>
		/// Carries no arguments. It has no counterpart in the Vb6 interface, so a sink on that
		/// interface never sees it.
		/// </summary>
		[System.Runtime.InteropServices.DispId(6)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void RedrawOverlay();

		[System.Runtime.InteropServices.DispId(7)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseDblClick([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		[System.Runtime.InteropServices.DispId(8)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void ReplayError([System.Runtime.InteropServices.In] int status);

		[System.Runtime.InteropServices.DispId(9)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Complete();

		/// <summary>
		/// The sequence record is passed by reference instead of being copied into the argument
		/// list. The Vb6 interface has no event with DispId 10.
		/// </summary>
		[System.Runtime.InteropServices.DispId(10)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SeqDelete([System.Runtime.InteropServices.In] ref C21SEQUENCEINFO pInfo);

		[System.Runtime.InteropServices.DispId(11)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseMovement([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		/// <summary>
		/// Both arguments are signed ints, unlike the mouse events, which use uint.
		/// </summary>
		[System.Runtime.InteropServices.DispId(12)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Keyboard([System.Runtime.InteropServices.In] int c, [System.Runtime.InteropServices.In] int ctx);

		[System.Runtime.InteropServices.DispId(13)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseRClick([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		[System.Runtime.InteropServices.DispId(14)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseRDblClick([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		/// <summary>
		/// The flag is marked In and Out, so the value the handler leaves in bCancel is marshaled
		/// back to the object that fired the event. Leaving it untouched returns whatever value
		/// came in.
		/// </summary>
		[System.Runtime.InteropServices.DispId(15)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void AviProgress([System.Runtime.InteropServices.In] long time, [System.Runtime.InteropServices.Out] [System.Runtime.InteropServices.In] ref bool bCancel);

		/// <summary>
		/// Numbering jumps from 15 to 17 here. None of the four interfaces uses DispId 16.
		/// </summary>
		[System.Runtime.InteropServices.DispId(17)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseUp([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		[System.Runtime.InteropServices.DispId(18)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseRUp([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		/// <summary>
		/// DispIds 19 to 25 belong to the other three interfaces: 19 to 22 to Events2, 23 to
		/// Events3, and 24 and 25 to Vb6. Numbering therefore resumes at 26 here, and no number
		/// clashes across the interfaces except where Vb6 deliberately reuses one for the same
		/// event.
		/// </summary>
		[System.Runtime.InteropServices.DispId(26)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MemoryPressure([System.Runtime.InteropServices.In] long cbAmount);

		[System.Runtime.InteropServices.DispId(27)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void NoRecords(bool bStatus);
	}

	/// <summary>
	/// This is a separate dispatch interface with its own Guid. A sink receives these four events
	/// only if it exposes this interface in addition to, or instead of, the first one.
	/// </summary>
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	[System.Runtime.InteropServices.Guid("8C5A2ACD-6D9A-4BCB-9D8D-0253970034FC")]
	[System.Runtime.InteropServices.ComImport]
	[System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
	public interface _IC21TrackerDisplayEvents2
	{
		[System.Runtime.InteropServices.DispId(19)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void RecStatusChange([System.Runtime.InteropServices.In] bool bRecording);

		/// <summary>
		/// The source object is marshaled as a COM interface pointer, not as a variant, so the
		/// handler receives a live reference to the sending display.
		/// </summary>
		[System.Runtime.InteropServices.DispId(20)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Dropped([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] CC21TrackerDisplay pSource);

		[System.Runtime.InteropServices.DispId(21)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseEnter();

		[System.Runtime.InteropServices.DispId(22)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseLeave();
	}

	/// <summary>
	/// Holds a single event under its own Guid and DispId 23.
	/// </summary>
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	[System.Runtime.InteropServices.Guid("CAF0FCAB-96D1-44B1-B4A0-3188A1AA7882")]
	[System.Runtime.InteropServices.ComImport]
	[System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
	public interface _IC21TrackerDisplayEvents3
	{
		/// <summary>
		/// Each call carries the whole image as one byte array. No separate length argument exists,
		/// so the array's own Length is the only size available.
		/// </summary>
		[System.Runtime.InteropServices.DispId(23)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void NewJpeg([System.Runtime.InteropServices.In] byte[] pArray);
	}

	/// <summary>
	/// Mirrors most of the first interface and keeps the same DispIds for shared events. It has no
	/// NewImage, RedrawOverlay, SeqDelete, AviProgress, MemoryPressure or NoRecords. It replaces
	/// the two long-valued events with double-valued ones at DispIds 24 and 25.
	/// </summary>
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	[System.Runtime.InteropServices.Guid("49BCEE16-BD4C-421D-B70E-C6D9778A4466")]
	[System.Runtime.InteropServices.ComImport]
	[System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
	public interface _IC21TrackerDisplayVb6Events
	{
		[System.Runtime.InteropServices.DispId(1)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LostFrame();

		[System.Runtime.InteropServices.DispId(2)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void NetworkStatusChange(bool failure);

		/// <summary>
		/// Uses DispId 24 rather than 3 because its parameter type differs. The source fires this
		/// number for the double form of the time code.
		/// </summary>
		[System.Runtime.InteropServices.DispId(24)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void NewImage32(double timeCode);

		[System.Runtime.InteropServices.DispId(4)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void VideoStatusChange(bool videoLost);

		[System.Runtime.InteropServices.DispId(5)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseClick([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		[System.Runtime.InteropServices.DispId(7)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseDblClick([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		[System.Runtime.InteropServices.DispId(8)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void ReplayError([System.Runtime.InteropServices.In] int status);

		[System.Runtime.InteropServices.DispId(9)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Complete();

		[System.Runtime.InteropServices.DispId(11)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseMovement([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		[System.Runtime.InteropServices.DispId(12)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Keyboard([System.Runtime.InteropServices.In] int c, [System.Runtime.InteropServices.In] int ctx);

		[System.Runtime.InteropServices.DispId(13)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseRClick([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		[System.Runtime.InteropServices.DispId(14)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseRDblClick([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		/// <summary>
		/// Works like AviProgress, with In and Out on the cancel flag copied back to the caller.
		/// The elapsed time arrives as a double under DispId 25.
		/// </summary>
		[System.Runtime.InteropServices.DispId(25)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void AviProgress32([System.Runtime.InteropServices.In] double time, [System.Runtime.InteropServices.Out] [System.Runtime.InteropServices.In] ref bool bCancel);

		[System.Runtime.InteropServices.DispId(17)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseUp([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

		[System.Runtime.InteropServices.DispId(18)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void MouseRUp([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);
	}

	/// <summary>
	/// Each delegate below copies the parameter list of one event method, including its In, Out and
	/// MarshalAs attributes. A delegate changed without its interface method stops matching the
	/// event. ComVisible(false) keeps these delegate types out of what COM clients see.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_AviProgressEventHandler([System.Runtime.InteropServices.In] long time, [System.Runtime.InteropServices.Out] [System.Runtime.InteropServices.In] ref bool bCancel);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_CompleteEventHandler();

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_KeyboardEventHandler([System.Runtime.InteropServices.In] int c, [System.Runtime.InteropServices.In] int ctx);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_LostFrameEventHandler();

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_MemoryPressureEventHandler([System.Runtime.InteropServices.In] long cbAmount);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_MouseClickEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_MouseDblClickEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_MouseMovementEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_MouseRClickEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_MouseRDblClickEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_MouseRUpEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_MouseUpEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler(bool failure);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_NewImageEventHandler(long timeCode);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_NoRecordsEventHandler(bool bStatus);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_RedrawOverlayEventHandler();

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_ReplayErrorEventHandler([System.Runtime.InteropServices.In] int status);

	/// <summary>
	/// Keeps the by-reference struct parameter of SeqDelete so a handler receives the same record
	/// the event carries.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_SeqDeleteEventHandler([System.Runtime.InteropServices.In] ref C21SEQUENCEINFO pInfo);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents_VideoStatusChangeEventHandler(bool videoLost);

	/// <summary>
	/// Repeats the Interface marshaling of Dropped, so the handler gets the source display as a COM
	/// object reference.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents2_DroppedEventHandler([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] CC21TrackerDisplay pSource);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents2_MouseEnterEventHandler();

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents2_MouseLeaveEventHandler();

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents2_RecStatusChangeEventHandler([System.Runtime.InteropServices.In] bool bRecording);

	/// <summary>
	/// The only delegate for Events3, matching NewJpeg's single byte array argument.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayEvents3_NewJpegEventHandler([System.Runtime.InteropServices.In] byte[] pArray);

	/// <summary>
	/// Declares the cancel flag as ref with In and Out, like the first interface's AviProgress
	/// delegate, but takes time as a double.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_AviProgress32EventHandler([System.Runtime.InteropServices.In] double time, [System.Runtime.InteropServices.Out] [System.Runtime.InteropServices.In] ref bool bCancel);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_CompleteEventHandler();

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_KeyboardEventHandler([System.Runtime.InteropServices.In] int c, [System.Runtime.InteropServices.In] int ctx);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_LostFrameEventHandler();

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_MouseClickEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_MouseDblClickEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_MouseMovementEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_MouseRClickEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_MouseRDblClickEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_MouseRUpEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_MouseUpEventHandler([System.Runtime.InteropServices.In] uint keys, [System.Runtime.InteropServices.In] uint coordinates);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_NetworkStatusChangeEventHandler(bool failure);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_NewImage32EventHandler(double timeCode);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_ReplayErrorEventHandler([System.Runtime.InteropServices.In] int status);

	[System.Runtime.InteropServices.ComVisible(false)]
	public delegate void _IC21TrackerDisplayVb6Events_VideoStatusChangeEventHandler(bool videoLost);

	/// <summary>
	/// These values are numbered implicitly from 0 in declaration order: RENDERER_OVERLAY is 0 and
	/// RENDERER_JPEG is 4. Inserting or reordering a member changes the numbers exchanged with the
	/// COM side.
	/// </summary>
	public enum __MIDL___MIDL_itf_ZenriTec_0000_0001
	{
		RENDERER_OVERLAY,
		RENDERER_MIXING,
		RENDERER_3D,
		RENDERER_BLIND,
		RENDERER_JPEG,
	}

	public enum __MIDL___MIDL_itf_ZenriTec_0000_0002
	{
		/// <summary>
		/// Every member except ANNO_END is a distinct power of two, so members combine with bitwise
		/// OR. For example, ANNO_DATETIME | ANNO_RECORD gives 4 | 64 = 68. ANNO_NONE (0) means no
		/// bits are set.
		/// </summary>
		ANNO_NONE = 0,
		ANNO_SOURCE_NAME = 1,
		/// <summary>
		/// The enum has no Flags attribute, so ToString on a combined value such as 68 prints the
		/// number rather than the member names.
		/// </summary>
		ANNO_PROCESS_SENSOR = 2,
		ANNO_DATETIME = 4,
		ANNO_VIDEOLOST = 8,
		ANNO_NETWORKERROR = 16,
		ANNO_IMAGELOST = 32,
		ANNO_RECORD = 64,
		ANNO_SITENAME = 128,
		ANNO_REPLAYERROR = 256,
		ANNO_SITENAME_BOTTOM = 512,
		ANNO_NO_RECORDS = 1024,
		/// <summary>
		/// At -1 every bit is set in two's complement, so ANNO_END overlaps every flag. A test such
		/// as (value &amp; ANNO_END) != 0 is true for any nonzero value and cannot identify this
		/// member.
		/// </summary>
		ANNO_END = -1,
	}

	public enum __MIDL___MIDL_itf_ZenriTec_0000_0003
	{
		/// <summary>
		/// Implicit values: PULL is 0 and PUSH is 1.
		/// </summary>
		BLINDMODE_PULL,
		BLINDMODE_PUSH,
	}

	public enum __MIDL___MIDL_itf_ZenriTec_0000_0004
	{
		/// <summary>
		/// Implicit values: NEAREST is 0 and EXACT is 1. A zeroed field therefore reads as
		/// SEEKMODE_NEAREST.
		/// </summary>
		SEEKMODE_NEAREST,
		SEEKMODE_EXACT,
	}

	/// <summary>
	/// Sequential layout with 8-byte packing fixes the field order and alignment as declared.
	/// Fields must not be reordered, because the native side reads them by position.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
	public struct __MIDL___MIDL_itf_ZenriTec_0000_0005
	{
		public C21SEQUENCEINFO sequenceInfo;

		/// <summary>
		/// The five string fields marshal as BSTRs, each allocated and freed as a separate COM
		/// string.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public string serverName;

		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public string serverAddress;

		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public string SourceName;

		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public string UserName;

		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public string clientName;
		/// <summary>
		/// A short, not a bool, so callers compare it numerically instead of treating it as a
		/// managed boolean.
		/// </summary>
		public short signatureValid;
		/// <summary>
		/// The only field without a MarshalAs attribute, so its native form follows the default
		/// array marshaling rules rather than an explicit setting.
		/// </summary>
		public byte[] signaturePublicKey;
	}

	public enum __MIDL___MIDL_itf_ZenriTec_0430_0001
	{
		/// <summary>
		/// The members match _SOURCE_STATUS by name and by value, 0 through 5. The two are still
		/// distinct types, so moving a value between them needs an explicit cast.
		/// </summary>
		SOURCE_NOT_AVAILABLE,
		SOURCE_NOT_STARTED,
		SOURCE_NO_VIDEO,
		SOURCE_OK,
		SOURCE_ERROR,
		SOURCE_DISABLED,
	}

	public enum __MIDL___MIDL_itf_ZenriTec_0434_0001
	{
		/// <summary>
		/// Implicit values 0 through 2, equal to _STORAGE_STATUS.
		/// </summary>
		STORAGE_NOT_AVAILABLE,
		STORAGE_INITIALIZING,
		STORAGE_OK,
	}

	public enum __MIDL___MIDL_itf_ZenriTec_0434_0002
	{
		/// <summary>
		/// Implicit values 0 and 1, equal to _TRM_STATUS.
		/// </summary>
		TRM_NOT_AVAILABLE,
		TRM_OK,
	}

	public enum __MIDL___MIDL_itf_ZenriTec_0441_0001
	{
		/// <summary>
		/// Implicit values 0 through 3, so C21SEARCH_KEYFRAME is the value of an uninitialised
		/// field.
		/// </summary>
		C21SEARCH_KEYFRAME,
		C21SEARCH_EXACT,
		C21SEARCH_NEXT,
		C21SEARCH_PREVIOUS,
	}

	/// <summary>
	/// A name and value pair of BSTRs packed on 4-byte boundaries. Both strings marshal
	/// independently and either may be null.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
	public struct __MIDL___MIDL_itf_ZenriTec_0449_0001
	{
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public string name;

		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		public string val;
	}

	/// <summary>
	/// Gives explicit values that equal the implicit ones of the matching unnamed enum. Changing a
	/// number here makes the two diverge.
	/// </summary>
	public enum _SOURCE_STATUS
	{
		SOURCE_NOT_AVAILABLE = 0,
		SOURCE_NOT_STARTED = 1,
		SOURCE_NO_VIDEO = 2,
		SOURCE_OK = 3,
		SOURCE_ERROR = 4,
		SOURCE_DISABLED = 5,
	}

	public enum _STORAGE_STATUS
	{
		STORAGE_NOT_AVAILABLE = 0,
		STORAGE_INITIALIZING = 1,
		STORAGE_OK = 2,
	}

	public enum _TRM_STATUS
	{
		TRM_NOT_AVAILABLE = 0,
		TRM_OK = 1,
	}

	/// <summary>
	/// Two 64-bit bounds with 8-byte packing make a 16-byte record with no padding. Nothing in the
	/// struct requires start to be less than or equal to End.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
	public struct tagRECORD_SEGMENT
	{
		public long start;
		public long End;
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
	public struct tagPOINT
	{
		/// <summary>
		/// Two 32-bit ints in the order of the Win32 POINT structure, 8 bytes in total.
		/// </summary>
		public int x;
		public int y;
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
	public struct tagSIZE
	{
		/// <summary>
		/// Holds a width and a height as 32-bit ints, in the Win32 SIZE field order.
		/// </summary>
		public int cx;
		public int cy;
	}

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
	public struct tagRECT
	{
		/// <summary>
		/// Follows the Win32 RECT field order, in which width is right minus left and height is
		/// bottom minus top. For example, left 10 and right 110 give a width of 100.
		/// </summary>
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
