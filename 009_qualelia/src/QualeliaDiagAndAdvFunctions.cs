/*
 * Defines the serializable argument and result objects passed between server and client for
 * diagnostics and device setup. Request objects such as DiagnoseRequest and the Set…ModeArgs
 * classes carry an id plus mode values. Result objects such as SDConfigDiag, SDDiagChannelList,
 * SDTimingDiag and the camera info classes return lists or fixed arrays that their constructors
 * allocate. Some argument classes also carry callback or progress interfaces and untyped objects,
 * which travel with them when serialized. TechnostringDiagnoseException reports that another
 * client is already configuring the diagnose and carries that client's name across serialization.
 */
using System;
using System.Drawing;

namespace qualelia
{
    [Serializable()]
    public class DiagnoseRequest
    {
        public DiagnoseRequestType RequestType;
        public int Id;
        public int Offset;
        public int Size;

        public DiagnoseRequest()
        {
        }
    }

    [Serializable]
    public class OPCStatistics
    {
        public int NrClients;
        public int NrGroups;
        public int NrItems;
        public int NrReads;
        public int NrWrites;
        public int NrChanges;
        public int UpdateTime;
    }

    [Serializable()]
    public class SetFobLinkModeArgs
    {
        public int Id;
        public int ProcessorMode;
        public int FastMode;
        public int PaduNr;
        public int InterruptMode;
        public int MessageTime;
        public float[] Gains;
        public float[] Filters;
        public int OutputMode;
        public int OutputProtocol;
        public int InputProtocol;
        public bool AsyncMode;
        /// <summary>
        /// Neither constructor creates Ils, so it is null unless assigned.
        /// </summary>
        public FobIlsSettings Ils;

        public SetFobLinkModeArgs()
        {
            // Allocates eight gains and eight filters; the integer fields keep their zero
            // defaults.
            Gains = new float[8];
            Filters = new float[8];
            AsyncMode = false;
        }

        public SetFobLinkModeArgs(int id, int procMode, int fastMode,
            int paduNr, int intMode, int msgTime, int outputMode, int outputProtocol, int inputProtocol)
        {
            Id = id;
            ProcessorMode = procMode;
            FastMode = fastMode;
            PaduNr = paduNr;
            InterruptMode = intMode;
            MessageTime = msgTime;
            // Uses the same eight-entry arrays as the parameterless constructor, so either path
            // gives non-null Gains and Filters.
            Gains = new float[8];
            Filters = new float[8];
            OutputMode = outputMode;
            OutputProtocol = outputProtocol;
            InputProtocol = inputProtocol;
            AsyncMode = false;
        }
    }

    [Serializable()]
    public class FobIlsSettings
    {
        public int FrameTime;
        public int BoardClock;
        public bool UseShortSlowChannel;
        public bool IgnoreMasterMessages;
        public int[] ClassTime;
        public FobIlsDeviceSettings[] Devices;

        public FobIlsSettings()
        {
            // Allocates four class times and sixteen device slots, but each slot holds null until
            // a FobIlsDeviceSettings object is stored in it.
            ClassTime = new int[4];
            Devices = new FobIlsDeviceSettings[16];
            // This is the only flag that defaults to true; UseShortSlowChannel stays false.
            IgnoreMasterMessages = true;
        }
    }

    [Serializable()]
    public class FobIlsDeviceSettings
    {
        public int Class;
        public int SlotSize;
        public int ReceiveOffset;
        public int ReceiveSize;
    }

    [Serializable()]
    public class SetRMModeArgs
    {
        public int Id;
        public int SwapMode;
        public int OffsetMode;

        /// <summary>
        /// This is the only constructor, so every instance is created with all three values set.
        /// </summary>
        public SetRMModeArgs(int id, int swapMode, int offsetMode)
        {
            Id = id;
            SwapMode = swapMode;
            OffsetMode = offsetMode;
        }
    }

    [Serializable()]
    public class SetScramnetModeArgs
    {
        public int Id;
        public int SwapMode;

        public SetScramnetModeArgs(int id, int swapMode)
        {
            Id = id;
            SwapMode = swapMode;
        }
    }

    [Serializable()]
    public class SDReqChannelDiagInfo
    {
        public int ReqBits;
        public int ReqFloats;
        public int AckBits;
        public int AckFloats;
    }

    [Serializable()]
    public class SDConfigDiag
    {
        [Serializable()]
        public class SDConfigBg
        {
            public string BgtName;
            public string BgName;
            public UInt16 LifeCounter;

            public SDConfigBg(string bgtName, string bgName, UInt16 lifeCounter)
            {
                BgtName = bgtName;
                BgName = bgName;
                LifeCounter = lifeCounter;
            }
        }

        public UInt16 ConfigError;
        public System.Collections.ArrayList Bgs;

        public SDConfigDiag(UInt16 error)
        {
            ConfigError = error;
            // The list starts empty; the constructor records only the error code.
            Bgs = new System.Collections.ArrayList();
        }
    }

    [Serializable]
    public class SDDiagChannelList
    {
        [Serializable]
        public class SDDiagChannel
        {
            private string channelName;
            public string ChannelName
            {
                get { return channelName; }
                set { channelName = value; }
            }

