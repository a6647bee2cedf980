// Stand-in for the OPC DA .NET wrapper (namespaces OPC, OPC.Common, OPCDA, OPCDA.NET; assembly OPCDA.NET) and the OPC servers it
// reaches, which are not here. The servers and their items come from a plain text file named by the appSetting
// "OpcItemFile" (or the environment variable QUALELIA_OPC_ITEMS), one item a line:
//     <server prog id>/<item id> = <value>      e.g.  Sim.Server.1/Line1.Speed = 12.5
// Item ids are split at '.' into branches for browsing. The file is read again whenever it changes, and a
// group reports the changed values of its items at its update rate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using OPC.Common;

namespace OPC
{
	public enum OPCACCESSRIGHTS
	{
		OPC_READABLE = 1,
		OPC_WRITEABLE = 2
	}
}

namespace OPCDA
{
	public enum OPCDATASOURCE
	{
		OPC_DS_CACHE = 1,
		OPC_DS_DEVICE = 2
	}

	public enum OPCNAMESPACETYPE
	{
		OPC_NS_HIERARCHIAL = 1,
		OPC_NS_FLAT = 2
	}

	public enum OPCBROWSETYPE
	{
		OPC_BRANCH = 1,
		OPC_LEAF = 2,
		OPC_FLAT = 3
	}

	/// <summary>Status of an OPC server: eServerState 1 = running (the only state a reachable stand-in server has).</summary>
	public class SrvStatus
	{
		public int eServerState;
	}

	public enum OPCBROWSEDIRECTION
	{
		OPC_BROWSE_UP = 1,
		OPC_BROWSE_DOWN = 2,
		OPC_BROWSE_TO = 3
	}
}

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
	using OPC.Common;


	/// <summary>Lists the OPC servers of a computer.</summary>
	public class OpcServerBrowser
	{
		private readonly Host host;

		public OpcServerBrowser()
			: this(new Host())
		{
		}

		public OpcServerBrowser(Host host)
		{
			this.host = host;
		}

		public void GetServerList(out string[] servers)
		{
			// The host given to the browser is ignored here: the list is always the servers named
			// in the item file, while the real browser asks the named computer for its registered
			// servers.
			servers = OPCDA.NET.ItemSource.ServerNames();
		}
	}
}

namespace OPCDA.NET
{
	using OPC;
	using OPCDA;

	public static class HRESULTS
	{
		public const int S_OK = 0;
		public const int S_FALSE = 1;
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int OPC_E_UNKNOWNITEMID = unchecked((int)0xC0040007);
		public const int OPC_E_INVALIDHANDLE = unchecked((int)0xC0040001);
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

	[Serializable]
	public class OPCException : Exception
	{
		public int hResult;

		public OPCException(int hr, string message)
			: base(message)
		{
			hResult = hr;
		}

		protected OPCException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}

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

	public class OPCItemResult
	{
		public int Error;
		public int HandleServer;
		public VarEnum CanonicalDataType;
		public OPCACCESSRIGHTS AccessRights;
	}

	public class OPCItemState
	{
		public int HandleClient;
		public object DataValue;
		public int Error;
		public short Quality;
		public long TimeStamp;
	}

	public class ItemPropertyData
	{
		public int PropertyID;
		public object Data;
		public int Error;
	}

	public class DataChangeEventArgs : EventArgs
	{
		public OPCItemState[] sts;
	}

	public class ShutdownRequestEventArgs : EventArgs
	{
		public string shutdownReason;
	}

	public delegate void DataChangeEventHandler(object sender, DataChangeEventArgs e);

	public delegate void ShutdownRequestEventHandler(object sender, ShutdownRequestEventArgs e);

	/// <summary>The item file: server prog id → item id → value.</summary>
	public static class ItemSource
	{
		private static readonly object sync = new object();
		private static string fileName;
		private static DateTime lastWrite = DateTime.MinValue;
		private static Dictionary<string, SortedDictionary<string, string>> servers = new Dictionary<string, SortedDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

