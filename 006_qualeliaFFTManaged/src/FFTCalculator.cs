/*
 * Resamples incoming signal slices through a mode-specific converter into a conversion store, and
 * a dedicated worker thread turns each completed block into an averaged spectrum. Producers call
 * the Add methods, which feed the converter and wake the worker. On each wake-up the worker pulls
 * at most one block, runs the native FFT and posts a notification to the client's invoker. The
 * client then calls PullResult, which hands over the newest result under a lock. Settings changes
 * park the worker through a two-event handshake, so converters and buffers are replaced only while
 * it is idle.
 */
using System;
using System.Threading;

namespace qualelia.FFT.Managed
{
    public class FFTCalculator : IDisposable
    {
        private CalcSettings settings;

        private ConversionStore conversionStore;
        private InputConverter inputConverter;

        /// <summary>
        /// Scratch arrays of ResData/2 elements are passed to the native FFT on every calculation
        /// and are reallocated only when ResData changes.
        /// </summary>
        private double[] rin;
        private double[] rout;
        private double[] iin;
        private double[] iout;
        private AverageCalculator averageCalculator;

        /// <summary>
        /// Holds the latest result the client has not pulled, guarded by resultLock; null means
        /// nothing is new since the last pull.
        /// </summary>
        private FFTResult result;
        private Object resultLock;

        private Thread calcThread;
        private AutoResetEvent areNewInput;
        /// <summary>
        /// The worker signals areStartPauze once it has parked for a settings change, then waits on
        /// areStopPauze until the change is finished.
        /// </summary>
        private AutoResetEvent areStopPauze;
        private AutoResetEvent areStartPauze;

        private ICalcClient calcClient;

        /// <summary>
        /// The worker reads both flags after each wake-up on areNewInput.
        /// </summary>
        private bool continueThread = true;
        private bool applyingSettings = false;

        public FFTCalculator(ICalcClient calcClient, CalcSettings settings)
        {
            // Any missing dependency raises NullReferenceException before any state or thread is
            // created.
            if (calcClient == null || calcClient.Invoker == null ||
                calcClient.ResultAvailable == null || settings == null)
			{
				throw new NullReferenceException();
			}

            this.calcClient = calcClient;
            this.settings = settings.Clone();

            // Buffers and the converter are built before the thread starts, so the worker never
            // sees them unset.
            UpdateAll(settings);
            
            resultLock = new Object();
            areNewInput = new AutoResetEvent(false);
            areStartPauze = new AutoResetEvent(false);
            areStopPauze = new AutoResetEvent(false);

            calcThread = new Thread(new ThreadStart(CalcThreadProc));
            calcThread.Priority = ThreadPriority.Normal;
            calcThread.Name = "FFT calculator";
            calcThread.Start();
        }

        public CalcSettings SettingsClone 
        {
            get
            {
                return settings.Clone();
            }
        }

        /// <summary>
        /// Time mode, the default branch, takes only TbData, while Speed and Length modes also take
        /// TbAdvance and ResLength. Every converter writes into the current conversionStore, so the
        /// store must exist first, as UpdateAll ensures.
        /// </summary>
        private void UpdateInputConverter(CalcSettings settings)
        {
            switch (settings.InputMode)
            {
                case FFTInputMode.Speed:
                    inputConverter = new STTConverter(conversionStore,
                        settings.TbData, settings.TbAdvance, settings.ResLength);
                    break;

                case FFTInputMode.Length:
                    inputConverter = new LTTConverter(conversionStore,
                        settings.TbData, settings.TbAdvance, settings.ResLength);
                    break;

                default:
                    inputConverter = new TTTConverter(conversionStore,
                        settings.TbData);
                    break;
            }
        }

