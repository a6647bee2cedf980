/*
 * Averages the spectra of the last count blocks: linear (mean), exponential (weight 1/count, the
 * first spectra weighted as a mean) or peak (largest value per line).
 */
using System;
using System.Collections.Generic;

namespace qualelia.FFT.Managed
{
    public class AverageCalculator
    {
        private int lines;
        private int count;
        private AveragingType type;
        private Queue<double[]> history = new Queue<double[]>();
        private double[] average;
        private int added;

        /// <summary>
        /// With count at 0 after field initialisation and Update raising count to at least 1,
        /// Update always clears here, so average exists before the first Add.
        /// </summary>
        public AverageCalculator(int lines, int count, AveragingType type)
        {
            this.lines = lines;
            Update(count, type);
            Clear();
        }

        public void Update(int count, AveragingType type)
        {
            // A count below 1 becomes 1; changing count or type throws away the history and the
            // running average, while an unchanged call keeps both.
            count = Math.Max(1, count);
            if (count != this.count || type != this.type)
            {
                this.count = count;
                this.type = type;
                Clear();
            }
        }

        public void Clear()
        {
            history.Clear();
            average = new double[lines];
            added = 0;
        }

        public void Add(double[] spectrum)
        {
            added++;
            if (type == AveragingType.Exponential)
            {
                // The weight is 1/min(added, count). With count 4, the first three spectra get
                // weights 1, 1/2 and 1/3, which gives their plain mean; from the fourth on each
                // spectrum moves the average by a quarter.
                double weight = 1.0 / Math.Min(added, count);
                for (int i = 0; i < lines; i++)
                    average[i] += (spectrum[i] - average[i]) * weight;
                return;
            }
            // The array is queued by reference, so changing it after Add would alter later
            // averages.
            history.Enqueue(spectrum);
            while (history.Count > count)
                history.Dequeue();
            for (int i = 0; i < lines; i++)
            {
                // Peak starts each line at negative infinity so any value wins; the mean starts at
                // zero.
                double v = type == AveragingType.Peak ? double.NegativeInfinity : 0.0;
                foreach (double[] s in history)
                    v = type == AveragingType.Peak ? Math.Max(v, s[i]) : v + s[i];
                average[i] = type == AveragingType.Peak ? v : v / history.Count;
            }
        }

        public double[] AverageClone
        {
            // A copy is returned so callers cannot change the running average.
            get { return (double[])average.Clone(); }
        }
    }
}
