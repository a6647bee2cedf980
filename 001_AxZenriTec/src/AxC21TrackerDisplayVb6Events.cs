// The event-argument classes and handler delegates of AxC21TrackerDisplayVb6's events: each class carries the
// arguments of one callback of _IC21TrackerDisplayVb6Events (filled by AxC21TrackerDisplayVb6EventMulticaster).
namespace AxZenriTec
{
    /// <summary>
    /// Wraps the single flag of the NetworkStatusChange callback. Like every argument class below,
    /// it keeps its value in a public, non-readonly field set by the constructor, so any code
    /// holding the instance can read or overwrite it directly.
    /// </summary>
    public class _IC21TrackerDisplayVb6Events_NetworkStatusChangeEvent
    {
        public bool failure;
        public _IC21TrackerDisplayVb6Events_NetworkStatusChangeEvent(bool failure) { this.failure = failure; }
    }
    /// <summary>
    /// Handlers receive the raising object as an untyped sender plus the argument instance. Every
    /// delegate below keeps this two-parameter shape and differs only in its argument class.
    /// </summary>
    public delegate void _IC21TrackerDisplayVb6Events_NetworkStatusChangeEventHandler(object sender, _IC21TrackerDisplayVb6Events_NetworkStatusChangeEvent e);

    public class _IC21TrackerDisplayVb6Events_NewImage32Event
    {
        /// <summary>
        /// Held as a double, the same type as the time-code properties of IC21TrackerDisplayVb6
        /// such as CurrentTimeCode32 and GotoTimeCode32.
        /// </summary>
        public double timeCode;
        public _IC21TrackerDisplayVb6Events_NewImage32Event(double timeCode) { this.timeCode = timeCode; }
    }
    public delegate void _IC21TrackerDisplayVb6Events_NewImage32EventHandler(object sender, _IC21TrackerDisplayVb6Events_NewImage32Event e);

    public class _IC21TrackerDisplayVb6Events_VideoStatusChangeEvent
    {
        /// <summary>
        /// Shares its name and bool type with the videoLost property (DispId 7) of
        /// IC21TrackerDisplayVb6.
        /// </summary>
        public bool videoLost;
        public _IC21TrackerDisplayVb6Events_VideoStatusChangeEvent(bool videoLost) { this.videoLost = videoLost; }
    }
    public delegate void _IC21TrackerDisplayVb6Events_VideoStatusChangeEventHandler(object sender, _IC21TrackerDisplayVb6Events_VideoStatusChangeEvent e);

    public class _IC21TrackerDisplayVb6Events_MouseClickEvent
    {
        /// <summary>
        /// keys and coordinates are stored exactly as received. No class here splits coordinates
        /// into parts, so any unpacking is left to the handler. The same uint pair recurs in each
        /// mouse-button and mouse-movement class below.
        /// </summary>
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayVb6Events_MouseClickEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayVb6Events_MouseClickEventHandler(object sender, _IC21TrackerDisplayVb6Events_MouseClickEvent e);

    public class _IC21TrackerDisplayVb6Events_MouseDblClickEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayVb6Events_MouseDblClickEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayVb6Events_MouseDblClickEventHandler(object sender, _IC21TrackerDisplayVb6Events_MouseDblClickEvent e);

    public class _IC21TrackerDisplayVb6Events_ReplayErrorEvent
    {
        /// <summary>
        /// A signed int passed through without checks, so negative values reach handlers as they
        /// are.
        /// </summary>
        public int status;
        public _IC21TrackerDisplayVb6Events_ReplayErrorEvent(int status) { this.status = status; }
    }
    public delegate void _IC21TrackerDisplayVb6Events_ReplayErrorEventHandler(object sender, _IC21TrackerDisplayVb6Events_ReplayErrorEvent e);

    public class _IC21TrackerDisplayVb6Events_MouseMovementEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayVb6Events_MouseMovementEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayVb6Events_MouseMovementEventHandler(object sender, _IC21TrackerDisplayVb6Events_MouseMovementEvent e);

    public class _IC21TrackerDisplayVb6Events_KeyboardEvent
    {
        /// <summary>
        /// Both values are stored as given; the constructor's parameter order (c, then ctx) fixes
        /// which argument lands in which field.
        /// </summary>
        public int c;
        public int ctx;
        public _IC21TrackerDisplayVb6Events_KeyboardEvent(int c, int ctx) { this.c = c; this.ctx = ctx; }
    }
    public delegate void _IC21TrackerDisplayVb6Events_KeyboardEventHandler(object sender, _IC21TrackerDisplayVb6Events_KeyboardEvent e);

    public class _IC21TrackerDisplayVb6Events_MouseRClickEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayVb6Events_MouseRClickEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayVb6Events_MouseRClickEventHandler(object sender, _IC21TrackerDisplayVb6Events_MouseRClickEvent e);

    public class _IC21TrackerDisplayVb6Events_MouseRDblClickEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayVb6Events_MouseRDblClickEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayVb6Events_MouseRDblClickEventHandler(object sender, _IC21TrackerDisplayVb6Events_MouseRDblClickEvent e);

    public class _IC21TrackerDisplayVb6Events_AviProgress32Event
    {
        public double time;
        /// <summary>
        /// bCancel's starting value comes from the constructor argument rather than a default.
        /// Being a plain public field, it can be assigned by a handler, and only code that reads
        /// the field after the handlers run would see that change.
        /// </summary>
        public bool bCancel;
        public _IC21TrackerDisplayVb6Events_AviProgress32Event(double time, bool bCancel) { this.time = time; this.bCancel = bCancel; }
    }
    public delegate void _IC21TrackerDisplayVb6Events_AviProgress32EventHandler(object sender, _IC21TrackerDisplayVb6Events_AviProgress32Event e);

    public class _IC21TrackerDisplayVb6Events_MouseUpEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayVb6Events_MouseUpEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayVb6Events_MouseUpEventHandler(object sender, _IC21TrackerDisplayVb6Events_MouseUpEvent e);

    /// <summary>
    /// Same layout as MouseUpEvent but a separate type, so a MouseUp handler cannot be attached
    /// where a MouseRUp handler is expected.
    /// </summary>
    public class _IC21TrackerDisplayVb6Events_MouseRUpEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayVb6Events_MouseRUpEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayVb6Events_MouseRUpEventHandler(object sender, _IC21TrackerDisplayVb6Events_MouseRUpEvent e);
}
