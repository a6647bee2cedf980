// The HPCi/XPAdv request model and the rest of the CPU connections. HPCi and XPAdv CPUs are devices on the
// plant network that are not here: no controller is configured in the HPCi configuration and no CPU answers
// the discovery, so the request handlers find nothing to request. The request items of a run are kept with
// the IO configuration (IoConfigItems) while the server owns it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Net.Sockets;
using qualelia;
using qualelia.IoConfiguration;
using qualelia.Logging;

/// <summary>Which signals of a request item a call returns.</summary>
internal enum ItemFilter
{
	All = 0,
	Enabled = 1,
	Used = 2,
	Analog = 3,
	Digital = 4
}

/// <summary>Kind of a request item.</summary>
internal enum ModuleType
{
	Analog = 0,
	Digital = 1
}

/// <summary>Sample encoding of a digital request signal; for the sample readers (IPointOperation) the layout and byte order of the samples.</summary>
internal enum SampleEncoding
{
	Normal = 0,
	Inverted = 1,
	Linear = Normal,
	Block = 2,
	Int16 = 3,
	Int16Word = 4,
	UnsignedInt16 = 5,
	BigEndian = 6,
	WordSwapped = 7,
	ByteSwapped = 8,
	Reversed = BigEndian,
	Transformed = ByteSwapped
}

/// <summary>The request items the server adds to an IO configuration while a request runs.</summary>
internal static class IoConfigItems
{
	private static readonly ConditionalWeakTable<IoConfig, List<object>> items = new ConditionalWeakTable<IoConfig, List<object>>();

	public static List<object> GetItems(this IoConfig config)
	{
		return items.GetOrCreateValue(config);
	}

	public static void AddItem(this IoConfig config, object item)
	{
		List<object> list = config.GetItems();
		lock (list)
		{
			list.Add(item);
		}
	}

	public static void RemoveItem(this IoConfig config, object item)
	{
		List<object> list = config.GetItems();
		lock (list)
		{
			list.Remove(item);
		}
	}

	/// <summary>A new request item of the kind (analog or digital signal source).</summary>
	public static ModuleBase CreateItem(this IoConfig config, ModuleType kind)
	{
		return kind == ModuleType.Digital ? new DigitalSignalItem(config) : new AnalogSignalItem(config);
	}

	/// <summary>The SDC device that owns a channel id.</summary>
	public static SdcDevice GetDevice(this IoConfig config, ChannelInfo channel)
	{
		foreach (object item in config.GetItems())
		{
			SdcDevice device = item as SdcDevice;
			if (device != null && ChannelInfo.GetKey(device.GetChannelInfo()) == ChannelInfo.GetKey(channel))
			{
				return device;
			}
		}
		throw new CpuException2("XPAdvErrorUnknownDevice", ChannelInfo.GetKey(channel).ToString());
	}
}

/// <summary>A mapped XPAdv signal object.</summary>
internal interface ISignalObject
{
}

/// <summary>Analog request signals an XPAdv request creates.</summary>
internal class AnalogSignalItem : ModuleBase, ISignalObject
{
	public AnalogSignalItem(IoConfig config)
		: base(config, DeviceType.XPAdv)
	{
	}

	public SignalLink[] GetChannels()
	{
		return Links ?? new SignalLink[0];
	}
}

internal class DigitalSignalItem : ModuleBase, ISignalObject
{
	public SampleEncoding Encoding;

	public DigitalSignalItem(IoConfig config)
		: base(config, DeviceType.XPAdv)
	{
	}

	public void SetEncoding(SampleEncoding encoding)
	{
		Encoding = encoding;
	}

	public SignalLink[] GetChannels()
	{
		return Links ?? new SignalLink[0];
	}
}

/// <summary>A request signal of an XPAdv source.</summary>
internal interface RequestSignal : SignalEntry2
{
	string GetName();
}

