/*
 * One averaged spectrum handed to the client, with the bookkeeping of the block it came from.
 */
namespace qualelia.FFT.Managed
{
    public class FFTResult
    {
        private double[] data;
        private int lostCount;
        private int clearCount;
        private int resSkipped;

        public FFTResult(double[] average, int lostCount, int clearCount, int resSkipped)
        {
            this.data = average;
            this.lostCount = lostCount;
            this.clearCount = clearCount;
            this.resSkipped = resSkipped;
        }

        /// <summary>The spectrum lines; line k lies at k times the frequency resolution.</summary>
        public double[] Data { get { return data; } }
        /// <summary>Input values lost in gaps of the input before this block.</summary>
        public int LostCount { get { return lostCount; } }
        /// <summary>Times the partly filled block was discarded before this block.</summary>
        public int ClearCount { get { return clearCount; } }
        /// <summary>Completed blocks that were replaced by newer ones before they were calculated.</summary>
        public int ResSkipped { get { return resSkipped; } }
    }
}
