/*
 * Declares the managed event interfaces through which .NET code subscribes to the tracker
 * display's COM callbacks. ComEventInterface pairs each interface with its COM source interface
 * and with the provider class the runtime creates to turn an event add or remove into a
 * connection-point subscription. FHidden marks each interface hidden in the type library, and
 * ComVisible(false) keeps it from being exposed to COM callers.
 */
using System.Runtime.InteropServices;

namespace ZenriTec
{
	// The .NET event interfaces of the four outgoing COM interfaces, as the type-library import declares
	// them: one event per callback, subscribed through the matching _EventProvider.
	[ComEventInterface(typeof(_IC21TrackerDisplayEvents), typeof(_IC21TrackerDisplayEvents_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ComVisible(false)]
	public interface _IC21TrackerDisplayEvents_Event
	{
		/// <summary>
		/// Each event here is forwarded by an explicit implementation in
		/// _IC21TrackerDisplayEvents_EventProvider to its add_ or remove_ method. Adding an event
		/// therefore means declaring it in both places with the same delegate type.
		/// </summary>
		event _IC21TrackerDisplayEvents_LostFrameEventHandler LostFrame;
		event _IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler NetworkStatusChange;
		event _IC21TrackerDisplayEvents_NewImageEventHandler NewImage;
		event _IC21TrackerDisplayEvents_VideoStatusChangeEventHandler VideoStatusChange;
		event _IC21TrackerDisplayEvents_MouseClickEventHandler MouseClick;
		event _IC21TrackerDisplayEvents_RedrawOverlayEventHandler RedrawOverlay;
		event _IC21TrackerDisplayEvents_MouseDblClickEventHandler MouseDblClick;
		event _IC21TrackerDisplayEvents_ReplayErrorEventHandler ReplayError;
		event _IC21TrackerDisplayEvents_CompleteEventHandler Complete;
		event _IC21TrackerDisplayEvents_SeqDeleteEventHandler SeqDelete;
		event _IC21TrackerDisplayEvents_MouseMovementEventHandler MouseMovement;
		event _IC21TrackerDisplayEvents_KeyboardEventHandler Keyboard;
		event _IC21TrackerDisplayEvents_MouseRClickEventHandler MouseRClick;
		event _IC21TrackerDisplayEvents_MouseRDblClickEventHandler MouseRDblClick;
		event _IC21TrackerDisplayEvents_AviProgressEventHandler AviProgress;
		event _IC21TrackerDisplayEvents_MouseUpEventHandler MouseUp;
		event _IC21TrackerDisplayEvents_MouseRUpEventHandler MouseRUp;
		event _IC21TrackerDisplayEvents_MemoryPressureEventHandler MemoryPressure;
		event _IC21TrackerDisplayEvents_NoRecordsEventHandler NoRecords;
	}

	/// <summary>
	/// This second source interface has four events and is served by
	/// _IC21TrackerDisplayEvents2_EventProvider, whose finalizer unadvises its sink helpers.
	/// </summary>
	[ComEventInterface(typeof(_IC21TrackerDisplayEvents2), typeof(_IC21TrackerDisplayEvents2_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ComVisible(false)]
	public interface _IC21TrackerDisplayEvents2_Event
	{
		event _IC21TrackerDisplayEvents2_RecStatusChangeEventHandler RecStatusChange;
		event _IC21TrackerDisplayEvents2_DroppedEventHandler Dropped;
		event _IC21TrackerDisplayEvents2_MouseEnterEventHandler MouseEnter;
		event _IC21TrackerDisplayEvents2_MouseLeaveEventHandler MouseLeave;
	}

	/// <summary>
	/// This third source interface has NewJpeg as its sole event.
	/// </summary>
	[ComEventInterface(typeof(_IC21TrackerDisplayEvents3), typeof(_IC21TrackerDisplayEvents3_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ComVisible(false)]
	public interface _IC21TrackerDisplayEvents3_Event
	{
		event _IC21TrackerDisplayEvents3_NewJpegEventHandler NewJpeg;
	}

	/// <summary>
	/// The Vb6 set is served by _IC21TrackerDisplayVb6Events_EventProvider, which forwards each of
	/// these events and releases its connection point on finalization.
	/// </summary>
	[ComEventInterface(typeof(_IC21TrackerDisplayVb6Events), typeof(_IC21TrackerDisplayVb6Events_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ComVisible(false)]
	public interface _IC21TrackerDisplayVb6Events_Event
	{
		/// <summary>
		/// Compared with _IC21TrackerDisplayEvents_Event, this set has NewImage32 and AviProgress32
		/// instead of NewImage and AviProgress, and it lacks RedrawOverlay, SeqDelete,
		/// MemoryPressure and NoRecords.
		/// </summary>
		event _IC21TrackerDisplayVb6Events_LostFrameEventHandler LostFrame;
		event _IC21TrackerDisplayVb6Events_NetworkStatusChangeEventHandler NetworkStatusChange;
		event _IC21TrackerDisplayVb6Events_NewImage32EventHandler NewImage32;
		event _IC21TrackerDisplayVb6Events_VideoStatusChangeEventHandler VideoStatusChange;
		event _IC21TrackerDisplayVb6Events_MouseClickEventHandler MouseClick;
		event _IC21TrackerDisplayVb6Events_MouseDblClickEventHandler MouseDblClick;
		event _IC21TrackerDisplayVb6Events_ReplayErrorEventHandler ReplayError;
		event _IC21TrackerDisplayVb6Events_CompleteEventHandler Complete;
		event _IC21TrackerDisplayVb6Events_MouseMovementEventHandler MouseMovement;
		event _IC21TrackerDisplayVb6Events_KeyboardEventHandler Keyboard;
		event _IC21TrackerDisplayVb6Events_MouseRClickEventHandler MouseRClick;
		event _IC21TrackerDisplayVb6Events_MouseRDblClickEventHandler MouseRDblClick;
		event _IC21TrackerDisplayVb6Events_AviProgress32EventHandler AviProgress32;
		event _IC21TrackerDisplayVb6Events_MouseUpEventHandler MouseUp;
		event _IC21TrackerDisplayVb6Events_MouseRUpEventHandler MouseRUp;
	}
}
