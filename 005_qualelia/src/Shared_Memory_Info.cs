/*
 * Plain data classes and pointer-based readers that turn raw memory blocks into managed,
 * serializable snapshots. Each unsafe constructor takes a pointer, reads values at fixed byte
 * offsets through casts to the needed width, and copies them into fields, so the object no longer
 * refers to the source memory once built. The block classes build fixed-size arrays of entries by
 * stepping the pointer by a constant stride per index, and where they have trailing fields they
 * read them at stride times entry count. The two report classes first derive a time scale factor
 * from one 64-bit value and pass it to every entry, so all their times share that scale. The
 * caller must supply a pointer to a region that reaches past the highest offset each constructor
 * reads.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout keeps the fourteen uint fields in declaration order, 56 bytes in total, so
/// marshalling maps them one-to-one onto consecutive 4-byte words.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
[Serializable]
public class RawHeader
{
    public uint Id;

    public uint Length;

    public uint Checksum;

    public uint Flags;

    public uint Mode;

    public uint Offset;

    public uint Size;

    public uint BaseAddress;

    public uint Limit;

    public uint Step;

    public uint Count;

    public uint Phase;

    public uint Level;

    public uint Tag;
}

/// <summary>
/// Same first five fields as RawHeader in the same order, 20 bytes when marshalled sequentially.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
[Serializable]
public class ShortHeader
{
    public uint Id;

    public uint Length;

    public uint Checksum;

    public uint Flags;

    public uint Mode;
}

/// <summary>
/// Matches the first twelve fields of RawHeader, without Level and Tag, for 48 bytes when
/// marshalled sequentially.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
[Serializable]
public class ExtendedHeader
{
    public uint Id;

    public uint Length;

    public uint Checksum;

    public uint Flags;

    public uint Mode;

    public uint Offset;

    public uint Size;

    public uint BaseAddress;

    public uint Limit;

    public uint Step;

    public uint Count;

    public uint Phase;
}

[Serializable]
public class IndexTable
{
    public ushort[] Keys;

    public ushort[] Values;

    public ushort[] Offsets;

    public string[] Labels;

    public int Version;

    public long StartTime;

    public long EndTime;
}

[Serializable]
public class SessionRecord
{
    public bool IsActive;

    public DateTime Timestamp;

    public ushort[] Priorities;

    public int Index;

    public long Elapsed;

    public long Total;

    /// <summary>
    /// Index starts at -1 and both priorities at 5; Timestamp takes the local time at construction,
    /// while Total keeps its default of 0.
    /// </summary>
    public SessionRecord()
    {
        IsActive = false;
        Timestamp = DateTime.Now;
        Priorities = new ushort[2] { 5, 5 };
        Index = -1;
        Elapsed = 0L;
    }
}

[Serializable]
public class FileRecord
{
    public bool IsReady;

    public int Count;

    public bool IsLocked;

    public string Title;

    public DateTime Created;

    public long StartedAt;

    public long FinishedAt;
}

[Serializable]
public class DeviceStatus
{
    public uint Id;

    public ushort Kind;

    public uint Length;

    public ushort Group;

    public uint Rate;

    public uint Span;

    public uint Mode;

    public uint Gain;

    public uint Limit;

    public uint Step;

    public uint Bias;

    public uint Count;

    /// <summary>
    /// Reads one record of up to 56 bytes. Fields are not taken in offset order: Count comes from
    /// offset 20, between Rate at 16 and Span at 24. Bytes 12-15 and 40-47 are not read, and Step
    /// at 48 and Bias at 52 end the record.
    /// </summary>
    public unsafe DeviceStatus(void* memory)
    {
        byte* ptr = (byte*)memory;
        Id = *(uint*)ptr;
        Kind = *(ushort*)(ptr + 4);
        Length = *(uint*)(ptr + 6);
        Group = *(ushort*)(ptr + 10);
        Rate = *(uint*)(ptr + 16);
        Span = *(uint*)(ptr + 24);
        Mode = *(uint*)(ptr + 28);
        Gain = *(uint*)(ptr + 32);
        Limit = *(uint*)(ptr + 36);
        Step = *(uint*)(ptr + 48);
        Bias = *(uint*)(ptr + 52);
        Count = *(uint*)(ptr + 20);
    }

    /// <summary>
    /// Leaves every field at zero.
    /// </summary>
    public DeviceStatus()
    {
    }
}

[Serializable]
public class DeviceStatusBlock
{
    public DeviceStatus[] Channels;

    public uint Total;

    public uint Active;

    public uint Flags;

    /// <summary>
    /// Reads 64 channel records at a 56-byte stride, then three trailing values: 64 * 56 = 3584, so
    /// Total, Active and Flags sit at 3584, 3588 and 3592, and the region must span 3596 bytes.
    /// </summary>
    public unsafe DeviceStatusBlock(void* memory)
    {
        byte* ptr = (byte*)memory;
        Channels = new DeviceStatus[64];
        for (int i = 0; i < Channels.Length; i++)
        {
            Channels[i] = new DeviceStatus(ptr + i * 56);
        }
        Total = *(uint*)(ptr + 3584);
        Active = *(uint*)(ptr + 3588);
        Flags = *(uint*)(ptr + 3592);
    }
}

[Serializable]
public class AsyncTaskReport
{
    [Serializable]
    [Obfuscation]
    public class CAsyncTaskDiag
    {
        private uint cycleTime;

        private uint copyTimeAct;

        private uint copyTimeMin;

        private uint copyTimeMax;

        private int copySize;

        private int maxRefCount;

        public uint CycleTime => cycleTime;

        public uint CopyTimeAct => copyTimeAct;

        public uint CopyTimeMin => copyTimeMin;

        public uint CopyTimeMax => copyTimeMax;

        public int CopySize => copySize;

        public int MaxRefCount => maxRefCount;

        /// <summary>
        /// cycleTime adds one to the int at offset 0, multiplies by tickerTime in int arithmetic,
        /// then divides by 1000 as uint, so raw 3 with tickerTime 1000 gives 4 * 1000 / 1000 = 4.
        /// Copy times are raw uints scaled by timeMul and truncated through int; with timeMul 0.1 a
        /// raw 500 becomes 50. copySize and maxRefCount are copied unscaled. The reads cover 28
        /// bytes of each 32-byte slot.
        /// </summary>
        public unsafe CAsyncTaskDiag(void* pMem, double timeMul, int tickerTime)
        {
            byte* ptr = (byte*)pMem;
            cycleTime = (uint)((*(int*)ptr + 1) * tickerTime) / 1000u;
            copyTimeAct = (uint)(int)(*(uint*)(ptr + 16) * timeMul);
            copyTimeMin = (uint)(int)(*(uint*)(ptr + 20) * timeMul);
            copyTimeMax = (uint)(int)(*(uint*)(ptr + 24) * timeMul);
            copySize = *(int*)(ptr + 12);
            maxRefCount = *(int*)(ptr + 8);
        }
    }

    public uint MinCopyTime;

    public uint MaxCopyTime;

    public uint AverageCopyTime;

    public uint TaskCount;

    public CAsyncTaskDiag[] Tasks;

    public unsafe AsyncTaskReport(void* memory, int tickerTime)
    {
        byte* ptr = (byte*)memory;
        // The scale is 1,000,000 divided by the 64-bit value at offset 4; a value of 10,000,000
        // gives 0.1, and it is applied both to the three summary times and to every task.
        double microsecondsPerTick = 1000000.0 / *(long*)(ptr + 4);
        MinCopyTime = (uint)(int)(*(int*)(ptr + 12) * microsecondsPerTick);
        MaxCopyTime = (uint)(int)(*(int*)(ptr + 16) * microsecondsPerTick);
        AverageCopyTime = (uint)(int)(*(int*)(ptr + 20) * microsecondsPerTick);
        // TaskCount is the int at offset 0 and is read separately from the array length at offset
        // 24.
        TaskCount = (uint)(*(int*)ptr);
        // The int at offset 24 sizes the array; a negative value makes the allocation throw
        // OverflowException, and zero leaves Tasks empty.
        Tasks = new CAsyncTaskDiag[*(int*)(ptr + 24)];
        for (int i = 0; i < Tasks.Length; i++)
        {
            // Tasks begin at offset 28, right after the count, one every 32 bytes.
            Tasks[i] = new CAsyncTaskDiag(ptr + 28 + i * 32, microsecondsPerTick, tickerTime);
        }
    }
}

[Serializable]
public class DmaReport
{
    [Serializable]
    [Obfuscation]
    public class CDmaTaskDiag
    {
        private uint cycleTime;

        private uint copyTimeAct;

        private uint copyTimeMin;

        private uint copyTimeMax;

        private int copySize;

        private int maxRefCount;

        public uint CycleTime => cycleTime;

        public uint CopyTimeAct => copyTimeAct;

        public uint CopyTimeMin => copyTimeMin;

        public uint CopyTimeMax => copyTimeMax;

        public int CopySize => copySize;

        public int MaxRefCount => maxRefCount;

        /// <summary>
        /// Decodes the same offsets with the same arithmetic as CAsyncTaskDiag: (raw + 1) *
        /// tickerTime / 1000 for the cycle time, and copy times scaled by timeMul and truncated
        /// through int.
        /// </summary>
        public unsafe CDmaTaskDiag(void* pMem, double timeMul, int tickerTime)
        {
            byte* ptr = (byte*)pMem;
            cycleTime = (uint)((*(int*)ptr + 1) * tickerTime) / 1000u;
            copyTimeAct = (uint)(int)(*(uint*)(ptr + 16) * timeMul);
            copyTimeMin = (uint)(int)(*(uint*)(ptr + 20) * timeMul);
            copyTimeMax = (uint)(int)(*(uint*)(ptr + 24) * timeMul);
            copySize = *(int*)(ptr + 12);
            maxRefCount = *(int*)(ptr + 8);
        }
    }

    public uint MinCopyTime;

    public uint MaxCopyTime;

    public uint AverageCopyTime;

    public CDmaTaskDiag[] Entries;

    public unsafe DmaReport(void* memory, int tickerTime)
    {
        byte* ptr = (byte*)memory;
        // Same scale derivation and summary offsets as AsyncTaskReport, but no count is read from
        // offset 0.
        double microsecondsPerTick = 1000000.0 / *(long*)(ptr + 4);
        MinCopyTime = (uint)(int)(*(int*)(ptr + 12) * microsecondsPerTick);
        MaxCopyTime = (uint)(int)(*(int*)(ptr + 16) * microsecondsPerTick);
        AverageCopyTime = (uint)(int)(*(int*)(ptr + 20) * microsecondsPerTick);
        Entries = new CDmaTaskDiag[*(int*)(ptr + 24)];
        for (int i = 0; i < Entries.Length; i++)
        {
            // Entries start at offset 32 here rather than 28, still one every 32 bytes, with the
            // count taken from offset 24.
            Entries[i] = new CDmaTaskDiag(ptr + 32 + i * 32, microsecondsPerTick, tickerTime);
        }
    }
}

[Serializable]
public class ConfigEntry
{
    public bool IsEnabled;

    public string Title;

    public string[] Tags;

    public short Major;

    public short Minor;

    public short Patch;
}

[Serializable]
public class FlagsRecord
{
    public bool IsEnabled;

    public bool IsVisible;

    public uint Interval;

    public uint Delay;

    /// <summary>
    /// Any nonzero byte at 17 or 14 counts as true.
    /// </summary>
    public unsafe FlagsRecord(void* memory)
    {
        byte* ptr = (byte*)memory;
        int enabled;
        if (*(ptr + 17) != 0)
        {
            enabled = 1;
        }
        else
        {
            enabled = 0;
        }
        IsEnabled = enabled != 0;
        int visible;
        if (*(ptr + 14) != 0)
        {
            visible = 1;
        }
        else
        {
            visible = 0;
        }
        IsVisible = visible != 0;
        // Interval comes from offset 10 and Delay from 6, the reverse of their declaration order;
        // each int is reinterpreted as uint, so -1 becomes 4294967295.
        Interval = (uint)(*(int*)(ptr + 10));
        Delay = (uint)(*(int*)(ptr + 6));
    }
}

[Serializable]
public class ExtendedStatus
{
    public bool IsLocked;

    public bool IsHidden;

    public bool IsEnabled;

    public uint Speed;

    public uint Torque;

    public uint Voltage;

    public uint Current;

    public uint Temperature;

    public uint Pressure;

    public uint Humidity;

    public uint Sample0;

    public uint Sample1;

    public uint Sample2;

    public uint Sample3;

    public uint Sample4;

    public uint Sample5;

    public uint Sample6;

    public uint Sample7;

    public uint Sample8;

    public uint Sample9;

    public uint Sample10;

    public uint Sample11;

    public uint Sample12;

    public uint Sample13;

    /// <summary>
    /// The three flags come from single bytes at 37, 34 and 4, any nonzero value meaning true.
    /// </summary>
    public unsafe ExtendedStatus(void* memory, void* extended)
    {
        byte* ptr = (byte*)memory;
        int locked;
        if (*(ptr + 37) != 0)
        {
            locked = 1;
        }
        else
        {
            locked = 0;
        }
        IsLocked = locked != 0;
        int hidden;
        if (*(ptr + 34) != 0)
        {
            hidden = 1;
        }
        else
        {
            hidden = 0;
        }
        IsHidden = hidden != 0;
        int enabled;
        if (*(ptr + 4) != 0)
        {
            enabled = 1;
        }
        else
        {
            enabled = 0;
        }
        IsEnabled = enabled != 0;
        // Seven ints follow from offset 6 in 4-byte steps, so Humidity occupies bytes 30-33, just
        // before the byte at 34 that feeds IsHidden.
        Speed = (uint)(*(int*)(ptr + 6));
        Torque = (uint)(*(int*)(ptr + 10));
        Voltage = (uint)(*(int*)(ptr + 14));
        Current = (uint)(*(int*)(ptr + 18));
        Temperature = (uint)(*(int*)(ptr + 22));
        Pressure = (uint)(*(int*)(ptr + 26));
        Humidity = (uint)(*(int*)(ptr + 30));
        // With a null extended pointer the fourteen samples stay 0; otherwise they are consecutive
        // ints from offset 3008 through 3060, so that region must reach 3064 bytes.
        if (extended != null)
        {
            byte* ext = (byte*)extended;
            Sample0 = (uint)(*(int*)(ext + 3008));
            Sample1 = (uint)(*(int*)(ext + 3012));
            Sample2 = (uint)(*(int*)(ext + 3016));
            Sample3 = (uint)(*(int*)(ext + 3020));
            Sample4 = (uint)(*(int*)(ext + 3024));
            Sample5 = (uint)(*(int*)(ext + 3028));
            Sample6 = (uint)(*(int*)(ext + 3032));
            Sample7 = (uint)(*(int*)(ext + 3036));
            Sample8 = (uint)(*(int*)(ext + 3040));
            Sample9 = (uint)(*(int*)(ext + 3044));
            Sample10 = (uint)(*(int*)(ext + 3048));
            Sample11 = (uint)(*(int*)(ext + 3052));
            Sample12 = (uint)(*(int*)(ext + 3056));
            Sample13 = (uint)(*(int*)(ext + 3060));
        }
    }
}

[Serializable]
public class SensorBlock
{
    [Serializable]
    public class SensorEntry
    {
        public uint Id;

        public uint Start;

        public uint End;

        public uint Min;

        public uint Max;

        public uint Mean;

        public uint Variance;

        public uint Sequence;

        /// <summary>
        /// Reads eight consecutive ints, 32 bytes, from each 40-byte slot; negative values wrap
        /// when cast to uint.
        /// </summary>
        public unsafe SensorEntry(void* memory)
        {
            byte* ptr = (byte*)memory;
            Id = (uint)(*(int*)ptr);
            Start = (uint)(*(int*)(ptr + 4));
            End = (uint)(*(int*)(ptr + 8));
            Min = (uint)(*(int*)(ptr + 12));
            Max = (uint)(*(int*)(ptr + 16));
            Mean = (uint)(*(int*)(ptr + 20));
            Variance = (uint)(*(int*)(ptr + 24));
            Sequence = (uint)(*(int*)(ptr + 28));
        }
    }

    public uint Flags;

    public uint Rate;

    public uint Capacity;

    public SensorEntry[] Entries;

    /// <summary>
    /// The trailing fields sit right after 64 entries of 40 bytes, at 2560, 2564 and 2568; they are
    /// read before the entries, which is harmless since nothing is written to the source.
    /// </summary>
    public unsafe SensorBlock(void* memory)
    {
        byte* ptr = (byte*)memory;
        Flags = (uint)(*(int*)(ptr + 2560));
        Rate = (uint)(*(int*)(ptr + 2564));
        Capacity = (uint)(*(int*)(ptr + 2568));
        Entries = new SensorEntry[64];
        for (int i = 0; i < Entries.Length; i++)
        {
            Entries[i] = new SensorEntry(ptr + i * 40);
        }
    }
}

[Serializable]
public class ChannelBlock
{
    [Serializable]
    public class ChannelEntry
    {
        public uint Id;

        public uint Start;

        public uint End;

        public uint Min;

        public uint Max;

        public uint Mean;

        /// <summary>
        /// Six consecutive ints, 24 bytes, are read from each 28-byte slot.
        /// </summary>
        public unsafe ChannelEntry(void* memory)
        {
            byte* ptr = (byte*)memory;
            Id = (uint)(*(int*)ptr);
            Start = (uint)(*(int*)(ptr + 4));
            End = (uint)(*(int*)(ptr + 8));
            Min = (uint)(*(int*)(ptr + 12));
            Max = (uint)(*(int*)(ptr + 16));
            Mean = (uint)(*(int*)(ptr + 20));
        }
    }

    public uint Status;

    public uint Rate;

    public uint Capacity;

    public uint Offset;

    public ChannelEntry[] Entries;

    /// <summary>
    /// 64 * 28 = 1792 places the four trailing fields at 1792 through 1804, so the region must
    /// reach 1808 bytes.
    /// </summary>
    public unsafe ChannelBlock(void* memory)
    {
        byte* ptr = (byte*)memory;
        Status = (uint)(*(int*)(ptr + 1792));
        Rate = (uint)(*(int*)(ptr + 1796));
        Capacity = (uint)(*(int*)(ptr + 1800));
        Offset = (uint)(*(int*)(ptr + 1804));
        Entries = new ChannelEntry[64];
        for (int i = 0; i < Entries.Length; i++)
        {
            Entries[i] = new ChannelEntry(ptr + i * 28);
        }
    }
}

[Serializable]
public class CounterBlock
{
    [Serializable]
    public class CounterEntry
    {
        public uint Id;

        public uint Start;

        public uint Stop;

        public uint End;

        public uint Min;

        public uint Max;

        public uint Mean;

        public uint Variance;

        public uint Sequence;

        /// <summary>
        /// Offset 28 is not read: Mean is at 24, Variance at 32 and Sequence at 36, which ends the
        /// 40-byte stride.
        /// </summary>
        public unsafe CounterEntry(void* memory)
        {
            byte* ptr = (byte*)memory;
            Id = (uint)(*(int*)ptr);
            Start = (uint)(*(int*)(ptr + 4));
            Stop = (uint)(*(int*)(ptr + 8));
            End = (uint)(*(int*)(ptr + 12));
            Min = (uint)(*(int*)(ptr + 16));
            Max = (uint)(*(int*)(ptr + 20));
            Mean = (uint)(*(int*)(ptr + 24));
            Variance = (uint)(*(int*)(ptr + 32));
            Sequence = (uint)(*(int*)(ptr + 36));
        }
    }

    public uint Status;

    public uint Rate;

    public uint Capacity;

    public uint Offset;

    public CounterEntry[] Entries;

    /// <summary>
    /// Same 64 x 40 entry area as SensorBlock, followed by four fields at 2560 through 2572.
    /// </summary>
    public unsafe CounterBlock(void* memory)
    {
        byte* ptr = (byte*)memory;
        Status = (uint)(*(int*)(ptr + 2560));
        Rate = (uint)(*(int*)(ptr + 2564));
        Capacity = (uint)(*(int*)(ptr + 2568));
        Offset = (uint)(*(int*)(ptr + 2572));
        Entries = new CounterEntry[64];
        for (int i = 0; i < Entries.Length; i++)
        {
            Entries[i] = new CounterEntry(ptr + i * 40);
        }
    }
}

[Serializable]
public class TableBlock
{
    [Serializable]
    public class TableEntry
    {
        public uint Id;

        public uint Begin;

        public uint Step;

        public uint Cap;

        public uint Limit;

        public uint Reserve;

        public uint Offset;

        public uint Stride;

        public uint Extent;

        /// <summary>
        /// Bytes 8-15 and 40-43 are not read; Extent at 44 ends the 48-byte record.
        /// </summary>
        public unsafe TableEntry(void* memory)
        {
            byte* ptr = (byte*)memory;
            Id = (uint)(*(int*)ptr);
            Begin = (uint)(*(int*)(ptr + 4));
            Step = (uint)(*(int*)(ptr + 16));
            Cap = (uint)(*(int*)(ptr + 20));
            Limit = (uint)(*(int*)(ptr + 24));
            Reserve = (uint)(*(int*)(ptr + 28));
            Offset = (uint)(*(int*)(ptr + 32));
            Stride = (uint)(*(int*)(ptr + 36));
            Extent = (uint)(*(int*)(ptr + 44));
        }
    }

    public uint Status;

    public uint Rate;

    public uint Capacity;

    public uint Offset;

    public uint Window;

    public uint Threshold;

    public uint Mode;

    public uint Gain;

    public uint Bias;

    public TableEntry[] Entries;

    /// <summary>
    /// Only 60 entries here: 60 * 48 = 2880, where nine trailing ints run to 2912, so the region
    /// must reach 2916 bytes.
    /// </summary>
    public unsafe TableBlock(void* memory)
    {
        byte* ptr = (byte*)memory;
        Status = (uint)(*(int*)(ptr + 2880));
        Rate = (uint)(*(int*)(ptr + 2884));
        Capacity = (uint)(*(int*)(ptr + 2888));
        Offset = (uint)(*(int*)(ptr + 2892));
        Window = (uint)(*(int*)(ptr + 2896));
        Threshold = (uint)(*(int*)(ptr + 2900));
        Mode = (uint)(*(int*)(ptr + 2904));
        Gain = (uint)(*(int*)(ptr + 2908));
        Bias = (uint)(*(int*)(ptr + 2912));
        Entries = new TableEntry[60];
        for (int i = 0; i < Entries.Length; i++)
        {
            Entries[i] = new TableEntry(ptr + i * 48);
        }
    }
}

[Serializable]
public class PacketRecord
{
    public int TrailerOffset;

    public int Size;

    public int Flags;

    public ushort Kind;

    public ushort Group;

    public ushort Index;

    public ushort Sequence;

    public byte Tag0;

    public byte Tag1;

    public byte Tag2;

    public byte Tag3;

    public byte Tag4;

    public byte Tag5;

    public byte Tag6;

    public byte Tag7;

    public byte[] Payload;

    /// <summary>
    /// Payload index 44 is byte 64 of the source block (20 + 44), and index 45 is byte 65.
    /// </summary>
    public int PayloadByte44 => Payload[44];

    public int PayloadByte45 => Payload[45];

    /// <summary>
    /// Header fields come from bytes 0-19, and the payload copy fills bytes 20-259, ending where
    /// TrailerOffset starts at 260.
    /// </summary>
    public unsafe PacketRecord(void* memory)
    {
        byte* ptr = (byte*)memory;
        TrailerOffset = *(int*)(ptr + 260);
        Size = *(int*)ptr;
        // Flags widens a single byte at offset 400, so its value is always 0 to 255.
        Flags = *(ptr + 400);
        Kind = *(ushort*)(ptr + 4);
        Group = *(ushort*)(ptr + 6);
        Index = *(ushort*)(ptr + 8);
        Sequence = *(ushort*)(ptr + 10);
        Tag0 = *(ptr + 12);
        Tag1 = *(ptr + 13);
        Tag2 = *(ptr + 14);
        Tag3 = *(ptr + 15);
        Tag4 = *(ptr + 16);
        Tag5 = *(ptr + 17);
        Tag6 = *(ptr + 18);
        Tag7 = *(ptr + 19);
        Payload = new byte[240];
        IntPtr source = new IntPtr(ptr + 20);
        // Marshal.Copy copies the 240 bytes into a new managed array, so Payload stays valid after
        // the source memory changes.
        Marshal.Copy(source, Payload, 0, Payload.Length);
    }
}

[Serializable]
public class TrackTable
{
    [Serializable]
    public class TrackEntry
    {
        public uint Id;

        public uint Start;

        public uint End;

        public uint Min;

        public uint Max;

        public uint Mean;

        public uint Variance;

        public unsafe TrackEntry(void* memory)
        {
            byte* ptr = (byte*)memory;
            Id = (uint)(*(int*)ptr);
            Start = (uint)(*(int*)(ptr + 4));
            End = (uint)(*(int*)(ptr + 8));
            Min = (uint)(*(int*)(ptr + 12));
            Max = (uint)(*(int*)(ptr + 16));
            Mean = (uint)(*(int*)(ptr + 20));
            Variance = (uint)(*(int*)(ptr + 24));
        }
    }

    public bool IsAvailable;

    public bool IsActive;

    public uint Size;

    public uint Offset;

    public TrackEntry[] Entries;

    /// <summary>
    /// Bytes 0 and 1 are the two flags, and Size and Offset are ints at 2 and 6, so entries start
    /// at offset 10.
    /// </summary>
    public unsafe TrackTable(void* memory)
    {
        byte* ptr = (byte*)memory;
        int available = ((*ptr != 0) ? 1 : 0);
        IsAvailable = available != 0;
        int active = ((*(ptr + 1) != 0) ? 1 : 0);
        IsActive = active != 0;
        Size = (uint)(*(int*)(ptr + 2));
        Offset = (uint)(*(int*)(ptr + 6));
        Entries = new TrackEntry[64];
        for (int i = 0; i < Entries.Length; i++)
        {
            // A 36-byte stride with 28 bytes read per entry means the 64th entry ends at 10 + 63 *
            // 36 + 28 = 2306, the minimum region size.
            Entries[i] = new TrackEntry(ptr + 10 + i * 36);
        }
    }
}
