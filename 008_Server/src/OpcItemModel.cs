// The rest of the OPC DA item model of the server (SignalRegistry.cs: SignalRegistry, its entries and the channel
// writers that fill an item's value), written from their callers. An item's value lives in a native item
// block (ChannelData): the VARIANT of the value, its canonical type, the time stamp (ItemTimeStamp), the
// OPC quality and the update state. Arrays of module values are kept as managed arrays behind a handle.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using qualelia;
using qualelia.IoConfiguration;

/// <summary>The native block of an OPC item: value (VARIANT at 4, data at 12), canonical type (20),
/// time stamp (22), quality (30), update state (32).</summary>
[StructLayout(LayoutKind.Explicit, Size = 36)]
internal struct ChannelData
{
	[FieldOffset(0)]
	public int Handle;

	[FieldOffset(4)]
	public short VarType;

	[FieldOffset(12)]
	public long Value;

	[FieldOffset(20)]
	public short CanonicalType;

	[FieldOffset(30)]
	public short Quality;

	[FieldOffset(32)]
	public int State;
}

/// <summary>The time stamp of an OPC item (a FILETIME, UTC).</summary>
[StructLayout(LayoutKind.Sequential, Pack = 2)]
internal struct ItemTimeStamp
{
	public long Time;
}

/// <summary>The browse filter of an OPC client: the requested VARIANT type (0: any).</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SignalFilter
{
	public short DataType;
}

internal static unsafe partial class Module1
{
	private static readonly Dictionary<int, Array> valueArrays = new Dictionary<int, Array>();

	private static int nextArray = 1;

	/// <summary>Clears the time stamp of an item.</summary>
	public static void ClearTimeStamp(ItemTimeStamp* header)
	{
		header->Time = 0L;
	}

	/// <summary>Creates an array of count values of the VARIANT type vt (VT_BOOL: bool, else float); returns its handle.</summary>
	public static int CreateArray(ushort vt, int lowerBound, uint count)
	{
		Array values = vt == 11 ? (new bool[count]) : new float[count];
		lock (valueArrays)
		{
			int handle = nextArray++;
			valueArrays[handle] = values;
			return handle;
		}
	}

	/// <summary>Releases an array created by CreateArray(vt, lowerBound, count).</summary>
	public static void ReleaseArray(uint handle)
	{
		lock (valueArrays)
		{
			valueArrays.Remove((int)handle);
		}
	}

	/// <summary>The array behind a handle.</summary>
	public static Array GetArray(int handle)
	{
		lock (valueArrays)
		{
			Array values;
			valueArrays.TryGetValue(handle, out values);
			return values;
		}
	}

	/// <summary>1 when the entry passes the client's browse filter.</summary>
	public static int PassesFilter(SignalFilter* filter, SignalEntry entry)
	{
		if (filter == null || filter->DataType == 0 || (ushort)filter->DataType == entry.GetTypeCode())
		{
			return 1;
		}
		return 0;
	}

	/// <summary>Marks an item's value as good and stamps it with the current time.</summary>
	internal static void Stamp(ChannelData* data, bool good)
	{
		data->Quality = (short)(good ? 192 : 4);
		((ItemTimeStamp*)((byte*)data + 22))->Time = DateTime.UtcNow.ToFileTimeUtc();
	}
}

internal partial class SignalItem
{
	public SignalItem(string in_name, CSignal in_signal) : base(in_name)
	{
		this.Signal = in_signal;
	}
}

internal partial class ExtendedSignalItem
{
	public ExtendedSignalItem(string in_name, CSignal in_signal) : base(in_name, in_signal)
	{
	}
}

internal partial class ModuleEntry
{
	/// <summary>The entry of all analog (digital: false) or digital values of a module, as one array.</summary>
	public ModuleEntry(string in_name, CModule in_module, bool in_digital) : base(in_name)
	{
		this.ModuleIndex = in_module.ModuleNr;
		this.UseAlternateType = in_digital;
		this.ChannelOffset = in_digital ? in_module.Digital.Length : in_module.Analog.Length;
		this.IsDigital = in_module.ModuleType == 64;
	}

	/// <summary>The signals of the module's array, from the server's IO configuration.</summary>
	internal static CSignal[] GetSignals(int moduleIndex, bool digital)
	{
		CIoConfig config = PdaServer.Instance.IoConfig;
		if (config != null)
		{
			foreach (CModule module in config.Modules)
			{
				if (module.ModuleNr == moduleIndex)
				{
					return digital ? module.Digital : module.Analog;
				}
			}
		}
		return new CSignal[0];
	}
}

internal partial class TechnostringSectionEntry
{
	public TechnostringSectionEntry(string in_name, string in_fullName) : base(in_name)
	{
		this.FullName = in_fullName;
	}
}

internal partial class DigitalSignalChannel
{
	/// <summary>Takes the signal's current value into the item.</summary>
	public virtual unsafe void WriteBlock(ChannelList list, void* buffer, bool bState)
	{
		if (this.iterator == null)
		{
			this.iterator = list.FindChannel(this.signalId);
			if (this.iterator == null)
			{
				return;
			}
		}
		if (this.signalId.Digital)
		{
			*(short*)((byte*)this.data + 12) = (short)(this.iterator.CurrentBool ? -1 : 0);
		}
		else
		{
			*(float*)((byte*)this.data + 12) = (float)this.iterator.CurrentDouble;
		}
		this.WriteRaw((byte*)this.data + 22, 0L);
		Module1.Stamp(this.data, bState);
	}

