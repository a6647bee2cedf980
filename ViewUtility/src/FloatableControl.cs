/*
 * Provides mouse-driven moving and resizing for a self-painted control. Derived code calls
 * GetResizeAnchor and GetResizeCursor to find and show an edge, then StartResize, DoResize and
 * StopResize, or StartMove, DoMove and StopMove, with mouse points. The start methods store the
 * screen point and Target bounds that both gestures share, and they capture the mouse. Target is
 * the parent form when floating and the control itself otherwise, so the same code moves either a
 * docked control or its window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A control that draws its own frame: it can be moved and resized with the mouse, and when
    /// it is the content of a form of its own (floating) it moves, resizes, closes and minimizes
    /// that form.
    /// </summary>
    public class FloatableControl : Control
    {
        /// <summary>
        /// Width in pixels of the edge strip where a resize can start.
        /// </summary>
        private const int ResizeBorder = 4;
        private bool floating;
        private AnchorStyles resizeAnchor;
        private Point startScreen;
        private Rectangle startBounds;
        private Control moveControl;

        public FloatableControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        /// <summary>True while the control is the content of its own form.</summary>
        protected virtual bool Floating
        {
            get { return floating; }
            set { floating = value; }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Floating means the parent is a form whose only control is this one, and it is
            // re-evaluated whenever the parent changes.
            Floating = Parent is Form && Parent.Controls.Count == 1;
        }

        /// <summary>The control or form moved and resized.</summary>
        private Control Target
        {
            get { return Floating && Parent != null ? Parent : this; }
        }

        public AnchorStyles GetResizeAnchor(Control c, Point p)
        {
            AnchorStyles anc = AnchorStyles.None;
            // Left is tested before right, so on a control narrower than 8 pixels the left edge
            // wins. For example, at width 100 an X of 97 is at least 96 and gives Right; a corner
            // sets two flags.
            if (p.X < ResizeBorder)
                anc |= AnchorStyles.Left;
            else if (p.X >= c.ClientSize.Width - ResizeBorder)
                anc |= AnchorStyles.Right;
            if (p.Y < ResizeBorder)
                anc |= AnchorStyles.Top;
            else if (p.Y >= c.ClientSize.Height - ResizeBorder)
                anc |= AnchorStyles.Bottom;
            return anc;
        }

        public Cursor GetResizeCursor(AnchorStyles anc)
        {
            bool left = (anc & AnchorStyles.Left) != 0, right = (anc & AnchorStyles.Right) != 0;
            bool top = (anc & AnchorStyles.Top) != 0, bottom = (anc & AnchorStyles.Bottom) != 0;
            // Corners are checked before single edges, so Left|Top gives the diagonal cursor and
            // not SizeWE.
            if ((left && top) || (right && bottom))
                return Cursors.SizeNWSE;
            if ((right && top) || (left && bottom))
                return Cursors.SizeNESW;
            if (left || right)
                return Cursors.SizeWE;
            if (top || bottom)
                return Cursors.SizeNS;
            return Cursors.Default;
        }

        public void StartResize(Point p, AnchorStyles anchor)
        {
            resizeAnchor = anchor;
            // p is in this control's client coordinates. Storing it in screen coordinates keeps
            // the deltas valid while Target moves.
            startScreen = PointToScreen(p);
            startBounds = Target.Bounds;
            // Capturing the mouse keeps mouse events coming after the pointer leaves the control.
            Capture = true;
        }

        public void DoResize(Point p)
        {
            Point s = PointToScreen(p);
            int dx = s.X - startScreen.X, dy = s.Y - startScreen.Y;
            Rectangle r = startBounds;
            // Minimum size of 24 by 24 pixels.
            int minW = 2 * ResizeBorder + 16, minH = 2 * ResizeBorder + 16;
            if ((resizeAnchor & AnchorStyles.Left) != 0)
            {
                // Dragging the left edge keeps the right edge fixed. For example, with X 10, width
                // 100 and dx +90, the width becomes max(24, 10) = 24 and X becomes 110 − 24 = 86.
                int w = Math.Max(minW, r.Width - dx);
                r.X = r.Right - w; r.Width = w;
            }
            else if ((resizeAnchor & AnchorStyles.Right) != 0)
                r.Width = Math.Max(minW, r.Width + dx);
            if ((resizeAnchor & AnchorStyles.Top) != 0)
            {
                int h = Math.Max(minH, r.Height - dy);
                r.Y = r.Bottom - h; r.Height = h;
            }
            else if ((resizeAnchor & AnchorStyles.Bottom) != 0)
                r.Height = Math.Max(minH, r.Height + dy);
            Target.Bounds = r;
        }

        public void StopResize()
        {
            resizeAnchor = AnchorStyles.None;
            Capture = false;
        }

        public void StartMove(Control c, Point p)
        {
            moveControl = c;
            // p is in c's coordinates, so a move can start from a child control.
            startScreen = c.PointToScreen(p);
            startBounds = Target.Bounds;
            Capture = true;
        }

        public void DoMove(Point p)
        {
            // Ignores calls when no move is in progress.
            if (moveControl == null)
                return;
            Point s = moveControl.PointToScreen(p);
            Target.Location = new Point(startBounds.X + s.X - startScreen.X, startBounds.Y + s.Y - startScreen.Y);
        }

        public void StopMove(Point p)
        {
            // The final point is applied before the move ends.
            DoMove(p);
            moveControl = null;
            Capture = false;
        }

        /// <summary>Closes the floating form, or takes the control from its container.</summary>
        protected virtual void OnClose(EventArgs e)
        {
            Form f = Parent as Form;
            if (Floating && f != null)
                f.Close();
            else if (Parent != null)
            {
                // When not floating, the control removes itself from its container and is
                // disposed.
                Parent.Controls.Remove(this);
                Dispose();
            }
        }

        protected virtual void OnMinimize(EventArgs e)
        {
            Form f = Parent as Form;
            // Minimizing does nothing unless the control is floating.
            if (Floating && f != null)
                f.WindowState = FormWindowState.Minimized;
        }
    }
}