		public static string FileName
		{
			get
			{
				if (fileName == null)
				{
					fileName = ConfigurationManager.AppSettings["OpcItemFile"];
					if (string.IsNullOrEmpty(fileName))
						fileName = Environment.GetEnvironmentVariable("QUALELIA_OPC_ITEMS");
				}
				return fileName;
			}
			set
			{
				lock (sync)
				{
					fileName = value;
					lastWrite = DateTime.MinValue;
				}
			}
		}

		private static Dictionary<string, SortedDictionary<string, string>> Refresh()
		{
			string file = FileName;
			lock (sync)
			{
				if (string.IsNullOrEmpty(file) || !File.Exists(file) || File.GetLastWriteTimeUtc(file) == lastWrite)
					return servers;
				Dictionary<string, SortedDictionary<string, string>> read = new Dictionary<string, SortedDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
				foreach (string raw in File.ReadAllLines(file))
				{
					string line = raw.Trim();
					int slash = line.IndexOf('/');
					int eq = line.IndexOf('=');
					if (line.StartsWith("#") || slash <= 0 || eq < slash)
						continue;
					string server = line.Substring(0, slash).Trim();
					SortedDictionary<string, string> items;
					if (!read.TryGetValue(server, out items))
						read[server] = items = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					items[line.Substring(slash + 1, eq - slash - 1).Trim()] = line.Substring(eq + 1).Trim();
				}
				servers = read;
				lastWrite = File.GetLastWriteTimeUtc(file);
				return servers;
			}
		}

		public static string[] ServerNames()
		{
			return new List<string>(Refresh().Keys).ToArray();
		}

		public static SortedDictionary<string, string> Items(string server)
		{
			SortedDictionary<string, string> items;
			return Refresh().TryGetValue(server, out items) ? items : null;
		}

		/// <summary>The value of an item as a float when it reads as a number, else as text.</summary>
		public static object Value(string text)
		{
			float number;
			if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return number;
			return text;
		}
	}

	/// <summary>A connection to an OPC server of the item file.</summary>
	public class OpcServer
	{
		private string progId;
		private string position = string.Empty;
		private readonly List<OpcGroup> groups = new List<OpcGroup>();

		public event ShutdownRequestEventHandler ShutdownRequested;

		internal SortedDictionary<string, string> Items
		{
			get
			{
				SortedDictionary<string, string> items = progId == null ? null : ItemSource.Items(progId);
				if (items == null)
					throw new OPCException(HRESULTS.E_FAIL, "OPC server " + progId + " is not available");
				return items;
			}
		}

		public string ServerName
		{
			get { return progId; }
		}

		public bool IsConnected
		{
			get { return progId != null; }
		}

		public int Connect(string serverProgID)
		{
			return Connect(new Host(), serverProgID);
		}

		/// <summary>Connects to a server of the item file; REGDB_E_CLASSNOTREG for one it does not name.</summary>
		public int Connect(Host host, string serverProgID)
		{
			// The host and its account are ignored; a server is found only by its prog id in the
			// item file. A server the file does not name gives REGDB_E_CLASSNOTREG here, as an
			// unregistered class would.
			if (ItemSource.Items(serverProgID) == null)
				return HRESULTS.REGDB_E_CLASSNOTREG;
			progId = serverProgID;
			return HRESULTS.S_OK;
		}

		/// <summary>S_OK and state running while connected to a server the item file names; E_FAIL otherwise.</summary>
		public int GetStatus(out OPCDA.SrvStatus status)
		{
			status = new OPCDA.SrvStatus();
			if (progId == null || ItemSource.Items(progId) == null)
				return HRESULTS.E_FAIL;
			status.eServerState = 1;
			return HRESULTS.S_OK;
		}

		public void Disconnect()
		{
			foreach (OpcGroup group in groups.ToArray())
				group.Remove(false);
			progId = null;
		}

