/*
 * Time to time conversion: the data values already are equidistant in time and go to the store
 * as they are. A gap between slices discards the partly filled block; values already seen are
 * skipped.
 */
namespace qualelia.FFT.Managed
{
    public class TTTConverter : InputConverter
    {
        private int tbData;
        private long nextX = long.MinValue;

        public TTTConverter(ConversionStore store, int tbData) : base(store)
        {
            this.tbData = tbData;
        }

        public void Add(SignalSlice data)
        {
            Enqueue(data);
        }

        protected override void Convert(SignalSlice[] slices)
        {
            SignalSlice data = slices[0];
            int first = 0;
            if (nextX != long.MinValue)
            {
                if (data.StartX > nextX)
                    store.Discontinuity((int)((data.StartX - nextX) / tbData));
                else if (data.StartX < nextX)
                    first = (int)((nextX - data.StartX) / tbData);
            }
            for (int i = first; i < data.Count; i++)
                store.Add(data[i]);
            long end = data.StartX + (long)data.Count * tbData;
            if (end > nextX)
                nextX = end;
        }

        public override void Clear()
        {
            base.Clear();
            nextX = long.MinValue;
        }
    }
}
