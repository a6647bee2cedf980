/*
 * Unpacks a fixed binary record from unmanaged memory into managed fields. Each value is read at a
 * hard-coded byte offset in the machine's native byte order. Every byte-array field is a fresh
 * copy, so the record keeps no reference to the source memory after construction.
 */
using System;
using System.Runtime.InteropServices;

public class DeviceRecord
{
    public uint Version;
    public uint Length;
    public uint Crc;
    public uint Flags;
    public byte[] Serial;
    public byte[] Revision;
    public byte[] Guid;
    public byte[] Code;
    public byte[] Signature;
    public byte[] Reserved;
    public byte[] Tag;
    public byte[] Extra;
    public byte[] Mark;
    public byte[] Stamp;
    public byte[] Token;
    public byte[] Nonce;
    public byte[] Key;
    public byte[] Salt;
    public byte[] Checksum;
    public byte[] Offset;
    public byte[] Sequence;
    public byte Mode;
    public byte[] Option;
    public byte[] Setting;
    public byte[] Tail;
    public byte Level;
    public byte[] Channel;
    public byte[] Group;
    public byte[] Bank;
    public byte[] Slot;
    public byte[] Payload;
    public int[] Counters;
    public byte[] Trailer;
    public Triplet[] Entries;

    /// <summary>
    /// The pointer must address at least 314 readable bytes, since the last entry ends at 218 + 7 ×
    /// 12 + 12 = 314. Offsets are packed with no padding, so the single bytes Mode at 140 and Level
    /// at 153 push later fields off four-byte alignment.
    /// </summary>
    public unsafe DeviceRecord(void* data)
    {
        byte* p = (byte*)data;

        this.Version = *(uint*)p;
        this.Length = *(uint*)(p + 4);
        this.Crc = *(uint*)(p + 8);
        this.Flags = *(uint*)(p + 12);
        this.Serial = ReadBytes(p, 16, 4);
        this.Revision = ReadBytes(p, 20, 4);
        this.Guid = ReadBytes(p, 24, 16);
        this.Code = ReadBytes(p, 40, 4);
        this.Signature = ReadBytes(p, 44, 16);
        this.Reserved = ReadBytes(p, 60, 4);
        this.Tag = ReadBytes(p, 64, 4);
        this.Extra = ReadBytes(p, 68, 8);
        this.Mark = ReadBytes(p, 76, 4);
        this.Stamp = ReadBytes(p, 80, 4);
        this.Token = ReadBytes(p, 84, 4);
        this.Nonce = ReadBytes(p, 88, 4);
        this.Key = ReadBytes(p, 92, 16);
        this.Salt = ReadBytes(p, 108, 16);
        this.Checksum = ReadBytes(p, 124, 8);
        this.Offset = ReadBytes(p, 132, 4);
        this.Sequence = ReadBytes(p, 136, 4);
        this.Mode = p[140];
        this.Option = ReadBytes(p, 141, 4);
        this.Setting = ReadBytes(p, 145, 4);
        this.Tail = ReadBytes(p, 149, 4);
        this.Level = p[153];
        this.Channel = ReadBytes(p, 154, 4);
        this.Group = ReadBytes(p, 158, 4);
        this.Bank = ReadBytes(p, 162, 4);
        this.Slot = ReadBytes(p, 166, 4);
        this.Payload = ReadBytes(p, 170, 8);

        this.Counters = new int[8];
        // Copies eight 32-bit integers from bytes 178 to 209, which is why Trailer starts at 210.
        Marshal.Copy(new IntPtr(p + 178), this.Counters, 0, this.Counters.Length);

        this.Trailer = ReadBytes(p, 210, 8);

        this.Entries = new Triplet[8];
        // Each Triplet reads 12 bytes, so entry i starts at 218 + 12i; for example, entry 2 starts
        // at 242.
        for (int i = 0; i < this.Entries.Length; ++i)
            this.Entries[i] = new Triplet(p + 218 + i * 12);
    }

    /// <summary>
    /// Copies count bytes, starting offset bytes past data, into a new array.
    /// </summary>
    private static unsafe byte[] ReadBytes(byte* data, int offset, int count)
    {
        byte[] result = new byte[count];
        Marshal.Copy(new IntPtr(data + offset), result, 0, count);
        return result;
    }
}
