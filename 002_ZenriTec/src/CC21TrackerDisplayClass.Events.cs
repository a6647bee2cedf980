/*
 * Declares the bodiless events that CC21TrackerDisplayClass exposes, one per callback, each typed
 * by the handler delegate of the source interface it comes from. No event name occurs in more than
 * one of those interfaces, so all of them can be plain class members without explicit interface
 * qualification.
 */
namespace ZenriTec
{
	// The events of the coclass's three source interfaces (implemented by the COM runtime, like its methods).
	public partial class CC21TrackerDisplayClass
	{
		/// <summary>
		/// These nineteen match _IC21TrackerDisplayEvents_Event in order. NewImage and AviProgress
		/// here correspond to NewImage32 and AviProgress32 among the Vb6 events.
		/// </summary>
		public virtual extern event _IC21TrackerDisplayEvents_LostFrameEventHandler LostFrame;
		public virtual extern event _IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler NetworkStatusChange;
		public virtual extern event _IC21TrackerDisplayEvents_NewImageEventHandler NewImage;
		public virtual extern event _IC21TrackerDisplayEvents_VideoStatusChangeEventHandler VideoStatusChange;
		public virtual extern event _IC21TrackerDisplayEvents_MouseClickEventHandler MouseClick;
		/// <summary>
		/// RedrawOverlay, SeqDelete, MemoryPressure and NoRecords have no counterpart among the
		/// events of C21TrackerDisplayVb6Class.
		/// </summary>
		public virtual extern event _IC21TrackerDisplayEvents_RedrawOverlayEventHandler RedrawOverlay;
		public virtual extern event _IC21TrackerDisplayEvents_MouseDblClickEventHandler MouseDblClick;
		public virtual extern event _IC21TrackerDisplayEvents_ReplayErrorEventHandler ReplayError;
		public virtual extern event _IC21TrackerDisplayEvents_CompleteEventHandler Complete;
		public virtual extern event _IC21TrackerDisplayEvents_SeqDeleteEventHandler SeqDelete;
		public virtual extern event _IC21TrackerDisplayEvents_MouseMovementEventHandler MouseMovement;
		public virtual extern event _IC21TrackerDisplayEvents_KeyboardEventHandler Keyboard;
		public virtual extern event _IC21TrackerDisplayEvents_MouseRClickEventHandler MouseRClick;
		public virtual extern event _IC21TrackerDisplayEvents_MouseRDblClickEventHandler MouseRDblClick;
		public virtual extern event _IC21TrackerDisplayEvents_AviProgressEventHandler AviProgress;
		public virtual extern event _IC21TrackerDisplayEvents_MouseUpEventHandler MouseUp;
		public virtual extern event _IC21TrackerDisplayEvents_MouseRUpEventHandler MouseRUp;
		public virtual extern event _IC21TrackerDisplayEvents_MemoryPressureEventHandler MemoryPressure;
		public virtual extern event _IC21TrackerDisplayEvents_NoRecordsEventHandler NoRecords;
		/// <summary>
		/// The next four come from _IC21TrackerDisplayEvents2, as their delegate prefix shows.
		/// </summary>
		public virtual extern event _IC21TrackerDisplayEvents2_RecStatusChangeEventHandler RecStatusChange;
		public virtual extern event _IC21TrackerDisplayEvents2_DroppedEventHandler Dropped;
		public virtual extern event _IC21TrackerDisplayEvents2_MouseEnterEventHandler MouseEnter;
		public virtual extern event _IC21TrackerDisplayEvents2_MouseLeaveEventHandler MouseLeave;
		/// <summary>
		/// NewJpeg is the only event of _IC21TrackerDisplayEvents3.
		/// </summary>
		public virtual extern event _IC21TrackerDisplayEvents3_NewJpegEventHandler NewJpeg;
	}
}