		/// <summary>Tells the clients that the server goes away.</summary>
		public void Shutdown(string reason)
		{
			ShutdownRequestEventHandler handler = ShutdownRequested;
			if (handler != null)
				handler(this, new ShutdownRequestEventArgs { shutdownReason = reason });
		}

		public OPCNAMESPACETYPE QueryOrganization()
		{
			foreach (string id in Items.Keys)
				if (id.IndexOf('.') >= 0)
					return OPCNAMESPACETYPE.OPC_NS_HIERARCHIAL;
			return OPCNAMESPACETYPE.OPC_NS_FLAT;
		}

		public int ChangeBrowsePosition(OPCBROWSEDIRECTION direction, string name)
		{
			switch (direction)
			{
				case OPCBROWSEDIRECTION.OPC_BROWSE_UP:
					if (position.Length == 0)
						return HRESULTS.E_FAIL;
					int dot = position.LastIndexOf('.');
					position = dot < 0 ? string.Empty : position.Substring(0, dot);
					return HRESULTS.S_OK;
				case OPCBROWSEDIRECTION.OPC_BROWSE_DOWN:
					string down = position.Length == 0 ? name : position + "." + name;
					foreach (string id in Items.Keys)
						if (id.StartsWith(down + ".", StringComparison.OrdinalIgnoreCase))
						{
							position = down;
							return HRESULTS.S_OK;
						}
					return HRESULTS.E_FAIL;
				default:
					// OPC_BROWSE_TO takes any name without checking that such a branch exists,
					// while a real server rejects an unknown position.
					position = name ?? string.Empty;
					return HRESULTS.S_OK;
			}
		}

