/*
 * Draws one scope axis and turns mouse input on it into zoom, pan, auto-scale and menu actions on
 * its parent Axis. When the pointer enters the zoom area, a strip of five image buttons appears.
 * Pressing and releasing over the same button applies a fixed zoom or an auto-scale, while holding
 * zoom in or zoom out repeats wheel steps from a timer. Dragging elsewhere pans the current scale
 * live and puts off any full relayout of the scope manager until the button is released. After a
 * scale change the axis layout is redone; if its thickness no longer matches this control, the
 * whole manager is laid out and repainted, otherwise only this control and the chart are.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using qualelia.View.Utility;
using qualelia.View.selleTro;
using System.ComponentModel;
using qualelia.View.selleTro.Properties;

namespace qualelia.View.selleTro
{
	[ToolboxItem(false)]

	internal class AxisControl : CustomPrintControlChild, IMouseWheelHandler
	{
		/// <summary>
		/// Static image lists shared by every axis control; each one is cut into four frames,
		/// normal and pressed for two buttons.
		/// </summary>
		private static ImageList zoom_ar_hor;
		private static ImageList zoom_ar_ver;
		private static ImageList zoom_x2_ver;
		private static ImageList zoom_x2_hor;
		private static ImageList zoom_center;

		private Axis parentAxis;
		private Timer zoomTimer;
		private ImageList lZoom;
		private ImageList lX2;
		private bool bZoom;
		private bool bZoomIn;
		private bool bZoomOut;
		private bool bDiv2;
		private bool bMul2;
		private bool bAuto;
		/// <summary>
		/// Hover area that shows the button strip; after OnResize it spans the control's full
		/// thickness across the axis.
		/// </summary>
		private Rectangle rZoom;
		private Rectangle rAuto;
		private Rectangle rDiv2;
		private Rectangle rMul2;
		private Rectangle rZoomIn;
		private Rectangle rZoomOut;
		/// <summary>
		/// Set when the thickness returned by the axis layout differs from LocalWidth, meaning the
		/// whole scope manager must be laid out again.
		/// </summary>
		private bool fullLayoutRequired;
		/// <summary>
		/// Created at pan start and disposed at mouse up; used to measure the layout on every move
		/// of the drag.
		/// </summary>
		private Graphics panGfx;
		private bool panning;
		private bool zooming;
		/// <summary>
		/// Pointer coordinate along the axis at the last pan step.
		/// </summary>
		private int pixFrom;
		private int pixTo;

		static AxisControl()
		{
			zoom_ar_hor = new ImageList();
			zoom_ar_hor = new ImageList();
			zoom_ar_ver = new ImageList();
			zoom_x2_hor = new ImageList();
			zoom_x2_ver = new ImageList();
			zoom_center = new ImageList();

			// Tag holds the resource strip only until the loop below reads it, clears Tag and cuts
			// the strip into frames.
			zoom_ar_hor.Tag = Properties.Resources.zoom_ar_hor;
			zoom_ar_ver.Tag = Properties.Resources.zoom_ar_ver;
			zoom_x2_hor.Tag = Properties.Resources.zoom_x2_hor;
			zoom_x2_ver.Tag = Properties.Resources.zoom_x2_ver;
			zoom_center.Tag = Properties.Resources.zoom_center;

			Image img;
			foreach (ImageList il in new ImageList[] { zoom_ar_hor, zoom_ar_ver, zoom_x2_ver, zoom_x2_hor, zoom_center })
			{
				il.ColorDepth = ColorDepth.Depth32Bit;
				img = (Image)il.Tag;
			    il.Tag = null;
				// Each strip holds four equal frames side by side; for example, a 64×16 strip
				// gives four 16×16 images.
				il.ImageSize = new Size(img.Width / 4, img.Height);
				il.Images.AddStrip(img);
			}
		}
		public AxisControl(Axis parentAxis) :
			base(parentAxis.ScopeManager)
		{
			this.AllowDrop = true;
			this.SetStyle(ControlStyles.UserPaint |
						ControlStyles.ResizeRedraw |
						ControlStyles.AllPaintingInWmPaint |
						ControlStyles.DoubleBuffer, true);
			this.parentAxis = parentAxis;

			zoomTimer = new Timer();
			// While a zoom-in or zoom-out button is held, each 75 ms tick applies one wheel step,
			// about 13 steps per second.
			zoomTimer.Interval = 75;
			zoomTimer.Tick += new EventHandler(zoomTimer_Tick);

		}
		#region local getters
		public int PixelMin
		{
			get
			{
				// Pixel at the low end of the scale: the bottom row of a vertical axis or the left
				// column of a horizontal one, swapped when flipped; for example, a vertical axis
				// 100 pixels high gives 99 unflipped and 0 flipped.
				if (parentAxis.Layout.Align == Alignment.Vertical)
					if (!parentAxis.Layout.Flipped)
						return ClientRectangle.Bottom - 1;
					else
						return ClientRectangle.Top;
				else
					if (!parentAxis.Layout.Flipped)
					return ClientRectangle.Left;
				else
					return ClientRectangle.Right - 1;
			}
		}
		public int PixelMax
		{
			get
			{
				if (parentAxis.Layout.Align == Alignment.Vertical)
					if (!parentAxis.Layout.Flipped)
						return ClientRectangle.Top;
					else
						return ClientRectangle.Bottom - 1;
				else
					if (!parentAxis.Layout.Flipped)
					return ClientRectangle.Right - 1;
				else
					return ClientRectangle.Left;
			}
		}
		/// <summary>
		/// Distance between the two ends whether flipped or not, for example 99 for a vertical axis
		/// 100 pixels high.
		/// </summary>
		public int PixelRange
		{
			get
			{
				return Math.Abs(PixelMax - PixelMin);
			}
		}
		public int LocalWidth
		{
			get
			{
				// Thickness across the axis; the size returned by DoLayout is compared with it to
				// decide whether a full relayout is needed.
				if (parentAxis.Layout.Align == Alignment.Vertical)
					return ClientRectangle.Width;
				return ClientRectangle.Height;
			}
		}
		public bool IsPanning
		{
			get { return panning; }
		}
		#endregion
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics gfx = e.Graphics;
			
			//Layout can be readjusted while painting:
			parentAxis.Layout.Paint(gfx, ClientRectangle);
			
			// Buttons are drawn only while the pointer hovers over rZoom; in each pair, frame 0 or
			// 2 is the normal image and 1 or 3 the pressed one.
			if (bZoom)
			{
				lZoom = (parentAxis.Layout.Align == Alignment.Horizontal) ? zoom_ar_hor : zoom_ar_ver;
				lX2 = (parentAxis.Layout.Align == Alignment.Horizontal) ? zoom_x2_hor : zoom_x2_ver;
				// zoom_center holds its horizontal frames at 0 and 1 and its vertical frames at 2
				// and 3.
				int ctr = (parentAxis.Layout.Align == Alignment.Horizontal) ? 0 : 2;

				gfx.DrawImageUnscaled(lX2.Images[((bDiv2) ? 1 : 0)], rDiv2.Location);
				gfx.DrawImageUnscaled(lZoom.Images[((bZoomOut) ? 1 : 0)], rZoomOut.Location);
				gfx.DrawImageUnscaled(lZoom.Images[((bZoomIn) ? 3 : 2)], rZoomIn.Location);
				gfx.DrawImageUnscaled(lX2.Images[((bMul2) ? 3 : 2)], rMul2.Location);
				// The auto-scale button is drawn, and can be pressed in ZoomDown, only when the
				// axis reports itself auto-scaleable.
				if (parentAxis.IsAutoScaleable())
					gfx.DrawImageUnscaled(zoom_center.Images[((bAuto) ? (ctr + 1) : ctr)], rAuto.Location);
			}
		}
		protected override void OnResize(EventArgs e)
		{
			int dim;
			if (parentAxis.Layout.Align == Alignment.Horizontal)
			{
				// Five buttons in a row with four 1-pixel gaps, placed 2 pixels from the right
				// edge; from the left they are divide, zoom out, auto, zoom in and multiply.
				dim = (zoom_ar_hor.ImageSize.Width * 2) +
								(zoom_x2_hor.ImageSize.Width * 2) +
								zoom_center.ImageSize.Width + 4;
				rZoom = new Rectangle(Width - dim - 2,
										(Height - zoom_ar_hor.ImageSize.Height) / 2,
										dim,
										zoom_ar_hor.ImageSize.Height);
				rDiv2 = new Rectangle(rZoom.X, rZoom.Y, zoom_x2_hor.ImageSize.Width, zoom_x2_hor.ImageSize.Height);
				rZoomOut = new Rectangle(rDiv2.Right + 1, rZoom.Y, zoom_ar_hor.ImageSize.Width, zoom_ar_hor.ImageSize.Height);
				rAuto = new Rectangle(rZoomOut.Right + 1, rZoom.Y + (rZoom.Height - zoom_center.ImageSize.Height) / 2, zoom_center.ImageSize.Width, zoom_center.ImageSize.Height);
				rZoomIn = new Rectangle(rAuto.Right + 1, rZoom.Y, rZoomOut.Width, rZoomOut.Height);
				rMul2 = new Rectangle(rZoomIn.Right + 1, rZoom.Y, rDiv2.Width, rDiv2.Height);

				// The hover area is stretched to full height only after the buttons are placed, so
				// the pointer anywhere in that band shows them.
				rZoom.Y = 0;
				rZoom.Height = Height;
			}
			else
			{
				// Vertical stack starting 2 pixels from the top; from top to bottom it holds
				// multiply, zoom in, auto, zoom out and divide.
				dim = (zoom_ar_ver.ImageSize.Height * 2) +
								(zoom_x2_ver.ImageSize.Height * 2) +
								zoom_center.ImageSize.Height + 4;
				rZoom = new Rectangle((Width - zoom_ar_ver.ImageSize.Width) / 2,
										2,
										zoom_ar_ver.ImageSize.Width,
										dim);
				rMul2 = new Rectangle(rZoom.X, rZoom.Y, zoom_x2_ver.ImageSize.Width, zoom_x2_ver.ImageSize.Height);
				rZoomIn = new Rectangle(rZoom.X, rMul2.Bottom + 1, zoom_ar_ver.ImageSize.Width, zoom_ar_ver.ImageSize.Height);
				rAuto = new Rectangle(rZoom.X + (rZoom.Width - zoom_center.ImageSize.Width) / 2, rZoomIn.Bottom + 1, zoom_center.ImageSize.Width, zoom_center.ImageSize.Height);
				rZoomOut = new Rectangle(rZoom.X, rAuto.Bottom + 1, rZoomIn.Width, rZoomIn.Height);
				rDiv2 = new Rectangle(rZoom.X, rZoomOut.Bottom + 1, rMul2.Width, rMul2.Height);

				// As in the horizontal case, the hover area is widened to the full width once the
				// buttons are placed.
				rZoom.X = 0;
				rZoom.Width = Width;
			}
			base.OnResize(e);
		}
		/// <summary>
		/// Records which button was pressed, since an action fires only if the release lands on
		/// that same button; zoom in and zoom out act through the timer instead.
		/// </summary>
		private bool ZoomDown(Point location)
		{
			bZoomOut = rZoomOut.Contains(location);
			bZoomIn = rZoomIn.Contains(location);
			bDiv2 = rDiv2.Contains(location);
			bMul2 = rMul2.Contains(location);
			bAuto = parentAxis.IsAutoScaleable() && rAuto.Contains(location);
			if (bZoomIn || bZoomOut)
				zoomTimer.Start();
			return (bZoomOut || bZoomIn || bDiv2 || bMul2 || bAuto);
		}
		private void ZoomUp(Point location)
		{
			zooming = false;
			if (bZoomIn || bZoomOut)
				zoomTimer.Stop();
			if (parentAxis.AllowMouseEvents)
			{
				// The release must still be inside the pressed button; dragging off the button
				// before releasing cancels the action.
				if (bAuto && rAuto.Contains(location))
				{
					OnAutoScale(this, new EventArgs());
				}
				else if (bMul2 && rMul2.Contains(location))
				{
					// The multiply button passes factor 0.5 and the divide button passes 2.0.
					CenterZoom(0.5f);
				}
				else if (bDiv2 && rDiv2.Contains(location))
				{
					CenterZoom(2.0f);
				}
			}
			// Clearing every press flag makes all buttons draw their normal frame on the repaint.
			bZoomOut = bZoomIn = bDiv2 = bMul2 = bAuto = false;
			this.Invalidate();
		}
		private void zoomTimer_Tick(object sender, EventArgs e)
		{
			if (parentAxis.AllowMouseEvents)
			{
				// Zoom in maps to a negative wheel delta (factor 0.9) and zoom out to a positive
				// one (factor 1/0.9).
				if (bZoomIn)
					HandleMouseWheel(-1);
				else if (bZoomOut)
					HandleMouseWheel(1);
			}
		}
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			parentAxis.ScopeManager.SetDragStrings(drgevent);
			base.OnDragEnter(drgevent);
		}
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			parentAxis.ScopeManager.DropCurve(parentAxis);
			base.OnDragDrop(drgevent);
		}
		protected override void OnMouseEnter(EventArgs e)
		{
			// The scope manager sends wheel input to the axis the pointer last entered.
			parentAxis.ScopeManager.MouseWheelHandler = this;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Clears the handler only if no other control has already registered itself.
			if (parentAxis.ScopeManager.MouseWheelHandler == this)
				parentAxis.ScopeManager.MouseWheelHandler = null;
			if (bZoom)
			{
				bZoom = false;
				this.Invalidate();
			}
			base.OnMouseLeave(e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!this.Focused)
				this.Focus();
			if (e.Button == MouseButtons.Left)
			{
				// A press on the visible button strip starts a button zoom; a press anywhere else
				// may start a pan.
				if (bZoom && ZoomDown(e.Location))
				{
					zooming = true;
					this.Invalidate();
				}
				else
				{
					// Panning needs the same permission as the buttons: a zoomed axis, a value
					// axis in manual mode, or a base axis in time mode or with manual value mode.
					panning = parentAxis.AllowMouseEvents; //External control or base in XY mode
					if (panning)
						panGfx = this.CreateGraphics();
					if (panning)
					{
						if (parentAxis.Layout.Align == Alignment.Horizontal)
						{
							Cursor = Cursors.NoMoveHoriz;
							pixFrom = e.X;
						}
						else
						{
							Cursor = Cursors.NoMoveVert;
							pixFrom = e.Y;
						}

						// Overlay interaction mode stays on until the matching mouse up.
						parentAxis.ScopeManager.OverlayManager.EnterInteractionMode(parentAxis);
					}
				}
			}
			base.OnMouseDown(e);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (panning)
			{

				pixTo = (parentAxis.Layout.Align == Alignment.Horizontal) ? e.X : e.Y;

				// Pan shifts the current scale by the pointer movement between pixFrom and pixTo
				// and reports whether the scale changed; for example, moving from x=120 to x=125
				// pans by those five pixels.
				bool dirty = parentAxis.CurrentScale.Pan(pixFrom, pixTo);
				// During the drag only this control and the markers are updated; any full layout
				// and the curve recalculation wait for mouse up.
				if (dirty)
				{
					//Layout
					fullLayoutRequired = !((parentAxis.Layout.DoLayout(panGfx, parentAxis.CurrentScale) == LocalWidth));
					this.Invalidate();

					//Repaint
					if (parentAxis is AxisBase)
					{
						parentAxis.ScopeManager.View.SignalGrid.UpdateBaseMarkerValues();
						parentAxis.ScopeManager.View.Overview.CalcMem(true);
					}
					else
					{
						parentAxis.ScopeManager.View.SignalGrid.UpdateValueMarkerValues();
					}
				}
				// Moving the start point forward makes each step relative to the previous move,
				// not to the original press.
				pixFrom = pixTo;
			}
			else if (!zooming && (rZoom.Contains(e.Location) != bZoom))
			{
				// Hover state flips only when the pointer crosses the rZoom boundary, so a repaint
				// happens once on entry and once on exit; this is skipped while a button is held.
				bZoom = !bZoom;
				this.Invalidate();
			}
			base.OnMouseMove(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (zooming)
				{
					ZoomUp(e.Location);
				}
				else if (panning)
				{
					// The full manager layout runs before curve paint data is recalculated for
					// this axis, and the same flag later picks a full or chart-only repaint.
					if (fullLayoutRequired)
					{
						//Do full layout
						parentAxis.ScopeManager.DoLayout();
					}
					parentAxis.ScopeManager.CalcCurvePaintData(parentAxis, false);

					parentAxis.ScopeManager.OverlayManager.LeaveInteractionMode();
					if (fullLayoutRequired)
						parentAxis.ScopeManager.Invalidate(true);
					else
						parentAxis.ScopeManager.Chart.Invalidate();
					panning = false;
					panGfx.Dispose();
					Cursor = Cursors.Arrow;
					fullLayoutRequired = false;
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				ContextMenuStrip cms = new ContextMenuStrip();
				// The menu is rebuilt on every right click; its disposal is posted through
				// BeginInvoke so it runs after the Closed event has returned.
				cms.Closed += delegate { this.BeginInvoke(new MethodInvoker(cms.Dispose)); };
				ToolStripMenuItem tsmi;
				if (parentAxis is AxisBase)
				{
					AxisBase baseAxis = parentAxis as AxisBase;
					tsmi = new ToolStripMenuItem(Properties.Resources.XYMode);
					// XY mode is checked when the base axis is in value mode; switching it on
					// needs a non-empty channelId, and either direction is disabled while the view
					// is locked.
					tsmi.CheckState = (baseAxis.Mode == AxisBaseMode.Value) ? CheckState.Checked : CheckState.Unchecked;
					if (!tsmi.Checked)
						tsmi.Enabled = !String.IsNullOrEmpty(baseAxis.Settings.channelId);
					tsmi.Enabled = tsmi.Enabled && !baseAxis.ScopeManager.View.Locked;
					tsmi.Click += new EventHandler(OnBaseAxisChange);
					cms.Items.Add(tsmi);
					cms.Items.Add(new ToolStripSeparator());
				}

				tsmi = new ToolStripMenuItem(Properties.Resources.AutoScale, Properties.Resources.autoscale_small);
				tsmi.Enabled = !parentAxis.ScopeManager.View.Locked && parentAxis.IsAutoScaleable() && parentAxis.AllowMouseEvents;
				tsmi.Click += new EventHandler(OnAutoScale);

				cms.Items.Add(tsmi);

				tsmi = new ToolStripMenuItem(Properties.Resources.RemoveAxis, Properties.Resources.remove_small);
				tsmi.Enabled = !parentAxis.ScopeManager.View.Locked ;
				tsmi.Click += new EventHandler(OnRemoveAxis);
				cms.Items.Add(tsmi);
				cms.Items.Add(new ToolStripSeparator());

				tsmi = new ToolStripMenuItem(Properties.Resources.Properties + "...", Properties.Resources.properties_small);
				tsmi.Enabled = !parentAxis.ScopeManager.View.Locked ;
				// The properties handler receives the axis through the item's Tag.
				tsmi.Tag = parentAxis;
				tsmi.Click += new EventHandler(parentAxis.ScopeManager.View.OnShowProperties);
				cms.Items.Add(tsmi);
				cms.Show(PointToScreen(e.Location));
			}
			else if (e.Button == MouseButtons.Middle)
			{
				// A middle click auto-scales a value axis when mouse actions are allowed, and a
				// base axis only when it is in value mode.
				if (parentAxis is AxisValue)
				{
					if ( parentAxis.AllowMouseEvents)
                    {
                        OnAutoScale(this, new EventArgs());
                    }
				}
				else if (parentAxis is AxisBase)
				{
					AxisBase ax = parentAxis as AxisBase;
					if (ax.Mode == AxisBaseMode.Value && ax.AllowMouseEvents)
                    {
                        OnAutoScale(this, new EventArgs());
                    }
				}
			}
			base.OnMouseUp(e);
		}
		void OnRemoveAxis(object sender, EventArgs e)
		{
			// Removing the base axis clears every axis curve; removing a value axis takes away
			// only that axis.
			AxisValue axv = parentAxis as AxisValue;
			if (axv == null)
				parentAxis.ScopeManager.AxisCurveManager.Clear();
			else
				parentAxis.ScopeManager.AxisCurveManager.Remove(axv);
		}
		public void OnAutoScale(object sender, EventArgs e)
		{
			if (parentAxis is AxisValue)
			{
				AxisValue ax = parentAxis as AxisValue;

				// AutoScale reports whether the scale changed; if it did not, nothing is
				// recalculated or repainted.
				bool dirty = ax.AutoScale();
				if (dirty)
				{
					parentAxis.ScopeManager.OverlayManager.EnterInteractionMode(ax);
					ax.ScopeManager.CalcCurvePaintData(ax, false);
					parentAxis.ScopeManager.OverlayManager.LeaveInteractionMode();


					Graphics gfx = this.CreateGraphics();
					// If the thickness of the relaid axis differs from this control, the whole
					// scope is laid out and repainted; otherwise only this axis and the chart are.
					if (LocalWidth != ax.Layout.DoLayout(gfx, ax.CurrentScale))
					{
						ax.ScopeManager.DoLayout();
						ax.ScopeManager.Invalidate(true);
					}
					else
					{
						this.Invalidate();
						ax.ScopeManager.Chart.Invalidate();
					}
					gfx.Dispose();
					parentAxis.ScopeManager.View.SignalGrid.UpdateValueMarkerValues();
				}
			}
			else if (parentAxis is AxisBase)
			{
				AxisBase ax = parentAxis as AxisBase;
				bool dirty = ax.AutoScale();
				if (dirty)
				{
					// Unlike a value axis, the base axis passes null instead of itself and does
					// not enter overlay interaction mode.
					ax.ScopeManager.CalcCurvePaintData(null, false);

					Graphics gfx = this.CreateGraphics();
					if (LocalWidth != ax.Layout.DoLayout(gfx, ax.CurrentScale))
					{
						ax.ScopeManager.DoLayout();
						ax.ScopeManager.Invalidate(true);
					}
					else
					{
						this.Invalidate();
						ax.ScopeManager.Chart.Invalidate();
					}
					gfx.Dispose();
					parentAxis.ScopeManager.View.SignalGrid.UpdateBaseMarkerValues();
				}
			}
		}
		private void OnBaseAxisChange(object sender, EventArgs e)
		{
			ScopeSettingsActions actions = new ScopeSettingsActions();
			AxisBase ab = parentAxis.ScopeManager.BaseAxis;
			// Works on a clone that toggles between Time and Value mode; ApplySettings records the
			// follow-up steps in actions, and the scope manager then carries them out.
			AxisBaseSettings settings = ab.Settings.Clone();
			settings.baseMode = (settings.baseMode == AxisBaseMode.Time) ? AxisBaseMode.Value : AxisBaseMode.Time;
			ab.ApplySettings(settings, actions);
			ab.ScopeManager.ApplyActions(actions);
		}

		private void CenterZoom(float factor)
		{
			if (parentAxis.AllowMouseEvents)
			{
				// Zoom returns false when the scale does not change, and then nothing is relaid or
				// repainted.
				if (parentAxis.CurrentScale.Zoom(0.5, factor))
				{
					Graphics gfx = this.CreateGraphics();
					//Layout
					fullLayoutRequired = !((parentAxis.Layout.DoLayout(gfx, parentAxis.CurrentScale) == LocalWidth));
					gfx.Dispose();
					if (fullLayoutRequired)
						parentAxis.ScopeManager.DoLayout();

					parentAxis.ScopeManager.OverlayManager.EnterInteractionMode(parentAxis);
					parentAxis.ScopeManager.CalcCurvePaintData(parentAxis, false);
					parentAxis.ScopeManager.OverlayManager.LeaveInteractionMode();
					//Repaint
					if (parentAxis is AxisBase)
					{
						parentAxis.ScopeManager.View.SignalGrid.UpdateBaseMarkerValues();
						// A base-axis zoom also refreshes the marker base texts, which panning
						// does not.
						parentAxis.ScopeManager.OverlayManager.UpdateMarkerBaseText();
						parentAxis.ScopeManager.View.Overview.CalcMem(true);
					}
					else
					{
						parentAxis.ScopeManager.View.SignalGrid.UpdateValueMarkerValues();
					}

					if (fullLayoutRequired)
						parentAxis.ScopeManager.Invalidate(true);
					else
					{
						this.Invalidate();
						parentAxis.ScopeManager.Chart.Invalidate();
					}
				}

			}
		}
		#region IMouseWheelHandler Members
		public void HandleMouseWheel(int delta)
		{
			// A negative delta gives factor 0.9 and any other value, zero included, gives 1/0.9 ≈
			// 1.111, so one step in followed by one step out multiplies to 1.
			CenterZoom(((delta < 0) ? 0.9f : (1.0f / 0.9f)));
		}
		#endregion
	}
}
