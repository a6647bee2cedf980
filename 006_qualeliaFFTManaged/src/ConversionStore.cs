/*
 * Collects resampled values into blocks of ResData values. A completed block waits for the worker;
 * when a newer block completes first, the waiting one is dropped and counted as skipped. After
 * each block the last Overlap part of it is kept as the start of the next block.
 */
using System;

namespace qualelia.FFT.Managed
{
    public class ConversionStore
    {
        private readonly object sync = new object();
        private float[] buffer;
        private int fill;
        private float overlap;
        private ConversionData output;
        private int resSkipped;
        private int lostCount;
        private int clearCount;

        public ConversionStore(int resData, float overlap)
        {
            this.buffer = new float[resData];
            this.Overlap = overlap;
        }

        public float Overlap
        {
            get { return overlap; }
            set { overlap = Math.Max(0f, Math.Min(value, 1f - 1f / buffer.Length)); }
        }

        /// <summary>Part of the current block that is filled, 0 to 1.</summary>
        public float FillFactor
        {
            get { return (float)fill / buffer.Length; }
        }

        public void Add(float value)
        {
            lock (sync)
            {
                buffer[fill++] = value;
                if (fill == buffer.Length)
                {
                    if (output != null)
                        resSkipped++;
                    output = new ConversionData();
                    output.Buffer = (float[])buffer.Clone();
                    output.ResSkipped = resSkipped;
                    output.LostCount = lostCount;
                    output.ClearCount = clearCount;
                    int keep = (int)(buffer.Length * overlap);
                    Array.Copy(buffer, buffer.Length - keep, buffer, 0, keep);
                    fill = keep;
                }
            }
        }

        /// <summary>
        /// The input is not continuous: the partly filled block is discarded, lost values are
        /// counted.
        /// </summary>
        public void Discontinuity(int lost)
        {
            lock (sync)
            {
                lostCount += lost;
                if (fill > 0)
                    clearCount++;
                fill = 0;
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                fill = 0;
                output = null;
                resSkipped = lostCount = clearCount = 0;
            }
        }

        /// <summary>Returns the waiting block, or null when no block is complete.</summary>
        public ConversionData PullOutput()
        {
            lock (sync)
            {
                ConversionData data = output;
                if (data != null)
                {
                    output = null;
                    resSkipped = lostCount = clearCount = 0;
                }
                return data;
            }
        }
    }
}
