/*
 * Builds and paints a chart legend in an overlay window, with one row per curve, grouped by value
 * axis, and three columns: a bracket joining the curves of one axis, a fill-level bar, and the
 * curve's component and display name. Update rebuilds the rows from AcManager, sizes the window
 * from measured text and places it in a corner chosen by the layout's flip state. A 200 ms timer
 * then refreshes only the fill bars. Dragging a row onto another reorders curves through
 * AcManager.Swap and pauses the manager meanwhile, and a context-menu item removes the clicked
 * curve.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using qualelia.Utility;

namespace qualelia.View.FFT
{
    class Legend
    {
        /// <summary>
        /// Width of the node and buffer columns, and also the minimum row height, because Update
        /// starts the measured height at this value.
        /// </summary>
        private const int size = 16;
        private static Image imgErr = Properties.Resources.error_smaller;

        private Manager manager;
        private List<LegendEntry> entries;
        private OverlayWindow olwLegend;
        private Timer bufferTimer;
        private StringFormat textFormat;

        // for painting legend
        private int rowHeight;
        private Rectangle rNodes;
        private Rectangle rBuffers;
        private Rectangle rText;

        // for dragging legend
        private bool wasPaused;
        /// <summary>
        /// Row where the drag began and the row last hovered; iPrev is -1 while the pointer is
        /// outside the text column.
        /// </summary>
        private int iStart, iPrev;
        private qualelia.View.Utility.DragImage dragImage;

        // for removing item through context menu
        int iRemove;

        public Legend(Manager manager)
        {
            this.manager = manager;
            entries = new List<LegendEntry>();
            olwLegend = manager.OlwManager.CreateOverlayWindow(Rectangle.Empty, new PaintEventHandler(Paint));
            olwLegend.Visible = false;

            bufferTimer = new Timer();
            bufferTimer.Interval = 200;     // 5 x per sec
            bufferTimer.Enabled = false;
            bufferTimer.Tick += bufferTimer_Tick;

            textFormat = new StringFormat();
            textFormat.Trimming = StringTrimming.None;
            textFormat.Alignment = StringAlignment.Near;
            textFormat.LineAlignment = StringAlignment.Center;
        }

        public void ApplySettings(SettingsActions actions)
        {
            // Visibility and bounds are captured before Update so that a change can be detected
            // afterwards.
            bool visChanged = Visible;
            Rectangle rChanged = Bounds;

            Update();

            if (visChanged != Visible || rChanged != Bounds)
            {
                // the absolute scale may have to be moved as well
                actions.calcPaintData = true;
                actions.invalidateChart = true;
            }
        }

        public bool Visible
        {
            get
            {
                return olwLegend.Visible;
            }
        }

        public Rectangle Bounds
        {
            get
            {
                return olwLegend.Bounds;
            }
        }

        public void UpdateLocation()
        {
            UpdateLocation(olwLegend.Bounds.Size);
        }

        /// <summary>
        /// The legend sits 4 px from the top-left corner and moves to the right or bottom edge
        /// depending on the flip flags. For example, with an 800 px wide chart, a 200 px legend and
        /// no horizontal flip, X = 800 - 200 - 4 = 596.
        /// </summary>
        private void UpdateLocation(Size s)
        {
            Size cSize = manager.Chart.Size;
            const int hBorder = 4;
            Rectangle r = new Rectangle(new Point(hBorder, hBorder), s);

            if (!manager.LayoutManager.HorFlipped)
                r.X = cSize.Width - r.Width - hBorder;

            if (manager.LayoutManager.VerFlipped)
                r.Y = cSize.Height - r.Height - hBorder;

            olwLegend.Bounds = r;
            // Splits the legend into columns: nodes at [X, X+16), buffers at [X+16, X+32), and
            // text from X+32 to the right edge.
            rNodes = new Rectangle(r.X, r.Y, size, r.Height);
            rBuffers = new Rectangle(r.X + size, r.Y, size, r.Height);
            rText = new Rectangle(r.X + (size * 2), r.Y, r.Width - (size * 2), r.Height);
        }

        public void Update(Graphics gfx)
        {
            // Rows are rebuilt from scratch in axis order, so row indexes are only valid until the
            // next Update.
            entries.Clear();
            Size tSize = new Size(0, size);
            // calc size and fill entries
            qualelia.Client.Data.IChannelIdParser parser =
                manager.View.ChannelParser;
            foreach (AxisValue av in manager.AcManager.ValueAxes)
            {
                // for each curve belonging to this axis
                List<Curve> curves = manager.AcManager.GetCurves(av);
                for (int i = 0; i < curves.Count; i++)
                {
                    LegendEntry entry = new LegendEntry();
                    // node
                    if (curves.Count == 1)
                        entry.node = LegendNode.Single;
                    else if (i == 0)
                        entry.node = LegendNode.First;
                    else if (i == curves.Count - 1)
                        entry.node = LegendNode.Last;
                    else
                        entry.node = LegendNode.Center;
                    //amp or pow
                    if (curves[i].Component == qualelia.FFT.Managed.FFTComponent.Amplitude)
                        entry.text =
                            @"{" + Properties.Resources.ComponentAmplitude + @"}";
                    else if (curves[i].Component == qualelia.FFT.Managed.FFTComponent.Decibel)
                        entry.text =
                            @"{" + Properties.Resources.ComponentDecibel + @"}";
                    else
                        entry.text =
                            @"{" + Properties.Resources.ComponentPower + @"}";
                    entry.text = entry.text +
                        @" " + parser.GetDisplayName(curves[i].DataId);
                    // colors and buffer
                    entry.iColorCurve = curves[i].ColorIndex;
                    entry.buffer = curves[i].FillFactor;
                    entry.iColorAxis = av.ColorIndex;
                    // is fine?
                    entry.active = curves[i].IsActive();

                    entries.Add(entry);
                    Size s = Utility.MeasureText(gfx, entry.text, manager.Res.fontLegend);
                    tSize.Height = Math.Max(tSize.Height, s.Height);
                    tSize.Width = Math.Max(tSize.Width, s.Width);
                }
            }
            rowHeight = tSize.Height;
            // The legend and its refresh timer are active only when the legend is enabled in the
            // general settings and at least one curve exists.
            olwLegend.Visible = bufferTimer.Enabled = manager.General.showLegend && entries.Count > 0;
            if (olwLegend.Visible)
            {
                // The width is three columns of 16 plus the widest text, so the text column keeps
                // 16 px beyond the widest text, where PaintText places the error icon.
                UpdateLocation(new Size(size * 3 + tSize.Width, tSize.Height * entries.Count));
                olwLegend.Invalidate();
            }
        }

        public void Update()
        {
            Update(null);
        }

        /// <summary>
        /// Ticks are skipped during a drag. Each entry takes the fill factor of the curve at the
        /// same index in Curves, and only the buffer column is repainted.
        /// </summary>
        private void bufferTimer_Tick(object sender, EventArgs e)
        {
            if (olwLegend.Visible && !manager.View.Dragging)
            {
                List<Curve> curves = manager.AcManager.Curves;
                for (int i = 0; i < curves.Count && i < entries.Count; i++)
                    entries[i].buffer = curves[i].FillFactor;
                olwLegend.Invalidate(rBuffers);
            }
        }

        private void PaintNode(Graphics gfx, Rectangle r, LegendEntry e)
        {
            Pen p = manager.ResManager.ManagedPen(manager.Res.colorPool[e.iColorAxis]);

            // lines left and right
            if (e.node == LegendNode.Single)
            {
                gfx.DrawLine(p, r.X + 2, r.Y + r.Height / 2, r.Right - 2, r.Y + r.Height / 2);
            }
            else if (e.node == LegendNode.First)
            {
                gfx.DrawLine(p, r.X + 2, r.Y + r.Height / 2, r.Right - 2, r.Y + r.Height / 2);
                gfx.DrawLine(p, r.X + r.Width / 2, r.Y + r.Height / 2, r.X + r.Width / 2, r.Bottom);
            }
            else if (e.node == LegendNode.Last)
            {
                gfx.DrawLine(p, r.X + r.Width / 2, r.Y, r.X + r.Width / 2, r.Y + r.Height / 2);
                gfx.DrawLine(p, r.X + r.Width / 2, r.Y + r.Height / 2, r.Right - 2, r.Y + r.Height / 2);
            }
            else
            {
                gfx.DrawLine(p, r.X + r.Width / 2, r.Y, r.X + r.Width / 2, r.Bottom);
                gfx.DrawLine(p, r.X + r.Width / 2, r.Y + r.Height / 2, r.Right - 2, r.Y + r.Height / 2);
            }

            // arrow
            if (e.arrow != LegendArrow.None)
            {
                int x = r.X + r.Width / 2 + 2;
                int x2 = x + r.Width / 4;
                int x3 = r.Right;
                int y = r.Top + r.Height / 2 + (e.arrow == LegendArrow.Top ? -2 : 2);
                int y2 = y + (e.arrow == LegendArrow.Top ? -r.Height / 4 : r.Height / 4);

                gfx.DrawLine(p, x, y, x2, y);
                gfx.DrawLine(p, x, y, x, y2);
                gfx.DrawLine(p, x, y, x2, y2);
                gfx.DrawLine(p, x2, y2, x3, y2);
            }
        }

        private void PaintBuffer(Graphics gfx, Rectangle r, LegendEntry e)
        {
            // The fill bar grows from the bottom in proportion to buffer. For example, a row
            // height of 20 leaves 16 px after inflating by -2, and a buffer of 0.5 fills 8 px.
            r.Inflate(-2, -2);
            Pen pSep = manager.ResManager.ManagedPen(manager.Res.foreColor);
            Brush brHeight = manager.ResManager.ManagedBrush(
                manager.Res.colorPool[e.iColorCurve], false);

            int width = (int)(e.buffer * r.Height);
            gfx.FillRectangle(brHeight, r.X + 1, r.Bottom - width, r.Width - 1, width);

            // Only the left, bottom and right sides are outlined, giving an open-topped container.
            gfx.DrawLine(pSep, r.X, r.Y, r.X, r.Bottom);
            gfx.DrawLine(pSep, r.X, r.Bottom, r.Right, r.Bottom);
            gfx.DrawLine(pSep, r.Right, r.Y, r.Right, r.Bottom);
        }

        private void PaintText(Graphics gfx, Rectangle r, LegendEntry e)
        {
            // paint actual text
            Brush brText = manager.ResManager.ManagedBrush(
                manager.Res.colorPool[e.iColorCurve], false);
            gfx.DrawString(e.text, manager.Res.fontLegend, brText, r, textFormat);

            // paint error if inactive
            if (!e.active)
                gfx.DrawImageUnscaled(imgErr, r.Right - imgErr.Width,
                    r.Y + (rowHeight - imgErr.Height) / 2);
        }

        public void DoPaint(Graphics gfx, Rectangle clip)
        {
            // Each column is painted only if the clip touches it, so the timer's buffer-only
            // invalidation redraws just the bars.
            if (entries.Count > 0)
            {
                // paint nodes
                if (clip.IntersectsWith(rNodes))
                    for (int i = 0; i < entries.Count; i++)
                    {
                        Rectangle r = new Rectangle(rNodes.X,
                            rNodes.Y + i * rowHeight, rNodes.Width, rowHeight);
                        PaintNode(gfx, r, entries[i]);
                    }
                // paint fill buffers
                if (clip.IntersectsWith(rBuffers))
                    for (int i = 0; i < entries.Count; i++)
                    {
                        Rectangle r = new Rectangle(rBuffers.X,
                            rBuffers.Y + i * rowHeight, rBuffers.Width, rowHeight);
                        PaintBuffer(gfx, r, entries[i]);
                    }
                // paint texts
                if (clip.IntersectsWith(rText))
                    for (int i = 0; i < entries.Count; i++)
                    {
                        Rectangle r = new Rectangle(rText.X,
                            rText.Y + i * rowHeight, rText.Width, rowHeight);
                        PaintText(gfx, r, entries[i]);
                    }
            }
        }

        private void Paint(object sender, PaintEventArgs e)
        {
            DoPaint(e.Graphics, e.ClipRectangle);
        }

        public bool MouseMove(MouseEventArgs e)
        {
            // Reports whether the pointer is over the text column of a visible legend, which is
            // the area where a drag can start.
            return olwLegend.Visible && rText.Contains(e.Location);
        }

        /// <summary>
        /// Returns a copy in which pixels whose ARGB exactly equals cFrom become cTo. Here it
        /// recolours the black signal icon to the foreground colour.
        /// </summary>
        private Bitmap SetImageColor(Bitmap bmp, Color cFrom, Color cTo)
        {
            Bitmap bmpNew = new Bitmap(bmp);
            int argb;
            int ARGB = cFrom.ToArgb();
            for (int i = 0; i < bmpNew.Width; i++)
                for (int j = 0; j < bmpNew.Height; j++)
                {
                    argb = bmpNew.GetPixel(i, j).ToArgb();
                    if (argb == ARGB)
                        bmpNew.SetPixel(i, j, cTo);
                }
            return bmpNew;
        }

        public bool LeftMouseDown(MouseEventArgs e)
        {
            if (olwLegend.Visible && rText.Contains(e.Location))
            {
                // pause
                wasPaused = manager.Paused;
                manager.Pause();
                // init vars
                iStart = iPrev = (e.Y - rText.Y) / rowHeight;
                // create image
                Bitmap img = new Bitmap(Math.Min(255, rText.Width), rowHeight);
                Bitmap pic = SetImageColor(Properties.Resources.signal_mag, Color.Black, manager.Res.foreColor);
                using (Graphics gfx = Graphics.FromImage(img))
                {
                    gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                    gfx.FillRectangle(Brushes.Magenta, new Rectangle(Point.Empty, img.Size));
                    gfx.DrawImageUnscaled(pic, new Point(5, (rowHeight - size) / 2));
                    gfx.DrawString(entries[iStart].text, manager.Res.fontLegend,
                        manager.ResManager.ManagedBrush(manager.Res.foreColor, false), size + 5, 0);
                }
                // start dragging
                dragImage = new qualelia.View.Utility.DragImage(img, Color.Magenta);
                return true;
            }
            else
                return false;
        }

        public void LeftMouseDrag(MouseEventArgs e)
        {
            LegendArrow arrow;
            // Row index comes from the offset into the text column, and the arrow shows which half
            // of that row the pointer is in. For example, with a row height of 20 and an offset of
            // 47, the index is 2 and the in-row offset is 7, which is below 10, so the arrow is
            // Top.
            int index = rText.Contains(e.Location) ?
                (e.Y - rText.Y) / rowHeight : -1;

            // check the value and arrow - Y inside this row
            if (index == -1)
                arrow = LegendArrow.None;
            else if ((e.Y - rText.Y - index * rowHeight < (rowHeight / 2)))
                arrow = LegendArrow.Top;
            else
                arrow = LegendArrow.Bottom;

            // anything changed? repaint
            if (index != iPrev)
            {
                if (iPrev != -1)
                    entries[iPrev].arrow = LegendArrow.None;
                if (index != -1)
                    entries[index].arrow = arrow;
                olwLegend.Invalidate(rNodes);   // only the arrow column
            }
            else if (index != -1 && entries[index].arrow != arrow)
            {
                entries[index].arrow = arrow;
                olwLegend.Invalidate(rNodes);   // only the arrow column
            }
            iPrev = index;
        }

        public void LeftMouseUp()
        {
            Curve curve2 = null;
            bool above = false;
            // When the pointer is released over a row, that row's curve becomes the target, and
            // the arrow direction decides whether the dragged curve goes above it. Otherwise
            // curve2 stays null.
            if (iPrev != -1)
            {
                curve2 = manager.AcManager.Curves[iPrev];
                above = entries[iPrev].arrow == LegendArrow.Top;
                entries[iPrev].arrow = LegendArrow.None;
            }

            manager.AcManager.Swap(manager.AcManager.Curves[iStart], curve2, above);

            // clean up
            dragImage.Dispose();
            // Rebuilds the rows to reflect the new curve order.
            Update();
            if (!wasPaused)
                manager.UnPause(false);
        }

        /// <summary>
        /// Returns the row under the pointer in the text column, or -1 when the pointer is outside
        /// it.
        /// </summary>
        public int RightMouseUp(MouseEventArgs e)
        {
            if (!rText.Contains(e.Location))
                return -1;
            return (e.Y - rText.Y) / rowHeight;
        }

        public void AddProperties(ContextMenuStrip menu, MouseEventArgs e)
        {
            if (olwLegend.Visible)
            {
                if (olwLegend.Bounds.Contains(e.Location))
                {
                    // The row is computed from the pointer's Y and kept in iRemove, because the
                    // menu callback runs later without the mouse position. The item is disabled
                    // while the view is locked.
                    iRemove = (e.Y - rText.Y) / rowHeight;
                    ToolStripMenuItem tsItem = new ToolStripMenuItem(
                        qualelia.View.FFT.Properties.Resources.RemoveSignal, Properties.Resources.remove_small,
                        OnRemoveCurve);
                    tsItem.Enabled = !manager.View.Locked;
                    menu.Items.Add(tsItem);
                    menu.Items.Add(new ToolStripSeparator());
                }
            }
        }

        private void OnRemoveCurve(Object sender, EventArgs e)
        {
            manager.AcManager.Remove(manager.AcManager.Curves[iRemove]);
        }
    }
}
