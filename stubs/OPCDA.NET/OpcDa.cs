// Stand-in for the OPC DA .NET wrapper (namespaces OPC, OPC.Common, OPCDA.NET): OPC DA servers are
// COM/DCOM servers of other vendors, none of which is present here. It holds only the members the
// IO configuration calls: browsing finds no server, connecting reports "class not registered".
using System;
using System.Runtime.InteropServices;

namespace OPC.Common
{
	/// <summary>The computer and account an OPC server is reached with.</summary>
	[Serializable]
	public class Host
	{
		public string HostName = string.Empty;
		public string Domain = string.Empty;
		public string UserName = string.Empty;
		public string Password = string.Empty;

		public Host()
		{
		}

		public Host(string hostName)
		{
			HostName = hostName ?? string.Empty;
		}
	}
}

namespace OPC
{
	/// <summary>Lists the OPC DA servers registered on a computer.</summary>
	public class OpcServerBrowser
	{
		private readonly OPC.Common.Host host;

		public OpcServerBrowser()
			: this(new OPC.Common.Host())
		{
		}

		public OpcServerBrowser(OPC.Common.Host host)
		{
			this.host = host;
		}

		/// <summary>the ProgIDs of the registered servers: none are registered here</summary>
		public void GetServerList(out string[] serverList)
		{
			serverList = new string[0];
		}
	}
}

namespace OPCDA.NET
{
	public static class HRESULTS
	{
		public const int S_OK = 0;
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

		public static bool Failed(int hr)
		{
			return hr < 0;
		}

		public static bool Succeeded(int hr)
		{
			return hr >= 0;
		}
	}

	/// <summary>An item to add to an OPC group.</summary>
	public class OPCItemDef
	{
		public string ItemID;
		public bool Active;
		public int HandleClient;
		public VarEnum RequestedDataType;

		public OPCItemDef(string itemID, bool active, int handleClient, VarEnum requestedDataType)
		{
			ItemID = itemID;
			Active = active;
			HandleClient = handleClient;
			RequestedDataType = requestedDataType;
		}
	}

	/// <summary>The value of an item read from a server.</summary>
	public class OPCItemState
	{
		public int HandleClient;
		public int Error;
		public object DataValue;
		public short Quality;
		public long TimeStamp;
	}

	/// <summary>Connection to one OPC DA server.</summary>
	public class OpcServer
	{
		private string progId;
		private bool connected;

		public string ServerName
		{
			get { return progId; }
		}

		public bool IsConnected
		{
			get { return connected; }
		}

		/// <summary>connects to a server on this computer: no OPC server is registered here</summary>
		public int Connect(string progId)
		{
			return Connect(new OPC.Common.Host(), progId);
		}

		public int Connect(OPC.Common.Host host, string progId)
		{
			this.progId = progId;
			connected = false;
			return HRESULTS.REGDB_E_CLASSNOTREG;
		}

		public void Disconnect()
		{
			connected = false;
		}
	}
}
