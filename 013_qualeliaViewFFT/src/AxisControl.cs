/*
 * Provides the shared on-screen behaviour of an axis strip. It paints the parent axis's layout and
 * shows a five-button zoom overlay while the cursor hovers over it. Left drags pan, overlay
 * presses and timer ticks zoom, and the middle button and mouse wheel auto-scale and zoom; right
 * clicks open a context menu. Subclasses decide what auto-scale, pan and zoom change through the
 * abstract AutoScale, Pan and Zoom members, and they supply the parent Axis and its menu. After a
 * successful scale change, OnScaleChange pushes the result to the Manager. Pan state lives from
 * left mouse down to left mouse up, and zoom-button state from ZoomDown to ZoomUp.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace qualelia.View.FFT
{
    /// <summary>
    ///   Base control for axis displays.
    /// </summary>
    [ToolboxItem(false)]
    abstract class AxisControl : qualelia.View.Utility.CustomPrintControlChild, IMouseWheelHandler
    {
        #region " Data what else "

        /// <summary>
        /// Each list holds four frames cut from one resource strip in the static constructor;
        /// OnPaint uses the frames in pairs of normal and pressed appearance.
        /// </summary>
        private static ImageList zoom_ar_hor = new ImageList();
        private static ImageList zoom_ar_ver = new ImageList();
        private static ImageList zoom_x2_hor = new ImageList();
        private static ImageList zoom_x2_ver = new ImageList();
        private static ImageList zoom_center = new ImageList();

        static AxisControl()
        {
            zoom_ar_hor.Tag = Properties.Resources.zoom_ar_hor;
            zoom_ar_ver.Tag = Properties.Resources.zoom_ar_ver;
            zoom_x2_hor.Tag = Properties.Resources.zoom_x2_hor;
            zoom_x2_ver.Tag = Properties.Resources.zoom_x2_ver;
            zoom_center.Tag = Properties.Resources.zoom_center;
            // Tag only carries the strip from the assignments above into this loop and is cleared
            // once read. Each frame is a quarter of the strip's width, so a 64-pixel-wide strip
            // yields four 16-pixel images.
            foreach (ImageList il in new ImageList[] {
                zoom_ar_hor, zoom_ar_ver,
                zoom_x2_ver, zoom_x2_hor,
                zoom_center})
            {
                il.ColorDepth = ColorDepth.Depth32Bit;
                Image strip = (Image)il.Tag;
                il.Tag = null;
                il.ImageSize = new Size(strip.Width / 4, strip.Height);
                il.Images.AddStrip(strip);
            }
        }

        /// <summary>
        /// Repeats every 75 ms while the zoom-in or zoom-out button is held, and each tick applies
        /// one zoom step in zoomTimer_Tick.
        /// </summary>
        private Timer zoomTimer;

        #endregion



        #region " Properties "

        // The parent object that holds the properties of this control.
        internal abstract Axis Parent { get; }

        // Creates the context menu of this axis.
        internal abstract ContextMenuStrip CreateMenu();

        // Scales the axis automatically.
        internal abstract bool AutoScale(Graphics gfx, ref bool fullLayReq);

        // Moves the axis scale by the given pixel distance.
        internal abstract bool Pan(int pixFrom, int pixTo, Graphics gfx, ref bool fullLayReq);

        // Zooms the axis scale around the given center.
        internal abstract bool Zoom(double fctZoomCenter, float fctZoom, Graphics gfx, ref bool fullLayReq);

        // Pixel lower boundary.
        public int PixelMin
        {
            // Horizontal axes start at the left edge (0) and vertical axes at the bottom edge
            // (Height - 1), so values grow to the right and upward. Flipped swaps to the opposite
            // edge; for a 200-pixel-wide flipped horizontal axis this is 199.
            get {
                return
                  (Parent.Layout.Align == Alignment.Horizontal) ?
                  (Parent.Layout.Flipped ? this.Width - 1 : 0) :
                  (Parent.Layout.Flipped ? 0 : this.Height - 1);
            }
        }

        // Pixel upper boundary.
        public int PixelMax
        {
            get {
                return
                  (Parent.Layout.Align == Alignment.Horizontal) ?
                  (Parent.Layout.Flipped ? 0 : this.Width - 1) :
                  (Parent.Layout.Flipped ? this.Height - 1 : 0);
            }
        }

        // Coordinate position one after PixelMin
        public int PixelPastMin(int offset)
        {
            // Steps offset pixels outward beyond PixelMin, away from the scale. For an unflipped
            // horizontal axis, offset 3 gives -3; for a flipped one of width 200 it gives 202.
            // PixelPastMax mirrors this at the other end.
            return
              (Parent.Layout.Align == Alignment.Horizontal) ?
              (Parent.Layout.Flipped ? this.Width - 1 + offset : -offset) :
              (Parent.Layout.Flipped ? -offset : this.Height - 1 + offset);
        }

        // Coordinate position one after PixelMax
        public int PixelPastMax(int offset)
        {
            return
              (Parent.Layout.Align == Alignment.Horizontal) ?
              (Parent.Layout.Flipped ? -offset : this.Width - 1 + offset) :
              (Parent.Layout.Flipped ? this.Height - 1 + offset : -offset);
        }

        // The scale range in pixels.
        public int PixelRange
        {
            // One less than the length along the axis, e.g. 199 for a 200-pixel-wide horizontal
            // axis; HandleMouseWheel divides by it.
            get { return Math.Abs(PixelMax - PixelMin); }
        }

        // The local width of this control
        public int LocalWidth
        {
            get {
                // Length of the client area along the axis direction: its width when horizontal,
                // its height when vertical.
                return (Parent.Layout.Align == Alignment.Horizontal) ?
                  this.ClientRectangle.Width : this.ClientRectangle.Height;
            }
        }

        // Set local width of this control
        public int SetLocaLWidth(int value)
        {
            // Sets the dimension across the axis, which is the height for a horizontal axis and
            // the width for a vertical one, and returns value unchanged.
            if (Parent.Layout.Align == Alignment.Horizontal) {
                this.Height = value;
            }
            else {
                this.Width = value;
            }
            return value;
        }

        // Checks if the (parent) axis is still panning.
        public bool IsPanning()
        {
            return panning;
        }

        #endregion



        #region " Constructor "

        public AxisControl(FFTView view)
          : base(view)
        {
            // Required for OnDragEnter and OnDragDrop to be raised, so that curves can be dropped
            // onto the axis.
            this.AllowDrop = true;
            // Control style.
            this.SetStyle(
              ControlStyles.UserPaint |
              ControlStyles.ResizeRedraw |
              ControlStyles.AllPaintingInWmPaint |
              ControlStyles.DoubleBuffer, true);
            // Zoom timer.
            zoomTimer = new Timer();
            // Ticks only start while a zoom arrow is held (see ZoomDown). A press shorter than
            // this interval is released before the first tick and zooms nothing.
            zoomTimer.Interval = 75;
            zoomTimer.Tick += new EventHandler(zoomTimer_Tick);
        }

        #endregion



        #region " Zoom handling "

        /// <summary>
        /// bZoom is true while the overlay is shown; the other flags record which overlay button
        /// the current left press started on.
        /// </summary>
        bool bZoom, bZoomIn, bZoomOut, bDiv2, bMul2, bAuto;
        Rectangle rZoom,
                  rAuto,
                  rDiv2,
                  rMul2,
                  rZoomIn,
                  rZoomOut;
        /// <summary>
        /// Image lists picked in OnPaint to match the current alignment.
        /// </summary>
        ImageList lZoom, lX2;
        /// <summary>
        /// True from a left press on an overlay button until the matching left release; while it is
        /// set, OnMouseMove skips its hover updates.
        /// </summary>
        bool zooming = false;


        /// <summary>
        /// Records every button rectangle containing the press point and starts repeat zooming for
        /// the arrows. Returns false when no button was hit, so OnMouseDown falls back to panning.
        /// </summary>
        private bool ZoomDown(Point location)
        {
            bZoomOut = rZoomOut.Contains(location);
            bZoomIn = rZoomIn.Contains(location);
            bDiv2 = rDiv2.Contains(location);
            bMul2 = rMul2.Contains(location);
            bAuto = rAuto.Contains(location);
            if (bZoomIn || bZoomOut) {
                zoomTimer.Start();
            }
            return bZoomOut || bZoomIn || bDiv2 || bMul2 || bAuto;
        }

        /// <summary>
        /// Auto and the two x2 buttons act only when the release lands inside the same button that
        /// was pressed, so dragging off cancels. The arrow buttons act only through timer ticks and
        /// do nothing here.
        /// </summary>
        private void ZoomUp(Point location)
        {
            zooming = false;
            if (bZoomIn || bZoomOut) {
                zoomTimer.Stop();
            }
            if (Parent.AllowMouseEvents()) {
                if (bAuto && rAuto.Contains(location)) {
                    DoAutoScale();
                }
                else if (bMul2 && rMul2.Contains(location)) {
                    // Mul2 passes factor 0.5 and Div2 passes 2, both centred at the middle of the
                    // axis (0.5).
                    DoCenterZoom(0.5, 0.5F);
                }
                else if (bDiv2 && rDiv2.Contains(location)) {
                    DoCenterZoom(0.5, 2F);
                }
            }
            // Cleared after acting so that the next paint shows every button unpressed.
            bZoomOut = bZoomIn = bDiv2 = bMul2 = bAuto = false;
            Invalidate();
        }

        #endregion



        #region " Event processing "

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics gfx = e.Graphics;
            // Render the actual axis.
            Parent.Layout.Paint(gfx, this.ClientRectangle);
            // Render the zoom overlay.
            if (this.bZoom) {
                lZoom = (Parent.Layout.Align == Alignment.Horizontal) ? zoom_ar_hor : zoom_ar_ver;
                lX2 = (Parent.Layout.Align == Alignment.Horizontal) ? zoom_x2_hor : zoom_x2_ver;
                // Frame pairs: the x2 and arrow lists use frames 0/1 for Div2 and ZoomOut and 2/3
                // for ZoomIn and Mul2. The centre strip uses 0/1 when horizontal and 2/3 when
                // vertical. The second frame of each pair is shown while that button is pressed.
                int offs = (Parent.Layout.Align == Alignment.Horizontal) ? 0 : 2;
                gfx.DrawImageUnscaled(lX2.Images[bDiv2 ? 1 : 0], rDiv2.Location);
                gfx.DrawImageUnscaled(lZoom.Images[bZoomOut ? 1 : 0], rZoomOut.Location);
                gfx.DrawImageUnscaled(lZoom.Images[bZoomIn ? 3 : 2], rZoomIn.Location);
                gfx.DrawImageUnscaled(lX2.Images[bMul2 ? 3 : 2], rMul2.Location);
                gfx.DrawImageUnscaled(zoom_center.Images[bAuto ? offs + 1 : offs], rAuto.Location);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Re-layout the zoom overlay.
            if (Parent.Layout.Align == Alignment.Horizontal) {
                // Five buttons with four one-pixel gaps between them. With 16-pixel arrow and x2
                // frames and a 12-pixel centre frame, w is 80, so on a 300-pixel-wide axis the
                // strip starts at x = 218, two pixels from the right edge. The order is Div2,
                // ZoomOut, Auto, ZoomIn, Mul2.
                int w = 2 * zoom_ar_hor.ImageSize.Width + 2 * zoom_x2_hor.ImageSize.Width + zoom_center.ImageSize.Width + 4;
                rZoom = new Rectangle(
                  this.Width - w - 2,
                  (this.Height - zoom_ar_hor.ImageSize.Height) / 2,
                  w,
                  zoom_ar_hor.ImageSize.Height);
                rDiv2 = new Rectangle(
                  rZoom.X,
                  rZoom.Y,
                  zoom_x2_hor.ImageSize.Width,
                  zoom_x2_hor.ImageSize.Height);
                rZoomOut = new Rectangle(
                  rDiv2.Right + 1,
                  rZoom.Y,
                  zoom_ar_hor.ImageSize.Width,
                  zoom_ar_hor.ImageSize.Height);
                // The centre frame can differ in height from the arrows, so it is centred within
                // the strip height.
                rAuto = new Rectangle(
                  rZoomOut.Right + 1,
                  rZoom.Y + (rZoom.Height - zoom_center.ImageSize.Height) / 2,
                  zoom_center.ImageSize.Width,
                  zoom_center.ImageSize.Height);
                rZoomIn = new Rectangle(
                  rAuto.Right + 1,
                  rZoom.Y,
                  rZoomOut.Width,
                  rZoomOut.Height);
                rMul2 = new Rectangle(
                  rZoomIn.Right + 1,
                  rZoom.Y,
                  rDiv2.Width,
                  rDiv2.Height);
                // Once the buttons are placed, the hover area is stretched to the full control
                // height, so the overlay shows anywhere across the axis at that position.
                rZoom.Y = 0;
                rZoom.Height = this.Height;
            } else {
                // The vertical layout stacks the same five buttons top to bottom as Mul2, ZoomIn,
                // Auto, ZoomOut, Div2, starting two pixels below the top edge and centred
                // horizontally. rZoom then widens to the full control width.
                int h = 2 * zoom_ar_ver.ImageSize.Height + 2 * zoom_x2_ver.ImageSize.Height + zoom_center.ImageSize.Height + 4;
                rZoom = new Rectangle(
                  (this.Width - zoom_ar_ver.ImageSize.Width) / 2, 2,
                  zoom_ar_ver.ImageSize.Width,
                  h);
                rMul2 = new Rectangle(
                  rZoom.X,
                  rZoom.Y,
                  zoom_x2_ver.ImageSize.Width,
                  zoom_x2_ver.ImageSize.Height);
                rZoomIn = new Rectangle(
                  rZoom.X,
                  rMul2.Bottom + 1,
                  zoom_ar_ver.ImageSize.Width,
                  zoom_ar_ver.ImageSize.Height);
                rAuto = new Rectangle(
                  rZoom.X + (rZoom.Width - zoom_center.ImageSize.Width) / 2,
                  rZoomIn.Bottom + 1,
                  zoom_center.ImageSize.Width,
                  zoom_center.ImageSize.Height);
                rZoomOut = new Rectangle(
                  rZoom.X,
                  rAuto.Bottom + 1,
                  rZoomIn.Width,
                  rZoomIn.Height);
                rDiv2 = new Rectangle(
                  rZoom.X,
                  rZoomOut.Bottom + 1,
                  rMul2.Width,
                  rMul2.Height);
                rZoom.X = 0;
                rZoom.Width = this.Width;
            }
            // Called after the rectangles are recomputed, so the invalidation that ResizeRedraw
            // triggers in the base handler paints with the new positions.
            base.OnResize(e);
        }

        #endregion


        /// <summary>
        /// The factors 0.9 and 10/9 are reciprocal, so one zoom-in tick followed by one zoom-out
        /// tick restores the original range (0.9 × 10/9 = 1). Ticks are ignored while the axis
        /// refuses mouse events.
        /// </summary>
        private void zoomTimer_Tick(object sender, EventArgs e)
        {
            if (Parent.AllowMouseEvents()) {
                if (bZoomIn) {
                    DoCenterZoom(0.5, 0.9F);
                }
                else if (bZoomOut) {
                    DoCenterZoom(0.5, 10F / 9F);
                }
            }
        }


        #region " Panning "

        /// <summary>
        /// Set when a pan step needed a relayout, so that the final OnScaleChange at mouse up takes
        /// the full-layout branch.
        /// </summary>
        bool panLayReq = false;
        bool panning = false;
        /// <summary>
        /// Created at left mouse down and disposed at left mouse up; every Pan and layout call
        /// during the drag uses it.
        /// </summary>
        Graphics panGfx;
        int pixFrom, pixTo;

        protected void DoAutoScale()
        {
            bool layReq = false;
            // A graphics context for the whole screen (window handle zero) serves the scale and
            // layout calls and is disposed when done. OnScaleChange runs only if AutoScale reports
            // a change.
            using (Graphics gfx = Graphics.FromHwnd(IntPtr.Zero)) {
                if (AutoScale(gfx, ref layReq)) {
                    OnScaleChange(gfx, layReq);
                }
            }
        }

        private void DoCenterZoom(double fctZoomCenter, float fctZoom)
        {
            bool layReq = false;
            using (Graphics gfx = Graphics.FromHwnd(IntPtr.Zero)) {
                if (Zoom(fctZoomCenter, fctZoom, gfx, ref layReq)) {
                    OnScaleChange(gfx, layReq);
                }
            }
        }

        /// <summary>
        /// During a drag, only the layout of the opposite alignment is redone right away. Paint
        /// data and invalidation wait for mouse up, where panLayReq selects the full-layout branch
        /// of OnScaleChange.
        /// </summary>
        private void OnPanLayReq(Graphics gfx)
        {
            // Update the complete layout on this axis (right click menu update)
            Alignment al = Parent.Layout.Align == Alignment.Horizontal ? Alignment.Vertical : Alignment.Horizontal;
            Parent.Manager.LayoutManager.DoLayout(gfx, al);
            panLayReq = true;
        }

        /// <summary>
        /// With layReq, the layouts of the opposite alignment are rebuilt and paint data is
        /// recomputed with a null argument before the manager invalidates that alignment. Otherwise
        /// only this axis's paint data is refreshed and the chart repainted. Markers are updated in
        /// both cases.
        /// </summary>
        private void OnScaleChange(Graphics gfx, bool layReq)
        {
            if (layReq) {
                // Update the complete layout on this axis.
                Alignment al = Parent.Layout.Align == Alignment.Horizontal ? Alignment.Vertical : Alignment.Horizontal;
                Parent.Manager.LayoutManager.DoLayout(gfx, al);
                Parent.Manager.CalcPaintData(null);

                // A lot needs repainting, so mark it as invalid.
                Parent.Manager.Invalidate(al);
            }
            else {
                // Update the paint data of this axis.
                Parent.Manager.CalcPaintData(Parent);
                // A lot needs repainting, so mark it as invalid.
                Parent.Manager.Chart.Invalidate();
            }
            Parent.Manager.MarkerManager.Update();
        }

        #endregion


        #region " Events "

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            Parent.Manager.ProcessKeyUp(e);
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            Parent.Manager.SetDragStrings(drgevent);
            base.OnDragEnter(drgevent);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            Parent.Manager.DropCurve(Parent);
            base.OnDragDrop(drgevent);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // While the cursor is over this axis, the manager holds it as the wheel target;
            // OnMouseLeave clears it again.
            Parent.Manager.MouseWheelHandler = this;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            Parent.Manager.MouseWheelHandler = null;
            // Leaving hides the overlay, because OnMouseMove no longer receives the cursor to do
            // so.
            if (bZoom) {
                // Turn off the zoom overlay.
                bZoom = false;
                Invalidate();
            }
            base.OnMouseLeave(e);
        }

        // Mouse down
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!this.Focused) {
                this.Focus();       // Change focus to this axis.
            }
            if (e.Button == MouseButtons.Left) {
                // A press on an overlay button starts a zoom gesture; any other left press starts
                // panning if the axis allows mouse events.
                if (bZoom && ZoomDown(e.Location)) {
                    zooming = true;
                    Invalidate();
                }
                else {
                    // Prefere panning over showing a tooltip.
                    this.panning = this.Parent.AllowMouseEvents();
                    if (this.panning) {
                        // Stays set for the whole drag and is cleared at mouse up.
                        Parent.Manager.AbManager.IgnoreFactorUpdate = true;
                        this.panGfx = this.CreateGraphics();
                        if (Parent.Layout.Align == Alignment.Horizontal) {
                            this.Cursor = Cursors.NoMoveHoriz;
                            // Only the coordinate along the axis matters for panning.
                            pixFrom = e.X;
                        }
                        else {
                            this.Cursor = Cursors.NoMoveVert;
                            pixFrom = e.Y;
                        }
                    }
                }
            }
            base.OnMouseDown(e);
        }

        // Mouse moved
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (panning) {
                // We're panning, so execute it.
                bool mLayReq = false;
                // Each move pans by the distance since the previous move and then advances
                // pixFrom. Pressing at x = 100 and moving to 104 then 110 gives Pan(100, 104) and
                // Pan(104, 110).
                pixTo = (Parent.Layout.Align == Alignment.Horizontal) ? e.X : e.Y;
                this.Pan(pixFrom, pixTo, this.panGfx, ref mLayReq);
                if (mLayReq) OnPanLayReq(panGfx);
                pixFrom = pixTo;
            }
            else if (!zooming) {
                // Highlight the zoom overlay canvas if the cursor is over it.
                bool bZoomNew = Parent.AllowMouseEvents() && rZoom.Contains(e.Location);
                // Invalidates only when the hover state flips, not on every move.
                if (bZoom != bZoomNew) {
                    bZoom = bZoomNew;
                    Invalidate();
                }
            }
            base.OnMouseMove(e);
        }

        // Mouse up
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) {
                if (zooming) {
                    ZoomUp(e.Location);
                }
                else if (panning) {
                    // Panning mode is finished, so destruct it.
                    Parent.Manager.AbManager.IgnoreFactorUpdate = false;
                    // Finishes the drag with a single OnScaleChange that carries the accumulated
                    // panLayReq. It runs before panGfx is disposed, because OnScaleChange still
                    // draws on it.
                    OnScaleChange(panGfx, panLayReq);
                    panGfx.Dispose();
                    this.Cursor = Cursors.Arrow;
                    panLayReq = false;
                    panning = false;
                }
            }
            else if (e.Button == MouseButtons.Right) {
                ContextMenuStrip menu = CreateMenu();
                menu.Closed += delegate(object s, ToolStripDropDownClosedEventArgs a) {
                    // Disposal is posted to the message queue, so it runs after the Closed event
                    // has finished rather than inside it.
                    this.BeginInvoke(new MethodInvoker(menu.Dispose));
                };
                menu.Items.Add(new ToolStripSeparator());
                ToolStripMenuItem it = new ToolStripMenuItem(Properties.Resources.Properties + "...", Properties.Resources.prop, new EventHandler(Parent.Manager.View.OnShowProperties));
                it.Enabled = !Parent.Manager.View.Locked;
                // The axis travels in the item's Tag for OnShowProperties.
                it.Tag = Parent;
                menu.Items.Add(it);
                menu.Show(this.PointToScreen(e.Location));
            }
            else if (e.Button == MouseButtons.Middle && Parent.AllowMouseEvents()) {
                // Middle click auto-scales, subject to AllowMouseEvents like the other gestures.
                this.DoAutoScale();
            }
            base.OnMouseUp(e);
        }

        #endregion


        #region " IMouseWheelHandler Members "

        public void HandleMouseWheel(int delta)
        {
            if (Parent.AllowMouseEvents()) {
                Point pos = this.PointToClient(Cursor.Position);
                int a = PixelMin;
                int b = (Parent.Layout.Align == Alignment.Horizontal) ? pos.X : pos.Y;
                // The zoom centre is the cursor's distance from PixelMin as a fraction of
                // PixelRange. On an unflipped vertical axis 101 pixels high, PixelMin is 100 and
                // PixelRange is 100, so a cursor at y = 25 gives 0.75.
                double fctCenter = ((double)System.Math.Max(a, b) - System.Math.Min(a, b)) / PixelRange;
                // Negative deltas zoom by 0.9 and all others, including zero, by 10/9, the same
                // steps the zoom timer uses.
                float fct = delta < 0 ? 0.9F : 10F / 9F;
                DoCenterZoom(fctCenter, fct);
            }
        }

        #endregion
    }
}
