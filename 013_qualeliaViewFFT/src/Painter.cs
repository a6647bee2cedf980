/*
 * Base class for per-curve painters. Create picks a subclass from the curve's style. Add keeps
 * only the Y and X zones that overlap the current axes and stores their pixel bounds in
 * visibleZonesY and visibleZonesX for the subclass's own Add, which calls it first. Replace swaps
 * the newest stored plane for new data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.Logging;

namespace qualelia.View.FFT
{
    internal abstract class Painter
    {
        protected Curve curve;
        protected Manager manager;
        protected List<ZoneData> visibleZonesX;
        protected List<ZoneData> visibleZonesY;

        public Painter(Manager manager, Curve curve)
        {
            this.curve = curve;
            this.manager = manager;
            this.visibleZonesX = new List<ZoneData>();
            this.visibleZonesY = new List<ZoneData>();
        }

        /// <summary>
        /// Any style other than Bars, Lines or Dots falls through to CurvePainter.
        /// </summary>
        public static Painter Create(Manager manager, Curve curve)
        {
            Painter painter;
            switch (curve.CurveStyle)
            {
                case CurveStyle.Bars:
                    painter = new BarPainter(manager, curve);
                    break;
                case CurveStyle.Lines:
                    painter = new LinePainter(manager, curve);
                    break;
                case CurveStyle.Dots:
                    painter = new DotPainter(manager, curve);
                    break;
                default:
                    painter = new CurvePainter(manager, curve);
                    break;
            }
            return painter;
        }

        /// <summary>
        /// Both lists are cleared on every call, so they describe only the latest data.
        /// </summary>
        public virtual void Add(CurveData curveData)
        {
            this.visibleZonesX.Clear();
            this.visibleZonesY.Clear();

            ZoneData zone;
            AxisValue vAxis = manager.AcManager.GetValueAxis(curve);
            for (int index = 0; index < curveData.ZonesY.Length; index++)
            {
                zone = curveData.ZonesY[index];
                // A zone is kept only if it overlaps the value range strictly; a zone that merely
                // touches an axis limit is skipped.
                if (zone.min < vAxis.CurrentScale.Max && zone.max > vAxis.CurrentScale.Min)
                {
                    zone.pxMin = vAxis.CurrentScale.TransformToPixel(zone.min);
                    zone.pxMax = vAxis.CurrentScale.TransformToPixel(zone.max);
                    this.visibleZonesY.Add(zone);
                }
            }
            // && binds tighter than ||, so X zones are read in two cases. The first is when the
            // first Y zone starts above the value axis minimum and the axis maximum is positive,
            // which leaves room below it for X coloring. The second is when there are no Y zones
            // but X zones exist.
            if (curveData.ZonesY.Length > 0 && 0 < vAxis.CurrentScale.Max && curveData.ZonesY[0].min > vAxis.CurrentScale.Min ||
                curveData.ZonesY.Length == 0 && curveData.ZonesX.Length > 0)
            {
                AxisBase bAxis = manager.AbManager.BaseAxis;
                for (int index = 0; index < curveData.ZonesX.Length; index++)
                {
                    zone = curveData.ZonesX[index];
                    if (zone.min < bAxis.CurrentScale.Max && zone.max > bAxis.CurrentScale.Min)
                    {
                        zone.pxMin = bAxis.CurrentScale.TransformToPixel(zone.min);
                        zone.pxMax = bAxis.CurrentScale.TransformToPixel(zone.max);
                        this.visibleZonesX.Add(zone);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the newest plane before adding, so the number of stored planes stays the same.
        /// </summary>
        public void Replace(CurveData curveData)
        {
            this.RemoveLast();
            this.Add(curveData);
        }

        protected abstract void RemoveLast();

        public abstract CurveStyle CurveStyle { get; }

        public abstract void Clear();

        public abstract void Paint(Graphics gfx, int zIndex);

        public abstract void Paint(IntPtr hdc, int zIndex);
    }
}