		/// <summary>Names of the branches or leaves below the current position that match the filter.</summary>
		public int Browse(OPCBROWSETYPE type, string filter, VarEnum dataType, OPCACCESSRIGHTS access, out ArrayList names)
		{
			// The dataType and access arguments are ignored, so every item passes them; an OPC DA
			// server filters the names on both.
			names = new ArrayList();
			string prefix = position.Length == 0 ? string.Empty : position + ".";
			foreach (string id in Items.Keys)
			{
				if (!id.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
					continue;
				string rest = id.Substring(prefix.Length);
				int dot = rest.IndexOf('.');
				string name = type == OPCBROWSETYPE.OPC_FLAT ? id : dot < 0 ? rest : rest.Substring(0, dot);
				bool isLeaf = type == OPCBROWSETYPE.OPC_FLAT || dot < 0;
				if ((type == OPCBROWSETYPE.OPC_BRANCH) == isLeaf && type != OPCBROWSETYPE.OPC_FLAT)
					continue;
				if (!Matches(name, filter) || names.Contains(name))
					continue;
				names.Add(name);
			}
			return names.Count > 0 ? HRESULTS.S_OK : HRESULTS.S_FALSE;
		}

		private static bool Matches(string name, string filter)
		{
			if (string.IsNullOrEmpty(filter) || filter == "*")
				return true;
			string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(filter).Replace("\\*", ".*").Replace("\\?", ".") + "$";
			return System.Text.RegularExpressions.Regex.IsMatch(name, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		}

		public string GetItemID(string name)
		{
			string id = position.Length == 0 ? name : position + "." + name;
			if (!Items.ContainsKey(id))
				throw new OPCException(HRESULTS.OPC_E_UNKNOWNITEMID, "Unknown item " + id);
			return id;
		}

		/// <summary>Properties of an item: 1 = data type, 2 = value, 5 = access rights, 101 = description (the item id).</summary>
		public int GetItemProperties(string itemID, int[] propertyIDs, out ItemPropertyData[] data)
		{
			data = new ItemPropertyData[propertyIDs.Length];
			string value;
			if (!Items.TryGetValue(itemID, out value))
				return HRESULTS.OPC_E_UNKNOWNITEMID;
			for (int i = 0; i < propertyIDs.Length; i++)
			{
				object item = ItemSource.Value(value);
				ItemPropertyData property = new ItemPropertyData { PropertyID = propertyIDs[i] };
				// Only properties 1, 2, 5 and 101 are answered. Quality (3), timestamp (4) and
				// scan rate (6) get E_FAIL here, though an OPC DA server supplies them for every
				// item. Property 101 gives the item id instead of a description.
				switch (propertyIDs[i])
				{
					case 1: property.Data = (short)(item is float ? VarEnum.VT_R4 : VarEnum.VT_BSTR); break;
					case 2: property.Data = item; break;
					case 5: property.Data = (int)OPCACCESSRIGHTS.OPC_READABLE; break;
					case 101: property.Data = itemID; break;
					default: property.Error = HRESULTS.E_FAIL; break;
				}
				data[i] = property;
			}
			return HRESULTS.S_OK;
		}

		public OpcGroup AddGroup(string name, bool active, int updateRate, int clientHandle)
		{
			int result;
			return AddGroup(name, active, updateRate, clientHandle, out result);
		}

		public OpcGroup AddGroup(string name, bool active, int updateRate, int clientHandle, out int result)
		{
			OpcGroup group = new OpcGroup(this, name, active, updateRate);
			groups.Add(group);
			result = HRESULTS.S_OK;
			return group;
		}

		internal void RemoveGroup(OpcGroup group)
		{
			groups.Remove(group);
		}

		public int GetLocaleID(out int localeID)
		{
			// Always the invariant culture's LCID, not a locale set on the server.
			localeID = CultureInfo.InvariantCulture.LCID;
			return HRESULTS.S_OK;
		}
	}

	/// <summary>A group of items of a server, read on demand or reported at the update rate.</summary>
	public class OpcGroup
	{
		private readonly OpcServer server;
		private readonly Dictionary<int, OPCItemDef> items = new Dictionary<int, OPCItemDef>();
		private readonly Dictionary<int, object> lastValues = new Dictionary<int, object>();
		private int nextHandle = 1;
		private Timer timer;

		public string Name;
		public bool Active;
		public int UpdateRate;

		public event DataChangeEventHandler DataChanged;

		internal OpcGroup(OpcServer server, string name, bool active, int updateRate)
		{
			this.server = server;
			Name = name;
			Active = active;
			UpdateRate = Math.Max(updateRate, 100);
		}

		public int AddItems(OPCItemDef[] definitions, out OPCItemResult[] results)
		{
			results = new OPCItemResult[definitions.Length];
			bool failed = false;
			lock (items)
			{
				for (int i = 0; i < definitions.Length; i++)
				{
					string value;
					OPCItemResult result = new OPCItemResult();
					if (server.Items.TryGetValue(definitions[i].ItemID, out value))
					{
						result.HandleServer = nextHandle++;
						result.CanonicalDataType = ItemSource.Value(value) is float ? VarEnum.VT_R4 : VarEnum.VT_BSTR;
						// Items are always reported as readable only, never writeable, whatever
						// the item is.
						result.AccessRights = OPCACCESSRIGHTS.OPC_READABLE;
						items[result.HandleServer] = definitions[i];
					}
					else
					{
						result.Error = HRESULTS.OPC_E_UNKNOWNITEMID;
						failed = true;
					}
					results[i] = result;
				}
			}
			return failed ? HRESULTS.S_FALSE : HRESULTS.S_OK;
		}

		public int RemoveItems(int[] serverHandles, out int[] errors)
		{
			errors = new int[serverHandles.Length];
			lock (items)
			{
				for (int i = 0; i < serverHandles.Length; i++)
				{
					if (!items.Remove(serverHandles[i]))
						errors[i] = HRESULTS.OPC_E_INVALIDHANDLE;
					lastValues.Remove(serverHandles[i]);
				}
			}
			return HRESULTS.S_OK;
		}

		public int Read(OPCDATASOURCE source, int[] serverHandles, out OPCItemState[] states)
		{
			states = new OPCItemState[serverHandles.Length];
			SortedDictionary<string, string> values = server.Items;
			lock (items)
			{
				for (int i = 0; i < serverHandles.Length; i++)
				{
					OPCItemDef definition;
					string value;
					// The source argument is ignored, so cache and device reads both give the item
					// file's current value. Each found item has good quality (0xC0) and the local
					// time as its timestamp.
					OPCItemState state = new OPCItemState { TimeStamp = DateTime.Now.ToFileTime() };
					if (items.TryGetValue(serverHandles[i], out definition) && values.TryGetValue(definition.ItemID, out value))
					{
						state.HandleClient = definition.HandleClient;
						state.DataValue = ItemSource.Value(value);
						state.Quality = 0xC0;
					}
					else
					{
						state.Error = HRESULTS.OPC_E_INVALIDHANDLE;
					}
					states[i] = state;
				}
			}
			return HRESULTS.S_OK;
		}

		/// <summary>Starts reporting changed values through DataChanged.</summary>
		public void AdviseIOPCDataCallback()
		{
			timer = new Timer(OnTimer, null, UpdateRate, UpdateRate);
		}

		private void OnTimer(object state)
		{
			DataChangeEventHandler handler = DataChanged;
			if (!Active || handler == null)
				return;
			int[] handles;
			lock (items)
				handles = new List<int>(items.Keys).ToArray();
			OPCItemState[] states;
			try
			{
				Read(OPCDATASOURCE.OPC_DS_CACHE, handles, out states);
			}
			catch (OPCException)
			{
				return;
			}
			List<OPCItemState> changed = new List<OPCItemState>();
			lock (items)
			{
				for (int i = 0; i < handles.Length; i++)
				{
					object last;
					if (!lastValues.TryGetValue(handles[i], out last) || !Equals(last, states[i].DataValue))
					{
						lastValues[handles[i]] = states[i].DataValue;
						changed.Add(states[i]);
					}
				}
			}
			if (changed.Count > 0)
				handler(this, new DataChangeEventArgs { sts = changed.ToArray() });
		}

		public int Remove(bool force)
		{
			if (timer != null)
			{
				timer.Dispose();
				timer = null;
			}
			server.RemoveGroup(this);
			return HRESULTS.S_OK;
		}
	}

	public delegate void RefreshEventHandler(object sender, RefreshEventArgs e);

	public class RefreshEventArgs : EventArgs
	{
		public OPCItemState[] items;
	}

	/// <summary>An active group that reports, every updateRate ms, the items whose value changed (first time: all).</summary>
	public class RefreshGroup : IDisposable
	{
		private readonly OpcGroup group;
		private readonly RefreshEventHandler handler;
		private int nextHandle = 1;

		public RefreshGroup(OpcServer server, int updateRate, RefreshEventHandler handler)
		{
			int result;
			this.handler = handler;
			group = server.AddGroup("Refresh", true, updateRate, 0, out result);
			if (HRESULTS.Failed(result))
				throw new OPCException(result, "AddGroup failed");
			group.DataChanged += OnDataChanged;
			group.AdviseIOPCDataCallback();
		}

		/// <summary>Adds an item; the item's error code (OPC_E_UNKNOWNITEMID for one the server does not have).</summary>
		public int Add(string itemId)
		{
			OPCItemResult[] results;
			int result = group.AddItems(new OPCItemDef[] { new OPCItemDef(itemId, true, nextHandle++, VarEnum.VT_EMPTY) }, out results);
			if (HRESULTS.Failed(result) && (results == null || results.Length == 0))
				return result;
			return results[0].Error;
		}

		private void OnDataChanged(object sender, DataChangeEventArgs e)
		{
			handler(this, new RefreshEventArgs { items = e.sts });
		}

		public void Dispose()
		{
			group.DataChanged -= OnDataChanged;
			group.Remove(false);
		}
	}
}
