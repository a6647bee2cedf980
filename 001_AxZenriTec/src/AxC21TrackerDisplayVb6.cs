namespace AxZenriTec
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using ZenriTec;

    [AxHost.Clsid("{ab8451b4-7da3-44fa-9683-e08b02fc481c}")]
    [DefaultEvent("NewImage32")]
    [DesignTimeVisible(true)]
    [ToolboxItem(true)]
    public class AxC21TrackerDisplayVb6 : AxHost
    {
        private IC21TrackerDisplayVb6 ocx = null;

        private AxC21TrackerDisplayVb6EventMulticaster eventMulticaster;
        private AxHost.ConnectionPointCookie cookie;

        private EventHandler onLostFrameEvent;
        private _IC21TrackerDisplayVb6Events_NetworkStatusChangeEventHandler onNetworkStatusChangeEvent;
        private _IC21TrackerDisplayVb6Events_NewImage32EventHandler onNewImage32Event;
        private _IC21TrackerDisplayVb6Events_VideoStatusChangeEventHandler onVideoStatusChangeEvent;
        private _IC21TrackerDisplayVb6Events_MouseClickEventHandler onMouseClickEventEvent;
        private _IC21TrackerDisplayVb6Events_MouseDblClickEventHandler onMouseDblClickEvent;
        private _IC21TrackerDisplayVb6Events_ReplayErrorEventHandler onReplayErrorEvent;
        private EventHandler onCompleteEvent;
        private _IC21TrackerDisplayVb6Events_MouseMovementEventHandler onMouseMovementEvent;
        private _IC21TrackerDisplayVb6Events_KeyboardEventHandler onKeyboardEvent;
        private _IC21TrackerDisplayVb6Events_MouseRClickEventHandler onMouseRClickEvent;
        private _IC21TrackerDisplayVb6Events_MouseRDblClickEventHandler onMouseRDblClickEvent;
        private _IC21TrackerDisplayVb6Events_AviProgress32EventHandler onAviProgress32Event;
        private _IC21TrackerDisplayVb6Events_MouseUpEventHandler onMouseUpEventEvent;
        private _IC21TrackerDisplayVb6Events_MouseRUpEventHandler onMouseRUpEvent;

        public AxC21TrackerDisplayVb6() : base("ab8451b4-7da3-44fa-9683-e08b02fc481c")
        {
        }

        /// <summary>
        /// The network address of the video server. If a video server is used in this address, the proper ImageServer process
        /// must also be specified. For example; tcp:imageserver1:80, ipc32:imageserver2 or localhost:80. No requisite ImageServer process
        /// exists if LDF files are used.
        /// </summary>
        [DispId(1)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string ControlAddress
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ControlAddress", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.ControlAddress;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ControlAddress", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.ControlAddress = value;
            }
        }

        /// <summary>
        ///  True if the network connectivity to the source was renewed after a loss of the network connection.
        /// </summary>
        [DispId(2)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool NetworkFailure
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("NetworkFailure", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.NetworkFailure;
            }
        }

        /// <summary>
        /// Name of the device to display - e.g. VideoA, LiveRing, C21VideoFrameGrabber, etc.
        /// </summary>
        [DispId(3)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string SourceName
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SourceName", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.SourceName;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SourceName", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.SourceName = value;
            }
        }

        /// <summary>
        /// Immediately after the LostFrame event this will return the number of frames lost.
        /// </summary>
        [DispId(4)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int LostFrames
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LostFrames", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.LostFrames;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LostFrames", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.LostFrames = value;
            }
        }

        /// <summary>
        /// A command to issue to the Data source. Enter the name of the command in the text box. Its allowable parameters may be entered in the
        /// xml Param edit box that replaces the main image below. If the command has no parameters, leave said box empty. The result of the execution
        /// is displayed in the main ImageBox zone below as plain text. If the device the command is sent to has no attached camera, make sure that
        /// the CommandParam node is not empty. In the preceding manner, multiple commands may be entered. The result of the execution of each command
        /// is appended to the text roster in its ImageBox place. To accommodate the return strings, you may need to resize the dialog window.
        /// </summary>
        [DispId(5)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string Command
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Command", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Command;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Command", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Command = value;
            }
        }

        /// <summary>
        /// The time-code to query associated with the current image.
        /// </summary>
        [DispId(91)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double CurrentTimeCode32
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CurrentTimeCode32", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.CurrentTimeCode32;
            }
        }

        /// <summary>
        /// True if there has been a loss in the video signal.
        /// </summary>
        [DispId(7)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool videoLost
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("videoLost", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.videoLost;
            }
        }

        /// <summary>
        /// The time-code associated with the first image in a sequence.
        /// </summary>
        [DispId(92)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double FirstImageTimeCode32
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FirstImageTimeCode32", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.FirstImageTimeCode32;
            }
        }

        /// <summary>
        /// The time-code associated with the last image in a sequence.
        /// </summary>
        [DispId(93)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double LastImageTimeCode32
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LastImageTimeCode32", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.LastImageTimeCode32;
            }
        }

        /// <summary>
        /// The size in bytes of the current image.
        /// </summary>
        [DispId(12)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int ImageSize
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ImageSize", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.ImageSize;
            }
        }

        /// <summary>
        /// The width of the current image.
        /// </summary>
        [DispId(13)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int ImageWidth
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ImageWidth", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.ImageWidth;
            }
        }

        /// <summary>
        /// The height of the current image.
        /// </summary>
        [DispId(14)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int ImageHeight
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ImageHeight", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.ImageHeight;
            }
        }

        /// <summary>
        /// The number of bytes per row in the image buffer of the currently displayed image. This value is purely informationa. It CAN NOT be changed.
        ///The pitch will always be DWORD aligned on 32 bit architectures.
        /// </summary>
        [DispId(15)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int ImagePitch
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ImagePitch", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.ImagePitch;
            }
        }


        /// <summary>
        /// This gives the format of the image currently displayed. The video feed will be represented in the UYVY format, giving this property
        /// the value of "556E-0000-0010--8000-00AA00389B71". The format can be showed in other formats, in which case the image will not appear rotated.
        /// Further, this value can be changed to any known pixel format at display, however the performance characteristics of which have not been evaluated.
        /// </summary>
        [DispId(16)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Guid ImageFormat
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ImageFormat", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.ImageFormat;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ImageFormat", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.ImageFormat = value;
            }
        }

        /// <summary>
        /// The system time in seconds per image frame for this image feed.
        /// </summary>
        [DispId(17)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double ImageRate
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ImageRate", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.ImageRate;
            }
        }

        /// <summary>
        /// The bitrate of the source in bytes/sec.
        /// </summary>
        [DispId(29)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double SourceBitrate
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SourceBitrate", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.SourceBitrate;
            }
        }

        /// <summary>
        /// Sets the ce codec such that only key frames (I-frames) are decompressed.
        /// </summary>
        [DispId(30)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool KeyFrameOnly
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("KeyFrameOnly", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.KeyFrameOnly;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("KeyFrameOnly", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.KeyFrameOnly = value;
            }
        }

        /// <summary>
        /// Allows the setting of the current position of the buffer to any time in the current available timecode values.
        /// </summary>
        [DispId(107)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double GotoTimeCode32
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("GotoTimeCode32", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.GotoTimeCode32;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("GotoTimeCode32", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.GotoTimeCode32 = value;
            }
        }

        /// <summary>
        /// Size in bytes of free space in the first ring buffer.
        /// </summary>
        [DispId(32)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double FreeSpaceRing1
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FreeSpaceRing1", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.FreeSpaceRing1;
            }
        }

        /// <summary>
        /// The gets the maximum time_code in past storage (history) is available in the source.
        /// </summary>
        [DispId(94)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double MaxTimeCodeRing0_32
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("MaxTimeCodeRing0_32", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.MaxTimeCodeRing0_32;
            }
        }

        /// <summary>
        /// The gets the minimum time-code that is in the source.
        /// </summary>
        [DispId(95)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double MinTimeCodeRing0_32
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("MinTimeCodeRing0_32", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.MinTimeCodeRing0_32;
            }
        }

        /// <summary>
        /// The gets the current maximum time_code in the source.
        /// </summary>
        [DispId(96)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double MaxTimeCodeCurrent32
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("MaxTimeCodeCurrent32", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.MaxTimeCodeCurrent32;
            }
        }

        /// <summary>
        /// The gets the minimum time-code that is available in the source.
        /// </summary>
        [DispId(97)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double MinTimeCodeCurrent32
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("MinTimeCodeCurrent32", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.MinTimeCodeCurrent32;
            }
        }

        /// <summary>
        /// Controls the rate that lossy replay occurs. 1.0 is actual speed.
        /// </summary>
        [DispId(39)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double ReplaySpeed
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ReplaySpeed", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.ReplaySpeed;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ReplaySpeed", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.ReplaySpeed = value;
            }
        }

        /// <summary>
        /// When set will play back the sequence given from beginning to end.
        /// </summary>
        [DispId(40)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string SequenceName
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SequenceName", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.SequenceName;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SequenceName", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.SequenceName = value;
            }
        }

        /// <summary>
        /// Enables or disables reverse playback.
        /// </summary>
        [DispId(49)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ReversePlay
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ReversePlay", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.ReversePlay;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ReversePlay", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.ReversePlay = value;
            }
        }

        /// <summary>
        /// If the Data set contains annotation information this property controls which fields, if any are shown in an overlay. (ANNOTATION_NONE, ANNOTATION_TC,
        /// ANNOTATION_CAMERA, ANNOTATION_EVENT, ANNOTATION_MODEE, ANNOTATION_ALL are allowed)
        /// </summary>
        [DispId(60)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual ZenriTec.ANNOTATIONTYPE Annotations
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Annotations", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Annotations;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Annotations", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Annotations = value;
            }
        }

        /// <summary>
        /// Zoom property range: [1.0, 600.0]. Default 1.000. Changes the level of scaling applied in the application to the image. Zoom factor is relative to the video returned from the source or from the image size property if available. Values from this property less than 1 do not reduce the size of the video image. An equivalent mouse command is a right drag upwards to zoom in and downwards to zoom out. A mouse wheel action (e.g. a right wheel roll with the mouse over the image) zooms by a factor of 2.
        /// </summary>
        [DispId(61)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double Zoom
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Zoom", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Zoom;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Zoom", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Zoom = value;
            }
        }

        /// <summary>
        /// Broadcast address for the LDF data. Use "255.255.255.255 for all networks.
        /// </summary>
        [DispId(64)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string BroadcastAddress
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BroadcastAddress", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.BroadcastAddress;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BroadcastAddress", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.BroadcastAddress = value;
            }
        }

        /// <summary>
        /// Broadcast port for the LDF data. If not specified will reuse the port specified by the ControlAddress property
        /// </summary>
        [DispId(65)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual ushort BroadcastPort
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BroadcastPort", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.BroadcastPort;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BroadcastPort", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.BroadcastPort = value;
            }
        }

        /// <summary>
        /// Applies additional brightness to the pixel values in the range -15 to +15
        /// </summary>
        [DispId(70)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double Brightness
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Brightness", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Brightness;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Brightness", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Brightness = value;
            }
        }

        /// <summary>
        /// Applies additional contrast to the pixel values in the range -15 to +15
        /// </summary>
        [DispId(71)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double Contrast
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Contrast", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Contrast;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Contrast", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Contrast = value;
            }
        }

        /// <summary>
        /// Raised when a frame has been detected to be lost from the video transmission.
        /// </summary>
        public event EventHandler LostFrame
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onLostFrameEvent = (EventHandler) Delegate.Combine(onLostFrameEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onLostFrameEvent = (EventHandler) Delegate.Remove(onLostFrameEvent, value);
            }
        }

        /// <summary>
        ///  Event raises when connectivity to the source is lost or regained.
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_NetworkStatusChangeEventHandler NetworkStatusChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onNetworkStatusChangeEvent = (_IC21TrackerDisplayVb6Events_NetworkStatusChangeEventHandler) Delegate.Combine(onNetworkStatusChangeEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onNetworkStatusChangeEvent = (_IC21TrackerDisplayVb6Events_NetworkStatusChangeEventHandler) Delegate.Remove(onNetworkStatusChangeEvent, value);
            }
        }

        /// <summary>
        /// Raise when a new image is available - this event transmits a time-code autoset to the most recent time-code.
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_NewImage32EventHandler NewImage32
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onNewImage32Event = (_IC21TrackerDisplayVb6Events_NewImage32EventHandler) Delegate.Combine(onNewImage32Event, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onNewImage32Event = (_IC21TrackerDisplayVb6Events_NewImage32EventHandler) Delegate.Remove(onNewImage32Event, value);
            }
        }

        /// <summary>
        /// Occurs when the video source status changes from none to avaliable or unavaliable.
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_VideoStatusChangeEventHandler VideoStatusChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onVideoStatusChangeEvent = (_IC21TrackerDisplayVb6Events_VideoStatusChangeEventHandler) Delegate.Combine(onVideoStatusChangeEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onVideoStatusChangeEvent = (_IC21TrackerDisplayVb6Events_VideoStatusChangeEventHandler) Delegate.Remove(onVideoStatusChangeEvent, value);
            }
        }

        /// <summary>
        /// Occurs when the mouse is clicked as captured over the image. Not available for Web view.
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_MouseClickEventHandler MouseClickEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onMouseClickEventEvent = (_IC21TrackerDisplayVb6Events_MouseClickEventHandler) Delegate.Combine(onMouseClickEventEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onMouseClickEventEvent = (_IC21TrackerDisplayVb6Events_MouseClickEventHandler) Delegate.Remove(onMouseClickEventEvent, value);
            }
        }

        /// <summary>
        /// Occurs when the mouse is double clicked as captured over the image. Not available for Web view.
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_MouseDblClickEventHandler MouseDblClick
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onMouseDblClickEvent = (_IC21TrackerDisplayVb6Events_MouseDblClickEventHandler) Delegate.Combine(onMouseDblClickEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onMouseDblClickEvent = (_IC21TrackerDisplayVb6Events_MouseDblClickEventHandler) Delegate.Remove(onMouseDblClickEvent, value);
            }
        }

        /// <summary>
        ///  Raised when the end of time for the current sequence play back is reached
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_ReplayErrorEventHandler ReplayError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onReplayErrorEvent = (_IC21TrackerDisplayVb6Events_ReplayErrorEventHandler) Delegate.Combine(onReplayErrorEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onReplayErrorEvent = (_IC21TrackerDisplayVb6Events_ReplayErrorEventHandler) Delegate.Remove(onReplayErrorEvent, value);
            }
        }

        /// <summary>
        /// Sent to the hosting application when the current sequence has completed.
        /// </summary>
        public event EventHandler Complete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onCompleteEvent = (EventHandler) Delegate.Combine(onCompleteEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onCompleteEvent = (EventHandler) Delegate.Remove(onCompleteEvent, value);
            }
        }

        /// <summary>
        /// Occurs when the mouse is moved over the image. Not available for Web view.
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_MouseMovementEventHandler MouseMovement
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onMouseMovementEvent = (_IC21TrackerDisplayVb6Events_MouseMovementEventHandler) Delegate.Combine(onMouseMovementEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onMouseMovementEvent = (_IC21TrackerDisplayVb6Events_MouseMovementEventHandler) Delegate.Remove(onMouseMovementEvent, value);
            }
        }

        /// <summary>
        /// Occurs when a key is pressed on the keyboard while the control has the forcus.  Not available for Web view.
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_KeyboardEventHandler Keyboard
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onKeyboardEvent = (_IC21TrackerDisplayVb6Events_KeyboardEventHandler) Delegate.Combine(onKeyboardEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onKeyboardEvent = (_IC21TrackerDisplayVb6Events_KeyboardEventHandler) Delegate.Remove(onKeyboardEvent, value);
            }
        }

        /// <summary>
        /// Occurs when the mouse is right clicked as captured over the image. Not available for Web view.
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_MouseRClickEventHandler MouseRClick
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onMouseRClickEvent = (_IC21TrackerDisplayVb6Events_MouseRClickEventHandler) Delegate.Combine(onMouseRClickEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onMouseRClickEvent = (_IC21TrackerDisplayVb6Events_MouseRClickEventHandler) Delegate.Remove(onMouseRClickEvent, value);
            }
        }

        /// <summary>
        /// Occurs when the mouse is double right clicked as captured over the image.  Not available for Web view.
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_MouseRDblClickEventHandler MouseRDblClick
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onMouseRDblClickEvent = (_IC21TrackerDisplayVb6Events_MouseRDblClickEventHandler) Delegate.Combine(onMouseRDblClickEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onMouseRDblClickEvent = (_IC21TrackerDisplayVb6Events_MouseRDblClickEventHandler) Delegate.Remove(onMouseRDblClickEvent, value);
            }
        }

        /// <summary>
        /// Occurs when each frame has been written to an open AVI file. Not available for Web view.
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_AviProgress32EventHandler AviProgress32
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onAviProgress32Event = (_IC21TrackerDisplayVb6Events_AviProgress32EventHandler) Delegate.Combine(onAviProgress32Event, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onAviProgress32Event = (_IC21TrackerDisplayVb6Events_AviProgress32EventHandler) Delegate.Remove(onAviProgress32Event, value);
            }
        }

        /// <summary>
        /// Occurs when the mouse is released over the image. Not available for Web view.
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_MouseUpEventHandler MouseUpEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onMouseUpEventEvent = (_IC21TrackerDisplayVb6Events_MouseUpEventHandler) Delegate.Combine(onMouseUpEventEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onMouseUpEventEvent = (_IC21TrackerDisplayVb6Events_MouseUpEventHandler) Delegate.Remove(onMouseUpEventEvent, value);
            }
        }

        /// <summary>
        /// Occurs when the right mouse button is released over the image. Not available for Web view.
        /// </summary>
        public event _IC21TrackerDisplayVb6Events_MouseRUpEventHandler MouseRUp
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onMouseRUpEvent = (_IC21TrackerDisplayVb6Events_MouseRUpEventHandler) Delegate.Combine(onMouseRUpEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onMouseRUpEvent = (_IC21TrackerDisplayVb6Events_MouseRUpEventHandler) Delegate.Remove(onMouseRUpEvent, value);
            }
        }

        /// <summary>
        /// Converts a date and time into a time-code.
        /// </summary>
        public virtual double DateToTimeCode32(int year, int month, int day, int hour, int minute, int second)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("DateToTimeCode32", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            double tc = ocx.DateToTimeCode32(year, month, day, hour, minute, second);
            return tc;
        }

        /// <summary>
        /// Convert a time-code into individual date components. No light second correction is performed.
        /// </summary>
        public virtual void TimeCodeToDate32(double tc, out int pYear, out int pMonth, out int pDay, out int pHour, out int pMinute, out int pSecond)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("TimeCodeToDate32", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.TimeCodeToDate32(tc, out pYear, out pMonth, out pDay, out pHour, out pMinute, out pSecond);
        }

        /// <summary>
        /// Convert the current time-code into a date string in format YYYY-MM-DDTHH:MM:SS.mmmZ. No light-second correction is performed
        /// </summary>
        public virtual string TimeCodeToString32(double tc)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("TimeCodeToString32", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string timeCodeToString = ocx.TimeCodeToString32(tc);
            return timeCodeToString;
        }

        /// <summary>
        /// Set the center co-ordinates of the zoomed area.
        /// </summary>
        public virtual void SetZoomCenter(int x, int y)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetZoomCenter", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetZoomCenter(x, y);
        }

        /// <summary>
        /// Gets the center co-ordinates of the zoomed area.
        /// </summary>
        public virtual void GetZoomCenter(out int pX, out int pY)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetZoomCenter", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.GetZoomCenter(out pX, out pY);
        }

        /// <summary>
        /// Gets the whole zoomed area.
        /// </summary>
        public virtual void GetZoomRegion(out int pL, out int pT, out int pR, out int pB)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetZoomRegion", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.GetZoomRegion(out pL, out pT, out pR, out pB);
        }

        /// <summary>
        /// Establishes if the annotation overlay is shown.
        /// </summary>
        public virtual void ShowOverlay(bool show, bool recompose)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("ShowOverlay", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ShowOverlay(show, recompose);
        }

        /// <summary>
        /// Saves the current image as a JPEG file to the file system. Not available for Web view.
        /// </summary>
        public virtual void SaveJPEGFile(string fileName, uint quality)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SaveJPEGFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SaveJPEGFile(fileName, quality);
        }

        /// <summary>
        /// Adds the current image to a new empty AVI container file. Not available for Web view.
        /// </summary>
        public virtual void SaveAVIFile(string fileName)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SaveAVIFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SaveAVIFile(fileName);
        }

        /// <summary>
        /// Used to explicitly Begin synchronous operations as grouped inside a begin/end block. Applies and Overlay to this entire sequence.
        /// </summary>
        public virtual void Begin()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Begin", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.Begin();
        }

        /// <summary>
        /// Used to explicitly End synchronous operations as grouped inside a begin/end block. Applies and Overlay to this entire sequence.
        /// </summary>
        public virtual void End()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("End", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.End();
        }

        /// <summary>
        /// Finds all the sequences that match the given search string.
        /// </summary>
        public virtual object[] GetSequenceList(string search)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetSequenceList", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            object[] sequenceList = ocx.GetSequenceList(search);
            return sequenceList;
        }

        /// <summary>
        /// Gets the detailed information about the given sequence.
        /// </summary>
        public virtual object GetSequenceInfo32(string sequence)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetSequenceInfo32", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            object sequenceInfo32 = ocx.GetSequenceInfo32(sequence);
            return sequenceInfo32;
        }

        /// <summary>
        /// Instructs the display to a timecode sufficient distance ahead in time for displacement images to appear. Supplied as a convenient alternative to
        ///GotoTimecode32 with an offset. (For example, Fwd displacement = 5 is the same as setting  CurrentTimecode32 + FWD frame period - SystemLag).
        ///The shortcut is provided to Forward Step, Back Step in the UI. The logic behind this is based on the current image timecode
        ///displayed. Small differences between this timecode and the timecode possessed as ring0 max or min will be due to rounding
        ///error, and do not affect the operation of the control. Note however that a seek that returns to the current timecode is not executed.
        /// </summary>
        public virtual void Seek(int displacement)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Seek", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.Seek(displacement);
        }

        /// <summary>
        /// Protect a sequence of video from overwrite on storage ring buffers.
        /// </summary>
        public virtual void Protect32(string sequence, double startTime, double endTime)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Protect32", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.Protect32(sequence, startTime, endTime);
        }

        /// <summary>
        /// Remove a sequence from the protected sequences on the storage ring buffers.
        /// </summary>
        public virtual void Unprotect(string sequence)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Unprotect", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.Unprotect(sequence);
        }

        /// <summary>
        /// Unprotect all sequences between the given times.
        /// </summary>
        public virtual int UnprotectRange32(double startTime, double endTime)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("UnprotectRange32", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int unprotected = ocx.UnprotectRange32(startTime, endTime);
            return unprotected;
        }

        /// <summary>
        /// Save the sequence of video data between the given times to the file specified using the master video data.
        /// </summary>
        public virtual void SaveAVIFileRange32(string fileName, double startTime, double endTime)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SaveAVIFileRange32", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SaveAVIFileRange32(fileName, startTime, endTime);
        }

        /// <summary>
        /// Save the sequence of video data between the given times to the file specified using the master video data.
        /// </summary>
        public virtual void SaveAVIFileSequence(string fileName, string sequence)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SaveAVIFileSequence", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SaveAVIFileSequence(fileName, sequence);
        }

        /// <summary>
        /// Gets all the sequences in a time range.
        /// </summary>
        public virtual object[] GetSequenceBetweenList(string search, double timeStart, double timeEnd)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("GetSequenceBetweenList", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            object[] sequenceBetweenList = ocx.GetSequenceBetweenList(search, timeStart, timeEnd);
            return sequenceBetweenList;
        }

        protected override void CreateSink()
        {
            try
            {
                eventMulticaster = new AxC21TrackerDisplayVb6EventMulticaster(this);
                cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(_IC21TrackerDisplayVb6Events));
            }
            catch (Exception)
            {
            }
        }

        protected override void DetachSink()
        {
            try
            {
                cookie.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        protected override void AttachInterfaces()
        {
            try
            {
                ocx = (IC21TrackerDisplayVb6) GetOcx();
            }
            catch (Exception)
            {
            }
        }

        internal void RaiseOnLostFrame(object sender, EventArgs e)
        {
            if (onLostFrameEvent != null) onLostFrameEvent(sender, e);
        }

        internal void RaiseOnNetworkStatusChange(object sender, _IC21TrackerDisplayVb6Events_NetworkStatusChangeEvent e)
        {
            if (onNetworkStatusChangeEvent != null) onNetworkStatusChangeEvent(sender, e);
        }

        internal void RaiseOnNewImage32(object sender, _IC21TrackerDisplayVb6Events_NewImage32Event e)
        {
            if (onNewImage32Event != null) onNewImage32Event(sender, e);
        }

        internal void RaiseOnVideoStatusChange(object sender, _IC21TrackerDisplayVb6Events_VideoStatusChangeEvent e)
        {
            if (onVideoStatusChangeEvent != null) onVideoStatusChangeEvent(sender, e);
        }

        internal void RaiseOnMouseClickEvent(object sender, _IC21TrackerDisplayVb6Events_MouseClickEvent e)
        {
            if (onMouseClickEventEvent != null) onMouseClickEventEvent(sender, e);
        }

        internal void RaiseOnMouseDblClick(object sender, _IC21TrackerDisplayVb6Events_MouseDblClickEvent e)
        {
            if (onMouseDblClickEvent != null) onMouseDblClickEvent(sender, e);
        }

        internal void RaiseOnReplayError(object sender, _IC21TrackerDisplayVb6Events_ReplayErrorEvent e)
        {
            if (onReplayErrorEvent != null) onReplayErrorEvent(sender, e);
        }

        internal void RaiseOnComplete(object sender, EventArgs e)
        {
            if (onCompleteEvent != null) onCompleteEvent(sender, e);
        }

        internal void RaiseOnMouseMovement(object sender, _IC21TrackerDisplayVb6Events_MouseMovementEvent e)
        {
            if (onMouseMovementEvent != null) onMouseMovementEvent(sender, e);
        }

        internal void RaiseOnKeyboard(object sender, _IC21TrackerDisplayVb6Events_KeyboardEvent e)
        {
            if (onKeyboardEvent != null) onKeyboardEvent(sender, e);
        }

        internal void RaiseOnMouseRClick(object sender, _IC21TrackerDisplayVb6Events_MouseRClickEvent e)
        {
            if (onMouseRClickEvent != null) onMouseRClickEvent(sender, e);
        }

        internal void RaiseOnMouseRDblClick(object sender, _IC21TrackerDisplayVb6Events_MouseRDblClickEvent e)
        {
            if (onMouseRDblClickEvent != null) onMouseRDblClickEvent(sender, e);
        }

        internal void RaiseOnAviProgress32(object sender, _IC21TrackerDisplayVb6Events_AviProgress32Event e)
        {
            if (onAviProgress32Event != null) onAviProgress32Event(sender, e);
        }

        internal void RaiseOnMouseUpEvent(object sender, _IC21TrackerDisplayVb6Events_MouseUpEvent e)
        {
            if (onMouseUpEventEvent != null) onMouseUpEventEvent(sender, e);
        }

        internal void RaiseOnMouseRUp(object sender, _IC21TrackerDisplayVb6Events_MouseRUpEvent e)
        {
            if (onMouseRUpEvent != null) onMouseRUpEvent(sender, e);
        }
    }

}
