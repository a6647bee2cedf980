/*
 * Tests feed synthetic signal slices into FFTCalculator and pull the spectrum once the client has
 * been signalled. Client serves as both ICalcClient and ISynchronizeInvoke and runs every invoked
 * delegate at once on the calling thread. Its ResultAvailable handler sets an AutoResetEvent. Run
 * alternates feeding a slice with a 200 ms wait on that event, for up to 200 slices, and returns
 * PullResult or null. The cases check the peak line for the time, speed and length input modes and
 * the three AverageCalculator averaging kinds.
 */
using System;
using System.ComponentModel;
using System.Threading;
using qualelia.FFT.Managed;
using Xunit;

namespace qualelia.Tests.FFT
{
    // Drives the calculator as the FFT view's Curve does: slices in, ResultAvailable through the
    // invoker, PullResult.
    public class CalculatorTests
    {
        class Client : ICalcClient, ISynchronizeInvoke
        {
            public readonly AutoResetEvent Got = new AutoResetEvent(false);
            public ISynchronizeInvoke Invoker { get { return this; } }
            /// <summary>
            /// Each read returns a new handler that sets Got; Got resets itself, so each successful
            /// WaitOne consumes one signal.
            /// </summary>
            public EventHandler ResultAvailable { get { return (s, e) => Got.Set(); } }
            /// <summary>
            /// Runs the delegate synchronously and gives back no async result.
            /// </summary>
            public IAsyncResult BeginInvoke(Delegate method, object[] args) { method.DynamicInvoke(args); return null; }
            public object EndInvoke(IAsyncResult result) { return null; }
            public object Invoke(Delegate method, object[] args) { return method.DynamicInvoke(args); }
            public bool InvokeRequired { get { return false; } }
        }

        /// <summary>
        /// With 1 ms per sample, slice k of 512 samples starts at x = k * 512 * Tb.
        /// </summary>
        const int Tb = 10000;   // 1 ms: 1000 Hz sample rate

        /// <summary>
        /// Stores f(0) to f(n-1), as floats, in a slice that starts at startX.
        /// </summary>
        static SignalSlice Slice(long startX, int n, Func<int, double> f)
        {
            SignalSlice s = new SignalSlice(startX, n);
            for (int i = 0; i < n; i++)
                s.Add((float)f(i));
            return s;
        }

        /// <summary>
        /// feed returns false to stop early. A null result means no ResultAvailable arrived within
        /// 200 slices. The calculator is disposed in every case.
        /// </summary>
        static FFTResult Run(CalcSettings cs, Func<FFTCalculator, long, bool> feed)
        {
            Client client = new Client();
            FFTCalculator calc = new FFTCalculator(client, cs);
            try
            {
                for (long x = 0; x < 200; x++)
                {
                    if (!feed(calc, x))
                        break;
                    // Waits up to 200 ms after each slice before more data is added.
                    if (client.Got.WaitOne(200))
                        return calc.PullResult();
                }
                return null;
            }
            finally { calc.Dispose(); }
        }

        /// <summary>
        /// Returns the index of the largest value; ties keep the first.
        /// </summary>
        static int PeakIndex(double[] d)
        {
            int best = 0;
            for (int i = 1; i < d.Length; i++)
                if (d[i] > d[best]) best = i;
            return best;
        }

        [Fact]
        public void SineInTimeModeGivesPeakInItsBinWithItsAmplitude()
        {
            // 125 Hz at 1000 Hz with 1024 values: line 125 / (1000 / 1024) = 128
            CalcSettings cs = new CalcSettings { ResData = 1024, Overlap = 0f, Window = FFTWindow.Hanning, Component = FFTComponent.Amplitude };
            // Each call adds the next 512 samples of a 125 Hz sine with offset 2 and amplitude 3.
            // The phase continues through k * 512 + i, so with no overlap two slices fill one
            // 1024-value block.
            FFTResult r = Run(cs, (c, k) => { c.AddTimeData(Slice(k * 512 * Tb, 512, i => 2.0 + 3.0 * Math.Sin(2 * Math.PI * 125 * (k * 512 + i) / 1000.0))); return true; });
            Assert.NotNull(r);
            // 1024 input values yield 512 spectrum lines.
            Assert.Equal(512, r.Data.Length);
            Assert.Equal(128, PeakIndex(r.Data));
            Assert.Equal(3.0, r.Data[128], 2);
            Assert.Equal(0.0, r.Data[0], 6);    // DC suppressed
        }

        [Fact]
        public void SpeedModeResamplesToOrders()
        {
            // speed 10 units/s, a sine of 4 periods per unit; resolution 1/64 unit and 256 values
            // give 0.25 per line: order 4 lies in line 16
            CalcSettings cs = new CalcSettings { InputMode = FFTInputMode.Speed, ResData = 256, ResLength = 1.0 / 64, Overlap = 0f, TbData = Tb, TbAdvance = Tb };
            // At 10 units/s and 4 periods per unit, the sine runs at 40 Hz in time, hence 4 * 10
            // in the phase; the speed slice is a constant 10.
            FFTResult r = Run(cs, (c, k) =>
            {
                c.AddSpeedData(Slice(k * 100 * Tb, 100, i => Math.Sin(2 * Math.PI * 4 * 10 * (k * 100 + i) / 1000.0)),
                               Slice(k * 100 * Tb, 100, i => 10.0));
                return true;
            });
            Assert.NotNull(r);
            Assert.Equal(16, PeakIndex(r.Data));
        }

        [Fact]
        public void LengthModeResamplesByPosition()
        {
            // position = 5 units/s * t; sine of 8 periods per unit, resolution 1/64: line 32
            CalcSettings cs = new CalcSettings { InputMode = FFTInputMode.Length, ResData = 256, ResLength = 1.0 / 64, Overlap = 0f, TbData = Tb, TbAdvance = Tb };
            FFTResult r = Run(cs, (c, k) =>
            {
                // The position slice is 5 * t with t = (k * 100 + i) / 1000 s. Eight periods per
                // unit at 5 units/s make a 40 Hz sine in time.
                c.AddLengthData(Slice(k * 100 * Tb, 100, i => Math.Sin(2 * Math.PI * 8 * 5 * (k * 100 + i) / 1000.0)),
                                Slice(k * 100 * Tb, 100, i => 5 * (k * 100 + i) / 1000.0));
                return true;
            });
            Assert.NotNull(r);
            Assert.Equal(32, PeakIndex(r.Data));
        }

        [Fact]
        public void AveragingLinearExponentialAndPeak()
        {
            // Three two-value spectra; each calculator receives a, b and c in that order.
            double[] a = { 1, 4 }, b = { 3, 0 }, c = { 5, 2 };
            AverageCalculator lin = new AverageCalculator(2, 2, AveragingType.Linear);
            AverageCalculator exp = new AverageCalculator(2, 2, AveragingType.Exponential);
            AverageCalculator peak = new AverageCalculator(2, 2, AveragingType.Peak);
            foreach (double[] s in new[] { a, b, c })
            {
                lin.Add(s); exp.Add(s); peak.Add(s);
            }
            // (3 + 5) / 2 = 4 and (0 + 2) / 2 = 1; a no longer counts.
            Assert.Equal(new double[] { 4, 1 }, lin.AverageClone);      // mean of the last two
            Assert.Equal(new double[] { 3.5, 2 }, exp.AverageClone);    // mean (2, 2), then half way to c
            // max(3, 5) = 5 and max(0, 2) = 2; a's 4 is excluded because only the last two count.
            Assert.Equal(new double[] { 5, 2 }, peak.AverageClone);     // largest of the last two
        }
    }
}
