/*
 * Wraps the server's configured signals for the views, with Create choosing the camera subclass
 * for camera signals. Each channel's received samples go into a ChannelBuffer, which keeps times
 * and values in two parallel lists under one lock and drops the oldest samples beyond its
 * capacity. Views read from the buffer through iterators over copied arrays, through the last
 * sample at a time, or through a linear interpolation. ClientChannelInfo pairs a channel with its
 * buffer, handing out the live buffer or a snapshot clone.
 */
using System;
using System.Collections.Generic;
using qualelia.IoConfiguration;

namespace qualelia.Client
{
    using qualelia.Client.Data;
    using TimeRange = qualelia.Client.Data.TimeRange;

    /// <summary>A signal of the server's IO configuration, as the views see it.</summary>
    public class ClientChannel : IScaledChannel
    {
        private readonly CSignal signal;

        public ClientChannel(CSignal signal)
        {
            this.signal = signal;
            // The id text is computed once here, not on every read.
            IdString = signal.Id.ToString();
        }

        public CSignal Signal { get { return signal; } }
        public string IdString { get; private set; }
        public string Name { get { return signal.Name; } }
        public string Unit { get { return signal.Unit; } }
        public bool Digital { get { return signal.Digital; } }
        public int ImageIndex { get { return signal.ImageIndex; } }
        public int Timebase { get { return signal.Timebase; } }
        public string Comment1 { get { return signal.Comment1; } }
        public string Comment2 { get { return signal.Comment2; } }
        public int DataType { get { return (int)(signal.Digital ? ChannelDataType.Bool : ChannelDataType.Float); } }
        /// <summary>
        /// Unscaled signals get a fixed range: 0..1 when digital, 0..100 otherwise.
        /// </summary>
        public double Min { get { return signal is CScaledSignal s ? s.Min : 0.0; } }
        public double Max { get { return signal is CScaledSignal s ? s.Max : (signal.Digital ? 1.0 : 100.0); } }

        public static ClientChannel Create(CSignal signal)
        {
            CCameraSignal camera = signal as CCameraSignal;
            return camera != null ? new ClientCameraChannel(camera) : new ClientChannel(signal);
        }
    }

    /// <summary>A camera of the server's configuration: its image server and camera name.</summary>
    public class ClientCameraChannel : ClientChannel, ICameraChannel
    {
        public ClientCameraChannel(CCameraSignal signal) : base(signal)
        {
            Camera = signal.Camera;
            VideoServer = signal.VideoServer;
        }

        public string Camera { get; private set; }
        public string VideoServer { get; private set; }
    }

    /// <summary>The samples of one channel that the server sent, oldest first, up to a maximum count.</summary>
    public class ChannelBuffer : IChannelData, IInterpolatedChannelData
    {
        private readonly object sync = new object();
        /// <summary>
        /// times and values always have the same count and index. LowerBound's binary search needs
        /// times in ascending order, which Append keeps only when each range starts at or after the
        /// last stored time.
        /// </summary>
        private readonly List<long> times;
        private readonly List<float> values;
        private readonly int capacity;
        private readonly int timebase;

        public ChannelBuffer(int timebase, int capacity)
        {
            this.timebase = timebase;
            this.capacity = capacity;
            times = new List<long>();
            values = new List<float>();
        }

        /// <summary>
        /// Copies under the source's lock, so a clone never sees an Append half done.
        /// </summary>
        private ChannelBuffer(ChannelBuffer other)
        {
            lock (other.sync)
            {
                timebase = other.timebase;
                capacity = other.capacity;
                times = new List<long>(other.times);
                values = new List<float>(other.values);
            }
        }

        public ChannelBuffer Clone() { return new ChannelBuffer(this); }

        /// <summary>Appends samples spread evenly over the range; an array of bool gives 0 and 1.</summary>
        public void Append(TimeRange range, Array samples)
        {
            int n = samples == null ? 0 : samples.Length;
            if (n == 0)
                return;
            // Integer division spreads the samples. Begin 0, End 1000 and 3 samples give step 333
            // and times 0, 333, 666; a range shorter than the count gives step 0 and equal times.
            long step = (range.End - range.Begin) / n;
            lock (sync)
            {
                for (int i = 0; i < n; i++)
                {
                    object v = samples.GetValue(i);
                    times.Add(range.Begin + i * step);
                    // Booleans become 1 or 0. Other element types go through Convert.ToSingle,
                    // which throws on values it cannot convert.
                    values.Add(v is bool b ? (b ? 1f : 0f) : Convert.ToSingle(v));
                }
                // Keeps the newest samples. With capacity 1000 and 1003 stored, the first 3 are
                // removed from both lists.
                int excess = times.Count - capacity;
                if (excess > 0)
                {
                    times.RemoveRange(0, excess);
                    values.RemoveRange(0, excess);
                }
            }
        }

        public int Timebase { get { return timebase; } }