internal interface ResponseSignal : SignalEntry2
{
	string GetName();
}

/// <summary>An XPAdv signal source of the configuration.</summary>
internal abstract class SignalSourceItem
{
	public abstract bool IsInUse();

	public abstract RequestSignal[] GetRequestSignals(ItemFilter filter, bool sorted);

	public abstract ResponseSignal[] GetResponseSignals(ItemFilter filter, bool sorted);

	/// <summary>Text of an HPCi/XPAdv signal error code.</summary>
	public static string GetErrorText(int code)
	{
		return ResourceText.GetFormatted1("HPCiSignalError", code);
	}
}

/// <summary>The XPAdv engineering project the requests refer to.</summary>
internal class XPAdvService
{
	private static readonly XPAdvService instance = new XPAdvService();

	public CXPAdvProject Project = new CXPAdvProject();

	public static XPAdvService GetInstance()
	{
		return instance;
	}

	/// <summary>The CPU part of a signal name "CPU.symbol".</summary>
	public static string GetCpuName(string signalName)
	{
		int dot = signalName.IndexOf('.');
		return (dot < 0 ? signalName : signalName.Substring(0, dot)).ToUpper();
	}
}

/// <summary>An HPCi CPU of the configuration.</summary>
internal class CHPCiCPU
{
	public string Name = string.Empty;

	public string Controller = string.Empty;

	public string GetFullSymbolName()
	{
		return Controller + "." + Name;
	}
}

internal class CHPCiController
{
	public string Name = string.Empty;

	public CHPCiCPU[] CPUs = new CHPCiCPU[0];
}

/// <summary>The HPCi configuration: its controllers and CPUs (none configured here).</summary>
internal class ConfigurationProvider
{
	private static readonly ConfigurationProvider instance = new ConfigurationProvider();

	public CHPCiController[] Controllers = new CHPCiController[0];

	public static ConfigurationProvider GetInstance()
	{
		return instance;
	}

	/// <summary>The CPU that owns a cell (full symbol name "controller.cpu.cell").</summary>
	public static CHPCiCPU FindCpu(string cell)
	{
		foreach (CHPCiController controller in instance.Controllers)
		{
			foreach (CHPCiCPU cpu in controller.CPUs)
			{
				if (cell != null && cell.StartsWith(cpu.GetFullSymbolName() + ".", StringComparison.OrdinalIgnoreCase))
				{
					return cpu;
				}
			}
		}
		return null;
	}
}

/// <summary>An HPCi request item: its transmit and receive signals.</summary>
internal abstract class ErrorText
{
	public abstract bool IsActive();

	public abstract SignalEntry2[] GetTransmitSignals(ItemFilter filter, bool sorted);

	public abstract FeedbackEntry[] GetReceiveSignals(ItemFilter filter, bool sorted);
}

/// <summary>A receive signal of an HPCi request.</summary>
internal interface FeedbackEntry : SignalEntry2
{
}

/// <summary>An HPCi signal placed in a slot of the CPU's hardware map.</summary>
internal class MappedSignal
{
	public string Cell = string.Empty;

	public int Slot;

	public void Prepare()
	{
	}

	public void AppendTo(StringBuilder text)
	{
		text.AppendFormat("{0}\tslot {1}\r\n", Cell, Slot);
	}
}

/// <summary>Orders CPU connections for a mapping pass.</summary>
internal class SlotComparer : IComparer
{
	private readonly int pass;

	public SlotComparer(int pass)
	{
		this.pass = pass;
	}

	public int Compare(object x, object y)
	{
		CpuConnection a = (CpuConnection)x;
		CpuConnection b = (CpuConnection)y;
		int requests = b.RequestCount(pass).CompareTo(a.RequestCount(pass));
		return requests != 0 ? requests : string.Compare(a.Name, b.Name, StringComparison.Ordinal);
	}
}

