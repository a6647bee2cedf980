/*
 * Receives callbacks from the tracker display component's event interface and turns each one into
 * an event on the parent wrapper control. Each method wraps the callback's arguments in an
 * event-args object and passes it, with the parent as sender, to the parent's matching Raise
 * method. The only shared state is the parent reference, set once at construction. AviProgress32
 * alone passes data back: the cancel flag a handler sets is copied back to the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxZenriTec
{
    /// <summary>
    /// With no class interface generated, COM callers reach this object only through the event
    /// interface it implements.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxC21TrackerDisplayVb6EventMulticaster : ZenriTec._IC21TrackerDisplayVb6Events
    {
        /// <summary>
        /// Set only in the constructor and used by every callback, so a null parent would make the
        /// first event throw.
        /// </summary>
        private AxC21TrackerDisplayVb6 parent;

        public AxC21TrackerDisplayVb6EventMulticaster(AxC21TrackerDisplayVb6 parent)
        {
            this.parent = parent;
        }

        public virtual void LostFrame()
        {
            System.EventArgs e = new System.EventArgs();
            // Frame loss carries no data, so a plain EventArgs is sent.
            parent.RaiseOnLostFrame(parent, e);
        }

        public virtual void NetworkStatusChange(bool failure)
        {
            // The failure flag is passed to handlers unchanged.
            _IC21TrackerDisplayVb6Events_NetworkStatusChangeEvent e = new _IC21TrackerDisplayVb6Events_NetworkStatusChangeEvent(failure);
            parent.RaiseOnNetworkStatusChange(parent, e);
        }

        public virtual void NewImage32(double timeCode)
        {
            _IC21TrackerDisplayVb6Events_NewImage32Event e = new _IC21TrackerDisplayVb6Events_NewImage32Event(timeCode);
            parent.RaiseOnNewImage32(parent, e);
        }

        public virtual void VideoStatusChange(bool videoLost)
        {
            _IC21TrackerDisplayVb6Events_VideoStatusChangeEvent e = new _IC21TrackerDisplayVb6Events_VideoStatusChangeEvent(videoLost);
            parent.RaiseOnVideoStatusChange(parent, e);
        }

        public virtual void MouseClick(uint keys, uint coordinates)
        {
            // Keys and coordinates are forwarded as raw unsigned values, with no unpacking here,
            // as in every mouse callback below.
            _IC21TrackerDisplayVb6Events_MouseClickEvent e = new _IC21TrackerDisplayVb6Events_MouseClickEvent(keys, coordinates);
            parent.RaiseOnMouseClickEvent(parent, e);
        }

        public virtual void MouseDblClick(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayVb6Events_MouseDblClickEvent e = new _IC21TrackerDisplayVb6Events_MouseDblClickEvent(keys, coordinates);
            parent.RaiseOnMouseDblClick(parent, e);
        }

        public virtual void ReplayError(int status)
        {
            _IC21TrackerDisplayVb6Events_ReplayErrorEvent e = new _IC21TrackerDisplayVb6Events_ReplayErrorEvent(status);
            parent.RaiseOnReplayError(parent, e);
        }

        public virtual void Complete()
        {
            // Completion, like frame loss, has no arguments to pass.
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnComplete(parent, e);
        }

        public virtual void MouseMovement(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayVb6Events_MouseMovementEvent e = new _IC21TrackerDisplayVb6Events_MouseMovementEvent(keys, coordinates);
            parent.RaiseOnMouseMovement(parent, e);
        }

        public virtual void Keyboard(int c, int ctx)
        {
            // The character and context values go to handlers as received.
            _IC21TrackerDisplayVb6Events_KeyboardEvent e = new _IC21TrackerDisplayVb6Events_KeyboardEvent(c, ctx);
            parent.RaiseOnKeyboard(parent, e);
        }

        public virtual void MouseRClick(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayVb6Events_MouseRClickEvent e = new _IC21TrackerDisplayVb6Events_MouseRClickEvent(keys, coordinates);
            parent.RaiseOnMouseRClick(parent, e);
        }

        public virtual void MouseRDblClick(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayVb6Events_MouseRDblClickEvent e = new _IC21TrackerDisplayVb6Events_MouseRDblClickEvent(keys, coordinates);
            parent.RaiseOnMouseRDblClick(parent, e);
        }

        public virtual void AviProgress32(double time, ref bool bCancel)
        {
            // The incoming cancel value is copied into the args object, so handlers see the
            // caller's current choice.
            _IC21TrackerDisplayVb6Events_AviProgress32Event e = new _IC21TrackerDisplayVb6Events_AviProgress32Event(time, bCancel);
            parent.RaiseOnAviProgress32(parent, e);
            // Without this copy-back, a handler setting bCancel would not reach the caller,
            // because the ref parameter and the args field are separate values.
            bCancel = e.bCancel;
        }

        public virtual void MouseUp(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayVb6Events_MouseUpEvent e = new _IC21TrackerDisplayVb6Events_MouseUpEvent(keys, coordinates);
            // Raises through RaiseOnMouseUpEvent, not a RaiseOnMouseUp-style name.
            parent.RaiseOnMouseUpEvent(parent, e);
        }

        public virtual void MouseRUp(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayVb6Events_MouseRUpEvent e = new _IC21TrackerDisplayVb6Events_MouseRUpEvent(keys, coordinates);
            parent.RaiseOnMouseRUp(parent, e);
        }
    }
}
