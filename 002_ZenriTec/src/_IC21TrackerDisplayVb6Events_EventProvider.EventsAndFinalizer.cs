/*
 * Forwards each explicitly implemented event of _IC21TrackerDisplayVb6Events_Event to its add_ or
 * remove_ method, and undoes the connection-point subscription when the provider is finalized.
 * ReleaseSinks takes a lock on the provider and returns at once if m_ConnectionPoint is already
 * null. Otherwise it unadvises each sink helper by its cookie, releases the connection point, and
 * then clears both fields. Clearing them makes any later call return without doing anything.
 */
namespace ZenriTec
{
    using System;
    using System.Runtime.InteropServices;

    internal sealed partial class _IC21TrackerDisplayVb6Events_EventProvider
    {
        // The events of _IC21TrackerDisplayVb6Events_Event, each handed to its add_/remove_ method.
        event _IC21TrackerDisplayVb6Events_LostFrameEventHandler _IC21TrackerDisplayVb6Events_Event.LostFrame { add { add_LostFrame(value); } remove { remove_LostFrame(value); } }
        event _IC21TrackerDisplayVb6Events_NetworkStatusChangeEventHandler _IC21TrackerDisplayVb6Events_Event.NetworkStatusChange { add { add_NetworkStatusChange(value); } remove { remove_NetworkStatusChange(value); } }
        /// <summary>
        /// NewImage32, and AviProgress32 below, carry the 32 suffix that distinguishes them from
        /// NewImage and AviProgress in the first event set.
        /// </summary>
        event _IC21TrackerDisplayVb6Events_NewImage32EventHandler _IC21TrackerDisplayVb6Events_Event.NewImage32 { add { add_NewImage32(value); } remove { remove_NewImage32(value); } }
        event _IC21TrackerDisplayVb6Events_VideoStatusChangeEventHandler _IC21TrackerDisplayVb6Events_Event.VideoStatusChange { add { add_VideoStatusChange(value); } remove { remove_VideoStatusChange(value); } }
        event _IC21TrackerDisplayVb6Events_MouseClickEventHandler _IC21TrackerDisplayVb6Events_Event.MouseClick { add { add_MouseClick(value); } remove { remove_MouseClick(value); } }
        event _IC21TrackerDisplayVb6Events_MouseDblClickEventHandler _IC21TrackerDisplayVb6Events_Event.MouseDblClick { add { add_MouseDblClick(value); } remove { remove_MouseDblClick(value); } }
        event _IC21TrackerDisplayVb6Events_ReplayErrorEventHandler _IC21TrackerDisplayVb6Events_Event.ReplayError { add { add_ReplayError(value); } remove { remove_ReplayError(value); } }
        event _IC21TrackerDisplayVb6Events_CompleteEventHandler _IC21TrackerDisplayVb6Events_Event.Complete { add { add_Complete(value); } remove { remove_Complete(value); } }
        event _IC21TrackerDisplayVb6Events_MouseMovementEventHandler _IC21TrackerDisplayVb6Events_Event.MouseMovement { add { add_MouseMovement(value); } remove { remove_MouseMovement(value); } }
        event _IC21TrackerDisplayVb6Events_KeyboardEventHandler _IC21TrackerDisplayVb6Events_Event.Keyboard { add { add_Keyboard(value); } remove { remove_Keyboard(value); } }
        event _IC21TrackerDisplayVb6Events_MouseRClickEventHandler _IC21TrackerDisplayVb6Events_Event.MouseRClick { add { add_MouseRClick(value); } remove { remove_MouseRClick(value); } }
        event _IC21TrackerDisplayVb6Events_MouseRDblClickEventHandler _IC21TrackerDisplayVb6Events_Event.MouseRDblClick { add { add_MouseRDblClick(value); } remove { remove_MouseRDblClick(value); } }
        event _IC21TrackerDisplayVb6Events_AviProgress32EventHandler _IC21TrackerDisplayVb6Events_Event.AviProgress32 { add { add_AviProgress32(value); } remove { remove_AviProgress32(value); } }
        event _IC21TrackerDisplayVb6Events_MouseUpEventHandler _IC21TrackerDisplayVb6Events_Event.MouseUp { add { add_MouseUp(value); } remove { remove_MouseUp(value); } }
        event _IC21TrackerDisplayVb6Events_MouseRUpEventHandler _IC21TrackerDisplayVb6Events_Event.MouseRUp { add { add_MouseRUp(value); } remove { remove_MouseRUp(value); } }

        // The finalization Dispose runs at once: unadvises every helper still advised and releases the
        // connection point. The destructor runs it when Dispose was not called.
        ~_IC21TrackerDisplayVb6Events_EventProvider()
        {
            // Runs on the finalizer thread; the lock inside ReleaseSinks serializes it with any
            // other code that locks this provider.
            ReleaseSinks();
        }

        private void ReleaseSinks()
        {
            lock (this)
            {
                // Once the fields are cleared below, this check ends every further call.
                if (m_ConnectionPoint == null) return;
                // An exception from any Unadvise, or from the release, skips the remaining steps
                // in this block and is discarded by the empty catch. The fields are cleared
                // afterwards regardless.
                try
                {
                    // Each helper's m_dwCookie is the token the connection point issued when that
                    // sink was advised, and Unadvise needs it to identify which sink to drop.
                    foreach (_IC21TrackerDisplayVb6Events_SinkHelper helper in m_aEventSinkHelpers) m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    // Releases the runtime callable wrapper's reference to the connection point
                    // now, rather than waiting for garbage collection.
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
                catch (Exception)
                {
                }
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
