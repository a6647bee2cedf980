/*
 * Hosts a trend recorder: one Windows Forms control that stacks graphs sharing a single XAxis,
 * lays them out for four orientations, and wires a toolbar, context menus, grid markers, a marker
 * grid and printing around them. Data arrives through AdvanceTime, which scrolls the XAxis and
 * refreshes legends and the marker grid only while the effective realtime flag is set. Many
 * operations bracket their work in SuspendRealTime/ResumeRealTime, a nested counter that holds
 * scrolling off until the last Resume restores the user's chosen mode. Layout runs DoLayout →
 * CalculateRequiredHeight → InternalLayout (two graph phases, XAxis, toolbar, markers), and
 * configuration round-trips through versioned XML.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using qualelia.View.Common;
using qualelia.View.Utility;
using DevExpress.XtraEditors;
using System.Globalization;
using qualelia.Utility;
using qualelia.Logging;
using DevExpress.Utils;
using qualelia.Client.View;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Remarks: Instances these class must be disposed when no longer used!
    /// </summary>
    public class GraphManager : CustomPrintControl, IView2
    {
        /// <summary>
        /// Returned by ViewType, so it is the string under which this view type is known to its
        /// host.
        /// </summary>
        public const string PluginViewType = "TrendGraph";
        #region Constants

        /// <summary>
        /// Hidden graphs still take some space: the first hidden graph in a run right after a
        /// visible one adds this many pixels to the required height.
        /// </summary>
        const int HEIGHT_1eHIDDEN = 1;
        /// <summary>
        /// Each further hidden graph in the same run, after the first, adds this many pixels
        /// instead of HEIGHT_1eHIDDEN.
        /// </summary>
        const int HEIGHT_neHIDDEN = 7;
        const int TOOLBAR_HEIGHT = 34;
        const int TOOLBAR_SPACE = 0;

        #endregion

        #region Public fields

        /// <summary>
        /// Brushes, fonts and sizes used for painting; rebuilt from the configuration whenever it
        /// changes, and swapped for printer-specific resources while printing.
        /// </summary>
        public GdiResources Gdi;			// Gdi resources
        /// <summary>
        /// The single x axis shared by every graph; stays null until the first graph is created or
        /// a saved layout is loaded, so code reading it must allow for null.
        /// </summary>
        public XAxis XAxis;					// XAxis information
        public List<Graph> Graphs;			// List of graphs
        /// <summary>
        /// Invariant formatting shared by the recorder code so numbers are written and parsed
        /// independent of the user's culture.
        /// </summary>
        public static NumberFormatInfo NI = NumberFormatInfo.InvariantInfo;

        #endregion

        #region Construction / Disposal

        /// <summary>
        /// Selects the other axis family in CreateDefaultXAxis, the other preference set in the
        /// constructor, and disables the animation/input-channel filter in AddChannel.
        /// </summary>
        internal bool PlrMode;

        /// <summary>
        /// The instance works on its own Clone() of the global preferences, so later edits through
        /// Config affect this recorder only. GDI resources need a Graphics to measure fonts, hence
        /// the temporary CreateGraphics. The toolbar and tooltip are built before the split
        /// container because layout reads toolBar. MainControl returns splitContainer, so the host
        /// embeds that container and this control lives inside scrollPanel.
        /// </summary>
        public GraphManager(bool bPlrMode, IViewHost viewHost)
        {
            PlrMode = bPlrMode;
            this.viewHost = viewHost;
            dataProvider = new GraphManDataProvider(viewHost);
            Graphs = new List<Graph>();
            this.XAxis = null;

            graphManConfig = bPlrMode ? Preferences.PlrGraphMan.Clone() : Preferences.GraphMan.Clone();
            printConfig = Preferences.Print.Clone();

            Gdi = new GdiResources();
            Graphics gfx = this.CreateGraphics();
            Gdi.CreateResources(graphManConfig, gfx, true);
            gfx.Dispose();

            this.AllowDrop = true;
            // Painting is fully custom: every paint goes through WM_PAINT, the control repaints on
            // resize and can take focus for the keyboard shortcuts in ProcessCmdKey.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, false);

            InitializeToolbar();
            CreateTooltip();

            overlayManager = new OverlayWindowManager(this);

            scrollPanel = new ManualScrollPanel(this);
            markerGrid = new MarkerGrid(this);
            markerGrid.Size = new Size(640, 120);
            splitContainer = new CustomSplitContainer(scrollPanel, markerGrid);
            splitContainer.ShowBottom = graphManConfig.MarkerGridVisibility == MarkerGridVisibility.Always;
            splitContainer.BeginDrag += new EventHandler(splitContainer_BeginDrag);
            splitContainer.EndDrag += new EventHandler(splitContainer_EndDrag);
            scrollPanel.SubscribeEvents();

            // Only the PLR mode lays out immediately; in the other mode layout is triggered later,
            // for example by adding a channel or loading XML.
            if(bPlrMode)
                DoLayout();
        }

        /// <summary>
        /// Tears down graphs, markers, toolbar, overlay windows, tooltip and the idle timer.
        /// Removing graphs is bracketed by BeginRemoveReferences/EndRemoveReferences on the data
        /// provider, and each graph is removed with OnRemove(true). bDisposed is set whether or not
        /// disposing is true, so the guards in InternalLayout, Hidden and idleTimer_Tick stop work
        /// from that point on.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && !bDisposed)
            {
                qualeliaLogger.Log(Level.Debug, "Disposing graphManager " + this.Name);

                this.SuspendLayout();
                DataProvider.BeginRemoveReferences();

                foreach(Graph graph in Graphs)
                    graph.OnRemove(true);
                Graphs.Clear();

                // Grid markers are created lazily by LayoutMarker, so slots can still be null if
                // no layout ever ran.
                for(int i = 0; i < gridMarkers.Length; i++)
                {
                    if(gridMarkers[i] != null)
                    {
                        gridMarkers[i].Dispose();
                        gridMarkers[i] = null;
                    }
                }

                foreach(Marker customMarker in customMarkers)
                    customMarker.Dispose();
                customMarkers.Clear();

                if(toolBar != null)
                {
                    toolBar.Dispose();
                    toolBar = null;
                }

                if(overlayManager != null)
                {
                    overlayManager.Dispose();
                    overlayManager = null;
                }

                if(toolTip != null)
                {
                    toolTip.Dispose();
                    toolTip = null;
                }

                DataProvider.EndRemoveReferences();
                this.ResumeLayout(false);

                StopIdleTimer();
                if(idleTimer != null)
                {
                    idleTimer.Dispose();
                    idleTimer = null;
                }
            }
            bDisposed = true;
            base.Dispose(disposing);
        }

        #endregion

        #region Configuration variables

        /// <summary>
        /// The recorder's own preference set; the Config setter replaces it and rebuilds everything
        /// that depends on it.
        /// </summary>
        protected PrefGraphMan graphManConfig;
        public PrefGraphMan Config
        {
            get { return graphManConfig; }
            // Assigning a configuration rebuilds GDI resources, lays out again, pushes the new
            // resources into every graph content and refreshes legends, with realtime suspended
            // throughout so AdvanceTime does not paint with half-updated resources. It reads
            // gridMarkers[0].Visible, so it expects the markers that LayoutMarker creates on first
            // layout to exist. LayoutTypeChanged is raised even if the orientation did not change.
            set
            {
                SuspendRealTime();
                graphManConfig = value;
                Graphics gfx = this.CreateGraphics();
                Gdi.CreateResources(graphManConfig, gfx, true);
                gfx.Dispose();
                DoLayout();
                foreach(Graph graph in Graphs)
                    graph.content.UpdateGdiResources();

                // With values hidden in the legend and the first marker not shown, legends are
                // returned to the mode that UpdateLegends(-1) selects.
                if(!graphManConfig.ShowValuesInLegend && !gridMarkers[0].Visible)
                    UpdateLegends(-1);

                InvalidateLegends();

                if(this.LayoutTypeChanged != null)
                    this.LayoutTypeChanged(this, EventArgs.Empty);
                ResumeRealTime();

            }
        }

        protected PrefPrint printConfig;
        public PrefPrint PrintConfig
        {
            get { return printConfig; }
            set { printConfig = value; }
        }

        /// <summary>
        /// Setting the orientation stores it in the configuration, lays out again and raises
        /// LayoutTypeChanged; the toolbar icon is updated separately by OnOrientationChange and
        /// UpdateToolBarButtons.
        /// </summary>
        public LayoutType LayoutType
        {
            get { return this.graphManConfig.LayoutType; }
            set
            {
                this.graphManConfig.LayoutType = value;
                DoLayout();
                if(this.LayoutTypeChanged != null)
                    this.LayoutTypeChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler LayoutTypeChanged;

        /// <summary>
        /// LeftToRight and RightToLeft count as horizontal; in horizontal layouts graphs stack top
        /// to bottom and the graph "height" really is a height, otherwise it is used as a width.
        /// </summary>
        public bool IsLayoutHorizontal
        {
            get { return LayoutType == LayoutType.LeftToRight || LayoutType == LayoutType.RightToLeft; }
        }

        public bool IsLayoutVertical
        {
            get { return LayoutType == LayoutType.TopToBottom || LayoutType == LayoutType.BottomToTop; }
        }

        /// <summary>
        /// Space reserved for the sizing gripper: 15 pixels on screen when the gripper is enabled,
        /// and 0 while printing so printouts have no gripper strip.
        /// </summary>
        public int HeaderSize
        {
            get
            {
                if(Config.ShowGripper && !Printing)
                    return 15;
                return 0;
            }
        }

        public SmoothingMode SmoothingMode
        {
            get { return graphManConfig.DrawMode; }
            // Changing the draw mode only repaints this control and its children; no new layout is
            // needed.
            set
            {
                graphManConfig.DrawMode = value;
                Invalidate(true);
            }
        }

        IViewHost viewHost;
        public IViewHost ViewHost
        {
            get { return viewHost; }
        }

        #endregion

        #region Graphxs-only variables

        private GraphManDataProvider dataProvider;
        internal GraphManDataProvider DataProvider
        {
            get { return dataProvider; }
        }
        /// <summary>
        /// Once true, layout, Hidden changes and idle-timer ticks are ignored.
        /// </summary>
        private bool bDisposed = false;
        /// <summary>
        /// Effective realtime flag checked by AdvanceTime and LegendStyle; false while any
        /// SuspendRealTime call is outstanding, even if the user wants realtime.
        /// </summary>
        private bool bRealTime = true;
        /// <summary>
        /// Realtime mode chosen by the user, returned by Realtime and restored into bRealTime when
        /// the suspend counter drops to zero.
        /// </summary>
        private bool savedRealtime = true;
        /// <summary>
        /// Number of outstanding SuspendRealTime calls; guarded by lock(this) in Suspend/Resume.
        /// </summary>
        private int counterRT = 0;
        /// <summary>
        /// timeRef of the last legend refresh in AdvanceTime, used to throttle those refreshes.
        /// </summary>
        private long prevLegendRef = 0;

        public bool Realtime
        {
            get { return savedRealtime; }
            // Switching modes shows or hides the grid markers (paused shows them), starts or stops
            // the idle timer, updates every channel's realtime flag and raises Changed. If a
            // suspend is outstanding, bRealTime keeps its value and picks up the new choice when
            // ResumeRealTime brings the counter to zero. Going realtime also zooms everything out.
            // Setting the current value again does nothing.
            set
            {
                if(savedRealtime == value)
                    return;
                savedRealtime = value;

                // Only change running mode if allowed
                if(counterRT == 0)
                    bRealTime = savedRealtime;

                bool bMarkerGridVisibilityChanged = false;

                bool bMarkerGridShouldBeVisible = Config.MarkerGridVisibility == MarkerGridVisibility.Always ||
                                                  (Config.MarkerGridVisibility == MarkerGridVisibility.WhenPaused && !this.Realtime);

                // Turn on grid markers
                ShowGridMarkers(!this.Realtime, bMarkerGridShouldBeVisible, false);

                // ShowGridMarkers does not touch the split container, so this compares the wanted
                // marker-grid state with the current one; when they differ OnChanged(true) calls
                // DoLayout, which toggles the bottom panel.
                bMarkerGridVisibilityChanged = (bMarkerGridShouldBeVisible != IsMarkerGridVisible);

                if(bRealTime)
                {
                    ZoomOutAll();
                    StopIdleTimer();
                }
                else
                    StartIdleTimer();


                UpdateChannelsRealTimeState();

                // LegendStyle reports Invisible as Transparent while paused, so legends with that
                // style must be laid out again whenever the mode flips.
                if(Config.LegendStyle == LegendStyle.Invisible)
                    LayoutLegends();

                Invalidate(true);

                OnChanged(bMarkerGridVisibilityChanged);
            }
        }

        /// <summary>
        /// Determines the time between two buffer updates.
        /// </summary>
        public TimeSpan UpdateTime
        {
            get { return graphManConfig.UpdateTime; }
        }


        /// <summary>
        /// Nested suspension: the first call turns effective realtime off and every call raises the
        /// counter. Example: Suspend, Suspend gives counter 2 and bRealTime false; one Resume
        /// leaves 1 and still false; the second Resume reaches 0 and restores savedRealtime. Each
        /// Suspend must be paired with exactly one ResumeRealTime.
        /// </summary>
        public void SuspendRealTime()
        {
            lock(this)
            {
                if(counterRT == 0)
                    bRealTime = false;
                counterRT++;
            }
        }
        public void ResumeRealTime()
        {
            lock(this)
            {
                // An unmatched Resume would take the counter to -1; it is clamped back to 0
                // without restoring the mode, so extra calls are absorbed.
                counterRT--;
                if(counterRT < 0)
                    counterRT = 0;
                else if(counterRT == 0)
                    bRealTime = savedRealtime;
            }
        }

        /// <summary>
        /// Pushes the user's chosen mode (not the effective, possibly suspended flag) into every
        /// channel reference of every y axis of every graph.
        /// </summary>
        protected void UpdateChannelsRealTimeState()
        {
            foreach(Graph graph in Graphs)
                foreach(YAxis yaxis in graph.yAxises)
                    foreach(ChannelRef channelRef in yaxis.channelRefs)
                        channelRef.SetRealTime(savedRealtime);
        }

        /// <summary>
        /// Per-update entry point for new data. It does nothing while paused or suspended, before
        /// an XAxis exists, or while the axis has no pixel range yet (for example before the first
        /// layout). Otherwise it advances the axis, honours a pending RelayoutNeeded, and refreshes
        /// legends and marker grid.
        /// </summary>
        public void AdvanceTime(long timeRef, bool bResync)
        {
            if(!bRealTime || XAxis == null || XAxis.pixelRange <= 0)
                return;

			XAxis.AdvanceTime(timeRef);

            if(RelayoutNeeded)
                DoLayout();

            #region Update Legends
            if(ShowValuesInLegend)
            {
                // Legends are refreshed only when timeRef has moved by more than 5000000 since the
                // last refresh, in either direction; the Abs also makes a jump backwards trigger a
                // refresh. prevLegendRef starts at 0, so the first call refreshes once timeRef
                // exceeds 5000000.
                long diff = Math.Abs(timeRef - prevLegendRef);
                if(diff > 5000000) // Update Legend only each 500ms
                {
                    // -2 is the same argument ShowValuesInLegend passes when values in the legend
                    // are switched on and the first marker is hidden.
                    UpdateLegends(-2);
                    prevLegendRef = timeRef;
                }
            }
            #endregion

            #region If marker grid is visible - update it
            if(IsMarkerGridVisible)
                markerGrid.UpdateRealtimeData();
            #endregion
        }

        /// <summary>
        /// Set this flag if you wnat to relayout at next advancetime
        /// </summary>
        public bool RelayoutNeeded
        {
            get { return relayoutNeeded; }
            set { relayoutNeeded = value; }
        }

        /// <summary>
        /// Channel set changes need both a full layout and a legend layout, because legend contents
        /// depend on the channels.
        /// </summary>
        public void OnChannelsUpdated()
        {
            DoLayout();
            LayoutLegends();
        }

        /// <summary>
        /// Central relayout, run with realtime suspended. It first syncs the marker-grid panel with
        /// the visibility rule (Always, or WhenPaused while paused) and repositions grid markers
        /// when that panel flips. It then refreshes marker-grid signal colours, lays out the scroll
        /// panel and then the graphs, re-applies channel realtime flags and repaints all children.
        /// </summary>
        public void DoLayout()
        {
            SuspendRealTime();

            // Turn on grid markers
            bool bMarkerGridShouldBeVisible = Config.MarkerGridVisibility == MarkerGridVisibility.Always ||
                                              (Config.MarkerGridVisibility == MarkerGridVisibility.WhenPaused && !this.Realtime);

            if(this.splitContainer.ShowBottom != bMarkerGridShouldBeVisible)
            {                
                this.splitContainer.ShowBottom = bMarkerGridShouldBeVisible;
                ShowGridMarkers(!this.Realtime, bMarkerGridShouldBeVisible, true);
            }

            // Update signal colors in marker grid (this will trigger relayouting of gridcontrol)
            if(bMarkerGridShouldBeVisible)
                markerGrid.UpdateSignals();

            this.scrollPanel.DoLayout();
            using (Graphics gfx = this.CreateGraphics()) InternalLayout(gfx);

            UpdateChannelsRealTimeState();
            Invalidate(true);

            ResumeRealTime();
        }

        /// <summary>
        /// Minimum size the content needs for the given space. The computed value runs along the
        /// stacking direction: it is a height in horizontal layouts and becomes the width in
        /// vertical ones, with the other dimension taken from availableSize unchanged.
        /// </summary>
        public virtual Size GetRequiredSize(Size availableSize)
        {

            int heightNonForcedGraph;
            Rectangle rectGraph;
            int requiredHeight = CalculateRequiredHeight(availableSize, out heightNonForcedGraph, out rectGraph);
            if(IsLayoutHorizontal)
                return new Size(availableSize.Width, requiredHeight);
            else
                return new Size(requiredHeight, availableSize.Height);

        }

        /// <summary>
        /// Sums forced sizes, one axis-font-height strip for the single remaining x axis, and the
        /// hidden-graph gaps, then splits the rest evenly among graphs without a forced size.
        /// Example (horizontal, font height 12, available height 400, toolbar 34, three visible
        /// unforced graphs): the x-axis strip ends at 12, (366 - 12) / 3 = 118 per graph (above the
        /// 5 × 12 = 60 floor), 12 + 3 × 118 = 366, plus 34 gives 400. It also sets ShowXAxis on
        /// every graph as a side effect.
        /// </summary>
        protected virtual int CalculateRequiredHeight(Size availableSize, out int heightNonForcedGraph, out Rectangle rectGraph)
        {
            Size szFont = Gdi.axisFontSize.ToSize();
            int requiredHeight = 0;
            int nrUnspecifiedHeights = 0;
            Graph lastNotHiddenGraph = null;
            int lastHeight = HEIGHT_1eHIDDEN;

            for(int g = 0; g < Graphs.Count; g++)
            {
                // Vertical layouts walk the list in reverse, so there the graph at index 0 is the
                // last one processed and keeps its x axis.
                Graph graph = (IsLayoutHorizontal) ? Graphs[g] : Graphs[Graphs.Count - 1 - g];
                if(graph.Visible)
                {
                    if(graph.forcedHeight > 0)
                        requiredHeight += graph.forcedHeight;
                    else
                        nrUnspecifiedHeights++;

                    // When a later visible graph follows, the previous visible graph's x axis is
                    // switched off and its font-height strip is taken back, so only the last
                    // visible graph processed keeps an x axis and exactly one strip is counted.
                    if(lastNotHiddenGraph != null)
                    {
                        bool bShowXAxis = false;
                        if(!bShowXAxis)
                        {
                            lastNotHiddenGraph.ShowXAxis = false;
                            requiredHeight -= szFont.Height;
                        }
                    }


                    graph.ShowXAxis = true;
                    requiredHeight += szFont.Height;

                    lastHeight = HEIGHT_1eHIDDEN;
                    lastNotHiddenGraph = graph;
                }
                else
                {
                    graph.ShowXAxis = false;
                    // Hidden graphs never show an x axis; the first hidden graph after a visible
                    // one adds HEIGHT_1eHIDDEN and each further consecutive hidden one adds
                    // HEIGHT_neHIDDEN. Example: visible, hidden, hidden adds 1 + 7 = 8 pixels.
                    requiredHeight += lastHeight;
                    lastHeight = HEIGHT_neHIDDEN;
                }
            }


            // --------------------------------------------------------------------

            // Subtract toolbar height
            int toolBarHeight = (graphManConfig.ShowToolbar && !Printing) ? this.toolBar.Height : 0;

            // The drawable area starts below the toolbar; the toolbar is ignored while printing or
            // when hidden. availableSize is used as given in both orientations.
            rectGraph = new Rectangle(0, toolBarHeight, availableSize.Width, availableSize.Height - toolBarHeight - 0);

            heightNonForcedGraph = 0;

            if(nrUnspecifiedHeights > 0)
            {
                heightNonForcedGraph = ((IsLayoutHorizontal) ? rectGraph.Height : rectGraph.Width) - requiredHeight;
                heightNonForcedGraph /= nrUnspecifiedHeights;
                // Each unforced graph gets at least five axis-font heights even when that
                // overflows the available space, which then makes the required size larger than
                // the space offered; the scroll panel is what deals with that.
                heightNonForcedGraph = Math.Max(heightNonForcedGraph, 5 * szFont.Height);
            }
            requiredHeight += nrUnspecifiedHeights * heightNonForcedGraph;

            // Only horizontal layouts add the toolbar, because the toolbar lies along the top and
            // only there adds to the stacking direction.
            return (IsLayoutHorizontal) ? requiredHeight + toolBarHeight : requiredHeight;
        }

        /// <summary>
        /// Re-entrancy guard: set while InternalLayout or UpdateToolBarButtons run so that nested
        /// layout requests, including OnLayout from adding the toolbar or changing button states,
        /// are dropped.
        /// </summary>
        private bool bIgnoreLayout = false;
        /// <summary>
        /// Places every graph, the shared x axis, the toolbar and the markers into the current
        /// client area. Graphs are docked one after another along the stacking direction. Phase 1
        /// returns each graph's left margin and raises maxGraphRight, and phase 2 hands the largest
        /// values to every graph. Printing calls this directly with the printer Graphics after
        /// resizing the control.
        /// </summary>
        protected virtual void InternalLayout(Graphics gfx)
        {
            if(bIgnoreLayout)
                return;

            if(bDisposed)
                return;

            bIgnoreLayout = true;

            int heightNonForcedGraph;
            Rectangle rectDock;
            // Only the per-graph size for unforced graphs and the starting rectangle are needed
            // here; the required total is discarded.
            CalculateRequiredHeight(this.ClientSize, out heightNonForcedGraph, out rectDock);


            Size szFont = Gdi.axisFontSize.ToSize();
            int maxGraphLeft = 0;
            int maxGraphRight = 0;

            foreach(Graph graph in Graphs)
            {
                int height = (graph.forcedHeight > 0) ? graph.forcedHeight : heightNonForcedGraph;
                if(IsLayoutHorizontal)
                {
                    rectDock.Height = height;
                    // Horizontal: the graph gets a band of its height, and the cursor moves down
                    // by that height plus an x-axis strip if this graph shows one.
                    maxGraphLeft = Math.Max(maxGraphLeft, graph.OnLayoutPhase1(gfx, rectDock, szFont, ref maxGraphRight));
                    rectDock.Offset(0, height);
                    if(graph.ShowXAxis)
                        rectDock.Offset(0, szFont.Height);
                }
                else
                {
                    // Vertical: the x-axis strip comes before the graph along the stacking
                    // direction, so the offset is applied before docking rather than after.
                    if(graph.ShowXAxis)
                        rectDock.Offset(szFont.Height, 0);

                    rectDock.Width = height;
                    maxGraphLeft = Math.Max(maxGraphLeft, graph.OnLayoutPhase1(gfx, rectDock, szFont, ref maxGraphRight));
                    rectDock.Offset(height, 0);
                }
            }
            // Without signal bars no right margin is reserved, whatever phase 1 reported.
            if(!Config.ShowSignalBars)
                maxGraphRight = 0;
            foreach(Graph graph in Graphs)
                graph.OnLayoutPhase2(gfx, maxGraphLeft, szFont, maxGraphRight);

            // XAxis will automatically show itself at the last graph
            if(Graphs.Count > 0)
                this.XAxis.OnLayout(gfx, Graphs[Graphs.Count - 1].rectXAxis, Graphs[Graphs.Count - 1].rectInner);

            foreach(Graph graph in Graphs)
			    graph.OnEndLayout();

            // The toolbar is added to Controls on first layout only; bIgnoreLayout is still set
            // here, so adding it does not re-enter layout through OnLayout.
            toolBar.SuspendLayout();
            toolBar.Visible = graphManConfig.ShowToolbar;
            if(toolBar.Parent == null)
                Controls.Add(toolBar);
            toolBar.ResumeLayout(false);

            // Creates the two grid markers on first call and repositions all markers against the
            // new geometry.
            LayoutMarker();

            RelayoutNeeded = false;

            bIgnoreLayout = false;
        }

        /// <summary>
        /// Re-lays out and repaints only graphs that have a legend; graphs with a null legend are
        /// skipped.
        /// </summary>
        protected void LayoutLegends()
        {
            foreach(Graph graph in Graphs)
            {
                if(graph.legend != null)
                {
                    graph.LayoutLegend();
                    graph.legend.Invalidate(false);
                }
            }
        }


        /// <summary>
        /// Suppresses Windows Forms layout while this class is placing its own children, so child
        /// changes made during InternalLayout do not trigger another layout pass.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            if(bIgnoreLayout)
                return;

            base.OnLayout(levent);
        }


        /// <summary>
        /// Overlay windows float above the control in screen space, so they must be moved whenever
        /// the scroll panel scrolls.
        /// </summary>
        public void OnScroll()
        {
            if(this.overlayManager != null) this.overlayManager.UpdatePosition();
        }


        /// <summary>
        /// Hit test in this control's client coordinates; a graph's x-axis strip counts as part of
        /// the graph only while it is shown. The first match in list order wins; null when no graph
        /// contains the point.
        /// </summary>
        public Graph GraphFromPoint(int x, int y)
        {
            foreach(Graph g in Graphs)
            {
                if(g.rectAll.Contains(x, y) ||
                   (g.ShowXAxis && g.rectXAxis.Contains(x, y)))
                    return g;
            }
            return null;
        }

        /// <summary>
        /// Removes the graph from the list before notifying it. Changed is raised only when the
        /// last graph goes, so toolbar buttons get disabled; callers are expected to call DoLayout
        /// afterwards, as OnRemoveMenu does.
        /// </summary>
        public void RemoveGraph(Graph graph, bool bDisposeChannels)
        {
            Graphs.Remove(graph);
            graph.OnRemove(bDisposeChannels);
            if(Graphs.Count == 0)
                OnChanged();
        }


        /// <summary>
        /// PLR mode picks a length axis or a segmented time axis depending on PlrXAxis.Mode and
        /// then applies the PLR axis preferences. The other mode picks a scrolling or fixed time
        /// axis depending on TimeAxis.Scrolling.
        /// </summary>
        public virtual XAxis CreateDefaultXAxis()
        {
            if(PlrMode)
            {
                PlrXAxis axis;
                if(Preferences.PlrXAxis.Mode == PlrXAxisMode.Length)
                    axis = new PlrLengthAxis(this, new SegmentedScaleLength(Preferences.PlrXAxis.LengthRange.DefaultValue));
                else
                    axis = new PlrXAxis(this, new SegmentedScaleTime(TimeSpan.FromSeconds(Preferences.PlrXAxis.TimeRange.DefaultValue)));
                axis.ApplyConfiguration(Preferences.PlrXAxis);
                return axis;
            }
            else
            {
                if(Preferences.TimeAxis.Scrolling)
                    return new TimeAxis(this, new ScaleTime(Preferences.TimeAxis.Range));
                else
                    return new FixedTimeAxis(this, new ScaleTime(Preferences.TimeAxis.Range));
            }
        }


        /// <summary>
        /// Every graph shares one XAxis, created on first use. YT yields a plain Graph and T2D a
        /// Graph2D; any other type throws. The position is passed through to the graph constructor.
        /// </summary>
        public Graph CreateGraph(GraphType graphType, int position)
        {
            // Create XAxis when not present
            if(this.XAxis == null)
                this.XAxis = CreateDefaultXAxis();

            if(graphType == GraphType.YT)
                return new Graph(this, this.XAxis, graphType, position);
            if(graphType == GraphType.T2D)
                return new Graph2D(this, this.XAxis, position);

            throw new Exception("Unknown graph type");
        }


        /// <summary>
        /// This control is scrolled inside scrollPanel by moving its Left/Top negative, so negating
        /// them gives the top-left of the visible window in this control's coordinates. Example:
        /// Top -300 and panel height 400 make y 300..700 visible.
        /// </summary>
        internal bool IsRectangleVisible(Rectangle rect)
        {
            Rectangle visibleRect = new Rectangle(-this.Left, -this.Top, this.scrollPanel.Width, this.scrollPanel.Height);
            return rect.IntersectsWith(visibleRect);
        }

        /// <summary>
        /// Dragging the splitter between graphs and marker grid suspends realtime until EndDrag, so
        /// scrolling does not repaint during the drag.
        /// </summary>
        private void splitContainer_BeginDrag(object sender, EventArgs e)
        {
            SuspendRealTime();
        }

        private void splitContainer_EndDrag(object sender, EventArgs e)
        {
            ResumeRealTime();
        }

        /// <summary>
        /// The marker grid counts as visible exactly when the split container shows its bottom
        /// panel.
        /// </summary>
        public bool IsMarkerGridVisible
        {
            get { return splitContainer.ShowBottom; }
        }

        #endregion

        #region Selection

        /// <summary>
        /// Returns the first graph flagged Selected, or null; SelectGraph and SetSelectedChannel
        /// keep at most one flagged.
        /// </summary>
        public Graph SelectedGraph
        {
            get
            {
                foreach(Graph graph in Graphs)
                {
                    if(graph.Selected == true)
                        return graph;
                }
                return null;
            }
        }

        /// <summary>
        /// Selecting a graph also selects a channel in it: the first valid channel found across its
        /// y axes in order, otherwise the first channel at all; a graph without channels leaves
        /// SelectedChannel unchanged. Passing this as setter makes SetSelectedChannel skip
        /// re-selecting and scrolling the graph.
        /// </summary>
        public void SelectGraph(Graph graph)
        {
            // return if already selected
            if(graph.Selected == true)
                return;

            // unselect previous selection
            foreach(Graph otherGraph in Graphs)
                otherGraph.Selected = false;

            // Set selection
            graph.Selected = true;

            // Always prefer valid channels in selection
            ChannelRef selection = null;
            foreach(YAxis yaxis in graph.yAxises)
                foreach(ChannelRef channelRef in yaxis.channelRefs)
                {
                    if(channelRef.Valid)
                    {
                        SetSelectedChannel(channelRef, this);
                        return;
                    }
                    else if(selection == null)
                        selection = channelRef;
                }

            // Only select invalid channel if no valid channel present
            if(selection != null)
                SetSelectedChannel(selection, this);
        }

        private ChannelRef selectedChannel;
        public ChannelRef SelectedChannel
        {
            get { return selectedChannel; }
        }
        /// <summary>
        /// The setter argument stops echo loops. When called from this class, graph selection and
        /// scrolling are skipped because the caller already handled them. When called from the
        /// marker grid, the grid is not told back. Any other caller gets both. Setting the current
        /// channel again, including null over null, returns at once.
        /// </summary>
        public void SetSelectedChannel(ChannelRef channel, object setter)
        {
            if(channel == selectedChannel)
                return;

            if(setter != this)
            {
                selectedChannel = channel;

                // unselect previous selection
                foreach(Graph graph in Graphs)
                    graph.Selected = false;


                // A channel not attached to a y axis leaves every graph unselected.
                if(selectedChannel != null && selectedChannel.yAxis != null)
                {
                    Graph graph = selectedChannel.yAxis.graph;
                    graph.Selected = true;

                    // Scroll into view
                    scrollPanel.ScrollIntoView(graph.content);
                }
            }

            if(setter != markerGrid)
            {
                selectedChannel = channel;

                markerGrid.SelectChannel(selectedChannel);
            }
        }
        #endregion

        #region Painting / Mouse
        private CustomSplitContainer splitContainer;
        private ManualScrollPanel scrollPanel;
        private MarkerGrid markerGrid;
        internal bool relayoutNeeded;

        /// <summary>
        /// Fills only the invalid area with the configured background brush; an empty clip
        /// rectangle skips the fill.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if(e.ClipRectangle.IsEmpty)
                return;
            e.Graphics.FillRectangle(Gdi.brushBackground, e.ClipRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// Outside a resize the cursor shows whether the mouse is over a graph's sizing gripper
        /// (horizontal or vertical split cursor depending on orientation). During a resize the
        /// feedback line follows the mouse, offset by two pixels.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if(sizingGraph == null)
            {
                // See if we are hovering over gripper
                Point point = new Point(e.X, e.Y);
                Graph gripperGraph = null;
                foreach(Graph graph in Graphs)
                    if(graph.GraphSizeRect.Contains(point))
                    {
                        gripperGraph = graph;
                        break;
                    }

                if(gripperGraph != null)
                {
                    if(IsLayoutHorizontal)
                        this.Cursor = Cursors.HSplit;
                    else this.Cursor = Cursors.VSplit;
                }
                else
                    this.Cursor = Cursors.Arrow;
            }
            else
                if(IsLayoutHorizontal)
                    lineControl.MoveToY(e.Y - 2);
                else
                    lineControl.MoveToX(e.X + 2);
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Graph being resized by its gripper; non-null between OnMouseDown and OnMouseUp, together
        /// with lineControl.
        /// </summary>
        protected Graph sizingGraph = null;
        protected qualelia.View.Common.LineControl lineControl;
        /// <summary>
        /// Always takes focus so keyboard shortcuts work. Left clicks on a gripper (when not
        /// locked) start a resize. A LineControl spanning the full control along the cross
        /// direction is added and brought to front, the mouse is captured, and the 4-pixel line is
        /// placed at the cursor in the line control's own coordinates.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Set focus
            this.Focus();

            if(e.Button != MouseButtons.Left || bLocked)
            {
                base.OnMouseDown(e);
                return;
            }

            Point point = new Point(e.X, e.Y);
            foreach(Graph graph in Graphs)
            {
                Rectangle rectGripper = graph.GraphSizeRect;
                if(rectGripper.Contains(point))
                {
                    sizingGraph = graph;
                    break;
                }
            }
            if(sizingGraph != null)
            {
                lineControl = new LineControl();

                Rectangle rect;
                rect = sizingGraph.GraphSizeRect;
                if(IsLayoutHorizontal)
                {
                    rect.Width -= 2;
                    rect.Height = 4;
                    rect.Y = point.Y - 2;
                    lineControl.Bounds = new Rectangle(rect.X, 0, rect.Width, this.Height - 1);
                }
                else
                {
                    rect.Height -= 2;
                    rect.Width = 4;
                    rect.X = point.X + 2;
                    lineControl.Bounds = new Rectangle(0, rect.Y, this.Width - 1, rect.Height);
                }

                this.SuspendLayout();
                lineControl.CreateControl();
                this.Controls.Add(lineControl);
                lineControl.BringToFront();
                Rectangle rectLine = lineControl.Bounds;
                // LineRect is expressed relative to the line control, so the control's own origin
                // is subtracted.
                rect.Offset(-rectLine.X, -lineControl.Bounds.Y);
                lineControl.LineRect = rect;

                this.Capture = true;
                this.ResumeLayout(false);
            }
            base.OnMouseDown(e);
        }


        /// <summary>
        /// Releasing the left button ends a resize, and a right click opens the context menu at the
        /// screen position. Everything is ignored while locked with interaction disallowed.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if(bLocked && !this.bAllowInteraction)
            {
                base.OnMouseUp(e);
                return;
            }

            if(e.Button == MouseButtons.Left)
            {
                if(sizingGraph != null)
                {
                    // The new fixed size is the distance from the graph's top (or left) edge to
                    // the mouse, with a floor of five axis-font heights. Example: top 100, mouse Y
                    // 250, font height 12 gives max(150, 60) = 150; mouse Y 120 gives 60.
                    if(IsLayoutHorizontal)
                        sizingGraph.forcedHeight = Math.Max(e.Y - sizingGraph.rectAll.Top, (int)(5 * this.Gdi.axisFontSize.Height));
                    else
                        sizingGraph.forcedHeight = Math.Max(e.X - sizingGraph.rectAll.Left, (int)(5 * this.Gdi.axisFontSize.Height));

                    // Remove line control
                    Controls.Remove(lineControl);
                    lineControl.Dispose();
                    lineControl = null;
                    Capture = false;

                    ResumeLayout();
                    // Relayout
                    DoLayout();


                    scrollPanel.ScrollIntoView(sizingGraph.content);

                    sizingGraph = null;
                }
            }
            else if(e.Button == MouseButtons.Right)
            {
                this.OnShowPopup(this, this.PointToScreen(new Point(e.X, e.Y)));
            }

            base.OnMouseUp(e);
        }



        /// <summary>
        /// Optional external handler; when set it receives every mouse wheel event (unless locked
        /// without interaction) and the base handler is skipped.
        /// </summary>
        protected IMouseWheelHandler mouseWheelHandler;
        public IMouseWheelHandler MouseWheelHandler
        {
            get { return mouseWheelHandler; }
            set { mouseWheelHandler = value; }
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if(bLocked && !bAllowInteraction)
            {
                base.OnMouseWheel(e);
                return;
            }

            if(mouseWheelHandler != null)
            {
                mouseWheelHandler.HandleMouseWheel(e);
                return;
            }
            else base.OnMouseWheel(e);
        }

        public event EventHandler BeginDrag;
        /// <summary>
        /// Suspends realtime and lays out invisible-style legends before raising BeginDrag; pair it
        /// with OnEndDrag so the suspend counter returns to zero.
        /// </summary>
        public void OnBeginDrag()
        {
            HandleBeginDrag();

            if(this.BeginDrag != null)
                this.BeginDrag(this, EventArgs.Empty);
        }

        public event EventHandler EndDrag;
        public void OnEndDrag()
        {
            HandleEndDrag();

            if(this.EndDrag != null)
                this.EndDrag(this, EventArgs.Empty);
        }

        /// <summary>
        /// Accepts any supported drag object with whatever effect the source allows; when the
        /// payload is a Graph, the graph under the cursor is highlighted.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            if(GraphManDragObject.IsDragObjectSupported(drgevent.Data, this.ViewHost))
            {
                drgevent.Effect = drgevent.AllowedEffect;
                if(drgevent.Data.GetDataPresent("qualelia.View.GraphMan.GraphManDragObject"))
                {
                    GraphManDragObject dragObj = (GraphManDragObject)drgevent.Data.GetData("qualelia.View.GraphMan.GraphManDragObject");
                    if(dragObj.DragObject is Graph)
                        OnGraphDragOver(drgevent);
                }
            }
            base.OnDragOver(drgevent);
        }

        /// <summary>
        /// Drag coordinates are in screen space and are converted to client space first. Only the
        /// graph under the cursor shows its frame; all others are cleared.
        /// </summary>
        public void OnGraphDragOver(DragEventArgs drgevent)
        {
            Point p = this.PointToClient(new Point(drgevent.X, drgevent.Y));
            Graph graph = GraphFromPoint(p.X, p.Y);
            if(graph != null)
                graph.ShowFrame = true;

            foreach(Graph graphX in Graphs)
            {
                if(graphX != graph)
                    graphX.ShowFrame = false;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            foreach(Graph graph in Graphs)
                graph.ShowFrame = false;

            base.OnMouseLeave(e);
        }

        /// <summary>
        /// The drop is handed to the drag object with index 0 and the screen point, inside a
        /// SuspendLayout block, then the recorder is laid out once.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);

            GraphManDragObject dragObj = GraphManDragObject.ExtractDragObjectFromClipboard(drgevent.Data, this.ViewHost);
            if(dragObj != null)
            {
                this.SuspendLayout();
                dragObj.DragObject.OnDrop(this, 0, new Point(drgevent.X, drgevent.Y));
                this.ResumeLayout(false);

                DoLayout();
            }
        }

        /// <summary>
        /// Index at which something dropped at this point belongs: the first graph whose bottom
        /// (horizontal) or right edge (vertical) is at or beyond the coordinate. When no graph
        /// qualifies, Graphs.Count, meaning append.
        /// </summary>
        public int GetGraphIndexFromPoint(int x, int y)
        {
            if(IsLayoutHorizontal)
            {
                for(int graphIndex = 0; graphIndex < Graphs.Count; graphIndex++)
                {
                    Rectangle rect = Graphs[graphIndex].rectAll;
                    if(rect.Bottom >= y)
                        return graphIndex;
                }
            }
            else
            {
                for(int graphIndex = 0; graphIndex < Graphs.Count; graphIndex++)
                {
                    Rectangle rect = Graphs[graphIndex].rectAll;
                    if(rect.Right >= x)
                        return graphIndex;
                }
            }

            return Graphs.Count;
        }


        #endregion

        #region Events
        public void OnChanged()
        {
            OnChanged(false);
        }

        /// <summary>
        /// Refreshes toolbar enable states first, so handlers of Changed see current buttons, then
        /// optionally lays out.
        /// </summary>
        public void OnChanged(bool bDoLayout)
        {
            UpdateToolBarButtons();

            if(this.Changed != null)
                this.Changed(this, EventArgs.Empty);

            if(bDoLayout)
                DoLayout();
        }


        #region Context menu

        /// <summary>
        /// Builds a context menu for whatever was clicked: zoom items when anything is zoomed, then
        /// items specific to a Graph, YAxis or XAxis sender, then the general view options unless
        /// locked. Each item's Tag carries the sender so the handlers know the target. An empty
        /// menu is disposed at once.
        /// </summary>
        public void OnShowPopup(object sender, Point screenPt)
        {
            ContextMenuStrip popup = new ContextMenuStrip();

            #region Zoom
            if(IsZoomed)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resources.Recorder_ZoomOut, null, new EventHandler(OnZoomOut));
                item.Tag = sender;
                item.ShortcutKeys = Keys.F3;
                popup.Items.Add(item);

                item = new ToolStripMenuItem(Properties.Resources.Recorder_ZoomOutAll, null, new EventHandler(OnZoomOutAll));
                item.Tag = sender;
                item.ShortcutKeys = Keys.F4;
                popup.Items.Add(item);
            }
            #endregion

            #region Graph sender
            if(sender is Graph)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resources.Recorder_AutoScale, null, new EventHandler(OnAutoScaleMenu));
                item.Tag = sender;
                item.ShortcutKeys = Keys.F5;
                popup.Items.Add(item);

                item = new ToolStripMenuItem(Properties.Resources.Recorder_AutoColor_Descr, null, new EventHandler(OnAutoColorMenu));
                item.Tag = sender;
                popup.Items.Add(item);

                if(!bLocked)
                {
                    item = new ToolStripMenuItem(Properties.Resources.Recorder_RemoveGraph, null, new EventHandler(OnRemoveMenu));
                    item.Tag = sender;
                    popup.Items.Add(item);
                    popup.Items.Add(new ToolStripSeparator());

                    item = new ToolStripMenuItem(Properties.Resources.Recorder_FixedGraphHeight, null, new EventHandler(OnFixedGraphHeightMenu));
                    item.Tag = sender;
                    // Shown checked when the graph has a forced size.
                    item.Checked = (((Graph)sender).forcedHeight != 0);
                    popup.Items.Add(item);

                    item = new ToolStripMenuItem(Properties.Resources.Recorder_SpaceGraphsEqually, null, new EventHandler(OnSpaceGraphsEquallyMenu));
                    item.Tag = sender;
                    popup.Items.Add(item);
                }
            }
            #endregion

            #region YAxis sender
            else if(sender is YAxis)
            {
                YAxis yaxis = (YAxis)sender;

                if(yaxis.AllowScaleChanges)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resources.Recorder_AutoScale, null, new EventHandler(OnAutoScaleMenu));
                    item.Tag = sender;
                    item.ShortcutKeys = Keys.F5;
                    popup.Items.Add(item);


                    // Restore-manual is offered only for a manually scaled y axis whose zoomed
                    // range differs from its manual range.
                    if(!yaxis.AutoScaled && !yaxis.ManualScale.IsEqualRange(yaxis.Zoomed))
                    {
                        item = new ToolStripMenuItem(Properties.Resources.Recorder_RestoreManual_Descr, null, new EventHandler(OnRestoreManualScaleMenu));
                        item.Tag = sender;
                        popup.Items.Add(item);
                    }
                }

                if(!bLocked)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resources.Recorder_RemoveYAxis, null, new EventHandler(OnRemoveMenu));
                    item.Tag = sender;
                    popup.Items.Add(item);
                }
            }
            #endregion

            #region XAxis sender
            else if(sender is XAxis)
            {
                #region Realtime
                ToolStripMenuItem item = new ToolStripMenuItem(Realtime ? Properties.Resources.Recorder_StopScrolling : Properties.Resources.Recorder_StartScrolling, null, new EventHandler(OnRealtime));
                item.Tag = sender;
                item.ShortcutKeys = Keys.F6;
                popup.Items.Add(item);
                #endregion

                #region FixedRange
                if(!(sender is PlrLengthAxis) && !bLocked)
                {
                    item = new ToolStripMenuItem(Properties.Resources.Recorder_FixedAxis, null, new EventHandler(OnChangeAxisType));
                    item.Tag = sender;
                    // Checked means the axis does not scroll: either a FixedTimeAxis or a PLR axis
                    // whose configuration has Scrolling off. PlrLengthAxis gets no such item.
                    item.Checked = (sender is FixedTimeAxis) || ((sender is PlrXAxis) && !((PlrXAxis)sender).Config.Scrolling);
                    popup.Items.Add(item);
                }
                #endregion

                #region RestoreManual
                if(((XAxis)sender).IsManualScaled)
                {
                    item = new ToolStripMenuItem(Properties.Resources.Recorder_RestoreManual_Descr, null, new EventHandler(OnRestoreManualScaleMenu));
                    item.Tag = sender;
                    popup.Items.Add(item);
                }
                #endregion
            }
            #endregion

            if(!bLocked)
            {
                if(popup.Items.Count > 0)
                    popup.Items.Add(new ToolStripSeparator());

                ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resources.Recorder_ShowToolbar, null, new EventHandler(OnShowToolbar));
                item.Checked = graphManConfig.ShowToolbar;
                item.Tag = sender;
                popup.Items.Add(item);

                item = new ToolStripMenuItem(Properties.Resources.Recorder_ShowValuesInLegend, null, new EventHandler(OnShowValuesInLegend));
                item.Checked = this.ShowValuesInLegend;
                item.Tag = sender;
                popup.Items.Add(item);

                item = new ToolStripMenuItem(Properties.Resources.Recorder_ShowSignalBars, null, new EventHandler(OnShowSignalBars));
                item.Checked = this.Config.ShowSignalBars;
                item.Tag = sender;
                popup.Items.Add(item);

                popup.Items.Add(new ToolStripSeparator());

                item = new ToolStripMenuItem(Properties.Resources.Recorder_Properties, null, new EventHandler(OnShowProperties));
                item.Tag = sender;
                popup.Items.Add(item);
            }

            if(popup.Items.Count > 0)
            {
                // Disposal is posted with BeginInvoke so the menu is not disposed inside its own
                // Closed event.
                popup.Closed += delegate { BeginInvoke(new MethodInvoker(popup.Dispose)); };
                popup.Show(screenPt);
            }
            else
                popup.Dispose();
        }

        /// <summary>
        /// Shows the properties dialog for the Tag of the clicked menu item, with realtime
        /// suspended, and lays out afterwards. Any exception is swallowed, in which case no layout
        /// happens; the counter is still resumed.
        /// </summary>
        public void OnShowProperties(object sender, EventArgs e)
        {
            SuspendRealTime();

            try
            {
                ToolStripMenuItem m = (ToolStripMenuItem)sender;
                PropertiesForm form = new PropertiesForm();
                form.LoadDatasource(this, m.Tag);
                form.ShowDialog(this);
                form.Dispose();
                DoLayout();
            }
            catch(Exception) // no props for this view type
            {
            }

            ResumeRealTime();
        }

        /// <summary>
        /// The menu item does not toggle itself, so Checked still holds the old state and its
        /// negation is the new one.
        /// </summary>
        protected void OnShowToolbar(object sender, EventArgs e)
        {
            ToolStripMenuItem m = (ToolStripMenuItem)sender;
            graphManConfig.ShowToolbar = !m.Checked;
            DoLayout();
        }

        protected void OnShowValuesInLegend(object sender, EventArgs e)
        {
            ToolStripMenuItem m = (ToolStripMenuItem)sender;
            ShowValuesInLegend = !m.Checked;
        }

        protected void OnShowSignalBars(object sender, EventArgs e)
        {
            ToolStripMenuItem m = (ToolStripMenuItem)sender;
            graphManConfig.ShowSignalBars = !m.Checked;
            DoLayout();
        }

        /// <summary>
        /// The Tag decides the scope: a Graph auto-scales all its axes, a YAxis only itself.
        /// </summary>
        protected void OnAutoScaleMenu(object sender, EventArgs e)
        {
            ToolStripMenuItem m = sender as ToolStripMenuItem;
            if(m.Tag is Graph)
                ((Graph)(m.Tag)).AutoScale();
            else if(m.Tag is YAxis)
                ((YAxis)(m.Tag)).AutoScale();
        }

        protected void OnAutoColorMenu(object sender, EventArgs e)
        {
            ToolStripMenuItem m = sender as ToolStripMenuItem;
            if(m.Tag is Graph)
            {
                ((Graph)(m.Tag)).AutoColorChannels();
                Invalidate(true);
            }
        }

        protected void OnRemoveMenu(object sender, EventArgs e)
        {
            ToolStripMenuItem m = sender as ToolStripMenuItem;
            if(m.Tag is Graph)
            {
                RemoveGraph((Graph)(m.Tag), true);
                DoLayout();
            }
            else if(m.Tag is YAxis)
            {
                ((YAxis)m.Tag).graph.RemoveYAxis((YAxis)m.Tag, true);
                DoLayout();
            }
        }

        /// <summary>
        /// Toggles a fixed size: clearing it relayouts so the graph shares space again; fixing it
        /// just records the current height, which needs no relayout.
        /// </summary>
        protected void OnFixedGraphHeightMenu(object sender, EventArgs e)
        {
            ToolStripMenuItem m = sender as ToolStripMenuItem;
            if(m.Tag is Graph)
            {
                Graph g = m.Tag as Graph;
                if(g.forcedHeight != 0)
                {
                    g.forcedHeight = 0;
                    DoLayout();
                }
                else g.forcedHeight = g.rectAll.Height;
            }
        }

        protected void OnSpaceGraphsEquallyMenu(object sender, EventArgs e)
        {
            AutoSizeAllGraphs();
        }

        protected void OnRestoreManualScaleMenu(object sender, EventArgs e)
        {
            ToolStripMenuItem m = sender as ToolStripMenuItem;
            if(m.Tag is YAxis)
                ((YAxis)m.Tag).RestoreManualScale();
            else if(m.Tag is XAxis)
                ((XAxis)m.Tag).RestoreManualScale();
        }

        /// <summary>
        /// The item is checked when the axis is fixed, so clicking a checked item switches
        /// scrolling on and clicking an unchecked one switches it off.
        /// </summary>
        protected void OnChangeAxisType(object sender, EventArgs e)
        {
            ToolStripMenuItem m = sender as ToolStripMenuItem;
            bool bScrolling = m.Checked;
            if(m.Tag is TimeAxis)
            {
                TimeAxis.SetScrollingMode((TimeAxis)m.Tag, bScrolling);
                DoLayout();
            }
            else if(m.Tag is PlrXAxis)
            {
                ((PlrXAxis)m.Tag).Config.Scrolling = bScrolling;
                DoLayout();
            }
        }
        #endregion

        /// <summary>
        /// Clears every forced size so all visible graphs split the space equally on the next
        /// layout.
        /// </summary>
        public void AutoSizeAllGraphs()
        {
            foreach(Graph graph in Graphs)
                graph.forcedHeight = 0;

            DoLayout();
        }

        /// <summary>
        /// Recolours channels graph by graph, then repaints and pushes the new colours into the
        /// marker grid.
        /// </summary>
        public void AutoColorChannels()
        {
            foreach(Graph graph in Graphs)
                graph.AutoColorChannels();

            Invalidate(true);
            markerGrid.UpdateColors();
        }

        protected bool hidden = false;
        public bool Hidden
        {
            get { return hidden; }

            // Hiding suspends realtime and showing resumes it, so only real changes of the value
            // adjust the counter; repeated assignments of the same value do nothing. Overlay
            // windows follow the hidden state.
            set
            {
                if(bDisposed)
                    return;
                if(value == hidden)
                    return;

                if(value)
                    SuspendRealTime();
                else
                    ResumeRealTime();

                hidden = value;

                if(this.overlayManager != null)
                    this.overlayManager.Visible = !hidden; 
            }
        }

        public event EventHandler Changed;


        #endregion

        #region public methods to modify contents

        /// <summary>
        /// Adds a channel by id, choosing the target from the modifier keys held at call time. Ctrl
        /// adds to the selected graph with a new y axis and takes precedence over Shift. Shift adds
        /// to the selected graph on an existing axis. No modifier creates a new graph. Outside PLR
        /// mode, animation and input-event channels are dropped when a channel id parser is
        /// available.
        /// </summary>
        public void AddChannel(string id)
        {
            // Animation and input event channels are not added to the graphs
            if(!PlrMode)
            {
                IChannelIdParser idParser = GraphManViewPlugin.GetChannelIdParser(ViewHost);
                if(idParser != null)
                {
                    ChannelType type = idParser.GetChannelType(id);
                    if(type == ChannelType.AnimationChannel ||
                       type == ChannelType.InputEventChannel)
                        return;
                }
            }

            if((Control.ModifierKeys & Keys.Control) == Keys.Control)
                this.AddChannel(id, false, true);
            else if((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                ChannelRef channelRef = ChannelRef.CreateChannelRef(id, ViewHost);
                this.AddToSelectedGraph(channelRef, false);
            }
            else
                this.AddChannel(id, true, true);
        }

        /// <summary>
        /// Vector channels always get a new graph, and digital channels never get a new y axis.
        /// </summary>
        public void AddChannel(string id, bool newGraph, bool newYAxis)
        {
            ChannelRef channelRef = ChannelRef.CreateChannelRef(id, ViewHost);
            if(channelRef is VectorChannelRef)
                newGraph = true;
            if(!newGraph)
                this.AddToSelectedGraph(channelRef, (newYAxis && !channelRef.Digital));
            else
                this.AddNewGraph(channelRef);
        }

        /// <summary>
        /// Works on array copies of graphs, axes and channel lists because RemoveChannel changes
        /// the collections being walked. Graphs and axes remain; only their channels are removed.
        /// </summary>
        public void DeleteAllChannels()
        {
            if(this.Graphs != null)
            {
                Graph[] graphsCopy = this.Graphs.ToArray();

                foreach(Graph graph in graphsCopy)
                {
                    if(graph.yAxises != null)
                    {
                        YAxis[] yAxisesCopy = graph.yAxises.ToArray();
                        foreach(YAxis yaxis in yAxisesCopy)
                        {
                            ChannelRef[] channelRefsCopy = yaxis.channelRefs.ToArray();
                            if(channelRefsCopy != null)
                            {
                                foreach(ChannelRef channel in channelRefsCopy)
                                    yaxis.RemoveChannel(channel);
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Creates a graph at the end of the list, sized for the channel, with realtime and layout
        /// suspended. Vector channels get a 2D graph whose colour axis is auto-scaled. Other
        /// channels get a YT graph with one y axis scaled to the channel's min/max over the current
        /// x range. A null channel gets a 100..100 axis and no channel. The new graph is then
        /// scrolled into view.
        /// </summary>
        public void AddNewGraph(ChannelRef channel)
        {
            SuspendRealTime();
            this.SuspendLayout();

            Graph newGraph;
            if(channel is VectorChannelRef)
            {
                Graph2D graph = CreateGraph(GraphType.T2D, -1) as Graph2D;

                graph.yAxises[0].AddChannel(channel, -1);

                graph.ColorAxis.AutoScale();

                newGraph = graph;
            }
            else
            {
                newGraph = CreateGraph(GraphType.YT, -1);
                PointF minMax;

                if(channel != null)
                    minMax = channel.GetMinMax(XAxis.Range, true);
                else
                    minMax = new PointF(100, 100);
                YAxis newYAxis = new YAxis(newGraph, new ScaleDouble(minMax.X, minMax.Y));

                // Add channel to yaxis
                if(channel != null)
                    newYAxis.AddChannel(channel, -1);
            }

            this.ResumeLayout(false);
            DoLayout();

            // In horizontal layouts the x axis sits under the last graph, so its last control is
            // scrolled into view to bring the new graph and its axis on screen.
            if(IsLayoutHorizontal)
                scrollPanel.ScrollIntoView(this.XAxis.controls[this.XAxis.controls.Count - 1]);
            else
                scrollPanel.ScrollIntoView(newGraph.content);

            ResumeRealTime();
        }

        /// <summary>
        /// Adds a channel to the selected graph, or to the last graph when none is selected. With
        /// no graphs yet, or for a vector channel, this falls back to AddNewGraph.
        /// </summary>
        public void AddToSelectedGraph(object data, bool newYAxis)
        {
            ChannelRef channelRef = data as ChannelRef;
            if(Graphs.Count == 0 || channelRef is VectorChannelRef)
            {
                AddNewGraph(channelRef);
                return;
            }

            SuspendRealTime();
            this.SuspendLayout();

            // Get active graph
            Graph graph = SelectedGraph;

            if(graph == null)
                graph = Graphs[Graphs.Count - 1];

            // Get YAxis to use
            YAxis yaxis;
            // A new y axis replaces the graph's only axis when that axis is still empty, then gets
            // the channel's min/max over the x range. Digital channels go to the first axis; other
            // channels share the last axis.
            if(newYAxis && !channelRef.Digital)
            {
                // Delete first empty yaxis
                if(graph.yAxises.Count == 1)
                {
                    YAxis otherYaxis = graph.yAxises[0];
                    if(otherYaxis.channelRefs.Count == 0)
                    {
                        graph.RemoveYAxis(otherYaxis, true, false);
                        this.ResumeLayout(true);
                    }
                }

                // Create a new yaxis
                PointF minMax = channelRef.GetMinMax(graph.xAxis.Range, true);
                yaxis = new YAxis(graph, new ScaleDouble(minMax.X, minMax.Y));
            }
            else if(channelRef.Digital)
            {
                yaxis = graph.yAxises[0];
            }
            else
                yaxis = graph.yAxises[graph.yAxises.Count - 1];

            // Add channel to yaxis
            yaxis.AddChannel(channelRef, -1);

            this.ResumeLayout(false);
            DoLayout();

            scrollPanel.ScrollIntoView(graph.content);

            ResumeRealTime();
        }


        public void HandleBeginDrag()
        {
            SuspendRealTime();

            if(Config.LegendStyle == LegendStyle.Invisible)
                LayoutLegends();
        }

        public void HandleEndDrag()
        {
            ResumeRealTime();

            if(Config.LegendStyle == LegendStyle.Invisible)
                LayoutLegends();
        }
        #endregion

        #region Zoom Zoom Zoom

        /// <summary>
        /// Collects channel ids from all graphs and from the x axis into the caller's list, which
        /// is not cleared first.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            foreach(Graph graph in Graphs)
                graph.GetAllChannels(channels);
            if(this.XAxis != null)
                this.XAxis.GetAllChannels(channels);
        }

        public bool IsZoomed
        {
            get
            {

                foreach(Graph g in Graphs)
                {
                    if(g.IsZoomed)
                        return true;
                }

                return false;

            }
        }

        /// <summary>
        /// Zooms each distinct x axis out once, then each graph. Consecutive graphs sharing an axis
        /// do not zoom it twice.
        /// </summary>
        public void ZoomOutOneLevel()
        {
            XAxis prevXAxis = null;
            foreach(Graph g in Graphs)
            {
                if(g.xAxis != prevXAxis)
                {
                    prevXAxis = g.xAxis;
                    prevXAxis.ZoomOut();
                }
                g.ZoomOut();
            }
        }

        public void ZoomOutAll()
        {
            foreach(Graph g in Graphs)
                g.ZoomOutAll();
        }
        #endregion

        #region Scaling
        public void AutoScaleAll()
        {
            foreach(Graph g in Graphs)
                g.AutoScale();

            DoLayout();
        }

        /// <summary>
        /// Restores manual scaling on every graph and on the x axis, so it requires XAxis to exist.
        /// </summary>
        public void RestoreManualScale()
        {
            foreach(Graph g in Graphs)
                g.RestoreManualScale();

            this.XAxis.RestoreManualScale();
        }

        /// <summary>
        /// True when any graph or the x axis is manually scaled; it dereferences XAxis even when
        /// there are no graphs.
        /// </summary>
        public bool IsManualScaled
        {
            get
            {
                foreach(Graph g in Graphs)
                {
                    if(g.IsManualScaled)
                        return true;
                }
                if(this.XAxis.IsManualScaled)
                    return true;
                return false;
            }
        }

        #endregion

        #region Locking

        /// <summary>
        /// Locked hides destructive menu items and grip resizing; together with AllowInteraction it
        /// also decides whether mouse and toolbar input are accepted.
        /// </summary>
        protected bool bLocked = false;
        public bool Locked
        {
            get { return bLocked; }
            set
            {
                if(bLocked == value)
                    return;

                this.bLocked = value;
                UpdateToolBarButtons();
            }
        }
        #endregion

        #region Save configuration

        /// <summary>
        /// Writes one Recorder element: view options, a GDI block with colours and fonts, print
        /// settings, the x axis and the graphs in list order. The Version attribute written here is
        /// what LoadFromXml uses to pick older parsing paths.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Recorder");
            xmlOut.WriteAttributeString("Name", ViewName);
            xmlOut.WriteAttributeString("Version", "7");
            XmlHelper.AddElement(xmlOut, "Orientation", (int)this.LayoutType);
            XmlHelper.AddElement(xmlOut, "Smoothing", SmoothingMode == PaintMode.HighQuality);
            XmlHelper.AddElement(xmlOut, "Realtime", Realtime);
            XmlHelper.AddElement(xmlOut, "ShowValuesInLegend", ShowValuesInLegend);
            XmlHelper.AddElement(xmlOut, "LegendStyle", (int)graphManConfig.LegendStyle);
            XmlHelper.AddElement(xmlOut, "UpdateTime", Config.UpdateTime.TotalMilliseconds);
            XmlHelper.AddElement(xmlOut, "ShowSignalBars", graphManConfig.ShowSignalBars);
            XmlHelper.AddElement(xmlOut, "ShowDigitalOnTop", graphManConfig.ShowDigitalOnTop);
            XmlHelper.AddElement(xmlOut, "ShowToolbar", graphManConfig.ShowToolbar);
            XmlHelper.AddElement(xmlOut, "ShowGridLines", graphManConfig.ShowGridLines);
            XmlHelper.AddElement(xmlOut, "ShowGripper", graphManConfig.ShowGripper);
            XmlHelper.AddElement(xmlOut, "ShowYAxis", graphManConfig.ShowYAxis);
            XmlHelper.AddElement(xmlOut, "MarkerGridVisibility", (int)graphManConfig.MarkerGridVisibility);
            XmlHelper.AddElement(xmlOut, "MarkerGridHeight", this.markerGrid.Height);

            xmlOut.WriteStartElement("GDI");
            XmlHelper.AddElement(xmlOut, "BackgroundColor", graphManConfig.BackgroundColor);
            XmlHelper.AddElement(xmlOut, "GraphColor", ColorBlendConverter.ConvertToString(graphManConfig.BackColor));
            XmlHelper.AddElement(xmlOut, "GridColor", graphManConfig.GridColor);
            XmlHelper.AddElement(xmlOut, "AxisColor", graphManConfig.AxisColor);
            for(int i = 0; i < Config.NrSignalColors; i++)
                XmlHelper.AddElement(xmlOut, "SignalColor_" + i.ToString(), graphManConfig.SignalColors[i]);
            XmlHelper.AddElement(xmlOut, "AxisFont", graphManConfig.AxisFont);
            XmlHelper.AddElement(xmlOut, "LegendFont", graphManConfig.LegendFont);
            XmlHelper.AddElement(xmlOut, "TextFont", graphManConfig.TextFont);
            xmlOut.WriteEndElement();

            this.printConfig.SaveToXml(xmlOut);

            if(this.XAxis != null)
            {
                xmlOut.WriteStartElement("XAxis");
                XAxis.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }

            xmlOut.WriteStartElement("Graphs");
            xmlOut.WriteAttributeString("Count", Graphs.Count.ToString());

            foreach(Graph graph in Graphs)
                graph.SaveToXml(xmlOut);

            xmlOut.WriteEndElement();


            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Reads the Recorder element written by SaveToXml into Config and the marker grid, then
        /// loads the x axis and the graphs. It rebuilds GDI resources and lays out at the end. A
        /// missing Version attribute is treated as version 1.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            XmlNode recorderNode = xmlIn["Recorder"];
            string viewName = recorderNode.Attributes["Name"].Value;
            if(viewName.Length > 0)
                ViewName = viewName;

            int version = 1;
            string vstr = recorderNode.Attributes["Version"] != null ? recorderNode.Attributes["Version"].Value : null;
            if(vstr != null) version = int.Parse(vstr);

            // Properties
            string val = XmlHelper.LoadElementString(recorderNode, "Orientation", version < 4 ? "RightToLeft" : "0");
            // Before version 4 the orientation was stored as an enum name; from version 4 it is
            // the integer value.
            if(version < 4)
                Config.LayoutType = (LayoutType)Enum.Parse(typeof(LayoutType), val);
            else
                Config.LayoutType = (LayoutType)int.Parse(val);

            Config.ShowDigitalOnTop = XmlHelper.LoadElementBool(recorderNode, "ShowDigitalOnTop", false);
            Config.DrawMode = (XmlHelper.LoadElementBool(recorderNode, "Smoothing", false)) ? PaintMode.HighQuality : PaintMode.HighSpeed;
            Config.ShowValuesInLegend = XmlHelper.LoadElementBool(recorderNode, "ShowValuesInLegend", Config.ShowValuesInLegend);
            Config.LegendStyle = (LegendStyle)XmlHelper.LoadElementInt(recorderNode, "LegendStyle", (int)Config.LegendStyle);
            Config.UpdateTime = TimeSpan.FromMilliseconds(XmlHelper.LoadElementDouble(recorderNode, "UpdateTime", Preferences.GraphMan.UpdateTime.TotalMilliseconds));
            Config.ShowSignalBars = XmlHelper.LoadElementBool(recorderNode, "ShowSignalBars", Config.ShowSignalBars);
            Config.ShowToolbar = XmlHelper.LoadElementBool(recorderNode, "ShowToolbar", Config.ShowToolbar);
            Config.ShowGridLines = XmlHelper.LoadElementBool(recorderNode, "ShowGridLines", Config.ShowGridLines);
            Config.ShowGripper = XmlHelper.LoadElementBool(recorderNode, "ShowGripper", Config.ShowGripper);
            Config.ShowYAxis = XmlHelper.LoadElementBool(recorderNode, "ShowYAxis", Config.ShowYAxis);
            Config.MarkerGridVisibility = (MarkerGridVisibility)XmlHelper.LoadElementInt(recorderNode, "MarkerGridVisibility", (int)Config.MarkerGridVisibility);
            this.markerGrid.Height = XmlHelper.LoadElementInt(recorderNode, "MarkerGridHeight", this.markerGrid.Height);

            // GDI
            XmlNode nodeGdi = recorderNode["GDI"];
            Config.BackgroundColor = XmlHelper.LoadElementColor(nodeGdi, "BackgroundColor", Config.BackgroundColor);
            Config.BackColor = ColorBlendConverter.ConvertFromString(XmlHelper.LoadElementString(nodeGdi, "GraphColor"));
            Config.GridColor = XmlHelper.LoadElementColor(nodeGdi, "GridColor", Config.GridColor);
            Config.AxisColor = XmlHelper.LoadElementColor(nodeGdi, "AxisColor", Config.AxisColor);
            for(int i = 0; i < Preferences.GraphMan.NrSignalColors; i++)
                Config.SignalColors[i] = XmlHelper.LoadElementColor(nodeGdi, "SignalColor_" + i.ToString(), Config.SignalColors[i]);
            FontConverter fontConverter = new FontConverter();
            // Before version 5 fonts were stored as FontConverter strings and there was no
            // TextFont.
            if(version < 5)
            {
                Config.AxisFont = (Font)fontConverter.ConvertFromString(XmlHelper.LoadElementString(nodeGdi, "AxisFont"));
                Config.LegendFont = (Font)fontConverter.ConvertFromString(XmlHelper.LoadElementString(nodeGdi, "LegendFont"));
            }
            else
            {
                Config.AxisFont = XmlHelper.LoadElementFont(nodeGdi, "AxisFont", Config.AxisFont);
                Config.LegendFont = XmlHelper.LoadElementFont(nodeGdi, "LegendFont", Config.LegendFont);
                Config.TextFont = XmlHelper.LoadElementFont(nodeGdi, "TextFont", Config.TextFont);
            }

            this.printConfig.LoadFromXml(recorderNode);

            // XAxis
            XmlNode nodeXAxis;
            // Before version 6 the XAxis element could sit anywhere below Recorder, so a
            // descendant search is used; later versions store it as a direct child.
            if(version < 6)
                nodeXAxis = recorderNode.SelectSingleNode("descendant::XAxis");
            else
                nodeXAxis = recorderNode["XAxis"];
            if(nodeXAxis != null)
                this.XAxis = Axis.LoadFromXml(nodeXAxis, this, null, version) as XAxis;

            // Graphs
            XmlNode graphsNode = recorderNode.SelectSingleNode("Graphs");
            foreach(XmlNode node in graphsNode.ChildNodes)
                Graph.LoadFromXml(this, node, version);


            // Force color resource refresh
            Graphics gfx = this.CreateGraphics();
            Gdi.CreateResources(Config, gfx, true);
            gfx.Dispose();

            DoLayout();
        }

        #endregion

        #region Misc handlers
        /// <summary>
        /// Shortcuts work only when interaction is allowed: F3 zooms out one level, F4 fully, F5
        /// auto-scales, F6 toggles realtime. While paused, arrow keys along the stacking direction
        /// (or numpad 4/6, 8/2) pan the x axis with a false second argument, and PageUp/PageDown
        /// pan with true. Unhandled keys go to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if(AllowInteraction)
            {
                switch(keyData)
                {
                    case Keys.F3:
                        this.ZoomOutOneLevel();
                        return true;
                    case Keys.F4:
                        this.ZoomOutAll();
                        return true;
                    case Keys.F5:
                        this.AutoScaleAll();
                        return true;
                    case Keys.F6:
                        this.OnRealtime(null, EventArgs.Empty);
                        return true;
                    default:
                        if(!Realtime)
                        {
                            bool bHandled = true;
                            if(IsLayoutHorizontal)
                            {
                                if(keyData == Keys.Left || keyData == Keys.NumPad4)
                                    this.XAxis.Pan(true, false);
                                else if(keyData == Keys.Right || keyData == Keys.NumPad6)
                                    this.XAxis.Pan(false, false);
                                else if(keyData == Keys.PageUp)
                                    this.XAxis.Pan(true, true);
                                else if(keyData == Keys.PageDown)
                                    this.XAxis.Pan(false, true);
                                else
                                    bHandled = false;
                            }
                            else
                            {
                                if(keyData == Keys.Up || keyData == Keys.NumPad8)
                                    this.XAxis.Pan(true, false);
                                else if(keyData == Keys.Down || keyData == Keys.NumPad2)
                                    this.XAxis.Pan(false, false);
                                else if(keyData == Keys.PageUp)
                                    this.XAxis.Pan(true, true);
                                else if(keyData == Keys.PageDown)
                                    this.XAxis.Pan(false, true);
                                else
                                    bHandled = false;
                            }

                            if(bHandled)
                                return true;
                        }
                        break;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        protected ToolStrip toolBar;
        protected ToolStripButton btStartRealtime;
        protected ToolStripButton btStopRealtime;
        protected ToolStripButton btAutoColor;
        protected ToolStripButton btAutoScale;
        protected ToolStripButton btRestoreManualScale;
        protected ToolStripButton btZoomOut;
        protected ToolStripButton btZoomOutAll;
        protected ToolStripDropDownButton btOrientation;

        /// <summary>
        /// Builds the floating toolbar, positioned by hand at the top left rather than docked. Each
        /// button takes its image from LargeToolbar by a fixed index. The orientation button's
        /// image sits at index 4 plus the LayoutType value, and its dropdown items carry their
        /// LayoutType in Tag.
        /// </summary>
        protected void InitializeToolbar()
        {
            toolBar = new ToolStrip();
            toolBar.Dock = DockStyle.None;
            toolBar.Location = new Point(0, 0);
            toolBar.ImageScalingSize = GdiResources.LargeToolbar.ImageSize;
            toolBar.GripStyle = ToolStripGripStyle.Hidden;
            toolBar.AutoSize = true;
            toolBar.Visible = this.Config.ShowToolbar;
            toolBar.SizeChanged += new EventHandler(toolBar_SizeChanged);
            toolBar.Click += new EventHandler(toolBar_Click);
            btStartRealtime = (ToolStripButton)toolBar.Items.Add(Properties.Resources.Recorder_StartRealtime_Descr, GdiResources.LargeToolbar.Images[8], new EventHandler(this.OnStartRealtime));
            btStartRealtime.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btStopRealtime = (ToolStripButton)toolBar.Items.Add(Properties.Resources.Recorder_StopRealtime_Descr, GdiResources.LargeToolbar.Images[9], new EventHandler(this.OnStopRealtime));
            btStopRealtime.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btAutoColor = (ToolStripButton)toolBar.Items.Add(Properties.Resources.Recorder_AutoColor_Descr, GdiResources.LargeToolbar.Images[0], new EventHandler(this.OnAutoColor));
            btAutoColor.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btAutoScale = (ToolStripButton)toolBar.Items.Add(Properties.Resources.Recorder_AutoScale_Descr, GdiResources.LargeToolbar.Images[1], new EventHandler(this.OnAutoScale));
            btAutoScale.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btRestoreManualScale = (ToolStripButton)toolBar.Items.Add(Properties.Resources.Recorder_RestoreManual_Descr, GdiResources.LargeToolbar.Images[10], new EventHandler(this.OnRestoreManualScale));
            btRestoreManualScale.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btZoomOut = (ToolStripButton)toolBar.Items.Add(Properties.Resources.Recorder_ZoomOut_Descr, GdiResources.LargeToolbar.Images[2], new EventHandler(this.OnZoomOut));
            btZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btZoomOutAll = (ToolStripButton)toolBar.Items.Add(Properties.Resources.Recorder_ZoomOutAll_Descr, GdiResources.LargeToolbar.Images[3], new EventHandler(this.OnZoomOutAll));
            btZoomOutAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btOrientation = new ToolStripDropDownButton(Properties.Resources.Recorder_Orientation_Descr, GdiResources.LargeToolbar.Images[4 + (int)LayoutType]);
            btOrientation.DisplayStyle = ToolStripItemDisplayStyle.Image;

            // Orientation buttons
            ToolStripItem item = btOrientation.DropDownItems.Add(Properties.Resources.Recorder_LR, GdiResources.SmallToolbar.Images[0], new EventHandler(this.OnOrientationChange));
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.Tag = LayoutType.LeftToRight;
            item = btOrientation.DropDownItems.Add(Properties.Resources.Recorder_RL, GdiResources.SmallToolbar.Images[1], new EventHandler(this.OnOrientationChange));
            item.Tag = LayoutType.RightToLeft;
            item.ImageScaling = ToolStripItemImageScaling.None;
            item = btOrientation.DropDownItems.Add(Properties.Resources.Recorder_TB, GdiResources.SmallToolbar.Images[2], new EventHandler(this.OnOrientationChange));
            item.Tag = LayoutType.TopToBottom;
            item.ImageScaling = ToolStripItemImageScaling.None;
            item = btOrientation.DropDownItems.Add(Properties.Resources.Recorder_BT, GdiResources.SmallToolbar.Images[3], new EventHandler(this.OnOrientationChange));
            item.Tag = LayoutType.BottomToTop;
            item.ImageScaling = ToolStripItemImageScaling.None;
            toolBar.Items.Add(btOrientation);

            UpdateToolBarButtons();
        }

        /// <summary>
        /// Clicking the toolbar moves focus back to the recorder so keyboard shortcuts keep
        /// working.
        /// </summary>
        private void toolBar_Click(object sender, EventArgs e)
        {
            if(!this.Focused)
                this.Focus();
        }

        private void toolBar_SizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shared by F6 and the x-axis menu item: it toggles the user's realtime choice.
        /// </summary>
        private void OnRealtime(object sender, EventArgs e)
        {
            if(this.Realtime)
                OnStopRealtime(sender, e);
            else
                OnStartRealtime(sender, e);
        }

        private void OnStartRealtime(object sender, EventArgs e)
        {
            this.Realtime = true;
        }

        private void OnStopRealtime(object sender, EventArgs e)
        {
            this.Realtime = false;
        }

        private void OnAutoColor(object sender, EventArgs e)
        {
            AutoColorChannels();
        }

        private void OnZoomOut(object sender, EventArgs e)
        {
            ZoomOutOneLevel();
        }

        private void OnZoomOutAll(object sender, EventArgs e)
        {
            ZoomOutAll();
        }

        private void OnAutoScale(object sender, EventArgs e)
        {
            AutoScaleAll();
        }

        private void OnRestoreManualScale(object sender, EventArgs e)
        {
            RestoreManualScale();
        }

        /// <summary>
        /// Applies the LayoutType stored in the clicked item's Tag and updates the button icon to
        /// match.
        /// </summary>
        private void OnOrientationChange(object sender, EventArgs e)
        {
            ToolStripItem m = sender as ToolStripItem;
            if(m != null)
            {
                LayoutType = (LayoutType)m.Tag;
                btOrientation.Image = GdiResources.LargeToolbar.Images[4 + (int)LayoutType];
            }
        }

        /// <summary>
        /// Without graphs every button is disabled. When locked without interaction allowed the
        /// whole toolbar is disabled, leaving the individual buttons as they were. bIgnoreLayout is
        /// held while button states change so the toolbar's own resizing does not trigger
        /// InternalLayout.
        /// </summary>
        protected void UpdateToolBarButtons()
        {
            if(bLocked && !this.bAllowInteraction)
            {
                toolBar.Enabled = false;
                return;
            }

            bIgnoreLayout = true;
            toolBar.Enabled = true;

            if(Graphs.Count > 0)
            {
                btStartRealtime.Enabled = !Realtime;
                btStopRealtime.Enabled = Realtime;
                btAutoColor.Enabled = true;
                btAutoScale.Enabled = true;
                btZoomOut.Enabled = IsZoomed;
                btZoomOutAll.Enabled = IsZoomed;
                btRestoreManualScale.Enabled = IsManualScaled;
                btOrientation.Enabled = !bLocked;
                btOrientation.Image = GdiResources.LargeToolbar.Images[4 + (int)LayoutType];
            }
            else
            {

                btStartRealtime.Enabled = false;
                btStopRealtime.Enabled = false;
                btAutoColor.Enabled = false;
                btAutoScale.Enabled = false;
                btZoomOut.Enabled = false;
                btZoomOutAll.Enabled = false;
                btRestoreManualScale.Enabled = false;
                btOrientation.Enabled = false;
                btOrientation.Image = GdiResources.LargeToolbar.Images[4 + (int)LayoutType];
            }

            bIgnoreLayout = false;
        }

        #region Markers
        protected bool bAllowGridMarkers = true;
        protected bool bGridMarkersFirstTimeVisible = true;
        /// <summary>
        /// Exactly two grid markers, "X1" at index 0 and "X2" at index 1, created by LayoutMarker;
        /// the index doubles as the marker-grid column passed to UpdateMarkerData.
        /// </summary>
        internal Marker[] gridMarkers = new Marker[2];

        public bool AllowGridMarkers
        {
            get { return bAllowGridMarkers; }
            set
            {
                bAllowGridMarkers = value;
            }
        }

        /// <summary>
        /// Returns the visible marker at the point, checking grid markers before custom ones, or
        /// null.
        /// </summary>
        public Marker GetMarker(Point p, GraphContent content)
        {
            foreach(Marker marker in gridMarkers)
            {
                if(marker != null && marker.Visible && marker.IsOnMarker(p, content))
                    return marker;
            }
            foreach(Marker marker in customMarkers)
            {
                if(marker != null && marker.Visible && marker.IsOnMarker(p, content))
                    return marker;
            }
            return null;
        }

        /// <summary>
        /// Shows or hides both grid markers. X1 follows bFirstVisible, forced off when grid markers
        /// are not allowed. X2 is visible only when X1 is and bNextVisible asks for it. Without
        /// bForce, nothing happens if X1 already has the requested state. It assumes both markers
        /// exist once gridMarkers[0] does.
        /// </summary>
        protected void ShowGridMarkers(bool bFirstVisible, bool bNextVisible, bool bForce)
        {
            if(!AllowGridMarkers)
                bFirstVisible = false;

            if(gridMarkers[0] == null)
                return;

            if(!bForce && gridMarkers[0].Visible == bFirstVisible)
                return;


            // On the first showing the markers are placed at a quarter and three quarters of the
            // width (horizontal) or height. Example: width 800 puts X1 at 200 and X2 at 600.
            if(bFirstVisible && this.bGridMarkersFirstTimeVisible)
            {
                // Set at 25% and 75%
                this.bGridMarkersFirstTimeVisible = false;
                gridMarkers[0].xPixel = IsLayoutHorizontal ? this.Width / 4 : this.Height / 4;
                if(gridMarkers.Length > 1)
                    gridMarkers[1].xPixel = IsLayoutHorizontal ? 3 * this.Width / 4 : 3 * this.Height / 4;
            }

            for(int i = 0; i < gridMarkers.Length; i++)
            {
                Marker marker = gridMarkers[i];
                marker.Visible = (i == 0) ? bFirstVisible : (bFirstVisible) ? bNextVisible : false;
                marker.UpdatePosition(true);

                // If X1 becomes invisible, restore normal legend mode
                if(marker.Name == "X1" && !marker.Visible)
                    UpdateLegends(-1);
            }            


            // Markers going away while the marker grid stays visible refreshes all grid data.
            if(!bFirstVisible)
            {
                if(bNextVisible)
                    this.markerGrid.UpdateAllData();
            }
        }

        /// <summary>
        /// On first call creates X1 and X2, visible only when paused and allowed, with X2 also
        /// needing the marker grid. Both report moves to OnMarkerPositionChanged. Every call then
        /// repositions grid and custom markers.
        /// </summary>
        protected void LayoutMarker()
        {
            if(gridMarkers[0] == null)
            {
                bool bFirstVisible = !Realtime && AllowGridMarkers;

                Marker marker = new Marker(this, "X1");
                marker.CustomCursor = GdiResources.cursors[7];
                marker.PositionChanged += new MarkerPositionChanged(OnMarkerPositionChanged);
                marker.Visible = bFirstVisible;
                gridMarkers[0] = marker;

                marker = new Marker(this, "X2");
                marker.CustomCursor = GdiResources.cursors[8];
                marker.PositionChanged += new MarkerPositionChanged(OnMarkerPositionChanged);
                marker.Visible = bFirstVisible && IsMarkerGridVisible;
                gridMarkers[1] = marker;
            }

            for(int i = 0; i < gridMarkers.Length; i++)
            {
                Marker marker = gridMarkers[i];
                marker.UpdatePosition(true);
            }

            foreach(Marker customMarker in customMarkers)
                customMarker.UpdatePosition(true);
        }

        /// <summary>
        /// Moving X1 drives the legend values. While the marker grid is visible, the marker's index
        /// in gridMarkers selects which grid column receives the timestamp and scale position.
        /// </summary>
        private void OnMarkerPositionChanged(Marker marker, int xPixel, long timestamp, double scalePos, bool bInteractive)
        {
            if(marker.Name == "X1")
                UpdateLegends(timestamp, scalePos);

            if(IsMarkerGridVisible)
            {
                int channelIndex = Array.IndexOf(gridMarkers, marker);
                this.markerGrid.UpdateMarkerData(channelIndex, timestamp, scalePos);
            }
        }

        /// <summary>
        /// Converts a control pixel to a position along the x axis and updates all legends.
        /// Non-negative values are made relative to the first graph's content (its Left or Top by
        /// orientation). Negative values such as -1 and -2 are passed on unchanged, so
        /// PixelToScalePosition receives them as they are.
        /// </summary>
        public void UpdateLegends(int xPixel)
        {
            if(this.LegendStyle == LegendStyle.Invisible || this.XAxis == null)
                return;

            if(xPixel >= 0 && this.Graphs.Count > 0)
            {
                if(IsLayoutHorizontal)
                    xPixel -= this.Graphs[0].content.Left;
                else
                    xPixel -= this.Graphs[0].content.Top;
            }

            long timestamp;
            double scalePos;
            this.XAxis.PixelToScalePosition(xPixel, out timestamp, out scalePos);
            UpdateLegends(timestamp, scalePos);
        }

        protected void UpdateLegends(long timestamp, double scalePos)
        {
            if(this.LegendStyle == LegendStyle.Invisible)
                return;

            // Dereferences graph.legend for every graph, so each graph is expected to have a
            // legend whenever legends are not invisible.
            foreach(Graph graph in Graphs)
                graph.legend.UpdateLegend(timestamp, scalePos, false);
        }


        /// <summary>
        /// Repositions only visible markers, with the false argument where layout passes true.
        /// </summary>
        public void RefreshMarkers()
        {
            foreach(Marker marker in gridMarkers)
            {
                if(marker != null && marker.Visible)
                    marker.UpdatePosition(false);
            }
            foreach(Marker customMarker in customMarkers)
                if(customMarker != null && customMarker.Visible)
                    customMarker.UpdatePosition(false);
        }
        #endregion

        #region LegendStyle

        /// <summary>
        /// Stores the flag. When X1 is hidden, legends switch mode: -1 when values are turned off
        /// and -2 when turned on. With X1 shown, the legends keep following the marker.
        /// </summary>
        public bool ShowValuesInLegend
        {
            get { return this.graphManConfig.ShowValuesInLegend; }
            set
            {
                graphManConfig.ShowValuesInLegend = value;
                Marker marker = gridMarkers[0];
                if(marker != null)
                {
                    if(!value && !marker.Visible)
                        UpdateLegends(-1);

                    if(value && !marker.Visible)
                        UpdateLegends(-2);
                }
            }
        }

        /// <summary>
        /// Invisible legends are reported as Transparent whenever realtime is not effectively
        /// running (paused or suspended), so values stay readable while the user inspects data.
        /// </summary>
        public LegendStyle LegendStyle
        {
            get
            {
                if(Config.LegendStyle == LegendStyle.Invisible && !bRealTime)
                    return LegendStyle.Transparent;

                return Config.LegendStyle;
            }
        }
        #endregion

        #region Custom markers
        /// <summary>
        /// Markers added by callers; they are repositioned with the grid markers and disposed with
        /// the recorder, but do not notify OnMarkerPositionChanged.
        /// </summary>
        protected List<Marker> customMarkers = new List<Marker>();
        public Marker AddCustomMarker(string name)
        {
            Marker marker = new Marker(this, name);
            customMarkers.Add(marker);
            return marker;
        }
        /// <summary>
        /// The marker is removed and disposed, so the caller must not use it afterwards.
        /// </summary>
        public void RemoveCustomMarker(Marker customMarker)
        {
            customMarkers.Remove(customMarker);
            customMarker.Dispose();
        }
        #endregion

        protected OverlayWindowManager overlayManager;

        /// <summary>
        /// Creates and returns a control which can be used to show data in a floating window.
        /// This window is faster than control invalidation, however it does not paint background
        /// So one must use "overlayRect" to present correct painting position
        /// </summary>
        /// <param name="overlayRect">Rectangle in Panel client coordinates, defines overlay position on monitor. Recorder must be visible at that position</param>
        /// <param name="paintHandler">OnPaint handler of overlay window. Use overlayRect to draw (again: DO not draw background)</param>
        public OverlayWindow CreateOverlayWindow(Rectangle overlayRect, PaintEventHandler paintHandler)
        {
            return this.overlayManager.CreateOverlayWindow(overlayRect, paintHandler);
        }

        /// <summary>
        /// Repaints legends without re-laying them out; graphs without a legend are skipped.
        /// </summary>
        protected void InvalidateLegends()
        {
            foreach(Graph graph in Graphs)
            {
                if(graph.legend != null)
                    graph.legend.Invalidate(false);
            }
        }

        #region RealTime feature
        /// <summary>
        /// Windows Forms timer, so ticks arrive on the UI thread and may safely set Realtime.
        /// </summary>
        private Timer idleTimer;
        /// <summary>
        /// Created lazily with a 1000 ms interval and enabled while paused; checks once per second
        /// whether the user has gone idle.
        /// </summary>
        private void StartIdleTimer()
        {
            if(this.idleTimer == null)
            {
                this.idleTimer = new Timer();
                this.idleTimer.Interval = 1000;
                this.idleTimer.Tick += new EventHandler(idleTimer_Tick);
            }
            this.idleTimer.Enabled = true;
        }
        private void StopIdleTimer()
        {
            if(this.idleTimer != null)
                this.idleTimer.Enabled = false;
        }

        /// <summary>
        /// Once the reported idle time exceeds the global MaxIdleTime, the recorder switches back
        /// to realtime, which in turn stops this timer.
        /// </summary>
        private void idleTimer_Tick(object sender, EventArgs e)
        {
            if(bDisposed)
                return;
            int idleSeconds = IdleTimer.GetIdleSeconds();
            if(idleSeconds > Preferences.GraphMan.MaxIdleTime.TotalSeconds)
                Realtime = true;
        }
        #endregion

        #region IView implementation

        /// <summary>
        /// The host embeds the split container (scroll panel with this control, plus the marker
        /// grid), not this control directly.
        /// </summary>
        public System.Windows.Forms.Control MainControl
        {
            get { return splitContainer; }
        }

        string viewName = Properties.Resources.Recorder;
        public string ViewName
        {
            get { return viewName; }
            set { viewName = value; }
        }

        public string ViewType
        {
            get { return PluginViewType; }
        }

        public bool CanClose
        {
            get { return true; }
        }

        public SortedDictionary<string, EventHandler> ContextMenuEntries
        {
            get { return null; }
        }

        /// <summary>
        /// Play and stop from the host act only while a graph is selected; GraphGetPlay likewise
        /// reports false without a selection.
        /// </summary>
        public void GraphSetPlay(bool play)
        {
            if(this.SelectedGraph != null)
                this.Realtime = play;
        }

        public bool GraphGetPlay()
        {
            return this.SelectedGraph != null && this.Realtime; 
        }

        public void GraphAutoColor()
        {
            this.AutoColorChannels();
        }

        public void GraphAutoScale()
        {
            this.AutoScaleAll();
        }

        public void GraphZoomOut(bool all)
        {
            if(all) this.ZoomOutAll();
            else this.ZoomOutOneLevel();
        }

        /// <summary>
        /// Assigning Config to itself runs the Config setter, which rebuilds resources and
        /// relayouts with the new toolbar flag.
        /// </summary>
        public bool ShowToolbar
        {
            set
            {
                this.Config.ShowToolbar = value;
                this.Config = this.Config;
            }
        }

        /// <summary>
        /// Opens the properties dialog for the whole recorder, with realtime suspended, and
        /// relayouts afterwards; unlike OnShowProperties it does not catch exceptions.
        /// </summary>
        public void ShowProperties(IWin32Window parent)
        {
            SuspendRealTime();

            PropertiesForm form = new PropertiesForm();
            form.LoadDatasource(this, this);
            form.ShowDialog(parent);
            form.Dispose();
            DoLayout();

            ResumeRealTime();
        }

        private ToolTip toolTip;
        public ToolTip ToolTip
        {
            get { return toolTip; }
        }
        protected void CreateTooltip()
        {
            // Zero delays and no fading make the tooltip appear immediately, without the default
            // animation.
            toolTip = new ToolTip();
            toolTip.InitialDelay = 0;
            toolTip.AutoPopDelay = 0;
            toolTip.UseFading = false;
            toolTip.UseAnimation = false;
        }

        /// <summary>
        /// AllowInteraction reads true whenever the recorder is not locked; this flag matters only
        /// while Locked is set.
        /// </summary>
        private bool bAllowInteraction = true; // Can be used by executive to temporariliy disallow (a portion of) user interaction
        public bool AllowInteraction
        {
            get { return bAllowInteraction || !bLocked; }
            set
            {
                bAllowInteraction = value;
                UpdateToolBarButtons();
            }
        }
        #endregion

        #region Printing

        /// <summary>
        /// Prints by reusing the screen code. It swaps in printer resources, resizes the control to
        /// printRect and scales fixed graph sizes by the size ratio. It then lays out against the
        /// printer Graphics, paints background, graphs, grid markers and x axis, and finally
        /// restores the original fixed sizes. Example: old height 500, print height 1000 gives
        /// factor 2, so a forced 120 becomes 240 for the printout. Screen resources and layout come
        /// back in PostPrint.
        /// </summary>
        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            // We delegate printing to each individual control

            // We need to create new resources 
            CreatePrintResources(printGfx);

            // First resize ourselves so our subcontrols are correctly resized
            Size oldSize = Size;
            Bounds = printRect;

            // Scale fixed heights
            float f = IsLayoutHorizontal ? ((float)this.Height / oldSize.Height) : ((float)this.Width / oldSize.Width);
            // The original forced sizes are saved by list position so they can be restored after
            // printing.
            int[] fixedHeights = Graphs.ConvertAll(graph => graph.forcedHeight).ToArray();
            ScaleFixedHeights(f);
            
            // Now perform layout
            InternalLayout(printGfx);


            // Start painting

            // Background is custom, painted here
            printGfx.FillRectangle(Gdi.brushBackground, printRect);

            // Paint all graphs (this includes legends / axis)
            foreach(Graph g in Graphs)
                g.Print(printGfx);

            // Paint grid with markers
            for(int i = 0; i < gridMarkers.Length; i++)
                if(gridMarkers[i] != null)
                    gridMarkers[i].Print(printGfx);

            // Paint xaxis- it's not a control so we need to explicitly call this
            if(XAxis != null)
                this.XAxis.Print(printGfx);


            // Restore fixed heights
            for(int i = 0; i < fixedHeights.Length; i++)
                Graphs[i].forcedHeight = fixedHeights[i];
        }

        /// <summary>
        /// Runs after printing: rebuilds screen resources and lays out again for the on-screen
        /// size.
        /// </summary>
        protected override void PostPrint()
        {
            base.PostPrint();

            // Restore normal resources
            RestoreResources();

            DoLayout();
        }

        /// <summary>
        /// Derives a print configuration from a clone of Config. The chart fill becomes a two-stop
        /// blend of the same chart colour, that is a flat fill. Axis, grid and background colours
        /// come from the print settings, and each signal colour is passed through EnsureVisibility
        /// against the chart colour. Resources are built with the printer Graphics so measurements
        /// match the printer.
        /// </summary>
        private void CreatePrintResources(Graphics printGfx)
        {
            PrefGraphMan config = Config.Clone();
            config.BackgroundColor = printConfig.BackColor;
            config.BackColor = new ColorBlend(2);
            config.BackColor.Colors[0] = printConfig.ChartColor;
            config.BackColor.Colors[1] = printConfig.ChartColor;
            config.BackColor.Positions[0] = 0f;
            config.BackColor.Positions[1] = 1f;
            config.AxisColor = printConfig.AxisColor;
            config.GridColor = printConfig.GridLinesColor;
            for(int i = 0; i < config.SignalColors.Length; i++)
                config.SignalColors[i] = PrintHelper.EnsureVisibility(config.SignalColors[i], printConfig.ChartColor);
            // Store new resources
            Gdi.CreateResources(config, printGfx /* Must use printer gfx ! */, printConfig.AllowTransparent);

            // Tell all graphs to switch to new resources
            foreach(Graph graph in Graphs)
                graph.content.UpdateGdiResources();
        }

        /// <summary>
        /// Rebuilds resources from Config with a screen Graphics and pushes them to every graph
        /// content, undoing CreatePrintResources.
        /// </summary>
        private void RestoreResources()
        {
            using(Graphics gfx = this.CreateGraphics())
                Gdi.CreateResources(Config, gfx, true);

            // Tell all graphs to switch to new resources
            foreach(Graph graph in Graphs)
                graph.content.UpdateGdiResources();
        }

        /// <summary>
        /// Only forced sizes are scaled; unforced graphs get their share again from the new size
        /// during layout. Results are truncated toward zero.
        /// </summary>
        private void ScaleFixedHeights(float scaleFactor)
        {
            foreach(Graph graph in Graphs)
            {
                if(graph.forcedHeight > 0)
                    graph.forcedHeight = (int)(graph.forcedHeight * scaleFactor);
            }
        }
        #endregion
    }
}
