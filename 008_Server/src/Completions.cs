// Members that were missing from classes of this part (their other halves), written from their callers.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Timers;
using qualelia;
using qualelia.Expressions.Plugin;

internal partial class ActivityMonitor
{
	/// <summary>Counts a beat of the watchdog each second while it is active.</summary>
	private void OnTimerElapsed(object sender, ElapsedEventArgs e)
	{
		if (stopped || !state.Active)
		{
			return;
		}
		state.Beat();
		timer.Start();
	}
}

/// <summary>State of the activity watchdog: whether it runs and its beat counter.</summary>
internal class WatchdogState
{
	public bool Active;

	public int Counter;

	public void Beat()
	{
		Counter = (Counter + 1) & 0x7FFF;
	}
}

/// <summary>A device a connection worker polls.</summary>
internal interface Device
{
	string GetAddress();
}

/// <summary>Native memory of the driver interface.</summary>
internal static unsafe partial class NativeMethods
{
	public static void* Alloc(int size)
	{
		IntPtr block = Marshal.AllocHGlobal(size);
		byte* p = (byte*)block;
		for (int i = 0; i < size; i++)
		{
			p[i] = 0;
		}
		return (void*)block;
	}

	public static void FreeMemory(void* block)
	{
		if (block != null)
		{
			Marshal.FreeHGlobal(new IntPtr(block));
		}
	}

	public static void Free(sbyte* block)
	{
		FreeMemory(block);
	}
}

internal static unsafe partial class Module1
{
	/// <summary>Allocates a zeroed native block.</summary>
	public static void* AllocateBlock(uint size)
	{
		return NativeMethods.Alloc((int)size);
	}

	public static void FreeBlock(void* block)
	{
		NativeMethods.FreeMemory(block);
	}

	/// <summary>Initializes an EtherNet/IP session block for the local address.</summary>
	public static NativeBlock* InitializeSession(NativeBlock* block, int sessionHandle, uint localAddress)
	{
		block->SessionHandle = (uint)sessionHandle;
		block->LocalAddress = localAddress;
		return block;
	}
}

/// <summary>The session state of an EtherNet/IP connection.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct NativeBlock
{
	public uint SessionHandle;
	public uint LocalAddress;
}

internal partial class EipConnection
{
	private static int nextSession = 1;

	/// <summary>
	/// Answers the encapsulation requests waiting on the socket: RegisterSession gets a session handle,
	/// UnRegisterSession closes, every other command is answered "unsupported command".
	/// </summary>
	public unsafe void Process(byte[] buffer)
	{
		if (socket == null || socket.Available < 24)
		{
			return;
		}
		try
		{
			int length = socket.Receive(buffer, 0, Math.Min(buffer.Length, socket.Available), SocketFlags.None);
			int offset = 0;
			while (length - offset >= 24)
			{
				ushort command = BitConverter.ToUInt16(buffer, offset);
				ushort dataLength = BitConverter.ToUInt16(buffer, offset + 2);
				byte[] reply = new byte[24 + (command == 0x65 ? 4 : 0)];
				Array.Copy(buffer, offset, reply, 0, 24);
				if (command == 0x65)
				{
					uint session = (uint)System.Threading.Interlocked.Increment(ref nextSession);
					if (nativeBlock != null)
					{
						nativeBlock->SessionHandle = session;
					}
					BitConverter.GetBytes(session).CopyTo(reply, 4);
					BitConverter.GetBytes((ushort)4).CopyTo(reply, 2);
					Array.Copy(buffer, offset + 24, reply, 24, Math.Min(4, (int)dataLength));
				}
				else if (command == 0x66)
				{
					Disconnect();
					return;
				}
				else
				{
					BitConverter.GetBytes((ushort)0).CopyTo(reply, 2);
					BitConverter.GetBytes(1u).CopyTo(reply, 8);
				}
				socket.Send(reply);
				counter++;
				offset += 24 + dataLength;
			}
		}
		catch (SocketException)
		{
			Disconnect();
		}
	}
}

internal partial class ChannelBuffer
{
	/// <summary>Time the registers or coils last changed, and whether a poll saw it.</summary>
	public DateTime LastChange;

