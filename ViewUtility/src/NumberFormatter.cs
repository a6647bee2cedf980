/*
 * Turns a float into text with a zero-padded integer part, a fixed count of decimals in the
 * current culture, and a configurable prefix for positive values. The copy constructor lets a
 * caller keep an independent instance.
 */
using System;
using System.Globalization;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Formats a number with a minimum count of digits before the decimal point, a fixed count
    /// after it, and a sign written before positive numbers (e.g. "+" or "").
    /// </summary>
    public class NumberFormatter
    {
        private int nrBeforePoint;
        private int nrAfterPoint;
        private string positiveSign;

        public NumberFormatter(int nrBeforePoint, int nrAfterPoint, string positiveSign)
        {
            this.nrBeforePoint = nrBeforePoint;
            this.nrAfterPoint = nrAfterPoint;
            // A null sign is kept as an empty string, so Format can always prepend it.
            this.positiveSign = positiveSign ?? "";
        }

        public NumberFormatter(NumberFormatter other)
            : this(other.nrBeforePoint, other.nrAfterPoint, other.positiveSign)
        {
        }

        public int NrBeforePoint
        {
            get { return nrBeforePoint; }
            set { nrBeforePoint = value; }
        }

        public int NrAfterPoint
        {
            get { return nrAfterPoint; }
            set { nrAfterPoint = value; }
        }

        public string PositiveSign
        {
            get { return positiveSign; }
            set { positiveSign = value ?? ""; }
        }

        public string Format(float value)
        {
            // NaN and infinities skip the digit pattern and never get the positive sign.
            if (float.IsNaN(value) || float.IsInfinity(value))
                return value.ToString(CultureInfo.CurrentCulture);
            // There is always at least one integer digit. With 2 before and 3 after, the pattern
            // is "00.000", so 3.14159 gives "03.142".
            string format = new string('0', Math.Max(1, nrBeforePoint));
            if (nrAfterPoint > 0)
                format += "." + new string('0', nrAfterPoint);
            string text = ((double)value).ToString(format, CultureInfo.CurrentCulture);
            // A zero whose text starts with the culture's negative sign, as negative zero can,
            // gets no positive sign.
            if (value > 0 || (value == 0 && !text.StartsWith(CultureInfo.CurrentCulture.NumberFormat.NegativeSign)))
                text = positiveSign + text;
            return text;
        }
    }
}
