/*
 * Length to time conversion: the length channel gives the position of the material; the data is
 * resampled every resLength length units, on a grid starting at StartLength. A length that goes
 * back (a reset of the length counter) starts the block again.
 */
using System;

namespace qualelia.FFT.Managed
{
    public class LTTConverter : InputConverter
    {
        private int tbData;
        private int tbAdvance;
        private double startLength;

        public LTTConverter(ConversionStore store, int tbData, int tbAdvance, double resLength) : base(store)
        {
            this.tbData = tbData;
            this.tbAdvance = tbAdvance;
            this.resLength = resLength;
        }

        public double StartLength
        {
            set { startLength = value; }
        }

        public void Add(SignalSlice data, SignalSlice length)
        {
            Enqueue(data, length);
        }

        protected override void Convert(SignalSlice[] slices)
        {
            SignalSlice data = slices[0];
            SignalSlice length = slices[1];
            if (length.Count == 0)
                return;
            for (int i = 0; i < data.Count; i++)
            {
                long x = data.StartX + (long)i * tbData;
                double idx = Math.Max(0, Math.Min(length.Count - 1, (double)(x - length.StartX) / tbAdvance));
                int j = (int)idx;
                double pos = j + 1 < length.Count ? length[j] + (length[j + 1] - length[j]) * (idx - j) : length[j];
                if (pos >= startLength)
                    AddAtPosition(data[i], pos, startLength);
            }
        }
    }
}
