/*
 * Plays back recorded signals in fixed-width steps for plotting. Each channel first resamples a
 * whole recorded series into its own buffer in ProcessBlock: floats for analog channels, packed
 * bits for digital ones. PlaybackSession.Advance then moves the playback position, wrapping
 * between start and end. It asks every channel through SetBlockSize for the next block of samples,
 * which are read circularly from that buffer. FillEntries wraps each channel in a resampling
 * iterator for a ChannelList.
 */
using System;
using System.Collections.Generic;

using qualelia;

internal partial class PlaybackSession
{
    protected List<IBlockProcessor> channels;
    protected IoConfig settings;
    protected IMessageSink playbackDevice;
    protected Exception lastError;
    protected long start;
    protected long end;
    protected long position;
    protected double rate;
    protected string filename;

    public PlaybackSession()
    {
        channels = null;
    }

    public void FillEntries(ChannelList list)
    {
        if (channels != null)
        {
            for (int i = 0; i < channels.Count; i++)
            {
                // Any channel that is not an AnalogChannel is treated as a DigitalChannel.
                AnalogChannel analog = channels[i] as AnalogChannel;
                if (analog != null)
                {
                    list.Add(new ResamplingIterator(analog, analog.interval));
                }
                else
                {
                    DigitalChannel digital = channels[i] as DigitalChannel;
                    list.Add(new BitResamplingIterator(digital, digital.interval));
                }
            }
        }
    }

    public void Reset()
    {
        List<IBlockProcessor> localChannels = channels;
        if (localChannels != null)
        {
            localChannels.Clear();
            channels = null;
        }
        filename = "";
    }

    public void Advance(long width)
    {
        List<IBlockProcessor> localChannels = channels;
        if (localChannels != null)
        {
            // Moves by rate × width and wraps anything past end back into the range. For example,
            // start 0, end 100, position 90, rate 1 and width 20 give next 110, so position
            // becomes 110 % 100 = 10. A next exactly equal to end is kept.
            long next = position + (long)(rate * width);
            if (next > end)
                position = (next - start) % (end - start) + start;
            else
                position = next;

            foreach (IBlockProcessor channel in localChannels)
                channel.SetBlockSize(width);
        }
    }

    public PlaybackDiag CreateDiagnostics()
    {
        PlaybackDiag diag = new PlaybackDiag();
        diag.Filename = filename;
        diag.RelativePos = position;
        return diag;
    }
}

internal class AnalogChannel : IBlockProcessor
{
    public int interval;
    public SignalId signal;
    public int sampleCount;
    public float[] samples;
    protected int writeIndex;
    protected float[] buffer;

    public AnalogChannel(SignalId signal, int interval)
    {
        this.signal = signal;
        this.interval = interval;
        sampleCount = 0;
        samples = new float[100];
        writeIndex = 0;
        buffer = null;
    }

    /// <summary>
    /// Resamples data onto a grid of count points spaced interval × timeScale from 'from', applying
    /// factor and offset. Points before dataStart or past the data become 0. Returns the buffer
    /// size in bytes, 4 per float.
    /// </summary>
    public virtual int ProcessBlock(float[] data, long dataInterval, long dataStart, long from, long to, double factor, double offset, double timeScale)
    {
        long step = (long)(interval * timeScale);
        int count = Math.Max(1, (int)((to - from) / step));
        buffer = new float[count];
        writeIndex = 0;

        long time = from;
        int index = Math.Max(0, (int)((from - dataStart) / dataInterval));
        long indexTime = index * dataInterval + dataStart;

        // When the source starts at 0 with one value per step, the values are copied in order
        // starting from the index of 'from'.
        if (dataStart == 0 && dataInterval == step)
        {
            // one value per step -> copy directly
            int copyCount = Math.Max(0, Math.Min(count, data.Length - index));
            int counter;
            for (counter = 0; counter < copyCount; counter++, index++)
                buffer[counter] = (float)(data[index] * factor + offset);

            for (counter = copyCount; counter < count; counter++)
                buffer[counter] = 0f;
        }
        else
        {
            for (int counter = 0; counter < count; counter++, time += step)
            {
                if (time < dataStart)
                {
                    // value lies before start of measurement
                    buffer[counter] = 0f;
                    continue;
                }

                // Advances to the source sample whose interval contains time; for example,
                // dataInterval 5 and step 10 move index by two per point, taking every second
                // value.
                while (time >= indexTime + dataInterval)
                {
                    index++;
                    indexTime += dataInterval;
                }

                if (index < data.Length)
                    buffer[counter] = (float)(data[index] * factor + offset);
                else
                    buffer[counter] = 0f;
            }
        }

        return count * 4;
    }

