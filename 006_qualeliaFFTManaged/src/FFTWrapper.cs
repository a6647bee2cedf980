/*
 * Defines the option enums and the settings struct passed by value to the native FFT routine,
 * whose int fields are laid out in declaration order.
 */
namespace qualelia.FFT.Managed
{
    using System.Runtime.InteropServices;

    public enum AveragingType
    {
        Linear = 0,
        Exponential,
        Peak
    }

    public enum FFTComponent
    {
        Power = 0,
        Amplitude,
        Decibel
    }

    public enum FFTInputMode
    {
        Time = 0,
        Speed,
        Length
    }

    public enum FFTValueMode
    {
        Absolute = 0,
        Normalized
    }

    public enum FFTWindow
    {
        Rectangular = 0,
        Bartlett,
        Blackman,
        Hamming,
        Hanning
    }

    // keep in sync with CALCSETTINGS struct in qualeliaNativeFFT
    [StructLayout(LayoutKind.Sequential)]
    public struct WrapperSettings
    {
        /// <summary>
        /// Every option is stored as an int so the struct matches the native layout, and surpressDc
        /// becomes 1 or 0.
        /// </summary>
        private int yMode;
        private int window;
        private int component;
        private int surpressDc;    // surpress DC in FFT Calculation

        public WrapperSettings(FFTComponent component, bool surpressDc, FFTValueMode mode, FFTWindow window)
        {
            this.yMode = (int)mode;
            this.window = (int)window;
            this.component = (int)component;
            this.surpressDc = surpressDc ? 1 : 0;
        }
    }

	public class FFTWrapper
    {

		/// <summary>
		/// Fills outputValues from inputValues using scratch arrays owned by the caller; the
		/// calculator passes ResData as inputSize and arrays of ResData/2 elements.
		/// </summary>
		[DllImport("qualeliaNativeFFT.dll")]
		public extern static int CalculateFFT(WrapperSettings settings, int inputSize, float[] inputValues, 
			double[] rin, double[] iin, double[] rout, double[] iout, double[] outputValues);
    }

}
