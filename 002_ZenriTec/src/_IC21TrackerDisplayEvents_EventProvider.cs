/*
 * Connects a native display component's COM connection point to .NET event subscriptions. The
 * constructor keeps the component as an IConnectionPointContainer. The first add_ call runs Init,
 * which looks up one connection point and creates the helper list that all events share. Each add_
 * method advises a new _IC21TrackerDisplayEvents_SinkHelper on that connection point and stores
 * the cookie and one delegate on it. Each remove_ method unadvises the first matching helper. When
 * the last helper goes, it releases the connection point so the next add_ starts over. All methods
 * lock on the instance because they share the same three fields.
 */
namespace ZenriTec {
    
    
    /// <summary>
    ///_IC21TrackerDisplayEvents_EventProvider implements the public event interface _IC21TrackerDisplayEvents_Event and is used 
    ///to implement the callers event handlers(+= and -=).
    ///</summary>
    internal sealed partial class _IC21TrackerDisplayEvents_EventProvider : _IC21TrackerDisplayEvents_Event, global::System.IDisposable {
        
        /// <summary>
        /// Set once by the constructor and never cleared. Init queries it again each time the
        /// connection point has to be found anew after the last handler was removed.
        /// </summary>
        private global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Shared by every event type. It holds one helper per add_ call, in subscription order,
        /// whichever event the helper serves. It is null before the first add_ and again after the
        /// last helper is removed, so a null list tells the remove_ methods that nothing is
        /// subscribed.
        /// </summary>
        private global::System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null means the connection point has not been looked up yet or was already released. Init
        /// assigns it together with a new helper list, and the remove_ methods clear both together.
        /// That is why the add_ methods need only this null check to decide whether Init must run.
        /// </summary>
        private global::System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Only stores the container and looks up no connection point. The native side is first
        /// queried when the first handler is added.
        /// </summary>
        public _IC21TrackerDisplayEvents_EventProvider(object container) {
            // The cast throws InvalidCastException when the object does not implement
            // IConnectionPointContainer. A null container passes the cast and fails later instead,
            // when Init calls FindConnectionPoint on the null field.
            this.m_ConnectionPointContainer = ((global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        /// <summary>
        /// Called only from the add_ methods, while they hold the instance lock and find
        /// m_ConnectionPoint null. It leaves the connection point and a new empty list in place but
        /// advises nothing itself.
        /// </summary>
        private void Init() {
            global::System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
            // Built from 16 bytes through the Guid(byte[]) constructor. This interface identifier
            // selects the outgoing interface the container is asked for, so every event handled
            // here passes through this one connection point.
            global::System.Guid tempGUID = new global::System.Guid(new byte[] {
                        201,
                        105,
                        173,
                        29,
                        90,
                        197,
                        29,
                        72,
                        189,
                        49,
                        142,
                        162,
                        7,
                        213,
                        236,
                        198});
            // The ComTypes declaration turns a failing HRESULT, such as the container not
            // supporting this interface, into an exception. In that case neither field is
            // assigned, the caller's finally still releases the lock, and the next add_ tries Init
            // again.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tempGUID, out tempConnectionPoint);
            this.m_ConnectionPoint = tempConnectionPoint;
            // Always a fresh list, because Init runs only when m_ConnectionPoint is null, and the
            // remove_ methods null the list at the same moment as the connection point.
            this.m_aEventSinkHelpers = new global::System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Each subscription gets its own Advise on the connection point rather than sharing one
        /// sink, so two LostFrame handlers mean two helpers and two cookies. Adding the same
        /// delegate twice is not detected: it creates a second helper, and removing it takes two
        /// remove_LostFrame calls.
        /// </summary>
        public void add_LostFrame(_IC21TrackerDisplayEvents_LostFrameEventHandler eventSink) {
            // Every add_ and remove_ method takes this same lock on the instance, because they all
            // read and write the same three fields. A subscription to one event therefore cannot
            // interleave with the removal of another.
            global::System.Threading.Monitor.Enter(this);
            try {
                // True on the very first subscription, and again after the last helper of any
                // event type was removed.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                // A new helper per call. It is the object handed to the native side as the sink,
                // and it carries only the one delegate set below.
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                // Advise registers the helper as a sink and returns a cookie naming this
                // registration; the same cookie is later passed to Unadvise. If Advise throws,
                // nothing is stored and the list is unchanged, but m_ConnectionPoint stays
                // assigned if Init has just run.
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                // Kept on the helper so that remove_LostFrame can unadvise exactly this
                // registration without a separate lookup table.
                eventSinkHelper.m_dwCookie = tempCookie;
                eventSinkHelper.m_LostFrameDelegate = eventSink;
                // The helper joins the list only after Advise has returned, so every entry in the
                // list holds the cookie of a completed registration.
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Undoes one add_LostFrame. It takes out the first helper, in subscription order, whose
        /// LostFrame delegate equals the argument, and then unadvises its cookie. A delegate that
        /// was never added, or null, matches nothing, and the call returns without effect.
        /// </summary>
        public void remove_LostFrame(_IC21TrackerDisplayEvents_LostFrameEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                // Null when nothing was ever subscribed or every subscription has been removed, so
                // removing then does nothing rather than throwing.
                if ((this.m_aEventSinkHelpers != null)) {
                    // Counted once before the loop. The loop never goes on after a RemoveAt, so
                    // the shrinking list cannot push index past its end.
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        // Helpers made for other events leave this delegate null and are skipped.
                        // Delegate Equals compares target and method, so a handler built again
                        // from the same method on the same object still matches.
                        if ((((eventSinkHelper.m_LostFrameDelegate != null) 
                                    && eventSinkHelper.m_LostFrameDelegate.Equals(eventSink)) 
                                    == true)) {
                            // Removing by index needs no adjustment here because the loop exits
                            // right after, so no later index shift matters.
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            // Detaches the native side from this helper using the cookie that
                            // Advise returned for it.
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // eventCount is the list size before removal. Example: three helpers,
                            // one for LostFrame and two for other events, give eventCount 3; after
                            // this removal two remain, and the connection point stays in use. Only
                            // an eventCount of 1 means the list is now empty.
                            if ((eventCount > 1)) {
                                break;
                            }
                            // Reached only when the removed helper was the last one of any event
                            // type. This drops the provider's reference on the runtime callable
                            // wrapper of the connection point.
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            // Both fields return to null together, the state the add_ methods
                            // treat as uninitialized, so the next add_ runs Init and looks the
                            // connection point up again.
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// The same steps as add_LostFrame, but this fills m_NetworkStatusChangeDelegate, so only
        /// remove_NetworkStatusChange can take this helper out again. Handlers of different events
        /// never share a helper, even when added one right after the other.
        /// </summary>
        public void add_NetworkStatusChange(_IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                // If the last handler of any kind was just removed, this is where the connection
                // point is found again.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                // Each Advise can return a different cookie, and the helper must keep its own,
                // since many helpers can be advised on the same connection point.
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                eventSinkHelper.m_NetworkStatusChangeDelegate = eventSink;
                // Example: after one LostFrame and one NetworkStatusChange handler are added, the
                // list holds two helpers with two cookies, each with exactly one non-null
                // delegate.
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Scans the shared list rather than a list per event, so its cost grows with the
        /// subscriptions of every event type, and it stops at the first match.
        /// </summary>
        public void remove_NetworkStatusChange(_IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        // Example: for the list [LostFrame helper, NetworkStatusChange helper],
                        // index 0 is skipped because its NetworkStatusChange delegate is null, and
                        // index 1 matches.
                        if ((((eventSinkHelper.m_NetworkStatusChangeDelegate != null) 
                                    && eventSinkHelper.m_NetworkStatusChangeDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // In that example eventCount is 2, so after removal one LostFrame
                            // helper is left, and the loop just breaks, keeping the connection
                            // point and the list.
                            if ((eventCount > 1)) {
                                break;
                            }
                            // Had this handler been the only subscription, eventCount would be 1,
                            // the connection point would be released here, and the next add of any
                            // event would start from Init.
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// The same advise-and-record sequence as every other add_ method; only the delegate field
        /// set on the helper differs.
        /// </summary>
        public void add_NewImage(_IC21TrackerDisplayEvents_NewImageEventHandler eventSink) {
            // Monitor.Enter comes before the try, so the Exit in the finally runs only once the
            // lock is really held.
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                // Runs under the instance lock, so a concurrent remove_ cannot release the
                // connection point between the null check above and this call.
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                eventSinkHelper.m_NewImageDelegate = eventSink;
                // From here on, remove_NewImage can find this helper by comparing its
                // m_NewImageDelegate.
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Removing a NewImage handler that is absent, or was already removed, leaves both the list
        /// and the connection point as they were.
        /// </summary>
        public void remove_NewImage(_IC21TrackerDisplayEvents_NewImageEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        // Only m_NewImageDelegate is compared, so a helper holding the same
                        // delegate object for a different event is not taken out here.
                        if ((((eventSinkHelper.m_NewImageDelegate != null) 
                                    && eventSinkHelper.m_NewImageDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // Breaking here when other helpers remain keeps the connection point
                            // alive for them, whatever events they serve.
                            if ((eventCount > 1)) {
                                break;
                            }
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// No check limits how event types mix. After this call the same connection point carries a
        /// VideoStatusChange helper next to helpers for any earlier events.
        /// </summary>
        public void add_VideoStatusChange(_IC21TrackerDisplayEvents_VideoStatusChangeEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                // Advise runs before the delegate is stored. The cookie and the delegate are set
                // on the helper only after Advise has returned.
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                eventSinkHelper.m_VideoStatusChangeDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Only the helper's VideoStatusChange delegate is compared, so passing a handler that was
        /// registered for another event finds nothing here.
        /// </summary>
        public void remove_VideoStatusChange(_IC21TrackerDisplayEvents_VideoStatusChangeEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_VideoStatusChangeDelegate != null) 
                                    && eventSinkHelper.m_VideoStatusChangeDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            // Uses the cookie saved by add_VideoStatusChange. The list entry is
                            // already gone at this point.
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            if ((eventCount > 1)) {
                                break;
                            }
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Each call stands alone: no existing helper is reused, not even one that already holds a
        /// MouseClick delegate.
        /// </summary>
        public void add_MouseClick(_IC21TrackerDisplayEvents_MouseClickEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                eventSinkHelper.m_MouseClickDelegate = eventSink;
                // The add_ methods only append, so helpers stay in the order their handlers were
                // added, and this order decides which one a remove_ finds first.
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// When the same MouseClick handler was added twice, this takes out the earlier of the two
        /// helpers and leaves the later one advised.
        /// </summary>
        public void remove_MouseClick(_IC21TrackerDisplayEvents_MouseClickEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_MouseClickDelegate != null) 
                                    && eventSinkHelper.m_MouseClickDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // Example: a single MouseClick helper alone in the list gives
                            // eventCount 1, so execution falls through to the release below.
                            if ((eventCount > 1)) {
                                break;
                            }
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Registers a RedrawOverlay handler through a helper of its own. Like every add_, it may
        /// trigger Init first.
        /// </summary>
        public void add_RedrawOverlay(_IC21TrackerDisplayEvents_RedrawOverlayEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                // The delegate is stored exactly as passed, and nothing here checks it for null.
                eventSinkHelper.m_RedrawOverlayDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Holds the same lock as the add_ methods, so the list cannot change between reading its
        /// count and removing from it.
        /// </summary>
        public void remove_RedrawOverlay(_IC21TrackerDisplayEvents_RedrawOverlayEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_RedrawOverlayDelegate != null) 
                                    && eventSinkHelper.m_RedrawOverlayDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            if ((eventCount > 1)) {
                                break;
                            }
                            // ReleaseComObject decrements the reference count of the wrapper. The
                            // field is cleared right after, so this provider never calls the
                            // released wrapper again.
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Double-click handlers are registered the same way as single-click ones but in their own
        /// helper field, so each must be removed with its matching remove_ method.
        /// </summary>
        public void add_MouseDblClick(_IC21TrackerDisplayEvents_MouseDblClickEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                // Setting m_MouseDblClickDelegate alone marks this helper as belonging to
                // MouseDblClick in the shared list.
                eventSinkHelper.m_MouseDblClickDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Stops at the first helper whose MouseDblClick delegate matches; later duplicates stay
        /// advised until further calls.
        /// </summary>
        public void remove_MouseDblClick(_IC21TrackerDisplayEvents_MouseDblClickEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_MouseDblClickDelegate != null) 
                                    && eventSinkHelper.m_MouseDblClickDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // Example: with a MouseDblClick helper and a MouseClick helper listed,
                            // eventCount is 2, so removing the double-click one keeps the
                            // connection point for the other.
                            if ((eventCount > 1)) {
                                break;
                            }
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes a ReplayError handler with its own Advise registration and cookie.
        /// </summary>
        public void add_ReplayError(_IC21TrackerDisplayEvents_ReplayErrorEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                // Needed even after earlier subscriptions: if every handler was removed in
                // between, m_ConnectionPoint is null again.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                eventSinkHelper.m_ReplayErrorDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Searches all helpers for a matching ReplayError delegate and unadvises only that one
        /// registration.
        /// </summary>
        public void remove_ReplayError(_IC21TrackerDisplayEvents_ReplayErrorEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_ReplayErrorDelegate != null) 
                                    && eventSinkHelper.m_ReplayErrorDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            if ((eventCount > 1)) {
                                break;
                            }
                            // Reached only when ReplayError held the sole remaining subscription.
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Same pattern again: first subscription or not, one new helper and one new cookie per
        /// call.
        /// </summary>
        public void add_Complete(_IC21TrackerDisplayEvents_CompleteEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                // Only m_CompleteDelegate is set; the other delegate fields of this helper stay
                // null.
                eventSinkHelper.m_CompleteDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// A Complete handler is found only by delegate equality, not by cookie, so callers pass
        /// the same delegate they added.
        /// </summary>
        public void remove_Complete(_IC21TrackerDisplayEvents_CompleteEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_CompleteDelegate != null) 
                                    && eventSinkHelper.m_CompleteDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // Any remaining helper, whatever its event, keeps the connection point
                            // open.
                            if ((eventCount > 1)) {
                                break;
                            }
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Adds a SeqDelete handler; the shared list grows by exactly one entry when Advise
        /// succeeds.
        /// </summary>
        public void add_SeqDelete(_IC21TrackerDisplayEvents_SeqDeleteEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                // The helper is tied to SeqDelete by this field alone; no event name or identifier
                // is stored beside it.
                eventSinkHelper.m_SeqDeleteDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Leaves the list untouched when no helper holds an equal SeqDelete delegate.
        /// </summary>
        public void remove_SeqDelete(_IC21TrackerDisplayEvents_SeqDeleteEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_SeqDeleteDelegate != null) 
                                    && eventSinkHelper.m_SeqDeleteDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            if ((eventCount > 1)) {
                                break;
                            }
                            // After this release, m_ConnectionPoint and the list go back to null,
                            // and a later add_SeqDelete calls Init again.
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes a MouseMovement handler. Each subscription takes the instance lock, so
        /// frequent subscribe and unsubscribe calls from several threads run one at a time.
        /// </summary>
        public void add_MouseMovement(_IC21TrackerDisplayEvents_MouseMovementEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                // The delegate assigned here is the one remove_MouseMovement compares with Equals.
                eventSinkHelper.m_MouseMovementDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Undoes one add_MouseMovement call, the earliest one whose delegate is equal.
        /// </summary>
        public void remove_MouseMovement(_IC21TrackerDisplayEvents_MouseMovementEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_MouseMovementDelegate != null) 
                                    && eventSinkHelper.m_MouseMovementDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // Example: two MouseMovement helpers for the same handler give
                            // eventCount 2; the first removal breaks here, and a second call finds
                            // eventCount 1 and releases the connection point.
                            if ((eventCount > 1)) {
                                break;
                            }
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Registers a Keyboard handler on the shared connection point with its own cookie.
        /// </summary>
        public void add_Keyboard(_IC21TrackerDisplayEvents_KeyboardEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                // The cookie is already stored when the delegate is assigned, so the helper is
                // complete before it joins the list.
                eventSinkHelper.m_KeyboardDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Finds the first helper whose Keyboard delegate equals the argument; null or unknown
        /// handlers change nothing.
        /// </summary>
        public void remove_Keyboard(_IC21TrackerDisplayEvents_KeyboardEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_KeyboardDelegate != null) 
                                    && eventSinkHelper.m_KeyboardDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // The pre-removal count decides the outcome: above 1 keeps the shared
                            // state, exactly 1 releases it.
                            if ((eventCount > 1)) {
                                break;
                            }
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Right-click handlers get their own helper field, separate from left-click MouseClick
        /// handlers.
        /// </summary>
        public void add_MouseRClick(_IC21TrackerDisplayEvents_MouseRClickEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                // After this, only remove_MouseRClick can match the helper.
                eventSinkHelper.m_MouseRClickDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Compares only the right-click delegate, so a MouseClick handler passed here is not
        /// found.
        /// </summary>
        public void remove_MouseRClick(_IC21TrackerDisplayEvents_MouseRClickEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_MouseRClickDelegate != null) 
                                    && eventSinkHelper.m_MouseRClickDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // Other subscriptions of any event remain advised when this breaks.
                            if ((eventCount > 1)) {
                                break;
                            }
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Right double-click handlers likewise get a dedicated field and a separate Advise
        /// registration.
        /// </summary>
        public void add_MouseRDblClick(_IC21TrackerDisplayEvents_MouseRDblClickEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                eventSinkHelper.m_MouseRDblClickDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Removes one right double-click registration and, if it was the last of all, releases the
        /// connection point.
        /// </summary>
        public void remove_MouseRDblClick(_IC21TrackerDisplayEvents_MouseRDblClickEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_MouseRDblClickDelegate != null) 
                                    && eventSinkHelper.m_MouseRDblClickDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            if ((eventCount > 1)) {
                                break;
                            }
                            // At this point the list is empty, so dropping the connection point
                            // leaves no registration behind in this provider.
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes an AviProgress handler; several handlers mean several helpers, each advised
        /// on its own.
        /// </summary>
        public void add_AviProgress(_IC21TrackerDisplayEvents_AviProgressEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                // Stored on a new helper, never merged into an existing delegate chain.
                eventSinkHelper.m_AviProgressDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Looks through every helper, whatever its event, for an equal AviProgress delegate and
        /// removes one.
        /// </summary>
        public void remove_AviProgress(_IC21TrackerDisplayEvents_AviProgressEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_AviProgressDelegate != null) 
                                    && eventSinkHelper.m_AviProgressDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            if ((eventCount > 1)) {
                                break;
                            }
                            // Runs when the AviProgress helper was the only entry left in the
                            // list.
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Adds a MouseUp handler, running Init first when nothing is currently subscribed.
        /// </summary>
        public void add_MouseUp(_IC21TrackerDisplayEvents_MouseUpEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                // Only m_MouseUpDelegate is filled, so this helper is matched by remove_MouseUp
                // and by no other remove_ method.
                eventSinkHelper.m_MouseUpDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Takes out the earliest matching MouseUp helper and unadvises its cookie.
        /// </summary>
        public void remove_MouseUp(_IC21TrackerDisplayEvents_MouseUpEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_MouseUpDelegate != null) 
                                    && eventSinkHelper.m_MouseUpDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            // eventCount counts all helpers, not only MouseUp ones, so other
                            // events' subscriptions also prevent the release.
                            if ((eventCount > 1)) {
                                break;
                            }
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Right-button release handlers use their own field and helper, separate from MouseUp.
        /// </summary>
        public void add_MouseRUp(_IC21TrackerDisplayEvents_MouseRUpEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                // The right-button field is distinct from m_MouseUpDelegate, so the two events
                // never match each other's handlers.
                eventSinkHelper.m_MouseRUpDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Removes one MouseRUp registration under the instance lock.
        /// </summary>
        public void remove_MouseRUp(_IC21TrackerDisplayEvents_MouseRUpEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_MouseRUpDelegate != null) 
                                    && eventSinkHelper.m_MouseRUpDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            if ((eventCount > 1)) {
                                break;
                            }
                            // Reached only if this MouseRUp helper was the single subscription of
                            // any kind.
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes a MemoryPressure handler through a fresh helper and Advise call.
        /// </summary>
        public void add_MemoryPressure(_IC21TrackerDisplayEvents_MemoryPressureEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                // Kept for remove_MemoryPressure to compare against.
                eventSinkHelper.m_MemoryPressureDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Does nothing when no subscriptions exist, because the list is then null.
        /// </summary>
        public void remove_MemoryPressure(_IC21TrackerDisplayEvents_MemoryPressureEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_MemoryPressureDelegate != null) 
                                    && eventSinkHelper.m_MemoryPressureDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            if ((eventCount > 1)) {
                                break;
                            }
                            // The connection point is released only after its last helper has been
                            // unadvised.
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Adds a NoRecords handler; like every add_, it appends exactly one helper when Advise
        /// succeeds.
        /// </summary>
        public void add_NoRecords(_IC21TrackerDisplayEvents_NoRecordsEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = new _IC21TrackerDisplayEvents_SinkHelper();
                int tempCookie;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out tempCookie);
                eventSinkHelper.m_dwCookie = tempCookie;
                // This field marks the helper as a NoRecords subscription within the shared list.
                eventSinkHelper.m_NoRecordsDelegate = eventSink;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Removes the earliest helper whose NoRecords delegate is equal and unadvises its cookie.
        /// </summary>
        public void remove_NoRecords(_IC21TrackerDisplayEvents_NoRecordsEventHandler eventSink) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if ((((eventSinkHelper.m_NoRecordsDelegate != null) 
                                    && eventSinkHelper.m_NoRecordsDelegate.Equals(eventSink)) 
                                    == true)) {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                            if ((eventCount > 1)) {
                                break;
                            }
                            // Leaves the provider in its starting state, the same as right after
                            // construction, so any later add_ looks the connection point up
                            // afresh.
                            global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Unadvises every remaining helper, releases m_ConnectionPoint and clears the list, then
        /// suppresses finalization. A later add_ would run Init again.
        /// </summary>
        public void Dispose() {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint != null)) {
                    int eventCount = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    for (; (index < eventCount); index = (index + 1)) {
                        _IC21TrackerDisplayEvents_SinkHelper eventSinkHelper = ((_IC21TrackerDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    }
                    global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                    this.m_aEventSinkHelpers = null;
                }
            }
            catch (global::System.Exception) {
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
            global::System.GC.SuppressFinalize(this);
        }
    }
}
