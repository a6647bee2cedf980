/*
 * Gives an AxisValue an on-screen control that scales the axis's own scale directly rather than
 * going through a manager. AutoScale, Pan and Zoom each apply the change. Only when it succeeded
 * do they relayout the axis with the given graphics and repaint this control. The base AxisControl
 * then pushes the change to the rest of the view. The context menu offers auto-scale and removal,
 * the latter through the manager's AcManager.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace qualelia.View.FFT
{
    /// <summary>
    ///   Control for AxisValue.
    /// </summary>
    [ToolboxItem(false)]
    class AxisValueControl : AxisControl
    {
        //============================================================================
        // PROPERTIES

        AxisValue parent;
        internal override Axis Parent { get { return parent; } }

        //============================================================================
        // CONSTRUCTOR

        public AxisValueControl(AxisValue parent)
          : base(parent.Manager.View)
        {
            this.parent = parent;
        }

        //============================================================================
        // CONTEXT MENU

        internal override ContextMenuStrip CreateMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripMenuItem it = new ToolStripMenuItem(
              Properties.Resources.AutoScale, Properties.Resources.autoscale_small,
              new EventHandler(OnAutoScale));
            it.Enabled = !this.Parent.Manager.View.Locked && this.Parent.AllowMouseEvents();
            menu.Items.Add(it);
            it = new ToolStripMenuItem(
              Properties.Resources.RemoveAxis, Properties.Resources.remove_small,
              new EventHandler(OnRemoveAxis));
            it.Enabled = !this.Parent.Manager.View.Locked;
            menu.Items.Add(it);
            return menu;
        }

        private void OnAutoScale(object sender, EventArgs e)
        {
            DoAutoScale();
        }

        private void OnRemoveAxis(object sender, EventArgs e)
        {
            // Removal is handed to the manager's AcManager together with this control's AxisValue.
            this.parent.Manager.AcManager.Remove(this.parent);
        }

        //============================================================================
        // SCALE HANDLING

        internal override bool AutoScale(System.Drawing.Graphics gfx, ref bool layReq)
        {
            // Auto-scale works on the axis itself, whereas pan and zoom below work on its
            // CurrentScale.
            bool ok = parent.AutoScale();
            if (ok) {
                // layReq is only ever raised here, never cleared, so a true passed in by the
                // caller survives even when this layout needs no change.
                layReq = parent.Layout.DoLayout(gfx) ? true : layReq;
                Invalidate();
            }
            return ok;
        }

        internal override bool Pan(int pixFrom, int pixTo, System.Drawing.Graphics gfx, ref bool layReq)
        {
            bool ok = parent.CurrentScale.Pan(pixFrom, pixTo);
            if (ok) {
                layReq = parent.Layout.DoLayout(gfx) ? true : layReq;
                Invalidate();
            }
            return ok;
        }

        internal override bool Zoom(double fctZoomCenter, float fctZoom, System.Drawing.Graphics gfx, ref bool layReq)
        {
            bool ok = parent.CurrentScale.Zoom(fctZoomCenter, fctZoom);
            if (ok) {
                layReq = parent.Layout.DoLayout(gfx) ? true : layReq;
                Invalidate();
            }
            return ok;
        }
    }
}
