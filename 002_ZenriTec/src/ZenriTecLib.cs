/*
 * Two providers turn COM connection-point events into .NET events, each binding to one outgoing
 * interface of the object passed to its constructor. Each subscription creates its own sink
 * helper, advises it on the connection point, and keeps it in a list with the returned cookie.
 * Removing a handler finds the first helper holding an equal delegate, unadvises that cookie and
 * drops the helper. The connection point is looked up on the first add and released when the last
 * helper goes, so a later add looks it up again. Every change to the list and the connection point
 * happens under a lock on the provider.
 */
namespace ZenriTec
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    internal sealed partial class _IC21TrackerDisplayEvents2_EventProvider : _IC21TrackerDisplayEvents2_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per live subscription, in the order they were added; it is null
        /// before the first add and again after the last remove.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// This is null whenever no subscription is live, and that null is what makes the next add
        /// call Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        public _IC21TrackerDisplayEvents2_EventProvider(object container)
        {
            // The cast throws InvalidCastException here, at construction, if the object does not
            // implement IConnectionPointContainer.
            m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }

        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            // This is the interface ID of the outgoing event interface, built from raw bytes in
            // GUID byte layout.
            Guid eventsIid = new Guid(new byte[]
            {
                205, 42, 90, 140, 154, 109, 203, 75,
                157, 141, 2, 83, 151, 0, 52, 252
            });
            // If this call throws, neither field is assigned, so the next add tries Init again.
            m_ConnectionPointContainer.FindConnectionPoint(ref eventsIid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            // The list is created together with the connection point, so both become non-null at
            // the same time.
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// This is the shared add path for the four events; assignDelegate stores the handler in
        /// the one delegate field of the new helper that belongs to the event.
        /// </summary>
        private void AdviseSink(Action<_IC21TrackerDisplayEvents2_SinkHelper> assignDelegate)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IC21TrackerDisplayEvents2_SinkHelper helper = new _IC21TrackerDisplayEvents2_SinkHelper();
                int cookie = 0;
                // The cookie returned by Advise is the only key Unadvise accepts, so it is stored
                // on the helper.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                assignDelegate(helper);
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// selectDelegate reads one event's field, so helpers registered for other events return
        /// null there and are skipped.
        /// </summary>
        private void UnadviseSink(Func<_IC21TrackerDisplayEvents2_SinkHelper, Delegate> selectDelegate, Delegate handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                // count is read before any removal, so a value of 1 means the list is empty after
                // RemoveAt.
                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; index++)
                {
                    _IC21TrackerDisplayEvents2_SinkHelper helper = (_IC21TrackerDisplayEvents2_SinkHelper)m_aEventSinkHelpers[index];
                    Delegate current = selectDelegate(helper);
                    // Only the first helper with an equal delegate is removed, so a handler added
                    // twice needs two removes; removing a handler that was never added does
                    // nothing.
                    if (current != null && current.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        // Example: with handlers A and B added, removing A sees count 2 and keeps
                        // the connection. Removing B then sees count 1, releases the connection
                        // point and nulls both fields.
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        public event _IC21TrackerDisplayEvents2_RecStatusChangeEventHandler RecStatusChange
        {
            // Each add advises a separate helper with its own cookie, even when the same handler
            // is added again.
            add { AdviseSink(helper => helper.m_RecStatusChangeDelegate = value); }
            remove { UnadviseSink(helper => helper.m_RecStatusChangeDelegate, value); }
        }

        public event _IC21TrackerDisplayEvents2_DroppedEventHandler Dropped
        {
            add { AdviseSink(helper => helper.m_DroppedDelegate = value); }
            remove { UnadviseSink(helper => helper.m_DroppedDelegate, value); }
        }

        public event _IC21TrackerDisplayEvents2_MouseEnterEventHandler MouseEnter
        {
            add { AdviseSink(helper => helper.m_MouseEnterDelegate = value); }
            remove { UnadviseSink(helper => helper.m_MouseEnterDelegate, value); }
        }

        public event _IC21TrackerDisplayEvents2_MouseLeaveEventHandler MouseLeave
        {
            add { AdviseSink(helper => helper.m_MouseLeaveDelegate = value); }
            remove { UnadviseSink(helper => helper.m_MouseLeaveDelegate, value); }
        }

        /// <summary>
        /// Runs this class's finalization (ReleaseSinks), then tells the garbage collector not to run the finalizer
        /// for this object.
        /// </summary>
        public void Dispose()
        {
            ReleaseSinks();
            GC.SuppressFinalize(this);
        }
    }

    internal sealed partial class _IC21TrackerDisplayEvents3_EventProvider : _IC21TrackerDisplayEvents3_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        public _IC21TrackerDisplayEvents3_EventProvider(object container)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }

        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            Guid eventsIid = new Guid(new byte[]
            {
                171, 252, 240, 202, 209, 150, 177, 68,
                180, 160, 49, 136, 161, 170, 120, 130
            });
            m_ConnectionPointContainer.FindConnectionPoint(ref eventsIid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Uses the same add and remove steps as AdviseSink and UnadviseSink, written inline for
        /// this interface's single event.
        /// </summary>
        public event _IC21TrackerDisplayEvents3_NewJpegEventHandler NewJpeg
        {
            add
            {
                lock (this)
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    _IC21TrackerDisplayEvents3_SinkHelper helper = new _IC21TrackerDisplayEvents3_SinkHelper();
                    int cookie = 0;
                    m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_NewJpegDelegate = value;
                    m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers == null)
                    {
                        return;
                    }
                    int count = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < count; index++)
                    {
                        _IC21TrackerDisplayEvents3_SinkHelper helper = (_IC21TrackerDisplayEvents3_SinkHelper)m_aEventSinkHelpers[index];
                        // Matches by delegate equality, so only the first helper holding an equal
                        // handler is removed.
                        if (helper.m_NewJpegDelegate != null && helper.m_NewJpegDelegate.Equals(value))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // As in the other provider, count was read before RemoveAt, so this
                            // branch runs only when the last subscription is gone.
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            // Dispose follows the same pattern as the other provider: it runs the finalization and then
            // suppresses the finalizer.
            ReleaseSinks();
            GC.SuppressFinalize(this);
        }
    }
}
