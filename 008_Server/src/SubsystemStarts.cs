// The start-chain members of the device subsystems that PdaServer calls (IsRequired/Start/Connect/Run): each
// looks for its module types in the IO configuration. Their devices (SDC/TDC boards, XPact engineering
// projects, capture servers and cameras, FM458 and DPMS S7 tests, PADT online sessions) are
// not on this machine: a configuration that holds them fails its start with the device's own error.
using System;
using qualelia;

internal static class ModuleTypes
{
	/// <summary>True when an enabled module of one of the types is configured.</summary>
	public static bool Has(IoConfig boards, params DeviceType[] types)
	{
		return boards.Modules.Exists(m => m.IsEnabled() && Array.IndexOf(types, m.GetModuleType()) >= 0);
	}

	/// <summary>The enabled modules of the types, by name.</summary>
	public static string Names(IoConfig boards, params DeviceType[] types)
	{
		return string.Join(", ", boards.Modules.FindAll(m => m.IsEnabled() && Array.IndexOf(types, m.GetModuleType()) >= 0).ConvertAll(m => m.Name).ToArray());
	}

	/// <summary>Reports that the devices of the modules are not reachable and stops the start.</summary>
	public static bool NotReachable(IMessageSink sink, IoConfig boards, params DeviceType[] types)
	{
		string text = ResourceText.GetFormatted1("ErrDeviceNotReachable", Names(boards, types));
		if (sink != null)
		{
			sink.AddMessage(qualeliaMessageType.Error, text);
		}
		return false;
	}
}

internal partial class SdcReportManager
{
	private DeviceType[] ModuleTypeSet => m_isTdc
		? new DeviceType[] { DeviceType.TDC_Data, DeviceType.TDC_Lite, DeviceType.TDC_Request, DeviceType.TDCOnDPMS, DeviceType.TDCOnL2B }
		: new DeviceType[] { DeviceType.SD_Data, DeviceType.SD_Lite, DeviceType.SD_Request };

	public bool IsRequired(IoConfig boards)
	{
		return ModuleTypes.Has(boards, ModuleTypeSet);
	}

	public bool Start(IMessageSink sink, IoConfig boards)
	{
		return ModuleTypes.NotReachable(sink, boards, ModuleTypeSet);
	}
}

internal partial class ProjectLoader
{
	private static readonly DeviceType[] XPactTypes = { DeviceType.XPact, DeviceType.XPactData, DeviceType.XPactRfm, DeviceType.XPactRfmData };

	public bool IsRequired(IoConfig boards)
	{
		return ModuleTypes.Has(boards, XPactTypes);
	}

	public bool Start(IMessageSink sink, IoConfig boards)
	{
		return ModuleTypes.NotReachable(sink, boards, XPactTypes);
	}
}

internal partial class CaptureManager
{
	/// <summary>Connects the capture servers of the configuration; returns whether the start has to wait for them.</summary>
	public bool Connect(IoConfig boards, IMessageSink sink)
	{
		ModuleTypes.NotReachable(sink, boards, DeviceType.qualeliaCaptureHMI);
		throw new CancelledException(false, null, "ErrDeviceNotReachable", ModuleTypes.Names(boards, DeviceType.qualeliaCaptureHMI));
	}
}

internal partial class CameraConnectionRegistry
{
	public bool Connect(IoConfig boards, IMessageSink sink)
	{
		ModuleTypes.NotReachable(sink, boards, DeviceType.qualeliaCaptureCAM);
		throw new CancelledException(false, null, "ErrDeviceNotReachable", ModuleTypes.Names(boards, DeviceType.qualeliaCaptureCAM));
	}
}

internal partial class SequenceScheduler
{
	/// <summary>
	/// Starts a serial Modbus session (ChannelSequence) on the port of each serial link of the configuration:
	/// it polls the link's slave modules as master, or listens as slave. Links switched off (no licence) stay closed.
	/// </summary>
	public bool Start(IoConfig boards, IMessageSink sink)
	{
		StopSequences();
		using (new LockScope(syncLock))
		{
			sequences.Clear();
			foreach (InterfaceNode itf in boards.Interfaces)
			{
				foreach (LinkBase link in itf.Links)
				{
					if (link is SerialLink && link.Enabled)
					{
						ChannelSequence sequence = new ChannelSequence(((SerialLink)link).Settings);
						sequences.Add(sequence);
						sequence.Poll();
						sequence.Bind((SerialLink)link);
					}
				}
			}
		}
		if (sequences.Count != 0)
		{
			StartPolling();
		}
		return true;
	}
}

