/*
 * Draws a dashed marker line across every graph of a GraphManager on its own overlay window. It
 * keeps the line's pixel position, timestamp and scale position in step with each other. The pixel
 * is measured along the layout axis: x in a horizontal layout, y in a vertical one. The xPixel
 * setter, SetPosition, MoveTo and SetImages all end in UpdatePosition. There the first graph
 * converts between pixel and data position, the pixel is clamped to that graph's inner area,
 * visible markers raise PositionChanged, and the overlay is moved. PixelBound decides whether the
 * pixel or the timestamp is the source. Painting and hit testing size their grippers from the
 * optional top image or from the fixed 3x10 gripper size.
 */
using System;
using qualelia.Utility;
using System.Drawing;

namespace qualelia.View.GraphMan
{
     /// <summary>
    /// Implements a Marker class which handles
    /// - updating and positioning itself to any x position in terms of ticks and scale position 
    /// - propagates events to other subscribers telling them which position was clicked (x in ticks and scale position)
    /// - painting on an overlay window
    /// </summary>
    public class Marker
    {
        
        /// <summary>
        /// Marker position along the layout axis in manager pixels.
        /// </summary>
        protected int xpixel;
        /// <summary>
        /// Data position under the line. UpdatePosition keeps it matched to xpixel in the direction
        /// PixelBound selects.
        /// </summary>
        protected long timestamp;
        protected double scalePos;
        /// <summary>
        /// True: xpixel is the source, and timestamp and scalePos are derived from it. False:
        /// xpixel is recomputed from timestamp on each update.
        /// </summary>
        protected bool bPixelBound;
        protected bool bVisible;
        
        protected bool bInteractive;

        protected string name;

        protected GraphManager manager;
        protected OverlayWindow overlay;
        protected Image topImage;
        protected Image bottomImage;
        /// <summary>
        /// How far before xpixel the overlay and the line decorations start. It is forced to 1
        /// while no top image is set.
        /// </summary>
        protected int lineOffset;
        protected Color lineColor;
        protected System.Windows.Forms.Cursor customCursor;

        /// <summary>
        /// Plain gripper size used when no images are set. The width runs across the line and the
        /// height along it.
        /// </summary>
        private static readonly int GripperWidth = 3;
        private static readonly int GripperHeight = 10;

        #region public functions

        /// <summary>
        /// Starts hidden and pixel-bound, 5 px before the middle of the manager along the layout
        /// axis. With no graphs, timestamp and scale position start at 0. lineOffset must be set
        /// before CreateOverlayWindow, because MarkerBounds reads it.
        /// </summary>
        public Marker(GraphManager manager, string name)
        {
            this.manager = manager;
            this.name = name;
            bVisible = false;
            if (manager.IsLayoutHorizontal)
                xpixel = manager.Width / 2 - 5;
            else
                xpixel = manager.Height / 2 - 5;
            bPixelBound = true;
            if (manager.Graphs.Count > 0)
                manager.Graphs[0].PixelToScalePosition(xpixel, out timestamp, out scalePos);
            else
            {
                timestamp = 0;
                scalePos = 0;
            }
            bInteractive = true;
            topImage = null;
            bottomImage = null;
            lineOffset = 1;
            lineColor = Color.Red;
            customCursor = null;
            overlay = manager.CreateOverlayWindow(MarkerBounds, OnPaint);
        }

        /// <summary>
        /// Closes the overlay once; later calls do nothing. Visible and UpdatePosition use overlay,
        /// so they need it open.
        /// </summary>
        public void Dispose()
        {
            if (overlay != null)
            {
                overlay.Close();
                overlay = null;
            }
        }

