/*
 * Implements per-sample functions: each prepares its state in OnInitialize from argument values at
 * xBegin, then OnSample reads the current argument values and adds one output value per sample.
 * Times in seconds become sample counts by way of 100-ns ticks, since the inserter's xBase is the
 * sample spacing in ticks. The trigger functions share a dead-time counter: a condition must hold
 * for that many consecutive samples before true is output. The level, edge and constant triggers
 * output false on a NaN input and leave their state unchanged.
 */
using System;
using System.Windows.Forms;
using qualelia.Expressions.Data;

namespace qualelia.Expressions.Functions
{
    class TruncateFunction : ExpressionFunction
    {
        public TruncateFunction(FunctionInfo info) : base(info){}

        protected override void OnSample()
        {
            // Math.Truncate drops the fraction toward zero, so -2.7 gives -2 and 2.7 gives 2.
            ins.Add(Math.Truncate(args[0].CurrentDouble));
        }
    }

    /// <summary>
    /// Arguments are the value, a boolean sample signal and an optional initial output, which is 0
    /// when absent.
    /// </summary>
    class SampleAndHoldFunction : ExpressionFunction
    {
        private double saved;
        public SampleAndHoldFunction(FunctionInfo info) : base(info){}

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);
            saved = 0.0;
            if (arguments.Length > 2)
            {
                arguments[2].GotoX(xBegin);
                saved = arguments[2].CurrentDouble;
            }
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            // Level-sensitive: while the signal stays true the output follows the input on every
            // sample, and it freezes at the last value when the signal goes false.
            if (args[1].CurrentBool == true)
                saved = args[0].CurrentDouble;
            ins.Add(saved);
        }
    }

    class ElapsedTimeFunction : ExpressionFunction
    {
        private double time;
        private double xBase;

        private bool prevStart;
        private bool prevStop;
        private bool bCounting;

        public ElapsedTimeFunction(FunctionInfo info) : base(info){}

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            // Dividing ticks by 10,000,000 gives seconds; 1,000,000-tick samples add 0.1 s per
            // counted sample.
            xBase = inserter.xBase / 10000000.0; // Re-interpret nr of seconds.
            time = 0.0;
            bCounting = false;
            arguments[0].GotoX(xBegin);
            // Edges are detected against the values at xBegin, so an input that is already true at
            // the start is not a rising edge.
            prevStart = arguments[0].CurrentBool;
            arguments[1].GotoX(xBegin);
            prevStop = arguments[1].CurrentBool;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            // The stop edge is handled before the increment and the start edge after it: with 0.1
            // s samples the output is 0 on the sample where start rises, then 0.1, 0.2; at a stop
            // edge the previous total is held. If both rise on the same sample, counting restarts
            // from 0.
            if ((prevStop == false)&&(args[1].CurrentBool == true))
                bCounting = false;
            prevStop = args[1].CurrentBool;
            if (bCounting)
                time += xBase;
            if ((prevStart == false)&&(args[0].CurrentBool == true))
            {
                time = 0.0;
                bCounting = true;
            }
            prevStart = args[0].CurrentBool;
            ins.Add(time);
        }
    }

    /// <summary>
    /// Stretches each rising edge of the boolean first argument into a pulse that lasts longer than
    /// the second argument in seconds, read once at xBegin; an input that stays true longer keeps
    /// the output true until it goes false.
    /// </summary>
    class ExtendPulseFunction : ExpressionFunction
    {
        private Int64 pulseTime;
        private Int64 requiredTime;
        private bool prevInput;
        private bool bCounting;

        public ExtendPulseFunction(FunctionInfo info) : base(info){}

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            pulseTime = 0;
            arguments[0].GotoX(xBegin);
            prevInput = arguments[0].CurrentBool;
            bCounting = prevInput;
            arguments[1].GotoX(xBegin);
            // Converted to ticks so it compares directly with pulseTime, which grows by xBase
            // ticks per sample.
            requiredTime = (Int64)(arguments[1].CurrentDouble * TimeSpan.TicksPerSecond);
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            if (bCounting)
                pulseTime += ins.xBase;
            if ((prevInput == false)&&(args[0].CurrentBool == true))
            {
                pulseTime = 0;
                bCounting = true;
            }
            prevInput = args[0].CurrentBool;
            // The pulse ends only once the input is false and strictly more than requiredTime has
            // passed; with 0.5 s required and 0.1 s samples, a one-sample input pulse at sample k
            // gives true for k through k+5 and false from k+6.
            if (((args[0].CurrentBool == false)&&(pulseTime > requiredTime)))
                bCounting = false;
            ins.Add(bCounting);
        }
    }

    /// <summary>
    /// Arguments are the input, the level, the edge type (negative falling, positive rising, zero
    /// either) and a dead time in seconds. A single true sample is output when the input crosses
    /// the level and then stays on the far side for the dead time.
    /// </summary>
    class TriggerEdgeFunction : ExpressionFunction
    {
        private double level;
        private double edgeType;
        private int deadNrSamples;
        private int nrSamples;

        private bool bArmed;
        private bool bCheckRising;
        private bool bStartCounting;

        public TriggerEdgeFunction(FunctionInfo info) : base(info){}

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            level = GetFirstVal(1, arguments, xBegin);
            edgeType = GetFirstVal(2, arguments, xBegin);

            double dtime = GetFirstVal(3, arguments, xBegin);
            if (dtime < 0)
                throw new ExpressionArgumentException(Info.type, 3);
            // Dead time in whole samples, truncated: 0.25 s with 1,000,000-tick samples gives
            // 2,500,000 / 1,000,000 = 2.
            deadNrSamples = (int)(TimeSpan.FromSeconds(dtime).Ticks / inserter.xBase);

            nrSamples = 0;
            bArmed = false;
            bStartCounting = false;

            if (edgeType < 0) // Falling edge.
                bCheckRising = false;
            else if (edgeType > 0) // Rising edge.
                bCheckRising = true;
            else // Either edge.
            {
                arguments[0].GotoX(xBegin);
                bCheckRising = (arguments[0].CurrentDouble < level); // Select pull-away direction.
            }
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double inval = args[0].CurrentDouble;
            if (Double.IsNaN(inval))
            {
                ins.Add(false); // don't disturb counter
                return;
            }
            // diff is negative on the side before the crossing and zero or positive after it,
            // whichever direction is watched.
            double diff = bCheckRising? inval - level : level - inval;
            // With dead time 2 the crossing sample starts the count and outputs false, the next
            // outputs false with count 1, and the one after outputs true; dropping back before the
            // level cancels the count and re-arms.
            if (bStartCounting)
            {
                if (diff >= 0)
                {
                    if (++nrSamples >= deadNrSamples)
                    {
                        ins.Add(true);
                        nrSamples = 0;
                        bStartCounting = false;
                        bArmed = false;
                        if (edgeType == 0)
                            bCheckRising = !bCheckRising;
                        return;
                    }
                }
                else
                {
                    bArmed = true;
                    bStartCounting = false;
                    nrSamples = 0;
                    // For either edge, falling back is itself a crossing in the other direction,
                    // so its own dead-time count starts at once.
                    if (edgeType == 0)
                    {
                        bCheckRising = !bCheckRising;
                        bStartCounting = true;
                    }
                }
            }
            else
            {
                // The input must first be seen on the near side (armed) before a crossing counts,
                // so an input that starts beyond the level fires nothing until it has come back.
                if (bArmed)
                {
                    if (diff >= 0)
                    {
                        if (deadNrSamples == 0)
                        {
                            ins.Add(true);
                            bArmed = false;
                            if (edgeType == 0)
                                bCheckRising = !bCheckRising;
                            return;
                        }
                        else
                        {
                            nrSamples = 0;
                            bStartCounting = true;
                        }
                    }
                }
                else if (diff < 0)
                    bArmed = true;
            }
            ins.Add(false); // no edge or edge with deadtime pending
        }
    }
    
    /// <summary>
    /// Arguments are the input, the level, a direction (exactly 1 checks above, any other value
    /// below) and a dead time in seconds.
    /// </summary>
    class TriggerLevelFunction : ExpressionFunction
    {
        private double level;
        private int deadNrSamples;
        private int nrSamples;
        private bool bCheckAbove;

        public TriggerLevelFunction(FunctionInfo info) : base(info){}

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            level = GetFirstVal(1, arguments, xBegin);
            bCheckAbove = GetFirstVal(2, arguments, xBegin) == 1;

            double dtime = GetFirstVal(3, arguments, xBegin);
            if (dtime < 0)
                throw new ExpressionArgumentException(Info.type, 3);
            deadNrSamples = (int)(TimeSpan.FromSeconds(dtime).Ticks / inserter.xBase);
            nrSamples = 0;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double inval = args[0].CurrentDouble;
            if (Double.IsNaN(inval))
            {
                ins.Add(false); // don't disturb counter
                return;
            }
            double diff = bCheckAbove ? inval - level : level - inval;
            // The comparison is strict and the counter resets after firing, so while the input
            // stays beyond the level true repeats every deadNrSamples samples: with 3, the 3rd,
            // 6th and 9th samples fire; with 0 or 1 every such sample fires.
            if (diff > 0)
            {
                if (++nrSamples >= deadNrSamples)
                {
                    ins.Add(true);
                    nrSamples = 0;
                    return;
                }
            }
            else
                nrSamples = 0;
            ins.Add(false);
        }
    }
    
    /// <summary>
    /// Arguments are the input, the level, a tolerance epsilon and a dead time in seconds.
    /// </summary>
    class TriggerConstantFunction : ExpressionFunction
    {
        private double level;
        private int deadNrSamples;
        private int nrSamples;
        private double epsilon;

        public TriggerConstantFunction(FunctionInfo info) : base(info){}

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            level = GetFirstVal(1, arguments, xBegin);
            epsilon = GetFirstVal(2, arguments, xBegin);

            double dtime = GetFirstVal(3, arguments, xBegin);
            if (dtime < 0)
                throw new ExpressionArgumentException(Info.type, 3);
            deadNrSamples = (int)(TimeSpan.FromSeconds(dtime).Ticks / inserter.xBase);
            
            nrSamples = 0;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double inval = args[0].CurrentDouble;
            if (Double.IsNaN(inval))
            {
                ins.Add(false); // don't disturb counter
                return;
            }
            double diff = Math.Abs(inval - level);
            // Unlike TriggerLevel the counter is not reset after firing, so once the input has
            // stayed within level plus or minus epsilon (inclusive) for the dead time, every
            // further sample in the band outputs true: with 3 the output is false, false, true,
            // true and so on.
            if (diff <= epsilon)
            {
                if (++nrSamples >= deadNrSamples)
                {
                    ins.Add(true);
                    return;
                }
            }
            else
                nrSamples=0;
            ins.Add(false);
        }
    }

    /// <summary>
    /// Arguments are the input, a change limit, a window time and a dead time; each input is
    /// compared with its own value one window earlier, the window being 1 to 10000 samples.
    /// </summary>
    class TriggerChangeRateFunction : ExpressionFunction
    {
        private int index = 0;
        private double[] buffer;
        private double deltaYLimit;
        private int nrSamples;
        private int deadNrSamples;
        public TriggerChangeRateFunction(FunctionInfo info) : base(info){}

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            deltaYLimit = GetFirstVal(1, arguments, xBegin);

            double time = GetFirstVal(2, arguments, xBegin);
            // A 1 s window with 1,000,000-tick samples gives 10,000,000 / 1,000,000 = 10 samples.
            int nr_samples = (int)(TimeSpan.FromSeconds(time).Ticks / inserter.xBase);
            if (nr_samples < 1 || nr_samples > 10000)    //max delay = 10000 samples
                throw new ExpressionArgumentException(Info.type, 2);

            double dtime = GetFirstVal(3, arguments, xBegin);
            if (dtime < 0)
                throw new ExpressionArgumentException(Info.type, 3);
            deadNrSamples = (int)(TimeSpan.FromSeconds(dtime).Ticks / inserter.xBase);

            buffer = new double[nr_samples];
            index = 0;
            arguments[0].GotoX(xBegin);
            double start = arguments[0].CurrentDouble;
            for (int i = 0; i < buffer.Length; i++) buffer[i] = start;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double diff = args[0].CurrentDouble - buffer[index];
            // The change must reach the size of the limit and share its sign: a limit of 2 fires
            // on a rise of 2 or more, -2 on a fall of 2 or more, and 0 matches every sample. Once
            // the dead time has passed, true continues while the condition holds.
            if (Math.Abs(diff) >= Math.Abs(deltaYLimit) && diff * deltaYLimit >= 0)
            {
                if (++nrSamples >= deadNrSamples)
                    ins.Add(true);
                else
                    ins.Add(false);
            }
            else
            {
                nrSamples = 0;
                ins.Add(false);
            }
            // Stored after the comparison, so each slot holds the input from buffer.Length samples
            // ago when it is next read.
            buffer[index] = args[0].CurrentDouble;
            index = ++index % buffer.Length;
        }
    }

    /// <summary>
    /// Outputs the root mean square of the first argument over one period of the frequency in the
    /// second argument, updated once per completed period and held in between; the output is 0
    /// until the first period ends.
    /// </summary>
    class EffFunction : ExpressionFunction
    {
        private int sampleNr;
        private int period;
        private double sum;
        private double result;
        private double freq;
        public EffFunction(FunctionInfo info) : base(info)
        {
        }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            double freq = GetFirstVal(1, arguments, xBegin);
            if (freq <= 0)
                throw new ExpressionArgumentException(Info.type, 1);

            Reset(freq, inserter.xBase);
            result = 0;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double newFreq = args[1].CurrentDouble;
            // A new positive frequency restarts the window only when it still gives at least one
            // sample per period; the last result stays on the output meanwhile.
            if (newFreq != freq && newFreq > 0 && (int)Math.Round(TimeSpan.TicksPerSecond / (newFreq * ins.xBase)) >= 1)
            {
                Reset(newFreq, ins.xBase);
            }
            sampleNr++;

            sum += args[0].CurrentDouble * args[0].CurrentDouble;

            if (sampleNr >= period)
            {
                result = Math.Sqrt(sum / period);
                sum = 0.0;
                sampleNr = 0;
            }
            ins.Add(result);
        }

        private void Reset(double newFreq, double xBase)
        {
            freq = newFreq;
            // Samples per period are ticks per second divided by frequency times ticks per sample:
            // 50 Hz with 10,000-tick samples gives 10,000,000 / 500,000 = 20.
            period = (int)Math.Round(TimeSpan.TicksPerSecond / (freq * xBase));
            sum = 0;
            sampleNr = 0;
        }
    }
}
