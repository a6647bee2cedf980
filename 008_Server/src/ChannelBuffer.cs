/*
 * Holds one Modbus slave's memory image in two arrays: a byte array for 16-bit registers and a
 * bit-packed array for coils. Every read and write takes a per-instance lock and clamps its length
 * to what fits. Callers in ChannelSequence and ModbusMaster put input registers at byte 0x20000
 * and discrete inputs at bit 0x10000, after the holding registers and coils. An Alive flag and a
 * missed-poll counter track whether the slave still answers: RegisterMiss counts up, and a frame
 * from the slave sets Alive again.
 */
using System;

[Serializable]
internal partial class ChannelBuffer : IComparable<ChannelBuffer>
{
    public int Address;
    public bool Enabled;
    public bool IsBusy;
    /// <summary>
    /// 262144 bytes at two bytes per register; callers store each register low byte first.
    /// </summary>
    protected byte[] registers;
    /// <summary>
    /// 16384 bytes, that is 131072 bits, eight coils per byte with the lowest bit first.
    /// </summary>
    protected byte[] coils;
    [NonSerialized]
    protected object syncLock;
    protected int windowStart;
    protected int windowEnd;
    protected bool deleted;
    protected int missedPolls;

    public ChannelBuffer(int address, bool enabled, bool alive)
    {
        Address = address;
        Enabled = enabled;
        // The alive argument goes into the deleted field, which is the field the Alive property
        // reads and writes.
        deleted = alive;
        IsBusy = false;
        syncLock = new object();
        registers = new byte[262144];
        coils = new byte[16384];
        missedPolls = 0;
        windowStart = -1;
        windowEnd = -1;
    }

    public bool Alive
    {
        get { return deleted; }
        set
        {
            deleted = value;
            // A true value clears the miss count, so RegisterMiss starts again from zero.
            if (value)
                missedPolls = 0;
        }
    }

    public void WriteRegisters(int offset, byte[] data, int index, int length)
    {
        using (new LockScope(syncLock))
        {
            // Clamps to the room left after offset and to the bytes left in data after index; a
            // negative result becomes zero, so Array.Copy copies nothing.
            int count = Math.Min(length, registers.Length - offset);
            count = Math.Max(0, Math.Min(count, data.Length - index));
            Array.Copy(data, index, registers, offset, count);
            NotifyChanged(true);
        }
    }

    public byte[] ReadRegisters(int offset, int length)
    {
        using (new LockScope(syncLock))
        {
            length = Math.Max(0, Math.Min(length, registers.Length - offset));
            byte[] result = new byte[length];
            Array.Copy(registers, offset, result, 0, result.Length);
            return result;
        }
    }

    public void WriteCoils(int bitOffset, byte[] data, int index, int count)
    {
        using (new LockScope(syncLock))
        {
            count = Math.Min(count, (coils.Length << 3) - bitOffset);
            count = Math.Max(0, Math.Min(count, (data.Length - index) << 3));
            // When both the start bit and the count fall on byte boundaries, whole bytes are
            // copied; otherwise bits go one at a time. For example, bitOffset 3, count 2 and data
            // byte 0b10 clear coil bit 3 and set coil bit 4.
            if (bitOffset % 8 == 0 && count % 8 == 0)
            {
                Array.Copy(data, index, coils, bitOffset / 8, count / 8);
            }
            else
            {
                for (int i = 0; i < count; i++, bitOffset++)
                {
                    bool set = (data[(i >> 3) + index] & (1 << (i & 7))) != 0;
                    int k = bitOffset / 8;
                    if (set)
                        coils[k] = (byte)(coils[k] | (1 << (bitOffset % 8)));
                    else
                        coils[k] = (byte)(coils[k] & ~(1 << (bitOffset % 8)));
                }
            }
            NotifyChanged(false);
        }
    }

    public byte[] ReadCoils(int bitOffset, int count)
    {
        using (new LockScope(syncLock))
        {
            count = Math.Max(0, Math.Min(count, (coils.Length << 3) - bitOffset));
            // One byte for each started group of eight bits, so count 10 gives 2 bytes; bits past
            // count stay zero in the new array.
            byte[] result = new byte[(int)Math.Ceiling(count * 0.125)];
            if (bitOffset % 8 == 0 && count % 8 == 0)
            {
                Array.Copy(coils, bitOffset / 8, result, 0, result.Length);
                return result;
            }
            for (int i = 0; i < count; i++, bitOffset++)
            {
                bool set = (coils[bitOffset / 8] & (1 << (bitOffset % 8))) != 0;
                int k = i >> 3;
                if (set)
                    result[k] = (byte)(result[k] | (1 << (i & 7)));
                else
                    result[k] = (byte)(result[k] & ~(1 << (i & 7)));
            }
            return result;
        }
    }

    public int CompareTo(ChannelBuffer slave)
    {
        // Orders buffers by ascending slave address.
        return Address - slave.Address;
    }

    public void SetWindow(int start, int end)
    {
        using (new LockScope(syncLock))
        {
            windowStart = start;
            windowEnd = end;
        }
    }

    /// <summary>
    /// Reads both values without taking syncLock.
    /// </summary>
    public void GetWindow(ref int start, ref int end)
    {
        start = windowStart;
        end = windowEnd;
    }

    public void RegisterMiss()
    {
        // Six calls without Alive being set to true in between mark the slave as not alive.
        missedPolls++;
        if (missedPolls >= 6)
            deleted = false;
    }
}
