/*
 * Delays the first argument by a time in seconds read on every sample from the second argument, up
 * to a maximum from the optional third argument (30 s when absent, negative values treated as 0).
 * The ring buffer has one slot more than the maximum delay in samples, so a delay of 0 returns the
 * value just written. Requested delays are rounded to whole samples and clamped to that maximum; a
 * NaN delay outputs NaN but the input is still stored.
 */
using System;
using qualelia.Expressions.Data;

namespace qualelia.Expressions.Functions
{
    class VarDelayFunction : ExpressionFunction
    {
        private int index = 0;
        private double[] buffer;
        public VarDelayFunction(FunctionInfo info) : base(info){}

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            double time = 30;
            if (arguments.Length >= 3)
            {
                time = Math.Max(0, GetFirstVal(2, arguments, xBegin));
            }
            int nr_samples = (int)Math.Round(time / (inserter.xBase / 10000000.0));
            if (nr_samples > 1000000)    //max delay = 1000000 samples
                throw new ExpressionArgumentException(Info.type, 2);

            buffer = new double[nr_samples + 1];
            index = 0;
            arguments[0].GotoX(xBegin);
            double start = arguments[0].CurrentDouble;
            for (int i=0; i<buffer.Length; i++) buffer[i] = start;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            buffer[index] = args[0].CurrentDouble;
            double vardelay = args[1].CurrentDouble;
            if (Double.IsNaN(vardelay))
                ins.Add(Double.NaN);
            else
            {
                // With 10,000,000-tick samples (1 s) and a 30 s maximum the buffer has 31 slots; a
                // 3 s delay at index 1 reads index 1 - 3 + 31 = 29, which was written three
                // samples earlier.
                int nr_samples = Math.Min((int)(Math.Round(vardelay / (ins.xBase / 10000000.0))),buffer.Length - 1);

                if (nr_samples<0) nr_samples = 0;
                int delayindex = index - nr_samples;
                if (delayindex < 0) delayindex += buffer.Length;
                ins.Add(buffer[delayindex]);
            }
            index = ++index % buffer.Length;
        }
    }
}