	public bool RegistersChanged;

	public bool CoilsChanged;

	internal void NotifyChanged(bool registers)
	{
		LastChange = DateTime.Now;
		missedPolls = 0;
		if (registers)
		{
			RegistersChanged = true;
		}
		else
		{
			CoilsChanged = true;
		}
	}
}

internal partial class EntryCoilData
{
	/// <summary>Length covered by the samples of a list with the step, less the delay.</summary>
	private float Compute(float step, float delay, List<float[]> blocks)
	{
		long count = 0;
		foreach (float[] block in blocks)
		{
			count += block.Length;
		}
		return Math.Max(0f, count * step - delay);
	}
}

internal partial class NaturalStringComparer
{
	/// <summary>Compares two texts with embedded numbers by their value ("a2" before "a10").</summary>
	public unsafe static int CompareStrings(string x, string y)
	{
		int i = 0;
		int j = 0;
		while (i < x.Length && j < y.Length)
		{
			if (char.IsDigit(x, i) && char.IsDigit(y, j))
			{
				int endX, startX, endY, startY;
				ScanNumber(x, i, &endX, &startX);
				ScanNumber(y, j, &endY, &startY);
				string numberX = x.Substring(startX, endX - startX);
				string numberY = y.Substring(startY, endY - startY);
				if (numberX.Length != numberY.Length)
				{
					return numberX.Length - numberY.Length;
				}
				int compare = string.CompareOrdinal(numberX, numberY);
				if (compare != 0)
				{
					return compare;
				}
				i = endX;
				j = endY;
			}
			else
			{
				int compare = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
				if (compare != 0)
				{
					return compare;
				}
				i++;
				j++;
			}
		}
		return (x.Length - i) - (y.Length - j);
	}
}

internal partial class ChannelList
{
	/// <summary>The channel of a signal (channels compare to a SignalId through IComparable).</summary>
	public IChannelIterator FindChannel(SignalId id)
	{
		foreach (IChannelIterator channel in this)
		{
			IComparable comparable = channel as IComparable;
			if (comparable != null && comparable.CompareTo(id) == 0)
			{
				return channel;
			}
		}
		return null;
	}

	public IChannelIterator Find(SignalId id)
	{
		return FindChannel(id);
	}

	public IChannelIterator GetChannel(SignalId id)
	{
		return FindChannel(id);
	}
}

internal partial class HistoryCursor
{
	/// <summary>A copy of the cursor shifted by a number of samples.</summary>
	private HistoryCursor(HistoryCursor other, int shift)
		: this(other.source, other.reference)
	{
		values = other.values;
		count = other.count;
		start = other.start;
		index = other.index + shift;
	}

	/// <summary>Reads the source from the given time into the history buffer.</summary>
	private void Load(long from)
	{
		count = 0;
		start = from;
		for (source.GotoX(from); !source.IsEob() && count < values.Length; source.Next())
		{
			if (count == 0)
			{
				start = source.CurrentX;
			}
			values[count++] = (float)source.CurrentDouble;
		}
		index = 0;
	}
}

internal partial class PreWelderChannel
{
	private ChainedMeasurementLine line;

	/// <summary>Binds the channel to the running measurement line and its signals.</summary>
	public void Setup(ChainedMeasurementLine owner, RecordingFile record, ChannelList signals)
	{
		line = owner;
		cursor = signals.FindChannel(configuration.ML_Active);
		reader = new SeriesBuilder(cursor);
	}
}

/// <summary>Follows a cursor cycle by cycle.</summary>
internal class SeriesBuilder
{
	private readonly IChannelIterator cursor;

	public long Position;

	public SeriesBuilder(IChannelIterator cursor)
	{
		this.cursor = cursor;
		Position = TimeBounds.Start;
	}

	public void Advance()
	{
		if (cursor == null)
		{
			return;
		}
		cursor.GotoX(Position);
		while (!cursor.IsEob())
		{
			Position = cursor.CurrentX + cursor.xBase;
			cursor.Next();
		}
	}
}

/// <summary>The server's own expression plug-in (the functions it adds to expressions).</summary>
internal class PdaServerPlugin : IPlugin
{
	public string Name => "~qualeliaPDAServer~";

