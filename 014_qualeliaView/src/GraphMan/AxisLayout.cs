/*
 * Lays out and paints the value axis that sits beside a colour scale, in a vertical variant and a
 * horizontal (inline) variant. A caller first passes the plot rectangles to SetDrawingLimits to
 * fix pixelRange. OnLayout then builds the divisions, blanks labels that would crowd each other
 * and returns the thickness the axis needs. OnPaint draws into that space in local coordinates: a
 * gradient bar, then the ticks and labels, and the zoom arrow when one is selected. Layout and
 * paint share the font size, tick size, bar size and division fields, so OnLayout must run before
 * OnPaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Base for axis layouts, holding the state that layout, painting, dragging and zoom
    /// hit-testing share.
    /// </summary>
    public abstract class AxisLayout
    {
        protected Axis axis;
        protected bool bAlignLeftOrTop;
        protected bool bVertical;

        /// <summary>
        /// Index of the zoom arrow image to draw, or -1 when no arrow is shown; it is cast to and
        /// from ZoomDirection.
        /// </summary>
        protected int zoomArrowIndex;
       
        protected int drawingOffset;
        protected GdiResources gdi;
        protected Size sizeFont;
        protected int tickSize;
        /// <summary>
        /// Usable length of the axis in pixels, one less than the inner rectangle's size along the
        /// axis.
        /// </summary>
        public int pixelRange;
        public Scale.Division[] divisions;

        public abstract int OnLayout(Graphics gfx, Scale scale);

        public abstract void SetDrawingLimits(Rectangle rectOuter, Rectangle rectInner);

        public abstract void OnPaint(Graphics gfx, Rectangle rect);

        public abstract AxisLayout Clone();

        protected AxisLayout(Axis axis, bool bVertical, bool bAlignLeftOrTop)
        {
            this.axis = axis;
            this.bVertical = bVertical;
            this.bAlignLeftOrTop = bAlignLeftOrTop;
            this.gdi = axis.gdi;
            zoomArrowIndex = -1;
        }

        public bool IsVertical
        {
            get { return bVertical; }
        }

        /// <summary>
        /// Uses only the motion along the axis direction and hands it to the scale together with
        /// pixelRange. The scale can then turn pixels into a value shift. A drag with no movement
        /// along the axis returns false without calling the scale.
        /// </summary>
        public virtual bool Drag(Scale scale, Point from, Point to)
        {
            int dif = bVertical ? to.Y - from.Y: to.X - from.X;
            if (dif == 0) return false;
            return scale.Drag(dif, pixelRange);
        }

        public ZoomDirection ZoomDirection
        {
            get
            {
                return (ZoomDirection)zoomArrowIndex;
            }
        }

        /// <summary>
        /// Hit box for the zoom arrows: a 17x35 box at the top-left for a vertical axis, and a
        /// 35x17 box ending two pixels before pixelRange for a horizontal one.
        /// </summary>
        public virtual Rectangle RectZoom
        {
            get 
            {
                if(bVertical)
                    return new Rectangle(2, 2, 17, 35);
                else
                    return new Rectangle(pixelRange - 2 -35, 2, 35, 17);            
            }
        }
        /// <summary>
        /// Returns true only when the direction changed, so a caller can skip repainting when it
        /// did not.
        /// </summary>
        public bool SetZoomDirection(ZoomDirection newDirection)
        {
            int newIndex = (int)newDirection;
            if (newIndex == zoomArrowIndex) return false;
            
            zoomArrowIndex = newIndex;
            return true;
        }
    }



    /// <summary>
    /// Vertical colour axis: a gradient bar along one side, with ticks and labels next to it.
    /// </summary>
    public class ColorAxisLayoutNotInline : AxisLayout
    {
        private const int barMargin = 3;
        private int colorBarWidth = 0;

        public ColorAxisLayoutNotInline(Axis axis, bool bAlignLeftOrTop)
            : base(axis, true, bAlignLeftOrTop)
        {
        }

        public override void SetDrawingLimits(Rectangle rectOuter, Rectangle rectInner)
        {
            pixelRange = rectInner.Height - 1;
            // For a vertical axis the drawing offset is the inner height minus one, the same value
            // as pixelRange.
            drawingOffset = rectInner.Bottom - rectInner.Top - 1;
        }

        /// <summary>
        /// Returns the pixel width the axis needs: the widest label (at least two digit widths),
        /// plus one tick, the bar and the margin.
        /// </summary>
        public override int OnLayout(Graphics gfx, Scale scale)
        {
            sizeFont = gfx.MeasureString("0", gdi.fontAxis).ToSize();
            tickSize = sizeFont.Width / 2;

            double percPerPixel;
            int nrDivisions;
            divisions = scale.CreateDivisions(axis, pixelRange, out nrDivisions, out percPerPixel);

            int width = sizeFont.Width * 2;
            foreach (Scale.Division division in divisions)
                width = (int)Math.Max(width, gfx.MeasureString(division.Text, gdi.fontAxis).Width);
            width += tickSize;
            if (divisions.Length > 1)
            {
                // Thins the labels when the divisions are closer together than 0.8 of a font
                // height. For example, a 15-pixel font and 5 pixels per division give ceil(12/5) =
                // 3. Counting nrDivisions down, only every third division keeps its text; the
                // others become unlabelled minor ticks.
                int digitWidth = (int)Math.Abs(pixelRange * percPerPixel);
                int everyThisSample = (int)Math.Ceiling(sizeFont.Height * 0.8 / digitWidth);
                if (everyThisSample > 1)
                    foreach (Scale.Division division in divisions)
                        if (nrDivisions-- % everyThisSample != 0)
                            division.Text = "";
            }
            // The bar is one and a half digit widths wide. Clone copies this width because OnPaint
            // and RectZoom rely on it.
            colorBarWidth = sizeFont.Width * 3 / 2;
            width += colorBarWidth;
            width += barMargin;
            return width;
        }

        /// <summary>
        /// Labelled divisions get a tick of length tickSize and their text; unlabelled ones get a
        /// shorter tick of two thirds of tickSize. Both are measured from the axis line on the bar
        /// side.
        /// </summary>
        private void DrawTicks(Graphics gfx, Rectangle rect)
        {
            Point oShortLineLeft = new Point(bAlignLeftOrTop ? rect.X + tickSize * 2 / 3 : rect.Right - tickSize * 2 / 3, 0);
            Point oShortLineRight = new Point(bAlignLeftOrTop ? rect.X + tickSize : rect.Right - tickSize, 0);
            Point axisLine = new Point(bAlignLeftOrTop ? rect.X : rect.Right - 1, 0);
            Brush textBrush = gdi.brushText;
            ColorAxis colorAxis = (ColorAxis)axis;
            ChannelRef channel = colorAxis.GetChannel();
            // When the axis is bound to a channel, labels take that channel's colour so the scale
            // can be matched to its trace.
            if (channel != null) textBrush = gdi.brushChannel[channel.ColorIndex];
            StringFormat format = new StringFormat();
            format.Alignment = bAlignLeftOrTop ? StringAlignment.Near: StringAlignment.Far;
            format.LineAlignment = StringAlignment.Center;
            Point pointText = new Point(oShortLineRight.X, 0);
            int halfTextSize = (int)(gfx.MeasureString("0", gdi.fontAxis).Height/2);
            // A label may overhang the rectangle by about half a tick. Past that it is pinned to
            // the edge and aligned inward, so the first and last labels are not clipped.
            int moreRange = (int)(tickSize / 2.0f + 0.5f);
            foreach (Scale.Division division in divisions)
            {
                oShortLineLeft.Y = oShortLineRight.Y = axisLine.Y = pointText.Y = division.Pos;
                if (division.Text.Length > 0)
                {
                    if (pointText.Y + halfTextSize > rect.Height + moreRange)
                    {
                        pointText.Y = rect.Bottom + moreRange;
                        format.LineAlignment = StringAlignment.Far;
                    }
                    else if (pointText.Y - halfTextSize < (rect.Top - moreRange))
                    {
                        pointText.Y = rect.Top - moreRange;
                        format.LineAlignment = StringAlignment.Near;
                    }
                    else
                        format.LineAlignment = StringAlignment.Center;
                    gfx.DrawString(division.Text, gdi.fontAxis, textBrush, pointText, format);
                    gfx.DrawLine(gdi.penAxis, oShortLineRight, axisLine);
                }
                else
                {
                    gfx.DrawLine(gdi.penAxis, oShortLineLeft, axisLine);
                }
            }
            format.Dispose();
            gfx.DrawLine(gdi.penAxis, axisLine.X, rect.Y, axisLine.X, rect.Bottom);
            if (zoomArrowIndex >= 0)
                gfx.DrawImageUnscaled(GdiResources.zoomVertical.Images[zoomArrowIndex], rect.X + 2, rect.Y + 2);
        }

        /// <summary>
        /// Fills a pixel buffer row by row and wraps it in a bitmap without copying it. That bitmap
        /// must be drawn and disposed inside the fixed block, while the array is still pinned.
        /// </summary>
        protected unsafe void DrawColorBar(Graphics gfx, Rectangle rect)
        {
            ColorAxis colorAxis = (ColorAxis)axis;
            int[] bits = new int[rect.Width * rect.Height];
            fixed (int* buffer = &bits[0])
            {
                int* curPixel = buffer;
                double height = rect.Height - 1;
                // The buffer starts at the top row, but the loop starts at the highest y, so high
                // values appear at the top. With a height of 101 the top row asks for 100.99/100
                // and the bottom row for 0.99/100.
                for (int y = rect.Height - 1; y >= 0; y--)
                {
                    int color = colorAxis.GetColor((y + 0.99) / height);
                    for (int x = 0; x < rect.Width; x++)
                        *curPixel++ = color;
                }
                using (Bitmap bmp = new Bitmap(rect.Width, rect.Height, rect.Width * 4, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, new System.IntPtr(buffer)))
                    gfx.DrawImage(bmp, rect);
            }
        }

        /// <summary>
        /// Translates to the rectangle's origin so the helpers can draw at 0,0. It puts the
        /// previous transform back at the end.
        /// </summary>
        public override void OnPaint(Graphics gfx, Rectangle rect)
        {
            System.Drawing.Drawing2D.Matrix prevTrans = gfx.Transform;

            if (rect.Left != 0 || rect.Top != 0)
            {
                System.Drawing.Drawing2D.Matrix trans = new System.Drawing.Drawing2D.Matrix();
                trans.Translate(rect.Left, rect.Top);
                gfx.Transform = trans;
                trans.Dispose();
            }
            gfx.FillRectangle(gdi.brushBackground, 0, 0, rect.Width, rect.Height);
            // Left alignment puts the bar just inside the margin with the ticks to its right;
            // right alignment mirrors this.
            if (bAlignLeftOrTop)
            {
                DrawColorBar(gfx, new Rectangle(barMargin, 0, colorBarWidth, rect.Height));
                DrawTicks(gfx, new Rectangle(barMargin + colorBarWidth, 0, rect.Width - barMargin - colorBarWidth, rect.Height));
            }
            else
            {
                DrawColorBar(gfx, new Rectangle(rect.Width - barMargin - colorBarWidth, 0, colorBarWidth, rect.Height));
                DrawTicks(gfx, new Rectangle(0, 0, rect.Width - barMargin - colorBarWidth, rect.Height));
            }
            gfx.Transform = prevTrans;
            prevTrans.Dispose();
        }

        /// <summary>
        /// Left alignment shifts the zoom box past the margin and bar, to match where DrawTicks
        /// draws the arrow.
        /// </summary>
        public override Rectangle RectZoom
        {
            get 
            {
                if (bAlignLeftOrTop)
                    return new Rectangle(barMargin + 2 + colorBarWidth, 2, 17, 35);
                else
                    return new Rectangle(2, 2, 17, 35);
            }
        }

        /// <summary>
        /// Copies the geometry and zoom state, but not the divisions or font metrics.
        /// </summary>
        public override AxisLayout Clone()
        {
            ColorAxisLayoutNotInline layout = new ColorAxisLayoutNotInline(axis, bAlignLeftOrTop);
            layout.drawingOffset = drawingOffset;
            layout.pixelRange = pixelRange;
            layout.zoomArrowIndex = zoomArrowIndex;
            layout.colorBarWidth = colorBarWidth;
            return layout;
        }
    }

    /// <summary>
    /// Horizontal colour axis: a gradient bar above or below the plot, with ticks and labels next
    /// to it.
    /// </summary>
    public class ColorAxisLayoutInline : AxisLayout
    {
        private const int barMargin = 3;
        private int colorBarHeight = 0;

        public ColorAxisLayoutInline(Axis axis, bool bAlignLeftOrTop)
            : base(axis, false, bAlignLeftOrTop)
        {
        }

        public override void SetDrawingLimits(Rectangle rectOuter, Rectangle rectInner)
        {
            pixelRange = rectInner.Width - 1;
            drawingOffset = 0;
        }

        /// <summary>
        /// Returns the pixel height the axis needs: one and a half font heights for the labels,
        /// plus the bar and the margin.
        /// </summary>
        public override int OnLayout(Graphics gfx, Scale scale)
        {
            sizeFont = gfx.MeasureString("0", gdi.fontAxis).ToSize();
            tickSize = sizeFont.Width / 2;

            double percPerPixel;
            int nrDivisions;
            divisions = scale.CreateDivisions(axis, pixelRange, out nrDivisions, out percPerPixel);
            // Although it is named height, this holds the widest label width, because labels lie
            // side by side along a horizontal axis.
            float height = sizeFont.Width;
            foreach (Scale.Division division in divisions)
                height = Math.Max(height, gfx.MeasureString(division.Text, gdi.fontAxis).Width);  

            if (divisions.Length > 1)
            {
                // Thins the labels when the widest label is wider than 0.8 of the division
                // spacing. For example, a 30-pixel label over 12 pixels gives a step of 3, so two
                // of every three labels are blanked.
                int digitHeight = (int)Math.Abs(pixelRange * percPerPixel * 0.8);
                int everyThisSample = (int)Math.Ceiling(height / digitHeight);
                if (everyThisSample > 1)
                    foreach (Scale.Division division in divisions)
                        if (nrDivisions-- % everyThisSample != 0)
                            division.Text = "";
            }
           

            colorBarHeight = sizeFont.Width * 3 / 2;
            return sizeFont.Height * 3 / 2 + colorBarHeight + barMargin;
        }

        private void DrawTicks(Graphics gfx, Rectangle rect)
        {
            Point oShortLineTop = new Point(0, bAlignLeftOrTop ? rect.Y + tickSize * 2 / 3 : rect.Bottom - tickSize * 2 / 3);
            Point oShortLineBottom = new Point(0, bAlignLeftOrTop ? rect.Y + tickSize : rect.Bottom - tickSize);
            Point oAxisLine = new Point(0, bAlignLeftOrTop ? rect.Y : rect.Bottom - 1);
            // Bottom alignment lifts the text by a font height plus a tick, so it sits above the
            // tick marks.
            Point pointText = new Point(0, bAlignLeftOrTop ? rect.Y + tickSize : rect.Bottom - sizeFont.Height - tickSize);
            StringFormat format = StringFormat.GenericDefault;
            format.Alignment = StringAlignment.Center;
            Brush textBrush = gdi.brushText;
            ColorAxis colorAxis = (ColorAxis)axis;
            ChannelRef channel = colorAxis.GetChannel();
            if (channel != null) textBrush = gdi.brushChannel[channel.ColorIndex];
            int moreRange = (int)(tickSize/2.0f + 0.5f);
            foreach (Scale.Division division in divisions)
            {
                oShortLineTop.X = oShortLineBottom.X = oAxisLine.X = pointText.X = division.Pos;

                if (division.Text.Length > 0)
                {
                    gfx.DrawLine(gdi.penAxis, oShortLineBottom, oAxisLine);
                    SizeF textsize = gfx.MeasureString(division.Text, gdi.fontAxis);
                    // Labels centred on their tick that would stick out more than about half a
                    // tick past either end are pinned to that end and aligned inward.
                    if (pointText.X - textsize.Width/2.0f < -moreRange)
                    {
                        format.Alignment = StringAlignment.Near;
                        pointText.X = -moreRange;
                    }
                    else if (pointText.X + textsize.Width/2.0f > pixelRange + moreRange)
                    {
                        format.Alignment = StringAlignment.Far;
                        pointText.X = pixelRange + moreRange;
                    }
                    else
                        format.Alignment = StringAlignment.Center;                        
                    gfx.DrawString(division.Text, gdi.fontAxis, textBrush, pointText, format);
                }
                else
                {
                    gfx.DrawLine(gdi.penAxis, oShortLineTop, oAxisLine);
                }
            }
            gfx.DrawLine(gdi.penAxis, 0, oAxisLine.Y, pixelRange, oAxisLine.Y);

            if (zoomArrowIndex >= 0)
                gfx.DrawImageUnscaled(GdiResources.zoom.Images[zoomArrowIndex], pixelRange - 35 - 2, rect.Y + 2);
        }

        /// <summary>
        /// Fills the buffer column by column, stepping the pointer by the row width to move down a
        /// column. Low values end up on the left and high values on the right.
        /// </summary>
        protected unsafe void DrawColorBar(Graphics gfx, Rectangle rect)
        {
            ColorAxis colorAxis = (ColorAxis)axis;
            int[] bits = new int[rect.Width * rect.Height];
            fixed (int* pbits = &bits[0])
            {
                double width = rect.Width - 1;
                for (int x = 0; x < rect.Width; x++)
                {
                    int color = colorAxis.GetColor((x + 0.99) / width);
                    int* curpixel = pbits + x;
                    for (int y = 0; y < rect.Height; y++, curpixel += rect.Width)
                        *curpixel = color;
                }
                using (Bitmap bmp = new Bitmap(rect.Width, rect.Height, rect.Width * 4, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, new System.IntPtr(pbits)))
                    gfx.DrawImage(bmp, rect);
            }
        }

        public override void OnPaint(Graphics gfx, Rectangle rect)
        {
            System.Drawing.Drawing2D.Matrix prevTrans = gfx.Transform;

            if (rect.Left != 0 || rect.Top != 0)
            {
                System.Drawing.Drawing2D.Matrix trans = new System.Drawing.Drawing2D.Matrix();
                trans.Translate(rect.Left, rect.Top);
                gfx.Transform = trans;
                trans.Dispose();
            }

            gfx.FillRectangle(gdi.brushBackground, 0, 0, rect.Width, rect.Height);
            // Top alignment puts the bar under the margin with the ticks below it; bottom
            // alignment puts the bar above the bottom margin.
            if (bAlignLeftOrTop)
            {
                DrawColorBar(gfx, new Rectangle(0, barMargin, rect.Width, colorBarHeight));
                DrawTicks(gfx, new Rectangle(0,barMargin + colorBarHeight, rect.Width, rect.Height - barMargin - colorBarHeight));
            }
            else
            {
                DrawColorBar(gfx, new Rectangle(0, rect.Height - barMargin - colorBarHeight, rect.Width, colorBarHeight));
                DrawTicks(gfx, new Rectangle(0,0, rect.Width, rect.Height - barMargin - colorBarHeight));                
            }
            gfx.Transform = prevTrans;
            prevTrans.Dispose();
        }

        public override Rectangle RectZoom
        {
            get
            {
                if (bAlignLeftOrTop)
                    return new Rectangle(pixelRange - 2 - 35, barMargin + 2 + colorBarHeight, 35, 17);
                else
                    return new Rectangle(pixelRange - 2 -35, 2, 35, 17);            
            }
        }

        public override AxisLayout Clone()
        {
            ColorAxisLayoutInline layout = new ColorAxisLayoutInline(axis, bAlignLeftOrTop);
            layout.drawingOffset = drawingOffset;
            layout.pixelRange = pixelRange;
            layout.zoomArrowIndex = zoomArrowIndex;
            layout.colorBarHeight = colorBarHeight;
            return layout;
        }
    }
}
