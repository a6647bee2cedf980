/*
 * Relays each notification of the _IC21TrackerDisplayEvents interface to a matching public
 * delegate field. Each method checks its field and, when a delegate is present, calls it with the
 * same arguments, so a caller sets up handling just by assigning fields on an instance. A method
 * whose field is still null returns without doing anything, so an event that arrives before
 * assignment is dropped. The constructor clears every field, so all nineteen methods start out
 * inert.
 */
using ZenriTec;
using System.Runtime.InteropServices;
namespace ZenriTec
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach the object only through the interfaces it
    /// implements, and FHidden marks the type as hidden in the type library.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IC21TrackerDisplayEvents_SinkHelper : _IC21TrackerDisplayEvents
    {
    /// <summary>
    /// There is one field per event, and assigning a field replaces its handler; a delegate
    /// combined from several handlers runs each of them in order.
    /// </summary>
    public _IC21TrackerDisplayEvents_LostFrameEventHandler m_LostFrameDelegate;
    public _IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler m_NetworkStatusChangeDelegate;
    public _IC21TrackerDisplayEvents_NewImageEventHandler m_NewImageDelegate;
    public _IC21TrackerDisplayEvents_VideoStatusChangeEventHandler m_VideoStatusChangeDelegate;
    public _IC21TrackerDisplayEvents_MouseClickEventHandler m_MouseClickDelegate;
    public _IC21TrackerDisplayEvents_RedrawOverlayEventHandler m_RedrawOverlayDelegate;
    public _IC21TrackerDisplayEvents_MouseDblClickEventHandler m_MouseDblClickDelegate;
    public _IC21TrackerDisplayEvents_ReplayErrorEventHandler m_ReplayErrorDelegate;
    public _IC21TrackerDisplayEvents_CompleteEventHandler m_CompleteDelegate;
    public _IC21TrackerDisplayEvents_SeqDeleteEventHandler m_SeqDeleteDelegate;
    public _IC21TrackerDisplayEvents_MouseMovementEventHandler m_MouseMovementDelegate;
    public _IC21TrackerDisplayEvents_KeyboardEventHandler m_KeyboardDelegate;
    public _IC21TrackerDisplayEvents_MouseRClickEventHandler m_MouseRClickDelegate;
    public _IC21TrackerDisplayEvents_MouseRDblClickEventHandler m_MouseRDblClickDelegate;
    public _IC21TrackerDisplayEvents_AviProgressEventHandler m_AviProgressDelegate;
    public _IC21TrackerDisplayEvents_MouseUpEventHandler m_MouseUpDelegate;
    public _IC21TrackerDisplayEvents_MouseRUpEventHandler m_MouseRUpDelegate;
    public _IC21TrackerDisplayEvents_MemoryPressureEventHandler m_MemoryPressureDelegate;
    public _IC21TrackerDisplayEvents_NoRecordsEventHandler m_NoRecordsDelegate;
    /// <summary>
    /// This holds a plain integer beside the delegates and is zero after construction.
    /// </summary>
    public int m_dwCookie;
    public void LostFrame()
    {
      // The null test stops an event with no handler from throwing NullReferenceException, but an
      // exception thrown by the handler itself still reaches the caller of LostFrame.
      if (m_LostFrameDelegate != null)
        m_LostFrameDelegate();
    }

    public void NetworkStatusChange(bool a)
    {
      if (m_NetworkStatusChangeDelegate != null)
        m_NetworkStatusChangeDelegate(a);
    }

    public void NewImage(long a)
    {
      if (m_NewImageDelegate != null)
        m_NewImageDelegate(a);
    }

    public void VideoStatusChange(bool a)
    {
      if (m_VideoStatusChangeDelegate != null)
        m_VideoStatusChangeDelegate(a);
    }

    public void MouseClick(uint a, uint b)
    {
      if (m_MouseClickDelegate != null)
        m_MouseClickDelegate(a, b);
    }

    public void RedrawOverlay()
    {
      if (m_RedrawOverlayDelegate != null)
        m_RedrawOverlayDelegate();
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

    /// <summary>
    /// Because the structure passes by ref, any fields the handler changes are written back to the
    /// caller's copy once the handler returns.
    /// </summary>
    public void SeqDelete(ref C21SEQUENCEINFO a)
    {
      if (m_SeqDeleteDelegate != null)
        m_SeqDeleteDelegate(ref a);
    }

    public void MouseMovement(uint a, uint b)
    {
      if (m_MouseMovementDelegate != null)
        m_MouseMovementDelegate(a, b);
    }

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
    /// The flag b passes by ref, so if the handler sets it, the caller sees the new value after
    /// return. With no handler, b keeps whatever the caller passed in.
    /// </summary>
    public void AviProgress(long a, ref bool b)
    {
      if (m_AviProgressDelegate != null)
        m_AviProgressDelegate(a, ref b);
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

    public void MemoryPressure(long a)
    {
      if (m_MemoryPressureDelegate != null)
        m_MemoryPressureDelegate(a);
    }

    public void NoRecords(bool a)
    {
      if (m_NoRecordsDelegate != null)
        m_NoRecordsDelegate(a);
    }

    /// <summary>
    /// Being internal, this constructor can only be called by code in the same assembly. The
    /// explicit nulls and zero match the default field values.
    /// </summary>
    internal _IC21TrackerDisplayEvents_SinkHelper()
    {
      m_dwCookie = 0;
      m_LostFrameDelegate = null;
      m_NetworkStatusChangeDelegate = null;
      m_NewImageDelegate = null;
      m_VideoStatusChangeDelegate = null;
      m_MouseClickDelegate = null;
      m_RedrawOverlayDelegate = null;
      m_MouseDblClickDelegate = null;
      m_ReplayErrorDelegate = null;
      m_CompleteDelegate = null;
      m_SeqDeleteDelegate = null;
      m_MouseMovementDelegate = null;
      m_KeyboardDelegate = null;
      m_MouseRClickDelegate = null;
      m_MouseRDblClickDelegate = null;
      m_AviProgressDelegate = null;
      m_MouseUpDelegate = null;
      m_MouseRUpDelegate = null;
      m_MemoryPressureDelegate = null;
      m_NoRecordsDelegate = null;
    }
    }
}
