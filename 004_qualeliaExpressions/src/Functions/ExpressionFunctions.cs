/*
 * Implements the per-sample operators of an expression evaluator. Each class derives from
 * ExpressionFunction, reads its arguments' current values from the iterators in args through
 * CurrentDouble, CurrentBool or CurrentX, and appends one result per OnSample call to the inserter
 * ins. Stateless classes map their operands directly, mostly passing NaN through as the
 * missing-value marker. Stateful classes (filters, counters, alarms, windowed statistics) keep
 * fields across calls. They set those fields in OnInitialize from the arguments at xBegin, via
 * GetFirstVal or by moving arguments[0] there with GotoX, and only then call base.OnInitialize. X
 * positions, hold times and intervals are TimeSpan ticks, and xBase serves as the tick spacing
 * between samples.
 */
using System;
using qualelia.Expressions.Data;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    class MultiplyFunction : ExpressionFunction
    {
        public MultiplyFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            double b = args[1].CurrentDouble;
            // A NaN in either operand yields NaN, keeping the missing-value marker instead of
            // letting it mix with a real number.
            if (double.IsNaN(a) || double.IsNaN(b))
            {
                ins.Add(double.NaN);
                return;
            }

            ins.Add(a * b);
        }
    }

    class DivideFunction : ExpressionFunction
    {
        public DivideFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            double b = args[1].CurrentDouble;
            if (double.IsNaN(a) || double.IsNaN(b))
            {
                ins.Add(double.NaN);
                return;
            }

            // A zero divisor yields NaN rather than the ±Infinity that double division would give,
            // so 5 / 0 outputs the same marker as missing input.
            if (b == 0)
            {
                ins.Add(double.NaN);
                return;
            }
            ins.Add(a / b); 
        }
    }

    class AndFunction : ExpressionFunction
    {
        public AndFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            // Reads the iterators' boolean view of both arguments; no NaN check is made here, so
            // how a missing value maps to a boolean is left to CurrentBool.
            ins.Add(args[0].CurrentBool && args[1].CurrentBool);
        }
    }

    class OrFunction : ExpressionFunction
    {
        public OrFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            ins.Add(args[0].CurrentBool || args[1].CurrentBool);
        }
    }

    class XorFunction : ExpressionFunction
    {
        public XorFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            // Negating the equality of two bools gives exclusive or: true exactly when one
            // argument is true and the other false.
            ins.Add(!(args[0].CurrentBool == args[1].CurrentBool));
        }
    }

    class NotEqualFunction : ExpressionFunction
    {
        public NotEqualFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            // Exact floating-point comparison; under IEEE 754 a NaN on either side makes this
            // output true and EqualFunction's output false.
            ins.Add(!(args[0].CurrentDouble == args[1].CurrentDouble));
        }
    }

    class EqualFunction : ExpressionFunction
    {
        public EqualFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {

            ins.Add(args[0].CurrentDouble == args[1].CurrentDouble);
        }
    }

    class GreaterOrEqualFunction : ExpressionFunction
    {
        public GreaterOrEqualFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            // Without a NaN guard, any comparison with NaN is false, so this and the three
            // following comparison functions output false when either side is missing.
            ins.Add(args[0].CurrentDouble >= args[1].CurrentDouble);
        }
    }

    class LessOrEqualFunction : ExpressionFunction
    {
        public LessOrEqualFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            ins.Add(args[0].CurrentDouble <= args[1].CurrentDouble); 
        }
    }

    class GreaterFunction : ExpressionFunction
    {
        public GreaterFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            ins.Add(args[0].CurrentDouble > args[1].CurrentDouble); 
        }
    }

    class LessFunction : ExpressionFunction
    {
        public LessFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            ins.Add(args[0].CurrentDouble < args[1].CurrentDouble); 
        }
    }

    class ModFunction : ExpressionFunction
    {
        public ModFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            double b = args[1].CurrentDouble;
            if (double.IsNaN(a) || double.IsNaN(b))
            {
                ins.Add(double.NaN);
                return;
            }

            // C# % on doubles keeps the dividend's sign, e.g. -7 % 3 = -1, and a zero divisor
            // already yields NaN from the operator itself, so only NaN input needs the explicit
            // check.
            ins.Add(a % b); 
        }
    }

    class Min2Function : ExpressionFunction
    {
        public Min2Function(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            // Math.Min and Math.Max on doubles return NaN when either argument is NaN, so missing
            // values propagate here without a check.
            ins.Add(Math.Min(args[0].CurrentDouble, args[1].CurrentDouble)); 
        }
    }

    class Max2Function : ExpressionFunction
    {
        public Max2Function(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            ins.Add(Math.Max(args[0].CurrentDouble, args[1].CurrentDouble));
        }
    }

    class MinFunction : ExpressionFunction
    {
        public MinFunction(FunctionInfo info) : base(info) { }

        /// <summary>
        /// Starting at double.MaxValue lets the first real sample always replace the running
        /// minimum.
        /// </summary>
        double min = double.MaxValue;
        protected override void OnSample()
        {
            // The optional second argument acts as a reset: while true the minimum restarts before
            // the current sample is folded in, so values 3, 1, 4 with reset on the third give
            // outputs 3, 1, 4.
            if(args.Length == 2)
            {
                if (args[1].CurrentBool)
                    min = double.MaxValue;
            }

            // A NaN sample makes min NaN because Math.Min propagates NaN, and it stays NaN on
            // later samples until a reset.
            min = Math.Min(min, args[0].CurrentDouble);
            ins.Add(min); 
        }
    }

    class MaxFunction : ExpressionFunction
    {
        public MaxFunction(FunctionInfo info) : base(info) { }

        /// <summary>
        /// Starts at double.MinValue, the most negative finite double, so any real sample replaces
        /// it; the optional reset in the second argument works as in MinFunction.
        /// </summary>
        double max = double.MinValue;
        protected override void OnSample()
        {
            if (args.Length == 2)
            {
                if (args[1].CurrentBool)
                    max = double.MinValue;
            }

            max = Math.Max(max, args[0].CurrentDouble);
            ins.Add(max); 
        }
    }

    class PowFunction : ExpressionFunction
    {
        public PowFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            double b = args[1].CurrentDouble;
            if (double.IsNaN(a) || double.IsNaN(b))
            {
                ins.Add(double.NaN);
                return;
            }

            // Other special inputs follow Math.Pow, e.g. a negative base with a fractional
            // exponent gives NaN.
            ins.Add(Math.Pow(a, b));
        }
    }

    class AbsFunction : ExpressionFunction
    {
        public AbsFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            if (double.IsNaN(a)) 
            { 
                ins.Add(a);
                return;
            }

            ins.Add(Math.Abs(a)); 
        }
    }

    class SinFunction : ExpressionFunction
    {
        public SinFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            if (double.IsNaN(a))
            {
                ins.Add(a);
                return;
            }

            // Math.Sin works in radians, so an input of π/2 gives 1.
            ins.Add(Math.Sin(a)); 
        }
    }

    class CosFunction : ExpressionFunction
    {
        public CosFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            if (double.IsNaN(a))
            {
                ins.Add(a);
                return;
            }

            ins.Add(Math.Cos(a)); 
        }
    }

    class TanFunction : ExpressionFunction
    {
        public TanFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            if (double.IsNaN(a))
            {
                ins.Add(a);
                return;
            }

            // An infinite tangent is replaced by NaN, so no infinity reaches the output from this
            // function.
            double tmp = Math.Tan(a);
            if (double.IsInfinity(tmp))
                tmp = double.NaN;

            ins.Add(tmp); 
        }
    }

    class ASinFunction : ExpressionFunction
    {
        public ASinFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            if (double.IsNaN(a))
            {
                ins.Add(a);
                return;
            }

            // Math.Asin returns NaN for inputs outside -1..1 and otherwise a result in radians
            // between -π/2 and π/2.
            ins.Add(Math.Asin(a)); 
        }
    }

    class ACosFunction : ExpressionFunction
    {
        public ACosFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            if (double.IsNaN(a))
            {
                ins.Add(a);
                return;
            }

            // Math.Acos likewise returns NaN outside -1..1; valid results lie between 0 and π
            // radians.
            ins.Add(Math.Acos(a)); 
        }
    }

    class ATanFunction : ExpressionFunction
    {
        public ATanFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            if (double.IsNaN(a))
            {
                ins.Add(a);
                return;
            }

            // Same infinity-to-NaN replacement as TanFunction.
            double tmp = Math.Atan(a);
            if (double.IsInfinity(tmp))
                tmp = double.NaN;

            ins.Add(tmp); 
        }
    }

    class SqrtFunction : ExpressionFunction
    {
        public SqrtFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample() 
        {
            double a = args[0].CurrentDouble;
            if (double.IsNaN(a))
            {
                ins.Add(a);
                return;
            }

            // Negative input yields NaN from Math.Sqrt itself, so only NaN is checked explicitly.
            ins.Add(Math.Sqrt(a)); 
        }
    }

    class LogFunction : ExpressionFunction
    {
        public LogFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {

            double a = args[0].CurrentDouble;
            // Only zero is intercepted, mapped to NaN instead of Math.Log's negative infinity;
            // negative and NaN inputs give NaN from Math.Log itself.
            if (a == 0)
            {
                ins.Add(double.NaN);
                return;
            }

            ins.Add(Math.Log(a)); 
        }
    }

    class Log10Function : ExpressionFunction
    {
        public Log10Function(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            // Same handling as LogFunction: zero maps to NaN, and negative input yields NaN from
            // Math.Log10.
            if (a == 0)
            {
                ins.Add(double.NaN);
                return;
            }

            ins.Add(Math.Log10(a)); 
        }
    }

    class ExpFunction : ExpressionFunction
    {
        public ExpFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            if (double.IsNaN(a))
            {
                ins.Add(a);
                return;
            }

            // Large inputs overflow to positive infinity, e.g. an input of 710 exceeds the largest
            // double.
            ins.Add(Math.Exp(a)); 
        }
    }

    class SignFunction : ExpressionFunction
    {
        public SignFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            // The check must come before Math.Sign, which throws ArithmeticException for NaN;
            // otherwise the result is -1, 0 or 1.
            if (double.IsNaN(a))
            {
                ins.Add(a);
                return;
            }

            ins.Add(Math.Sign(a));
        }
    }

    class NotFunction : ExpressionFunction
    {
        public NotFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            ins.Add(!args[0].CurrentBool); 
        }
    }

    class UnaryMinFunction : ExpressionFunction
    {
        public UnaryMinFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            // Negating NaN stays NaN, so no guard is needed.
            ins.Add(-args[0].CurrentDouble); 
        }
    }

    class GetIntBitFunction : ExpressionFunction
    {
        public GetIntBitFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            // The second argument is the bit index and the first is truncated to uint, so 5.9
            // becomes 5 (binary 101): bit 0 true, bit 1 false, bit 2 true. A NaN value reports
            // false.
            double d = args[0].CurrentDouble;
            if (double.IsNaN(d))
            {
                ins.Add(false);
                return;
            }

            uint u = (uint)d;
            bool dirty = ((u & (1<<(int)args[1].CurrentDouble)) != 0);
            ins.Add(dirty); 
        }
    }

    class GetFloatBitFunction : ExpressionFunction
    {
        public GetFloatBitFunction(FunctionInfo info) : base(info) { }

        unsafe protected override void OnSample()
        {
            // The value is narrowed to float and its 32 raw bits are reinterpreted through a
            // pointer, which needs the unsafe context. Bit positions follow the IEEE 754
            // single-precision layout (bit 31 sign, bits 23–30 exponent, bits 0–22 mantissa), so
            // any negative value has bit 31 set.
            float a = (float)args[0].CurrentDouble;
            uint u = *((uint*)&a);
            bool dirty = ((u & (1 << (int)args[1].CurrentDouble)) != 0);
            ins.Add(dirty);
        }
        
    }

    class DiffFunction : ExpressionFunction
    {
        public DiffFunction(FunctionInfo info) : base(info) { }

        /// <summary>
        /// prevValue is the last sample used, and mul converts a per-sample difference into a
        /// per-second rate.
        /// </summary>
        double prevValue;
        double mul;
        
        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            // Ticks per second over the sample spacing: with xBase = 100000 ticks, mul = 10000000
            // / 100000 = 100, so a change of 0.5 between samples outputs 50.
            mul = TimeSpan.TicksPerSecond / (double)inserter.xBase;

            // Seeding prevValue from the value at xBegin makes the first output a real difference
            // rather than a jump from zero; a missing start value counts as 0, as in OnSample.
            arguments[0].GotoX(xBegin);
            prevValue = arguments[0].CurrentDouble;
            if (double.IsNaN(prevValue))
                prevValue = 0;

 	        base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double a = args[0].CurrentDouble;
            // Missing samples count as 0, so a gap in the input shows as a step down to zero and
            // back up in the derivative.
            if (double.IsNaN(a))
                a = 0;

            ins.Add((a - prevValue) * mul);
            prevValue = a;
        }
    }

    class IntFunction : ExpressionFunction
    {
        public IntFunction(FunctionInfo info) : base(info) { }
        
        double sum;
        double mul;

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            // Seconds per sample: xBase = 100000 ticks gives mul = 0.01, so a constant input of 3
            // adds 0.03 per sample, i.e. 3 per second.
            mul = (double)inserter.xBase / TimeSpan.TicksPerSecond;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            // The optional second argument resets: while true the sum is zero and the current
            // sample is not added.
            if (args.Length > 1 && args[1].CurrentBool)
            {
                sum = 0;
                ins.Add(sum);
                return;
            }
            
            double tmp = args[0].CurrentDouble;
            // NaN samples add nothing, leaving the accumulated integral unchanged.
            if (!double.IsNaN(tmp))
                sum += args[0].CurrentDouble * mul;

            ins.Add(sum);
        }
    }

    class LPFunction : ExpressionFunction
    {
        public LPFunction(FunctionInfo info) : base(info) { }

        double filtered;
        double timeConstant;

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            // Only the value GetFirstVal returns for argument 1 is used, so later changes of that
            // argument do not alter the filter.
            double tmp = GetFirstVal(1, arguments, xBegin);
            if (tmp > 0)
            {
                // The value is turned into a span in ticks, then into the smoothing factor xBase /
                // (xBase + span). With 1 and xBase = 100000 the span is 10,000,000 ticks and the
                // factor is 100000 / 10100000 ≈ 0.0099.
                timeConstant = TimeSpan.TicksPerSecond / tmp;
                timeConstant = inserter.xBase / (inserter.xBase + timeConstant);
            }
            else timeConstant = -1;
            // The filter state starts at 0 rather than at the first input, so the output rises
            // from zero toward the signal.
            filtered = 0.0;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double tmp = args[0].CurrentDouble;
            // A non-positive argument leaves timeConstant at -1, which disables filtering; in that
            // case, as for NaN input, the held value is output unchanged.
            if (double.IsNaN(tmp) || timeConstant < 0)
            {
                ins.Add(filtered);
                return;
            }

            // First-order exponential smoothing moves the state a fixed fraction toward the input:
            // with factor 0.1, state 0 and input 10, successive outputs are 1, then 1.9.
            filtered += timeConstant * (tmp - filtered);
            ins.Add(filtered);
        }
    }

    class PulseFreqFunction : ExpressionFunction
    {
        public PulseFreqFunction(FunctionInfo info) : base(info) { }

        /// <summary>
        /// The counter value is held as a 16-bit short so that differences wrap around like a
        /// hardware counter.
        /// </summary>
        short prevValue;
        double mul;
        double filtered;
        double timeConstant;
        int constantCounter;
        double result;

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            // Same per-second scale as DiffFunction; the smoothing factor below is computed as in
            // LPFunction.
            mul = TimeSpan.TicksPerSecond / (double)inserter.xBase;

            double tmp = GetFirstVal(1, arguments, xBegin);
            if (tmp > 0)
            {
                timeConstant = TimeSpan.TicksPerSecond / tmp ;
                timeConstant = inserter.xBase / (inserter.xBase + timeConstant);
            }
            else timeConstant = -1;
            filtered = 0.0;

            arguments[0].GotoX(xBegin);
            prevValue = (short)arguments[0].CurrentDouble;
            
            // constantCounter counts consecutive unchanged samples since the last step; result
            // holds the most recent rate.
            constantCounter = -1;
            result = 0;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double em = args[0].CurrentDouble;
            if (double.IsNaN(em))
            {
                // Missing input outputs NaN directly and leaves all state untouched.
                ins.Add(double.NaN);
                return;
            }
            
            short sh = (short)em;
            // The subtraction wraps in 16 bits: previous 32767 and new -32768 give (short)(-65535)
            // = 1, so a counter rollover reads as a single step.
            short dif = (short)(sh - prevValue);

            if (dif == 0)
            {
                constantCounter++;

                // After more than 1000 unchanged samples the rate falls to 0 and counting
                // restarts, so the next step is divided by the samples counted since this point.
                if (constantCounter > 1000)
                {
                    constantCounter = 0;
                    result = 0;
                }
            }
            else
            {
                // The rate is the step times mul divided by the samples the step took: mul 100,
                // step 2 after 3 unchanged samples (counter 3) gives 2 × 100 / 4 = 50.
                result = (dif * mul) / (constantCounter+1);
                constantCounter = 0;
                prevValue = sh;
            }

            // Smoothing is applied only when a positive factor was computed; otherwise the raw
            // rate is output.
            if (timeConstant > 0)
            {
                filtered += timeConstant * (result - filtered);
                ins.Add(filtered);
            }
            else ins.Add(result);

        }
    }

    class CountFunction : ExpressionFunction
    {
        public CountFunction(FunctionInfo info) : base(info) { }

        double count;
        double low;
        double high;
        bool bHighCheck;
        int edgeType; // -1 falling: 0 both: 1 rising

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            double limit = GetFirstVal(1, arguments, xBegin);
            double dead = arguments.Length > 2 ? GetFirstVal(2, arguments, xBegin) : 0.0; // dead band and edge are optional

            // The hysteresis band is limit ± dead/2, e.g. limit 5 and dead 2 give 4 to 6; the swap
            // keeps low ≤ high when dead is negative.
            low = limit - dead / 2;
            high = limit + dead / 2;
            if (low > high)
            {
                double tmp = low;
                low = high;
                high = tmp;
            }

            // The sign of the optional fourth argument selects which edges count; zero or absence
            // counts both.
            double edgeD = arguments.Length > 3 ? GetFirstVal(3, arguments, xBegin) : 0.0;

            edgeType = 0;
            if (edgeD < 0)
                edgeType = -1;
            else if (edgeD > 0)
                edgeType = 1;

            count = 0.0;

            arguments[0].GotoX(xBegin);
            double startValue = arguments[0].CurrentDouble;
            // A start value below limit means the next event awaited is a rise above high;
            // otherwise it is a fall below low.
            bHighCheck = (startValue < limit);

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double tmp = args[0].CurrentDouble;
            if (double.IsNaN(tmp))
            {
                ins.Add(count);
                return;
            }

            // A rising crossing must exceed high and a falling one must drop below low, so with
            // band 4–6 a signal swinging between 4.5 and 5.5 never counts. The direction flips
            // even when the edge type excludes counting it, so the opposite edge is still awaited.
            if (bHighCheck)
            {
                if (tmp > high)
                {
                    bHighCheck = false;
                    if (edgeType >= 0)
                        count++;
                }
            }
            else if (tmp < low)
            {
                bHighCheck = true;
                if (edgeType <= 0)
                    count++;
            }

            // The optional fifth argument resets after the crossing check, so a crossing on a
            // reset sample is discarded and that sample outputs 0.
            if (args.Length > 4 && args[4].CurrentBool)
                count = 0;

            ins.Add(count);
        }
    }

    class LimitAlarmFunction : ExpressionFunction
    {
        public LimitAlarmFunction(FunctionInfo info) : base(info) { }

        /// <summary>
        /// limitX is the X at which the value last reached the limit, requiredTime is the hold time
        /// in ticks, and bArmed means the value is at or above the limit and not yet released
        /// through the dead band.
        /// </summary>
        long limitX;
        long requiredTime;
        bool bArmed;

        double limit;
        double deadband;
        
        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            limit = GetFirstVal(1, arguments, xBegin);
            // Only the dead band's magnitude is kept here; the fourth argument is the hold time in
            // seconds, and a negative value throws ExpressionArgumentException with index 3.
            deadband = Math.Abs(GetFirstVal(2, arguments, xBegin));
            double D = GetFirstVal(3, arguments, xBegin);
            if (D < 0)
                throw new ExpressionArgumentException(Info.type, 3);
            
            // Converts seconds to ticks, e.g. 2.5 s becomes 25,000,000 ticks.
            requiredTime = TimeSpan.FromSeconds(D).Ticks;

            // If the start value is already at the limit, the hold time counts from xBegin.
            limitX = xBegin;
            arguments[0].GotoX(xBegin);
            double tmp = arguments[0].CurrentDouble;
            bArmed = tmp >= limit;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double tmp = args[0].CurrentDouble;
            if (double.IsNaN(tmp))
            {
                ins.Add(false);
                return;
            }

            // Any parameter change restarts evaluation from the current value alone, so an armed
            // alarm restarts its hold time at the current X.
            if (UpdateParameters())
            {
                if (tmp >= limit)
                {
                    limitX = args[0].CurrentX;
                    bArmed = true;
                    // With zero hold time the alarm is raised on the same sample the limit is
                    // reached.
                    ins.Add(requiredTime == 0);
                }
                else
                {
                    bArmed = false;
                    ins.Add(false);
                }

                return;
            }

            // parameters did not change (otherwise lead to return above)
            if (bArmed)
            {
                // Release needs a drop below limit - deadband: with limit 10 and deadband 1,
                // arming at 10 survives 9.5 and is released at 8.9.
                if (tmp < limit - deadband)
                {
                    bArmed = false;
                    ins.Add(false);
                    return;
                }

                // True once armed for the hold time: limitX 0 and requiredTime 25,000,000 give
                // true from X 25,000,000 on.
                ins.Add(args[0].CurrentX >= limitX + requiredTime); 
            }
            else
            {
                if (tmp >= limit)
                {
                    bArmed = true;
                    limitX = args[0].CurrentX;
                    ins.Add(requiredTime == 0);
                    return;
                }

                ins.Add(false);
            }
        }

        /// <summary>
        /// Compares the stored limit, dead band and hold time with arguments 1–3, copies those that
        /// differ and reports whether any did. Here the dead band is taken as read, without
        /// Math.Abs, and a negative hold time is ignored, keeping the previous one.
        /// </summary>
        protected bool UpdateParameters()
        {
            bool bRet = false;

            if (limit != args[1].CurrentDouble)
            {
                limit = args[1].CurrentDouble;
                bRet = true;
            }

            if (deadband != args[2].CurrentDouble)
            {
                deadband = args[2].CurrentDouble;
                bRet = true;
            }

            double tmp = args[3].CurrentDouble;
            if (tmp >= 0)
            {
                if (requiredTime != TimeSpan.FromSeconds(tmp).Ticks)
                {
                    requiredTime = TimeSpan.FromSeconds(tmp).Ticks;
                    bRet = true;
                }
            }
            

            return bRet;
        }
    }

    class WindowAlarmFunction : ExpressionFunction
    {
        public WindowAlarmFunction(FunctionInfo info) : base(info) { }

        long limitX;
        long requiredTime;
        /// <summary>
        /// A high band is armed at or above limit1 and released below limit1 - deadband1; a low
        /// band is armed at or below limit2 and released above limit2 + deadband2. Both share one
        /// start time in limitX.
        /// </summary>
        bool bHighArmed;
        bool bLowArmed;

        double limit1;
        double deadband1;
        double limit2;
        double deadband2;

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            // Checked below: limit1 - deadband1 must not fall under limit2, and limit2 + deadband2
            // must not exceed limit1. Limits 10 and 5 with dead bands 2 and 1 pass (8 ≥ 5, 6 ≤
            // 10), while raising limit2 to 9 fails. A negative hold time in argument 5 also
            // throws.
            limit1 = GetFirstVal(1, arguments, xBegin);
            deadband1 = Math.Abs(GetFirstVal(2, arguments, xBegin));
            limit2 = GetFirstVal(3, arguments, xBegin);
            deadband2 = Math.Abs(GetFirstVal(4, arguments, xBegin));

            // require that upper band is above low band
            if (limit1 - deadband1 < limit2  || limit2 + deadband2 > limit1) 
                throw new ExpressionArgumentException(Info.type, 1);

            double D = GetFirstVal(5, arguments, xBegin);
            if (D < 0)
                throw new ExpressionArgumentException(Info.type, 5);

            requiredTime = TimeSpan.FromSeconds(D).Ticks;

            limitX = xBegin;
            arguments[0].GotoX(xBegin);
            double tmp = arguments[0].CurrentDouble;
            // Both flags are taken from the value at xBegin, and the hold time counts from xBegin.
            bHighArmed = tmp >= limit1;
            bLowArmed = tmp <= limit2;


            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double tmp = args[0].CurrentDouble;
            if (double.IsNaN(tmp))
            {
                ins.Add(false);
                return;
            }

            if (UpdateParameters())
            {
                // On any parameter change both states are cleared and re-derived from the current
                // value, high band first, and the hold time restarts at the current X.
                bLowArmed = false;
                bHighArmed = false;
                if (tmp >= limit1)
                {
                    limitX = args[0].CurrentX;
                    bHighArmed = true;
                    ins.Add(requiredTime == 0);
                }
                else if (tmp <= limit2)
                {
                    limitX = args[0].CurrentX;
                    bLowArmed = true;
                    ins.Add(requiredTime == 0);
                }
                else
                {
                    ins.Add(false);
                }

                return;
            }

            // parameters did not change (otherwise lead to return above)
            if (bHighArmed)
            {
                // Leaving the high band through its dead band can land directly in the low band
                // when the value jumped below limit2; the hold time then restarts at this X.
                if (tmp < limit1 - deadband1)
                {
                    bHighArmed = false;
                    bLowArmed = tmp <= limit2;
                    if (bLowArmed)
                    {
                        limitX = args[0].CurrentX;
                        ins.Add(requiredTime == 0);
                        return;
                    }

                    ins.Add(false);
                    return;
                }

                // Still in the high band: the output turns true once the hold time has elapsed
                // since limitX.
                ins.Add(args[0].CurrentX >= limitX + requiredTime);
            }
            else if (bLowArmed)
            {
                // Mirror of the high-band release: leaving the low band above limit2 + deadband2
                // may enter the high band at once.
                if (tmp > limit2 + deadband2)
                {
                    bLowArmed = false;
                    bHighArmed = tmp >= limit1;
                    if (bHighArmed)
                    {
                        limitX = args[0].CurrentX;
                        ins.Add(requiredTime == 0);
                        return;
                    }

                    ins.Add(false);
                    return;
                }

                ins.Add(args[0].CurrentX >= limitX + requiredTime);
            }
            else
            {
                // Neither band is armed, so reaching either limit arms it and starts the hold time
                // here.
                if (tmp >= limit1)
                {
                    bHighArmed = true;
                    limitX = args[0].CurrentX;
                    ins.Add(requiredTime == 0);
                }
                else if (tmp <= limit2)
                {
                    bLowArmed = true;
                    limitX = args[0].CurrentX;
                    ins.Add(requiredTime == 0);
                }
                else
                {
                    ins.Add(false);
                }
            }
        }

        /// <summary>
        /// Same change detection as LimitAlarmFunction, extended to both limits and dead bands in
        /// arguments 1–4 and the hold time in argument 5.
        /// </summary>
        protected bool UpdateParameters()
        {
            bool bRet = false;

            // parmeter changed?
            if (limit1 != args[1].CurrentDouble)
            {
                limit1 = args[1].CurrentDouble;
                bRet = true;
            }
            if (deadband1 != args[2].CurrentDouble)
            {
                deadband1 = args[2].CurrentDouble;
                bRet = true;
            }
            if (limit2 != args[3].CurrentDouble)
            {
                limit2 = args[3].CurrentDouble;
                bRet = true;
            }
            if (deadband2 != args[4].CurrentDouble)
            {
                deadband2 = args[4].CurrentDouble;
                bRet = true;
            }

            double tmp = args[5].CurrentDouble;
            if (tmp >= 0)
            {
                if (requiredTime != TimeSpan.FromSeconds(tmp).Ticks)
                {
                    requiredTime = TimeSpan.FromSeconds(tmp).Ticks;
                    bRet = true;
                }
            }

            return bRet;
        }

    }

    class IfFunction : ExpressionFunction
    {
        public IfFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            // The first argument's boolean view selects between the second and third arguments'
            // numeric values.
            if (args[0].CurrentBool)
                ins.Add(args[1].CurrentDouble);
            else ins.Add(args[2].CurrentDouble);
        }
    }

    class DwordFunction : ExpressionFunction
    {
        public DwordFunction(FunctionInfo info) : base(info) { }

        protected override void OnSample()
        {
            short a = (short)args[0].CurrentDouble;
            short b = (short)args[1].CurrentDouble;

            // Packs the low 16 bits of each value into one uint, b as the high word and a as the
            // low word: a = -1 (0xFFFF) and b = 1 give 0x0001FFFF = 131071.
            uint value = (uint)(ushort)b << 16 | (ushort)a;

            ins.Add(value);
        }
    }

    class MinInTimeFunction : ExpressionFunction
    {
        public MinInTimeFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);
            // The window's minimum starts from the value at xBegin; a missing start value becomes
            // double.MaxValue so any real sample replaces it.
            min = arguments[0].CurrentDouble;
            if (double.IsNaN(min))
                min = double.MaxValue;

            // The window length is |argument 1| seconds in ticks, raised to at least one xBase, so
            // 0 s becomes a one-sample window.
            interval = TimeSpan.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin))).Ticks;

            interval = Math.Max(interval, inserter.xBase);
            nextX = xBegin;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        double min;
        double prevMin;

        long nextX;
        long interval;

        protected override void OnSample()
        {
            double current = args[0].CurrentDouble;
            // Samples before the boundary fold into the current window, and NaN samples are
            // skipped.
            if (args[0].CurrentX < nextX)
            {
                if (!double.IsNaN(current))
                    min = Math.Min(current, min);
            }
            else
            {
                // At or past the boundary the finished window's minimum is published and a new
                // window starts with the current sample. The boundary advances by one interval
                // only.
                prevMin = min;
                min = double.IsNaN(current) ? double.MaxValue : current;
                nextX += interval;
            }
            // Output lags by a window: values 4, 2, 7 in one window make every sample of the next
            // window output 2. Before the first boundary prevMin holds its default 0, and a window
            // with no valid samples publishes double.MaxValue.
            ins.Add(prevMin);
        }
    }

    class MaxInTimeFunction : ExpressionFunction
    {
        public MaxInTimeFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {

            arguments[0].GotoX(xBegin);
            max = arguments[0].CurrentDouble;
            // A missing start value is replaced by 0 here; after a boundary a missing sample
            // restarts the window at double.MinValue instead.
            if (double.IsNaN(max))
                max = 0;

            interval = TimeSpan.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin))).Ticks;

            interval = Math.Max(interval, inserter.xBase);
            nextX = xBegin;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        double max;
        double prevMax;

        long nextX;
        long interval;

        protected override void OnSample()
        {
            double current = args[0].CurrentDouble;
            if (args[0].CurrentX < nextX)
            {
                if (!double.IsNaN(current))
                    max = Math.Max(current, max);
            }
            else
            {
                // Same window rotation as MinInTimeFunction: the finished maximum is published,
                // and the current sample opens the next window.
                prevMax = max;
                max = double.IsNaN(current) ? double.MinValue : current;
                nextX += interval;
            }
            ins.Add(prevMax);
        }
    }

    class AvgInTimeFunction : ExpressionFunction
    {
        public AvgInTimeFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);
            sum = arguments[0].CurrentDouble;
            if (double.IsNaN(sum))
                sum = 0;
            // Counts the start sample as one value even when it was missing and replaced by 0.
            count = 1;

            interval = TimeSpan.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin))).Ticks;

            interval = Math.Max(interval, inserter.xBase);
            nextX = xBegin;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        double prevAvg;
        double sum;
        double count;

        long nextX;
        long interval;

        protected override void OnSample()
        {
            double current = args[0].CurrentDouble;
            if(args[0].CurrentX < nextX)
            {
                // Only valid samples enter the running sum and count.
                if(!double.IsNaN(current))
                {
                    sum += current;
                    count++;
                }
            }
            else
            {
                // A window with no valid samples gives 0 / 0, which publishes NaN.
                prevAvg = sum / count;
                sum = double.IsNaN(current) ? 0 : current;
                // A missing sample at the boundary opens the next window empty rather than as a
                // zero reading.
                count = double.IsNaN(current) ? 0 : 1;
                nextX += interval;
            }

            ins.Add(prevAvg);
        }
    }

    class StddevInTimeFunction : ExpressionFunction
    {
        public StddevInTimeFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);
            sum = arguments[0].CurrentDouble;
            if (double.IsNaN(sum))
                sum = 0;
            sum2 = sum * sum;
            count = 1;

            interval = TimeSpan.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin))).Ticks;

            interval = Math.Max(interval, inserter.xBase);
            nextX = xBegin;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        double prevStd;
        double sum;
        double sum2;
        double count;

        long nextX;
        long interval;

        protected override void OnSample()
        {
            double current = args[0].CurrentDouble;
            // A missing value is mapped to 0 so it can be stored when a new window opens, while
            // the count below leaves it out.
            bool missing = double.IsNaN(current);
            if (missing)
                current = 0;
            // Worked example for the formula below: values 1, 2, 3 give sum 6, sum2 14 and count
            // 3, so (14 - 36 / 3) / 2 = 1 and the published deviation is 1. Windows with fewer
            // than two values publish 0.
            if (args[0].CurrentX <nextX)
            {
                if (!missing)
                {
                    sum += current;
                    sum2 += current * current;
                    count++;
                }
            }
            else
            {
                // sample variance: s² = 1 / (N - 1) * Sum (x - xmean)² = 1 / (N - 1) * (Sum x² - Sum² x / N)
                if (count > 1)
                    prevStd = Math.Sqrt((sum2 - (sum * sum / count)) / (count - 1));
                else prevStd = 0;
                sum = current;
                sum2 = current * current;
                // A window opened by a missing sample starts with count 0, and its stored zeros
                // add nothing to the sums.
                count = missing ? 0 : 1;
                nextX += interval;
            }

            ins.Add(prevStd);
        }
    }


    class MAvgFunction : ExpressionFunction
    {
        public MAvgFunction(FunctionInfo info) : base(info) { }

        int index;
        double[] values;
        double sum;

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            long l = TimeSpan.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin))).Ticks;
            // The ring buffer holds one entry per input sample in the window: 1 s with the input's
            // xBase of 100000 ticks gives 100 entries, and there is at least one.
            int valueSize = Math.Max(1, (int)(l / arguments[0].xBase));
            // Windows of 100000 or more samples are rejected with a localized error naming MAvg.
            if (valueSize >= 100000)
                throw new Exception(Localizer.Format("ErrIntervalTooLarge", "MAvg"));

            index = 0;
            values = new double[valueSize];

            arguments[0].GotoX(xBegin);
            sum = arguments[0].CurrentDouble;
            if (double.IsNaN(sum))
                sum = 0;

            // Prefilling every slot with the start value, and setting sum to start × size, makes
            // the average start at that value rather than ramping up from 0.
            for (int a = 0; a < values.Length; ++a)
                values[a] = sum;

            sum *= valueSize;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double em = args[0].CurrentDouble;

            // A missing sample repeats the most recently stored value, wrapping to the last slot
            // when index is 0.
            if (double.IsNaN(em))
            {
                if (index == 0)
                    em = values[values.Length - 1];
                else
                    em = values[index - 1];
            }

            double old = values[index];

            values[index] = em;

            index = (index + 1) % values.Length;

            // The sum is updated incrementally by dropping the departing entry and adding the new
            // one: four slots of 2 and a new 6 give sum 8 - 2 + 6 = 12 and output 3.
            sum = sum + em - old;

            ins.Add(sum / values.Length);
        }
    }

    class OneShotFunction : ExpressionFunction
    {
        public OneShotFunction(FunctionInfo info) : base(info) { }


        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            arguments[0].GotoX(xBegin);
            // Seeding from the value at xBegin means an unchanged start produces no pulse.
            prevValue = arguments[0].CurrentDouble;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        double prevValue;
        protected override void OnSample()
        {
            // Outputs 1 on each sample whose value differs exactly from the last one remembered,
            // otherwise 0. Since NaN never equals anything, NaN input outputs 1 on every sample.
            if (args[0].CurrentDouble == prevValue)
                ins.Add(0);
            else
            {
                prevValue = args[0].CurrentDouble;
                ins.Add(1);
            }
        }
    }


    class SetResetFunction : ExpressionFunction
    {
        public SetResetFunction(FunctionInfo info) : base(info) { }

        /// <summary>
        /// prevSet and prevReset hold the previous sample's inputs for edge detection, setDom picks
        /// which input wins, and result is the latched output.
        /// </summary>
        bool prevSet, prevReset, setDom;

        bool result;
        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            // Seeding the previous states from the values at xBegin keeps an input that is already
            // true at the start from counting as an edge.
            prevSet = GetFirstVal(0, arguments, xBegin) != 0;
            prevReset = GetFirstVal(1, arguments, xBegin) != 0;
            setDom = true;
            // The optional third argument chooses dominance; when it is absent, set dominates.
            if (arguments.Length >= 3)
                setDom = GetFirstVal(2, arguments, xBegin) != 0;
            result = false;
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            bool set = args[0].CurrentBool;
            bool reset = args[1].CurrentBool;
            // Only rising edges act, and when set and reset rise on the same sample the dominant
            // one wins: with set dominant the output becomes true.
            if (setDom)
            {
                if (set && !prevSet)
                    result = true;
                else if (reset && !prevReset)
                    result = false;
            }
            else
            {
                if (reset && !prevReset)
                    result = false;
                else if (set && !prevSet)
                    result = true;
            }

            ins.Add(result);
            
            // The previous states are updated after the output, so the next sample's edges are
            // judged against this one.
            prevSet = set;
            prevReset = reset;
        }
    }
}
