/*
 * Turns each callback of the display control's event interface into an event raised on the wrapper
 * object passed to the constructor. Every method packs its callback arguments into an event
 * object, or an empty EventArgs when there are none, then calls the matching Raise method on that
 * wrapper, which is also the sender. SeqDelete and AviProgress take ref parameters, so after the
 * handlers run they copy the event object's field back into the caller's variable. The only state
 * is the wrapper reference, which must be set before any callback arrives.
 */
using System;

using ZenriTec;

namespace AxZenriTec
{
    /// <summary>
    /// With ClassInterfaceType.None, COM gets no class interface for this type and sees only the
    /// implemented event interface.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AxCC21TrackerDisplayEventMulticaster : _IC21TrackerDisplayEvents
    {
        /// <summary>
        /// This is the sender and target of every raised event; it is set once in the constructor
        /// and never replaced, so a null here makes every callback throw.
        /// </summary>
        private AxCC21TrackerDisplay parent;

        public AxCC21TrackerDisplayEventMulticaster(AxCC21TrackerDisplay parent)
        {
            this.parent = parent;
        }

        public virtual void LostFrame()
        {
            // The callback carries no data, so handlers get an empty EventArgs; RedrawOverlay and
            // Complete do the same.
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnLostFrame(parent, e);
        }

        public virtual void NetworkStatusChange(bool failure)
        {
            _IC21TrackerDisplayEvents_NetworkStatusChangeEvent e = new _IC21TrackerDisplayEvents_NetworkStatusChangeEvent(failure);
            parent.RaiseOnNetworkStatusChange(parent, e);
        }

        public virtual void NewImage(long timeCode)
        {
            _IC21TrackerDisplayEvents_NewImageEvent e = new _IC21TrackerDisplayEvents_NewImageEvent(timeCode);
            parent.RaiseOnNewImage(parent, e);
        }

        public virtual void VideoStatusChange(bool videoLost)
        {
            _IC21TrackerDisplayEvents_VideoStatusChangeEvent e = new _IC21TrackerDisplayEvents_VideoStatusChangeEvent(videoLost);
            parent.RaiseOnVideoStatusChange(parent, e);
        }

        /// <summary>
        /// The keys and coordinates values are passed on as received, with no unpacking into
        /// buttons or points; the other mouse callbacks do the same.
        /// </summary>
        public virtual void MouseClick(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayEvents_MouseClickEvent e = new _IC21TrackerDisplayEvents_MouseClickEvent(keys, coordinates);
            parent.RaiseOnMouseClickEvent(parent, e);
        }

        public virtual void RedrawOverlay()
        {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnRedrawOverlay(parent, e);
        }

        public virtual void MouseDblClick(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayEvents_MouseDblClickEvent e = new _IC21TrackerDisplayEvents_MouseDblClickEvent(keys, coordinates);
            parent.RaiseOnMouseDblClick(parent, e);
        }

        public virtual void ReplayError(int status)
        {
            _IC21TrackerDisplayEvents_ReplayErrorEvent e = new _IC21TrackerDisplayEvents_ReplayErrorEvent(status);
            parent.RaiseOnReplayError(parent, e);
        }

        public virtual void Complete()
        {
            System.EventArgs e = new System.EventArgs();
            parent.RaiseOnComplete(parent, e);
        }

        public virtual void SeqDelete(ref ZenriTec.C21SEQUENCEINFO pInfo)
        {
            // The structure goes into the event object so handlers can read or replace it.
            _IC21TrackerDisplayEvents_SeqDeleteEvent e = new _IC21TrackerDisplayEvents_SeqDeleteEvent(pInfo);
            parent.RaiseOnSeqDelete(parent, e);
            // This copies the handlers' value back through the ref parameter; without it, any
            // change a handler made would never reach the caller.
            pInfo = e.pInfo;
        }

        public virtual void MouseMovement(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayEvents_MouseMovementEvent e = new _IC21TrackerDisplayEvents_MouseMovementEvent(keys, coordinates);
            parent.RaiseOnMouseMovement(parent, e);
        }

        public virtual void Keyboard(int c, int ctx)
        {
            _IC21TrackerDisplayEvents_KeyboardEvent e = new _IC21TrackerDisplayEvents_KeyboardEvent(c, ctx);
            parent.RaiseOnKeyboard(parent, e);
        }

        public virtual void MouseRClick(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayEvents_MouseRClickEvent e = new _IC21TrackerDisplayEvents_MouseRClickEvent(keys, coordinates);
            parent.RaiseOnMouseRClick(parent, e);
        }

        public virtual void MouseRDblClick(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayEvents_MouseRDblClickEvent e = new _IC21TrackerDisplayEvents_MouseRDblClickEvent(keys, coordinates);
            parent.RaiseOnMouseRDblClick(parent, e);
        }

        public virtual void AviProgress(long time, ref bool bCancel)
        {
            // The caller's current cancel flag is the starting value, so handlers that ignore it
            // leave it unchanged.
            _IC21TrackerDisplayEvents_AviProgressEvent e = new _IC21TrackerDisplayEvents_AviProgressEvent(time, bCancel);
            parent.RaiseOnAviProgress(parent, e);
            // A handler that sets bCancel to true sends true back to the caller through the ref
            // parameter; handlers that ignore it return the flag as it came in.
            bCancel = e.bCancel;
        }

        public virtual void MouseUp(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayEvents_MouseUpEvent e = new _IC21TrackerDisplayEvents_MouseUpEvent(keys, coordinates);
            parent.RaiseOnMouseUpEvent(parent, e);
        }

        public virtual void MouseRUp(uint keys, uint coordinates)
        {
            _IC21TrackerDisplayEvents_MouseRUpEvent e = new _IC21TrackerDisplayEvents_MouseRUpEvent(keys, coordinates);
            parent.RaiseOnMouseRUp(parent, e);
        }

        public virtual void MemoryPressure(long cbAmount)
        {
            // cbAmount is passed through unchanged with no scaling or range check.
            _IC21TrackerDisplayEvents_MemoryPressureEvent e = new _IC21TrackerDisplayEvents_MemoryPressureEvent(cbAmount);
            parent.RaiseOnMemoryPressure(parent, e);
        }

        public virtual void NoRecords(bool bStatus)
        {
            // bStatus reaches handlers unchanged; nothing is returned to the caller.
            _IC21TrackerDisplayEvents_NoRecordsEvent e = new _IC21TrackerDisplayEvents_NoRecordsEvent(bStatus);
            parent.RaiseOnNoRecords(parent, e);
        }
    }
}
