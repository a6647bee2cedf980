/*
 * One completed block of resampled values, ready for the FFT.
 */
namespace qualelia.FFT.Managed
{
    public class ConversionData
    {
        public float[] Buffer;
        public int ResSkipped;
        public int LostCount;
        public int ClearCount;
    }
}
