// Stand-in for the Dundas Gauge model (Dundas.Gauges.WinControl) used by 011 GaugePanel/PointersControl/ScalesControl
// and 018 DigiMeter: named elements, input values, circular and linear gauges with scales, tick marks, labels and
// pointers, numeric indicators, the back frame and the enums. Plain data; GaugeContainer draws it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Dundas.Gauges.WinControl
{
    public enum Placement { Inside, Cross, Outside }
    public enum CircularPointerType { Needle, Marker, Bar }
    public enum LinearPointerType { Marker, Bar, Thermometer }
    public enum MarkerStyle { None, Triangle, Rectangle, Circle, Diamond, Trapezoid, Star, Wave }
    public enum NeedleStyle { Style1, Style2, Style3, Style4, Style5, Style6, Style7, Style8 }
    public enum ThermometerStyle { Standard, Flask }
    public enum BarStart { ScaleStart, Zero }
    public enum GradientType { None, LeftRight, TopBottom, Center, DiagonalLeft, DiagonalRight, HorizontalCenter, VerticalCenter }
    public enum FontUnit { Percent, Default }
    public enum SerializationFormat { Xml, Binary }
    public enum SerializationContent { All, Appearance, Template, TemplateAndValues }
    public enum BackFrameShape { Circular, Rectangular, RoundedRectangular, AutoShape }
    public enum BackFrameStyle { None, Simple, Edge }
    public enum AntiAliasing { None, Text, Graphics, All, High }
    public enum ResizeMode { AutoFit, NoResize }
    public enum NumericIndicatorStyle { Mechanical, Digital7Segment, Digital14Segment, LedStyle }
    public enum ShowSign { None, NegativeOnly, Both }

    /// <summary>An element with a name inside a container; ParentElement is the gauge it belongs to.</summary>
    public class NamedElement
    {
        public string Name { get; set; } = "";
        [SkipSerialize] public NamedElement ParentElement { get; internal set; }
        [SkipSerialize] public object Tag { get; set; }
        [SkipSerialize] internal GaugeContainer Container { get; set; }
        internal void Changed() { if (Container != null) Container.OnElementChanged(); }
    }

    /// <summary>Elements of one kind, found by name; adding an element makes the owner its parent.</summary>
    public class NamedCollection<T> : Collection<T> where T : NamedElement
    {
        internal NamedElement Owner;
        internal GaugeContainer Container;

        public NamedElement GetByName(string name)
        {
            foreach (T e in this) if (e.Name == name) return e;
            return null;
        }

        public T this[string name] { get { return (T)GetByName(name); } }

        protected override void InsertItem(int index, T item)
        {
            if (string.IsNullOrEmpty(item.Name)) item.Name = typeof(T).Name + (Count + 1);
            item.ParentElement = Owner;
            Attach(item, Container);
            base.InsertItem(index, item);
            if (Container != null) Container.OnElementChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            if (Container != null) Container.OnElementChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            if (Container != null) Container.OnElementChanged();
        }

        internal static void Attach(NamedElement e, GaugeContainer c)
        {
            e.Container = c;
            CircularGauge cg = e as CircularGauge;
            if (cg != null) { cg.Scales.Container = c; cg.Pointers.Container = c; foreach (NamedElement x in cg.Scales) Attach(x, c); foreach (NamedElement x in cg.Pointers) Attach(x, c); }
            LinearGauge lg = e as LinearGauge;
            if (lg != null) { lg.Scales.Container = c; lg.Pointers.Container = c; foreach (NamedElement x in lg.Scales) Attach(x, c); foreach (NamedElement x in lg.Pointers) Attach(x, c); }
        }
    }

    public class ValueCollection : NamedCollection<InputValue> { }
    public class NumericIndicatorCollection : NamedCollection<NumericIndicator> { }
    public class CircularGaugeCollection : NamedCollection<CircularGauge> { }
    public class LinearGaugeCollection : NamedCollection<LinearGauge> { }
    public class CircularScaleCollection : NamedCollection<CircularScale> { }
    public class LinearScaleCollection : NamedCollection<LinearScale> { }
    public class CircularPointerCollection : NamedCollection<CircularPointer> { }
    public class LinearPointerCollection : NamedCollection<LinearPointer> { }

    /// <summary>A named input; pointers whose ValueSource names it show its value.</summary>
    public class InputValue : NamedElement
    {
        private double value;
        public double Value { get { return value; } set { this.value = value; Changed(); } }
    }

    /// <summary>A position in percent of the parent's size.</summary>
    public class GaugeLocation
    {
        public float X { get; set; }
        public float Y { get; set; }
    }

    /// <summary>A size in percent of the parent's size.</summary>
    public class GaugeSize
    {
        public float Width { get; set; } = 100;
        public float Height { get; set; } = 100;
    }

    public class BackFrame
    {
        public Color BackColor { get; set; } = Color.White;
        public GradientType BackGradientType { get; set; }
        public BackFrameShape FrameShape { get; set; } = BackFrameShape.Rectangular;
        public BackFrameStyle FrameStyle { get; set; } = BackFrameStyle.Simple;
        public float FrameWidth { get; set; } = 2;
        public int BorderWidth { get; set; } = 1;
        public float ShadowOffset { get; set; }
        public Color FrameColor { get; set; } = Color.Gray;
    }

    public abstract class GaugeBase : NamedElement
    {
        public GaugeLocation Location { get; } = new GaugeLocation();
        public GaugeSize Size { get; } = new GaugeSize();
        public BackFrame BackFrame { get; } = new BackFrame();
    }

    public class CircularGauge : GaugeBase
    {
        public CircularGauge()
        {
            Scales = new CircularScaleCollection { Owner = this };
            Pointers = new CircularPointerCollection { Owner = this };
        }
        public CircularScaleCollection Scales { get; private set; }
        public CircularPointerCollection Pointers { get; private set; }
    }

    public class LinearGauge : GaugeBase
    {
        public LinearGauge()
        {
            Scales = new LinearScaleCollection { Owner = this };
            Pointers = new LinearPointerCollection { Owner = this };
        }
        public LinearScaleCollection Scales { get; private set; }
        public LinearPointerCollection Pointers { get; private set; }
    }

    public class LabelStyle
    {
        public string FormatString { get; set; } = "";
        public float DistanceFromScale { get; set; } = 2;
        public Placement Placement { get; set; } = Placement.Inside;
        public Font Font { get; set; } = new Font(FontFamily.GenericSansSerif, 14f);
        public float FontAngle { get; set; }
        public Color TextColor { get; set; } = Color.Black;
        public bool ShowEndLabels { get; set; } = true;
        public FontUnit FontUnit { get; set; } = FontUnit.Percent;
        public bool Visible { get; set; } = true;
    }

    public class CircularLabelStyle : LabelStyle
    {
        public bool AllowUpsideDown { get; set; }
        public bool RotateLabels { get; set; } = true;
    }

    public class LinearLabelStyle : LabelStyle { }

    public class TickMark
    {
        public bool Visible { get; set; } = true;
        public Color FillColor { get; set; } = Color.Gray;
        public Color BorderColor { get; set; } = Color.DimGray;
        public float Width { get; set; } = 3;
        public float Length { get; set; } = 10;
        public int BorderWidth { get; set; } = 1;
        public float DistanceFromScale { get; set; }
        public Placement Placement { get; set; } = Placement.Cross;
        public MarkerStyle Shape { get; set; } = MarkerStyle.Rectangle;
        public double Interval { get; set; } = double.NaN;
    }

    public class CircularMajorTickMark : TickMark { }
    public class CircularMinorTickMark : TickMark { public CircularMinorTickMark() { Length = 5; Width = 1; } }
    public class LinearMajorTickMark : TickMark { }
    public class LinearMinorTickMark : TickMark { public LinearMinorTickMark() { Length = 5; Width = 1; } }

    public abstract class ScaleBase : NamedElement
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        public bool Reversed { get; set; }
        public bool Logarithmic { get; set; }
        public double LogarithmicBase { get; set; } = 10;
        public float Width { get; set; } = 5;
        public float ShadowOffset { get; set; }
        public GradientType FillGradientType { get; set; }
        public Color FillColor { get; set; } = Color.CornflowerBlue;
        public Color FillGradientEndColor { get; set; } = Color.White;
        public Color BorderColor { get; set; } = Color.DimGray;
        public bool TickMarksOnTop { get; set; }
        public bool Visible { get; set; } = true;

        /// <summary>0..1 fraction of the scale's length for a value (clipped, log and reversed applied).</summary>
        internal double Fraction(double v)
        {
            double min = Minimum, max = Maximum;
            if (Logarithmic && min > 0 && max > min)
            {
                v = Math.Max(v, min);
                v = Math.Log(v, LogarithmicBase); min = Math.Log(min, LogarithmicBase); max = Math.Log(max, LogarithmicBase);
            }
            double f = max > min ? (v - min) / (max - min) : 0;
            if (double.IsNaN(f)) f = 0;
            f = Math.Max(0, Math.Min(1, f));
            return Reversed ? 1 - f : f;
        }
    }

    public class CircularScale : ScaleBase
    {
        public GaugeLocation GaugePivotPoint { get; } = new GaugeLocation { X = 50, Y = 50 };
        public float Radius { get; set; } = 37;
        public float StartAngle { get; set; } = 20;
        public float SweepAngle { get; set; } = 320;
        public CircularLabelStyle LabelStyle { get; } = new CircularLabelStyle();
        public CircularMajorTickMark MajorTickMark { get; } = new CircularMajorTickMark();
        public CircularMinorTickMark MinorTickMark { get; } = new CircularMinorTickMark();
    }

    public class LinearScale : ScaleBase
    {
        public float StartMargin { get; set; } = 8;
        public float EndMargin { get; set; } = 8;
        public float Position { get; set; } = 50;
        public LinearLabelStyle LabelStyle { get; } = new LinearLabelStyle();
        public LinearMajorTickMark MajorTickMark { get; } = new LinearMajorTickMark();
        public LinearMinorTickMark MinorTickMark { get; } = new LinearMinorTickMark();
    }

    public abstract class PointerBase : NamedElement
    {
        private double value;
        private string valueSource = "";
        /// <summary>Name of the InputValue this pointer shows; empty to use Value.</summary>
        public string ValueSource { get { return valueSource; } set { valueSource = value ?? ""; Changed(); } }
        public double Value { get { return value; } set { this.value = value; Changed(); } }
        public string ScaleName { get; set; } = "";
        public float Width { get; set; } = 15;
        public float DistanceFromScale { get; set; }
        public int BorderWidth { get; set; } = 1;
        public float ShadowOffset { get; set; }
        public Color BorderColor { get; set; } = Color.DimGray;
        public Color FillColor { get; set; } = Color.OrangeRed;
        public Color FillGradientEndColor { get; set; } = Color.Red;
        public GradientType FillGradientType { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class CircularPointer : PointerBase
    {
        public CircularPointerType Type { get; set; }
        public Placement Placement { get; set; } = Placement.Cross;
        public NeedleStyle NeedleStyle { get; set; }
        public MarkerStyle MarkerStyle { get; set; } = MarkerStyle.Diamond;
        public float MarkerLength { get; set; } = 10;
        public BarStart BarStart { get; set; }
        public bool CapOnTop { get; set; } = true;
        public bool CapVisible { get; set; } = true;
        public bool CapReflection { get; set; }
        public float CapWidth { get; set; } = 26;
        public Color CapFillColor { get; set; } = Color.Gainsboro;
    }

    public class LinearPointer : PointerBase
    {
        public LinearPointerType Type { get; set; }
        public Placement Placement { get; set; } = Placement.Outside;
        public MarkerStyle MarkerStyle { get; set; } = MarkerStyle.Triangle;
        public float MarkerLength { get; set; } = 20;
        public BarStart BarStart { get; set; }
        public ThermometerStyle ThermometerStyle { get; set; }
        public float ThermometerBulbSize { get; set; } = 50;
        public float ThermometerBulbOffset { get; set; } = 5;
    }

    /// <summary>A digital read-out of a value.</summary>
    public class NumericIndicator : NamedElement
    {
        private double value;
        public double Value { get { return value; } set { this.value = value; Changed(); } }
        public string ValueSource { get; set; } = "";
        public double Minimum { get; set; } = double.NegativeInfinity;
        public double Maximum { get; set; } = double.PositiveInfinity;
        /// <summary>
        /// In this stub RefreshRate is only stored, and GetText formats the current value on every
        /// call. In Dundas this property limits how often the indicator's display updates.
        /// </summary>
        public double RefreshRate { get; set; } = 10;
        public int BorderWidth { get; set; } = 1;
        public float ShadowOffset { get; set; }
        public bool ShowDecimalPoint { get; set; } = true;
        public Color BackColor { get; set; } = Color.DimGray;
        public ResizeMode ResizeMode { get; set; }
        public GradientType BackGradientType { get; set; }
        public NumericIndicatorStyle IndicatorStyle { get; set; } = NumericIndicatorStyle.Mechanical;
        public GaugeLocation Location { get; } = new GaugeLocation();
        public GaugeSize Size { get; } = new GaugeSize();
        public ShowSign ShowSign { get; set; } = ShowSign.NegativeOnly;
        public bool ShowLeadingZeros { get; set; }
        public Color DigitColor { get; set; } = Color.SteelBlue;
        public Color DecimalColor { get; set; } = Color.Firebrick;
        public Color LedDimColor { get; set; } = Color.Empty;
        public int Digits { get; set; } = 6;
        public int Decimals { get; set; } = 2;
        public string OffString { get; set; } = "-";
        public string OutOfRangeString { get; set; } = "Error";

        /// <summary>The text shown: sign, leading zeros, decimals; OutOfRangeString outside Minimum..Maximum; OffString for NaN.</summary>
        public string GetText()
        {
            double v = value;
            if (double.IsNaN(v)) return OffString;
            if (v < Minimum || v > Maximum) return OutOfRangeString;
            int dec = ShowDecimalPoint ? Math.Max(0, Decimals) : 0;
            string body = Math.Abs(v).ToString("F" + dec, System.Globalization.CultureInfo.InvariantCulture);
            int intDigits = Math.Max(1, Digits - dec);
            if (ShowLeadingZeros)
            {
                int point = body.IndexOf('.');
                int have = point < 0 ? body.Length : point;
                if (have < intDigits) body = new string('0', intDigits - have) + body;
            }
            string sign = v < 0 && ShowSign != ShowSign.None ? "-" : (v >= 0 && ShowSign == ShowSign.Both ? "+" : "");
            string text = sign + body;
            int width = Digits + (dec > 0 ? 1 : 0) + (sign.Length > 0 ? 1 : 0);
            if (text.Replace(".", "").Replace("-", "").Replace("+", "").Length > Digits) return OutOfRangeString;
            return text.PadLeft(width);
        }
    }
}
