/*
 * Extends NumericUpDown so that its text uses one of several notations. Format turns a double into
 * text and TryParse reads text back. UpdateEditText and ValidateEditText route the control's text
 * through these two and clamp parsed values to Minimum and Maximum. Only ciDouble uses the current
 * culture; every other notation uses the invariant culture.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A NumericUpDown that shows and accepts its value in a chosen notation (plain, scientific,
    /// engineering, SI unit prefix or power of ten).
    /// </summary>
    public class FormattedNumericUpDown : NumericUpDown
    {
        public enum NotationType
        {
            /// <summary>Plain number in the current culture.</summary>
            ciDouble,
            /// <summary>Plain number with '.' as decimal point, as in C# source.</summary>
            CSharp,
            /// <summary>Mantissa and exponent, e.g. 1.5E+4.</summary>
            Scientific,
            /// <summary>Mantissa and an exponent that is a multiple of three, e.g. 15E+3.</summary>
            Engineering,
            /// <summary>Mantissa and SI unit prefix, e.g. 15k.</summary>
            SIWithUnitPrefix,
            /// <summary>Mantissa times a power of ten, e.g. 1.5*10^4.</summary>
            PowerNotation,
        }

        /// <summary>
        /// SI prefixes from 10^-24 to 10^24 in steps of three. Index 8 is no prefix, so index i
        /// stands for 10^((i − 8)·3).
        /// </summary>
        private static readonly string[] prefixes = { "y", "z", "a", "f", "p", "n", "µ", "m", "", "k", "M", "G", "T", "P", "E", "Z", "Y" };
        private NotationType notation = NotationType.ciDouble;

        public NotationType Notation
        {
            get { return notation; }
            // The text is reformatted as soon as the notation changes.
            set { notation = value; UpdateEditText(); }
        }

        private CultureInfo Culture
        {
            get { return notation == NotationType.ciDouble ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture; }
        }

        /// <summary>The value written in the given notation.</summary>
        public static string Format(double value, NotationType notation, int decimals)
        {
            // Allows at least six optional decimals. For example, decimals 2 gives "0.######", so
            // trailing zeros are dropped.
            string mantissaFormat = "0." + new string('#', Math.Max(decimals, 6));
            switch (notation)
            {
                case NotationType.ciDouble:
                    return value.ToString(CultureInfo.CurrentCulture);
                case NotationType.CSharp:
                    return value.ToString(CultureInfo.InvariantCulture);
                case NotationType.Scientific:
                    return value.ToString(mantissaFormat + "E+0", CultureInfo.InvariantCulture);
            }
            // Zero, NaN and infinity keep exponent 0 and are formatted unscaled.
            int exp = 0;
            if (value != 0 && !double.IsNaN(value) && !double.IsInfinity(value))
                exp = (int)Math.Floor(Math.Log10(Math.Abs(value)));
            if (notation == NotationType.PowerNotation)
            {
                if (exp == 0)
                    return value.ToString(mantissaFormat, CultureInfo.InvariantCulture);
                return (value / Math.Pow(10, exp)).ToString(mantissaFormat, CultureInfo.InvariantCulture) + "*10^" + exp.ToString(CultureInfo.InvariantCulture);
            }
            // Rounds down to a multiple of three, also for negatives: exp 4 gives 3, and exp −1
            // gives −3. So 15000 becomes mantissa 15, written "15E+3" or, with SI, prefixes[9] =
            // "k", giving "15k". 0.002 becomes "2m".
            int exp3 = (int)Math.Floor(exp / 3.0) * 3;
            string mantissa = (value / Math.Pow(10, exp3)).ToString(mantissaFormat, CultureInfo.InvariantCulture);
            // Outside the prefix range the SI notation falls back to the engineering E form.
            if (notation == NotationType.SIWithUnitPrefix && exp3 >= -24 && exp3 <= 24)
                return mantissa + prefixes[exp3 / 3 + 8];
            return exp3 == 0 ? mantissa : mantissa + "E" + (exp3 > 0 ? "+" : "") + exp3.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Reads a value written in any of the notations.</summary>
        public static bool TryParse(string text, NotationType notation, out double value)
        {
            CultureInfo culture = notation == NotationType.ciDouble ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture;
            text = (text ?? "").Trim().Replace(" ", "");
            // Plain and E forms, including engineering output, are parsed here directly.
            if (double.TryParse(text, NumberStyles.Float, culture, out value))
                return true;
            // pow > 0 requires a mantissa before "*10^". For example, "1.5*10^4" gives 1.5·10^4 =
            // 15000. If either part fails to parse, the method returns false without trying
            // prefixes.
            int pow = text.IndexOf("*10^", StringComparison.Ordinal);
            if (pow > 0)
            {
                double m;
                int e;
                if (double.TryParse(text.Substring(0, pow), NumberStyles.Float, culture, out m)
                    && int.TryParse(text.Substring(pow + 4), NumberStyles.Integer, CultureInfo.InvariantCulture, out e))
                {
                    value = m * Math.Pow(10, e);
                    return true;
                }
                return false;
            }
            if (text.Length > 1)
            {
                string last = text.Substring(text.Length - 1);
                // "u" is accepted as a typed form of "µ". For example, "2.5k" finds index 9 and
                // gives 2500. Matching is case-sensitive, so "m" is milli and "M" is mega.
                if (last == "u")
                    last = "µ";
                int idx = Array.IndexOf(prefixes, last);
                double m;
                if (idx >= 0 && last != "" && double.TryParse(text.Substring(0, text.Length - 1), NumberStyles.Float, culture, out m))
                {
                    value = m * Math.Pow(10, (idx - 8) * 3);
                    return true;
                }
            }
            return false;
        }

        protected override void UpdateEditText()
        {
            Text = Format((double)Value, notation, DecimalPlaces);
        }

        protected override void ValidateEditText()
        {
            // clear UserEdit first: Mono's Value getter validates again while it is set
            UserEdit = false;
            double v;
            if (TryParse(Text, notation, out v))
            {
                decimal d;
                // Clamping before the conversion keeps out-of-range values such as 1E30 away from
                // the decimal cast.
                if (v >= (double)Maximum)
                    d = Maximum;
                else if (v <= (double)Minimum)
                    d = Minimum;
                else
                    d = (decimal)v;
                // Value is set only when it differs.
                if (Value != d)
                    Value = d;
            }
            // Also runs when parsing fails, so unreadable text is replaced by the current Value in
            // the chosen notation.
            UpdateEditText();
        }
    }
}
