/*
 * Thin layer over ZedGraph for the members the flatness view used from its own chart library:
 * scale calculation and drawing of a whole pane, point lists holding the caller's point objects
 * (AlignedPointPair keeps being moved in place), a bar width in axis units, and the ordinal bar
 * scale that labels the base axis with rotor numbers at the rotor centres.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using ZedGraph;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    internal static class GraphLayer
    {
        private class BarWidth { public float Value; }
        private static readonly ConditionalWeakTable<Bar, BarWidth> barWidths = new ConditionalWeakTable<Bar, BarWidth>();

        public static void CalcScales(this GraphPane pane, Graphics g)
        {
            pane.AxisChange(g);
        }

        public static void FastDraw(this GraphPane pane, Graphics g, bool horizontal)
        {
            FastDrawAll(pane, g);
        }

        /// <summary>
        /// Bars are drawn as wide as the narrowest width set through SetWidth, in axis units.
        /// </summary>
        public static void FastDrawAll(this GraphPane pane, Graphics g)
        {
            float width = float.MaxValue;
            foreach (CurveItem curve in pane.CurveList)
            {
                BarItem bar = curve as BarItem;
                BarWidth w;
                if (bar != null && barWidths.TryGetValue(bar.Bar, out w))
                    width = Math.Min(width, w.Value);
            }
            if (width != float.MaxValue)
            {
                pane.BarSettings.ClusterScaleWidthAuto = false;
                pane.BarSettings.ClusterScaleWidth = width;
                pane.BarSettings.MinClusterGap = 0;
            }
            pane.Draw(g);
        }

        public static void SetWidth(this Bar bar, float width)
        {
            barWidths.Remove(bar);
            barWidths.Add(bar, new BarWidth { Value = width });
        }

        /// <summary>
        /// Adds the point object itself; PointPairList.Add stores a copy.
        /// </summary>
        public static void AddReference(this PointPairList list, PointPair point)
        {
            ((List<PointPair>)list).Add(point);
        }
    }

    /// <summary>
    /// Base axis labelled by rotor: major tics at the rotor centres (every step-th rotor, every
    /// rotor for a step below 1), each labelled with its rotor number, counted from 1 or, for a
    /// band divided around its middle, from -count/2.
    /// </summary>
    internal class OrdinalBarScale
    {
        private static readonly ConditionalWeakTable<Axis, OrdinalBarScale> scales = new ConditionalWeakTable<Axis, OrdinalBarScale>();

        private Axis axis;
        private double[] centers = new double[0];
        private bool divide;
        private bool enabled;

        private OrdinalBarScale(Axis axis)
        {
            this.axis = axis;
            axis.ScaleFormatEvent += Format;
        }

        public static OrdinalBarScale For(Axis axis)
        {
            return scales.GetValue(axis, a => new OrdinalBarScale(a));
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                if (!value)
                    axis.Scale.BaseTic = PointPair.Missing;
            }
        }

        public void ApplySettings(double[] starts, bool[] grid, double[] centers, bool divide, int step)
        {
            this.centers = centers;
            this.divide = divide;
            enabled = centers.Length > 0;
            if (!enabled) return;
            double pitch = centers.Length > 1 ? centers[1] - centers[0] : starts[1] - starts[0];
            axis.Scale.BaseTic = centers[0];
            axis.Scale.MajorStep = pitch * Math.Max(step, 1);
            axis.Scale.MinorStep = pitch;
        }

        private string Format(GraphPane pane, Axis axis, double val, int index)
        {
            if (!enabled)
                return val.ToString(axis.Scale.Format, CultureInfo.CurrentCulture);
            int nearest = 0;
            for (int i = 1; i < centers.Length; i++)
            {
                if (Math.Abs(centers[i] - val) < Math.Abs(centers[nearest] - val))
                    nearest = i;
            }
            int id = divide ? -centers.Length / 2 + nearest : nearest + 1;
            return id.ToString(CultureInfo.CurrentCulture);
        }
    }
}