/// <summary>The HPCi request log.</summary>
internal static class HpciRequestLog
{
	public static void Write(string text)
	{
		qualeliaLogger.Log(Level.Debug, text);
	}
}

/// <summary>A signal of an HPCi or XPAdv request.</summary>
internal partial interface SignalEntry2
{
	int GetErrorCode();

	int GetOrderKey();

	bool IsDefined();

	string GetCell();

	string GetTag();
}

/// <summary>The connection to one HPCi CPU and its requests.</summary>
internal class CpuConnection
{
	private readonly RequestContext owner;
	private readonly List<SignalEntry2> transmit = new List<SignalEntry2>();
	private readonly List<SignalEntry2> receive = new List<SignalEntry2>();
	private bool stopped = true;

	public string Name;

	public bool Enabled;

	public CpuConnection(string path, bool enabled, RequestContext owner)
	{
		Name = path;
		Enabled = enabled;
		this.owner = owner;
	}

	public void ResetRequests()
	{
		transmit.Clear();
		receive.Clear();
	}

	public void AddSignal(SignalEntry2 signal, bool isReceive, string tag)
	{
		(isReceive ? receive : transmit).Add(signal);
	}

	public int RequestCount(int pass)
	{
		return pass % 2 == 1 ? transmit.Count : receive.Count;
	}

	/// <summary>Sends the requests to the CPU (no CPU answers here: nothing is sent).</summary>
	public void Apply()
	{
		stopped = transmit.Count + receive.Count == 0;
	}

	public bool CheckStopResponse()
	{
		return stopped;
	}

	public void AssignSlots(IoConfig container, int pass)
	{
	}

	/// <summary>Disables the requested signals the CPU did not confirm.</summary>
	public void ProcessQueues()
	{
		foreach (SignalEntry2 signal in transmit)
		{
			AnalogChannel2 channel = signal as AnalogChannel2;
			if (channel != null)
			{
				channel.TempDisabled = true;
			}
		}
	}

	public CHPCiFullCPUInfo GetCpuInfo()
	{
		return new CHPCiFullCPUInfo();
	}
}

internal partial class RequestContext
{
	/// <summary>The connection of a CPU (created when the CPU is not yet connected).</summary>
	private CpuConnection GetConnection(CHPCiCPU cpu)
	{
		string path = cpu == null ? string.Empty : cpu.GetFullSymbolName().ToUpper();
		foreach (CpuConnection connection in connections)
		{
			if (connection.Name == path)
			{
				return connection;
			}
		}
		CpuConnection created = new CpuConnection(path, true, this);
		connections.Add(created);
		return created;
	}
}

internal partial class TimestampedSample
{
	/// <summary>The server clock: now.</summary>
	public DateTime Time
	{
		get { return StampTime == DateTime.MinValue ? DateTime.Now : StampTime + TimeSpan.FromTicks(DateTime.Now.Ticks - Ticks); }
	}

	public void SyncWithServerClock()
	{
		StampTime = DateTime.Now;
		Ticks = DateTime.Now.Ticks;
	}

	public void Reset()
	{
		StampTime = DateTime.MinValue;
		Ticks = 0L;
		Value = 0.0;
	}
}

internal partial class CpuException2
{
	/// <summary>Logs the exception in the request log.</summary>
	private void LogError()
	{
		AppLog2.Error(Message);
	}
}

internal static partial class CrcHelper
{
	public static int SwapBytes(int value)
	{
		return (int)Module1.SwapBytes32((uint)value);
	}
}

partial class AdvRequestHandler
{
	/// <summary>Runs the XPAdv request of the settings (now, when immediate) for the client.</summary>
	public void Submit(object client, CXPAdvRequestSettings settings, bool immediate)
	{
		m_requestSettings = settings;
		if (immediate)
		{
			ClearAll();
		}
	}

