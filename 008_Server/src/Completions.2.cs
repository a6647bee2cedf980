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
internal static unsafe class NativeMethods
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
	public static void* j(uint size)
	{
		return NativeMethods.Alloc((int)size);
	}

	public static void i(void* block)
	{
		NativeMethods.FreeMemory(block);
	}

	/// <summary>Initializes an EtherNet/IP session block for the local address.</summary>
	public static NativeBlock* a(NativeBlock* block, int sessionHandle, uint localAddress)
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
		cursor = signals.FindChannel(configuration.Id);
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
	public string Name => "qualeliaPDAServer";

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
