/*
 * Base of the converters that turn incoming slices into the equidistant values of the
 * conversion store. Slices are queued by the producer and converted on the worker thread in
 * ProcessInput. Speed and length conversion share the resampling at equal length steps.
 */
using System;
using System.Collections.Generic;

namespace qualelia.FFT.Managed
{
    public abstract class InputConverter
    {
        protected readonly object sync = new object();
        protected ConversionStore store;
        protected Queue<SignalSlice[]> input = new Queue<SignalSlice[]>();

        // resampling state at equal length steps (speed and length mode)
        protected double resLength;
        private bool havePrev;
        private float prevValue;
        private double prevPos;
        private double nextPos;

        protected InputConverter(ConversionStore store)
        {
            this.store = store;
        }

        protected void Enqueue(params SignalSlice[] slices)
        {
            lock (sync)
                input.Enqueue(slices);
        }

        public void ProcessInput()
        {
            while (true)
            {
                SignalSlice[] slices;
                lock (sync)
                {
                    if (input.Count == 0)
                        return;
                    slices = input.Dequeue();
                }
                Convert(slices);
            }
        }

        protected abstract void Convert(SignalSlice[] slices);

        public virtual void Clear()
        {
            lock (sync)
                input.Clear();
            havePrev = false;
        }

        /// <summary>
        /// Adds a data value measured at length position pos; every grid point origin + k *
        /// resLength passed since the previous value gets a linearly interpolated value.
        /// </summary>
        protected void AddAtPosition(float value, double pos, double origin)
        {
            if (!havePrev || pos < prevPos)
            {
                // start, or the length went back: the grid starts again at the next step
                if (havePrev)
                    store.Discontinuity(0);
                havePrev = true;
                prevValue = value;
                prevPos = pos;
                nextPos = origin + Math.Ceiling((pos - origin) / resLength) * resLength;
                if (nextPos == pos)
                {
                    store.Add(value);
                    nextPos += resLength;
                }
                return;
            }
            while (nextPos <= pos)
            {
                double frac = pos > prevPos ? (nextPos - prevPos) / (pos - prevPos) : 1.0;
                store.Add((float)(prevValue + (value - prevValue) * frac));
                nextPos += resLength;
            }
            prevValue = value;
            prevPos = pos;
        }
    }
}