	public PluginFunctionInfo[] GetFunctions()
	{
		return new PluginFunctionInfo[0];
	}

	public IPluginFunction CreateFunctionObject(string functionName)
	{
		throw new ArgumentException("Unknown function " + functionName);
	}

	public void ClearAllFunctionObjects()
	{
	}
}

/// <summary>Playback position reported to the diagnosis.</summary>
[Serializable]
public class PlaybackDiag
{
	public string Filename;

	public long RelativePos;
}

internal partial class ReplicatedSampleCursor
{
	/// <summary>Repeats each sample of the channel (whose step is a multiple of the own step).</summary>
	public ReplicatedSampleCursor(IChannelIterator inner, int xBase)
	{
		m_inner = inner;
		m_xBase = xBase;
		m_repeat = Math.Max(1, inner.xBase / Math.Max(1, xBase));
		m_count = 0;
	}

	public virtual void GotoX(long x)
	{
		m_inner.GotoX(x);
		m_count = (int)Math.Max(0L, Math.Min(m_repeat - 1, (x - m_inner.CurrentX) / m_xBase));
	}

	public virtual void NextX(long x)
	{
		while (!IsEob() && CurrentX < x)
		{
			Next();
		}
	}
}

internal partial class ResamplingIterator
{
	/// <summary>Orders by signal id; compares with a SignalId too.</summary>
	public int CompareTo(object obj)
	{
		return Id.CompareTo(obj is SignalId ? (SignalId)obj : ((ResamplingIterator)obj).Id);
	}
}

internal partial class BitResamplingIterator
{
	public virtual double CurrentDouble
	{
		get { return CurrentBool ? 1.0 : 0.0; }
	}

	public int CompareTo(object obj)
	{
		return Id.CompareTo(obj is SignalId ? (SignalId)obj : ((BitResamplingIterator)obj).Id);
	}
}

internal partial class FtpConfigSync
{
	/// <summary>Fetches the DAQ server's configuration again (backup kept) for the given part.</summary>
	public void Restart(FilterMode mode)
	{
		if (mode == FilterMode.NoneMode)
		{
			return;
		}
		string file = System.IO.Path.GetTempFileName();
		DownloadIniFile(file);
		UploadIniFile(file);
		System.IO.File.Delete(file);
	}
}

internal static unsafe partial class Module1
{
	private static System.IO.StreamWriter addressbookLog;

	/// <summary>Opens the log of the addressbook generator.</summary>
	public static void OpenAddressbookLog(sbyte* logFile)
	{
		CloseAddressbookLog();
		addressbookLog = new System.IO.StreamWriter(new string(logFile), true);
	}

	/// <summary>Closes the log of the addressbook generator.</summary>
	public static void CloseAddressbookLog()
	{
		if (addressbookLog != null)
		{
			addressbookLog.Close();
			addressbookLog = null;
		}
	}

	/// <summary>Generates an MMC addressbook from a source file; the generator library is not here: error 2 (not found).</summary>
	public static int GenerateAddressbook(sbyte* source, sbyte* target)
	{
		if (addressbookLog != null)
		{
			addressbookLog.WriteLine("{0:s} addressbook generator not available for {1}", DateTime.Now, new string(source));
		}
		return 2;
	}

	public static int ToInt32(object value)
	{
		return Convert.ToInt32(value);
	}

	/// <summary>Shared memory of the PADT history (a zeroed block here).</summary>
	public static byte* qualeliaPdaPIAlloc(uint size)
	{
		return (byte*)NativeMethods.Alloc((int)size);
	}

	public static void qualeliaPdaPIUnmapView(void* view)
	{
		NativeMethods.FreeMemory(view);
	}
}

/// <summary>A signal of a generic TCP device: its state and last value.</summary>
internal class Signal
{
	public SignalId Id;

	public bool Active;

	public float Value;
}

/// <summary>An interface board that takes its PCI bus and slot number from the driver's resource map.</summary>
internal interface IAddressAssignable
{
	string GetDeviceKey();

	void SetBusNumber(int busNumber);

	void SetSlotNumber(int slotNumber);
}

