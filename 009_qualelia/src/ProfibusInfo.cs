/*
 * Carries fieldbus diagnostic results and compact sample values between server and client as plain
 * serializable fields. A ProfibusInfo holds global flags and a list of ProfibusNode objects, and
 * each node holds its own list, so the data forms a tree. The sample structs pair a value with a
 * counter under one-byte packing. BoolData packs a 14-bit count, a validity bit and a state bit
 * into one 16-bit word. The other sample structs keep a byte counter beside the value, with 0xFF
 * marking invalid data.
 */
using System;
using System.Collections;

namespace qualelia
{
    [Serializable]
    public class ProfibusInfo
    {
        public bool GlobalError;
        public int SecondsRemaining;
        public int S7Timeout;

        /// <summary>
        /// Not created by the constructor, so it is null until assigned.
        /// </summary>
        public ArrayList Nodes;

        public ProfibusInfo()
        {
        }
    }

    [Serializable]
    public class ProfibusNode
    {
        public int ImageIndex;
        public string Text;
        public ArrayList Nodes;

        /// <summary>
        /// Excluded from serialization, so it stays local to the process and is null on the
        /// receiving side.
        /// </summary>
        [NonSerialized]
        public object Tag;

        public ProfibusNode()
        {
            // Starts empty with capacity two and grows as entries are added, so it is never null
            // after construction.
            Nodes = new ArrayList(2);
        }
    }

    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct BoolData
    {
        /// <summary>
        /// Bits 0-13 hold the count, bit 14 marks the value as valid and bit 15 holds the boolean
        /// state, as read by Count and Value.
        /// </summary>
        public UInt16 data;

        /// <summary>
        /// Reinterprets the signed word's bits; for example -1 becomes 0xFFFF, which reads as count
        /// 16383 and value 1.0.
        /// </summary>
        public BoolData(Int16 d)
        {
            data = (UInt16)d;
        }

        public int Count
        {
            get { return data & 0x3FFF; }
            set
            {
                // Keeps the two flag bits and replaces only the low 14 bits, so a count above
                // 16383 wraps; for example 16385 is stored as 1.
                data = (UInt16)((UInt16)(data & 0xC000) | ((UInt16)value & 0x3FFF));
            }
        }

        public float Value
        {
            get
            {
                // Without the valid bit the value reads as NaN, whatever bit 15 holds.
                if ((data & 0x4000) != 0)
                {
                    if ((data & 0x8000) == 0)
                        return 0;

                    return 1.0f;
                }

                return float.NaN;
            }
            set
            {
                if (float.IsNaN(value))
                {
                    data = (ushort)(data & 0x3FFF);
                }
                else
                {
                    // Zero clears bit 15 and sets the valid bit, and any other number sets both;
                    // for example 0xC005 set to 0 becomes 0x4005, and set to NaN becomes 0x0005,
                    // keeping count 5.
                    data = (value == 0.0f) ? (ushort)((data & 0x7FFF) | 0x4000) : (ushort)(data | 0xC000);
                }
            }
        }

        static public BoolData InvalidData
        {
            // An all-zero word: count 0 and valid bit clear, so Value reads NaN.
            get { return new BoolData(0); }
        }
    }

    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct Int16Data
    {
        public byte Count;
        public Int16 Value;

        public Int16Data(byte count, Int16 val)
        {
            Count = count;
            Value = val;
        }

        /// <summary>
        /// A counter of 0xFF marks the sample as invalid; the value itself stays 0.
        /// </summary>
        static public Int16Data InvalidData { get { return new Int16Data(0xFF, 0); } }
    }

    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct RealData
    {
        public byte Count;
        public Single Value;

        public RealData(byte count, Single val)
        {
            Count = count;
            Value = val;
        }

        static public RealData InvalidData { get { return new RealData(0xFF, Single.NaN); } }

        /// <summary>
        /// Packs the counter, then the four bytes of the float in the machine's byte order, giving
        /// five bytes that match the packed layout.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] buf = new byte[5];
            buf[0] = Count;
            byte[] valBuf = BitConverter.GetBytes(Value);
            for (int i = 0; i < valBuf.Length && (i + 1) < buf.Length; ++i)
            {
                buf[i + 1] = valBuf[i];
            }
            return buf;
        }
    }

    [Serializable()]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct Int64Data
    {
        public byte Count;
        public Int64 Value;

        public Int64Data(byte count, Int64 val)
        {
            Count = count;
            Value = val;
        }

        static public Int64Data InvalidData { get { return new Int64Data(0xFF, Int64.MinValue); } }

        /// <summary>
        /// Nine bytes: the counter first, then the eight value bytes in the machine's byte order.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] buf = new byte[9];
            buf[0] = Count;
            byte[] valBuf = BitConverter.GetBytes(Value);
            for (int i = 0; i < valBuf.Length && (i + 1) < buf.Length; ++i)
            {
                buf[i + 1] = valBuf[i];
            }
            return buf;
        }
    }

    [Serializable()]
    public class SignalRequest
    {
        public SignalId signalId;
        /// <summary>
        /// Not set by the constructor, so a new request starts as false.
        /// </summary>
        public bool valid;

        public SignalRequest(SignalId id)
        {
            signalId = id;
        }
    }

    [Serializable()]
    public class IoDataMessage
    {
        public int requestId;
        public TimeRange timeRange;
        public Array[] data;

        public IoDataMessage()
        {
        }
    }
}
