/*
 * Chart is the drawing surface of the FFT view and the handler of its mouse interaction. Each
 * paint computes the corners of the 3D box first, then fills the background, draws the grid,
 * curves, labels and box edges, and finally the markers. On mouse down, the current cursor (chosen
 * in OnMouseMove) selects a leftMouseMode. That mode then decides what OnMouseMove and OnMouseUp
 * do: drag the perspective, drag the legend, move a marker, or rubber-band zoom. While the
 * perspective is being dragged, paintData suppresses curve drawing, and perspectiveTimer restores
 * it 500 ms after the last move.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Drawing.Printing;

using qualelia.Logging;
using qualelia.View.Utility;
using qualelia.FFT.Managed;

namespace qualelia.View.FFT
{
	/// <summary>
	/// Kept out of the designer toolbox. It is built only with a Manager, whose View is passed to
	/// the print-control base.
	/// </summary>
	[ToolboxItem(false)]
	class Chart : CustomPrintControlChild
	{
		/// <summary>
		/// Source of layout, resources, curves, axes, markers and legend; every paint and mouse
		/// step reads through it.
		/// </summary>
		Manager manager;
		/// <summary>
		/// Used as a one-shot delay. Each perspective drag move restarts it, so it only ticks once
		/// the mouse has rested for 500 ms.
		/// </summary>
		Timer perspectiveTimer;

		public Chart(Manager manager)
			: base(manager.View)
		{
			AllowDrop = true;
			Cursor = Cursors.Cross;
			// Double-buffered user painting, redrawn on every resize, with the background also
			// painted during WM_PAINT.
			SetStyle(
				  ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer,
				true);

			this.manager = manager;

			perspectiveTimer = new Timer();
			perspectiveTimer.Interval = 500;
			perspectiveTimer.Enabled = false;
			perspectiveTimer.Tick += new EventHandler(perspectiveTimer_Tick);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// The legend is repositioned against the new control size.
			manager.Legend.UpdateLocation();
		}

		/// <summary>
		/// Box corners in control coordinates. They are valid only after CalcBoxPoints has run in a
		/// perspective layout; the flat layout never reads them.
		/// </summary>
		Point pBack, pBackLeft, pBackRight, pBackFar;
		Point pFront, pFrontLeft, pFrontRight, pFrontFar, pFrontClose;
		/// <summary>
		/// Derives the six outline corners and the far corners of both planes from the back-plane
		/// origin, the front-plane offset and the two perspective positions. DoPaint calls it
		/// before FillChart and FinishGrid, which read the results.
		/// </summary>
		void CalcBoxPoints()
		{
			LayoutManager lm = manager.LayoutManager;
			if (lm.PlaneCount <= 1) return; //don't care if there isn't perspective

			// One pixel smaller so right and bottom corners land on the plane's last pixel,
			// matching the Width-1/Height-1 rectangle drawn in PaintGrid.
			Size bounds = lm.PlaneSize - new Size(1, 1);
			pBack = lm.BackPlaneOrigin;
			pFront = new Point(lm.FrontPlaneOffset);

			pBackLeft = pBackFar = pBack;
			pFrontLeft = pFrontFar = pFrontClose = pFront;

			pBackRight = pBack + new Size(bounds.Width, 0);
			pFrontRight = pFront + new Size(bounds.Width, 0);

			// The far corner sits opposite the perspective position on each axis; the close front
			// corner sits on the perspective side. Example: plane 100x80, pBack (10,0), both
			// positions TopLeft gives pBackFar (109,79) and pFrontClose equal to pFront.
			if (lm.PerspVerPos == Position.TopLeft)
				pBackFar.X += bounds.Width;
			if (lm.PerspVerPos == Position.TopLeft)
				pFrontFar.X += bounds.Width;
			if (lm.PerspVerPos != Position.TopLeft)
				pFrontClose.X += bounds.Width;

			if (lm.PerspHorPos == Position.TopLeft)
				pBackFar.Y += bounds.Height;
			if (lm.PerspHorPos == Position.TopLeft)
				pFrontFar.Y += bounds.Height;
			if (lm.PerspHorPos != Position.TopLeft)
				pFrontClose.Y += bounds.Height;

			// Left and right are the two remaining side corners of the outline. With equal
			// positions the left one drops to the bottom; otherwise the right one does. In the
			// example above, pBackLeft becomes (10,79) and pBackRight stays (109,0).
			if (lm.PerspHorPos == lm.PerspVerPos)
				pBackLeft.Y += bounds.Height;
			if (lm.PerspHorPos != lm.PerspVerPos)
				pBackRight.Y += bounds.Height;

			if (lm.PerspHorPos == lm.PerspVerPos)
				pFrontLeft.Y += bounds.Height;
			if (lm.PerspHorPos != lm.PerspVerPos)
				pFrontRight.Y += bounds.Height;
		}

		/// <summary>
		/// Perspective fills the hexagonal silhouette of the box in the order back-left, back-far,
		/// back-right, front-right, front-close, front-left. The flat layout fills one plane-sized
		/// rectangle at the origin.
		/// </summary>
		private void FillChart(Graphics gfx)
		{
			Brush backBrush = manager.ResManager.ManagedBrush(manager.Res.chartColor, false);

			if (manager.LayoutManager.PlaneCount > 1) //perspective
				gfx.FillPolygon(backBrush, new Point[]
				{
					pBackLeft, pBackFar, pBackRight, 
					pFrontRight, pFrontClose, pFrontLeft
				});
			else
				gfx.FillRectangle(backBrush, new Rectangle(Point.Empty, 
					manager.LayoutManager.PlaneSize));
		}

		/// <summary>
		/// With perspective, each value tick becomes a line on the side wall from the front plane's
		/// near edge to the back plane's. Each base tick becomes a line on the top or bottom wall,
		/// and the back plane is outlined. A flat chart gets full-width and full-height lines. An
		/// overflow while drawing is logged together with both tick lists, and the paint goes on.
		/// </summary>
		private void PaintGrid(Graphics gfx)
		{
			Chart chart = manager.Chart;
			LayoutManager lm = manager.LayoutManager;

			Pen gridPen = manager.ResManager.ManagedPen(manager.Res.gridColor);

			DoubleTickList horTickList = manager.LayoutManager.HorTickList;
			DoubleTickList verTickList = manager.LayoutManager.VerTickList;

			try
			{
				if (lm.PlaneCount > 1)
				{
					Size planeSize = lm.PlaneSize;
					Position perspHorPos = lm.PerspHorPos;
					Position perspVerPos = lm.PerspVerPos;

					// The near edge is the left/top one when the perspective position is TopLeft,
					// else right/bottom. Example: pBack.X 20 and width 100 with a non-TopLeft
					// vertical position gives nearBackX 120.
					int nearBackX = perspVerPos == Position.TopLeft ? pBack.X : pBack.X + planeSize.Width;
					int nearBackY = perspHorPos == Position.TopLeft ? pBack.Y : pBack.Y + planeSize.Height;
					int nearFrontX = perspVerPos == Position.TopLeft ? pFront.X : pFront.X + planeSize.Width;
					int nearFrontY = perspHorPos == Position.TopLeft ? pFront.Y : pFront.Y + planeSize.Height;

					foreach (DoubleTick tick in verTickList.ticks)
						gfx.DrawLine(gridPen, nearFrontX, pFront.Y + tick.pos, nearBackX, pBack.Y + tick.pos);

					foreach (DoubleTick tick in horTickList.ticks)
						gfx.DrawLine(gridPen, pFront.X + tick.pos, nearFrontY, pBack.X + tick.pos, nearBackY);

					gfx.DrawRectangle(gridPen, pBack.X, pBack.Y, planeSize.Width - 1, planeSize.Height - 1);
				}
				else
				{
					foreach (DoubleTick tick in verTickList.ticks)
						gfx.DrawLine(gridPen, 0, tick.pos, chart.Width, tick.pos);

					foreach (DoubleTick tick in horTickList.ticks)
						gfx.DrawLine(gridPen, tick.pos, 0, tick.pos, chart.Height);
				}
			}
			catch (OverflowException ex)
			{
				qualeliaLogger.Log(Level.Debug, "FFTView: Chart.PaintGrid -> OverflowException");
				qualeliaLogger.Log(Level.Debug, "HorTickList:");
				qualeliaLogger.Log(Level.Debug, horTickList.ToString());
				qualeliaLogger.Log(Level.Debug, "VerTickList:");
				qualeliaLogger.Log(Level.Debug, verTickList.ToString());
				qualeliaLogger.Log(Level.Debug, ex.StackTrace);
			}
		}

		/// <summary>
		/// Drawn after the curves so the edges stay on top. A 6-pixel cross marks the back-plane
		/// centre, the handle that OnMouseMove detects within 10 pixels. Then come the far edges of
		/// both planes and the three edges joining back to front.
		/// </summary>
		private void FinishGrid(Graphics gfx)
		{
			Chart chart = manager.Chart;
			LayoutManager lm = manager.LayoutManager;
			if (lm.PlaneCount <= 1) return; //don't care if there isn't perspective

			Point backcenter = lm.BackPlaneCenter;
			Pen gridPen = manager.ResManager.ManagedPen(manager.Res.gridColor);
			gfx.DrawLine(gridPen, backcenter.X - 3, backcenter.Y - 3, backcenter.X + 3, backcenter.Y + 3);
			gfx.DrawLine(gridPen, backcenter.X + 3, backcenter.Y - 3, backcenter.X - 3, backcenter.Y + 3);

			Size planeSize = lm.PlaneSize - new Size(1, 1);

			Pen borderPen = manager.ResManager.ManagedPen(manager.Res.foreColor);
			gfx.DrawLine(borderPen, pBack.X, pBackFar.Y, pBack.X + planeSize.Width, pBackFar.Y);
			gfx.DrawLine(borderPen, pFront.X, pFrontFar.Y, pFront.X + planeSize.Width, pFrontFar.Y);
			gfx.DrawLine(borderPen, pBackFar.X, pBack.Y, pBackFar.X, pBack.Y + planeSize.Height);
			gfx.DrawLine(borderPen, pFrontFar.X, pFront.Y, pFrontFar.X, pFront.Y + planeSize.Height);

			gfx.DrawLine(borderPen, pBackLeft, pFrontLeft);
			gfx.DrawLine(borderPen, pBackRight, pFrontRight);
			gfx.DrawLine(borderPen, pBackFar, pFrontFar);
		}

		/// <summary>
		/// For each plane, every curve is painted twice with the same plane offset. First through
		/// GDI+ with a plane-sized clip, then through a raw device context whose world transform
		/// copies the GDI+ matrix.
		/// </summary>
		private void PaintCurves(Graphics gfx)
		{
			int numplanes = manager.LayoutManager.PlaneCount;

			//keep these to restore later
			Region origReg = gfx.Clip;
			Matrix origMatrix = gfx.Transform;

			Size planesize = manager.LayoutManager.PlaneSize;

			for (int plane = 0; plane < numplanes; ++plane)
			{
				//set up transform
				Matrix trans = origMatrix.Clone();
				// Shifts this plane's curves by the plane offset from the layout.
				Size off = manager.LayoutManager.GetPlaneOffset(plane);
				trans.Translate(off.Width, off.Height);
				//clipping paths don't work after a world transformation is set for the DC

				foreach (Curve c in manager.AcManager.Curves)
				{
					//first paint using GDI+
					gfx.Transform = trans;
					gfx.SetClip(new Rectangle(Point.Empty, planesize));
					c.Paint(gfx, plane);

					// Clip and transform go back to the originals before GetHdc, so the GDI pass
					// starts from the untranslated Graphics state.
					gfx.Clip = origReg;
					gfx.Transform = origMatrix;

					//now paint using GDI due to limitations of GDI+ path
					IntPtr hdc = Gdi32.GetHdc(gfx);

					// SetWorldTransform needs advanced graphics mode, and SaveDC/RestoreDC put the
					// device context back before it is released to GDI+.
					int state = Gdi32.SaveDC(hdc);
					Gdi32.SetGraphicsMode(hdc, 2); //advanced graphics mode
					Gdi32.SetWorldTransform(hdc, trans.Elements);
					Gdi32.IntersectClipRect(hdc, 0, 0, planesize.Width, planesize.Height);
					c.Paint(hdc, plane);
					Gdi32.RestoreDC(hdc, state);

					// The handle must be released before the Graphics is used again for the next
					// curve.
					Gdi32.ReleaseHdc(gfx, hdc);
				}
				trans.Dispose();
			}

			gfx.Clip = origReg;
			gfx.Transform = origMatrix;
			origMatrix.Dispose();
		}

		/// <summary>
		/// CalcBoxPoints runs first because the fill, grid and finishing steps read its corners.
		/// The grid goes under the curves and the box edges over them. Markers come last, clipped
		/// to the front plane, unless they are drawn on an overlay. With no curves only the
		/// background shows. The saved state undoes the marker clip and quality settings for the
		/// caller.
		/// </summary>
		public void DoPaint(Graphics gfx)
		{
			GraphicsState state = gfx.Save();
			gfx.SmoothingMode = SmoothingMode.None;
			gfx.CompositingQuality = CompositingQuality.HighSpeed;

			if (manager.AcManager.Curves.Count > 0)
			{
				try
				{
					CalcBoxPoints();
					FillChart(gfx);

					if (manager.General.showGrid)
						PaintGrid(gfx);

					// False during a perspective drag, so only the box and grid follow the mouse
					// until the timer or mouse up turns it back on.
					if (paintData)
					{
						PaintCurves(gfx);
						manager.LabelManager.Paint(gfx);
					}

					FinishGrid(gfx);

					MarkerManager mm = manager.MarkerManager;
					if (mm.Enabled && !mm.UseOverlay)
					{
						gfx.SetClip(manager.LayoutManager.FrontPlaneBounds);
						mm.PaintMarkers(gfx);
					}
				}
				catch (OverflowException e)
				{
					qualeliaLogger.Log(Level.Debug, "FFTView: Chart.DoPaint -> OverflowException");
					qualeliaLogger.Log(Level.Debug, e.StackTrace);
				}
			}

			gfx.Restore(state);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			DoPaint(e.Graphics);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// With perspective, the area around the box takes the back colour; a flat chart is
			// chart colour edge to edge.
			Color c = manager.LayoutManager.PlaneCount > 1 ? manager.Res.backColor : manager.Res.chartColor;
			e.Graphics.FillRectangle(manager.ResManager.ManagedBrush(c, false), e.ClipRectangle);
		}

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			// Drag-and-drop handling is passed to the manager: entry records the dragged strings,
			// and drop hands over to DropCurve.
			manager.SetDragStrings(drgevent);
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			manager.DropCurve(null);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			manager.ProcessKeyUp(e);
		}

		/// <summary>
		/// leftMouseMode: 0 nothing, 1 perspective drag, 2 rubber-band zoom, 3 legend drag, 4
		/// marker move.
		/// </summary>
		int leftMouseMode = 0; Rectangle prevZoomRect = Rectangle.Empty;
		Point pMouseDown;
		bool bShiftMouseDown = false;
		bool bMouseDown = false; //to keep track of paused state, or marker enabled state
		bool zoomRectMode = false;
		/// <summary>
		/// Front-plane bounds captured at mouse down and used for the whole zoom drag.
		/// </summary>
		Rectangle frontPlaneBounds;

		/// <summary>
		/// The cursor left by OnMouseMove decides the mode, so hovering must precede a press. A
		/// press elsewhere outside the front plane keeps mode 0 and does nothing.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!Focused) Focus();
			if (e.Button == MouseButtons.Left)
			{
				leftMouseMode = 0;
				if (Cursor == Cursors.NoMove2D)
				{
					leftMouseMode = 1; //perspective calc
					// Markers are switched off for the drag; their previous state is restored on
					// mouse up.
					bMouseDown = manager.MarkerManager.Enabled; //keep state
					manager.MarkerManager.Enabled = false;
					perspectiveTimer.Start();

					paintData = false;
					Invalidate();
				}
				else if (Cursor == Cursors.Hand)
				{
					if (manager.Legend.LeftMouseDown(e))
						leftMouseMode = 3; //drag legend around
				}
				else if ((Cursor == Cursors.SizeNS) || (Cursor == Cursors.SizeWE))
				{
					leftMouseMode = 4; //move marker
				}
				else
				{
					frontPlaneBounds = manager.LayoutManager.FrontPlaneBounds;
					if (frontPlaneBounds.Contains(e.Location))
					{
						leftMouseMode = 2;
						zoomRectMode = false;
						prevZoomRect = Rectangle.Empty;

						// With Shift, the anchor moves to the plane's top edge (horizontal base)
						// or left edge. The drag end is then pinned to the opposite edge, so the
						// zoom covers the full value range. Example: Shift-press at x 70 gives
						// anchor (70, Top).
						bShiftMouseDown = ModifierKeys == Keys.Shift;
						if (bShiftMouseDown)
						{
							if (manager.LayoutManager.BaseAlign == Alignment.Horizontal)
								pMouseDown = new Point(e.X, frontPlaneBounds.Top);
							else
								pMouseDown = new Point(frontPlaneBounds.Left, e.Y);
						}
						else
							pMouseDown = e.Location;
					}
				}
			}
		}

		/// <summary>
		/// Without a button, the cursor is chosen by priority: marker, then legend, then the
		/// back-centre handle (perspective only, within 10 pixels either way). Marker value labels
		/// update only under the plain cross cursor. With the left button, the mode from mouse down
		/// is carried on.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.None)
			{
				Cursor newCursor = Cursors.Cross;

				if (manager.MarkerManager.MouseOverMarker(e))
				{
					newCursor = manager.LayoutManager.BaseAlign == Alignment.Horizontal ?
						Cursors.SizeWE : Cursors.SizeNS;
				}
				else if (manager.Legend.MouseMove(e))
					newCursor = Cursors.Hand;
				else if (manager.LayoutManager.PlaneCount > 1)
				{
					Point backcenter = manager.LayoutManager.BackPlaneCenter;
					if ((backcenter.X - 10 < e.X) && (e.X < backcenter.X + 10)
						&& (backcenter.Y - 10 < e.Y) && (e.Y < backcenter.Y + 10))
						newCursor = Cursors.NoMove2D;
				}

				if (newCursor == Cursors.Cross)
					manager.MarkerManager.UpdateValueLabels();
				Cursor = newCursor;
			}
			else if (e.Button == MouseButtons.Left)
			{
				if (leftMouseMode == 3)
				{
					manager.Legend.LeftMouseDrag(e);
				}
				else if (leftMouseMode == 4)
				{
					manager.MarkerManager.MoveMarker(e);
				}
				else if (leftMouseMode == 1)
				{
					// Restarting the timer pushes the repaint of curve data back until 500 ms
					// after this move.
					paintData = false;
					perspectiveTimer.Stop();
					perspectiveTimer.Start();

					Rectangle oldbounds = Bounds;

					manager.LayoutManager.SetBackPlaneCenter(e.Location);
					manager.LayoutManager.DoLayout();

					// If the new layout moved the control, the cursor shifts by the same amount so
					// it stays over the same spot on the chart. The axis controls are updated at
					// once.
					if (oldbounds != Bounds) //we've grown, need to move mouse to accomodate
					{
						Cursor.Position += new Size(Bounds.Location.X - oldbounds.Location.X,
							Bounds.Location.Y - oldbounds.Location.Y);

						foreach (Axis axis in manager.AbManager.Axes)
							axis.Control.Update();
						foreach (Axis axis in manager.AcManager.ValueAxes)
							axis.Control.Update();
					}

					manager.Invalidate();
				}
				else if (leftMouseMode == 2)
				{
					// The reversible frame inverts pixels, so drawing the previous rectangle again
					// erases it. It works in screen coordinates, hence the conversions.
					if (!prevZoomRect.IsEmpty)
						ControlPaint.DrawReversibleFrame(prevZoomRect, manager.Res.chartColor, FrameStyle.Thick);

					Point scrMouseDown = PointToScreen(pMouseDown);
					Point curMouse;
					if (bShiftMouseDown)
					{ //shift has been pressed, so zoom the entire chart in a vertical strip
						if (manager.LayoutManager.BaseAlign == Alignment.Horizontal)
							curMouse = PointToScreen(new Point(e.X, frontPlaneBounds.Bottom));
						else
						curMouse = PointToScreen(new Point(frontPlaneBounds.Right, e.Y));
					}
					else
						curMouse = PointToScreen(e.Location);

					// Normalised so width and height are positive whichever way the drag went.
					// Example: down (50,40), current (20,90) gives X 20, width 30, Y 40, height
					// 50.
					Rectangle rect = Rectangle.Empty;
					if (scrMouseDown.X < curMouse.X)
					{
						rect.X = scrMouseDown.X;
						rect.Width = curMouse.X - scrMouseDown.X;
					}
					else
					{
						rect.X = curMouse.X;
						rect.Width = scrMouseDown.X - curMouse.X;
					}
					if (scrMouseDown.Y < curMouse.Y)
					{
						rect.Y = scrMouseDown.Y;
						rect.Height = curMouse.Y - scrMouseDown.Y;
					}
					else
					{
						rect.Y = curMouse.Y;
						rect.Height = scrMouseDown.Y - curMouse.Y;
					}

					rect.Intersect(RectangleToScreen(frontPlaneBounds));
					// A frame appears only once either side exceeds 10 pixels. The first such move
					// pauses the manager and remembers in bMouseDown whether it was already
					// paused.
					if (rect.Width > 10 || rect.Height > 10)
					{
						if (!zoomRectMode)
						{
							bMouseDown = manager.Paused;
							zoomRectMode = true;
							manager.Pause();
						}
						ControlPaint.DrawReversibleFrame(rect, manager.Res.chartColor, FrameStyle.Thick);
						prevZoomRect = rect;
					}
					else
						prevZoomRect = Rectangle.Empty;
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (leftMouseMode == 3)
				{
					manager.Legend.LeftMouseUp();
				}
				else if (leftMouseMode == 4)
				{
					manager.MarkerManager.MoveMarker(e);
				}
				else if (leftMouseMode == 1)
				{
					// If the timer had not fired yet, its work is done here instead.
					if (!paintData)
					{
						perspectiveTimer.Stop();
						paintData = true;
						manager.CalcPaintData(null);
						Invalidate();
					}
					manager.MarkerManager.Enabled = bMouseDown;
				}
				else if (leftMouseMode == 2)
				{
					// Zoom is applied only if the last frame drawn was over 10 pixels on a side.
					// Both points are taken relative to the front-plane origin.
					if (prevZoomRect.Width > 10 || prevZoomRect.Height > 10)
					{
						AxisBase baseaxis = manager.AbManager.BaseAxis;
						List<AxisValue> valaxes = manager.AcManager.ValueAxes;

						Point pCurMouse = e.Location;
						Point pRectOrigin = frontPlaneBounds.Location;

						if (bShiftMouseDown)
						{ //shift has been pressed, so zoom the entire chart in a vertical strip
							if (manager.LayoutManager.BaseAlign == Alignment.Horizontal)
								pCurMouse = new Point(e.X, frontPlaneBounds.Bottom);
							else
								pCurMouse = new Point(frontPlaneBounds.Right, e.Y);
						}
						// After the swap, X is always along the base axis and Y along the value
						// axes. pMouseDown is overwritten, which is harmless because the next
						// press resets it.
						if (manager.LayoutManager.BaseAlign == Alignment.Vertical)
						{ //swap coordinates
							pCurMouse = new Point(pCurMouse.Y, pCurMouse.X);
							pMouseDown = new Point(pMouseDown.Y, pMouseDown.X);
							pRectOrigin = new Point(pRectOrigin.Y, pRectOrigin.X);
						}

						// Resumes only if the manager was not paused before the zoom began.
						if (!bMouseDown)
							manager.UnPause(false);

						using (Graphics gfx = CreateGraphics())
						{
							// The base axis is zoomed to the dragged pixel span and the axes are
							// recomputed. Then each value axis is zoomed, followed by layout,
							// markers and paint data, in that order.
							baseaxis.Zoom(pMouseDown.X - pRectOrigin.X, pCurMouse.X - pRectOrigin.X);
							manager.AbManager.CalcAxes(gfx);

							foreach (AxisValue av in valaxes)
							{
								av.Zoom(pMouseDown.Y - pRectOrigin.Y, pCurMouse.Y - pRectOrigin.Y);
							}

							manager.LayoutManager.DoLayout(gfx);
							manager.MarkerManager.Update();
							manager.CalcPaintData(null);
							manager.Invalidate();
						}

						manager.View.OnRectZoom();
					}
					else //it wasn't a zoom event at all, right?
					{
						// A drag too small to zoom undoes the pause it caused, unless the manager
						// was paused already.
						if (zoomRectMode && !bMouseDown)
							manager.UnPause(true);
					}
					// Repaints the whole view in both cases, painting over the last reversible
					// frame left on screen.
					manager.View.Invalidate(false);
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				// A fresh menu is built on each right click. It is disposed via BeginInvoke after
				// closing so that disposal runs after the Closed handler returns.
				ContextMenuStrip menu = new ContextMenuStrip();

				manager.Legend.AddProperties(menu, e);

				ToolStripMenuItem item;
				item = new ToolStripMenuItem(Properties.Resources.ZoomUndoPopup,
					ResourceSettings.ToolbarImages.Images[2], manager.View.BtnZoomUndoClick);
				item.ShortcutKeyDisplayString = "F3";
				// Undo and clear are enabled only when zoomed; autoscale is always available.
				item.Enabled = manager.IsZoomed();
				menu.Items.Add(item);

				item = new ToolStripMenuItem(Properties.Resources.ZoomClearPopup,
					ResourceSettings.ToolbarImages.Images[3], manager.View.BtnZoomClearClick);
				item.ShortcutKeyDisplayString = "F4";
				item.Enabled = manager.IsZoomed();
				menu.Items.Add(item);

				item = new ToolStripMenuItem(Properties.Resources.AutoscalePopup,
					Properties.Resources.autoscale_small, manager.View.BtnAutoScaleAllClick);
				item.ShortcutKeyDisplayString = "F5";
				menu.Items.Add(item);

				menu.Items.Add(new ToolStripSeparator());

				item = new ToolStripMenuItem(Properties.Resources.ShowToolbar, null, ShowToolbarClick);
				item.Checked = manager.View.ShowToolbar;
				menu.Items.Add(item);

				item = new ToolStripMenuItem(Properties.Resources.ShowLegend, null, ShowLegendClick);
				item.Checked = manager.Legend.Visible;
				menu.Items.Add(item);

				menu.Items.Add(new ToolStripSeparator());

				item = new ToolStripMenuItem(Properties.Resources.Properties + "...",
					Properties.Resources.prop, manager.View.OnShowProperties);
				// The index of the legend entry under the pointer, if any, selects the curve
				// passed in Tag to the properties handler. A negative index passes null.
				int ind = manager.Legend.RightMouseUp(e);
				item.Tag = (ind >= 0) ? manager.AcManager.Curves[ind] : null;
				item.Enabled = !manager.View.Locked;
				menu.Items.Add(item);

				menu.Closed += delegate { BeginInvoke(new MethodInvoker(menu.Dispose)); };
				menu.Show(PointToScreen(e.Location));
			}
		}

		void ShowToolbarClick(object sender, EventArgs e)
		{
			manager.View.ShowToolbar = !manager.View.ShowToolbar;
		}

		void ShowLegendClick(object sender, EventArgs e)
		{
			// The flag is toggled first, then the legend applies it and the manager performs the
			// collected actions.
			manager.General.showLegend = !manager.General.showLegend;
			SettingsActions actions = new SettingsActions(false);
			manager.Legend.ApplySettings(actions);
			manager.PerformActions(actions);
		}

		/// <summary>
		/// Cleared during a perspective drag; set again by the timer tick or on mouse up.
		/// </summary>
		bool paintData = true;
		void perspectiveTimer_Tick(object sender, EventArgs e)
		{
			// Stopping makes the timer one-shot. Paint data is recomputed before curves are
			// allowed to draw.
			perspectiveTimer.Stop();
			manager.CalcPaintData(null);
			paintData = true;
			Invalidate();
		}
	}
}