	/// <summary>Stamps the item's time (0: now).</summary>
	public virtual unsafe void WriteRaw(void* pvalue, long channel_no)
	{
		((ItemTimeStamp*)pvalue)->Time = channel_no != 0L ? channel_no : DateTime.UtcNow.ToFileTimeUtc();
	}
}

internal partial class AnalogChannelGroup
{
	/// <summary>Creates the item's array of count values.</summary>
	private unsafe void CreateValueArray(int count)
	{
		ushort vt = (ushort)(this.useAlternateType ? 11 : 4);
		*(short*)((byte*)this.data + 20) = (short)(0x2000 | vt);
		*(short*)((byte*)this.data + 4) = (short)(0x2000 | vt);
		*(int*)((byte*)this.data + 12) = Module1.CreateArray(vt, 0, (uint)count);
	}

	/// <summary>Takes the current values of the module's signals into the item's array.</summary>
	public virtual unsafe void WriteBlock(ChannelList list, void* buffer, bool bState)
	{
		CSignal[] signals = ModuleEntry.GetSignals(this.moduleIndex, this.useAlternateType);
		if (this.iterators == null || this.iterators.Length != signals.Length)
		{
			this.iterators = new IChannelIterator[signals.Length];
			for (int i = 0; i < signals.Length; i++)
			{
				this.iterators[i] = list.FindChannel(signals[i].Id);
			}
		}
		Array values = Module1.GetArray(*(int*)((byte*)this.data + 12));
		if (values == null)
		{
			return;
		}
		for (int i = 0; i < this.iterators.Length && i < values.Length; i++)
		{
			if (this.iterators[i] == null)
			{
				continue;
			}
			if (this.useAlternateType)
			{
				((bool[])values)[i] = this.iterators[i].CurrentBool;
			}
			else
			{
				((float[])values)[i] = (float)this.iterators[i].CurrentDouble;
			}
		}
		this.WriteRaw((byte*)this.data + 22, 0L);
		Module1.Stamp(this.data, bState);
	}

	public virtual unsafe void WriteRaw(void* pvalue, long channel_no)
	{
		((ItemTimeStamp*)pvalue)->Time = channel_no != 0L ? channel_no : DateTime.UtcNow.ToFileTimeUtc();
	}
}

internal partial class StringChannel
{
	/// <summary>Binds the item to its technostring section.</summary>
	private unsafe void BindSection()
	{
		*(short*)((byte*)this.data + 20) = 8;
		*(short*)((byte*)this.data + 4) = 8;
		if (PdaServer.Instance.TechnoManager != null)
		{
			this.binding = PdaServer.Instance.TechnoManager.Bind(this.sectionName);
		}
	}

	/// <summary>Takes a newly received section text into the item (a BSTR).</summary>
	public virtual unsafe void WriteBlock(ChannelList list, void* buffer, bool bState)
	{
		if (this.binding == null || this.binding.Timestamp == this.lastStamp)
		{
			return;
		}
		this.lastStamp = this.binding.Timestamp;
		IntPtr* text = (IntPtr*)((byte*)this.data + 12);
		if (*text != IntPtr.Zero)
		{
			Marshal.FreeBSTR(*text);
		}
		*text = Marshal.StringToBSTR(this.binding.Label ?? string.Empty);
		this.WriteRaw((byte*)this.data + 22, 0L);
		Module1.Stamp(this.data, bState);
	}

	public virtual unsafe void WriteRaw(void* pvalue, long channel_no)
	{
		((ItemTimeStamp*)pvalue)->Time = channel_no != 0L ? channel_no : DateTime.UtcNow.ToFileTimeUtc();
	}
}

internal partial class DigitalSignalStatus
{
	public virtual unsafe void WriteRaw(void* pvalue, long channel_no)
	{
		((ItemTimeStamp*)pvalue)->Time = channel_no != 0L ? channel_no : DateTime.UtcNow.ToFileTimeUtc();
	}

	/// <summary>A status item takes no records: the state alone is its value.</summary>
	public virtual unsafe bool TryWriteRecord(NativeRecord* record, void* pvalue, NativeRecordInfo* info)
	{
		return false;
	}
}

internal partial class AnalogSignalStatus
{
	public virtual unsafe void WriteRaw(void* pvalue, long channel_no)
	{
		((ItemTimeStamp*)pvalue)->Time = channel_no != 0L ? channel_no : DateTime.UtcNow.ToFileTimeUtc();
	}

	public virtual unsafe bool TryWriteRecord(NativeRecord* record, void* pvalue, NativeRecordInfo* info)
	{
		return false;
	}
}

/// <summary>The VARIANT types of OPC items of single signals.</summary>
internal enum SignalTypeCode : ushort
{
	R4 = 4,
	Bool = 11
}

namespace qualelia.Utility
{
	/// <summary>A list kept sorted (items compare through IComparable), searched by bisection.</summary>
	internal class SortableList
	{
		private readonly System.Collections.ArrayList items = new System.Collections.ArrayList();

		public void Add(object item)
		{
			int index = items.BinarySearch(item);
			items.Insert(index < 0 ? ~index : index, item);
		}

		public bool Contains(object item)
		{
			return items.BinarySearch(item) >= 0;
		}
	}
}