        private void UpdateAll(CalcSettings settings)
        {
            conversionStore = new ConversionStore(settings.ResData, settings.Overlap);
            UpdateInputConverter(settings);

            // Example: ResData 1024 gives 512-element buffers and a 512-line averager.
            int lines = settings.ResData / 2;
            rin = new double[lines];
            rout = new double[lines];
            iin = new double[lines];
            iout = new double[lines];
            averageCalculator = new AverageCalculator(lines,
                settings.AveragingCount, settings.AveragingType);

            result = null;
        }

        public void ApplySettings(CalcSettings newSettings, bool clearBuffers)
        {
            // Blocks until the worker is parked, so nothing below runs while a calculation is in
            // progress.
            StartChangeSettings();
 
            // A new block size rebuilds the store, converter, buffers and averager from scratch,
            // dropping all buffered data.
            if(settings.ResData != newSettings.ResData)
            {
                UpdateAll(newSettings);
                clearBuffers = false;   // in UpdateAll all internal buffers are already cleared
            }
            else
            {
                if(settings.Overlap != newSettings.Overlap)
                {
                    conversionStore.Overlap = newSettings.Overlap;
                }

                // A change of mode or TbData always rebuilds the converter, while ResLength and
                // TbAdvance count only outside Time mode. A rebuilt converter forces a clear, so
                // blocks gathered under the old conversion are discarded.
                if(settings.InputMode != newSettings.InputMode ||
                    settings.TbData != newSettings.TbData ||
                    (settings.InputMode != FFTInputMode.Time &&     // these two are not user updatable in TimeMode
                    (settings.ResLength != newSettings.ResLength || settings.TbAdvance != newSettings.TbAdvance)))
                {
                    UpdateInputConverter(newSettings);
                    clearBuffers = true;
                }

                // The averaging count and type are applied to the existing averager in place.
                averageCalculator.Update(newSettings.AveragingCount, newSettings.AveragingType);
            }

            if(inputConverter is LTTConverter)
            {
                (inputConverter as LTTConverter).StartLength = newSettings.StartLength;
            }

            // Example: TbData 1000 and ResData 1024 give tbLength 102; with Overlap 0.75,
            // overlapLength 25 is below 50, so Overlap becomes 1 - 50/102 ≈ 0.51. When tbLength is
            // under 50, the divisor is 50 and Overlap becomes 0. The adjusted value is written
            // into the caller's newSettings object as well as into the store.
            if(newSettings.InputMode == FFTInputMode.Time) // in time mode, we need specific settings constraints
            {
                // conversion length * overlap should be 50 samples minimum
                int tbLength = (int)(Math.Floor(newSettings.TbData * (double)newSettings.ResData  / 10000.0));
                int overlapLength = (int)(tbLength * (1.0f - newSettings.Overlap));
                if (overlapLength < 50)
                {
                    newSettings.Overlap = (float)(1.0 - (50.0 / (tbLength < 50 ? 50 : tbLength)));
                    conversionStore.Overlap = newSettings.Overlap;
                }
            }

            if (clearBuffers)
            {
                result = null;
                inputConverter.Clear();
                conversionStore.Clear();
                averageCalculator.Clear();
            }

            // Stored as a clone, so later edits by the caller do not reach the running calculator.
            settings = newSettings.Clone();
            StopChangeSettings();
        }

        public float AddTimeData(SignalSlice dataSlice)
        {
            // A slice is ignored when the mode or the converter type does not match; the fill
            // factor is returned either way. The same holds for the speed and length variants.
            if (settings.InputMode == FFTInputMode.Time)
            {
                TTTConverter tConv = inputConverter as TTTConverter;
                if (tConv != null)
                {
                    tConv.Add(dataSlice);
                    // An AutoResetEvent merges repeated Sets, so several slices added before the
                    // worker wakes are handled in one pass that pulls at most one block.
                    areNewInput.Set();
                }
            }

            return conversionStore.FillFactor;
        }

        public float AddSpeedData(SignalSlice dataSlice, SignalSlice speedSlice)
        {
            if (settings.InputMode == FFTInputMode.Speed)
            {
                STTConverter sConv = inputConverter as STTConverter;
                if (sConv != null)
                {
                    sConv.Add(dataSlice, speedSlice);
                    areNewInput.Set();
                }
            }

            return conversionStore.FillFactor;
        }