/// <summary>The Windows version the driver's registry keys depend on.</summary>
internal static class WindowsVersion
{
	private static Version Version => Environment.OSVersion.Version;

	private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

	public static bool IsServer2003()
	{
		return IsWindows && Version.Major == 5 && Version.Minor == 2;
	}

	public static bool IsVista()
	{
		return IsWindows && Version.Major == 6 && Version.Minor == 0;
	}

	public static bool IsWindows7()
	{
		return IsWindows && ((Version.Major == 6 && Version.Minor >= 1) || Version.Major > 6);
	}
}

internal partial class HardwareAddressRegistry
{
	/// <summary>Event of the driver's registry key: re-reads the board states and logs a board that came or went.</summary>
	private unsafe void OnRegistryChanged(object sender, EventArgs e)
	{
		using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(GetResourceKeyPath()))
		{
			if (key == null)
			{
				return;
			}
			bool boardOk = false;
			if (ReadBoardStates(key, &boardOk))
			{
				qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Info, ResourceText.GetString(boardOk ? "BoardDetected" : "BoardRemoved"));
			}
		}
	}
}

/// <summary>A block of board memory read for a diagnosis session.</summary>
public class Block
{
	public int Id;

	private byte[] data;

	public Block(int id, byte[] data)
	{
		Id = id;
		this.data = data;
	}

	public byte[] GetData()
	{
		return data;
	}

	public byte[] GetRange(int offset, int length)
	{
		if (data == null || offset < 0 || offset >= data.Length)
		{
			return new byte[0];
		}
		length = Math.Min(length, data.Length - offset);
		byte[] range = new byte[length];
		Array.Copy(data, offset, range, 0, length);
		return range;
	}

	public void Release()
	{
		data = null;
	}
}

public partial class BlockStore
{
	/// <summary>Keeps a block; returns its id.</summary>
	public int AddBlock(byte[] data)
	{
		using (new LockScope(blockLock))
		{
			Block block = new Block(++counter, data);
			blocks.Add(block);
			return block.Id;
		}
	}

	private Block FindBlock(int id)
	{
		using (new LockScope(blockLock))
		{
			return blocks.Find(b => b.Id == id);
		}
	}
}

/// <summary>The slaves of a serial Modbus line with their registers and coils.</summary>
[Serializable]
internal class ChannelData2
{
	public readonly ChannelBuffer[] Slaves;

	public ChannelData2(ChannelBuffer[] slaves)
	{
		Slaves = slaves;
	}
}

internal partial class ChannelSequence
{
	public ChannelData2 GetData()
	{
		using (new LockScope(_lockObj))
		{
			return new ChannelData2(_slaves.ToArray());
		}
	}
}

partial class DeviceWorker
{
	/// <summary>
	/// The polling thread of an EtherNet/IP (PCCC) device: connects to its port 44818 and registers a session
	/// each cycle until stopped; a device that does not answer counts as a read error.
	/// </summary>
	private void Run()
	{
		HiResTimer timer = new HiResTimer();
		while (!thread_cancelled_)
		{
			timer.Start();
			try
			{
				using (System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient())
				{
					client.Connect(device_.GetAddress(), 44818);
					byte[] register = new byte[28];
					register[0] = 0x65;
					register[2] = 4;
					register[24] = 1;
					System.Net.Sockets.NetworkStream stream = client.GetStream();
					stream.Write(register, 0, register.Length);
					byte[] reply = new byte[28];
					if (stream.Read(reply, 0, reply.Length) < 24 || BitConverter.ToUInt32(reply, 8) != 0)
					{
						read_errors++;
					}
				}
			}
			catch (Exception)
			{
				read_errors++;
			}
			timer.Stop();
			cycle_ms = (float)timer.ElapsedTimeSpan.TotalMilliseconds;
			cycle_ms_avg = cycle_ms_avg == 0f ? cycle_ms : (cycle_ms_avg * 9f + cycle_ms) / 10f;
			cycle_ms_min = cycle_ms_min == 0f ? cycle_ms : Math.Min(cycle_ms_min, cycle_ms);
			cycle_ms_max = Math.Max(cycle_ms_max, cycle_ms);
			pause_.WaitOne(1000);
		}
	}
}
