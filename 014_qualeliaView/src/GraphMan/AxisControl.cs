/*
 * A Windows Forms control that paints one axis and turns mouse input into scale changes on it. A
 * left press takes the axis's current zoomed scale and a cloned layout as interactive state. The
 * press then goes one of three ways: in the zoom box's small auto-scale square it rescales the
 * axis at once, elsewhere in the zoom box it starts a 50 ms timer that keeps zooming, and anywhere
 * else it starts a drag. While dragging or timer zooming, painting shows the interactive layout,
 * and mouse-up writes the interactive scale back to the axis only if it changed. The manager
 * routes wheel events to this control between mouse enter and leave.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.View.Common;

namespace qualelia.View.GraphMan
{
	/// <remarks>
	/// The axis control manages the zoom box and draws the axis.
	/// </remarks>
	internal class AxisControl : CustomPrintControlChild, IMouseWheelHandler
	{
		Axis axis;
		Scale interactiveScale;
		AxisLayout interactiveLayout;
		/// <summary>
		/// Last mouse position seen; each drag step is measured from here to the new point.
		/// </summary>
		Point reference;
		bool dragging;
		Timer zoomTimer;
		/// <summary>
		/// Wheel delta left over below one notch of 120, carried into the next wheel event.
		/// </summary>
		int wheelDelta;
		public AxisControl(Axis axis) : base(axis.manager)
		{
			this.axis = axis;
			this.dragging = false;
			this.interactiveScale = null;
			this.interactiveLayout = null;
			// Starts disabled; OnMouseDown enables it for a press inside the zoom box and
			// OnMouseUp disables it again.
			this.zoomTimer = new Timer();
			this.zoomTimer.Interval = 50;
			this.zoomTimer.Enabled = false;
			zoomTimer.Tick += new EventHandler(zoomTimer_Tick);
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			this.reference = this.PointToClient(Cursor.Position);
		}
		
		protected override void Dispose(bool disposing)
		{
			// Runs even when not disposing, so the manager stops routing wheel events to this
			// control.
			if ((axis != null) && (axis.manager != null) && (axis.manager.MouseWheelHandler == this))
			{
				axis.manager.MouseWheelHandler = null;
			}
			if (disposing && (zoomTimer != null))
			{
				zoomTimer.Enabled = false;
				zoomTimer.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Needs interactiveLayout and interactiveScale, which are only set between a left press
		/// and its release.
		/// </summary>
		void RefreshScale()
		{
			Graphics gfx = CreateGraphics();
			this.interactiveLayout.OnLayout(gfx, this.interactiveScale);
			gfx.Dispose();
			Invalidate();
		}
		
		protected virtual Rectangle RectZoom
		{
			get
			{
				return axis.layout.RectZoom;
			}
		}
		
		/// <summary>
		/// An 8x8 square inside the zoom box; for a vertical axis with the zoom box at (0,0) it is
		/// (5,14,8,8), for a horizontal one (14,5,8,8).
		/// </summary>
		protected virtual Rectangle RectAutoScale
		{
			get
			{
				Rectangle zoomBox = RectZoom;
				if (axis.layout.IsVertical)
				{
					return new Rectangle(zoomBox.X + 5, zoomBox.Y + 14, 8, 8);
				}
				else
				{
					return new Rectangle(zoomBox.X + 14, zoomBox.Y + 5, 8, 8);
				}
			}
		}
		
		#region Overrides
	
		protected override void OnPaint(PaintEventArgs e)
		{			
			this.PaintAxis(e.Graphics, base.ClientRectangle);
		}
		
		/// <summary>
		/// Public and taking any target rectangle, so callers other than OnPaint can draw the axis
		/// as well.
		/// </summary>
		public void PaintAxis(Graphics g, Rectangle rect)
		{
			// During a drag or timer zoom the preview layout is shown, leaving the axis's own
			// layout untouched until release.
			if (this.dragging || zoomTimer.Enabled)
			{
				this.interactiveLayout.OnPaint(g, rect);
			}
			else
			{
				this.axis.layout.OnPaint(g, rect);
			}
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{	
			/* manage zoom box cursor */
			if (!this.axis.manager.AllowInteraction || !axis.AllowScaleChanges)
			{
				// Leaves before reference is updated, so no cursor or zoom-box feedback appears
				// when changes are not allowed.
				return;
			}
			if (!this.dragging && !this.zoomTimer.Enabled)
			{
				ZoomDirection dir = ZoomDirection.None;
				
				// A realtime x axis, or a y axis with no analog channels, offers no zoom box:
				// plain arrow cursor and no zoom direction.
				if ((this.axis is XAxis && this.axis.manager.Realtime)
				|| (this.axis is YAxis && ((YAxis) this.axis).NrAnalog == 0))
				{
					if (this.Cursor != Cursors.Arrow)
					{
						this.Cursor = Cursors.Arrow;
					}
				}
				else
				{
					if (this.Cursor != GdiResources.cursors[4])
					{
						this.Cursor = GdiResources.cursors[4];
					}
					if (this.RectZoom.Contains(e.X,e.Y))
					{
						dir = ZoomDirection.Show;
					}
				}
				// SetZoomDirection reports whether the direction changed, so the control repaints
				// only on a change.
				if (this.axis.layout.SetZoomDirection(dir))
				{
					Invalidate();
				}
			}
			
			if (this.dragging)
			{
				// Drag receives the previous and current point; a true result means the
				// interactive scale changed and needs a new layout.
				if (this.interactiveLayout.Drag(this.interactiveScale, reference, new Point(e.X, e.Y)))
				{
					RefreshScale();				
				}
			}
			// Updated on every move so the next Drag sees only the step since this event.
			reference.X = e.X;
			reference.Y = e.Y;
		}
		
		protected override void OnMouseLeave(EventArgs e)
		{
			// Wheel routing is released only if this control still holds it.
			if (axis.manager.MouseWheelHandler == this)
			{
				axis.manager.MouseWheelHandler = null;
			}
			ZoomDirection dir = ZoomDirection.None;
			if (this.axis.layout.SetZoomDirection(dir))
			{
				Invalidate();
			}
			base.OnMouseLeave(e);
		}
		
		protected override void OnMouseEnter(EventArgs e)
		{
			axis.manager.MouseWheelHandler = this;
			base.OnMouseEnter(e);
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			this.zoomTimer.Enabled = false;			
			this.dragging = false;
			
			if (e.Button == MouseButtons.Left)
			{
				if (this.Capture)
				{
					this.Capture = false;
					// The axis gets the interactive scale only when it differs from the current
					// zoomed scale.
					if (!this.axis.Zoomed.Equals(this.interactiveScale))
					{
						this.axis.Zoomed = this.interactiveScale;
						this.interactiveScale = null;
						this.interactiveLayout = null;
					}				
				}
			}
			else if (e.Button == MouseButtons.Right && this.axis.manager.AllowInteraction)
			{
				// The popup position is converted to screen coordinates.
				this.axis.manager.OnShowPopup(this.axis, this.PointToScreen(new Point(e.X, e.Y)));
			}			
			base.OnMouseUp(e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left && this.axis.manager.AllowInteraction && this.axis.AllowScaleChanges)
			{
				// Capture keeps mouse-up coming to this control even if the pointer leaves it.
				this.Capture = true;
				this.interactiveScale = this.axis.Zoomed;
				this.interactiveLayout = this.axis.layout.Clone(); // creates a deep copy of the layout!
				
				Graphics gfx = this.CreateGraphics();
				// The cloned layout is laid out against the scale so that later drags and zooms
				// start from a consistent state.
				this.interactiveLayout.OnLayout(gfx, this.interactiveScale); // set the layout according to its scale (much better for resetting etc.)
				gfx.Dispose();
				
				// The same conditions as in OnMouseMove decide whether the zoom box is active.
				if (!(this.axis is XAxis) || !this.axis.manager.Realtime)
				{
					if (!(this.axis is YAxis) || ((YAxis) this.axis).NrAnalog != 0)
					{
						Rectangle rectZoomBox = RectZoom;
						if (rectZoomBox.Contains(e.X, e.Y))
						{
							if (RectAutoScale.Contains(e.X, e.Y))
							{
								// Auto-scale goes straight to the axis; returning here starts
								// neither the timer nor a drag.
								axis.AutoScale();
								interactiveScale = axis.Zoomed;
								return;
							}
							
							// Vertical: a press below the box's middle sets Down, else Up; with a
							// box 40 high at Y=0, a press at Y=25 passes 20 and gives Down.
							// Horizontal: right half sets Up, left half Down.
							if (this.interactiveLayout.IsVertical)
							{
								if (e.Y > rectZoomBox.Y + rectZoomBox.Height / 2)
								{	// ZoomOut
									this.interactiveLayout.SetZoomDirection(ZoomDirection.Down);
								}
								else // ZoomIn
								{
									this.interactiveLayout.SetZoomDirection(ZoomDirection.Up);
								}
							}
							else
							{
								if (e.X > rectZoomBox.X + rectZoomBox.Width / 2)
								{	// ZoomOut
									this.interactiveLayout.SetZoomDirection(ZoomDirection.Up);
								}
								else // ZoomIn
								{
									this.interactiveLayout.SetZoomDirection(ZoomDirection.Down);
								}
							}
							this.zoomTimer.Enabled = true;
							return;
						}
					}
				}
				
				// A press anywhere else on the axis starts a drag from this point.
				this.dragging = true;
				this.reference.X = e.X;
				this.reference.Y = e.Y;
				if (this.interactiveLayout.IsVertical)
				{
					this.Cursor = Cursors.NoMoveVert;
				}
				else
				{
					this.Cursor = Cursors.NoMoveHoriz;
				}
			}
		}
		#endregion
		/* private methods */
		
		private void zoomTimer_Tick(object sender, EventArgs e)
		{
			// Each tick derives a factor from the cursor's screen Y against the zoom box: Up gives
			// min(-1, (y-top)*0.01), so at most -1, and Down gives max(1, (y-bottom)*0.01), so at
			// least 1; a cursor 300 px below the box bottom gives 3.0.
			double scaling = 0.0;
			
			Point loc = Cursor.Position;
			Rectangle rect = this.RectangleToScreen(RectZoom);
			if (this.interactiveLayout.ZoomDirection == ZoomDirection.Up)
			{
				double value = (loc.Y - rect.Top) * 0.01;
				scaling = Math.Min(-1.0, value);
			}
			else
			{
				double value = (loc.Y - rect.Bottom) * 0.01;
				scaling = Math.Max(1.0, value);				
			}
			this.interactiveScale.Zoom(scaling);
			RefreshScale();
		}
		
		/// <summary>
		/// Integer division truncates toward zero: deltas of 60 and 60 give one notch with nothing
		/// left, and -250 gives -2 notches with -10 kept. The zoom goes to the axis directly, not
		/// to the interactive state.
		/// </summary>
		public void HandleMouseWheel(MouseEventArgs e)
		{
			if (axis.AllowScaleChanges)
			{
				wheelDelta += e.Delta;
				int notches = wheelDelta / 120;
				if (notches != 0)
				{
					wheelDelta -= notches * 120;
					axis.Zoom(notches);
				}
			}
		}
	}
}