    public virtual void SetBlockSize(long width)
    {
        // Copies the next width / interval samples from the buffer, wrapping round its end. For
        // example, with buffer length 10, writeIndex 7 and count 5, it copies 7..9, then 0..1, and
        // writeIndex becomes 12 % 10 = 2. If count exceeds the buffer length, the buffer is
        // repeated from its start.
        int count = (int)(width / interval);
        sampleCount = count;
        if (samples.Length < count)
            samples = new float[count];

        int length = buffer.Length;
        if (writeIndex + count < length)
        {
            Buffer.BlockCopy(buffer, writeIndex * 4, samples, 0, count * 4);
            writeIndex += sampleCount;
        }
        else
        {
            int copied = length - writeIndex;
            Buffer.BlockCopy(buffer, writeIndex * 4, samples, 0, copied * 4);
            while (copied < sampleCount)
            {
                int chunk = Math.Min(sampleCount - copied, buffer.Length);
                Buffer.BlockCopy(buffer, 0, samples, copied * 4, chunk * 4);
                copied += chunk;
            }
            writeIndex = (writeIndex + sampleCount) % buffer.Length;
        }
    }
}

internal class DigitalChannel : IBlockProcessor
{
    public int interval;
    public SignalId signal;
    public int sampleCount;
    public uint[] bits;
    protected int writeIndex;
    protected int length;
    protected uint[] sourceBits;

    public DigitalChannel(SignalId signal, int interval)
    {
        this.signal = signal;
        this.interval = interval;
        sampleCount = 0;
        bits = new uint[10];
        writeIndex = 0;
        sourceBits = null;
    }

    public virtual int ProcessBlock(float[] data, long dataInterval, long dataStart, long from, long to, double factor, double offset, double timeScale)
    {
        long step = (long)(interval * timeScale);
        int count = Math.Max(1, (int)((to - from) / step));
        // One bit per point, 32 per word; for example, count 40 needs two words, and ProcessBlock
        // returns 8 bytes.
        sourceBits = new uint[(count + 31) / 32];
        writeIndex = 0;
        length = count;

        long time = from;
        int index = Math.Max(0, (int)((from - dataStart) / dataInterval));
        long indexTime = index * dataInterval + dataStart;

        for (int counter = 0; counter < count; counter++, time += step)
        {
            if (time >= dataStart)
            {
                while (time >= indexTime + dataInterval)
                {
                    index++;
                    indexTime += dataInterval;
                }

                // A bit is set only for a nonzero source value; points before dataStart or past
                // the data stay 0.
                if (index < data.Length && data[index] != 0f)
                    sourceBits[counter / 32] |= 1u << (counter % 32);
            }
        }

        return sourceBits.Length * 4;
    }

    public virtual void SetBlockSize(long width)
    {
        // Unpacks the next width / interval bits from sourceBits, wrapping at length, into bits.
        // Each output word is cleared when its first bit is written, so earlier contents of the
        // words used do not survive.
        int count = (int)(width / interval);
        sampleCount = count;
        if (bits.Length * 32 < count)
            bits = new uint[(count + 31) / 32];

        for (int counter = 0; counter < sampleCount; counter++)
        {
            int bit = counter % 32;
            if (bit == 0)
                bits[counter / 32] = 0u;

            if ((sourceBits[writeIndex / 32] & (1u << (writeIndex % 32))) != 0)
                bits[counter / 32] |= 1u << bit;

            writeIndex++;
            if (writeIndex >= length)
                writeIndex = 0;
        }
    }
}
