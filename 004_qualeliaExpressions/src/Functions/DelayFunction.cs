/*
 * Delays the first argument by a fixed number of samples, read from the second argument at the
 * range start and limited to 1 to 10000, using a ring buffer prefilled with the input's value at
 * xBegin; with a delay of 3 the first three outputs are that start value and the fourth is the
 * first sample's input.
 */
using qualelia.Expressions.Data;

namespace qualelia.Expressions.Functions
{
    class DelayFunction : ExpressionFunction
    {
        private int index = 0;
        private double[] buffer;
        public DelayFunction(FunctionInfo info) : base(info){}

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            int nr_samples = (int)GetFirstVal(1, arguments, xBegin);
            if (nr_samples < 1 || nr_samples > 10000)    //max delay = 10000 samples
                throw new ExpressionArgumentException(Info.type, 1);

            buffer = new double[nr_samples];
            index = 0;
            arguments[0].GotoX(xBegin);
            double start = arguments[0].CurrentDouble;
            for (int i=0; i<buffer.Length; i++) buffer[i] = start;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            // The slot is read before it is overwritten, so it still holds the input from
            // buffer.Length samples ago.
            ins.Add(buffer[index]);
            buffer[index] = args[0].CurrentDouble;
            index = ++index % buffer.Length;
        }
    }
}
