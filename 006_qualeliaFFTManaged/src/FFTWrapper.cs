/*
 * Defines the option enums and the settings struct passed by value to the native FFT routine,
 * whose int fields are laid out in declaration order.
 */
namespace qualelia.FFT.Managed
{
    using System;
    using System.Runtime.InteropServices;
    using MathNet.Numerics;
    using MathNet.Numerics.IntegralTransforms;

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
        internal int yMode;
        internal int window;
        internal int component;
        internal int surpressDc;    // surpress DC in FFT Calculation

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
		public static int CalculateFFT(WrapperSettings settings, int inputSize, float[] inputValues, 
			double[] rin, double[] iin, double[] rout, double[] iout, double[] outputValues)
		{
			// The native qualeliaNativeFFT.dll is not available: the same calculation in C#.
			// The n real values are packed as n/2 complex values (even + i odd), transformed on
			// the scratch arrays and unpacked into the n/2 lines of the real spectrum.
			int n = inputSize, h = n / 2;
			double[] w;
			switch ((FFTWindow)settings.window)
			{
				case FFTWindow.Bartlett: w = Window.Bartlett(n); break;
				case FFTWindow.Blackman: w = Window.Blackman(n); break;
				case FFTWindow.Hamming: w = Window.Hamming(n); break;
				case FFTWindow.Hanning: w = Window.Hann(n); break;
				default: w = Window.Dirichlet(n); break;
			}
			double mean = 0, gain = 0;
			for (int i = 0; i < n; i++)
			{
				mean += inputValues[i];
				gain += w[i];
			}
			mean = settings.surpressDc != 0 ? mean / n : 0;
			gain /= n;  // coherent gain: a sine of amplitude A gives a line of A
			for (int k = 0; k < h; k++)
			{
				rout[k] = rin[k] = (inputValues[2 * k] - mean) * w[2 * k];
				iout[k] = iin[k] = (inputValues[2 * k + 1] - mean) * w[2 * k + 1];
			}
			Fourier.Forward(rout, iout, FourierOptions.NoScaling);
			double max = double.NegativeInfinity;
			for (int k = 0; k < h; k++)
			{
				int m = (h - k) % h;
				double er = (rout[k] + rout[m]) / 2, ei = (iout[k] - iout[m]) / 2;
				double odr = (iout[k] + iout[m]) / 2, odi = -(rout[k] - rout[m]) / 2;
				double c = Math.Cos(-2 * Math.PI * k / n), s = Math.Sin(-2 * Math.PI * k / n);
				double xr = er + c * odr - s * odi, xi = ei + s * odr + c * odi;
				double amp = Math.Sqrt(xr * xr + xi * xi) / (n * gain) * (k == 0 ? 1 : 2);
				if (k == 0 && settings.surpressDc != 0)
					amp = 0;
				double v;
				switch ((FFTComponent)settings.component)
				{
					case FFTComponent.Power: v = amp * amp / (k == 0 ? 1 : 2); break;  // mean square
					case FFTComponent.Decibel: v = 20 * Math.Log10(Math.Max(amp, 1E-15)); break;
					default: v = amp; break;
				}
				outputValues[k] = v;
				max = Math.Max(max, v);
			}
			if ((FFTValueMode)settings.yMode == FFTValueMode.Normalized)
			{
				// normalised to the largest line: 1, or 0 dB
				for (int k = 0; k < h; k++)
				{
					if ((FFTComponent)settings.component == FFTComponent.Decibel)
						outputValues[k] -= max;
					else if (max > 0)
						outputValues[k] /= max;
				}
			}
			return h;
		}
    }

}
