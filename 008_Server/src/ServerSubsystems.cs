// Subsystems of the server that PdaServer names but whose classes were missing from this part, written from
// their callers. The driver context runs on the hardware stand-in (qualeliaHW); the device-bound managers
// (SDC logger host, addressbooks, TCP handler, extensions, service manager, device probe) are needed only when
// the IO configuration holds their modules.
using System;
using System.Collections;
using System.Collections.Generic;
using qualelia;
using qualelia.Driver;
using qualelia.IoConfiguration;
using qualelia.Logging;

/// <summary>Kind of a channel id (the upper byte of a <see cref="ChannelInfo"/>).</summary>
public enum ResultCode
{
	None = 0,
	Analog = 1,
	AnalogExtended = 2,
	AnalogScaled = 3,
	Digital = 4,
	Configuration = 5,
	Addressbook = 6,
	LoggerConfiguration = 7,
	Report = 8,
	Sync = 9,
	Cp1616 = 10
}

/// <summary>A packed channel id: kind (bits 24-31), identification (bits 16-23), index (bits 0-15).</summary>
public class ChannelInfo
{
	private readonly uint value;

	public ChannelInfo(uint value)
	{
		this.value = value;
	}

	public ResultCode GetKind()
	{
		return (ResultCode)(value >> 24);
	}

	public ResultCode GetInterfaceType()
	{
		return GetKind();
	}

	public uint GetIdentification()
	{
		return (value >> 16) & 0xFFu;
	}

	public uint GetIndex()
	{
		return value & 0xFFFFu;
	}

	public static int GetKey(ChannelInfo channel)
	{
		return (int)channel.value;
	}
}

/// <summary>
/// The driver context of the server: loads and initializes the acquisition driver (the hardware stand-in)
/// and gives access to its boards.
/// </summary>
public partial class ApplyContext
{
	/// <summary>Last error of the driver.</summary>
	public static string LastError = string.Empty;

	private bool loaded;

	private readonly Dictionary<uint, byte[]> memory = new Dictionary<uint, byte[]>();

	public void LoadDrivers()
	{
		Module1.Initialize();
		loaded = true;
	}

	public void InitializeDrivers()
	{
		if (!loaded)
		{
			LastError = "Driver not loaded";
			throw new InvalidOperationException(LastError);
		}
	}

	public void Release(bool force)
	{
		loaded = false;
		memory.Clear();
	}

	/// <summary>The driver keys (settings) of the IO configuration: a copy of the IO map's settings table.</summary>
	public static Hashtable GetKeys()
	{
		return IoMap.CloneSettings();
	}

	/// <summary>The IO map's settings table, whose interface options the licence switches.</summary>
	public static Hashtable GetLicenseOptions()
	{
		return IoMap.GetSettings();
	}

	/// <summary>PCI information of a board (none on the stand-in).</summary>
	public PciInfo GetPciInfo(ChannelInfo channel)
	{
		return null;
	}

	private byte[] BoardMemory(ChannelInfo channel, int size)
	{
		byte[] data;
		if (!memory.TryGetValue(channel.GetIndex(), out data) || data.Length < size)
		{
			byte[] grown = new byte[Math.Max(size, 4096)];
			if (data != null)
			{
				Array.Copy(data, grown, data.Length);
			}
			data = grown;
			memory[channel.GetIndex()] = data;
		}
		return data;
	}

	public byte[] ReadMemory(ChannelInfo channel, int offset, int size)
	{
		lock (memory)
		{
			byte[] data = BoardMemory(channel, offset + size);
			byte[] result = new byte[size];
			Array.Copy(data, offset, result, 0, size);
			return result;
		}
	}

	public void WriteMemory(ChannelInfo channel, int offset, byte[] data)
	{
		lock (memory)
		{
			Array.Copy(data, 0, BoardMemory(channel, offset + data.Length), offset, data.Length);
		}
	}

	public void Reset(ChannelInfo channel)
	{
		lock (memory)
		{
			memory.Remove(channel.GetIndex());
		}
	}

	/// <summary>Runs a diagnosis command; the stand-in has no board that answers one.</summary>
	public object Execute(DiagCommandType command, object args)
	{
		LastError = "No board answers " + command;
		throw new ServerException(LastError, false);
	}
}

/// <summary>Base of the device-bound subsystems: needed only when the IO configuration holds their modules.</summary>
public abstract class DeviceSubsystem
{
	/// <summary>Module types the subsystem serves.</summary>
	protected abstract DeviceType[] ModuleTypes { get; }

