/*
 * Speed to time conversion (order analysis): the speed channel, in length units per second, is
 * integrated to a length position and the data is resampled every resLength length units.
 */
using System;

namespace qualelia.FFT.Managed
{
    public class STTConverter : InputConverter
    {
        private int tbData;
        private int tbAdvance;
        private double position;

        public STTConverter(ConversionStore store, int tbData, int tbAdvance, double resLength) : base(store)
        {
            this.tbData = tbData;
            this.tbAdvance = tbAdvance;
            this.resLength = resLength;
        }

        public void Add(SignalSlice data, SignalSlice speed)
        {
            Enqueue(data, speed);
        }

        protected override void Convert(SignalSlice[] slices)
        {
            SignalSlice data = slices[0];
            SignalSlice speed = slices[1];
            if (speed.Count == 0)
                return;
            double dt = tbData * 1E-7;
            for (int i = 0; i < data.Count; i++)
            {
                long x = data.StartX + (long)i * tbData;
                int j = (int)Math.Max(0, Math.Min(speed.Count - 1, (x - speed.StartX) / tbAdvance));
                AddAtPosition(data[i], position, 0.0);
                position += Math.Abs(speed[j]) * dt;
            }
        }

        public override void Clear()
        {
            base.Clear();
            position = 0;
        }
    }
}
