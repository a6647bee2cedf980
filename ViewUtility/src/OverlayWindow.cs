using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace qualelia.Utility
{
    /// <summary>
    /// A see-through area drawn over a host control by a paint handler (legends, markers,
    /// trigger symbols); bounds, invalidation and painting are in host client coordinates.
    /// It is a child control with a transparent background, so the host shows through; mouse
    /// input is passed on to the host, which does its own hit testing.
    /// </summary>
    public class OverlayWindow : Control
    {
        private readonly PaintEventHandler paintHandler;
        private readonly OverlayWindowManager manager;
        private bool shown = true;

        internal OverlayWindow(OverlayWindowManager manager, Rectangle bounds, PaintEventHandler paintHandler)
        {
            this.manager = manager;
            this.paintHandler = paintHandler;
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Selectable, false);
            BackColor = Color.Transparent;
            TabStop = false;
            Bounds = bounds;
            ApplyVisible();
        }

        /// <summary>
        /// Whether the overlay is to be shown; it is on the screen while its manager is visible too.
        /// </summary>
        public new bool Visible
        {
            get { return shown; }
            set
            {
                shown = value;
                ApplyVisible();
            }
        }

        internal void ApplyVisible()
        {
            // set always: the getter reads false while the host is hidden
            base.Visible = shown && manager.Visible;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // a hidden overlay may still get a queued paint (Mono); only a shown one is painted
            if (paintHandler == null || !shown || !manager.Visible)
                return;
            // the handlers draw in host client coordinates
            e.Graphics.TranslateTransform(-Left, -Top);
            Rectangle clip = e.ClipRectangle;
            clip.Offset(Left, Top);
            paintHandler(this, new PaintEventArgs(e.Graphics, clip));
        }

        /// <summary>Invalidates a part of the overlay given in host client coordinates.</summary>
        public new void Invalidate(Rectangle rc)
        {
            rc.Offset(-Left, -Top);
            base.Invalidate(rc);
        }

        /// <summary>Hides the overlay and takes it from its host.</summary>
        public void Close()
        {
            Visible = false;
            manager.Remove(this);
            if (Parent != null)
                Parent.Controls.Remove(this);
        }

        public override Cursor Cursor
        {
            get { return Parent != null ? Parent.Cursor : base.Cursor; }
            set { base.Cursor = value; }
        }

        private void Forward(string method, MouseEventArgs e)
        {
            Control host = Parent;
            if (host == null)
                return;
            MouseEventArgs hostArgs = new MouseEventArgs(e.Button, e.Clicks, e.X + Left, e.Y + Top, e.Delta);
            MethodInfo mi = typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(MouseEventArgs) }, null);
            mi.Invoke(host, new object[] { hostArgs });
            if (base.Cursor != host.Cursor)
                base.Cursor = host.Cursor;
        }

        protected override void OnMouseDown(MouseEventArgs e) { Forward("OnMouseDown", e); }
        protected override void OnMouseMove(MouseEventArgs e) { Forward("OnMouseMove", e); }
        protected override void OnMouseUp(MouseEventArgs e) { Forward("OnMouseUp", e); }
        protected override void OnMouseWheel(MouseEventArgs e) { Forward("OnMouseWheel", e); }
        protected override void OnMouseDoubleClick(MouseEventArgs e) { Forward("OnMouseDoubleClick", e); }
        protected override void OnMouseClick(MouseEventArgs e) { Forward("OnMouseClick", e); }
    }

    /// <summary>
    /// Creates and keeps the overlay windows of one host control.
    /// </summary>
    public class OverlayWindowManager : IDisposable
    {
        private readonly Control host;
        private readonly List<OverlayWindow> overlays = new List<OverlayWindow>();
        private bool visible = true;

        public OverlayWindowManager(Control host)
        {
            this.host = host;
        }

        /// <summary>
        /// Creates an overlay over bounds (host client coordinates) painted by paintHandler.
        /// </summary>
        public OverlayWindow CreateOverlayWindow(Rectangle bounds, PaintEventHandler paintHandler)
        {
            OverlayWindow olw = new OverlayWindow(this, bounds, paintHandler);
            overlays.Add(olw);
            host.Controls.Add(olw);
            olw.BringToFront();
            return olw;
        }

        internal void Remove(OverlayWindow olw)
        {
            overlays.Remove(olw);
        }

        /// <summary>Shows or hides all overlays together.</summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                foreach (OverlayWindow olw in overlays)
                    olw.ApplyVisible();
            }
        }

        /// <summary>Keeps the overlays above the host's other children.</summary>
        public void UpdatePosition()
        {
            foreach (OverlayWindow olw in overlays)
                if (olw.Parent == host)
                    olw.BringToFront();
        }

        public void Dispose()
        {
            foreach (OverlayWindow olw in overlays.ToArray())
            {
                if (olw.Parent != null)
                    olw.Parent.Controls.Remove(olw);
                olw.Dispose();
            }
            overlays.Clear();
        }
    }
}
