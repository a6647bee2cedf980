/*
 * The calculation settings of one spectrum: block size, input mode with its timebases and length
 * resolution, overlap, averaging and the options handed to the FFT routine.
 */
namespace qualelia.FFT.Managed
{
    public class CalcSettings
    {
        private FFTInputMode inputMode = FFTInputMode.Time;
        private int tbData = 10000;
        private int tbAdvance = 10000;
        private double resLength = 0.001;
        private int resData = 1024;
        private float overlap = 0.5f;
        private int averagingCount = 1;
        private AveragingType averagingType = AveragingType.Linear;
        private double startLength = 0;
        private FFTComponent component = FFTComponent.Amplitude;
        private bool surpressDc = true;
        private FFTValueMode valueMode = FFTValueMode.Absolute;
        private FFTWindow window = FFTWindow.Hanning;

        public FFTInputMode InputMode { get { return inputMode; } set { inputMode = value; } }
        /// <summary>Timebase of the data channel in units of 100 ns.</summary>
        public int TbData { get { return tbData; } set { tbData = value; } }
        /// <summary>Timebase of the speed or length channel in units of 100 ns.</summary>
        public int TbAdvance { get { return tbAdvance; } set { tbAdvance = value; } }
        /// <summary>Length units between two resampled values (speed and length mode).</summary>
        public double ResLength { get { return resLength; } set { resLength = value; } }
        /// <summary>Number of values in one FFT block; the spectrum has ResData / 2 lines.</summary>
        public int ResData { get { return resData; } set { resData = value; } }
        /// <summary>Part of a block (0..1) that is kept for the next block.</summary>
        public float Overlap { get { return overlap; } set { overlap = value; } }
        public int AveragingCount { get { return averagingCount; } set { averagingCount = value; } }
        public AveragingType AveragingType { get { return averagingType; } set { averagingType = value; } }
        public double StartLength { get { return startLength; } set { startLength = value; } }
        public FFTComponent Component { get { return component; } set { component = value; } }
        public bool SurpressDc { get { return surpressDc; } set { surpressDc = value; } }
        public FFTValueMode ValueMode { get { return valueMode; } set { valueMode = value; } }
        public FFTWindow Window { get { return window; } set { window = value; } }

        public WrapperSettings WrapperSettings
        {
            get { return new WrapperSettings(component, surpressDc, valueMode, window); }
        }

        public CalcSettings Clone()
        {
            return (CalcSettings)MemberwiseClone();
        }
    }
}
