// Stand-in for the rest of the ActiveX wrapper AxZenriTec.AxCC21TrackerDisplay: the events of the control's event interface
// _IC21TrackerDisplayEvents with their event-argument classes and handlers, and the RaiseOn* methods through which
// 001's AxCC21TrackerDisplayEventMulticaster (in AxZenriTec.dll) raises them.
using System;
using System.Runtime.CompilerServices;
using ZenriTec;

[assembly: InternalsVisibleTo("AxZenriTec")]

namespace AxZenriTec
{
    /// <summary>
    /// Declares an argument class and a matching handler delegate for each event of the display
    /// that the other part of the class does not declare, and declares the control's events;
    /// LostFrame, RedrawOverlay and Complete use the plain EventHandler. It also declares one
    /// internal RaiseOn method for every event, including NetworkStatusChange and NewImage from the
    /// other part. Each RaiseOn method invokes its event with the sender and argument object it is
    /// given, and does nothing when no handler is attached. The same argument object reaches every
    /// handler, so a public field such as bCancel that a handler sets can be read back by the
    /// caller afterwards.
    /// </summary>
    public class _IC21TrackerDisplayEvents_VideoStatusChangeEvent
    {
        public bool videoLost;
        public _IC21TrackerDisplayEvents_VideoStatusChangeEvent(bool videoLost) { this.videoLost = videoLost; }
    }
    public delegate void _IC21TrackerDisplayEvents_VideoStatusChangeEventHandler(object sender, _IC21TrackerDisplayEvents_VideoStatusChangeEvent e);

    public class _IC21TrackerDisplayEvents_MouseClickEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayEvents_MouseClickEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayEvents_MouseClickEventHandler(object sender, _IC21TrackerDisplayEvents_MouseClickEvent e);

    public class _IC21TrackerDisplayEvents_MouseDblClickEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayEvents_MouseDblClickEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayEvents_MouseDblClickEventHandler(object sender, _IC21TrackerDisplayEvents_MouseDblClickEvent e);

    public class _IC21TrackerDisplayEvents_ReplayErrorEvent
    {
        public int status;
        public _IC21TrackerDisplayEvents_ReplayErrorEvent(int status) { this.status = status; }
    }
    public delegate void _IC21TrackerDisplayEvents_ReplayErrorEventHandler(object sender, _IC21TrackerDisplayEvents_ReplayErrorEvent e);

    public class _IC21TrackerDisplayEvents_SeqDeleteEvent
    {
        public C21SEQUENCEINFO pInfo;
        public _IC21TrackerDisplayEvents_SeqDeleteEvent(C21SEQUENCEINFO pInfo) { this.pInfo = pInfo; }
    }
    public delegate void _IC21TrackerDisplayEvents_SeqDeleteEventHandler(object sender, _IC21TrackerDisplayEvents_SeqDeleteEvent e);

    public class _IC21TrackerDisplayEvents_MouseMovementEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayEvents_MouseMovementEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayEvents_MouseMovementEventHandler(object sender, _IC21TrackerDisplayEvents_MouseMovementEvent e);

    public class _IC21TrackerDisplayEvents_KeyboardEvent
    {
        public int c;
        public int ctx;
        public _IC21TrackerDisplayEvents_KeyboardEvent(int c, int ctx) { this.c = c; this.ctx = ctx; }
    }
    public delegate void _IC21TrackerDisplayEvents_KeyboardEventHandler(object sender, _IC21TrackerDisplayEvents_KeyboardEvent e);

    public class _IC21TrackerDisplayEvents_MouseRClickEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayEvents_MouseRClickEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayEvents_MouseRClickEventHandler(object sender, _IC21TrackerDisplayEvents_MouseRClickEvent e);

    public class _IC21TrackerDisplayEvents_MouseRDblClickEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayEvents_MouseRDblClickEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayEvents_MouseRDblClickEventHandler(object sender, _IC21TrackerDisplayEvents_MouseRDblClickEvent e);

    public class _IC21TrackerDisplayEvents_AviProgressEvent
    {
        public long time;
        public bool bCancel;
        public _IC21TrackerDisplayEvents_AviProgressEvent(long time, bool bCancel) { this.time = time; this.bCancel = bCancel; }
    }
    public delegate void _IC21TrackerDisplayEvents_AviProgressEventHandler(object sender, _IC21TrackerDisplayEvents_AviProgressEvent e);

    public class _IC21TrackerDisplayEvents_MouseUpEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayEvents_MouseUpEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayEvents_MouseUpEventHandler(object sender, _IC21TrackerDisplayEvents_MouseUpEvent e);

    public class _IC21TrackerDisplayEvents_MouseRUpEvent
    {
        public uint keys;
        public uint coordinates;
        public _IC21TrackerDisplayEvents_MouseRUpEvent(uint keys, uint coordinates) { this.keys = keys; this.coordinates = coordinates; }
    }
    public delegate void _IC21TrackerDisplayEvents_MouseRUpEventHandler(object sender, _IC21TrackerDisplayEvents_MouseRUpEvent e);

    public class _IC21TrackerDisplayEvents_MemoryPressureEvent
    {
        public long cbAmount;
        public _IC21TrackerDisplayEvents_MemoryPressureEvent(long cbAmount) { this.cbAmount = cbAmount; }
    }
    public delegate void _IC21TrackerDisplayEvents_MemoryPressureEventHandler(object sender, _IC21TrackerDisplayEvents_MemoryPressureEvent e);

