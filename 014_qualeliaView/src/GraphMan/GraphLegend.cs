/*
 * Paints a graph's legend into an overlay window, with one row per visible channel reference
 * grouped under its y-axis by connecting lines, and can show each channel's value at a cursor
 * timestamp. Assigning RectLegend creates the overlay through the manager the first time; its
 * paint handler and Print both go through InternalPaint. Mouse and drag handlers find the row
 * under the pointer with GetObjectFromPoint, which shifts points by the legend origin. During a
 * drag, the static DragSource holds the dragged object, and UpdateArrowPosition keeps an insertion
 * arrow whose index DragDrop passes to OnDrop.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using qualelia.View.Common;

namespace qualelia.View.GraphMan
{
	//----------------------------------------------
	public class GraphLegend
	{
		#region Properties
		public static readonly int OuterOffset = 5;
		public static readonly int InnerOffset = 5;

		/// <summary>
		/// Static, so every legend shares it: MouseDown sets it just before DoDragDrop and clears
		/// it afterwards, and GiveFeedback reads it to choose the cursor.
		/// </summary>
		public static object DragSource = null;		// valid during Dragging
		/// <summary>
		/// -1 means no arrow; 0 is the image drawn above a row's midline and 1 the image drawn
		/// below it.
		/// </summary>
		protected int arrowIndex = -1;				// valid during dragging
		protected Point arrowLocation = new System.Drawing.Point(0, 0);
		/// <summary>
		/// Last client point seen by DragOver, so repeated events at the same position do no work.
		/// </summary>
		protected Point prevDropPoint = new System.Drawing.Point(0, 0);

		/// <summary>
		/// A negative value means no values are shown; PositionLegend reserves extra width only
		/// while it is zero or more.
		/// </summary>
		protected long currentX = -1;				// Timestamp in ms. Gets updated via UpdateLegend.
		protected double currentScalePos;			// Zero based. Must be updated with currentX. Updated via UpdateLegend.

		public string TooltipText;

		Graph graph;
		/// <summary>
		/// Row height and column width, set on each paint; CreateDragImage and UpdateArrowPosition
		/// use the value left by the last paint.
		/// </summary>
		int widthYAxis;
		int nr;
		protected qualelia.Utility.OverlayWindow overlay;
		#endregion
		protected Rectangle rectLegend;
		public Rectangle RectLegend
		{
			get { return rectLegend; }
			set
			{
				// Skips the overlay update when the bounds are unchanged.
				if (rectLegend == value)
					return;
				rectLegend = value;
				// The overlay is created lazily, once, from the first non-empty rectangle, and
				// paints through OnPaint.
				if (overlay == null && !rectLegend.IsEmpty)
					overlay = graph.manager.CreateOverlayWindow(rectLegend, new PaintEventHandler(OnPaint));
				overlay.Bounds = rectLegend;
			}
		}
		/// <summary>
		/// Does nothing before the overlay exists; bUpdate forces the repaint to happen at once.
		/// </summary>
		public void Invalidate(bool bUpdate)
		{
			if (overlay == null)
				return;

			overlay.Invalidate();
			if (bUpdate)
				overlay.Update();
		}

		#region Constructor/Destructor
		public GraphLegend(Graph graph)
		{
			nr = graph.Nr;
			this.graph = graph;

			// Starting currentX at 0 rather than -1 makes the first layout reserve room for
			// values.
			if (graph.manager.ShowValuesInLegend)
				currentX = 0;
		}
		public void Dispose()
		{
			if (overlay != null)
			{
				overlay.Close();
				overlay = null;
			}
		}
		#endregion
		public void PositionLegend(Size legendSize)
		{
			if (currentX >= 0)
			{
				// assume a width for the value panel. 
				using (Graphics g = graph.content.CreateGraphics())
                    {
                        // Reserves the measured width of a fixed formatted sample value for the
                        // value text, then caps the total at the inner width less OuterOffset.
                        SizeF s = g.MeasureString(qualelia.Utility.TextFormatter.AutoFormat(3.5355533e+10f), graph.gdi.fontLegend);
                        legendSize.Width += (int)(s.Width + 1);
                        int maxWidth = graph.rectInner.Width - OuterOffset;
                        legendSize.Width = Math.Min(maxWidth, legendSize.Width);
                    }
			}
			// calculate new Position
			Point topLeft = new Point();
			// RightToLeft and BottomToTop anchor the legend top-left, LeftToRight top-right,
			// TopToBottom bottom-left; any other value leaves it at (0,0).
			switch (graph.manager.LayoutType)
			{
				case LayoutType.RightToLeft:
				case LayoutType.BottomToTop:
					topLeft = new Point(graph.rectInner.Left + OuterOffset,
						graph.rectInner.Top + OuterOffset);
					break;
				case LayoutType.LeftToRight:
					topLeft = new Point(graph.rectInner.Right - OuterOffset - legendSize.Width,
						graph.rectInner.Top + OuterOffset);
					break;
				case LayoutType.TopToBottom:
					topLeft = new Point(graph.rectInner.Left + OuterOffset,
						graph.rectInner.Bottom - OuterOffset - legendSize.Height);
					break;
			}
			RectLegend = new Rectangle(topLeft, legendSize);
			// The overlay stays hidden, but keeps its bounds, while the style is Invisible.
			if (overlay != null)
				overlay.Visible = (graph.manager.LegendStyle != LegendStyle.Invisible);
		}
		#region Paint

		protected void OnPaint(object sender, PaintEventArgs e)
		{
			InternalPaint(e.Graphics);
		}

		protected void InternalPaint(Graphics g)
		{
			if (graph == null)
				return;
			if (graph.manager.LegendStyle == LegendStyle.Invisible)
				return;

			GdiResources gdi = graph.gdi;
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Near;

			// Row height is the font height plus one; a 14.3-pixel font gives 15.
			widthYAxis = (int)(g.MeasureString("0", gdi.fontLegend).Height + 1);
            if (graph.manager.Config.LegendStyle == LegendStyle.Opaque)
            {
                using (SolidBrush brushBack = new SolidBrush(Color.Lavender))
                    g.FillRectangle(brushBack, RectLegend);
                g.DrawRectangle(Pens.Black, RectLegend.X, RectLegend.Y, RectLegend.Width - 1, RectLegend.Height - 1);
            }
			// Appending the translation lets rows be drawn in legend-relative coordinates, which
			// is how cr.rectLegend is stored; the saved matrix is restored after the loop.
			Matrix m = g.Transform;
			g.TranslateTransform(RectLegend.X, RectLegend.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
			
			int textLeft = 0;
			int left = 0;
			int right = 0;
			int yText = 0;
			foreach (YAxis yAxis in graph.yAxises)
			{
				bool bFirst = true;
				Pen pen = null;
				foreach (ChannelRef cr in yAxis.channelRefs)
				{
					if (cr.bVisible && !cr.rectLegend.IsEmpty)
					{
						int colWidth = widthYAxis;
						// The first visible channel of an axis draws a short stub: with colWidth
						// 16, right = left+12, textLeft = left+6, yText = top+8. Each later
						// channel extends a line one row down from textLeft, then right to the
						// stub's end, forming a bracket.
						if (bFirst)
						{
							bFirst = false;
							pen = gdi.penChannel[cr.ColorIndex];
							pen.Width = 1;
							left = cr.rectLegend.Left;
							right = left + colWidth * 3 / 4;
							textLeft = (left + right) / 2;
							yText = cr.rectLegend.Top + colWidth / 2;
							g.DrawLine(pen, left, yText, right, yText);
						}
						else
						{	// draw in two pieces to avoid the triangle to 
							// the left of the y-axis symbol
							g.DrawLine(pen, textLeft, yText, textLeft, yText + colWidth);
							yText += colWidth;
							g.DrawLine(pen, textLeft, yText, right, yText);
						}
						float valAtCursor = 0.0F;
						// A value is read only when a cursor timestamp is set and the channel
						// supports it; otherwise 0 is passed with the flag false so the text omits
						// the value.
						bool valueIsSupported = currentX >= 0 && cr.GetValueIsSupported;
						if (valueIsSupported)
						{
							valAtCursor = cr.GetValue(currentX, currentScalePos, false);
						}
						string strVal = cr.GetLegendText(valAtCursor, valueIsSupported);
						g.DrawString(
							strVal,
							gdi.fontLegend,
							gdi.brushChannel[cr.ColorIndex],
							cr.rectLegend.Left + colWidth, cr.rectLegend.Top,
							format);

						// The error icon goes 3 pixels past the end of the text, centred
						// vertically in the row.
						if (!cr.Valid)
						{
							SizeF size = g.MeasureString(strVal, gdi.fontLegend);
							int x = (int)(cr.rectLegend.Left + colWidth + size.Width + 3);
							int y = cr.rectLegend.Top + (cr.rectLegend.Height - GdiResources.error.ImageSize.Height) / 2;
							g.DrawImage(GdiResources.error.Images[0], new Rectangle(x, y, GdiResources.error.ImageSize.Width, GdiResources.error.ImageSize.Height));
						}
					}
				}
			}
			g.Transform = m;
			m.Dispose();
			format.Dispose();

			// Drawn after the transform is restored because arrowLocation already includes the
			// legend offset.
			if (arrowIndex >= 0)
				g.DrawImageUnscaled(GdiResources.arrows.Images[arrowIndex], arrowLocation);
		}
		#endregion
		#region IGraph Member
		/// <summary>
		/// Returns early when neither timestamp nor scale position changed, unless forced.
		/// </summary>
		public void UpdateLegend(long timestamp, double scalePos, bool force)
		{
			// test if legend has changed
			if (currentX == timestamp && currentScalePos == scalePos && !force)
				return;

			currentScalePos = scalePos;
			// Layout is redone only when currentX crosses between negative and non-negative, since
			// that changes the width PositionLegend reserves; other changes just repaint.
			if (currentX < 0 && timestamp >= 0)
			{
				currentX = timestamp;
				graph.LayoutLegend();
			}
			else if (currentX >= 0 && timestamp < 0)
			{
				currentX = timestamp;
				graph.LayoutLegend();
			}
			else
				currentX = timestamp;

			Invalidate(false);
		}
		#endregion
		#region Printing
		/// <summary>
		/// Replaces, rather than composes with, the printer transform by a translation to the
		/// manager's Left/Top, then restores the original afterwards.
		/// </summary>
		public void Print(Graphics printGfx)
		{
			// save old Value
			Matrix orgMatrix = printGfx.Transform;

			// create translation for page sel.value
			Matrix offsetMatrix = new System.Drawing.Drawing2D.Matrix();
			offsetMatrix.Translate(graph.manager.Left, graph.manager.Top);
			printGfx.Transform = offsetMatrix;

			InternalPaint(printGfx);

			// restore
			printGfx.Transform = orgMatrix;
			orgMatrix.Dispose();
			offsetMatrix.Dispose();
		}

		#endregion
		#region GetObjectFromPoint
		// p is relativ to the Content/Graph, NOT the graph.manager.
		protected object GetObjectFromPoint(Point p)
		{
			return GetObjectFromPoint(p, true);
		}
		/// <summary>
		/// Points are converted to legend coordinates first. Each axis's own rectangle is checked
		/// before its channels when bReturnYAxis is set; channels are searched only when the axis
		/// rectangle reaches down to the point. The first hit wins, and null means nothing was hit.
		/// </summary>
		protected virtual object GetObjectFromPoint(Point p, bool bReturnYAxis)
		{
			p = new Point(p.X - RectLegend.X, p.Y - RectLegend.Y);
			foreach (YAxis yAxis in graph.yAxises)
			{
				// FIRST check for Yaxis object!
				if (bReturnYAxis)
				{
					Rectangle rc = yAxis.rectLegend;
					if (rc.Contains(p))
						return yAxis;
				}

				// overall height fits?
				if (yAxis.rectLegend.Bottom >= p.Y)
				{
					foreach (ChannelRef cr in yAxis.channelRefs)
					{
						if (cr.rectLegend.Contains(p))
							// found graph object
							return cr;
					}
				}
			}
			return null;
		}
		#endregion
		#region Mouse
		// p is relative to the Content/Graph, NOT the graph.manager.
		public bool MouseMove(MouseEventArgs e)
		{
			// Returns false with the arrow cursor when nothing is hit so the caller can handle the
			// move; cursor 3 marks a y-axis, 1 a digital channel, 0 any other channel, and only
			// channels update the tooltip.
			Point p = new Point(e.X, e.Y);

			object o = GetObjectFromPoint(p);
			if (o == null)
			{
				Cursor.Current = Cursors.Arrow;
				return false;
			}
			else
			{
				if (o is YAxis)
					Cursor.Current = GdiResources.cursors[3];
				else if (o is ChannelRef)
				{
					ChannelRef cr = (ChannelRef)o;
					if (cr.Digital)
						Cursor.Current = GdiResources.cursors[1];
					else
						Cursor.Current = GdiResources.cursors[0];
					TooltipText = cr.GetComment();
				}
			}
			return true;
		}
		/// <summary>
		/// Always reports the event as handled. A right click on an axis or channel opens a
		/// one-item menu unless the manager is locked, and the item's Tag carries the object to
		/// OnRemoveAxisOrSignal.
		/// </summary>
		public bool MouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// if there is an object at this point, allow deleting.
				if (!graph.manager.Locked)
				{
					Point p = new Point(e.X, e.Y);
					object o = GetObjectFromPoint(p);
					if (o != null)
					{
						ContextMenuStrip pmenu = new ContextMenuStrip();
                        if (o is ChannelRef)
                        {
                            ToolStripMenuItem remove = new ToolStripMenuItem(qualelia.View.Properties.Resources.RemoveSignal, null, new EventHandler(OnRemoveAxisOrSignal));
                            remove.Tag = o;
                            pmenu.Items.Add(remove);
                        }
					    else if (o is YAxis)
                        {
                            ToolStripMenuItem removeAxis = new ToolStripMenuItem(View.Properties.Resources.Recorder_RemoveYAxis, null, new EventHandler(OnRemoveAxisOrSignal));
					        removeAxis.Tag = o;
                            pmenu.Items.Add(removeAxis);
                        }
                        if (pmenu.Items.Count > 0)
                            pmenu.Show(graph.manager.PointToScreen(p));
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Real-time updates are suspended around the removal, the layout and the repaint, and
		/// resumed only after all three.
		/// </summary>
		protected void OnRemoveAxisOrSignal(object sender, EventArgs e)
		{
			ToolStripMenuItem item = sender as ToolStripMenuItem;
			if (item == null)
				return;
						// remove Given Object
			if (item.Tag is ChannelRef)
			{
                GraphManager man = graph.manager;
                man.SuspendRealTime();
				ChannelRef cr = (ChannelRef)item.Tag;
				cr.yAxis.RemoveChannel(cr);
				cr.Dispose();
                    //maybe the yaxis is removed now (when i was the last channel)
				man.DoLayout();
				Invalidate(false);
                man.ResumeRealTime();
			}
			else if (item.Tag is YAxis)
			{
                GraphManager man = graph.manager;
                man.SuspendRealTime();
				YAxis yAxis = (YAxis)item.Tag;
				// Removal goes through the axis's own graph, with the flag set to true.
				yAxis.graph.RemoveYAxis(yAxis, true);
                man.DoLayout();
				Invalidate(false);
                man.ResumeRealTime();
			}
		}
		#endregion
		#region DragDrop
		/// <summary>
		/// Only channels get an image; null for anything else makes MouseDown drag without one. A
		/// 20-pixel icon column precedes the text, height is at least 17 and both sides are capped
		/// at 255. With widthYAxis 15 and a row 120 wide, the bitmap is 125×17.
		/// </summary>
		protected Bitmap CreateDragImage(object srcObject, out Point hotSpot)
		{
			hotSpot = new Point(0, 0);
			if (!(srcObject is ChannelRef))
				return null;

			ChannelRef cr = (ChannelRef)srcObject;
			int height = Math.Max(widthYAxis, 17);
			Rectangle rcLeft = new Rectangle(0, 0, 20, height);
			Rectangle rcText = new Rectangle(rcLeft.Right, 0, cr.rectLegend.Width - widthYAxis, height);

			// create DragImage
			// BUGFIX: Max 256 * 256 Pixels can be used because of Win95 restrictions!
			Graphics tempGr = Graphics.FromHwnd(IntPtr.Zero);
			Bitmap dragImg = new Bitmap(Math.Min(255, rcText.Right), Math.Min(255, height), tempGr);
			tempGr.Dispose();

			Graphics g = Graphics.FromImage(dragImg);
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

			// Magenta fills the background because DragImage is given Magenta as its transparent
			// colour.
			g.FillRectangle(Brushes.Magenta, 0, 0, dragImg.Width, dragImg.Height);

            ImageList chanImgList = graph.manager.ViewHost.GetChannelImageList();
            int idx = cr.ImageIndex;
            // The icon is skipped when the channel's image index is outside the list.
            if (idx < chanImgList.Images.Count)
                chanImgList.Draw(g, rcLeft.Location, idx);

            g.DrawString(
				cr.Name,
				graph.gdi.fontLegend,
				Brushes.Black,
				rcText.X, rcText.Y);

			g.Dispose();
			// The hot spot sits on the left edge, halfway down the image.
			hotSpot.Y = dragImg.Height / 2;
			hotSpot.X = 0;
			return dragImg;
		}
		public bool MouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Point startPos = System.Windows.Forms.Cursor.Position;
				Point curPoint = new Point(e.X, e.Y);
				// A 2D y-axis is swapped for its first channel just below, so it drags like a
				// channel.
				object o = GetObjectFromPoint(curPoint, true);
				if (o == null)
					return false;	// not for us

                GraphManager gm = graph.manager;

                //suspend the update (don't know why we are doing this)
                gm.OnBeginDrag();


				// if we have a YAxis2D, use the channelRef instead
				if (o is YAxis2D)
					o = ((YAxis2D)o).channelRefs[0];

                // INT: highlight ref pos in yAxis
				ChannelRef cr = o as ChannelRef;
				// The pen is thickened for the drag and thinned again afterwards, unless the
				// channel ends up removed.
				if (cr != null)
				{
					cr.PenWidth += 1;
					graph.content.Refresh();
					Invalidate(true);
                    gm.SetSelectedChannel(cr, this);
				}

                GraphManDragObject dragObj = new GraphManDragObject(o as IDragDropObject, graph.manager.ViewHost);

                // store Source
                DragSource = o;

				Point hotSpot;
				Bitmap dragImg = CreateDragImage(o, out hotSpot);

                System.Windows.Forms.DataObject dataObj = new DataObject(dragObj);

                // Channels also carry a ChannelDragObject with their Id alongside the
                // GraphManDragObject.
                if (o is ChannelRef)
                    dataObj.SetData(new qualelia.Client.View.ChannelDragObject(((ChannelRef)o).Id));

				DragDropEffects effect = DragDropEffects.Move;
				// The tooltip is hidden while the drag image is off, and only then is the image
				// shown again.
				if (dragImg != null)
				{
					// hide drag image 
					qualelia.View.Utility.DragImage.ShowImage(false);
					// hide tooltip AFTER hide drag image -> otherwise screen can remain black!
					this.graph.content.ShowTooltip(null, new Point(e.X, e.Y));
					qualelia.View.Utility.DragImage.ShowImage(true);
					using (qualelia.View.Utility.DragImage dimg = new qualelia.View.Utility.DragImage(dragImg, Color.Magenta, hotSpot))
					{
                        effect = graph.content.DoDragDrop(dataObj, DragDropEffects.Move);
					}
				}
				else
				{
                    effect = graph.content.DoDragDrop(dataObj, DragDropEffects.Move);
				}

				DragSource = null;	// reset back

				if (cr != null)	// we have extra check it is a channelref, because @#%¤% DragOperation
				{
                    // A rejected drop after the cursor moved removes and disposes the channel; a
                    // rejected drop without movement counts as a click and only restores the pen.
                    if (effect == DragDropEffects.None && startPos != System.Windows.Forms.Cursor.Position)
					{
						// delete yAxis if without Channel
						cr.yAxis.RemoveChannel(cr);
						cr.Dispose();
					}
					else
					{	// INT: lowlight ref pos in yAxis
						cr.PenWidth -= 1;
						if (graph.content != null)
							graph.content.Refresh();
						Invalidate(true);
					}
				}

				// Display it
				gm.OnEndDrag();
				// if we also "moved" data to another graph.manager
				if (gm != dragObj.CurrentGraphManager || effect == DragDropEffects.None)
					gm.DoLayout();
			}
			// Always returns false, including after a drag. The manager re-lays out after a drag
			// when the object reached another manager or the drop was rejected.
			return false;	// we didn't handle it text change -> start editing
		}
		/// <summary>
		/// A rejected drop uses default cursors; otherwise cursor 3 is shown for a y-axis, 6 while
		/// Control is held, else the arrow.
		/// </summary>
		public void GiveFeedback(GiveFeedbackEventArgs e)
		{
			if (e.Effect == DragDropEffects.None)
				e.UseDefaultCursors = true;
			else
			{
				e.UseDefaultCursors = false;
				if (DragSource is YAxis)
					Cursor.Current = GdiResources.cursors[3];
				else if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
					Cursor.Current = GdiResources.cursors[6];
				else
					Cursor.Current = Cursors.Arrow;
			}
		}
		/// <summary>
		/// Row midline example: a row with Top 40 and Height 16 has yText 48; a drop at y 50 picks
		/// arrow 1 at 49, and one at y 45 picks arrow 0 placed with its bottom at 48. Any
		/// non-channel clears the arrow, and the legend repaints only when index or position
		/// changed.
		/// </summary>
		protected void UpdateArrowPosition(object dragOver, Point dropPoint)
		{
			// dropPoint is client based - we need Graph based coordinates
			dropPoint = new System.Drawing.Point(
				dropPoint.X - RectLegend.X,
				dropPoint.Y - RectLegend.Y);

			int oldArrowIndex = arrowIndex;
			Point oldArrowLocation = arrowLocation;

			ChannelRef cr = dragOver as ChannelRef;
			if (cr != null)
			{
				int left = cr.rectLegend.Left;
				int right = left + widthYAxis * 3 / 4;
				int textLeft = (left + right) / 2;
				int yText = cr.rectLegend.Top + cr.rectLegend.Height / 2;

				if (dropPoint.Y > yText)
				{
					arrowIndex = 1;
					arrowLocation = new Point(textLeft, yText + 1);
				}
				else
				{
					arrowIndex = 0;
					arrowLocation = new Point(textLeft, yText - GdiResources.arrows.ImageSize.Height);
				}
				// arrowPos is graph based. graph drawing is content based
				// get Point relative to content: 
				arrowLocation = new Point(arrowLocation.X + RectLegend.X, arrowLocation.Y + RectLegend.Y);
			}
			else
				arrowIndex = -1;

			if (oldArrowIndex != arrowIndex
				|| oldArrowLocation != arrowLocation)
				Invalidate(false);
		}
		/// <summary>
		/// Returns false outside the legend so other handlers take over, after clearing the arrow.
		/// </summary>
		public bool DragOver(DragEventArgs e)
		{
			Point dropPoint = graph.manager.PointToClient(new Point(e.X, e.Y));
			if (prevDropPoint == dropPoint)
				return true;
			prevDropPoint = dropPoint;

			if (!RectLegend.Contains(dropPoint))
			{
				UpdateArrowPosition(null, dropPoint);
				// pass to others
				return false;
			}

			if (GraphManDragObject.IsDragObjectSupported(e.Data, graph.manager.ViewHost))
			{
				e.Effect = e.AllowedEffect;
				if (e.Data.GetDataPresent(typeof(GraphManDragObject)))
				{
					GraphManDragObject drObj = (GraphManDragObject)e.Data.GetData(typeof(GraphManDragObject));
					// A dragged Graph is passed to the manager's own drag-over handling instead of
					// the legend.
					if (drObj.DragObject is Graph)
					{
                        // swap the graphs in the lanrilio (the graph does not fit on the legend of the graph)
						graph.manager.OnGraphDragOver(e);
						return true;
					}
				}

				qualelia.View.Utility.DragImage.ShowImage(false);	// avoid flimmering
				
				// test for Channel DragObject
				object dragObject = GetObjectFromPoint(dropPoint, false);
				UpdateArrowPosition(dragObject, dropPoint);
				Invalidate(true);
				qualelia.View.Utility.DragImage.ShowImage(true);
			}

			return true;
		}
		/// <summary>
		/// A drop off every row targets the graph itself. The last arrowIndex tells OnDrop whether
		/// to insert above or below, and it is reset whether or not the data was usable.
		/// </summary>
		public void DragDrop(DragEventArgs e)
		{
			// decode DragObject
			GraphManDragObject drObj = GraphManDragObject.ExtractDragObjectFromClipboard(e.Data, graph.manager.ViewHost);

			if (drObj != null)
			{
				Point dropPoint = graph.manager.PointToClient(new Point(e.X, e.Y));
				object dropObject = GetObjectFromPoint(dropPoint);
				if (dropObject == null)
					dropObject = graph;
				// we support to be dropped onto any rect inside GraphManager

				GraphManager gm = graph.manager;
				// Layout is suspended while OnDrop changes the structure, and one full layout
				// follows.
				gm.SuspendLayout();
				drObj.DragObject.OnDrop(dropObject, arrowIndex, new Point(e.X, e.Y));
				gm.ResumeLayout(false);
				gm.DoLayout();
			}
			arrowIndex = -1;
		}
		/// <summary>
		/// Clearing with a null target removes any arrow left over from DragOver.
		/// </summary>
		public void DragLeave()
		{
			UpdateArrowPosition(null, new Point(0, 0));
		}
		#endregion
	}
}