        public float AddLengthData(SignalSlice dataSlice, SignalSlice lengthSlice)
        {
            if (settings.InputMode == FFTInputMode.Length)
            {
                LTTConverter lConv = inputConverter as LTTConverter;
                if (lConv != null)
                {
                    lConv.Add(dataSlice, lengthSlice);
                    areNewInput.Set();
                }
            }

            return conversionStore.FillFactor;
        }

        /// <summary>
        /// Performs the same reset as a clearing ApplySettings, parking the worker while it runs.
        /// </summary>
        public void ClearBuffers()
        {
            StartChangeSettings();
            result = null;
            conversionStore.Clear();
            inputConverter.Clear();
            averageCalculator.Clear();
            StopChangeSettings();
        }

        /// <summary>
        /// The flag is set before areNewInput is signalled, so the worker takes the pause branch on
        /// its next wake-up; WaitOne returns only after the worker has acknowledged.
        /// </summary>
        private void StartChangeSettings()
        {
            applyingSettings = true;
            areNewInput.Set();
            areStartPauze.WaitOne();
        }

        private void StopChangeSettings()
        {
            applyingSettings = false;
            // Reset drops any input signal raised during the change, so the worker stays idle
            // until the next Add call.
            areNewInput.Reset();
            areStopPauze.Set();
        }

        private void CalcThreadProc()
        {
            while (continueThread)
            {
                areNewInput.WaitOne();  // wait until we have input

                if (applyingSettings)
                {
                    areStartPauze.Set();
                    areStopPauze.WaitOne();
                }
                else
                {
                    inputConverter.ProcessInput();
                    // PullOutput may return null when no complete block is ready, and the pass
                    // then ends without a result.
                    ConversionData outData = conversionStore.PullOutput();
                    if (outData != null)    // just check
                    {
                        double[] currentResult = new double[settings.ResData/2];
                        FFTWrapper.CalculateFFT(settings.WrapperSettings, settings.ResData,
                            outData.Buffer, rin, iin, rout, iout, currentResult);

                        averageCalculator.Add(currentResult);

                        // Skipped counts add up over results the client has not pulled: an
                        // unpulled result with ResSkipped 2 plus a block with ResSkipped 1 gives
                        // 3. LostCount and ClearCount come from the latest block only.
                        int resSkipped;
                        lock (resultLock)
                        {
                            resSkipped = outData.ResSkipped;
                            if (result != null)
                            {
                                resSkipped += result.ResSkipped;
                            }
                            result = new FFTResult(averageCalculator.AverageClone,
                                outData.LostCount, outData.ClearCount, resSkipped);
                        }
                        FireResultAvailable();
                    }
                }
            }
        }

        private void FireResultAvailable()
        {
            Object[] parameters = { this, EventArgs.Empty };
            // BeginInvoke queues the handler on the client's thread and returns at once, so the
            // worker never waits for the UI.
            calcClient.Invoker.BeginInvoke(calcClient.ResultAvailable, parameters);
        }

        /// <summary>
        /// Returns the newest result and clears it, so a second call before the next calculation
        /// returns null and the skipped count starts again from zero.
        /// </summary>
        public FFTResult PullResult()
        {
            FFTResult val = null;
            lock (resultLock)
            {
                val = result;
                result = null;
            }
            return val;
        }

        /// <summary>
        /// With applyingSettings cleared, the woken worker runs one normal pass and then leaves its
        /// loop, because continueThread is false; Join blocks until it has done so.
        /// </summary>
        public void Dispose()
        {
            applyingSettings = false;
            continueThread = false;
            areStartPauze.Set();    // set just to ensure execution
            areNewInput.Set();
            calcThread.Join();
            areNewInput.Close();
            areStartPauze.Close();
            areStopPauze.Close();
        }
    }
}