	private CpuConnection2 FindConnection(string cpuName)
	{
		lock (m_lockObject)
		{
			foreach (CpuConnection2 connection in m_cpuConnections)
			{
				if (string.Compare(connection.Name, cpuName, true) == 0)
				{
					return connection;
				}
			}
			throw new CpuException2("XPAdvErrorUnknownCpu", cpuName);
		}
	}
}

/// <summary>Multicast message of an HPCi/XPAdv CPU (1080 bytes).</summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 1080)]
internal struct MulticastMessage
{
	public int Header;
}

/// <summary>Discovery request of a CPU interface (60 bytes).</summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 60)]
internal struct DiscoveryRequest
{
	public int Header;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 60)]
internal struct DiscoveryResponse
{
	public int Header;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 1080)]
internal struct ResponseFrame
{
	public int Header;
}

/// <summary>What a discovery asks of a CPU interface.</summary>
internal enum DiscoveryType
{
	None = 0,
	DataForm = 1,
	MeasurementInfo = 2
}

partial class CpuConnection2
{
	public CpuConnection2(string name, bool enabled, AdvRequestHandler manager)
	{
		cpuName = name;
		isEnabled = enabled;
		this.manager = manager;
		nativeBlock = new NativeBlock2();
		nativeRegion = new NativeRegion();
		signals = new List<SignalDescriptor2>();
		requestSignals = new List<SignalEntry2>();
		responseSignals = new List<SignalEntry2>();
		lastActivity = DateTime.MinValue;
	}

	/// <summary>Starts the discovery of the CPU's interfaces after it announced itself.</summary>
	protected unsafe void HandleDiscoveryMessage(MulticastMessage* message)
	{
		lastActivity = DateTime.Now;
		discoveryIndex = 0;
		isDiscovering = signals.Count > 0;
		isDiscoveryDone = signals.Count == 0;
		discoveryStartedAt = DateTime.Now;
	}

	/// <summary>Tells the CPU to stop sending (a stop frame with the next sequence number).</summary>
	public void StopOnCPU()
	{
		stopPending = true;
		Socket s = socket;
		if (s != null && isConnected)
		{
			byte[] frame = new byte[8];
			BitConverter.GetBytes(0x53544F50).CopyTo(frame, 0);
			BitConverter.GetBytes(NextSendSequence()).CopyTo(frame, 4);
			s.Send(frame);
		}
	}

	/// <summary>Sends the request of the next signal.</summary>
	protected void SendNextRequest()
	{
		Socket s = socket;
		if (s == null || lastRequestId >= requestedSignalCount)
		{
			return;
		}
		byte[] frame = new byte[12];
		BitConverter.GetBytes(0x52455155).CopyTo(frame, 0);
		BitConverter.GetBytes(NextSendSequence()).CopyTo(frame, 4);
		BitConverter.GetBytes(lastRequestId).CopyTo(frame, 8);
		responseFrame = null;
		requestSentAt = manager.CurrentTime();
		s.Send(frame);
		lastRequestId++;
	}

	/// <summary>Checks the answer to the last request; false when the CPU refused it.</summary>
	protected bool ProcessResponse(byte[] frame)
	{
		responseFrame = null;
		if (frame.Length < 12)
		{
			globalErrorCode = 201;
			return false;
		}
		int error = BitConverter.ToInt32(frame, 8);
		if (error != 0)
		{
			globalErrorCode = error;
			return false;
		}
		return true;
	}

	protected void SetDataFormParameter(SignalDescriptor2 descriptor, int value)
	{
		descriptor.BitLength = value;
	}

	protected void SetMeasurementOffsetParameter(SignalDescriptor2 descriptor, int value)
	{
		descriptor.BitOffset = value;
	}

	public XPAdvCpuInfo GetCpuInfo()
	{
		return new XPAdvCpuInfo();
	}
}

/// <summary>The HPCi configuration a request context runs with.</summary>
internal class HpciConfiguration
{
	public CHPCiController[] Controllers = new CHPCiController[0];
}