            private string bgtName;
            public string BgtName
            {
                get { return bgtName; }
                set { bgtName = value; }
            }

            private string pNName;
            public string PNName
            {
                get { return pNName; }
                set { pNName = value; }
            }

            private UInt16 length;
            public UInt16 Length
            {
                get { return length; }
                set { length = value; }
            }
    
            private string mode;
            public string Mode
            {
                get { return mode; }
                set { mode = value; }
            }

            private string status;
            public string Status
            {
                get { return status; }
                set { status = value; }
            }
        }

        public string BgtName;
        public string BgName;
        public string SoftwareVersion;
        public int CycleTime;
        public int ErrorCode;
        public System.Collections.ArrayList Channels;

        public SDDiagChannelList()
        {
            // Strings start empty rather than null and the channel list starts empty, so a
            // receiver can read them without null checks.
            BgtName = "";
            BgName = "";
            SoftwareVersion = "";
            CycleTime = 0;
            ErrorCode = 0;
            Channels = new System.Collections.ArrayList();
        }
    }

    [Serializable()]
    public class SDTimingDiag
    {
        [Serializable()]
        public class SDChannelTiming
        {
            public string PNName;
            public bool Valid;
            public int ValidData;
            public int ValidDataCounter;
        }

        public int Timebase;
        public int SamplingEff;
        public SDChannelTiming[] Channels;

        public SDTimingDiag()
        {
            // Allocates a fixed fifty slots, each null until an SDChannelTiming is stored; the
            // array does not grow.
            Channels = new SDChannelTiming[50];
        }
    }
  
    [Serializable()]
    public class CFCCreateAddressbookArgs
    {
        /// <summary>
        /// Serialized with the rest of the args, so the object assigned here must itself be
        /// serializable or a remoting reference, or serialization fails.
        /// </summary>
        public IQualeliaCFCProgressReporter Progress;
        public int Id;
        public string BgtName;
        public string BgName;
        public string PartnerName;
        public string SoftwareVersion;
        public string ProcessorList;
        public int Timeout;
        public bool MacroFilter;
        public object ExtraSettings;

        public CFCCreateAddressbookArgs()
        {
        }
    }

    [Serializable()]
    public class AddressbookArgs
    {
        public int Id;
        public object Settings;

        public AddressbookArgs(int id)
        {
            Id = id;
            // Settings starts null; only the id is required.
            Settings = null;
        }
    }

    [Serializable()]
    public class S7AnaArgs
    {
        public int DeviceNr;
        public object Config;
        /// <summary>
        /// Config and Callback are serialized with the args, so their objects must be serializable
        /// or remoting references.
        /// </summary>
        public IQualeliaCallback Callback;

        public S7AnaArgs(int deviceNr, object config, IQualeliaCallback cb)
        {
            DeviceNr = deviceNr;
            Config = config;
            Callback = cb;
        }
    }

    [Serializable()]
    public class GinaConfigArgs
    {
        public int DeviceType;
        public string IpAddress;
        public string[] FileNames;
        public string[] ConfigFiles;

        /// <summary>
        /// FileNames and ConfigFiles are left null by the constructor.
        /// </summary>
        public GinaConfigArgs(int devType, string ipAddress) 
        {
            DeviceType = devType;
            IpAddress = ipAddress;
        }
    }

    [Serializable()]
    public class CibaCaptureCAMCameraInfo
    {
        public qualeliaCaptureCameraStatus Status;
        public float Framerate;
        public string Name;

        public CibaCaptureCAMCameraInfo(qualeliaCaptureCameraStatus status, float fps, string name)
        {
            Status = status;
            Framerate = fps;
            Name = name;
        }
    }

    [Serializable()]
    public class CibaCaptureCAMServerInfo
    {
        public int LicensedCameras;
        /// <summary>
        /// There is no constructor, so Cameras is null until assigned, and nothing here ties its
        /// length to LicensedCameras.
        /// </summary>
        public CibaCaptureCAMCameraInfo[] Cameras;
    }

    [Serializable()]
    public class TechnostringDiagnoseException: System.ApplicationException
	{
        public string ClientName;

		/// <summary>
		/// Calls the base constructor without a message; the text comes from the Message override
		/// instead.
		/// </summary>
		public TechnostringDiagnoseException(string clientName) : base()
		{
		    ClientName = clientName;
		}

        public override string Message
		{
            // Built on each read; for example ClientName "ws1" gives "ws1 is already configuring
            // the diagnose", and a null name gives the sentence with nothing before it.
            get { return ClientName + " is already configuring the diagnose"; }
		}

		#region implement ISerializable
		/// <summary>
		/// The formatter calls this when the exception is deserialized. It reads ClientName under
		/// the same key that GetObjectData writes, so the two keys must stay identical.
		/// </summary>
		protected TechnostringDiagnoseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
            ClientName = info.GetString("ClientName");
		}

		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// The base call stores the standard exception data first, and ClientName is added
			// alongside it.
			base.GetObjectData(info, context);
            info.AddValue("ClientName", ClientName);
		}
		#endregion
	}
}
