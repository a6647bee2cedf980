/*
 * Implements the events of _IC21TrackerDisplayEvents_Event explicitly on the provider, with each
 * accessor passing its delegate unchanged to the matching add_ or remove_ method. No backing
 * delegate field is declared here, so whatever bookkeeping a subscription needs happens in those
 * methods. Because they are explicit implementations on an internal sealed class, the events are
 * reachable only through a reference typed as _IC21TrackerDisplayEvents_Event.
 */
namespace ZenriTec {
    
    // The events of _IC21TrackerDisplayEvents_Event, each handed to its add_/remove_ method.
    internal sealed partial class _IC21TrackerDisplayEvents_EventProvider {
        
        /// <summary>
        /// Each accessor pair calls add_ and remove_ with the same suffix as the event, so
        /// subscribing and unsubscribing one handler reach methods for the same callback.
        /// </summary>
        event _IC21TrackerDisplayEvents_LostFrameEventHandler _IC21TrackerDisplayEvents_Event.LostFrame { add { add_LostFrame(value); } remove { remove_LostFrame(value); } }
        event _IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler _IC21TrackerDisplayEvents_Event.NetworkStatusChange { add { add_NetworkStatusChange(value); } remove { remove_NetworkStatusChange(value); } }
        /// <summary>
        /// NewImage forwards to add_NewImage and remove_NewImage; its counterpart in the Vb6
        /// provider is NewImage32.
        /// </summary>
        event _IC21TrackerDisplayEvents_NewImageEventHandler _IC21TrackerDisplayEvents_Event.NewImage { add { add_NewImage(value); } remove { remove_NewImage(value); } }
        event _IC21TrackerDisplayEvents_VideoStatusChangeEventHandler _IC21TrackerDisplayEvents_Event.VideoStatusChange { add { add_VideoStatusChange(value); } remove { remove_VideoStatusChange(value); } }
        event _IC21TrackerDisplayEvents_MouseClickEventHandler _IC21TrackerDisplayEvents_Event.MouseClick { add { add_MouseClick(value); } remove { remove_MouseClick(value); } }
        /// <summary>
        /// RedrawOverlay, like SeqDelete, MemoryPressure and NoRecords, exists only in this event
        /// set and not in the Vb6 one.
        /// </summary>
        event _IC21TrackerDisplayEvents_RedrawOverlayEventHandler _IC21TrackerDisplayEvents_Event.RedrawOverlay { add { add_RedrawOverlay(value); } remove { remove_RedrawOverlay(value); } }
        event _IC21TrackerDisplayEvents_MouseDblClickEventHandler _IC21TrackerDisplayEvents_Event.MouseDblClick { add { add_MouseDblClick(value); } remove { remove_MouseDblClick(value); } }
        event _IC21TrackerDisplayEvents_ReplayErrorEventHandler _IC21TrackerDisplayEvents_Event.ReplayError { add { add_ReplayError(value); } remove { remove_ReplayError(value); } }
        event _IC21TrackerDisplayEvents_CompleteEventHandler _IC21TrackerDisplayEvents_Event.Complete { add { add_Complete(value); } remove { remove_Complete(value); } }
        event _IC21TrackerDisplayEvents_SeqDeleteEventHandler _IC21TrackerDisplayEvents_Event.SeqDelete { add { add_SeqDelete(value); } remove { remove_SeqDelete(value); } }
        event _IC21TrackerDisplayEvents_MouseMovementEventHandler _IC21TrackerDisplayEvents_Event.MouseMovement { add { add_MouseMovement(value); } remove { remove_MouseMovement(value); } }
        event _IC21TrackerDisplayEvents_KeyboardEventHandler _IC21TrackerDisplayEvents_Event.Keyboard { add { add_Keyboard(value); } remove { remove_Keyboard(value); } }
        event _IC21TrackerDisplayEvents_MouseRClickEventHandler _IC21TrackerDisplayEvents_Event.MouseRClick { add { add_MouseRClick(value); } remove { remove_MouseRClick(value); } }
        event _IC21TrackerDisplayEvents_MouseRDblClickEventHandler _IC21TrackerDisplayEvents_Event.MouseRDblClick { add { add_MouseRDblClick(value); } remove { remove_MouseRDblClick(value); } }
        /// <summary>
        /// AviProgress here is the counterpart of AviProgress32 in the Vb6 provider.
        /// </summary>
        event _IC21TrackerDisplayEvents_AviProgressEventHandler _IC21TrackerDisplayEvents_Event.AviProgress { add { add_AviProgress(value); } remove { remove_AviProgress(value); } }
        event _IC21TrackerDisplayEvents_MouseUpEventHandler _IC21TrackerDisplayEvents_Event.MouseUp { add { add_MouseUp(value); } remove { remove_MouseUp(value); } }
        event _IC21TrackerDisplayEvents_MouseRUpEventHandler _IC21TrackerDisplayEvents_Event.MouseRUp { add { add_MouseRUp(value); } remove { remove_MouseRUp(value); } }
        /// <summary>
        /// The last two accessors follow the same pattern. A new event in
        /// _IC21TrackerDisplayEvents_Event needs a line like these, because a class implementing
        /// the interface must provide every member.
        /// </summary>
        event _IC21TrackerDisplayEvents_MemoryPressureEventHandler _IC21TrackerDisplayEvents_Event.MemoryPressure { add { add_MemoryPressure(value); } remove { remove_MemoryPressure(value); } }
        event _IC21TrackerDisplayEvents_NoRecordsEventHandler _IC21TrackerDisplayEvents_Event.NoRecords { add { add_NoRecords(value); } remove { remove_NoRecords(value); } }
    }
}