internal partial class DeviceTestDispatcher
{
	/// <summary>Runs the FM458 tests the configuration asks for before the start.</summary>
	public bool Run(IoConfig boards, IMessageSink sink)
	{
		if (!ModuleTypes.Has(boards, DeviceType.FM458OnDPMS, DeviceType.FM458OnL2B))
		{
			return true;
		}
		return ModuleTypes.NotReachable(sink, boards, DeviceType.FM458OnDPMS, DeviceType.FM458OnL2B);
	}
}

internal partial class DpmsS7TestDispatcher
{
	public bool Run(IoConfig boards, IMessageSink sink)
	{
		if (!ModuleTypes.Has(boards, DeviceType.DpmsS7Req, DeviceType.DpmsS7ReqDig512))
		{
			return true;
		}
		return ModuleTypes.NotReachable(sink, boards, DeviceType.DpmsS7Req, DeviceType.DpmsS7ReqDig512);
	}
}

internal partial class PadtOnlineFacade
{
	public bool Start(IoConfig boards, IMessageSink sink)
	{
		if (!ModuleTypes.Has(boards, DeviceType.OpenPcs))
		{
			return true;
		}
		return ModuleTypes.NotReachable(sink, boards, DeviceType.OpenPcs);
	}
}

internal partial class PlaybackSession
{
	/// <summary>Starts playing the recorded file of a playback module.</summary>
	public void Start(IoConfig boards, IMessageSink sink)
	{
		settings = boards;
		playbackDevice = sink;
		if (ModuleTypes.Has(boards, DeviceType.Playback))
		{
			ModuleTypes.NotReachable(sink, boards, DeviceType.Playback);
		}
	}
}

internal partial class NetworkWatchdog
{
	private int telegramCounter;

	/// <summary>Telegram "PDA;machine;project;running;counter" in the watchdog's code page.</summary>
	protected byte[] BuildTextPayload()
	{
		PdaServer server = PdaServer.Instance;
		string text = string.Format("PDA;{0};{1};{2};{3}\r\n", server.MachineName, ProjectName, server.IsRunning() ? 1 : 0, ++telegramCounter);
		char[] chars = text.ToCharArray();
		byte[] bytes = new byte[encoder.GetByteCount(chars, 0, chars.Length, true)];
		encoder.GetBytes(chars, 0, chars.Length, bytes, 0, true);
		return bytes;
	}

	/// <summary>Telegram of 4 bytes counter (big endian) and 1 byte acquisition state.</summary>
	protected byte[] BuildBinaryPayload()
	{
		int counter = ++telegramCounter;
		return new byte[] { (byte)(counter >> 24), (byte)(counter >> 16), (byte)(counter >> 8), (byte)counter, (byte)(PdaServer.Instance.IsRunning() ? 1 : 0) };
	}

	/// <summary>The project name the watchdog telegrams carry.</summary>
	public string ProjectName
	{
		get { return PdaServer.Instance.ServerConfiguration.ProjectName; }
	}
}

internal partial class PcsOnlineSession
{
	private readonly System.Collections.Generic.Queue<byte[]> historyData = new System.Collections.Generic.Queue<byte[]>();

	/// <summary>Binds the history blocks of the OpenPCS variables of the configuration; false when there are none.</summary>
	public bool TryRead(IoConfig boards, ChannelList channels)
	{
		return m_addressbook != null && m_addressbook.Count > 0;
	}

	/// <summary>Keeps a block of history data the server delivered.</summary>
	public void ProcessHistoryData(byte[] data)
	{
		lock (historyData)
		{
			historyData.Enqueue(data);
		}
	}

	/// <summary>Copies the next history data into the buffer; the number of bytes copied.</summary>
	public unsafe int ReceiveData(byte* buffer, int size)
	{
		byte[] data;
		lock (historyData)
		{
			if (historyData.Count == 0)
			{
				return 0;
			}
			data = historyData.Dequeue();
		}
		int count = Math.Min(size, data.Length);
		System.Runtime.InteropServices.Marshal.Copy(data, 0, new IntPtr(buffer), count);
		return count;
	}

	/// <summary>Writes the addressbook of the session's variables (one online name a line).</summary>
	public void createnew_fvariable_set(string fileName, bool update)
	{
		System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileName));
		using (System.IO.StreamWriter writer = new System.IO.StreamWriter(fileName, update))
		{
			if (m_addressbook != null)
			{
				foreach (HistoryBlock block in m_addressbook)
				{
					writer.WriteLine(block.variable.GenerateOnlineName());
				}
			}
		}
	}
}
