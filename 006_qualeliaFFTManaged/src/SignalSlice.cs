/*
 * A run of equidistant values read from one channel, starting at StartX (100 ns units).
 */
namespace qualelia.FFT.Managed
{
    public class SignalSlice
    {
        private long startX;
        private float[] values;
        private int count;

        public SignalSlice(long startX, int capacity)
        {
            this.startX = startX;
            this.values = new float[capacity > 0 ? capacity : 16];
        }

        public void Add(float value)
        {
            if (count == values.Length)
                System.Array.Resize(ref values, values.Length * 2);
            values[count++] = value;
        }

        public long StartX { get { return startX; } }
        public int Count { get { return count; } }
        public float this[int index] { get { return values[index]; } }
    }
}