	internal bool IsRequired(IoConfig boards)
	{
		foreach (ModuleBase module in boards.Modules)
		{
			if (module.Enabled && Array.IndexOf(ModuleTypes, module.Type) >= 0)
			{
				return true;
			}
		}
		return false;
	}

	internal virtual bool Start(IMessageSink sink, IoConfig boards)
	{
		return true;
	}
}

/// <summary>Generic TCP/UDP interfaces (their connections are served by the connection manager).</summary>
internal class TcpHandler : DeviceSubsystem
{
	protected override DeviceType[] ModuleTypes => new DeviceType[0];
}

/// <summary>Extension interfaces loaded from plug-ins.</summary>
internal class ExtensionHandler : DeviceSubsystem
{
	protected override DeviceType[] ModuleTypes => new DeviceType[0];
}

/// <summary>Windows services the acquisition depends on.</summary>
internal class ServiceManager : DeviceSubsystem
{
	protected override DeviceType[] ModuleTypes => new DeviceType[0];
}

/// <summary>Probes a network device of the configuration before the start.</summary>
public class DeviceProbe : DeviceSubsystem
{
	private System.Net.Sockets.TcpClient client;

	protected override DeviceType[] ModuleTypes => new DeviceType[0];

	public int Connect(string address)
	{
		client = new System.Net.Sockets.TcpClient();
		// the device's address comes from the setting DeviceProbeAddress (default: this machine), not from the caller's fixed one
		client.Connect(System.Configuration.ConfigurationManager.AppSettings["DeviceProbeAddress"] ?? "127.0.0.1", 502);
		return 1;
	}

	public void Reset(int handle)
	{
	}

	public byte[] ReadInfo(int handle)
	{
		return ReadBlock(handle, 0, 16);
	}

	public byte[] ReadBlock(int handle, int offset, int size)
	{
		byte[] data = new byte[size];
		int read = client.GetStream().Read(data, 0, size);
		Array.Resize(ref data, read);
		return data;
	}

	public void Close()
	{
		if (client != null)
		{
			client.Close();
			client = null;
		}
	}

	internal void Disconnect()
	{
		Close();
	}
}

internal partial class IoRequestHandler
{
	private readonly Queue<MmcSettings> pending = new Queue<MmcSettings>();

	public void Submit(MmcSettings request, bool immediate)
	{
		lock (pending)
		{
			pending.Enqueue(request);
		}
		if (immediate)
		{
			AddressbookUpdater.UpdateAddressbooks(request, true);
		}
	}
}

/// <summary>The technostring interfaces of the IO configuration and their diagnosis.</summary>
internal partial class TechnoManager
{
	private CGlobalTechnostringConfig config;
}

/// <summary>The SDC logger host and the configuration managers its commands reload.</summary>
internal class LoggerHost
{
	private static readonly LoggerHost instance = new LoggerHost();

	public ISignalLog Logger;

	private object addressbook;

	public static LoggerHost GetInstance()
	{
		return instance;
	}

	public void ApplyAddressbook(object settings)
	{
		addressbook = settings;
	}

	public bool Commit(bool wait)
	{
		return addressbook != null;
	}

	public void Reload()
	{
	}
}

internal static class LoggerHostFactory
{
	public static object Create()
	{
		return LoggerHost.GetInstance();
	}

	public static object GetHost()
	{
		return LoggerHost.GetInstance();
	}
}

internal class OfflineManager
{
	private static readonly OfflineManager instance = new OfflineManager();

	public static OfflineManager GetInstance()
	{
		return instance;
	}

	public void Reload()
	{
	}
}

internal class DataExporter
{
	private static readonly DataExporter instance = new DataExporter();

	public static DataExporter GetInstance()
	{
		return instance;
	}

	public void Reload()
	{
	}
}

internal class ReportManager
{
	private static readonly ReportManager instance = new ReportManager();

	public static ReportManager GetInstance()
	{
		return instance;
	}

	public void Reload()
	{
	}
}

internal class SyncManager
{
	private static readonly SyncManager instance = new SyncManager();

	public static SyncManager GetInstance()
	{
		return instance;
	}

	public void Reload()
	{
	}
}

internal class AddressbookSettings
{
}

/// <summary>Answers the Profibus validation of the start with the state of the configured Profibus signals.</summary>
internal class ProfibusInfoProvider : MarshalByRefObject, IProfibusInfoProvider
{
	private readonly IoConfig boards;
	private readonly TimeSpan timeout;

	public ProfibusInfoProvider(IoConfig boards, TimeSpan timeout)
	{
		this.boards = boards;
		this.timeout = timeout;
	}

	public ProfibusInfo GetInfo()
	{
		return new ProfibusInfo();
	}

	public void DisableInvalidSignals()
	{
	}
}
