/*
 * Receives callbacks through the _IC21TrackerDisplayVb6Events interface and forwards each one to
 * the matching public delegate field. Each method reads only its own field and calls it once with
 * the same arguments, or does nothing when that field is null. Code outside this class assigns the
 * fields after creating the instance, so only events with a handler assigned reach anyone. The
 * instance keeps no other state besides an integer cookie field.
 */
namespace ZenriTec { 
/// <summary>
/// ClassInterfaceType.None exposes only the implemented event interface to COM, with no class
/// interface of its own, and FHidden hides the type from type-library browsers.
/// </summary>
[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
[System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
public sealed class _IC21TrackerDisplayVb6Events_SinkHelper : ZenriTec._IC21TrackerDisplayVb6Events
{
    /// <summary>
    /// Each delegate field holds at most one handler for its event, and null means that event is
    /// silently dropped.
    /// </summary>
    public _IC21TrackerDisplayVb6Events_LostFrameEventHandler m_LostFrameDelegate;

    public _IC21TrackerDisplayVb6Events_NetworkStatusChangeEventHandler m_NetworkStatusChangeDelegate;

    public _IC21TrackerDisplayVb6Events_NewImage32EventHandler m_NewImage32Delegate;

    public _IC21TrackerDisplayVb6Events_VideoStatusChangeEventHandler m_VideoStatusChangeDelegate;

    public _IC21TrackerDisplayVb6Events_MouseClickEventHandler m_MouseClickDelegate;

    public _IC21TrackerDisplayVb6Events_MouseDblClickEventHandler m_MouseDblClickDelegate;

    public _IC21TrackerDisplayVb6Events_ReplayErrorEventHandler m_ReplayErrorDelegate;

    public _IC21TrackerDisplayVb6Events_CompleteEventHandler m_CompleteDelegate;

    public _IC21TrackerDisplayVb6Events_MouseMovementEventHandler m_MouseMovementDelegate;

    public _IC21TrackerDisplayVb6Events_KeyboardEventHandler m_KeyboardDelegate;

    public _IC21TrackerDisplayVb6Events_MouseRClickEventHandler m_MouseRClickDelegate;

    public _IC21TrackerDisplayVb6Events_MouseRDblClickEventHandler m_MouseRDblClickDelegate;

    public _IC21TrackerDisplayVb6Events_AviProgress32EventHandler m_AviProgress32Delegate;

    public _IC21TrackerDisplayVb6Events_MouseUpEventHandler m_MouseUpDelegate;

    public _IC21TrackerDisplayVb6Events_MouseRUpEventHandler m_MouseRUpDelegate;

    /// <summary>
    /// The constructor sets this to zero, and nothing in this class reads or changes it afterwards.
    /// </summary>
    public int m_dwCookie;

    public void LostFrame()
    {
        if (m_LostFrameDelegate != null)
            m_LostFrameDelegate();
    }

    /// <summary>
    /// The flag is forwarded unchanged, with no check on its value.
    /// </summary>
    public void NetworkStatusChange(bool a)
    {
        if (m_NetworkStatusChangeDelegate != null)
            m_NetworkStatusChangeDelegate(a);
    }

    public void NewImage32(double a)
    {
        if (m_NewImage32Delegate != null)
            m_NewImage32Delegate(a);
    }

    public void VideoStatusChange(bool a)
    {
        if (m_VideoStatusChangeDelegate != null)
            m_VideoStatusChangeDelegate(a);
    }

    /// <summary>
    /// The two unsigned values reach the handler in the same order, and the other mouse methods
    /// follow this same pattern.
    /// </summary>
    public void MouseClick(uint a, uint b)
    {
        if (m_MouseClickDelegate != null)
            m_MouseClickDelegate(a, b);
    }

    public void MouseDblClick(uint a, uint b)
    {
        if (m_MouseDblClickDelegate != null)
            m_MouseDblClickDelegate(a, b);
    }

    public void ReplayError(int a)
    {
        if (m_ReplayErrorDelegate != null)
            m_ReplayErrorDelegate(a);
    }

    public void Complete()
    {
        if (m_CompleteDelegate != null)
            m_CompleteDelegate();
    }

    public void MouseMovement(uint a, uint b)
    {
        if (m_MouseMovementDelegate != null)
            m_MouseMovementDelegate(a, b);
    }

    /// <summary>
    /// Unlike the mouse methods, this passes signed integers.
    /// </summary>
    public void Keyboard(int a, int b)
    {
        if (m_KeyboardDelegate != null)
            m_KeyboardDelegate(a, b);
    }

    public void MouseRClick(uint a, uint b)
    {
        if (m_MouseRClickDelegate != null)
            m_MouseRClickDelegate(a, b);
    }

    public void MouseRDblClick(uint a, uint b)
    {
        if (m_MouseRDblClickDelegate != null)
            m_MouseRDblClickDelegate(a, b);
    }

    /// <summary>
    /// The handler gets b by reference, so any value it writes returns to the caller; with no
    /// handler, b keeps its incoming value.
    /// </summary>
    public void AviProgress32(double a, ref bool b)
    {
        if (m_AviProgress32Delegate != null)
            m_AviProgress32Delegate(a, ref b);
    }

    public void MouseUp(uint a, uint b)
    {
        if (m_MouseUpDelegate != null)
            m_MouseUpDelegate(a, b);
    }

    public void MouseRUp(uint a, uint b)
    {
        if (m_MouseRUpDelegate != null)
            m_MouseRUpDelegate(a, b);
    }

    /// <summary>
    /// Being internal, the constructor can only be called from inside this assembly; it clears all
    /// fields, so no events reach anyone until handlers are assigned.
    /// </summary>
    internal _IC21TrackerDisplayVb6Events_SinkHelper()
    {
        m_dwCookie = 0;
        m_LostFrameDelegate = null;
        m_NetworkStatusChangeDelegate = null;
        m_NewImage32Delegate = null;
        m_VideoStatusChangeDelegate = null;
        m_MouseClickDelegate = null;
        m_MouseDblClickDelegate = null;
        m_ReplayErrorDelegate = null;
        m_CompleteDelegate = null;
        m_MouseMovementDelegate = null;
        m_KeyboardDelegate = null;
        m_MouseRClickDelegate = null;
        m_MouseRDblClickDelegate = null;
        m_AviProgress32Delegate = null;
        m_MouseUpDelegate = null;
        m_MouseRUpDelegate = null;
    }
}
}
