/*
 * Defines time segments and the abstract horizontal time axis that a set of graphs share. XSegment
 * holds a timestamp interval, and XLengthSegment adds a value range plus one timestamp per whole
 * value step. XAxis picks its layout from the manager's direction, then keeps one AxisControl for
 * each graph that shows an X axis, creating, moving or disposing controls to match. Scale changes
 * flow through OnChange, which re-lays out the axis, refreshes every graph, and repaints the
 * controls and markers. Removing the last graph detaches the axis from its manager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Begin and End are both inclusive in Contains; a new segment is empty, with Begin equal to
    /// End, so TimeRange is 0.
    /// </summary>
    public class XSegment
    {
        public long Begin;
        public long End;
        public bool Finished;
        public bool ShowGap;

        public XSegment(long startTime)
        {
            End = Begin = startTime;
            Finished = false;
            ShowGap = true;
        }

        public long TimeRange
        {
            get { return End - Begin; }
        }

        public bool Contains(long x)
        {
            return (x >= Begin) && (x <= End);
        }
    }

    internal class XLengthSegment : XSegment
    {
        public double BeginVal;
        public double EndVal;
        /// <summary>
        /// Entry k holds the timestamp recorded for value step BeginVal + k, and entry 0 is Begin.
        /// </summary>
        public List<long> Timestamps;

        public XLengthSegment(long startTime, double startVal)
            :
            base(startTime)
        {
            BeginVal = EndVal = startVal;
            
            Timestamps = new List<long>(100);
            Timestamps.Add(Begin);
        }

        /// <summary>
        /// The step count is truncated toward zero. Example: with BeginVal 0, Timestamps [t0] and
        /// newLength 3.7 at x, diffint is 3, the loop pads to [t0,t0,t0], and x is appended as
        /// entry 3. If diffint is not above the current count, nothing is added and only EndVal and
        /// End move.
        /// </summary>
        public void IncreaseLength(double newLength, long x)
        {
            int diffint = (int)(newLength - BeginVal);
            long prevX = Timestamps[Timestamps.Count - 1];
            for (int i = Timestamps.Count; i < diffint; ++i)
                Timestamps.Add(prevX);
            if (Timestamps.Count == diffint)
                Timestamps.Add(x);
            EndVal = newLength;
            End = x;
        }
    }

    public abstract class XAxis : Axis
    {
        GraphManager _manager;
        public List<Graph> graphs;
        internal List<AxisControl> controls;

        public abstract long XTicks { get; }
        public abstract long YTicks { get; }

        public abstract double TimestampToPixel(long val);
        public abstract long PixelToTimestamp(double val);
        public abstract void PixelToScalePosition(int pixel, out long timestamp, out double scalePos);

        /// <summary>
        /// Time reference of the last dynamic-scale update; it starts at 0.
        /// </summary>
        private long prevScaleRef;

        /// <summary>
        /// Copy of the scale given at construction, used by IsManualScaled and RestoreManualScale.
        /// </summary>
        protected Scale manualScale;

        /// <summary>
        /// Creates the axis without a manager; SetManager must be called before any layout or
        /// change handling uses manager.
        /// </summary>
        public XAxis(Scale scale)
            : this(null, scale)
        {
            controls = new List<AxisControl>();
            manualScale = scale.Clone();
        }

        public XAxis(GraphManager manager, Scale scale)
            : base(scale)
        {
            _manager = manager;
            graphs = new List<Graph>(4);
            controls = new List<AxisControl>();
            manualScale = scale.Clone();
        }

        public override GraphManager manager
        {
            get { return _manager; }
        }

        public virtual void SetManager(GraphManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// LeftToRight and RightToLeft get a horizontal in-line layout, and the vertical directions
        /// get a vertical one; bReverse is set for LeftToRight and TopToBottom. Returns the size
        /// measured by the layout.
        /// </summary>
        public override int OnLayout(Graphics g, Rectangle rectOuter, Rectangle rectInner)
        {
            LayoutType lt = manager.LayoutType;
            switch (lt)
            {
                case LayoutType.LeftToRight:
                    layout = new AxisLayoutInLine(this, false, true);
                    bReverse = true;
                    break;
                case LayoutType.RightToLeft:
                    layout = new AxisLayoutInLine(this, false, true);
                    bReverse = false;
                    break;
                case LayoutType.TopToBottom:
                    layout = new AxisLayoutInLine(this, true, false);
                    bReverse = true;
                    break;
                case LayoutType.BottomToTop:
                    layout = new AxisLayoutInLine(this, true, false);
                    bReverse = false;
                    break;
            }

            layout.SetDrawingLimits(rectOuter, rectInner);

            int h = layout.OnLayout(g, ZoomedScale);

            // Suspending layout batches the control additions and moves, and ResumeLayout(false)
            // does not force an immediate layout pass.
            manager.SuspendLayout();

            int nAxesUsed = 0;
            // Controls are reused in order, so the n-th graph showing an X axis gets controls[n].
            foreach (Graph graph in graphs)
            {
                graph.UpdateTransform();
                if (graph.ShowXAxis)
                {
                    AxisControl ctrl = null;
                    if (nAxesUsed < controls.Count)
                    {
                        ctrl = controls[nAxesUsed];
                    }
                    else
                    {
                        ctrl = new AxisControl(this);
                        manager.Controls.Add(ctrl);
                        controls.Add(ctrl);
                    }

                    // Bounds is assigned only when it differs, which avoids redundant move and
                    // resize handling.
                    if (ctrl.Bounds != graph.rectXAxis)
                        ctrl.Bounds = graph.rectXAxis;

                    nAxesUsed++;
                }
            }

            // Surplus controls are removed from the end and disposed.
            while (controls.Count > nAxesUsed)
            {
                Control c = controls[controls.Count - 1];
                manager.Controls.Remove(c);
                c.Dispose();
                controls.RemoveAt(controls.Count - 1);
            }

            manager.ResumeLayout(false);

            return h;
        }

        /// <summary>
        /// Any out-of-range position, including a negative one, appends the graph; for example, pos
        /// 5 with two graphs appends.
        /// </summary>
        public void AddGraph(int pos, Graph graph)
        {
            if (pos >= 0 && pos < graphs.Count)
                graphs.Insert(pos, graph);
            else
                graphs.Add(graph);

            graph.xAxis = this;
        }

        public void RemoveGraph(Graph graph)
        {
            graph.xAxis = null;
            graphs.Remove(graph);
            if (graphs.Count == 0)
                OnRemove();
        }

        /// <summary>
        /// Returns the first graph that shows an X axis, or null if none does.
        /// </summary>
        protected Graph GetXAxisGraph()
        {
            foreach (Graph graph in graphs)
                if (graph.ShowXAxis)
                    return graph;
            return null;
        }

        /// <summary>
        /// Does nothing here.
        /// </summary>
        public virtual void AdvanceTime(long timeRef)
        {
        }

        /// <summary>
        /// Runs only when timeRef has moved more than 2500000 from the last update in either
        /// direction. Example: with prevScaleRef 0, a timeRef of 2000000 is skipped, while 3000000
        /// runs and becomes the new reference. RelayoutNeeded is OR-ed, so once any graph requests
        /// a relayout, it stays set.
        /// </summary>
        protected void UpdateDynamicScales(long timeRef)
        {
            long diff = Math.Abs(timeRef - prevScaleRef);
            if (diff > 2500000)
            {
                foreach (Graph graph in graphs)
                {
                    if (graph.Visible)
                        manager.RelayoutNeeded |= graph.UpdateDynamicScales(timeRef);
                }
                prevScaleRef = timeRef;
            }
        }

        /// <summary>
        /// The layout is measured against the new ZoomedScale before the scaling factors are
        /// updated, and each graph's transform is updated before its content.
        /// </summary>
        public override void OnChange()
        {
            Graphics g = manager.CreateGraphics();
            layout.OnLayout(g, ZoomedScale);
            g.Dispose();
            UpdateScalingFactors();

            foreach (Graph g2 in graphs)
            {
                g2.UpdateTransform();
                g2.UpdateContent(-1);
            }

            foreach (Control c in controls)
                c.Invalidate();

            manager.RefreshMarkers();

            manager.OnChanged();
        }

        /// <summary>
        /// Controls are removed while manager is still set, because the manager reference is
        /// cleared last.
        /// </summary>
        public override void OnRemove()
        {
            base.OnRemove();

            if (controls.Count > 0)
            {
                manager.SuspendLayout();
                foreach (Control c in controls)
                {
                    manager.Controls.Remove(c);
                    c.Dispose();
                }
                controls.Clear();
                manager.ResumeLayout(false);
            }

            manager.XAxis = null;
            _manager = null;
        }

        /// <summary>
        /// Truncates the zoomed scale's X and Y to longs to form the visible time range.
        /// </summary>
        public virtual qualelia.Client.Data.TimeRange Range
        {
            get
            {
                return new qualelia.Client.Data.TimeRange((long)ZoomedScale.X, (long)ZoomedScale.Y);
            }
        }

        public virtual long LastPosition
        {
            get
            {
                return (long)ZoomedScale.Y;
            }
        }

        /// <summary>
        /// Resetting the zoom level to 0 serves as auto-scaling.
        /// </summary>
        public override void AutoScale()
        {
            ZoomLevel = 0;
        }

        /// <summary>
        /// Returns null here.
        /// </summary>
        public virtual XAxis Clone()
        {
            return null;
        }

        /// <summary>
        /// A large step moves half the pixel range, for example ±200 with pixelRange 400, and a
        /// small step moves 10 pixels. Negative values move toward the left or top, and OnChange
        /// runs only if Drag reports a change.
        /// </summary>
        public virtual void Pan(bool bLeftOrTop, bool bLargeStep)
        {
            int d;
            if (bLargeStep)
                d = bLeftOrTop ? (int)(-pixelRange * 0.5) : (int)(pixelRange * 0.5);
            else
                d = bLeftOrTop ? -10 : 10;

            if (ZoomedScale.Drag(d, layout.pixelRange))
                OnChange();
        }

        public Scale ManualScale { get { return manualScale; } }

        /// <summary>
        /// Pushes a copy of the manual scale onto the scale stack, then re-lays out and redraws.
        /// </summary>
        public virtual void RestoreManualScale()
        {
            scaleStack.Add(manualScale.Clone());
            OnChange();
        }

        /// <summary>
        /// True when the zoomed range differs from the manual scale.
        /// </summary>
        public bool IsManualScaled
        {
            get
            {
                return !ZoomedScale.IsEqualRange(manualScale);
            }
        }

        /// <summary>
        /// Paints each axis control into the print graphics at that control's own bounds.
        /// </summary>
        public override void Print(System.Drawing.Graphics printGfx)
        {
            foreach (AxisControl ctrl in controls)
                ctrl.PaintAxis(printGfx, ctrl.Bounds);
        }
    }
}
