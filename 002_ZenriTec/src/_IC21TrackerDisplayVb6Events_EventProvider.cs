/*
 * Connects .NET delegates to the event connection point of a native component, giving each
 * subscription its own sink helper that is advised separately on that connection point. The first
 * add for any event calls Init, which finds the connection point through the container given to
 * the constructor and creates the helper list. Each add creates a helper, advises it, stores the
 * returned cookie and the delegate, and appends it to the list. Each remove finds the first helper
 * holding an equal delegate, unadvises it by cookie and, once the list is empty, releases the
 * connection point so the next add connects again. Every add and remove runs under a lock on the
 * provider instance.
 */
namespace ZenriTec
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    [ComVisible(false)]
    internal sealed partial class _IC21TrackerDisplayVb6Events_EventProvider : _IC21TrackerDisplayVb6Events_Event, IDisposable
    {
        /// <summary>
        /// One sink helper per active subscription, of any event kind, in the order they were
        /// added. It is null before the first Init and again after the last helper is removed, so
        /// it is always null or non-empty when no call is in progress.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means no connection is open: add methods test this field to decide whether Init
        /// must run, and remove methods set it back to null together with the helper list.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Set once by the constructor and never released here; Init asks it for the connection
        /// point again after each full disconnect.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// The cast fails with InvalidCastException when the object does not implement
        /// IConnectionPointContainer. No native call happens here; the connection point is only
        /// looked up on the first subscription.
        /// </summary>
        public _IC21TrackerDisplayVb6Events_EventProvider(object oConnectionPointContainer)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer) oConnectionPointContainer;
        }

        /// <summary>
        /// Subscribes a handler by advising a new sink helper that carries only this delegate.
        /// Adding the same delegate twice advises two helpers, and each needs its own remove.
        /// </summary>
        public void add_AviProgress32(_IC21TrackerDisplayVb6Events_AviProgress32EventHandler value)
        {
            // Every add and remove locks the same instance, so Init, the list and the connection
            // point field are never changed by two threads at once.
            Monitor.Enter(this);
            try
            {
                int cookie;
                // Lazy connection: only the first subscription, or the first after everything was
                // removed, pays for the lookup in Init.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                // The helper is built before Advise so the native side receives the object that
                // will later be identified by its cookie.
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                // If Advise throws, the exception leaves the method after the lock is released and
                // the helper never reaches the list.
                this.m_ConnectionPoint.Advise(item, out cookie);
                // The cookie is the only key Unadvise accepts, so the matching remove reads it
                // back from this field.
                item.m_dwCookie = cookie;
                item.m_AviProgress32Delegate = value;
                // The helper joins the list only after Advise succeeded, so every listed helper
                // has a valid cookie.
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same sequence as the other add methods: lock, connect on demand, advise a fresh helper,
        /// remember cookie and delegate, append. Only the delegate field that is filled differs.
        /// </summary>
        public void add_Complete(_IC21TrackerDisplayVb6Events_CompleteEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    // Init also replaces the helper list; it runs only while the connection point
                    // is null, which is exactly when the list is null too.
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                // Only this delegate field is set; the other delegate fields of the helper remain
                // null, which is what lets each remove method skip helpers of other event kinds.
                item.m_CompleteDelegate = value;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a keyboard handler; the helper appended here sits behind any helpers added
        /// earlier, which decides the order in which removes scan them.
        /// </summary>
        public void add_Keyboard(_IC21TrackerDisplayVb6Events_KeyboardEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                // Each subscription is a separate advise on the same connection point, so the
                // native source holds one sink per handler rather than one shared sink.
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_KeyboardDelegate = value;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a lost-frame handler through the common path; a null value is stored as it
        /// is, and no remove can find it later because removes skip null delegate fields.
        /// </summary>
        public void add_LostFrame(_IC21TrackerDisplayVb6Events_LostFrameEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                // The out parameter is written by the native side; its value is meaningful only to
                // that connection point.
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_LostFrameDelegate = value;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a mouse-click handler; with two handlers already added the list grows from 2
        /// to 3 entries and the connection point is not looked up again.
        /// </summary>
        public void add_MouseClick(_IC21TrackerDisplayVb6Events_MouseClickEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                // Advise is called while the lock is held, so a concurrent remove cannot release
                // the connection point between Init and this call.
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_MouseClickDelegate = value;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a mouse double-click handler on the shared connection point, following the
        /// same lazy-connect sequence.
        /// </summary>
        public void add_MouseDblClick(_IC21TrackerDisplayVb6Events_MouseDblClickEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                // An exception here also skips the delegate assignment, so no half-filled helper
                // remains reachable from the list.
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_MouseDblClickDelegate = value;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a mouse-movement handler; each call adds one helper, so a handler attached n
        /// times needs n removes to be fully detached.
        /// </summary>
        public void add_MouseMovement(_IC21TrackerDisplayVb6Events_MouseMovementEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                // Cookie and delegate are stored after Advise returns because the cookie does not
                // exist before that call.
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_MouseMovementDelegate = value;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a right-click handler through the same sequence; nothing distinguishes its
        /// helper from other kinds except the delegate field it sets.
        /// </summary>
        public void add_MouseRClick(_IC21TrackerDisplayVb6Events_MouseRClickEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                // Advise uses whatever connection point Init found; if Init threw, this line is
                // never reached because the exception leaves the try block first.
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_MouseRClickDelegate = value;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a right double-click handler with its own advised helper.
        /// </summary>
        public void add_MouseRDblClick(_IC21TrackerDisplayVb6Events_MouseRDblClickEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                // A fresh helper per call means helpers are never shared between event kinds or
                // between repeated subscriptions.
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_MouseRDblClickDelegate = value;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a right-button-up handler through the shared add sequence.
        /// </summary>
        public void add_MouseRUp(_IC21TrackerDisplayVb6Events_MouseRUpEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                // The delegate is stored on the helper, not on the provider, so the provider keeps
                // no per-event delegate chain of its own.
                item.m_MouseRUpDelegate = value;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a mouse-up handler through the shared add sequence.
        /// </summary>
        public void add_MouseUp(_IC21TrackerDisplayVb6Events_MouseUpEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_MouseUpDelegate = value;
                // Appending keeps helpers in subscription order; a remove therefore detaches the
                // earliest matching subscription first.
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a network status handler through the shared add sequence.
        /// </summary>
        public void add_NetworkStatusChange(_IC21TrackerDisplayVb6Events_NetworkStatusChangeEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_NetworkStatusChangeDelegate = value;
                // After this line the list count equals the number of successful adds minus
                // successful removes since the last full disconnect.
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a new-image handler through the shared add sequence.
        /// </summary>
        public void add_NewImage32(_IC21TrackerDisplayVb6Events_NewImage32EventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                // For a first subscriber the order is: Init finds the connection point and creates
                // an empty list, Advise returns a cookie, and the list count becomes 1.
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                item.m_NewImage32Delegate = value;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a replay-error handler through the shared add sequence.
        /// </summary>
        public void add_ReplayError(_IC21TrackerDisplayVb6Events_ReplayErrorEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                // Like every add, the delegate passed in is kept as given; equality with it is
                // what the matching remove relies on.
                item.m_ReplayErrorDelegate = value;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes a video status handler, the last of the add methods; all fifteen share one
        /// lock, one list and one connection point.
        /// </summary>
        public void add_VideoStatusChange(_IC21TrackerDisplayVb6Events_VideoStatusChangeEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                int cookie;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IC21TrackerDisplayVb6Events_SinkHelper item = new _IC21TrackerDisplayVb6Events_SinkHelper();
                this.m_ConnectionPoint.Advise(item, out cookie);
                item.m_dwCookie = cookie;
                // Storing the handler after the cookie keeps the same field order as the other add
                // methods.
                item.m_VideoStatusChangeDelegate = value;
                this.m_aEventSinkHelpers.Add(item);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Disposal runs the class's finalization logic at once and then keeps the garbage
        /// collector from running it a second time.
        /// </summary>
        public void Dispose()
        {
            // The finalization (ReleaseSinks) runs directly here, so any work it does happens on the disposing
            // thread instead of the finalizer thread.
            this.ReleaseSinks();
            // Without this call the finalizer would still be queued for this object and the same
            // logic would run again during collection.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called only from the add methods, under the lock, and only while m_ConnectionPoint is
        /// null. It looks up the connection point for one fixed interface id and starts an empty
        /// helper list.
        /// </summary>
        private void Init()
        {
            IConnectionPoint pCP = null;
            // The interface id is built from a fixed 16-byte array; the bytes must match the event
            // interface the native component exposes, or FindConnectionPoint will not find it.
            Guid riid = new Guid(new byte[] { 
                0x16, 0xee, 0xbc, 0x49, 0x4c, 0xbd, 0x1d, 0x42, 0xb7, 14, 0xc6, 0xd9, 0x77, 0x8a, 0x44, 0x66
             });
            // A failure HRESULT from the container surfaces as an exception through interop,
            // leaving m_ConnectionPoint null so a later add simply retries the lookup.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref riid, out pCP);
            // The out value is already typed IConnectionPoint; the cast only restates that type
            // before it is stored.
            this.m_ConnectionPoint = pCP;
            // Created after the lookup succeeds, so a failed lookup leaves the list null and both
            // fields stay consistent.
            this.m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Unsubscribes the first helper whose progress delegate equals value, comparing by
        /// delegate equality (same method and target). A value that was never added, or a call
        /// before any add, leaves everything unchanged.
        /// </summary>
        public void remove_AviProgress32(_IC21TrackerDisplayVb6Events_AviProgress32EventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                // The null test covers the state before the first add and after a full disconnect;
                // the count test skips an empty list.
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    // Computed once: the scan stops right after a removal, so the shrinking list
                    // never invalidates this bound. With three helpers lastIndex is 2 and indices
                    // 0, 1 and 2 are checked.
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        // Helpers of other event kinds have a null field here and are skipped, so
                        // only subscriptions of this event can match.
                        if ((helper.m_AviProgress32Delegate != null) && helper.m_AviProgress32Delegate.Equals(value))
                        {
                            // The helper leaves the list before Unadvise; if Unadvise throws, it
                            // is already gone from the list.
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            // The stored cookie tells the connection point which advised sink to
                            // drop.
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Example: with one helper, count drops from 1 to 0 here and the
                            // connection point is released; with three, count is 2 and the
                            // connection stays open.
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                // Releasing the runtime wrapper drops this side's reference to the
                                // native connection point once no subscriber remains.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // Both fields are cleared together so the next add sees a null
                                // connection point and runs Init again.
                                this.m_aEventSinkHelpers = null;
                            }
                            // Only one helper is removed per call, matching the one helper each
                            // add creates.
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one completion handler by the same scan: first equal delegate in list order
        /// wins, and no match means no change.
        /// </summary>
        public void remove_Complete(_IC21TrackerDisplayVb6Events_CompleteEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        // The ArrayList stores objects, so each entry is cast back to the helper
                        // type before its fields are read.
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_CompleteDelegate != null) && helper.m_CompleteDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Emptying the list by removing completion handlers also disconnects
                            // every other event kind, since all share one connection point.
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one keyboard handler; when the same delegate was added twice, the earlier
        /// helper goes first and the later one stays advised.
        /// </summary>
        public void remove_Keyboard(_IC21TrackerDisplayVb6Events_KeyboardEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        // Checking for null before Equals keeps helpers of other kinds from being
                        // compared against value.
                        if ((helper.m_KeyboardDelegate != null) && helper.m_KeyboardDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one lost-frame handler through the shared scan and release rule.
        /// </summary>
        public void remove_LostFrame(_IC21TrackerDisplayVb6Events_LostFrameEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_LostFrameDelegate != null) && helper.m_LostFrameDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            // Unadvise runs while the lock is held, so no add can reuse the
                            // connection point between this call and its possible release below.
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one mouse-click handler; a handler subscribed under a different event kind
        /// is never matched here.
        /// </summary>
        public void remove_MouseClick(_IC21TrackerDisplayVb6Events_MouseClickEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_MouseClickDelegate != null) && helper.m_MouseClickDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            // The cookie is read from the helper removed just above, so each
                            // cookie is unadvised at most once by these methods.
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one mouse double-click handler with the same first-match rule.
        /// </summary>
        public void remove_MouseDblClick(_IC21TrackerDisplayVb6Events_MouseDblClickEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_MouseDblClickDelegate != null) && helper.m_MouseDblClickDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                // Release happens only on the transition to an empty list, never
                                // while any helper is still advised.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one mouse-movement handler; a scan that reaches lastIndex without a match
        /// breaks out and leaves all state untouched.
        /// </summary>
        public void remove_MouseMovement(_IC21TrackerDisplayVb6Events_MouseMovementEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_MouseMovementDelegate != null) && helper.m_MouseMovementDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                // After this release, m_ConnectionPoint must not be used again
                                // until Init has found a new one.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one right-click handler with the shared scan.
        /// </summary>
        public void remove_MouseRClick(_IC21TrackerDisplayVb6Events_MouseRClickEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_MouseRClickDelegate != null) && helper.m_MouseRClickDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            // An exception from Unadvise leaves the method through finally with
                            // the lock released and the remaining helpers unchanged.
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one right double-click handler with the shared scan.
        /// </summary>
        public void remove_MouseRDblClick(_IC21TrackerDisplayVb6Events_MouseRDblClickEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_MouseRDblClickDelegate != null) && helper.m_MouseRDblClickDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                // The release is tied to the last helper of any kind, not to the
                                // last helper of this event.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one right-button-up handler with the shared scan.
        /// </summary>
        public void remove_MouseRUp(_IC21TrackerDisplayVb6Events_MouseRUpEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_MouseRUpDelegate != null) && helper.m_MouseRUpDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Example: a right-up and a mouse-up handler are attached; removing
                            // the right-up leaves count 1, so the connection remains for the
                            // mouse-up.
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one mouse-up handler with the shared scan.
        /// </summary>
        public void remove_MouseUp(_IC21TrackerDisplayVb6Events_MouseUpEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_MouseUpDelegate != null) && helper.m_MouseUpDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // Clearing the list here makes later removes return at the null
                                // test until an add connects again.
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one network status handler with the shared scan.
        /// </summary>
        public void remove_NetworkStatusChange(_IC21TrackerDisplayVb6Events_NetworkStatusChangeEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_NetworkStatusChangeDelegate != null) && helper.m_NetworkStatusChangeDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            // Unadvise always uses the cookie returned when this helper was
                            // advised, not a cookie belonging to another helper.
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one new-image handler with the shared scan.
        /// </summary>
        public void remove_NewImage32(_IC21TrackerDisplayVb6Events_NewImage32EventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_NewImage32Delegate != null) && helper.m_NewImage32Delegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                // Both the release and the field resets stay under the lock, so no
                                // add can see a released but non-null connection point.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one replay-error handler with the shared scan.
        /// </summary>
        public void remove_ReplayError(_IC21TrackerDisplayVb6Events_ReplayErrorEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        if ((helper.m_ReplayErrorDelegate != null) && helper.m_ReplayErrorDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                // After the last removal the provider holds only the container
                                // reference kept from the constructor.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes one video status handler, completing the set of removes that mirror the
        /// fifteen add methods.
        /// </summary>
        public void remove_VideoStatusChange(_IC21TrackerDisplayVb6Events_VideoStatusChangeEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers != null) && (this.m_aEventSinkHelpers.Count > 0))
                {
                    int lastIndex = this.m_aEventSinkHelpers.Count - 1;
                    int index = 0;
                    while (true)
                    {
                        if (index > lastIndex)
                        {
                            break;
                        }
                        _IC21TrackerDisplayVb6Events_SinkHelper helper = (_IC21TrackerDisplayVb6Events_SinkHelper) this.m_aEventSinkHelpers[index];
                        // The match uses Equals, so an equal delegate created separately from the
                        // one that was added still detaches that subscription.
                        if ((helper.m_VideoStatusChangeDelegate != null) && helper.m_VideoStatusChangeDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            // Breaking here keeps any later helper with an equal delegate advised
                            // until a further remove.
                            break;
                        }
                        index++;
                    }
                }
            }
            finally
            {
                // The lock is always released, including when Unadvise or the release call throws.
                Monitor.Exit(this);
            }
        }
    }
}
