/*
 * Draws a strip showing the base axis's whole memory: memRect is the full range, visRect the
 * visible window and trigPix the trigger position. CalcMem and CalcTrig derive these pixels from
 * the manager's base axis and trigger, on construction, resize and printing. Hovering picks a drag
 * target in mouseState: 1 for the trigger, 2 for the window. Dragging moves only these local
 * pixels, and mouse-up converts them back into the trigger fraction or the axis offset. While the
 * pointer is inside, the control is the manager's wheel handler and zooms the base axis.
 */
namespace qualelia.View.selleTro
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	[System.ComponentModel.ToolboxItem(false)]
	internal class ScopeOverview : Control, IMouseWheelHandler
	{
		// Declarations
		public const int MIN_WIDTH = 100;
		public const int MIN_HEIGHT = 19;

		private int trigPix;
		private ScopeManager manager;
		private Rectangle memRect;
		private Rectangle visRect;
		private Rectangle fillRect;
		/// <summary>
		/// Distance from the mouse-down point to visRect's left edge, so a drag keeps the grab
		/// point under the pointer.
		/// </summary>
		private int diffX;
		private int mouseState;
		private bool printing;
		private Size printSize;

		public ScopeOverview(ScopeManager manager)
		{
			SetStyle(
				ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer
				, true);
			this.manager = manager;
			CalcAll(false);
		}

		public void CalcAll(bool invalidate)
		{
			CalcMem(false);
			CalcTrig(false);

			if(invalidate) Invalidate();
		}

		public void CalcMem(bool invalidate)
		{
			memRect = new Rectangle(
				2, 
				Height / 2 - 2, 
				Width - 5, 
				4);

			AxisBase axis = manager.BaseAxis;

			// The visible offset counts from the right end of memory. ExtremeRange 1000,
			// VisibleOffset 200, VisibleRange 300 and a 195-pixel bar give visLeft round(0.5 ×
			// 195) = 98 and visWidth (int)(0.3 × 195) = 58.
			int visLeft = (int)Math.Round((float)(axis.ExtremeRange - axis.VisibleOffset 
				- axis.VisibleRange) / axis.ExtremeRange * memRect.Width);
			int visWidth = (int)((float)axis.VisibleRange / axis.ExtremeRange 
				* memRect.Width);
			if(visLeft == 0) visLeft++;
			// Shrinks the window so its right edge stays one pixel inside the bar. With the bumps
			// to 1, it never starts on the left border and never has zero width.
			if(memRect.Left + visLeft + visWidth >= memRect.Right)
			{
				visWidth -= memRect.Left + visLeft + visWidth - memRect.Right + 1;
			}
			if(visWidth == 0) visWidth++;
			visRect = new Rectangle(memRect.Left + visLeft,
				Height / 2 - 9 + 2,
				visWidth, 14);
			fillRect = new Rectangle(visRect.Left, memRect.Top, visRect.Width + 1,
				memRect.Height + 1);
			if(invalidate) Invalidate();
		}
	
		public void CalcTrig(bool invalidate)
		{
			// FctMemLength is the trigger position as a fraction of memory. For example, 0.25 on a
			// 195-pixel bar starting at 2 gives 2 + 48 = 50.
			trigPix = memRect.Left + (int)(manager.Trigger.FctMemLength * memRect.Width);
			if(invalidate) Invalidate();
		}

		private void SetTrigPix(int value)
		{
			int bmpDiv2 = manager.Res.OverViewTrigImage.Width / 2;
			if(value < memRect.X + bmpDiv2)
			{
				trigPix = memRect.X + bmpDiv2;
			}
			else if(value > memRect.Right - bmpDiv2)
			{
				trigPix = memRect.Right - bmpDiv2;
			}
			else
			{
				trigPix = value;
			}
		}

		private void SetVisRect(int value)
		{
			// Clamps the window one pixel inside the bar on both sides. fillRect follows, so the
			// background patch over the bar moves with it.
			if(value - diffX < memRect.Left + 1)
			{
				visRect.X = memRect.Left + 1;
			}
			else if(value - diffX + visRect.Width > memRect.Right - 1)
			{
				visRect.X = memRect.Right - visRect.Width - 1;
			}
			else
			{
				visRect.X = value - diffX;
			}
			fillRect.X = visRect.X;
		}
		
		protected override void OnMouseEnter(EventArgs e)
		{
			manager.MouseWheelHandler = this;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if(manager.MouseWheelHandler == this)
			{
				manager.MouseWheelHandler = null;
			}
			if(mouseState != 0)
			{
				mouseState = 0;
				Invalidate();	// needed to un-highlight the cross-bar
			}
			base.OnMouseLeave(e);
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.None)
			{
				// The trigger grab zone is three pixels wide, lies within visRect's height and
				// applies only when the base axis is not zoomed. It is tested first, so the
				// trigger wins where it overlaps the window.
				if(e.X >= trigPix - 1 && e.X <= trigPix + 1
					&& e.Y > visRect.Top && e.Y < visRect.Bottom
					&& !manager.BaseAxis.IsZoomed
					)
				{					
					if(mouseState != 1)
					{
						Cursor = Cursors.SizeWE;
						mouseState = 1;
						Invalidate();
					}
				}
				else
				{
					if(mouseState == 1)
					{
						Cursor = Cursors.Arrow;
						mouseState = 0;
						Invalidate();
					}	

					if(visRect.Contains(new Point(e.X, e.Y)))
					{
						if(mouseState != 2)
						{
							Cursor = Cursors.SizeAll;
							mouseState = 2;
							Invalidate();
						}
					}
					else
					{
						if(mouseState == 2)
						{
							Cursor = Cursors.Arrow;
							mouseState = 0;
							Invalidate();
						}	
					}
				}
			}
			else if(e.Button == MouseButtons.Left)
			{
				if(mouseState == 1)
				{
					SetTrigPix(e.X);
					Invalidate();
				}
				else if(mouseState == 2)
				{
					SetVisRect(e.X);
					Invalidate();
				}
			}
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!Focused)
				Focus ();
			diffX = e.X - visRect.X;
		}

		protected override void OnMouseUp(MouseEventArgs e)	
		{
			if(e.Button == MouseButtons.Left)
			{
				if(mouseState == 1)
				{
					// Inverse of CalcTrig: trigPix 50 on a 195-pixel bar starting at 2 gives 48 /
					// 195 ≈ 0.246.
					manager.Trigger.FctMemLength = (float)(trigPix - memRect.Left) 
						/ memRect.Width;
					manager.OverlayManager.UpdateTriggerOverlays(true, false);
					Graphics gfx = manager.BaseAxis.Control.CreateGraphics();
					manager.BaseAxis.OnBaseTriggerMoved(gfx);
					gfx.Dispose();
				}
				else if(mouseState == 2)
				{
					// The fraction of the bar to the right of the window, matching CalcMem, which
					// measures the offset from the right end.
					float pctMaxOffset = (float)(memRect.Right - visRect.Right) / memRect.Width;
					manager.BaseAxis.SetPctMaxOffset(pctMaxOffset);
				}
				
				if(mouseState != 0)
				{
					mouseState = 0;
					Cursor = Cursors.Arrow;
				}
			}
			else if(e.Button == MouseButtons.Right)
			{
				ContextMenuStrip menu = new ContextMenuStrip();
				ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resources.Properties + "...", Properties.Resources.properties_small, new System.EventHandler(manager.View.OnShowProperties) );
				item.Enabled = !manager.View.Locked;
				menu.Items.Add(item);
				// Disposal goes through BeginInvoke, so it runs after the Closed event has
				// returned.
				menu.Closed += delegate { BeginInvoke(new MethodInvoker(menu.Dispose)); };
				menu.Show(PointToScreen(e.Location));
			}
		}

		private void DoPaint(Graphics gfx)
		{
			Resources res = manager.Res;
			
			gfx.DrawRectangle(res.forePen, memRect);
			gfx.DrawRectangle(mouseState == 2 ? res.gridPen : res.forePen, visRect);
            // When printing, the fill is shifted half a pixel up and left, and the trigger image
            // is shifted left to match.
            if (printing)
                gfx.FillRectangle(res.backBrush, new RectangleF(fillRect.X - 0.5f, fillRect.Y - 0.5f, fillRect.Width, fillRect.Height));
            else
				gfx.FillRectangle(res.backBrush, fillRect);
			gfx.DrawLine(res.forePen, memRect.Left + 3, memRect.Top + 2, 
				memRect.Right - 3, memRect.Top + 2);
			
			gfx.DrawLine(mouseState == 1 ? res.gridPen : res.forePen, 
				trigPix, visRect.Top + 1, trigPix, visRect.Bottom - 1);
			Image trigBmp = manager.Res.OverViewTrigImage;
			gfx.DrawImage(trigBmp, (float)(trigPix - trigBmp.Width / 2 - (printing ? 0.5 : 0)), 
				memRect.Top + 2 - trigBmp.Height / 2);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if(!Visible) return;
			DoPaint(e.Graphics);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(manager.Res.backBrush, e.ClipRectangle);
		}

		/// <summary>
		/// Hides Control.Width and Height inside this class only, so the geometry code sees the
		/// print rectangle's size while printing is set.
		/// </summary>
		new private int Width
		{ 
			get { return printing ? printSize.Width : base.Width; } 
			set { base.Width = value; }
		}
		new private int Height
		{ 
			get { return printing ? printSize.Height : base.Height; } 
			set { base.Height = value; }
		}

		public void Print(Graphics gfx, Rectangle rect)
		{			
			gfx.FillRectangle(manager.Res.backBrush, rect);

			Matrix m = gfx.Transform;
			gfx.TranslateTransform(rect.X, rect.Y);

			// printSize and printing must be set before CalcAll so the geometry fits the print
			// rectangle. Afterwards the transform is restored and the geometry recomputed for the
			// screen.
			printSize = rect.Size;
			printing = true;
			CalcAll(false);
			DoPaint(gfx);

			gfx.Transform = m;
			printing = false;
			CalcAll(false);
		}

		protected override void OnResize(EventArgs e)
		{			
			CalcAll(true);
		}	

		#region IMouseWheelHandler Members

		public void HandleMouseWheel(int delta)
		{
			AxisBase axis = manager.BaseAxis;
			if(axis.Mode == AxisBaseMode.Value)
			{
				// Passes 0.5 and a factor of 0.9 for a negative delta, 1/0.9 otherwise. The
				// updates run only if Zoom returns true.
				if(manager.BaseAxis.CurrentScale.Zoom(
					0.5,
					delta < 0 ? 0.9f : (1.0f / 0.9f)))
				{
					Graphics gfx = axis.Control.CreateGraphics();
					// A value-mode zoom can change the label width. A new width needs a full
					// manager layout and repaint; otherwise only this strip and the chart are
					// repainted.
					bool widthChanged		 = axis.Layout.DoLayout(
						gfx, axis.CurrentScale) != axis.Control.LocalWidth;
					gfx.Dispose();

					if(widthChanged)
						manager.DoLayout();

					manager.OverlayManager.EnterInteractionMode(axis);
					manager.CalcCurvePaintData(axis, false);
					manager.OverlayManager.LeaveInteractionMode();
					manager.View.SignalGrid.UpdateBaseMarkerValues();					
					manager.OverlayManager.UpdateMarkerBaseText();
					manager.View.Overview.CalcMem(true);

					if(widthChanged)
						manager.Invalidate(true);
					else
					{
						this.Invalidate();
						manager.Chart.Invalidate();						
					}
				}
			}
			else
			{
				if(manager.BaseAxis.TimeScale.Zoom(
					0.5,
					delta < 0 ? 0.9f : (1.0f / 0.9f)))
				{
					manager.OverlayManager.EnterInteractionMode(axis);
					manager.CalcCurvePaintData(axis, false);
					manager.OverlayManager.LeaveInteractionMode();
					manager.View.SignalGrid.UpdateBaseMarkerValues();					
					manager.OverlayManager.UpdateMarkerBaseText();
					manager.View.Overview.CalcMem(true);
				}
			}
		}

		#endregion
	}
}
