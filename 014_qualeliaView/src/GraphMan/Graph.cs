/*
 * Represents one plot strip inside a GraphManager: it links to a shared x axis, owns a list of y
 * axes, and creates the child controls that draw it (content area, legend and an optional
 * gripper). The manager lays out every graph in two passes. OnLayoutPhase1 reserves the header
 * strip and measures the y axes, and OnLayoutPhase2 places the axes, signal bars and x axis strip
 * for the current LayoutType before creating the child controls. After that, OnEndLayout
 * recomputes the transform and shows the controls. Pixel, timestamp and zoom conversions flip
 * edges and directions for each of the four layout orientations. Drag and drop reorders graphs
 * within a manager or copies them into another one, and SaveToXml/LoadFromXml persist the graph
 * type, y axes and forced height.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.View.Common;
using qualelia.Client;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    public class Graph : IDragDropObject
    {
        /// <summary>
        /// Running counter that supplies each new graph's Nr; the constructor is the only code
        /// shown that changes it, and it only increments it.
        /// </summary>
        internal static int CountGraphs = 0;
        /// <summary>
        /// Pixel width reserved per analog channel in the signal bar area; OnLayoutPhase1
        /// multiplies it by the analog channel count.
        /// </summary>
        internal static readonly int BarWidth = 4;
        /// <summary>
        /// Fixed extra pixels added once to the signal bar width, whatever the channel count.
        /// </summary>
        internal static readonly int BarEdges = 3;

        protected GraphType graphType;

        protected GraphManager _manager;

        protected bool bSelected = false;
        protected bool bShowFrame = false;
        protected bool visible = true;
        protected bool bShowXAxis = true;
        
        /// <summary>
        /// Height restored from and written to the "Height" XML element; zero unless set or loaded.
        /// </summary>
        internal int _forcedHeight;
        

        /// <summary>
        /// Whole slot given to this graph by the manager. After OnLayoutPhase1 computes rectInner
        /// from it, it is shrunk by a quarter of the font width on every side.
        /// </summary>
        public Rectangle rectAll;
        public Rectangle rectBars;
        /// <summary>
        /// Plot area. Phase 1 sets it to the slot minus the header strip and half a font height of
        /// margin. Phase 2 then cuts the y axis space and signal bars out of it.
        /// </summary>
        public Rectangle rectInner;
        public Rectangle rectXAxis;

        protected GraphContent _content = null;
        protected GraphLegend _legend = null;
        protected List<YAxis> _yAxises = new List<YAxis>();
        protected XAxis _xAxis = null;
        protected int nr;
        internal Gripper gripper = null;
        
        /// <summary>
        /// Starts from a clone of the global graph preferences, so each graph has its own settings
        /// object.
        /// </summary>
        internal PrefGraph graphConfig = Preferences.Graph.Clone();

        #region Properties

        public bool ShowXAxis
        {
            get
            {
                return bShowXAxis;
            }
            set
            {
                bShowXAxis = value;
            }
        }

        public int forcedHeight
        {
            get
            {
                return _forcedHeight;
            }
            set
            {
                _forcedHeight = value;               
            }
        }

        public GraphContent content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }

        public GraphLegend legend
        {
            get
            {
                return _legend;
            }
            set
            {
                _legend = value;
            }
        }

        public List<YAxis> yAxises
        {
            get
            {
                return _yAxises;
            }
            set
            {
                _yAxises = value;
            }
        }

        public int Nr
        {
            get { return nr; }
        }

        public GraphManager manager
        {
            get
            {
                return _manager;
            }
        }

        public GdiResources gdi
        {
            get
            {
                return manager.Gdi;
            }
        }

        public GraphType GraphType
        {
            get
            {
                return graphType;
            }
            set
            {
                graphType = value;
            }
        }

        public XAxis xAxis
        {
            get
            {
                return _xAxis;
            }
            set
            {
                _xAxis = value;
            }
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            // Layout runs only on an actual change; setting the same value again does nothing.
            set
            {
                if (visible != value)
                {
                    visible = value;
                    this.manager.DoLayout();
                }
            }
        }

        public bool Selected
        {
            get
            {
                return bSelected;
            }
            // The gripper is repainted so it can show the selection state; with no gripper, only
            // the flag changes.
            set
            {
                if (bSelected != value)
                {
                    bSelected = value;

                    if (gripper != null)
                        gripper.Invalidate();
                }
            }
        }

        public bool ShowFrame
        {
            get
            {
                return bShowFrame;
            }
            // Only the content control is repainted, because the frame is drawn there.
            set
            {
                if (bShowFrame != value)
                {
                    bShowFrame = value;

                    if (content != null)
                        content.Invalidate();
                }
            }
        }


        public PrefGraph GraphConfig
        {
            get { return graphConfig; }
            // Stores the result of value.Clone() rather than the passed object, so later changes
            // to the caller's object do not reach this graph.
            set 
            { 
                graphConfig = value.Clone();
            }
        }

        #endregion

        public Graph(GraphManager manager, XAxis xAxis, GraphType viewType)
            : this(manager, xAxis, viewType, -1)
        {
        }

        /// <summary>
        /// Registers the new graph both with the x axis and in manager.Graphs at the same position.
        /// A pos of -1 or anything outside 0..Count-1 appends to the end. Example: with 3 graphs,
        /// pos 1 inserts at index 1 and pos 3 appends.
        /// </summary>
        public Graph(GraphManager manager, XAxis xAxis, GraphType viewType, int pos)
        {
            // Post-increment: the first graph created gets Nr 0 and the counter becomes 1.
            nr = CountGraphs++;
            this._manager = manager;
            this.graphType = viewType;
            xAxis.AddGraph(pos, this);

            if (pos >= 0 && pos < this._manager.Graphs.Count)
                this._manager.Graphs.Insert(pos, this);
            else
                this._manager.Graphs.Add(this);

            // The manager's change notification fires only when this is the first graph in it.
            if (this._manager.Graphs.Count == 1)
                this._manager.OnChanged();
        }

        /// <summary>
        /// Creates the content control once and adds it to the manager's controls. Its layout is
        /// refreshed on every call, because phase 2 calls this after each change to rectInner.
        /// </summary>
        protected virtual void CreateContent()
        {
            if (content == null)
            {
                // Suspending the manager's layout while adding the control avoids an intermediate
                // WinForms layout pass; ResumeLayout(false) resumes without forcing one, since the
                // manager runs its own DoLayout.
                manager.SuspendLayout();
                content = new GraphContent(this);
                manager.Controls.Add(content);
                manager.ResumeLayout(false);
            }
            content.UpdateLayout();
        }

        /// <summary>
        /// Creates the legend only once; later calls keep the existing one.
        /// </summary>
        protected virtual void CreateLegend()
        {
            if (legend != null)
                return;

            legend = new GraphLegend(this);
        }

        /// <summary>
        /// Keeps the gripper in step with manager.Config.ShowGripper. During printing nothing is
        /// created, moved or removed.
        /// </summary>
        protected virtual void CreateGripper()
        {
            if (manager.Printing)
                return;

            if (manager.Config.ShowGripper)
            {
                if (gripper == null)
                {
                    manager.SuspendLayout();
                    gripper = new Gripper(this);
                    manager.Controls.Add(gripper);
                    manager.ResumeLayout(false);
                }

                // The gripper is a HeaderSize-thick strip over the header area that OnLayoutPhase1
                // left out of rectInner: along the left edge in horizontal layouts, along the top
                // edge otherwise.
                if (manager.IsLayoutHorizontal)
                {
                    gripper.Bounds = new Rectangle(
                        rectAll.Left, 
                        rectAll.Top, 
                        manager.HeaderSize, 
                        rectAll.Height);
                }
                else
                {
                     gripper.Bounds = new Rectangle(
                        rectAll.Left, 
                        rectAll.Top, 
                        rectAll.Width, 
                        manager.HeaderSize);
                }
                gripper.DoLayout();
                return;
            }

            // Gripper turned off in the configuration: the existing one is removed and disposed.
            if (gripper != null)
            {
                // Focus is moved to the manager before the focused gripper is removed, so keyboard
                // focus stays on a control that still exists.
                if (gripper.Focused)
                    manager.Focus();
                manager.SuspendLayout();
                manager.Controls.Remove(gripper);
                gripper.Dispose();
                gripper = null;
                manager.ResumeLayout(false);
            }
        }

        /// <summary>
        /// First layout pass. It returns the summed minimum size requested by the y axes and raises
        /// barsWidth to at least what this graph's analog channels need. barsWidth is passed by ref
        /// so the caller can carry one maximum across all graphs. Example: two axes with NrAnalog 1
        /// and 2 need 3 + 4*3 = 15, so an incoming barsWidth of 10 becomes 15 and one of 20 stays
        /// 20.
        /// </summary>
        public virtual int OnLayoutPhase1(Graphics gfx, Rectangle rectGraph, Size sizeFont, ref int barsWidth)
        {
            int minSize = 0;
            rectAll = rectGraph;

            // The header strip (where the gripper goes) is removed from the left side in
            // horizontal layouts and from the top otherwise.
            if (manager.IsLayoutHorizontal)
                rectInner = new Rectangle(
                    rectAll.Left + manager.HeaderSize, 
                    rectAll.Top, 
                    rectAll.Width - manager.HeaderSize, 
                    rectAll.Height);
            else
                 rectInner = new Rectangle(
                    rectAll.Left,
                    rectAll.Top + manager.HeaderSize,
                    rectAll.Width,
                    rectAll.Height - manager.HeaderSize);
            // Inflating by a negative amount shrinks every side. A font height of 16 pulls each
            // edge in by 8, so the width and height each lose 16.
            rectInner.Inflate( -sizeFont.Height/2, -sizeFont.Height/2);

            // Only the bar origin is set here; phase 2 gives the bars their size once the axis
            // width is known.
            rectBars = new Rectangle(rectInner.Left, rectInner.Top, 0, 0);
        
            rectAll.Inflate(-sizeFont.Width / 4, -sizeFont.Width / 4);

            int nrAnalogTotal = 0;
            int actual;
            foreach (YAxis axis in yAxises)
            {
                // Each axis lays itself out against both the shrunken slot and the plot area; its
                // return value is summed as this graph's minimum size.
                actual = axis.OnLayout(gfx, rectAll, rectInner);
                minSize += actual;
                nrAnalogTotal += axis.NrAnalog;
            }
            barsWidth = Math.Max(barsWidth, BarEdges + BarWidth * nrAnalogTotal);

            return minSize;
        }

        /// <summary>
        /// Second layout pass. axisWidth and barsWidth are the values the manager settled on after
        /// phase 1, so the axes and bars line up across graphs. The y axes are stacked outward from
        /// the plot area, the bars are cut from the plot side next to them, and the x axis strip is
        /// placed along the plot. Then the content, gripper and legend controls are created or
        /// updated to match.
        /// </summary>
        public virtual void OnLayoutPhase2(Graphics gfx, int axisWidth, Size sizeFont, int barsWidth)
        {
            int actPos;
            Rectangle rect;

            switch (manager.LayoutType)
            {
                case LayoutType.LeftToRight:
                    // The axes occupy axisWidth on the left, and the plot starts after them. Each
                    // axis is placed right to left from the plot edge. Example: rectInner.Left 20
                    // and axisWidth 60 give actPos 80, and two 30-wide axes land at X 50 and X 20.
                    actPos = rectInner.Left + axisWidth;
                    rectInner.Width -= axisWidth;
                    rectInner.X += axisWidth;

                    foreach (YAxis axis in yAxises)
                    {
                        actPos -= axis.RectAll.Width;
                        rect = axis.RectAll;
                        rect.X = actPos;
                        axis.RectAll = rect;
                    }

                    if (barsWidth > 0)
                    {
                        rectBars = new Rectangle(rectInner.Left, rectInner.Top, barsWidth, rectInner.Height);
                        rectInner.X += barsWidth;
                        rectInner.Width -= barsWidth;
                    }

                    // The x axis strip sits under the plot and is 5/4 of the font height tall; a
                    // 16 pixel font gives 20.
                    if (bShowXAxis)
                        rectXAxis = new Rectangle(
                            rectInner.Left, 
                            rectInner.Bottom, 
                            rectInner.Width,
                            (sizeFont.Height * 5) / 4);
                    break;

                case LayoutType.RightToLeft:
                    // The axes sit to the right of the plot. Each is placed at the running
                    // position, which then advances by its width, so the first axis is next to the
                    // plot.
                    rectInner.Width -= axisWidth;
                    actPos = rectInner.Right;

                    foreach (YAxis axis in yAxises)
                    {
                        rect = axis.RectAll;
                        rect.X = actPos;
                        axis.RectAll = rect;

                        actPos += axis.RectAll.Width;
                    }

                    if (barsWidth > 0)
                    {
                        // Here the bars take the rightmost barsWidth pixels of the remaining plot
                        // area, next to the axes.
                        rectBars = new Rectangle(rectInner.Right - barsWidth, rectInner.Top, barsWidth, rectInner.Height);
                        rectInner.Width -= barsWidth;
                    }

                    if (bShowXAxis)
                        rectXAxis = new Rectangle(
                            rectInner.Left, 
                            rectInner.Bottom, 
                            rectInner.Width,
                            (sizeFont.Height * 5) / 4);
                    break;

                // Vertical variant of LeftToRight: the axes stack upward from the plot's top edge,
                // and the bars are a horizontal strip under them.
                case LayoutType.TopToBottom:
                    actPos = rectInner.Top + axisWidth;
                    rectInner.Y += axisWidth;
                    rectInner.Height -= axisWidth;

                    foreach (YAxis axis in yAxises)
                    {
                        actPos -= axis.RectAll.Height;
                        rect = axis.RectAll;
                        rect.Y = actPos;
                        axis.RectAll = rect;
                    }

                    if (barsWidth > 0)
                    {
                        rectBars = new Rectangle(rectInner.Left, rectInner.Top, rectInner.Width, barsWidth);
                        rectInner.Y += barsWidth;
                        rectInner.Height -= barsWidth;
                    }

                    // In vertical layouts the x axis runs along the plot's height and sits in a
                    // 5/4 font height wide column to the left of the plot.
                    if (bShowXAxis)
                        rectXAxis = new Rectangle(
                            rectInner.Left - (sizeFont.Height * 5) / 4,
                            rectInner.Top, 
                            (sizeFont.Height * 5) / 4,
                            rectInner.Height);
                    break;

                // Vertical variant of RightToLeft: the axes stack downward from the plot's bottom
                // edge, with the bars just above them.
                case LayoutType.BottomToTop:
                    rectInner.Height -= axisWidth;
                    actPos = rectInner.Bottom;

                    foreach (YAxis axis in yAxises)
                    {
                        rect = axis.RectAll;
                        rect.Y = actPos;
                        axis.RectAll = rect;

                        actPos += axis.RectAll.Height;
                    }

                    if (barsWidth > 0)
                    {
                        rectBars = new Rectangle(rectInner.Left, rectInner.Bottom - barsWidth, rectInner.Width, barsWidth);
                        rectInner.Height -= barsWidth;
                    }

                    if (bShowXAxis)
                        rectXAxis = new Rectangle(
                            rectInner.Left - (sizeFont.Height * 5) / 4, 
                            rectInner.Top,
                            (sizeFont.Height * 5) / 4, 
                            rectInner.Height);
                    break;
            }

            // The controls are created only after rectInner is final, because CreateContent and
            // CreateGripper size themselves from these rectangles.
            CreateContent();
            CreateGripper();
            LayoutLegend();
        }

        /// <summary>
        /// Sizes the legend to fit every y axis's entries. Each axis grows rectLines through the
        /// ref parameter, starting at an InnerOffset margin. Twice the offset is then added so the
        /// margin shows on both sides before the size is passed to PositionLegend.
        /// </summary>
        public void LayoutLegend()
        {
            if (legend == null)
                CreateLegend();
            // Any exception raised while measuring or positioning is swallowed, so the rest of the
            // layout continues.
            try
            {
                Graphics gfx = content.CreateGraphics();
                int height = (int)gfx.MeasureString("0", gdi.fontLegend).Height;

                Rectangle rectLines = new Rectangle(GraphLegend.InnerOffset, GraphLegend.InnerOffset, 0, 0);
                foreach (YAxis axis in yAxises)
                    axis.LayoutLegend(gfx, ref rectLines);
                
                gfx.Dispose();
                
                rectLines.Width += 2 * GraphLegend.InnerOffset;
                rectLines.Height += 2 * GraphLegend.InnerOffset;

                legend.PositionLegend(rectLines.Size);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Recomputes the content's invalid pixel transform before the axes finish their layout.
        /// The gripper and content stay hidden until this point.
        /// </summary>
        public virtual void OnEndLayout()
        {
            UpdateTransform();
            this.xAxis.OnEndLayout();
            foreach (YAxis axis in yAxises)
                axis.OnEndLayout();
            if (gripper != null)
                gripper.Visible = true;

            if (content != null)
                content.Visible = true;
        }

        /// <summary>
        /// Detaches the graph from its x axis and manager. The y axes (and, if bDisposeChannels is
        /// set, their channels) are removed, and the legend, content and gripper are disposed. The
        /// data provider's reference removal is bracketed by Begin/EndRemoveReferences around all
        /// of this. _manager is cleared last, so members that go through manager, such as gdi or
        /// Visible, cannot be used afterward.
        /// </summary>
        public virtual void OnRemove(bool bDisposeChannels)
        {
            manager.DataProvider.BeginRemoveReferences();
            this.xAxis.RemoveGraph(this);
            if (this.yAxises.Count > 0)
            {
                foreach (YAxis axis in yAxises)
                    axis.OnRemove(bDisposeChannels);
                // The list is cleared after each axis has had OnRemove called on it.
                yAxises.Clear();
            }
            if (legend != null)
            {
                legend.Dispose();
                legend = null;
            }

            manager.SuspendLayout();
            if (content != null)
            {
                manager.Controls.Remove(content);
                content.Dispose();
                content = null;
            }

            if (gripper != null)
            {
                manager.Controls.Remove(gripper);
                gripper.Dispose();
                gripper = null;
            }
            manager.ResumeLayout(false);
            manager.DataProvider.EndRemoveReferences();
            this._manager = null;
        }

        /// <summary>
        /// Area beside this graph's x axis strip, reaching to the next graph in manager.Graphs or
        /// to the manager's edge. Example for LeftToRight: with rectInner.Bottom 200 and the next
        /// graph's rectAll.Top 260, the result is x 0, y 200, width rectInner.Left, height 60. For
        /// the last graph, manager.Bottom is used instead.
        /// </summary>
        public Rectangle GraphSizeRect
        {
            get
            {
                int barSpace = 0;
                Rectangle result;
                switch (manager.LayoutType)
                {
                    case LayoutType.LeftToRight:
                        Graph graphBelow = null;
                        int posBelow = manager.Graphs.IndexOf(this) + 1;
                        if (posBelow < manager.Graphs.Count)
                            graphBelow = manager.Graphs[posBelow];
                        int height;
                        if (graphBelow != null)
                            height = graphBelow.rectAll.Top - rectInner.Bottom;
                        else
                            height = manager.Bottom - rectInner.Bottom;
                        result = new Rectangle(0, rectInner.Bottom, rectInner.Left, height);
                        break;

                    case LayoutType.RightToLeft:
                        Graph graphAbove = null;
                        // As in the LeftToRight case, the graph at the next index is used as the
                        // neighbour.
                        int posAbove = manager.Graphs.IndexOf(this) + 1;
                        if (posAbove < manager.Graphs.Count)
                            graphAbove = manager.Graphs[posAbove];
                        int height2;
                        if (graphAbove != null)
                            height2 = graphAbove.rectAll.Top - rectInner.Bottom;
                        else
                            height2 = manager.Bottom - rectInner.Bottom;
                        result = new Rectangle(
                            rectInner.Right, 
                            rectInner.Bottom, 
                            manager.Right - rectInner.Right - barSpace,
                            height2);
                        break;

                    // Vertical layouts measure a width to the next graph's left edge or to
                    // manager.Right, and take the band above (TopToBottom) or below (BottomToTop)
                    // the plot.
                    case LayoutType.TopToBottom:
                        Graph graphRight1 = null;
                        int posRight1 = manager.Graphs.IndexOf(this) + 1;
                        if (posRight1 < manager.Graphs.Count)
                            graphRight1 = manager.Graphs[posRight1];
                        int width;
                        if (graphRight1 != null)
                            width = graphRight1.rectAll.Left - rectInner.Right;
                        else
                            width = manager.Right - rectInner.Right;
                        result = new Rectangle(rectInner.Right, 0, width, rectInner.Top);
                        break;

                    case LayoutType.BottomToTop:
                        Graph graphRight2 = null;
                        int posRight2 = manager.Graphs.IndexOf(this) + 1;
                        if (posRight2 < manager.Graphs.Count)
                            graphRight2 = manager.Graphs[posRight2];
                        int width2;
                        if (graphRight2 != null)
                            width2 = graphRight2.rectAll.Left - rectInner.Right;
                        else
                            width2 = manager.Right - rectInner.Right;
                        result = new Rectangle(
                            rectInner.Right,
                            rectInner.Bottom, 
                            width2,
                            manager.Bottom - rectInner.Bottom - barSpace);
                        break;

                    default:
                        result = new Rectangle(0, 0, 0, 0);
                        break;
                }
                return result;
            }
        }

        public void AdvanceTime(long timeRef)
        {
            xAxis.AdvanceTime(timeRef);
        }

        /// <summary>
        /// Skipped entirely while the graph's slot is scrolled out of view. A positive delta lets
        /// the content shift its image by that many pixels, a negative delta repaints everything,
        /// and zero does nothing.
        /// </summary>
        public void UpdateContent(int deltaPixels)
        {
            if (!manager.IsRectangleVisible(rectAll))
                return;
            if (content != null && deltaPixels != 0)
            {
                if (deltaPixels > 0)
                    content.UpdateContent(deltaPixels);
                else
                    content.Invalidate();
            }
        }

        /// <summary>
        /// Converts a pixel span along the x axis into a content-relative rectangle through
        /// GetInvalidRect; an empty span does nothing.
        /// </summary>
        public void UpdateRange(int pixelBegin, int pixelEnd)
        {
            if (content != null && pixelBegin != pixelEnd)
            {
                Rectangle rectInvalid = GetInvalidRect(pixelBegin, pixelEnd);
                content.UpdateRange(rectInvalid);
            }
        }

        /// <summary>
        /// Uses |= rather than || so that every axis's dynamic scale is updated even after one has
        /// already reported a change. The result is true if any axis changed.
        /// </summary>
        public virtual bool UpdateDynamicScales(long timeRef)
        {
            bool dynScaleChanged = false;
            foreach (YAxis axis in yAxises)
                dynScaleChanged |= axis.UpdateDynamicScale(timeRef);
            return dynScaleChanged;
        }

        public virtual void UpdateSignalBars()
        {
            if (content != null)
                content.UpdateSignalBars();
        }

        /// <summary>
        /// Only has an effect once content exists.
        /// </summary>
        public void UpdateTransform()
        {
            if (content != null)
            {
                content.CalculateInvalidPixels();
            }
        }

        /// <summary>
        /// Maps a content-relative rectangle to the time span it covers, widened by one pixel on
        /// each side. In LeftToRight and TopToBottom layouts the right or bottom edge gives the
        /// first timestamp; in the other two the left or top edge does. An unknown layout returns
        /// the whole x axis range.
        /// </summary>
        public TimeRange GetInvalidXRange(Rectangle rect)
        {
            switch (_manager.LayoutType)
            {
                case LayoutType.RightToLeft:
                    return new TimeRange(
                        xAxis.PixelToTimestamp(rect.Left - 1),
                        xAxis.PixelToTimestamp(rect.Right + 1));

                case LayoutType.LeftToRight:
                    return new TimeRange(
                        xAxis.PixelToTimestamp(rect.Right + 1),
                        xAxis.PixelToTimestamp(rect.Left - 1));

                case LayoutType.TopToBottom:
                    return new TimeRange(
                        xAxis.PixelToTimestamp(rect.Bottom + 1),
                        xAxis.PixelToTimestamp(rect.Top - 1));

                case LayoutType.BottomToTop:
                    return new TimeRange(
                        xAxis.PixelToTimestamp(rect.Top - 1),
                        xAxis.PixelToTimestamp(rect.Bottom + 1));

                default:
                    return xAxis.Range;
            }
        }

        /// <summary>
        /// Segmented variant: the same edge choice per layout, with the conversion limited to one
        /// segment. true is passed for the first timestamp and false for the second.
        /// </summary>
        public TimeRange GetInvalidXRange(Rectangle rect, ScaleSegment segment)
        {
            ISegmentedAxis iAxis = xAxis as ISegmentedAxis;

            switch (_manager.LayoutType)
            {
                case LayoutType.RightToLeft:
                    return new TimeRange(
                        iAxis.PixelToTimestamp(rect.Left - 1, segment, true),
                        iAxis.PixelToTimestamp(rect.Right + 1, segment, false));

                case LayoutType.LeftToRight:
                    return new TimeRange(
                        iAxis.PixelToTimestamp(rect.Right + 1, segment, true),
                        iAxis.PixelToTimestamp(rect.Left - 1, segment, false));

                case LayoutType.TopToBottom:
                    return new TimeRange(
                        iAxis.PixelToTimestamp(rect.Bottom + 1, segment, true),
                        iAxis.PixelToTimestamp(rect.Top - 1, segment, false));

                case LayoutType.BottomToTop:
                    return new TimeRange(
                        iAxis.PixelToTimestamp(rect.Top - 1, segment, true),
                        iAxis.PixelToTimestamp(rect.Bottom + 1, segment, false));

                default:
                    return xAxis.Range;
            }
        }

        /// <summary>
        /// Same edge mapping as GetInvalidXRange, but returning positions from a PlrLengthAxis as
        /// lengths. An unknown layout yields 0 for both.
        /// </summary>
        public void GetInvalidLengthRange(Rectangle rect, ScaleSegment segment, out double lengthBegin, out double lengthEnd)
        {
            PlrLengthAxis iAxis = xAxis as PlrLengthAxis;

            switch (_manager.LayoutType)
            {
                case LayoutType.RightToLeft:
                    lengthBegin = iAxis.GetLengthAtPixel(rect.Left - 1, segment);
                    lengthEnd = iAxis.GetLengthAtPixel(rect.Right + 1, segment);
                    break;

                case LayoutType.LeftToRight:
                    lengthBegin = iAxis.GetLengthAtPixel(rect.Right + 1, segment);
                    lengthEnd = iAxis.GetLengthAtPixel(rect.Left - 1, segment);
                    break;

                case LayoutType.TopToBottom:
                    lengthBegin = iAxis.GetLengthAtPixel(rect.Bottom + 1, segment);
                    lengthEnd = iAxis.GetLengthAtPixel(rect.Top - 1, segment);
                    break;

                case LayoutType.BottomToTop:
                    lengthBegin = iAxis.GetLengthAtPixel(rect.Top - 1, segment);
                    lengthEnd = iAxis.GetLengthAtPixel(rect.Bottom + 1, segment);
                    break;

                default:
                    lengthBegin = 0;
                    lengthEnd = 0;
                    break;
            }
        }

        /// <summary>
        /// Builds the content-relative rectangle for a pixel span along the x axis, spanning the
        /// full plot depth across it. In LeftToRight and TopToBottom, pixelEnd is the smaller
        /// coordinate and the span is padded by one pixel before and one after. Example: begin 100,
        /// end 90 gives x 89 and width 13, covering 89 through 101. In the other two layouts the
        /// span is used as is: begin 90, end 100 gives x 90 and width 10.
        /// </summary>
        public Rectangle GetInvalidRect(int pixelBegin, int pixelEnd)
        {
            if (pixelBegin == pixelEnd)
                return Rectangle.Empty;
            Rectangle rect;
            switch (_manager.LayoutType)
            {
                case LayoutType.RightToLeft:
                    rect = new Rectangle(
                        pixelBegin, 0, pixelEnd - pixelBegin, rectInner.Height);
                    break;
                case LayoutType.LeftToRight:
                    rect = new Rectangle(
                        pixelEnd - 1, 0, pixelBegin - pixelEnd + 3, rectInner.Height);
                    break;
                case LayoutType.TopToBottom:
                    rect = new Rectangle(
                        0, pixelEnd - 1, rectInner.Width, pixelBegin - pixelEnd + 3);
                    break;
                case LayoutType.BottomToTop:
                    rect = new Rectangle(
                        0, pixelBegin, rectInner.Width, pixelEnd - pixelBegin);
                    break;
                default:
                    rect = new Rectangle(0, 0, 0, 0);
                    break;
            }
            return rect;
        }

        /// <summary>
        /// A pixel of -2 asks for the x axis's last position, and any other negative pixel returns
        /// -1. Non-negative pixels are manager coordinates and are made relative to the content
        /// control before conversion.
        /// </summary>
        public long GetTimestampAt(int pixel)
        {
            if (pixel == -2)
                return this.xAxis.LastPosition;
            if (pixel < 0)
                return -1;
            if (content != null)
            {
                if (manager.IsLayoutHorizontal)
                    pixel -= content.Left;
                else
                    pixel -= content.Top;
            }
            return xAxis.PixelToTimestamp(pixel);
        }

        /// <summary>
        /// Converts a timestamp to a manager coordinate by adding the content offset. The result is
        /// rounded up in RightToLeft and BottomToTop and down in the other two. Without content,
        /// the axis value is truncated with no offset.
        /// </summary>
        public int GetPixelAt(long timestamp)
        {
            double dRes = xAxis.TimestampToPixel(timestamp);
            if (content != null)
            {
                switch (manager.LayoutType)
                {
                    case LayoutType.RightToLeft:
                        return (int)Math.Ceiling(dRes + content.Left);
                    case LayoutType.LeftToRight:
                        return (int)Math.Floor(dRes + content.Left);
                    case LayoutType.TopToBottom:
                        return (int)Math.Floor(dRes + content.Top);
                    case LayoutType.BottomToTop:
                        return (int)Math.Ceiling(dRes + content.Top);
                }
            }
            return (int)dRes;
        }

        /// <summary>
        /// Negative pixels go to the axis unchanged, with no content offset subtracted. Others are
        /// first made relative to content, as in GetTimestampAt.
        /// </summary>
        public void PixelToScalePosition(int pixel, out long timestamp, out double scalePos)
        {
            if (pixel < 0)
            {
                xAxis.PixelToScalePosition(pixel, out timestamp, out scalePos);
                return;
            }

            if (content != null)
            {
                if (manager.IsLayoutHorizontal)
                    pixel -= content.Left;
                else
                    pixel -= content.Top;
            }

            xAxis.PixelToScalePosition(pixel, out timestamp, out scalePos);
        }

        /// <summary>
        /// Also sets the axis's back reference to this graph, which the drop handlers use through
        /// yAxis.graph.
        /// </summary>
        public void AddYAxis(YAxis yAxis)
        {
            yAxises.Add(yAxis);
            yAxis.graph = this;
        }

        public void RemoveYAxis(YAxis yAxis, bool bDisposeChannels)
        {
            RemoveYAxis(yAxis, bDisposeChannels, true);
        }

        /// <summary>
        /// When the last axis is removed and delOnZeroCount is true, the whole graph is removed
        /// from its manager, passing bDisposeChannels through. The two-argument overload always
        /// passes true.
        /// </summary>
        public void RemoveYAxis(YAxis yAxis, bool bDisposeChannels, bool delOnZeroCount)
        {
            yAxises.Remove(yAxis);
            yAxis.OnRemove(bDisposeChannels);
            if (yAxises.Count == 0)
            {
                if (delOnZeroCount)
                    manager.RemoveGraph(this, bDisposeChannels);
            }
        }

        /// <summary>
        /// Handles a graph dropped onto a manager, a graph, a y axis or a channel reference. The
        /// last three all resolve to a target graph for OnDropGraph. Any other target type is
        /// ignored.
        /// </summary>
        public void OnDrop(object dropOver, int position, Point dropPoint)
        {
            if (dropOver is GraphManager)
            {
                // Insert at the beginning or the end of the manager
                GraphManager managerDest = (GraphManager)dropOver;
                if ((this is Graph2D) && managerDest.PlrMode == false)
                    return; // 2D graph not allowed in this manager

                // The drop point arrives in screen coordinates and is converted to the manager's
                // client coordinates before hit-testing.
                Point pt = managerDest.PointToClient(dropPoint);
                Graph graphExist = managerDest.GraphFromPoint(pt.X, pt.Y);
                if (graphExist != null)
                {
                    // Drop into another graph
                    OnDropGraph(graphExist);
                    return;
                }
                if (manager == managerDest)
                {
                    // Move with this manager
                    bool atLast;
                    // Dropping in the first half of the manager (upper half in horizontal layouts,
                    // left half otherwise) moves the graph to index 0; the second half moves it to
                    // the end. Example: Height 400 and pt.Y 150 give index 0.
                    if (manager.IsLayoutHorizontal)
                        atLast = (pt.Y < managerDest.Height / 2);
                    else
                        atLast = (pt.X < managerDest.Width / 2);
                    manager.Graphs.Remove(this);
                    // Removal happens first, so if this was the only graph, the list is empty and
                    // the graph is appended.
                    if (atLast && manager.Graphs.Count > 0)
                        manager.Graphs.Insert(0, this);
                    else
                        manager.Graphs.Add(this);
                }
                else
                {
                    // Move to another manager
                    this.CreateCopy(managerDest, -1);
                    manager.RemoveGraph(this, false);
                    managerDest.DoLayout();
                }
            }
            else if (dropOver is Graph)
            {
                // Insert as a new graph below this graph
                Graph graphDest = (Graph)dropOver;
                OnDropGraph(graphDest);
            }
            else if (dropOver is YAxis)
            {
                // Insert as a new graph below this graph
                YAxis yAxisDest = (YAxis)dropOver;
                OnDropGraph(yAxisDest.graph);
            }
            else if (dropOver is ChannelRef)
            {
                // Insert as a new graph below this graph
                ChannelRef chr = (ChannelRef)dropOver;
                OnDropGraph(chr.yAxis.graph);
            }
        }

        /// <summary>
        /// Moves this graph to the target graph's index. Clearing the target's frame highlight
        /// happens first, so it is cleared even when the target is this graph.
        /// </summary>
        protected void OnDropGraph(Graph dropGraph)
        {
            if (dropGraph == null)
                return;

            dropGraph.ShowFrame = false;
            int pos;
            
            if (dropGraph == this)
                return;
            
            if (manager == dropGraph.manager)
            {
                // Move with this manager
                pos = manager.Graphs.IndexOf(dropGraph);
                manager.Graphs.Remove(this);
                if (pos == manager.Graphs.Count)
                    manager.Graphs.Add(this);
                else
                    manager.Graphs.Insert(pos, this);
            }
            else
            {
                // Move to another manager
                GraphManager managerDest = dropGraph.manager;
                // The same rule as in OnDrop: Graph2D instances move only into managers in
                // PlrMode.
                if ((this is Graph2D) && managerDest.PlrMode == false)
                    return; // 2D graph not allowed in this manager

                pos = managerDest.Graphs.IndexOf(dropGraph);
                this.CreateCopy(managerDest, pos);
                manager.RemoveGraph(this, false);
                managerDest.DoLayout();
            }
        }

        /// <summary>
        /// Builds a new graph of the same type in newManager at newPosition, with a cloned
        /// configuration. For each y axis it creates a new one from the unzoomed range and adds
        /// every channel reference at the end (-1). Zoom state is not carried over.
        /// </summary>
        protected virtual Graph CreateCopy(GraphManager newManager, int newPosition)
        {
            Graph graphNew = newManager.CreateGraph(this.GraphType, newPosition);
            graphNew.GraphConfig = this.GraphConfig;
            foreach (YAxis yAxis in yAxises)
            {
                YAxis newAxis = new YAxis(graphNew, yAxis.Unzoomed);
                foreach (ChannelRef chr in yAxis.channelRefs)
                    newAxis.AddChannel(chr, -1);
            }
            return graphNew;
        }

        /// <summary>
        /// Assigns channel colour indexes in turn across all axes, wrapping at the number of
        /// channel pens. Example: with 5 pens, seven channels get 0,1,2,3,4,0,1. The legend is
        /// repainted afterward.
        /// </summary>
        public void AutoColorChannels()
        {
            int colorIndex = 0;
            foreach (YAxis yAxis in yAxises)
            {
                foreach (ChannelRef chr in yAxis.channelRefs)
                {
                    chr.ColorIndex = colorIndex % gdi.penChannel.Length;
                    ++colorIndex;
                }
            }
            legend.Invalidate(false);
        }

        /// <summary>
        /// Zooms every axis to the area of a content-relative rectangle, given as fractions of the
        /// plot size. A zero width or height is widened to 5 pixels so that a single click still
        /// gives a usable range.
        /// </summary>
        public void ZoomIn(Rectangle rect)
        {
            if (rect.Width == 0)
                rect.Width = 5;
            if (rect.Height == 0)
                rect.Height = 5;
            double x1, x2, y1, y2;

            switch (manager.LayoutType)
            {
                default:
                    return; // layouttype unknown

                // In LeftToRight the x fractions are measured from the right edge. Example: width
                // 200, rect.Left 50 and Right 100 give x1 = 1 - 0.5 = 0.5 and x2 = 1 - 0.25 =
                // 0.75. The y fractions are measured from the bottom in both horizontal layouts.
                case LayoutType.LeftToRight:
                    x1 = 1 - (double)rect.Right / rectInner.Width;
                    x2 = 1 - (double)rect.Left / rectInner.Width;
                    y1 = 1 - (double)rect.Bottom / rectInner.Height;
                    y2 = 1 - (double)rect.Top / rectInner.Height;
                    break;

                case LayoutType.RightToLeft:
                    x1 = (double)rect.Left / rectInner.Width;
                    x2 = (double)rect.Right / rectInner.Width;
                    y1 = 1 - (double)rect.Bottom / rectInner.Height;
                    y2 = 1 - (double)rect.Top / rectInner.Height;
                    break;

                // Vertical layouts swap roles: rectangle height gives the x fractions and width
                // gives the y fractions.
                case LayoutType.TopToBottom:
                    x1 = 1 - (double)rect.Bottom / rectInner.Height;
                    x2 = 1 - (double)rect.Top / rectInner.Height;
                    y1 = (double)rect.Left / rectInner.Width;
                    y2 = (double)rect.Right / rectInner.Width;
                    break;

                case LayoutType.BottomToTop:
                    x1 = (double)rect.Top / rectInner.Height;
                    x2 = (double)rect.Bottom / rectInner.Height;
                    y1 = (double)rect.Left / rectInner.Width;
                    y2 = (double)rect.Right / rectInner.Width;
                    break;
            }
            xAxis.ZoomIn(x1, x2);
            foreach (YAxis axis in yAxises)
                axis.ZoomIn(y1, y2);

            // Zooming always leaves realtime mode, so the zoomed view is not scrolled away.
            manager.Realtime = false;
        }

        /// <summary>
        /// Only the y axes are zoomed out; the x axis keeps its zoom.
        /// </summary>
        public void ZoomOut()
        {
            ZoomOut(false);
        }

        public virtual void ZoomOut(bool bIncludeXAxis)
        {
            if (bIncludeXAxis)
                xAxis.ZoomOut();
            foreach (YAxis axis in yAxises)
                axis.ZoomOut();
        }

        public virtual void ZoomOutAll()
        {
            xAxis.ZoomOutAll();
            foreach (YAxis axis in yAxises)
                axis.ZoomOutAll();
        }

        /// <summary>
        /// Segmented x axes provide one time range per segment; otherwise the whole x range is the
        /// only entry. Every y axis scales itself to fit its data within these ranges.
        /// </summary>
        public virtual void AutoScale()
        {
            List<TimeRange> ranges;
            ISegmentedAxis iAxis = xAxis as ISegmentedAxis;
            if (iAxis != null)
                ranges = iAxis.GetRanges();
            else
                ranges = new List<TimeRange>() { xAxis.Range };

            foreach (YAxis axis in yAxises)
                axis.AutoScale(ranges);
        }

        public void RestoreManualScale()
        {
            foreach (YAxis axis in yAxises)
                axis.RestoreManualScale();
        }

        /// <summary>
        /// True when any axis is not auto-scaled and its manual scale differs from its current
        /// zoomed range.
        /// </summary>
        public virtual bool IsManualScaled
        {
            get
            {
                foreach (YAxis axis in yAxises)
                    if (axis.AutoScaled == false && axis.ManualScale.IsEqualRange(axis.Zoomed) == false)
                        return true;
                return false;
            }
        }

        public virtual bool IsZoomed
        {
            get
            {
                if (xAxis.IsZoomed)
                    return true;
                foreach (YAxis axis in yAxises)
                    if (axis.IsZoomed)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// The graph type is written as its integer value. Subclasses add their own content through
        /// InternalSaveToXml inside the same Graph element.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Graph");
            xmlOut.WriteAttributeString("Type", ((int)graphType).ToString());
            InternalSaveToXml(xmlOut);
        
            xmlOut.WriteEndElement();
        }

        protected virtual void InternalSaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("YAxises");
            xmlOut.WriteAttributeString("Count", yAxises.Count.ToString());

            foreach (YAxis axis in yAxises)
                axis.SaveToXml(xmlOut);

            xmlOut.WriteEndElement();

            // Written after the YAxises element closes, as a sibling inside the Graph element.
            XmlHelper.AddElement(xmlOut, "Height", forcedHeight);
        }

        /// <summary>
        /// Versions below 4 store the type as an enum name and later ones as an integer. A T2D
        /// graph is not created in a manager that is not in PlrMode, and null is returned, so
        /// callers must handle a missing graph.
        /// </summary>
        public static Graph LoadFromXml(GraphManager manager, XmlNode graphNode, int version)
        {
            Graph result = null;
            string graphName = graphNode.Attributes["Type"].Value;
            GraphType gType;
            if (version < 4)
                gType = (GraphType)Enum.Parse(typeof(GraphType), graphName);
            else
                gType = (GraphType)Int32.Parse(graphName);
            if(gType == GraphType.T2D && !manager.PlrMode)
                return null; //create no plr graph

            // The graph is created and appended through the manager before its axes are loaded, so
            // the axes have a graph and manager to attach to.
            result = manager.CreateGraph(gType, -1);
            result.InternalLoadFromXml(graphNode, version);
            return result;
        }

        protected virtual void InternalLoadFromXml(XmlNode graphNode, int version)
        {
            XmlNode yAxisNodes = graphNode["YAxises"];
            foreach (XmlNode yAxisNode in yAxisNodes.ChildNodes)
                Axis.LoadFromXml(yAxisNode, manager, this, version);

            // The current forcedHeight is passed as the fallback value when the element is absent.
            forcedHeight = XmlHelper.LoadElementInt(graphNode, "Height", forcedHeight);        
        }

        public virtual void GetAllChannels(List<string> channels)
        {
            foreach (YAxis axis in yAxises)
                axis.GetAllChannels(channels);
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, so several graphs can be collected
        /// into one list.
        /// </summary>
        public virtual void GetAllChannelRefs(List<ChannelRef> channels)
        {
            foreach (YAxis axis in yAxises)
                channels.AddRange(axis.channelRefs);
        }

        /// <summary>
        /// Draws in order: content, y axes, the colour axis of a Graph2D if it has one, and then
        /// the legend, so later parts are drawn over earlier ones.
        /// </summary>
        public virtual void Print(Graphics printGfx)
        {
            content.Print(printGfx);
            foreach (YAxis axis in yAxises)
                axis.Print(printGfx);
            Graph2D g2D = this as Graph2D;
            if (g2D != null && g2D.ColorAxis != null)
                g2D.ColorAxis.Print(printGfx);
            legend.Print(printGfx);
        }
    }
}