        public TimeRange AvailableTimeRange
        {
            get
            {
                lock (sync)
                    return times.Count == 0 ? new TimeRange(0, 0) : new TimeRange(times[0], times[times.Count - 1] + 1);
            }
        }

        /// <summary>Reads the samples within the range; the range shrinks to what is there. No sample there: no iterator.</summary>
        public IChannelDataIterator Read(ref TimeRange requestedRange)
        {
            lock (sync)
            {
                // The window is half-open, Begin inclusive and End exclusive. For times 0, 10, 20,
                // 30 and a range 5..25, first is 1 and last is 3, so samples 10 and 20 are
                // returned and the range narrows to 10..21.
                int first = LowerBound(requestedRange.Begin);
                int last = LowerBound(requestedRange.End);
                if (last <= first)
                {
                    // With no sample in the window, the caller's range collapses to zero length at
                    // Begin.
                    requestedRange.End = requestedRange.Begin;
                    return null;
                }
                // Copies the slice so the iterator is unaffected by later Append or trimming.
                long[] t = times.GetRange(first, last - first).ToArray();
                float[] v = values.GetRange(first, last - first).ToArray();
                requestedRange.Intersect(new TimeRange(t[0], t[t.Length - 1] + 1));
                return new ChannelIterator(t, v, timebase);
            }
        }

        /// <summary>The last sample at or before the time, else the first one.</summary>
        public float GetValue(long timestamp)
        {
            lock (sync)
            {
                if (times.Count == 0)
                    return 0f;
                // Finds the last index whose time is at or before the timestamp. For times 0, 10,
                // 20 and t = 15, LowerBound(16) is 2, giving index 1, the sample at 10. A time
                // before every sample gives -1, which becomes 0.
                int i = LowerBound(timestamp + 1) - 1;
                return values[Math.Max(0, i)];
            }
        }

        public float GetInterpolatedValue(long timestamp)
        {
            lock (sync)
            {
                int i = LowerBound(timestamp);
                if (times.Count == 0)
                    return 0f;
                // Before the first sample i is 0, and after the last it equals Count, so the
                // nearest end value is returned unchanged.
                if (i == 0 || i >= times.Count)
                    return values[Math.Min(i, times.Count - 1)];
                // LowerBound guarantees times[i-1] < timestamp <= times[i], so the divisor is
                // never zero. For times 0, 10 with values 2, 4 at t = 5, f is 0.5 and the result
                // is 3.
                double f = (double)(timestamp - times[i - 1]) / (times[i] - times[i - 1]);
                return (float)(values[i - 1] + f * (values[i] - values[i - 1]));
            }
        }

        /// <summary>
        /// Returns the first index whose time is at least x, or Count if none is. List.BinarySearch
        /// may land on any of several equal entries, so the loop walks back to the first; for times
        /// 10, 10, 20 and x = 10 the result is 0, and for x = 15 it is the complement's 2.
        /// </summary>
        private int LowerBound(long x)
        {
            int i = times.BinarySearch(x);
            if (i < 0)
                return ~i;
            while (i > 0 && times[i - 1] == x)
                i--;
            return i;
        }
    }

    /// <summary>Walks a copy of a channel's samples.</summary>
    public class ChannelIterator : IChannelDataIterator
    {
        private readonly long[] times;
        private readonly float[] values;
        private int pos;

        public ChannelIterator(long[] times, float[] values, int timebase)
        {
            this.times = times;
            this.values = values;
            Timebase = timebase;
        }

        public int Timebase { get; private set; }
        /// <summary>The sample's time; past the last sample, the time the next one is due.</summary>
        public long CurrentX { get { return pos < times.Length ? times[pos] : times[times.Length - 1] + Timebase; } }
        public float CurrentValue { get { return values[pos]; } }
        public bool CurrentBool { get { return values[pos] != 0f; } }

        /// <summary>
        /// Restarts from the first sample, then moves to the first one at or after x.
        /// </summary>
        public void GotoX(long x)
        {
            pos = 0;
            NextX(x);
        }

        /// <summary>
        /// Only moves forward. An x earlier than the current sample leaves the position unchanged.
        /// </summary>
        public void NextX(long x)
        {
            while (pos < times.Length && times[pos] < x)
                pos++;
        }

        public void Next() { pos++; }
        public void NextPoint() { pos++; }
        public bool IsEob() { return pos >= times.Length; }
    }

    public class ClientChannelInfo : IChannelInfo
    {
        private readonly ChannelBuffer buffer;

        public ClientChannelInfo(ClientChannel channel, ChannelBuffer buffer)
        {
            Channel = channel;
            this.buffer = buffer;
            // New entries start valid. Valid is settable afterwards.
            Valid = true;
        }

        public string Id { get { return Channel.IdString; } }
        public IChannel Channel { get; private set; }
        public bool Valid { get; set; }
        public IChannelData Data { get { return buffer; } }
        /// <summary>
        /// Data is the live buffer that keeps growing, while CloneData gives an independent copy
        /// that later Appends do not change.
        /// </summary>
        public IChannelData CloneData() { return buffer.Clone(); }
    }
}
