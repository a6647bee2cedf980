/*
 * Declares the property accessors and events of C21TrackerDisplayVb6Class as virtual extern
 * members with no bodies, so every get, set, add and remove is carried out by the COM object
 * rather than by managed code. Each property repeats the DispId of the same-named property in
 * IC21TrackerDisplayVb6. The events repeat, in the same order, the fifteen events of
 * _IC21TrackerDisplayVb6Events_Event. Properties that declare only get are read-only, so assigning
 * them does not compile.
 */
using System.Runtime.InteropServices;

namespace ZenriTec
{
	// The properties of IC21TrackerDisplayVb6 and the events of its source interface (implemented by the COM runtime, like the methods).
	public partial class C21TrackerDisplayVb6Class
	{
		/// <summary>
		/// DispIds are neither contiguous nor in declaration order. Any renumbering here must be
		/// mirrored in IC21TrackerDisplayVb6, or late-bound calls through the two would target
		/// different members.
		/// </summary>
		[DispId(1)]
		public virtual extern string ControlAddress { get; set; }
		[DispId(2)]
		public virtual extern bool NetworkFailure { get; }
		[DispId(3)]
		public virtual extern string SourceName { get; set; }
		[DispId(4)]
		public virtual extern int LostFrames { get; set; }
		[DispId(5)]
		public virtual extern string Command { get; set; }
		/// <summary>
		/// The 32-suffixed time-code properties sit apart in ids 91 to 97, with GotoTimeCode32 at
		/// 107, while their neighbours keep low ids such as 7 for videoLost.
		/// </summary>
		[DispId(91)]
		public virtual extern double CurrentTimeCode32 { get; }
		[DispId(7)]
		public virtual extern bool videoLost { get; }
		[DispId(92)]
		public virtual extern double FirstImageTimeCode32 { get; }
		[DispId(93)]
		public virtual extern double LastImageTimeCode32 { get; }
		[DispId(12)]
		public virtual extern int ImageSize { get; }
		[DispId(13)]
		public virtual extern int ImageWidth { get; }
		[DispId(14)]
		public virtual extern int ImageHeight { get; }
		[DispId(15)]
		public virtual extern int ImagePitch { get; }
		[DispId(16)]
		public virtual extern System.Guid ImageFormat { get; set; }
		[DispId(17)]
		public virtual extern double ImageRate { get; }
		[DispId(29)]
		public virtual extern double SourceBitrate { get; }
		[DispId(30)]
		public virtual extern bool KeyFrameOnly { get; set; }
		[DispId(107)]
		public virtual extern double GotoTimeCode32 { get; set; }
		[DispId(32)]
		public virtual extern double FreeSpaceRing1 { get; }
		[DispId(94)]
		public virtual extern double MaxTimeCodeRing0_32 { get; }
		[DispId(95)]
		public virtual extern double MinTimeCodeRing0_32 { get; }
		[DispId(96)]
		public virtual extern double MaxTimeCodeCurrent32 { get; }
		[DispId(97)]
		public virtual extern double MinTimeCodeCurrent32 { get; }
		[DispId(39)]
		public virtual extern double ReplaySpeed { get; set; }
		[DispId(40)]
		public virtual extern string SequenceName { get; set; }
		[DispId(49)]
		public virtual extern bool ReversePlay { get; set; }
		[DispId(60)]
		public virtual extern ANNOTATIONTYPE Annotations { get; set; }
		[DispId(61)]
		public virtual extern double Zoom { get; set; }
		[DispId(64)]
		public virtual extern string BroadcastAddress { get; set; }
		/// <summary>
		/// As a ushort, only 0 through 65535 can be assigned; a wider int needs an explicit cast,
		/// which wraps unchecked, so (ushort)65536 gives 0.
		/// </summary>
		[DispId(65)]
		public virtual extern ushort BroadcastPort { get; set; }
		[DispId(70)]
		public virtual extern double Brightness { get; set; }
		[DispId(71)]
		public virtual extern double Contrast { get; set; }
		/// <summary>
		/// This event order matches _IC21TrackerDisplayVb6Events_Event line for line, which makes a
		/// missed or extra event easy to see when either list changes.
		/// </summary>
		public virtual extern event _IC21TrackerDisplayVb6Events_LostFrameEventHandler LostFrame;
		public virtual extern event _IC21TrackerDisplayVb6Events_NetworkStatusChangeEventHandler NetworkStatusChange;
		public virtual extern event _IC21TrackerDisplayVb6Events_NewImage32EventHandler NewImage32;
		public virtual extern event _IC21TrackerDisplayVb6Events_VideoStatusChangeEventHandler VideoStatusChange;
		public virtual extern event _IC21TrackerDisplayVb6Events_MouseClickEventHandler MouseClick;
		public virtual extern event _IC21TrackerDisplayVb6Events_MouseDblClickEventHandler MouseDblClick;
		public virtual extern event _IC21TrackerDisplayVb6Events_ReplayErrorEventHandler ReplayError;
		public virtual extern event _IC21TrackerDisplayVb6Events_CompleteEventHandler Complete;
		public virtual extern event _IC21TrackerDisplayVb6Events_MouseMovementEventHandler MouseMovement;
		public virtual extern event _IC21TrackerDisplayVb6Events_KeyboardEventHandler Keyboard;
		public virtual extern event _IC21TrackerDisplayVb6Events_MouseRClickEventHandler MouseRClick;
		public virtual extern event _IC21TrackerDisplayVb6Events_MouseRDblClickEventHandler MouseRDblClick;
		/// <summary>
		/// The AviProgress32 argument carries the writable bCancel field alongside time.
		/// </summary>
		public virtual extern event _IC21TrackerDisplayVb6Events_AviProgress32EventHandler AviProgress32;
		public virtual extern event _IC21TrackerDisplayVb6Events_MouseUpEventHandler MouseUp;
		public virtual extern event _IC21TrackerDisplayVb6Events_MouseRUpEventHandler MouseRUp;
	}
}