        /// <summary>
        /// Overlay rectangle: a strip ImageWidth thick that spans the whole manager and starts
        /// lineOffset before the line. For example, horizontal layout, xpixel 200, no images: x
        /// 199, width 3, full height.
        /// </summary>
        internal Rectangle MarkerBounds
        {
            get
            {
                if (manager.IsLayoutHorizontal)
                    return new Rectangle(xpixel - lineOffset, 0, ImageWidth, manager.Height);
                else
                    return new Rectangle(0, xpixel - lineOffset, manager.Width, ImageWidth);
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public bool Visible
        { 
            get
            {
                return bVisible;
            }
            set
            {
                // Returns early so that an unchanged value does not touch the overlay.
                if (bVisible == value)
                    return;
                bVisible = value;
                overlay.Visible = bVisible;
                
            }
        }

        public bool Interactive
        { 
            get
            {
                return bInteractive;
            } 
            set
            {
                bInteractive = value;
            }
        }

        public bool PixelBound
        { 
            get
            {
                return bPixelBound;
            }
            set
            {
                bPixelBound = value;
            }
        }

        /// <summary>
        /// Setting moves the marker without repainting and reports the move as non-interactive.
        /// When not pixel-bound, the value is replaced by the pixel of the stored timestamp.
        /// </summary>
        public int xPixel
        { 
            get
            {
                return xpixel;
            }
            set
            {
                xpixel = value;
                UpdatePosition(false);
            }
        }

        /// <summary>
        /// Only moves the marker when PixelBound is false. Otherwise UpdatePosition overwrites both
        /// values from the current pixel, once a graph with content exists.
        /// </summary>
        public void SetPosition(long timestamp, double scalePosition)
        {
            this.timestamp = timestamp;
            this.scalePos = scalePosition;
            UpdatePosition(false);
        }

        

        public long Timestamp
        {
            get
            {
                return timestamp;
            }
        }
       
        public double ScalePosition
        {
            get
            {
                return scalePos;
            }
        }

        public System.Windows.Forms.Cursor CustomCursor
        {
            get 
            { 
                return customCursor; 
            }
            set 
            { 
                customCursor = value;
            }
        }

        /// <summary>
        /// Forces pixel binding for this one update so the given pixel drives timestamp and scale
        /// position. The move is reported as interactive, and the caller's mode is then restored.
        /// </summary>
        public void MoveTo(int newXPixel)
        {
            bool bTmpPixelBound = bPixelBound;
            bPixelBound = true;

            xpixel = newXPixel;
            UpdatePosition(false,true);

            bPixelBound = bTmpPixelBound;
        }
        
        public event MarkerPositionChanged PositionChanged;
        #endregion

        #region info updating
        /// <summary>
        /// Non-interactive form of the update below.
        /// </summary>
        public void UpdatePosition(bool bRepaint)
        {
            UpdatePosition(bRepaint,false);
        }

        /// <summary>
        /// The first graph is the reference for conversion and clamping. Without graphs or content
        /// nothing is converted and no event fires, but the overlay is still re-bounded. The
        /// parameter bInteractive hides the field of the same name and only reaches
        /// PositionChanged, which fires only while the marker is visible.
        /// </summary>
        public void UpdatePosition(bool bRepaint, bool bInteractive)
        {
        if (manager.Graphs.Count > 0)
            {
                Graph graph = manager.Graphs[0];

                if (graph.content != null)
                {
                    if (!bPixelBound)
                    {
                        // Timestamp-driven: derive the pixel first so that the clamp below still
                        // applies to it.
                        xpixel = graph.GetPixelAt(timestamp);
                    }
                    // Clamp to the first graph's inner plot area; for example, inner left 40 turns
                    // xpixel 10 into 40.
                    if (manager.IsLayoutHorizontal)
                    {
                        if (xpixel < graph.rectInner.Left) xpixel = graph.rectInner.Left;
                        if (xpixel > graph.rectInner.Right) xpixel = graph.rectInner.Right;
                    }
                    else
                    {
                        if (xpixel < graph.rectInner.Top) xpixel = graph.rectInner.Top;
                        if (xpixel > graph.rectInner.Bottom) xpixel = graph.rectInner.Bottom;
                    }
                    // Pixel-driven: recompute the data position after clamping so that it matches
                    // the line actually drawn.
                    if (bPixelBound)
                    {
                        graph.PixelToScalePosition(xpixel, out timestamp, out scalePos);
                    }

                    //propagate event
                    if (Visible && PositionChanged != null)
                        PositionChanged(this, xpixel, timestamp, scalePos, bInteractive);
                }
            }

            // Bounds follow the pixel even when nothing was converted. The overlay is invalidated
            // only on request.
            overlay.Bounds = MarkerBounds;
            if (bRepaint)
                overlay.Invalidate();
            
        }


        
        /// <summary>
        /// A null top image resets lineOffset to 1 and brings back the plain grippers, so the
        /// passed offset only counts with images. Ends with a repaint.
        /// </summary>
        public void SetImages(int lineOffset, Image topImage, Image bottomImage, Color lineColor)
        {
            this.topImage = topImage;
            this.bottomImage = bottomImage;
            this.lineColor = lineColor;
            if (topImage == null)
                this.lineOffset = 1;
            else
                this.lineOffset = lineOffset;
            UpdatePosition(true);
        }
        
        protected void OnPaint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            InternalPaint(e.Graphics, e.ClipRectangle);
        }

        /// <summary>
        /// Does nothing while hidden. Otherwise draws on each visible graph that has content and
        /// whose extent across the line meets the clip rectangle.
        /// </summary>
        protected void InternalPaint(Graphics g, Rectangle clipRect)
        {
            if (!bVisible)
                return;
            Pen pen = new Pen(lineColor, 1.0f);
            // Dash pattern: 4 units drawn, 2 skipped.
            pen.DashPattern = new float[] { 4.0f, 2.0f };
            Brush b = new SolidBrush(lineColor);

            float lineOffset = this.lineOffset;
            // When printing, the gripper offset grows by half, for example 1 becomes 1.5. Image
            // positions still use the field value.
            if (manager.Printing)
            {
                lineOffset = lineOffset * 1.5f;
            }

            if (manager.IsLayoutHorizontal)
            {
                foreach (Graph graph in manager.Graphs)
                {
                    if (!graph.Visible)
                        continue;
                    GraphContent gc = graph.content;
                    if (gc == null)
                        continue;
                    // Only graphs whose vertical range overlaps the clip rectangle are drawn.
                    if (clipRect.Top <= gc.Bottom && clipRect.Bottom >= gc.Top)
                    {
                        // Plain style: a full-height line and two 3x10 grippers flush with the top
                        // and bottom of the content.
                        if (topImage == null)
                        {
                            Point top = new Point(xPixel, gc.Top);
                            Point bottom = new Point(xPixel, gc.Bottom);
                            g.DrawLine(pen, top, bottom);
                            g.FillRectangle(b, xPixel - lineOffset, gc.Top, GripperWidth, GripperHeight);
                            g.FillRectangle(b, xPixel - lineOffset, (float)gc.Bottom - GripperHeight, GripperWidth, GripperHeight);
                        }
                        else
                        {
                            // Image style: the line is shortened so it runs between the top and
                            // bottom images.
                            Point top = new Point(xPixel, gc.Top + topImage.Height);
                            Point bottom = new Point(xPixel, gc.Bottom - bottomImage.Height);
                            g.DrawLine(pen, top, bottom);
                            g.DrawImageUnscaled(topImage, xPixel - this.lineOffset, gc.Top);
                            g.DrawImageUnscaled(bottomImage, xPixel - this.lineOffset, gc.Bottom - bottomImage.Height);
                        }
                    }
                }
            }
            else
            {
                // Vertical layout mirrors the above: a horizontal line, with grippers laid
                // sideways as 10x3 at the left and right edges.
                foreach (Graph graph in manager.Graphs)
                {
                    if (!graph.Visible)
                        continue;
                    GraphContent gc = graph.content;
                    if (gc == null)
                        continue;
                    if (clipRect.Left <= gc.Right && clipRect.Right >= gc.Left)
                    {
                        if (topImage == null)
                        {
                            Point left = new Point(gc.Left, xPixel);
                            Point right = new Point(gc.Right, xPixel);
                            g.DrawLine(pen, left, right);
                            g.FillRectangle(b, gc.Left, xPixel - lineOffset, GripperHeight, GripperWidth);
                            g.FillRectangle(b, (float)gc.Right - GripperHeight, xPixel - lineOffset, GripperHeight, GripperWidth);
                        }
                        else
                        {
                            Point left = new Point(gc.Left + topImage.Width, xPixel);
                            Point right = new Point(gc.Right - bottomImage.Width, xPixel);
                            g.DrawLine(pen, left, right);
                            g.DrawImageUnscaled(topImage, gc.Left, xPixel - this.lineOffset);
                            g.DrawImageUnscaled(bottomImage, gc.Right - bottomImage.Width, xPixel - this.lineOffset);
                        }
                    }
                }
            }
            // Pen and brush are created on each paint call and released here.
            pen.Dispose();
            b.Dispose();
        }

        /// <summary>
        /// The clip covers the whole manager so that every graph is drawn.
        /// </summary>
        public void Print(Graphics printGfx)
        {
            InternalPaint(printGfx, new Rectangle(0, 0, manager.Width, manager.Height));
        }

        /// <summary>
        /// Hits only near the grippers or images, not along the middle of the line. p is relative
        /// to content and is shifted into manager coordinates first. For example, plain grippers in
        /// a horizontal layout hit when |x - xPixel| &lt; 5 and the point lies within 12 px of the
        /// content's top or bottom.
        /// </summary>
        public bool IsOnMarker(Point p, GraphContent content)
        {
            p.Offset(content.Location);
            if (manager.IsLayoutHorizontal)
            {
                if (Math.Abs(p.X - xPixel) < ImageWidth + 2 && ((p.Y >= content.Top && p.Y - content.Top < ImageHeight + 2) || (p.Y <= content.Bottom && content.Bottom - p.Y < ImageHeight + 2)))
                    return true;
            }
            else
            {
                if (Math.Abs(p.Y - xPixel) < ImageWidth + 2)
                {
                    if ((p.X >= content.Left && p.X - content.Left < ImageHeight + 2) || (p.X <= content.Right && content.Right - p.X < ImageHeight + 2))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Thickness across the line: the top image width, or GripperWidth.
        /// </summary>
        protected int ImageWidth
        {
            get
            {
                if (topImage != null)
                    return topImage.Width;
                return GripperWidth;
            }
        }

        /// <summary>
        /// Extent along the line: the top image height, or GripperHeight.
        /// </summary>
        protected int ImageHeight
        {
            get
            {
                if (topImage != null)
                    return topImage.Height;
                return GripperHeight;
            }
        }
        #endregion
    }
}