    public class _IC21TrackerDisplayEvents_NoRecordsEvent
    {
        public bool bStatus;
        public _IC21TrackerDisplayEvents_NoRecordsEvent(bool bStatus) { this.bStatus = bStatus; }
    }
    public delegate void _IC21TrackerDisplayEvents_NoRecordsEventHandler(object sender, _IC21TrackerDisplayEvents_NoRecordsEvent e);

    public partial class AxCC21TrackerDisplay
    {
        public event EventHandler LostFrame;
        public event _IC21TrackerDisplayEvents_VideoStatusChangeEventHandler VideoStatusChange;
        public event _IC21TrackerDisplayEvents_MouseClickEventHandler MouseClickEvent;
        public event EventHandler RedrawOverlay;
        public event _IC21TrackerDisplayEvents_MouseDblClickEventHandler MouseDblClick;
        public event _IC21TrackerDisplayEvents_ReplayErrorEventHandler ReplayError;
        public event EventHandler Complete;
        public event _IC21TrackerDisplayEvents_SeqDeleteEventHandler SeqDelete;
        public event _IC21TrackerDisplayEvents_MouseMovementEventHandler MouseMovement;
        public event _IC21TrackerDisplayEvents_KeyboardEventHandler Keyboard;
        public event _IC21TrackerDisplayEvents_MouseRClickEventHandler MouseRClick;
        public event _IC21TrackerDisplayEvents_MouseRDblClickEventHandler MouseRDblClick;
        public event _IC21TrackerDisplayEvents_AviProgressEventHandler AviProgress;
        public event _IC21TrackerDisplayEvents_MouseUpEventHandler MouseUpEvent;
        public event _IC21TrackerDisplayEvents_MouseRUpEventHandler MouseRUp;
        public event _IC21TrackerDisplayEvents_MemoryPressureEventHandler MemoryPressure;
        public event _IC21TrackerDisplayEvents_NoRecordsEventHandler NoRecords;

        internal void RaiseOnLostFrame(object sender, EventArgs e) { if (LostFrame != null) LostFrame(sender, e); }
        internal void RaiseOnNetworkStatusChange(object sender, _IC21TrackerDisplayEvents_NetworkStatusChangeEvent e) { if (NetworkStatusChange != null) NetworkStatusChange(sender, e); }
        internal void RaiseOnNewImage(object sender, _IC21TrackerDisplayEvents_NewImageEvent e) { if (NewImage != null) NewImage(sender, e); }
        internal void RaiseOnVideoStatusChange(object sender, _IC21TrackerDisplayEvents_VideoStatusChangeEvent e) { if (VideoStatusChange != null) VideoStatusChange(sender, e); }
        internal void RaiseOnMouseClickEvent(object sender, _IC21TrackerDisplayEvents_MouseClickEvent e) { if (MouseClickEvent != null) MouseClickEvent(sender, e); }
        internal void RaiseOnRedrawOverlay(object sender, EventArgs e) { if (RedrawOverlay != null) RedrawOverlay(sender, e); }
        internal void RaiseOnMouseDblClick(object sender, _IC21TrackerDisplayEvents_MouseDblClickEvent e) { if (MouseDblClick != null) MouseDblClick(sender, e); }
        internal void RaiseOnReplayError(object sender, _IC21TrackerDisplayEvents_ReplayErrorEvent e) { if (ReplayError != null) ReplayError(sender, e); }
        internal void RaiseOnComplete(object sender, EventArgs e) { if (Complete != null) Complete(sender, e); }
        internal void RaiseOnSeqDelete(object sender, _IC21TrackerDisplayEvents_SeqDeleteEvent e) { if (SeqDelete != null) SeqDelete(sender, e); }
        internal void RaiseOnMouseMovement(object sender, _IC21TrackerDisplayEvents_MouseMovementEvent e) { if (MouseMovement != null) MouseMovement(sender, e); }
        internal void RaiseOnKeyboard(object sender, _IC21TrackerDisplayEvents_KeyboardEvent e) { if (Keyboard != null) Keyboard(sender, e); }
        internal void RaiseOnMouseRClick(object sender, _IC21TrackerDisplayEvents_MouseRClickEvent e) { if (MouseRClick != null) MouseRClick(sender, e); }
        internal void RaiseOnMouseRDblClick(object sender, _IC21TrackerDisplayEvents_MouseRDblClickEvent e) { if (MouseRDblClick != null) MouseRDblClick(sender, e); }
        internal void RaiseOnAviProgress(object sender, _IC21TrackerDisplayEvents_AviProgressEvent e) { if (AviProgress != null) AviProgress(sender, e); }
        internal void RaiseOnMouseUpEvent(object sender, _IC21TrackerDisplayEvents_MouseUpEvent e) { if (MouseUpEvent != null) MouseUpEvent(sender, e); }
        internal void RaiseOnMouseRUp(object sender, _IC21TrackerDisplayEvents_MouseRUpEvent e) { if (MouseRUp != null) MouseRUp(sender, e); }
        internal void RaiseOnMemoryPressure(object sender, _IC21TrackerDisplayEvents_MemoryPressureEvent e) { if (MemoryPressure != null) MemoryPressure(sender, e); }
        internal void RaiseOnNoRecords(object sender, _IC21TrackerDisplayEvents_NoRecordsEvent e) { if (NoRecords != null) NoRecords(sender, e); }
    }
}
