/*
 * A chart control that paints gridlines and curves taken from an AvCManager and turns mouse input
 * into overlay moves, rubber-band zooms and a context menu. A left press chooses a mode in
 * leftMouseMode, either dragging the overlay under the cursor or drawing a zoom rectangle, and the
 * following move and release events act on that mode. The press point, the alignment and the Shift
 * state are kept in fields so the release can finish what the press started. A release that zooms
 * rescales the base axis and every value axis, checks whether the axis layouts changed, recomputes
 * the curve paint data and then repaints either the whole scope or only the axes and this chart.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using qualelia.Utility;

using qualelia.View;

namespace qualelia.View.selleTro
{
	[ToolboxItem(false)]
	class ScopeChart : Utility.CustomPrintControlChild
	{
        /// <summary>
        /// Supplies the curves, value axes and resources, and the ScopeManager that owns the base
        /// axis, trigger and overlays.
        /// </summary>
        private AvCManager manager;

        //variables used while moving overlays with mouse
        Alignment align;

        //variables used during mouse zoom
        Point pMouseDown;
        /// <summary>
        /// Becomes true the first time the rectangle in the current drag grows past 10 pixels, so
        /// OnRectZoomDrawn is called once per drag.
        /// </summary>
        private bool zoomRectMode;
        /// <summary>
        /// 1 means an overlay is being dragged and 2 means a zoom rectangle is being drawn; it is
        /// set on left press and read on move and release.
        /// </summary>
        private int leftMouseMode;
        private bool shiftOnMouseDown;
        /// <summary>
        /// The last reversible frame drawn, in screen coordinates; Empty means there is nothing to
        /// erase.
        /// </summary>
        Rectangle prevZoomRect;
        /// <summary>
        /// The value OnRectZoomDrawn returned, used to switch the trigger back on if the drag ends
        /// as too small to zoom.
        /// </summary>
        bool trigEnableBeforeZoomRect;

        public ScopeChart(AvCManager manager)
            : base( manager.ScopeManager )
        {
            // Needed so OnDragEnter and OnDragDrop are raised at all.
            AllowDrop = true;
            Cursor = Cursors.Cross;

            // set styles 
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            this.manager = manager;
        }

        /// <summary>
        /// Nothing is drawn when there are no curves. Gridlines come first so the curves are
        /// painted over them, and PaintPlus replaces Paint while the scope is printing.
        /// </summary>
        public void DoPaint(Graphics gfx)
        {
            // paint curves
            if (manager.Curves.Count > 0)
            {
                if (manager.ScopeManager.GeneralSettings.showGridlines)
                {
                    // paint gridlines
                    manager.ScopeManager.BaseAxis.PaintGridLines(gfx);
                    manager.ScopeManager.Trigger.TriggerAxis.PaintGridLines(gfx);
                }

                // paint curves
                if (manager.ScopeManager.Printing)
                    foreach (Curve c in manager.Curves)
                        c.PaintPlus(gfx);
                else
                    foreach (Curve c in manager.Curves)
                        c.Paint(gfx);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DoPaint(e.Graphics);
        }

		/// <summary>
		/// Fills only the invalidated clip area with the chart brush.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// paint the background
            e.Graphics.FillRectangle(manager.Res.chartBrush, e.ClipRectangle);
		}

		protected override void OnPrint(PaintEventArgs e)
		{
			base.OnPrint(e);
		}

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			manager.ScopeManager.SetDragStrings(drgevent);
		}

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            // Passes null, so ScopeManager drops from whatever SetDragStrings stored when the drag
            // entered.
            manager.ScopeManager.DropCurve(null);
        }

        /// <summary>
        /// The overlay hit on left press, kept for the move and release events that follow.
        /// </summary>
        private OverlayWindow olw;

        protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!Focused)
				Focus();

            // An equality test, so Shift only counts when no other modifier is held.
            shiftOnMouseDown = ModifierKeys == Keys.Shift;

            if (e.Button == MouseButtons.Left)
            {
                olw = manager.ScopeManager.OverlayManager.InMovableOverlay(e.Location);
                if (olw != null)
                {
                    //overlay clicked
                    leftMouseMode = 1;
                    align = manager.ScopeManager.OverlayManager.GetAlign(olw);
                }
                else
                {
                    //mouse down on chart for zoom
                    leftMouseMode = 2;
                    zoomRectMode = false;
                    prevZoomRect = Rectangle.Empty;

                    align = manager.ScopeManager.BaseAxis.Layout.Align;
                    // With Shift the anchor is pinned to the cross-axis edge, so the rectangle
                    // spans the full cross extent; for a horizontal base axis a press at (120,45)
                    // is stored as (120,0).
                    if (shiftOnMouseDown)
                    {
                        if (align == Alignment.Horizontal)
                        {
                            pMouseDown = new Point(e.X, 0);
                        }
                        else
                        {
                            pMouseDown = new Point(0, e.Y);
                        }
                    }
                    else pMouseDown = e.Location;
                }

            }
		}

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                //if moving overlay around
                if (leftMouseMode == 1)
                {
                    manager.ScopeManager.OverlayManager.MoveOverlay(olw, (align == Alignment.Horizontal) ? e.X : e.Y, ModifierKeys);
                }

                //if drawing zoomrect
                if (leftMouseMode == 2)
                {
                    //prepare drawing - define corners
                    if (!prevZoomRect.IsEmpty) //erase the previous rect
                    {
                        ControlPaint.DrawReversibleFrame(prevZoomRect, manager.Res.ChartColor, FrameStyle.Thick);
                    }
                    // DrawReversibleFrame works in screen coordinates, so both corners are
                    // converted.
                    Point tl = PointToScreen(pMouseDown);
                    Point br;
                    if (shiftOnMouseDown)
                    {
                        if (align == Alignment.Horizontal)
                        {
                            br = PointToScreen(new Point(e.X, Height));
                        }
                        else br = PointToScreen(new Point(Width, e.Y));
                    }
                    else
                    {
                        br = PointToScreen(e.Location);
                    }
                    Rectangle r = Rectangle.Empty;
                    // Normalizes the corners so width and height stay positive in any drag
                    // direction; tl.X=300 and br.X=200 give X=200 and Width=100.
                    if (tl.X < br.X)
                    {
                        r.X = tl.X;
                        r.Width = br.X - tl.X;
                    }
                    else
                    {
                        r.X = br.X;
                        r.Width = tl.X - br.X;
                    }
                    if (tl.Y < br.Y)
                    {
                        r.Y = tl.Y;
                        r.Height = br.Y - tl.Y;
                    }
                    else
                    {
                        r.Y = br.Y;
                        r.Height = tl.Y - br.Y;
                    }
                    // Clips the frame to the control's screen area so it never draws outside the
                    // chart.
                    r.Intersect(RectangleToScreen(ClientRectangle));

                    // A drag of 10 pixels or less in both directions counts as a click;
                    // prevZoomRect is then cleared so the release does not zoom.
                    if (r.Width > 10 || r.Height > 10)
                    {
                        if (!zoomRectMode)
                        {
                            zoomRectMode = true;
                            trigEnableBeforeZoomRect = manager.ScopeManager.OnRectZoomDrawn();
                        }
                        ControlPaint.DrawReversibleFrame(r, manager.Res.ChartColor, FrameStyle.Thick);
                        prevZoomRect = r;
                    }
                    else prevZoomRect = Rectangle.Empty;
                }
            }
            else if (e.Button == MouseButtons.None)
            {
                // While hovering, the cursor follows the overlay under it and otherwise falls back
                // to the cross; the check avoids reassigning a cursor that is already set.
                OverlayWindow olw = manager.ScopeManager.OverlayManager.InMovableOverlay(e.Location);
                if (olw != null)
                {
                    Cursor = manager.ScopeManager.OverlayManager.GetCursor(olw);
                }
                else if (Cursor != Cursors.Cross)
                {
                    Cursor = Cursors.Cross;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                //if moving overlay around
                if (leftMouseMode == 1)
                {
                    manager.ScopeManager.OverlayManager.OnMouseUp();
                }
                else if (leftMouseMode == 2)
                {
                    // The size test uses the last drawn, clipped screen rectangle, but the zoom
                    // itself uses the unclipped client points from press and release.
                    if (prevZoomRect.Width > 10 || prevZoomRect.Height > 10)
                    {
                        List<AxisValue> valueAxesCopy = manager.ValueAxes;
                        AxisBase baseAxisCopy = manager.ScopeManager.BaseAxis;
                        Point pMouseUp;
                        if (shiftOnMouseDown)
                        {
                            if (align == Alignment.Horizontal)
                            {
                                pMouseUp = new Point(e.X, Height);
                            }
                            else pMouseUp = new Point(Width, e.Y);
                        }
                        else
                        {
                            pMouseUp = e.Location;
                        }

                        // A horizontal base axis takes the X pair and the value axes take the Y
                        // pair; a vertical base axis swaps them.
                        if (align == Alignment.Horizontal)
                        {
                            baseAxisCopy.Zoom(pMouseDown.X, pMouseUp.X);
                            foreach (AxisValue a in valueAxesCopy)
                                a.Zoom(pMouseDown.Y, pMouseUp.Y);
                        }
                        else
                        {
                            baseAxisCopy.Zoom(pMouseDown.Y, pMouseUp.Y);
                            foreach (AxisValue a in valueAxesCopy)
                                a.Zoom(pMouseDown.X, pMouseUp.X);
                        }

                        //if there is a difference: redo axis layout
                        Graphics gA = baseAxisCopy.Control.CreateGraphics();
                        // A layout counts as changed when DoLayout returns a value other than the
                        // control's LocalWidth. Because of the short-circuit OR below, DoLayout is
                        // skipped for the remaining value axes once a change is found.
                        bool layoutChanged = (baseAxisCopy.Layout.DoLayout(gA, baseAxisCopy.CurrentScale) != baseAxisCopy.Control.LocalWidth);
                        gA.Dispose();
                        foreach (AxisValue a in valueAxesCopy)
                        {
                            gA = a.Control.CreateGraphics();
                            layoutChanged = layoutChanged || (a.Layout.DoLayout(gA, a.CurrentScale) != a.Control.LocalWidth);
                            gA.Dispose();
                        }

                        // Curve paint data is recomputed for the new scales before any repaint is
                        // requested.
                        manager.ScopeManager.CalcCurvePaintData(null, false);
                        // A changed axis size needs a full scope layout; otherwise repainting the
                        // axes and this chart is enough.
                        if (layoutChanged)
                        {
                            manager.ScopeManager.DoLayout();
                            manager.ScopeManager.Invalidate(true);
                        }
                        else
                        {
                            baseAxisCopy.Control.Invalidate();
                            foreach (AxisValue a in valueAxesCopy)
                                a.Control.Invalidate();
                            this.Invalidate();
                        }

                        manager.ScopeManager.OnRectZoom();
                    }
                    else if (zoomRectMode)
                    {
                        //zoom rectangle too small
                        //enable trigger
                        //only if trigger was enabled before
                        if (trigEnableBeforeZoomRect)
                            manager.ScopeManager.TriggerEnabled = true;
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                //show context menu
                ContextMenuStrip cms = new ContextMenuStrip();
                ToolStripMenuItem it = new ToolStripMenuItem(Properties.Resources.Properties + "...", selleTro.Properties.Resources.properties_small, manager.ScopeManager.View.OnShowProperties);
                // The item's Tag carries the trigger when the click was inside the trigger overlay
                // and null otherwise, and the item is disabled while the view is locked.
                it.Tag = manager.ScopeManager.OverlayManager.InTriggerOverlay(e.Location) ? manager.ScopeManager.Trigger : null;
                it.Enabled = !manager.ScopeManager.View.Locked;
                cms.Items.Add(it);
                // Disposal is posted with BeginInvoke so the menu is not disposed while its own
                // Closed event is still running.
                cms.Closed += delegate { BeginInvoke(new MethodInvoker(cms.Dispose)); };
                cms.Show(PointToScreen(e.Location));
            }

        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The curve paint data and overlay positions depend on the control size, so both are
            // recomputed after each resize.
            manager.ScopeManager.CalcCurvePaintData(null, false);
            manager.ScopeManager.OverlayManager.UpdateOverlays();
        }

        /// <summary>
        /// Drops the cached paint data of every curve and requests a repaint.
        /// </summary>
        public void Clear()
        {
            foreach (Curve c in manager.Curves)
            {
                c.ClearPaintData();
            }

            Invalidate();
        }
	}
}
