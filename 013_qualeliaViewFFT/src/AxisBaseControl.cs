/*
 * Gives an Axis an on-screen control whose scale actions are forwarded to the owner's
 * Manager.AbManager rather than applied to the axis itself. The inherited AxisControl turns mouse
 * input into calls of AutoScale, Pan and Zoom here. The right-click menu built here adds
 * auto-scale and remove entries. The parent Axis is fixed at construction and supplies the FFTView
 * passed to the base.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace qualelia.View.FFT
{
    /// <summary>
    ///   Control for AxisBase.
    /// </summary>
    [ToolboxItem(false)]
    class AxisBaseControl : AxisControl
    {
        //============================================================================
        // PROPERTIES

        Axis parent;
        internal override Axis Parent { get { return parent; } }

        //============================================================================
        // CONSTRUCTOR

        public AxisBaseControl(Axis parent)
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
            // Auto-scale is offered only while the view is unlocked and the axis accepts mouse
            // input; the remove entry below checks only the lock.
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
            // Removal is handed to AbManager together with the parent axis; this control changes
            // nothing itself here.
            this.parent.Manager.AbManager.Remove(this.parent);
        }

        //============================================================================
        // SCALE HANDLING

        internal override bool AutoScale(System.Drawing.Graphics gfx, ref bool fullLayReq)
        {
            // All three scale operations return AbManager's result unchanged, and AbManager may
            // set fullLayReq to ask for a full relayout. No Invalidate is issued here; repainting
            // is left to the caller's OnScaleChange.
            return parent.Manager.AbManager.AutoScale(gfx, ref fullLayReq);
        }

        internal override bool Pan(int pixFrom, int pixTo, System.Drawing.Graphics gfx, ref bool fullLayReq)
        {
            return parent.Manager.AbManager.Pan(pixFrom, pixTo, gfx, ref fullLayReq);
        }

        internal override bool Zoom(double fctZoomCenter, float fctZoom, System.Drawing.Graphics gfx, ref bool fullLayReq)
        {
            return parent.Manager.AbManager.Zoom(fctZoomCenter, fctZoom, gfx, ref fullLayReq);
        }
    }
}
