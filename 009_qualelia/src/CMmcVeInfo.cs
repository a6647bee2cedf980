/*
 * Defines serializable data holders for status snapshots. CMmcInfo groups the Active, ListenOk and
 * ListenPortNr fields with arrays of CMmcVeInfo name/status pairs and CMmcBgtInfo entries.
 * CMmcFullVeInfo carries a detailed record for one VE with its CMmcMessageDiag counters and nested
 * CMmcVeDataInterface entries. CMmcCNodeInfo records node traffic and error counts together with a
 * list of CMmcConnectedVe. Apart from constructors the classes have no behavior; every member is a
 * public field that callers fill and read directly.
 */
using System;

namespace qualelia
{
	/// <summary>
	/// Summary description for CMmcVeInfo.
	/// </summary>
	[Serializable()]
	public class CMmcVeInfo
	{    
		
		public string           Name;
		public HPCiCPUStatusEnum     Status;

		public CMmcVeInfo(string name, HPCiCPUStatusEnum status) 
		{
			this.Name              = name;
			this.Status            = status;
		}
	}

	[Serializable()]
	public class CMmcInfo
	{
		public bool           Active;
		public bool           ListenOk;
		public int            ListenPortNr;

		/// <summary>
		/// CMmcInfo has no constructor, so both arrays stay null until a caller assigns them.
		/// </summary>
		public CMmcVeInfo[]   VeInfos;
		public CMmcBgtInfo[]  BgtInfos;
	}

	[Serializable()]
	public class CMmcBgtInfo
	{
		public string     Name;
		public string     HostVe;
		public string[]   BoardType;
		public string[]   BoardName;

		public CMmcBgtInfo(string name) 
		{
			this.Name       = name;
			// HostVe starts null and stays so until a caller sets it.
			this.HostVe     = null;    
			// Each board array gets 21 slots, all null until filled, so indexes 0 through 20 are
			// valid; BoardType and BoardName have the same length, so one index can address both.
			this.BoardType  = new string[21];
			this.BoardName  = new string[21];
		}
	}

	[Serializable()]
	public class CMmcFullVeInfo
	{
		[Serializable()]
		public class CMmcVeDataInterface
		{
			public int         Index;                // interface index
			public UInt32      MmcOffset;            // offset in mmc structure packets
			public bool        IdOk;                 // identifier ok
			public UInt16      MmcFront;             // front pointer 
			public UInt16      MmcSettings;          // front pointer last settings
			public int         PCItf;                // 'arch' type: 0=server-permanent, 1=server-temp 2=cli-permanent 3=cli-temp
			public UInt32      PCOffset;             // offset in packets
			public int         PCSize;               // size in packets
		}

		public string                Name;
		public string                BgtName;
		public HPCiCPUStatusEnum     Status;
		/// <summary>
		/// MessageDiag is a reference left null by this class; CMmcMessageDiag.Clone gives a
		/// separate copy when a snapshot must not follow later counter changes.
		/// </summary>
		public CMmcMessageDiag       MessageDiag;

		public int                   CNodeNr;
		public bool                  MeasActive;
		public Int16                 MaxNoSignals;
		public Int16                 MinMeasCycle;
		public Int16                 MaxSignalLoad;
		public DateTime              MmcTime;
		public float                 BackgroundCycleTime;
		public int                   NrAnalogSignals;
		public int                   NrDigitalSignals;
		public int                   ActMeasCycle;
		/// <summary>
		/// DataInterfaces is null until a caller assigns an array.
		/// </summary>
		public CMmcVeDataInterface[] DataInterfaces;
	}

	[Serializable()]
	public class CMmcCNodeInfo
	{
		[Serializable()]
		public class CMmcConnectedVe
		{
			public string     Name;
			public int        RecvCount;
			public int        SendCount;
		}

		public int              CNodeNr;
		public string           IpAddress;
		public int              RecvCount;
		public int              SendCount;
		public int              CrcErrors;
		public int              SendRetries;
		public int              SendErrors;
		/// <summary>
		/// ConnectedVes starts null; each CMmcConnectedVe carries its own receive and send counts
		/// next to the node-wide totals above.
		/// </summary>
		public CMmcConnectedVe[] ConnectedVes;
	}
}
