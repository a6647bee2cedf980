/*
 * Lays out and paints one chart axis strip. DoLayout measures the font and asks the AxisScale for
 * tick marks. It blanks labels that would crowd each other and returns the strip's thickness in
 * pixels. Paint then draws the background, baseline, ticks and labels into the given rectangle,
 * using the ticks, tickSize and textWidth that DoLayout stored, so DoLayout must run before Paint.
 * Orientation comes from align and pos: a vertical strip whose IsAlone is true prints its labels
 * horizontally, while other vertical strips rotate them by 90 degrees, and a base axis in value
 * mode with an inactive value curve also gets an error icon.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace qualelia.View.selleTro
{
	class AxisLayout
	{
        public enum Notation { Auto, Standard, Scientific };

		private Axis parentAxis;
		private Alignment align;
		private Notation notation;
		private Position pos;
        private Resources res;
        private bool flipped;

		/// <summary>
		/// Tick marks from the last DoLayout, null until then; DoLayout may blank the text of some
		/// of them to thin out crowded labels.
		/// </summary>
		private ScaleTick[] ticks;
        /// <summary>
        /// Extent of one label along the axis, used by Paint to centre labels: the character height
        /// when IsAlone (horizontal labels stacked along a vertical axis), otherwise the width of
        /// the widest label.
        /// </summary>
        private int textWidth;
        /// <summary>
        /// Length of tick marks in pixels, set by DoLayout to half the width of the character "0"
        /// in the text font; for example an 8 pixel wide "0" gives 4 pixel ticks.
        /// </summary>
        private int tickSize;
        /// <summary>
        /// A negative value selects the resource foreground brush for labels; any other value
        /// indexes res.curveBrushes.
        /// </summary>
        private int colorIndex;

        public AxisLayout(Axis parentAxis, Alignment align, Position pos, bool flipped, 
            Notation notation, Resources res, int colorIndex)
        {
			this.parentAxis = parentAxis;
			this.align = align;
			this.pos = pos;
            this.flipped = flipped;
			this.notation = notation;
			this.res = res;
            this.colorIndex = colorIndex;
		}


        /// <summary>
        /// True only for vertical axes, and for a value axis only when that AxisValue also reports
        /// IsAlone; it selects horizontal label text and a wider strip in both DoLayout and Paint.
        /// </summary>
        private bool IsAlone
        {
            get 
            {
                if (parentAxis is AxisValue)
                    return align == Alignment.Vertical && (parentAxis as AxisValue).IsAlone;
                else
                    return align == Alignment.Vertical; 
            }
        }

        // public properties
        public Alignment Align 
        { 
            get { return align; }
            set { align = value; }
        }
        public Position Pos 
        { 
            get { return pos; }
            set { pos = value; }
        }
		public Notation NumberNotation 
		{ 
			get { return notation; }
			set { notation = value; }
		}
        public bool Flipped
        {
            get { return flipped; }
            set { flipped = value; }
        }

        public int ColorIndex
        {
            get { return colorIndex;  }
            set { colorIndex = value;}
        }

        public ScaleTick[] Ticks { get { return ticks; } }

        // member funcs for layout
		public int DoLayout( Graphics g, AxisScale scale)
		{
            // single char extents
            SizeF fSize = g.MeasureString("0", res.textFont);
            Size size = fSize.ToSize();
            tickSize = size.Width / 2;

            // calc ticks and screen width nr. chars needed for all ticks
            int tickCount;
            double factor;
            // tickCount seeds the countdown used below to thin labels, and factor multiplied by
            // the axis pixel range is the divisor the label size is compared against.
            ticks = scale.CalculateTicks( parentAxis, out tickCount, out factor);

            // calc Size 
            if (IsAlone)
            {
                // The strip must hold at least two characters or the widest label, whichever is
                // larger, plus the tick length.
                float calcWidth = size.Width * 2;
                foreach (ScaleTick tick in ticks)
                    calcWidth = Math.Max(calcWidth, g.MeasureString(tick.text, res.textFont).Width);

                if (ticks.Length > 1)
                {
                    // Horizontal labels stack along the vertical axis, so crowding is judged by 80
                    // percent of the text height. minChars is how many ticks share room for one
                    // label, and only ticks where the countdown from tickCount is a multiple of
                    // minChars keep their text. Example: tickCount 10 and minChars 3 check 10, 9,
                    // 8, 7, ... so the 2nd, 5th and 8th ticks keep their labels.
                    int minChars = (int)Math.Ceiling(size.Height * (0.8) / (int)Math.Abs(parentAxis.Control.PixelRange * factor));
                    // cut off labels
                    if (minChars > 1)
                    {
                        foreach (ScaleTick tick in ticks)
                            if (tickCount-- % minChars != 0) tick.text = "";
                    }
                }
                // For horizontal labels the extent along the axis is one line of text.
                textWidth = size.Height;
                return  (int)Math.Ceiling(calcWidth+tickSize);
            }
            else
            {
                float calcWidth = size.Width;
                foreach (ScaleTick tick in ticks )
                    calcWidth = Math.Max(calcWidth, g.MeasureString(tick.text, res.textFont).Width);

                if (ticks.Length > 1)
                {
                    // Here labels lie along the axis, so the widest label width is compared with
                    // 80 percent of the scaled pixel range, and the same countdown blanks all but
                    // every minChars-th label.
                    int minChars = (int)Math.Ceiling(calcWidth / (int)Math.Abs(parentAxis.Control.PixelRange * factor*0.8));
                    // cut off labels
                    if (minChars > 1)
                    {
                        foreach (ScaleTick tick in ticks)
                            if (tickCount-- % minChars != 0) tick.text = "";
                    }
                }
                textWidth = (int)Math.Ceiling(calcWidth);

                // The thickness across the axis is one text line plus the tick length, since the
                // labels run along the strip.
                return size.Height+tickSize; 
            }
		}
        /// <summary>
        /// Returns the start pixel of a label of the given width centred on pos and clamped into
        /// the axis pixel range. Example with PixelRange 200 and width 30: pos 5 gives 0, pos 195
        /// gives 170, and pos 100 gives 85.
        /// </summary>
        private int CalcTextPos(int pos, int width)
        {
            int psize = parentAxis.Control.PixelRange;
            if (pos - width / 2 < 0)
                return 0;
            else if (psize - pos < width / 2) return psize - width;
            else return pos - width / 2;
        }

        public void Paint(Graphics gfx, Rectangle clientRect)
        {

            // Paint:
            //	Bounds (bg, fore)
            //	Ticks (fore)
            //	Labeltexts (fore, aligned)
            // text color depending on value settings ci> -1
            int left   = clientRect.Left;
            // Right and bottom are made inclusive so the edge lines fall inside the rectangle.
            int right  = clientRect.Right - 1;
            int top    = clientRect.Top;
            int bottom = clientRect.Bottom - 1;

            Pen forePen   = res.forePen; 
            // Labels take the curve color when colorIndex is set; lines and ticks always use the
            // foreground pen.
            Brush foreBrush  = (colorIndex < 0) ? res.foreBrush : res.curveBrushes[colorIndex];
            
            gfx.FillRectangle(res.backBrush, clientRect);
            
            // Horizontal at BottomRight puts the baseline on the top edge, ticks pointing down and
            // labels beneath them. Otherwise the baseline is on the bottom edge, ticks point up
            // and labels start at the top.
            if (align == Alignment.Horizontal)
            {
                if (pos == Position.BottomRight)
                { // lines
                    gfx.DrawLine(forePen, left, top, right, top);

                    foreach ( ScaleTick tick in ticks )
                    {
                        gfx.DrawLine(forePen, tick.pos, top, tick.pos, top + tickSize);
                        // Tick positions are absolute, so each is made relative to left for
                        // CalcTextPos and then shifted back.
                        gfx.DrawString(tick.text, res.textFont, foreBrush,
                            left + CalcTextPos(tick.pos - left, 
                            (int)gfx.MeasureString(tick.text, res.textFont).Width), 
                            top + tickSize + 1);
                    }
                }
                else
                {
                    gfx.DrawLine(forePen, left, bottom, right, bottom);

                    foreach ( ScaleTick tick in ticks )
                    {
                        gfx.DrawLine(forePen, tick.pos, bottom-tickSize, tick.pos, bottom);
                        gfx.DrawString(tick.text, res.textFont, foreBrush, 
                            left + CalcTextPos(tick.pos - left,
                            (int)gfx.MeasureString(tick.text, res.textFont).Width),
                            top);
                    }

                }
            }
            else if (pos == Position.BottomRight)
            {
                // Vertical at BottomRight puts the baseline on the right edge, with ticks pointing
                // left into the strip.
                gfx.DrawLine(forePen, right, top, right, bottom);

                if (IsAlone)
                {// all horizontal text lines
                    foreach (ScaleTick tick in ticks)
                    {
                        gfx.DrawLine(forePen, right, tick.pos, right - tickSize, tick.pos);
                        // Horizontal labels start at the left edge and are centred vertically on
                        // their tick, using textWidth as the line height.
                        gfx.DrawString(tick.text, res.textFont, foreBrush, left,
                            top + CalcTextPos(tick.pos - top, textWidth));
                    }
                }
                else
                {
                    // ta keeps the current transform so it can be restored after each rotated
                    // label; tr is a 90 degree rotation that is cloned for each label.
                    Matrix ta = gfx.Transform, tr = new Matrix();
                    tr.Rotate(90, MatrixOrder.Append);

                    foreach (ScaleTick tick in ticks)
                    {
                        gfx.DrawLine(forePen, right, tick.pos, right - tickSize, tick.pos);
                        // Blanked labels get only their tick.
                        if (tick.text.Length > 0)
                        {
                            Matrix t = tr.Clone();
                            // A 90 degree rotation turns the text's reading direction downward and
                            // its downward direction toward negative x. Translating x by the font
                            // height therefore keeps the glyphs inside the strip, and y is the
                            // label start from CalcTextPos.
                            t.Translate(left + res.textFont.Height, top + CalcTextPos(tick.pos - top,
                                (int)gfx.MeasureString(tick.text, res.textFont).Width),
                                MatrixOrder.Append);
                            gfx.Transform = t;
                            gfx.DrawString(tick.text, res.textFont, foreBrush, 0.0f, 0.0f);
                            // Restoring the saved transform keeps the following tick lines
                            // unrotated.
                            gfx.Transform = ta;
                            t.Dispose();
                        }
                    }
                    ta.Dispose();
                    tr.Dispose();
                }
            }
            else
            {
                // A vertical axis at the other position puts the baseline on the left edge, with
                // ticks pointing right and labels placed after the ticks.
                gfx.DrawLine(forePen, left, top, left, bottom);
                if (IsAlone)
                {// all horizontal text lines
                    foreach (ScaleTick tick in ticks)
                    {
                        gfx.DrawLine(forePen, left, tick.pos, left + tickSize, tick.pos);
                        gfx.DrawString(tick.text, res.textFont, foreBrush, left + tickSize + 1,
                            top + CalcTextPos(tick.pos - top, textWidth));
                    }
                }
                else
                {
                    Matrix ta = gfx.Transform, tr = new Matrix();
                    tr.Rotate(90, MatrixOrder.Append);

                    foreach (ScaleTick tick in ticks)
                    {
                        gfx.DrawLine(forePen, left, tick.pos, left + tickSize, tick.pos);
                        if (tick.text.Length > 0)
                        {
                            Matrix t = tr.Clone();
                            t.Translate(left + tickSize + res.textFont.Height + 1, // last 1 for rotation correction
                                top + CalcTextPos(tick.pos - top,
                                (int)gfx.MeasureString(tick.text, res.textFont).Width),
                                MatrixOrder.Append);
                            gfx.Transform = t;
                            gfx.DrawString(tick.text, res.textFont, foreBrush, 0.0f, 0.0f);
                            gfx.Transform = ta;
                            t.Dispose();
                        }
                    }
                    ta.Dispose();
                    tr.Dispose();
                }
            }

            // Only a base axis can show the error icon. It appears when the axis runs in value
            // mode but its value curve is inactive, inset 5 pixels from the start of the strip and
            // centred across it.
            AxisBase scopeAxis = parentAxis as AxisBase;
            if (scopeAxis != null)
            {
                if (scopeAxis.Mode == AxisBaseMode.Value && !scopeAxis.ValueCurve.IsActive)
                using (Image errImg = Properties.Resources.error_small)
                {
                    if (align == Alignment.Horizontal)
                        gfx.DrawImage(errImg, left + 5,
                            top + (parentAxis.Control.Height - errImg.Height) / 2);
                    else
                        gfx.DrawImage(errImg,
                            left + (parentAxis.Control.Width - errImg.Width) / 2,
                            top + 5);
                }
            }
		}
	}
}
